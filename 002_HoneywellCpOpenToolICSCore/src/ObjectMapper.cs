/*
 * Converts objects between the core model classes and the data access model classes through a
 * table of conversion delegates. GetInstance lazily builds one shared mapper, whose constructor
 * runs CreateMappings to fill a static dictionary keyed by target and source type full names. Map
 * builds that key from its two type arguments and runs the stored delegate on one object or lazily
 * over a sequence; an unregistered pair is logged and raised as NotImplementedException. Each
 * registered delegate returns null for null input, rejects other types with ArgumentException, and
 * otherwise builds a new target by copying properties.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Dal = Honeywell.CpOpen.Tool.ICS.DAL.Models;
using CoreModel = Honeywell.CPOpen.Tool.ICS.Core.Model;
using DataAccessLayer = Honeywell.CPOpen.Tool.ICS.DAL;
using Logger = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger.Logger;
using Enums = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Newtonsoft.Json;

namespace Honeywell.CpOpen.Tool.ICS.Core
{
    using Core = Honeywell.CpOpen.Tool.ICS.Core.Model;

    /// <summary>
    /// Singleton class implementing <see cref="IObjectMapper"/>. Converts between core model
    /// objects and data access model objects.
    /// </summary>
    public class ObjectMapper : IObjectMapper
    {
        #region Singleton

        /// <summary>
        /// Signature shared by every stored conversion: it takes the source as object and returns
        /// the target as object, so one dictionary can hold conversions between unrelated type
        /// pairs. Map casts the returned object back to the requested target type.
        /// </summary>
        private delegate object MapFunc(object source);

        /// <summary>
        /// Static table of conversions, keyed by the target type's full name, a dollar sign, then
        /// the source type's full name. Within this class only CreateMappings writes to it, and
        /// both Map overloads read it. Because it is static, every instance shares the same table,
        /// and a second registration for the same key replaces the first instead of failing.
        /// </summary>
        private static Dictionary<string, MapFunc> mappings = new Dictionary<string, MapFunc>();
        private static Dictionary<string, Delegate> mappings2 = new Dictionary<string, Delegate>();

        /// <summary>
        /// Holds the one mapper that GetInstance hands out. It is volatile so that a thread reading
        /// it outside the lock sees the assignment made inside the lock. Because it is internal,
        /// code in the same assembly can assign another IObjectMapper here, and GetInstance will
        /// then return that object instead of building one.
        /// </summary>
        internal static volatile IObjectMapper instance = null;
        /// <summary>
        /// Private lock object used only by GetInstance. It stops two threads that both find
        /// instance null from each building a mapper and writing to the shared table at the same
        /// time.
        /// </summary>
        private static object syncRoot = new Object();

        /// <summary>
        /// Private, so the only way to obtain a mapper is through GetInstance. Each run of this
        /// constructor repeats CreateMappings on the static table. Keys are assigned with the
        /// indexer, so a rerun overwrites the same entries rather than throwing on duplicates.
        /// </summary>
        private ObjectMapper()
        {
            // Fills the static table before the constructor returns. Map relies on the table
            // already holding every pair, because it never registers anything itself.
            CreateMappings();
        }

        /// <summary>
        /// Gets the singleton instance of the <see cref="ObjectMapper"/> class.
        /// </summary>
        public static IObjectMapper GetInstance()
        {
            // First check without the lock keeps the common path, once the mapper exists, free of
            // locking.
            if (instance == null)
            {
                // Only threads that saw a null instance reach the lock, so contention is limited
                // to the first moments of use.
                lock (syncRoot)
                {
                    // Second check inside the lock. A thread that waited here while another thread
                    // built the mapper finds instance already set and does not build a second one.
                    if (instance == null)
                    {
                        // The constructor has filled the shared table before the reference is
                        // stored, so any caller that reads a non-null instance can map at once.
                        instance = new ObjectMapper();
                    }
                }
            }

            // Once set, the same object is returned on every call.
            return instance;
        }

        #endregion Singleton


        #region Methods

        /// <summary>
        /// Converts <typeparamref name="TSource"/> to <typeparamref name="TRes"/>.
        /// </summary>
        /// <typeparam name="TRes">The target type to which the <paramref name="source"/> is 
        /// to be converted.</typeparam>
        /// <typeparam name="TSource">The source type that is being converted to 
        /// <typeparamref name="TRes"/>.</typeparam>
        /// <param name="source">The source object that is to be converted to 
        /// <typeparamref name="TRes"/>.</param>
        /// <returns>An object of the specified conversion type.</returns>
        public TRes Map<TRes, TSource>(TSource source)
            where TRes : class
            where TSource : class
        {
            // Builds the lookup key from the compile-time type arguments, in the same
            // target-then-source order that AddMapping uses. For example,
            // Map<Core.SubnetCoreModel, Dal.Subnet> looks up the SubnetCoreModel full name, then
            // $, then the Subnet full name. The runtime type of source plays no part in the
            // lookup, so an object passed as a base type is converted by the base type's entry, if
            // one is registered.
            string resEntry = string.Format("{0}${1}", typeof(TRes).FullName, typeof(TSource).FullName);

            // Only an exact pair registered in CreateMappings is found. The reverse direction is a
            // separate key, so a DAL-to-core entry does not make core-to-DAL conversion available.
            if (mappings.ContainsKey(resEntry))
            {
                var mappingFunc = mappings[resEntry];
                // The delegate returns null for a null source, and casting null to the reference
                // type TRes yields null, so mapping null gives null rather than an exception. If a
                // stored delegate returned an object of some other type, this cast would throw
                // InvalidCastException.
                TRes retVal = (TRes)mappingFunc(source);
                return retVal;
            }

            // Logs before throwing, so the unregistered pair is reported to the logger even if a
            // caller catches the exception. The message uses the short type names, without
            // namespaces.
            Logger.Error("ObjectMapping", () => string.Format("No mapping from {0} to {1}", typeof(TSource).Name, typeof(TRes).Name));
            // NotImplementedException tells the caller that no conversion is registered for this
            // target and source pair.
            throw new NotImplementedException(string.Format("No mapping from {0} to {1}", typeof(TSource).Name, typeof(TRes).Name));
        }

        /// <summary>
        /// Converts <typeparamref name="TSource"/> to <typeparamref name="TRes"/>.
        /// </summary>
        /// <typeparam name="TRes">The target type to which the <paramref name="sourceList"/> item 
        /// is to be converted.</typeparam>
        /// <typeparam name="TSource">The source type that is being converted to 
        /// <typeparamref name="TRes"/>.</typeparam>
        /// <param name="sourceList">The source collection of type <typeparamref name="TSource"/> that 
        /// needs to be converted to <typeparamref name="TRes"/>.</param>
        /// <returns>A collection of type <typeparamref name="TRes"/>.</returns>
        public IEnumerable<TRes> Map<TRes, TSource>(IEnumerable<TSource> sourceList) 
            where TRes : class 
            where TSource : class
        {
            // Uses the same key rule as the single-object overload: the element type argument
            // TSource selects the conversion, not each element's runtime type.
            string resEntry = string.Format("{0}${1}", typeof(TRes).FullName, typeof(TSource).FullName);

            if (mappings.ContainsKey(resEntry))
            {
                var mappingFunc = mappings[resEntry];
                // Returns a deferred Select. No element is converted until the result is
                // enumerated, and each new enumeration converts again, producing fresh target
                // objects each time. Null elements come out as null, and an exception from a
                // conversion surfaces during enumeration, not here. A null sourceList makes Select
                // throw ArgumentNullException at this call.
                return sourceList.Select(source => (TRes)mappingFunc(source));
            }

            // The key check runs before any enumeration, so an unregistered pair fails
            // immediately, even for an empty sequence.
            Logger.Error("ObjectMapping", () => string.Format("No mapping from {0} to {1}", typeof(TSource).Name, typeof(TRes).Name));
            throw new NotImplementedException(string.Format("No mapping from {0} to {1}", typeof(TSource).Name, typeof(TRes).Name));
        }
        #endregion Methods

        #region Private Methods

        /// <summary>
        /// Registers an already untyped conversion under the target-and-source key. CreateMappings
        /// uses this overload for all of its entries, and each lambda passed to it does its own
        /// null and type checks.
        /// </summary>
        private void AddMapping(Type resType, Type sourceType, MapFunc mapFunc)
        {
            // The format must match the one Map builds, with the target full name first, or the
            // entry could never be found.
            string key = string.Format("{0}${1}", resType.FullName, sourceType.FullName);
            // Indexer assignment rather than Add: registering the same pair again replaces the
            // earlier conversion, so the last registration for a pair wins.
            mappings[key] = mapFunc;
        }

        /// <summary>
        /// Typed alternative to the overload above. It wraps a conversion written against TSource
        /// and TTarget in a MapFunc that performs the null and type checks once, so the supplied
        /// function only ever receives a non-null TSource.
        /// </summary>
        private void AddMapping<TTarget, TSource>(Func<TSource, TTarget> mapFunc)
            where TSource : class
        {
            Type resType = typeof(TTarget);
            Type sourceType = typeof(TSource);
            // Same dollar-separated key, target first, so an entry registered here is found by
            // Map<TTarget, TSource>.
            string key = string.Format("{0}${1}", resType.FullName, sourceType.FullName);

            mappings[key] = source => {
                // A null source short-circuits to null without calling mapFunc.
                if (source != null)
                {
                    // The as-cast yields null for an object of any other type, which the next test
                    // turns into an ArgumentException naming the expected source type.
                    TSource ss = source as TSource;
                    if (ss != null)
                    {
                        // If TTarget is a value type, the result is boxed here, because MapFunc
                        // returns object.
                        return mapFunc(ss);
                    }
                    else
                    {
                        throw new ArgumentException(string.Format("Object Mapper: Failed to map - object of type {0} expected", sourceType.Name));
                    }
                }
                else
                {
                    return null;
                }
            };

        }

            /// <summary>
            /// Creates an object mapping between different entity classes.
            /// 1. New mappings need to be created with the above methods.
            /// 2. Each mapping is represented by a anonymous function which takes an object
            ///    _source_ as the sole argument and returns an object _target_ of the desired
            ///    type.
            /// 3. _source_ needs to be cast to type _TSource_ . If it can be cast successfully,
            ///    a new instance of the target type is created and initialized.
            ///    _source_ has to be cast to TSource before it can be used.
            /// 4. This is done within the AddMapping&lt;TTarget, TSource&gt;() method, which receives _mapFunc_ as a
            ///    parameter, which represents the anonymous function.
            /// </summary>
        private void CreateMappings()
        {
            // Converts a DAL DataPoint to the core point summary. Several properties change name:
            // Id becomes PointId, DataPointName becomes PointName, PointDescription becomes
            // Description, and InstanceId becomes PointInstanceId. DataPoint is registered again
            // further down with DataPointCoreModel as the target; the two entries differ by target
            // type, so they have separate keys and both stay in the table.
            AddMapping(typeof(Core.PointSummaryCoreModel), typeof(Dal.DataPoint), source =>
            {
                // Every conversion in this method begins with this null test, so mapping a null
                // source returns null instead of throwing.
                if (source != null)
                {
                    // The as-cast gives null for any object that is not a DataPoint, which sends
                    // control to the ArgumentException branch.
                    var ss = source as Dal.DataPoint;
                    if (ss != null)
                    {
                        // PointTypeId and PointStatusId are converted by explicit enum casts. Such
                        // a cast does not check the number against the enum's declared members, so
                        // an id with no matching member is carried through as an undefined enum
                        // value instead of failing.
                        return new Core.PointSummaryCoreModel
                        {
                            PointId = ss.Id,
                            ControllerId = ss.ControllerId,
                            PointName = ss.DataPointName,
                            PointType = (Enums.DbPointType)(ss.PointTypeId),
                            Description = ss.PointDescription,
                            CheckoutStatus = (Enums.PointCheckoutStatus)(ss.PointStatusId),
                            PlantId = ss.PlantId,
                            PointInstanceId = ss.InstanceId,
                        };
                    }
                    else
                    {
                        // Raised only when a non-null object of some other type reaches this
                        // delegate. The message names the source type that this entry expects.
                        throw new ArgumentException("Object Mapper: Failed to map - object of type DataPoint expected");
                    }
                }
                else
                {
                    // The same null result that Map then casts and passes back to its caller.
                    return null;
                }
            });

            // Builds a core subnet from a DAL subnet by copying Id, Guid, SubnetName and ProjectId
            // by name. The next entry copies the same four properties back, so a round trip keeps
            // them. Any other property of the new object keeps its default value.
            AddMapping(typeof(Core.SubnetCoreModel), typeof(Dal.Subnet), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.Subnet;
                    if (ss != null)
                    {
                        return new Core.SubnetCoreModel
                        {
                            Id = ss.Id,
                            Guid = ss.Guid,
                            SubnetName = ss.SubnetName,
                            ProjectId = ss.ProjectId,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type Subnet expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Reverse of the previous entry. It is registered under its own key because target and
            // source are swapped.
            AddMapping(typeof(Dal.Subnet), typeof(Core.SubnetCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as Core.SubnetCoreModel;
                    if (ss != null)
                    {
                        return new Dal.Subnet
                        {
                            Id = ss.Id,
                            Guid = ss.Guid,
                            SubnetName = ss.SubnetName,
                            ProjectId = ss.ProjectId
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type SubnetCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a Controller to the core model, copying the nineteen listed properties
            // under the same names. The next entry copies exactly the same list the other way, so
            // a controller converted to core and back keeps those nineteen values. Properties
            // outside the list start at their defaults in the new object.
            AddMapping(typeof(Core.ControllerCoreModel), typeof(Dal.Controller), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.Controller;
                    if (ss != null)
                    {
                        return new Core.ControllerCoreModel
                        {
                            Id = ss.Id,
                            ControllerName = ss.ControllerName,
                            ControllerDescription = ss.ControllerDescription,
                            ControllerTypeId = ss.ControllerTypeId,
                            InstanceNumber = ss.InstanceNumber,
                            ChannelId = ss.ChannelId,
                            PlantControllerId = ss.PlantControllerId,
                            SubnetId = ss.SubnetId,
                            Guid = ss.Guid,
                            IpAddress = ss.IpAddress,
                            UniqueId = ss.UniqueId,
                            ProjectId = ss.ProjectId,
                            PointCheckoutPercentage = ss.PointCheckoutPercentage,
                            WiringCheckoutPercentage = ss.WiringCheckoutPercentage,
                            LastBinaryGenerated = ss.LastBinaryGenerated,
                            LastBinaryGeneratedSize = ss.LastBinaryGeneratedSize,
                            InstallationStatus = ss.InstallationStatus,
                            MappedDeviceInstance = ss.MappedDeviceInstance,
                            FunctionalCheckoutPercentage = ss.FunctionalCheckoutPercentage
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type Controller expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Mirror of the entry above. When a property is added to the controller models, it
            // must appear in both lists for its value to survive conversion in both directions.
            AddMapping(typeof(Dal.Controller), typeof(Core.ControllerCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as Core.ControllerCoreModel;
                    if (ss != null)
                    {
                        return new Dal.Controller
                        {
                            Id = ss.Id,
                            ControllerName = ss.ControllerName,
                            ControllerDescription = ss.ControllerDescription,
                            ControllerTypeId = ss.ControllerTypeId,
                            InstanceNumber = ss.InstanceNumber,
                            ChannelId = ss.ChannelId,
                            PlantControllerId = ss.PlantControllerId,
                            SubnetId = ss.SubnetId,
                            Guid = ss.Guid,
                            IpAddress = ss.IpAddress,
                            UniqueId = ss.UniqueId,
                            ProjectId = ss.ProjectId,
                            PointCheckoutPercentage = ss.PointCheckoutPercentage,
                            WiringCheckoutPercentage = ss.WiringCheckoutPercentage,
                            LastBinaryGenerated = ss.LastBinaryGenerated,
                            LastBinaryGeneratedSize = ss.LastBinaryGeneratedSize,
                            InstallationStatus = ss.InstallationStatus,
                            MappedDeviceInstance = ss.MappedDeviceInstance,
                            FunctionalCheckoutPercentage = ss.FunctionalCheckoutPercentage
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type ControllerCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a Channel to the core model with six same-named properties. Its reverse is
            // registered later, after the project pair; registration order has no effect on lookup
            // because entries are found by key.
            AddMapping(typeof(Core.ChannelCoreModel), typeof(Dal.Channel), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.Channel;
                    if (ss != null)
                    {
                        return new Core.ChannelCoreModel
                        {
                            Id = ss.Id,
                            ChannelName = ss.ChannelName,
                            Guid = ss.Guid,
                            ControllerId = ss.ControllerId,
                            ProjectId = ss.ProjectId,
                            ChannelNumber = ss.ChannelNumber
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type Channel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a Project to the core model. The sync flag and last sync time are copied as
            // they are, with no conversion.
            AddMapping(typeof(Core.ProjectCoreModel), typeof(Dal.Project), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.Project;
                    if (ss != null)
                    {
                        return new Core.ProjectCoreModel
                        {
                            Id = ss.Id,
                            ProjectName = ss.ProjectName,
                            ProjectDescription = ss.ProjectDescription,
                            Guid = ss.Guid,
                            IsSynced = ss.IsSynced,
                            LastSyncedDateTime = ss.LastSyncedDateTime
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type Project expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Reverse of the project entry above, copying the same six properties back to the DAL
            // Project.
            AddMapping(typeof(Dal.Project), typeof(Core.ProjectCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as Core.ProjectCoreModel;
                    if (ss != null)
                    {
                        return new Dal.Project
                        {
                            Id = ss.Id,
                            ProjectName = ss.ProjectName,
                            ProjectDescription = ss.ProjectDescription,
                            Guid = ss.Guid,
                            IsSynced = ss.IsSynced,
                            LastSyncedDateTime = ss.LastSyncedDateTime
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type ProjectCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core channel back to a DAL Channel. It is the counterpart of the Channel
            // entry registered earlier and copies the same six properties.
            AddMapping(typeof(Dal.Channel), typeof(Core.ChannelCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as Core.ChannelCoreModel;
                    if (ss != null)
                    {
                        return new Dal.Channel
                        {
                            Id = ss.Id,
                            ChannelName = ss.ChannelName,
                            Guid = ss.Guid,
                            ControllerId = ss.ControllerId,
                            ProjectId = ss.ProjectId,
                            ChannelNumber = ss.ChannelNumber
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type ChannelCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });
            // Converts a DAL AnalogInput to the analog input checkout model. SensorOffset is
            // exposed as Offset and CovIncrement as Cov. No core-to-DAL entry is registered for
            // this pair, so Map in that direction ends in NotImplementedException.
            AddMapping(typeof(Core.AiPointCheckoutCoreModel), typeof(Dal.AnalogInput), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.AnalogInput;
                    if (ss != null)
                    {
                        Core.AiPointCheckoutCoreModel finalResult = new Core.AiPointCheckoutCoreModel
                        {
                            DataPointId = ss.DataPointId,
                            TerminalAddress = ss.TerminalAddress,
                            Offset = ss.SensorOffset,
                            Cov = ss.CovIncrement,
                            TimeDelay = ss.TimeDelay,
                            Deadband = ss.Deadband,
                            HighLimit = ss.HighLimit,
                            LowLimit = ss.LowLimit,
                            NotificationClass = ss.NotificationClass,
                            NotifyType = ss.NotifyType,
                        };
                        return finalResult;
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type AnalogInput expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts an Accumulator to its checkout model. The source's TechnicalAddress is
            // placed in the target's TerminalAddress, and the other properties keep their names.
            // Only this DAL-to-core direction is registered.
            AddMapping(typeof(CoreModel.AccPointCheckoutCoreModel), typeof(Dal.Accumulator), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.Accumulator;
                    if (ss != null)
                    {
                        return new CoreModel.AccPointCheckoutCoreModel
                        {
                            DataPointId = ss.DataPointId,
                            MaxPresentValue = ss.MaxPresentValue,
                            Scale = ss.Scale,
                            TimeDelay = ss.TimeDelay,
                            HighLimit = ss.HighLimit,
                            LowLimit = ss.LowLimit,
                            LimitMonitoringInterval = ss.LimitMonitoringInterval,
                            TerminalAddress = ss.TechnicalAddress,
                            NotificationClass = ss.NotificationClass,
                            NotifyType = ss.NotifyType
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type Accumulator expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts an AnalogValue to its checkout model. CovIncrement becomes Cov, and
            // RelinquishDefault is copied across. Unlike the analog input entry, no terminal
            // address or sensor offset is copied.
            AddMapping(typeof(CoreModel.AvPointCheckoutCoreModel), typeof(Dal.AnalogValue), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.AnalogValue;
                    if (ss != null)
                    {
                        return new CoreModel.AvPointCheckoutCoreModel
                        {
                            DataPointId = ss.DataPointId,
                            Cov = ss.CovIncrement,
                            TimeDelay = ss.TimeDelay,
                            Deadband = ss.Deadband,
                            HighLimit = ss.HighLimit,
                            LowLimit = ss.LowLimit,
                            NotificationClass = ss.NotificationClass,
                            NotifyType = ss.NotifyType,
                            RelinquishDefault = ss.RelinquishDefault
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type AnalogValue expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a BinaryInput to its checkout model, carrying polarity, alarm value,
            // terminal address, time delay and notification settings across unchanged.
            AddMapping(typeof(Core.BiPointCheckoutCoreModel), typeof(Dal.BinaryInput), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.BinaryInput;
                    if (ss != null)
                    {
                        return new Core.BiPointCheckoutCoreModel
                        {
                            DataPointId = ss.DataPointId,
                            Polarity = ss.Polarity,
                            AlarmValue = ss.AlarmValue,
                            TerminalAddress = ss.TerminalAddress,
                            TimeDelay = ss.TimeDelay,
                            NotificationClass = ss.NotificationClass,
                            NotifyType = ss.NotifyType
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type BinaryInput expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a BinaryOutput to its checkout model: the binary input properties plus
            // SafetyPosition and RelinquishDefault. SafetyPosition is copied as it is here,
            // whereas the analog output entry below casts its SafetyPosition to an enum.
            AddMapping(typeof(Core.BoPointCheckoutCoreModel), typeof(Dal.BinaryOutput), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.BinaryOutput;
                    if (ss != null)
                    {
                        return new Core.BoPointCheckoutCoreModel
                        {
                            DataPointId = ss.DataPointId,
                            Polarity = ss.Polarity,
                            AlarmValue = ss.AlarmValue,
                            TerminalAddress = ss.TerminalAddress,
                            TimeDelay = ss.TimeDelay,
                            NotificationClass = ss.NotificationClass,
                            SafetyPosition = ss.SafetyPosition,
                            RelinquishDefault = ss.RelinquishDefault,
                            NotifyType = ss.NotifyType
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type BinaryOutput expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a BinaryValue to its checkout model. It carries no polarity or terminal
            // address, only the alarm value, time delay, notification settings and relinquish
            // default.
            AddMapping(typeof(Core.BvPointCheckoutCoreModel), typeof(Dal.BinaryValue), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.BinaryValue;
                    if (ss != null)
                    {
                        return new Core.BvPointCheckoutCoreModel
                        {
                            DataPointId = ss.DataPointId,
                            AlarmValue = ss.AlarmValue,
                            TimeDelay = ss.TimeDelay,
                            NotificationClass = ss.NotificationClass,
                            RelinquishDefault = ss.RelinquishDefault,
                            NotifyType = ss.NotifyType
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type BinaryValue expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a MultiStateValue to the Mv checkout model. Singular source names map to
            // different target names: AlarmValue to AlarmValues, FaultValue to FaultValues, and
            // NoOfStates to NumberOfStates. These are plain assignments, with no conversion
            // between them.
            AddMapping(typeof(Core.MvPointCheckoutCoreModel), typeof(Dal.MultiStateValue), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.MultiStateValue;
                    if (ss != null)
                    {
                        return new Core.MvPointCheckoutCoreModel
                        {
                            DataPointId = ss.DataPointId,
                            AlarmValues = ss.AlarmValue,
                            FaultValues = ss.FaultValue,
                            NumberOfStates= ss.NoOfStates,
                            TimeDelay = ss.TimeDelay,
                            NotificationClass = ss.NotificationClass,
                            RelinquishDefault = ss.RelinquishDefault,
                            NotifyType = ss.NotifyType
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type MultiStateValue expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // The same MultiStateValue source feeds the Mi model with the identical eight
            // assignments. The key differs only in its target type name, so this entry does not
            // replace the one above. Which of the three models a caller receives depends solely on
            // the TRes it passes to Map.
            AddMapping(typeof(Core.MiPointCheckoutCoreModel), typeof(Dal.MultiStateValue), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.MultiStateValue;
                    if (ss != null)
                    {
                        return new Core.MiPointCheckoutCoreModel
                        {
                            DataPointId = ss.DataPointId,
                            AlarmValues = ss.AlarmValue,
                            FaultValues = ss.FaultValue,
                            NumberOfStates = ss.NoOfStates,
                            TimeDelay = ss.TimeDelay,
                            NotificationClass = ss.NotificationClass,
                            RelinquishDefault = ss.RelinquishDefault,
                            NotifyType = ss.NotifyType
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type MultiStateValue expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Third target for MultiStateValue, the Mo model, again with the same eight
            // properties. A change to the multi-state property mapping has to be repeated in all
            // three entries to keep them alike.
            AddMapping(typeof(Core.MoPointCheckoutCoreModel), typeof(Dal.MultiStateValue), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.MultiStateValue;
                    if (ss != null)
                    {
                        return new Core.MoPointCheckoutCoreModel
                        {
                            DataPointId = ss.DataPointId,
                            AlarmValues = ss.AlarmValue,
                            FaultValues = ss.FaultValue,
                            NumberOfStates = ss.NoOfStates,
                            TimeDelay = ss.TimeDelay,
                            NotificationClass = ss.NotificationClass,
                            RelinquishDefault = ss.RelinquishDefault,
                            NotifyType = ss.NotifyType
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type MultiStateValue expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts an AnalogOutput to its checkout model, the largest point entry with
            // nineteen assignments. SafetyPosition goes through an explicit cast to
            // AoSafetyPosition, which, like any C# enum cast, keeps numbers that match no declared
            // member. CovIncrement becomes Cov, and every other name stays the same.
            AddMapping(typeof(CoreModel.AoPointCheckoutCoreModel), typeof(Dal.AnalogOutput), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.AnalogOutput;
                    if (ss != null)
                    {
                        return new CoreModel.AoPointCheckoutCoreModel
                        {
                            DataPointId = ss.DataPointId,
                            TerminalAddress = ss.TerminalAddress,
                            RelinquishDefault = ss.RelinquishDefault,
                            OpenRunTime = ss.OpenRunTime,
                            CloseRunTime = ss.CloseRunTime,
                            SafetyPosition = (Enums.AoSafetyPosition) ss.SafetyPosition,
                            Cov = ss.CovIncrement,
                            TimeDelay = ss.TimeDelay,
                            Deadband = ss.Deadband,
                            HighLimit = ss.HighLimit,
                            LowLimit = ss.LowLimit,
                            Hysterisis = ss.Hysterisis,
                            PwmPeriod = ss.PwmPeriod,
                            UnderdriveRepeatCount = ss.UnderdriveRepeatCount,
                            UnderdriveRepeatTime = ss.UnderdriveRepeatTime,
                            NotificationClass = ss.NotificationClass,
                            PowerupSynchronization = ss.PowerupSynchronization,
                            Synchronization = ss.Synchronization,
                            NotifyType = ss.NotifyType
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type AnalogOutput expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts an AnalogFlag to its checkout model using only the data point id and the
            // default value. This pair, like the binary flag pair, is registered in both
            // directions.
            AddMapping(typeof(CoreModel.AfPointCheckoutCoreModel), typeof(Dal.AnalogFlag), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.AnalogFlag;
                    if (ss != null)
                    {
                        return new CoreModel.AfPointCheckoutCoreModel
                        {
                            DataPointId = ss.DataPointId,
                            DefaultValue = ss.DefaultValue
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type AnalogFlag expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core analog flag back to a DAL AnalogFlag, copying the same two
            // properties, so a round trip preserves both.
            AddMapping(typeof(Dal.AnalogFlag), typeof(CoreModel.AfPointCheckoutCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.AfPointCheckoutCoreModel;
                    if (ss != null)
                    {
                        return new Dal.AnalogFlag
                        {
                            DataPointId = ss.DataPointId,
                            DefaultValue = ss.DefaultValue
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type AfPointCheckoutCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a BinaryFlag to the core model. It has the same shape as the analog flag
            // entry: DataPointId and DefaultValue only.
            AddMapping(typeof(CoreModel.BfPointCheckoutCoreModel), typeof(Dal.BinaryFlag), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.BinaryFlag;
                    if (ss != null)
                    {
                        return new CoreModel.BfPointCheckoutCoreModel
                        {
                            DataPointId = ss.DataPointId,
                            DefaultValue = ss.DefaultValue
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type BinaryFlag expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core binary flag back to a DAL BinaryFlag, copying the same two
            // properties.
            AddMapping(typeof(Dal.BinaryFlag), typeof(CoreModel.BfPointCheckoutCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.BfPointCheckoutCoreModel;
                    if (ss != null)
                    {
                        return new Dal.BinaryFlag
                        {
                            DataPointId = ss.DataPointId,
                            DefaultValue = ss.DefaultValue
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type BfPointCheckoutCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts an install checklist to the core model: the installed flags and their
            // comment text for the controller, power line, network and point wiring, plus the
            // controller and project ids. No Id or Guid is assigned in either direction.
            AddMapping(typeof(CoreModel.InstallChecklistCoreModel), typeof(DataAccessLayer.Models.InstallChecklist), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.InstallChecklist;
                    if (ss != null)
                    {
                        return new CoreModel.InstallChecklistCoreModel
                        {
                            ControllerId = ss.ControllerId,
                            IsControllerInstalled = ss.IsControllerInstalled,
                            ControllerInstallationComment = ss.ControllerInstallationComment,
                            IsPowerLineInstalled = ss.IsPowerLineInstalled,
                            PowerLineInstallationComment = ss.PowerLineInstallationComment,
                            IsNetworkInstalled = ss.IsNetworkInstalled,
                            NetworkInstallationComment = ss.NetworkInstallationComment,
                            IsPointWired = ss.IsPointWired,
                            PointWiringComment = ss.PointWiringComment,
                            ProjectId = ss.ProjectId
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type InstallChecklist expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Reverse of the checklist entry, with the same ten assignments, so every flag and
            // comment survives a round trip.
            AddMapping(typeof(DataAccessLayer.Models.InstallChecklist), typeof(CoreModel.InstallChecklistCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.InstallChecklistCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.InstallChecklist
                        {
                            ControllerId = ss.ControllerId,
                            IsControllerInstalled = ss.IsControllerInstalled,
                            ControllerInstallationComment = ss.ControllerInstallationComment,
                            IsPowerLineInstalled = ss.IsPowerLineInstalled,
                            PowerLineInstallationComment = ss.PowerLineInstallationComment,
                            IsNetworkInstalled = ss.IsNetworkInstalled,
                            NetworkInstallationComment = ss.NetworkInstallationComment,
                            IsPointWired = ss.IsPointWired,
                            PointWiringComment = ss.PointWiringComment,
                            ProjectId = ss.ProjectId
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type InstallChecklistCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core plant to a DAL Plant. This pair is registered with the DAL target
            // first, the opposite order to most earlier pairs; the order does not matter because
            // each key names its own direction.
            AddMapping(typeof(Dal.Plant), typeof(CoreModel.PlantCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.PlantCoreModel;
                    if (ss != null)
                    {
                        return new Dal.Plant
                        {
                            ControllerId = ss.ControllerId,
                            Guid = ss.Guid,
                            Id = ss.Id,
                            PlantName = ss.PlantName,
                            ProjectId = ss.ProjectId,
                            FunctionalCheckoutPercentage = ss.FunctionalCheckoutPercentage
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type PlantCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a DAL Plant to the core model, copying the same six properties, including
            // FunctionalCheckoutPercentage.
            AddMapping(typeof(CoreModel.PlantCoreModel), typeof(Dal.Plant), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.Plant;
                    if (ss != null)
                    {
                        return new CoreModel.PlantCoreModel
                        {
                            ControllerId = ss.ControllerId,
                            Guid = ss.Guid,
                            Id = ss.Id,
                            PlantName = ss.PlantName,
                            ProjectId = ss.ProjectId,
                            FunctionalCheckoutPercentage = ss.FunctionalCheckoutPercentage
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type Plant expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core history-reason link to a DAL HistoryReasonMapper. It carries the
            // link's own Id and Guid plus ProjectId, ReasonId and TestHistoryId.
            AddMapping(typeof(DataAccessLayer.Models.HistoryReasonMapper), typeof(CoreModel.HistoryReasonMapperCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.HistoryReasonMapperCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.HistoryReasonMapper
                        {
                            Guid = ss.Guid,
                            Id = ss.Id,
                            ProjectId = ss.ProjectId,
                            ReasonId = ss.ReasonId,
                            TestHistoryId = ss.TestHistoryId
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type HistoryReasonMapperCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Reverse of the entry above, with the same five properties.
            AddMapping(typeof(CoreModel.HistoryReasonMapperCoreModel), typeof(DataAccessLayer.Models.HistoryReasonMapper), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.HistoryReasonMapper;
                    if (ss != null)
                    {
                        return new CoreModel.HistoryReasonMapperCoreModel
                        {
                            Guid = ss.Guid,
                            Id = ss.Id,
                            ProjectId = ss.ProjectId,
                            ReasonId = ss.ReasonId,
                            TestHistoryId = ss.TestHistoryId
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type HistoryReasonMapper expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a full DataPoint to DataPointCoreModel, the second target registered for
            // DataPoint. Unlike the summary entry, property names are kept, and the type and
            // status ids stay plain values rather than enums. IsVisible is numeric on the DAL side
            // and a bool here.
            AddMapping(typeof(Core.DataPointCoreModel), typeof(Dal.DataPoint), source =>
            {
                if (source != null)
                {
                    var ss = source as Dal.DataPoint;
                    if (ss != null)
                    {
                        // IsVisible becomes true only for exactly 1. A stored 1 gives true, while
                        // 0, 2 or -1 all give false.
                        return new Core.DataPointCoreModel
                        {
                            Characteristics = ss.Characteristics,
                            ControllerId = ss.ControllerId,
                            PointTypeId = ss.PointTypeId,
                            Guid = ss.Guid,
                            Id = ss.Id,
                            DataPointName = ss.DataPointName,
                            DeviceType = ss.DeviceType,
                            PointDescription = ss.PointDescription,
                            EngineeringUnit = ss.EngineeringUnit,
                            InstanceId = ss.InstanceId,
                            PlantId = ss.PlantId,
                            PointStatusId = ss.PointStatusId,
                            ProjectId = ss.ProjectId,
                            StateText = ss.StateText,
                            WiringStatusId = ss.WiringStatusId,
                            IsVisible = ss.IsVisible == 1
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type DataPoint expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core data point back to a DAL DataPoint, copying the same fifteen
            // properties plus IsVisible.
            AddMapping(typeof(Dal.DataPoint), typeof(Core.DataPointCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as Core.DataPointCoreModel;
                    if (ss != null)
                    {
                        // IsVisible is written as 1 for true and 0 for false. Combined with the
                        // entry above, a stored 2 reads as false and is written back as 0, so only
                        // 0 and 1 survive a round trip unchanged.
                        return new Dal.DataPoint
                        {
                            Characteristics = ss.Characteristics,
                            ControllerId = ss.ControllerId,
                            PointTypeId = ss.PointTypeId,
                            Guid = ss.Guid,
                            Id = ss.Id,
                            DataPointName = ss.DataPointName,
                            DeviceType = ss.DeviceType,
                            PointDescription = ss.PointDescription,
                            EngineeringUnit = ss.EngineeringUnit,
                            InstanceId = ss.InstanceId,
                            PlantId = ss.PlantId,
                            PointStatusId = ss.PointStatusId,
                            ProjectId = ss.ProjectId,
                            StateText = ss.StateText,
                            WiringStatusId = ss.WiringStatusId,
                            IsVisible = ss.IsVisible ? 1 : 0
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type DataPointCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core checkout reason to DAL CheckoutReasons, copying the id, guid,
            // project, description text and checkout type by name.
            AddMapping(typeof(DataAccessLayer.Models.CheckoutReasons), typeof(CoreModel.CheckoutReasonCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.CheckoutReasonCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.CheckoutReasons
                        {
                            ProjectId = ss.ProjectId,
                            ReasonDescription = ss.ReasonDescription,
                            Guid = ss.Guid,
                            Id = ss.Id,
                            CheckoutType = ss.CheckoutType
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type CheckoutReasonCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts DAL CheckoutReasons to the core model with the same five properties, listed
            // in a different order. Each is a plain copy, so the order of assignment inside the
            // initializer has no effect.
            AddMapping(typeof(CoreModel.CheckoutReasonCoreModel), typeof(DataAccessLayer.Models.CheckoutReasons), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.CheckoutReasons;
                    if (ss != null)
                    {
                        return new CoreModel.CheckoutReasonCoreModel
                        {
                            Id = ss.Id,
                            ProjectId = ss.ProjectId,
                            ReasonDescription = ss.ReasonDescription,
                            Guid = ss.Guid,
                            CheckoutType = ss.CheckoutType
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type CheckoutReasons expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a change tracking row to the core model: entity id and type, operation,
            // project, and the changed property's name and new value. No Id or Guid is assigned in
            // either direction.
            AddMapping(typeof(CoreModel.ChangeTrackingCoreModel), typeof(DataAccessLayer.Models.ChangeTracking), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.ChangeTracking;
                    if (ss != null)
                    {
                        return new CoreModel.ChangeTrackingCoreModel
                        {
                            EntityId = ss.EntityId,
                            EntityType = ss.EntityType,
                            Operation = ss.Operation,
                            ProjectId = ss.ProjectId,
                            PropertyName = ss.PropertyName,
                            PropertyNewValue = ss.PropertyNewValue
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type ChangeTracking expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Reverse of the change tracking entry, copying the same six properties.
            AddMapping(typeof(DataAccessLayer.Models.ChangeTracking), typeof(CoreModel.ChangeTrackingCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.ChangeTrackingCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.ChangeTracking
                        {
                            EntityId = ss.EntityId,
                            EntityType = ss.EntityType,
                            Operation = ss.Operation,
                            ProjectId = ss.ProjectId,
                            PropertyName = ss.PropertyName,
                            PropertyNewValue = ss.PropertyNewValue
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type ChangeTrackingCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a point checkout test history to the core model. Fourteen properties are
            // copied by name, including TestedBy, TestedOn, RecordTestValue, PresentValue and
            // SensorOffset.
            AddMapping(typeof(CoreModel.CheckoutTestHistoryCoreModel), typeof(DataAccessLayer.Models.CheckoutTestHistory), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.CheckoutTestHistory;
                    if (ss != null)
                    {
                        return new CoreModel.CheckoutTestHistoryCoreModel
                        {
                            CheckoutStatusId = ss.CheckoutStatusId,
                            CheckoutType = ss.CheckoutType,
                            Comment = ss.Comment,
                            DataPointId = ss.DataPointId,
                            EngineeringUnit = ss.EngineeringUnit,
                            PresentValue = ss.PresentValue,
                            ProjectId = ss.ProjectId,
                            RecordTestValue = ss.RecordTestValue,
                            SensorOffset = ss.SensorOffset,
                            StateText = ss.StateText,
                            TestedBy = ss.TestedBy,
                            TestedOn = ss.TestedOn,
                            Guid = ss.Guid,
                            Id = ss.Id
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type CheckoutTestHistory expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core test history back to DAL with the same fourteen assignments, so a
            // round trip keeps every one of them.
            AddMapping(typeof(DataAccessLayer.Models.CheckoutTestHistory), typeof(CoreModel.CheckoutTestHistoryCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.CheckoutTestHistoryCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.CheckoutTestHistory
                        {
                            CheckoutStatusId = ss.CheckoutStatusId,
                            CheckoutType = ss.CheckoutType,
                            Comment = ss.Comment,
                            DataPointId = ss.DataPointId,
                            EngineeringUnit = ss.EngineeringUnit,
                            PresentValue = ss.PresentValue,
                            ProjectId = ss.ProjectId,
                            RecordTestValue = ss.RecordTestValue,
                            SensorOffset = ss.SensorOffset,
                            StateText = ss.StateText,
                            TestedBy = ss.TestedBy,
                            TestedOn = ss.TestedOn,
                            Guid = ss.Guid,
                            Id = ss.Id
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type CheckoutTestHistory expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a functional checkout position to the core model: the controller, data
            // point, parameter point, plant and project ids, the pinned flag and the position
            // type.
            AddMapping(typeof(CoreModel.DataPointFCPositionCoreModel), typeof(DataAccessLayer.Models.DataPointFCPosition), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.DataPointFCPosition;
                    if (ss != null)
                    {
                        return new CoreModel.DataPointFCPositionCoreModel
                        {
                            ControllerId = ss.ControllerId,
                            DataPointId = ss.DataPointId,
                            ParameterPointId = ss.ParameterPointId,
                            Id = ss.Id,
                            IsPinned = ss.IsPinned,
                            ProjectId = ss.ProjectId,
                            PlantId = ss.PlantId,
                            PositionType = ss.PositionType,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type DataPointFCPosition expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Reverse of the position entry, with the same eight properties.
            AddMapping(typeof(DataAccessLayer.Models.DataPointFCPosition), typeof(CoreModel.DataPointFCPositionCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.DataPointFCPositionCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.DataPointFCPosition
                        {
                            ControllerId = ss.ControllerId,
                            DataPointId = ss.DataPointId,
                            ParameterPointId = ss.ParameterPointId,
                            Id = ss.Id,
                            IsPinned = ss.IsPinned,
                            ProjectId = ss.ProjectId,
                            PlantId = ss.PlantId,
                            PositionType = ss.PositionType,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type DataPointFCPositionCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a point group to the core model. The DAL model holds InputDataPointIds and
            // InputParameterPointIds as JSON text, which Newtonsoft parses into int arrays here.
            AddMapping(typeof(CoreModel.DataPointGroupCoreModel), typeof(DataAccessLayer.Models.DataPointGroup), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.DataPointGroup;
                    if (ss != null)
                    {
                        // For example, the text [3,5] becomes an array holding 3 and 5. Text that
                        // is not a JSON array of integers makes DeserializeObject throw, and that
                        // exception passes out of Map to the caller.
                        return new CoreModel.DataPointGroupCoreModel
                        {
                            Id = ss.Id,
                            InputDataPointIds = JsonConvert.DeserializeObject<int[]>(ss.InputDataPointIds),
                            InputParameterPointIds = JsonConvert.DeserializeObject<int[]>(ss.InputParameterPointIds),
                            OutputDataPointId = ss.OutputDataPointId,
                            ProjectId = ss.ProjectId,
                            PlantId = ss.PlantId,
                            ControllerId = ss.ControllerId,
                            ControlLoopId = ss.ControlLoopId,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type DataPointGroup expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core group back to DAL. The two id arrays are written as JSON text, so an
            // array of 3 and 5 becomes [3,5]. A null array is written as the text null, which the
            // entry above reads back as a null array.
            AddMapping(typeof(DataAccessLayer.Models.DataPointGroup), typeof(CoreModel.DataPointGroupCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.DataPointGroupCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.DataPointGroup
                        {
                            Id = ss.Id,
                            InputDataPointIds = JsonConvert.SerializeObject(ss.InputDataPointIds),
                            InputParameterPointIds = JsonConvert.SerializeObject(ss.InputParameterPointIds),
                            OutputDataPointId = ss.OutputDataPointId,
                            ProjectId = ss.ProjectId,
                            PlantId = ss.PlantId,
                            ControllerId = ss.ControllerId,
                            ControlLoopId = ss.ControlLoopId,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type DataPointGroupCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core functional checkout history to DAL: status, comment, tester and test
            // time, plus the SOOId, plant, segment and project ids and the record's own Id and
            // Guid.
            AddMapping(typeof(DataAccessLayer.Models.FunctionalCheckoutHistory), typeof(CoreModel.FunctionalCheckoutHistoryCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.FunctionalCheckoutHistoryCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.FunctionalCheckoutHistory
                        {
                            CheckoutStatus = ss.CheckoutStatus,
                            ProjectId = ss.ProjectId,
                            Id = ss.Id,
                            Guid = ss.Guid,
                            Comment = ss.Comment,
                            SOOId = ss.SOOId,
                            TestedBy = ss.TestedBy,
                            TestedOn = ss.TestedOn,
                            PlantId = ss.PlantId,
                            SegmentId = ss.SegmentId,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type FunctionalCheckoutHistoryCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Reverse of the entry above, with the same ten properties.
            AddMapping(typeof(CoreModel.FunctionalCheckoutHistoryCoreModel), typeof(DataAccessLayer.Models.FunctionalCheckoutHistory), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.FunctionalCheckoutHistory;
                    if (ss != null)
                    {
                        return new CoreModel.FunctionalCheckoutHistoryCoreModel
                        {
                            ProjectId = ss.ProjectId,
                            Id = ss.Id,
                            Guid = ss.Guid,
                            Comment = ss.Comment,
                            CheckoutStatus = ss.CheckoutStatus,
                            SOOId = ss.SOOId,
                            TestedBy = ss.TestedBy,
                            TestedOn = ss.TestedOn,
                            PlantId = ss.PlantId,
                            SegmentId = ss.SegmentId,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type FunctionalCheckoutHistory expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts the core link between a functional checkout history and a reason to DAL,
            // copying five properties: the two linked ids, project, Id and Guid.
            AddMapping(typeof(DataAccessLayer.Models.FunctionalCheckoutReasonMapper), typeof(CoreModel.FunctionalCheckoutReasonMapperCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.FunctionalCheckoutReasonMapperCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.FunctionalCheckoutReasonMapper
                        {
                            ProjectId = ss.ProjectId,
                            Id = ss.Id,
                            Guid = ss.Guid,
                            FunctionalCheckoutHistoryId = ss.FunctionalCheckoutHistoryId,
                            ReasonId = ss.ReasonId,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type FunctionalCheckoutReasonMapperCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Reverse of the functional checkout reason link, with the same five properties.
            AddMapping(typeof(CoreModel.FunctionalCheckoutReasonMapperCoreModel), typeof(DataAccessLayer.Models.FunctionalCheckoutReasonMapper), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.FunctionalCheckoutReasonMapper;
                    if (ss != null)
                    {
                        return new CoreModel.FunctionalCheckoutReasonMapperCoreModel
                        {
                            ProjectId = ss.ProjectId,
                            Id = ss.Id,
                            Guid = ss.Guid,
                            FunctionalCheckoutHistoryId = ss.FunctionalCheckoutHistoryId,
                            ReasonId = ss.ReasonId,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type FunctionalCheckoutReasonMapper expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core parameter point to DAL: name, description, unit, min, max and
            // default values, instance id, and the controller, plant and project ids. The core
            // model's PointId is not read here; only Id is carried to the DAL object.
            AddMapping(typeof(DataAccessLayer.Models.ParameterPoint), typeof(CoreModel.ParameterPointCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.ParameterPointCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.ParameterPoint
                        {
                            Unit = ss.Unit,
                            ProjectId = ss.ProjectId,
                            Id = ss.Id,
                            Guid = ss.Guid,
                            ControllerId = ss.ControllerId,
                            DefaultValue = ss.DefaultValue,
                            Description = ss.Description,
                            MaxValue = ss.MaxValue,
                            MinValue = ss.MinValue,
                            Name = ss.Name,
                            PlantId = ss.PlantId,
                            InstanceId = ss.InstanceId
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type ParameterPointCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a DAL parameter point to the core model. Both Id and PointId are set from
            // the source's Id, so a parameter point with Id 42 comes out with Id 42 and PointId
            // 42.
            AddMapping(typeof(CoreModel.ParameterPointCoreModel), typeof(DataAccessLayer.Models.ParameterPoint), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.ParameterPoint;
                    if (ss != null)
                    {
                        return new CoreModel.ParameterPointCoreModel
                        {
                            PlantId = ss.PlantId,
                            Name = ss.Name,
                            MinValue = ss.MinValue,
                            MaxValue = ss.MaxValue,
                            ControllerId = ss.ControllerId,
                            DefaultValue = ss.DefaultValue,
                            Description = ss.Description,
                            Guid = ss.Guid,
                            Id = ss.Id,
                            PointId = ss.Id,
                            ProjectId = ss.ProjectId,
                            Unit = ss.Unit,
                            InstanceId = ss.InstanceId
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type ParameterPoint expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core segment to DAL, including TypicalSegmentGuid and
            // FunctionalCheckoutPercentage alongside the id, guid, name and controller, plant and
            // project ids.
            AddMapping(typeof(DataAccessLayer.Models.Segment), typeof(CoreModel.SegmentCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.SegmentCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.Segment
                        {
                            ProjectId = ss.ProjectId,
                            Id = ss.Id,
                            Guid = ss.Guid,
                            ControllerId = ss.ControllerId,
                            Name = ss.Name,
                            PlantId = ss.PlantId,
                            TypicalSegmentGuid = ss.TypicalSegmentGuid,
                            FunctionalCheckoutPercentage = ss.FunctionalCheckoutPercentage,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type SegmentCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Reverse of the segment entry, with the same eight properties.
            AddMapping(typeof(CoreModel.SegmentCoreModel), typeof(DataAccessLayer.Models.Segment), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.Segment;
                    if (ss != null)
                    {
                        return new CoreModel.SegmentCoreModel
                        {
                            PlantId = ss.PlantId,
                            Name = ss.Name,
                            ControllerId = ss.ControllerId,
                            Guid = ss.Guid,
                            Id = ss.Id,
                            ProjectId = ss.ProjectId,
                            TypicalSegmentGuid = ss.TypicalSegmentGuid,
                            FunctionalCheckoutPercentage = ss.FunctionalCheckoutPercentage,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type Segment expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core SOO to a DAL SOO: text, checkout status, display position,
            // LibOptionId, the segment, plant and project ids, and Id and Guid.
            AddMapping(typeof(DataAccessLayer.Models.SOO), typeof(CoreModel.SOOCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.SOOCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.SOO
                        {
                            ProjectId = ss.ProjectId,
                            Id = ss.Id,
                            Guid = ss.Guid,
                            CheckoutStatus = ss.CheckoutStatus,
                            PlantId = ss.PlantId,
                            SegmentId = ss.SegmentId,
                            Text = ss.Text,
                            DisplayPosition = ss.DisplayPosition,
                            LibOptionId = ss.LibOptionId,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type SOOCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Reverse of the SOO entry, with the same nine properties.
            AddMapping(typeof(CoreModel.SOOCoreModel), typeof(DataAccessLayer.Models.SOO), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.SOO;
                    if (ss != null)
                    {
                        return new CoreModel.SOOCoreModel
                        {
                            Text = ss.Text,
                            SegmentId = ss.SegmentId,
                            PlantId = ss.PlantId,
                            CheckoutStatus = ss.CheckoutStatus,
                            Guid = ss.Guid,
                            Id = ss.Id,
                            ProjectId = ss.ProjectId,
                            DisplayPosition = ss.DisplayPosition,
                            LibOptionId = ss.LibOptionId,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type SOO expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a core user to a DAL user. Only Id, FirstName, LastName and Email are
            // copied, so any other property of the new DAL object starts at its default.
            AddMapping(typeof(DataAccessLayer.Models.User), typeof(CoreModel.UserCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.UserCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.User
                        {
                            Email = ss.Email,
                            FirstName = ss.FirstName,
                            Id = ss.Id,
                            LastName = ss.LastName,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type UserCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts a DAL user to the core model, copying the same four properties.
            AddMapping(typeof(CoreModel.UserCoreModel), typeof(DataAccessLayer.Models.User), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.User;
                    if (ss != null)
                    {
                        return new CoreModel.UserCoreModel
                        {
                            Email = ss.Email,
                            FirstName = ss.FirstName,
                            Id = ss.Id,
                            LastName = ss.LastName,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type User expected");
                    }
                }
                else
                {
                    return null;
                }
            });
            // Converts core overview counters to DAL OverviewData in twenty-one assignments. These
            // cover Id and ProjectId, the controller, installed controller, data point and SOO
            // totals, and, for each of the functional, point and wiring checkouts, the passed,
            // failed, not tested, not required and unable-to-test counts.
            AddMapping(typeof(DataAccessLayer.Models.OverviewData), typeof(CoreModel.OverviewDataCoreModel), source =>
            {
                if (source != null)
                {
                    var ss = source as CoreModel.OverviewDataCoreModel;
                    if (ss != null)
                    {
                        return new DataAccessLayer.Models.OverviewData
                        {
                            ControllersCount = ss.ControllersCount,
                            DataPointsCount = ss.DataPointsCount,
                            FailedFuncCheckoutCount = ss.FailedFuncCheckoutCount,
                            FailedPointCheckoutCount = ss.FailedPointCheckoutCount,
                            FailedWiringCheckoutCount = ss.FailedWiringCheckoutCount,
                            Id = ss.Id,
                            InstalledControllersCount = ss.InstalledControllersCount,
                            NotRequiredFuncCheckoutCount = ss.NotRequiredFuncCheckoutCount,
                            NotRequiredPointCheckoutCount = ss.NotRequiredPointCheckoutCount,
                            NotRequiredWiringCheckoutCount = ss.NotRequiredWiringCheckoutCount,
                            NotTestedFuncCheckoutCount = ss.NotTestedFuncCheckoutCount,
                            NotTestedPointCheckoutCount = ss.NotTestedPointCheckoutCount,
                            NotTestedWiringCheckoutCount = ss.NotTestedWiringCheckoutCount,
                            PassedFuncCheckoutCount = ss.PassedFuncCheckoutCount,
                            PassedPointCheckoutCount = ss.PassedPointCheckoutCount,
                            PassedWiringCheckoutCount = ss.PassedWiringCheckoutCount,
                            ProjectId = ss.ProjectId,
                            SOOsCount = ss.SOOsCount,
                            UnableToTestFuncCheckoutCount = ss.UnableToTestFuncCheckoutCount,
                            UnableToTestPointCheckoutCount = ss.UnableToTestPointCheckoutCount,
                            UnableToTestWiringCheckoutCount = ss.UnableToTestWiringCheckoutCount,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type OverviewDataCoreModel expected");
                    }
                }
                else
                {
                    return null;
                }
            });

            // Converts DAL overview counters to the core model with the same twenty-one
            // assignments. This is the last registration CreateMappings makes, so the table is
            // complete before GetInstance publishes the mapper.
            AddMapping(typeof(CoreModel.OverviewDataCoreModel), typeof(DataAccessLayer.Models.OverviewData), source =>
            {
                if (source != null)
                {
                    var ss = source as DataAccessLayer.Models.OverviewData;
                    if (ss != null)
                    {
                        return new CoreModel.OverviewDataCoreModel
                        {
                            ControllersCount = ss.ControllersCount,
                            DataPointsCount = ss.DataPointsCount,
                            FailedFuncCheckoutCount = ss.FailedFuncCheckoutCount,
                            FailedPointCheckoutCount = ss.FailedPointCheckoutCount,
                            FailedWiringCheckoutCount = ss.FailedWiringCheckoutCount,
                            Id = ss.Id,
                            InstalledControllersCount = ss.InstalledControllersCount,
                            NotRequiredFuncCheckoutCount = ss.NotRequiredFuncCheckoutCount,
                            NotRequiredPointCheckoutCount = ss.NotRequiredPointCheckoutCount,
                            NotRequiredWiringCheckoutCount = ss.NotRequiredWiringCheckoutCount,
                            NotTestedFuncCheckoutCount = ss.NotTestedFuncCheckoutCount,
                            NotTestedPointCheckoutCount = ss.NotTestedPointCheckoutCount,
                            NotTestedWiringCheckoutCount = ss.NotTestedWiringCheckoutCount,
                            PassedFuncCheckoutCount = ss.PassedFuncCheckoutCount,
                            PassedPointCheckoutCount = ss.PassedPointCheckoutCount,
                            PassedWiringCheckoutCount = ss.PassedWiringCheckoutCount,
                            ProjectId = ss.ProjectId,
                            SOOsCount = ss.SOOsCount,
                            UnableToTestFuncCheckoutCount = ss.UnableToTestFuncCheckoutCount,
                            UnableToTestPointCheckoutCount = ss.UnableToTestPointCheckoutCount,
                            UnableToTestWiringCheckoutCount = ss.UnableToTestWiringCheckoutCount,
                        };
                    }
                    else
                    {
                        throw new ArgumentException("Object Mapper: Failed to map - object of type OverviewData expected");
                    }
                }
                else
                {
                    return null;
                }
            });
        }

        #endregion Private Methods
    }
}
