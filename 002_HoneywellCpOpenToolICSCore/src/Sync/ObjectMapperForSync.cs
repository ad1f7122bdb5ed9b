/*
 * Builds, once per process, two lookup tables that translate property names between local core
 * models and server sync models, keyed by an entity type name taken from EntityType enum names
 * such as "Project". The static constructor registers each property pair through the Map
 * overloads, which read only the member names out of the lambda expressions and pass them to
 * MapProperty. MapProperty writes the pair into the forward table (local to server) and the
 * reversed pair into the backward table (server to local). The public getters hand back the
 * per-entity inner dictionaries held in these static tables, so every instance sees the same
 * mappings.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Sync
{
    using System;
    using System.Collections.Generic;
    using ServerModels = Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
    using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
    using Honeywell.CpOpen.Tool.ICS.Core.Model;
    using Honeywell.CPOpen.Tool.ICS.DAL;
    using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
    using System.Linq.Expressions;
    using Honeywell.CPOpen.Tool.ICS.Core.Model;
    using Honeywell.CPOpen.Tool.ICS.DAL.Models;
    using Honeywell.CPOpen.Tool.ICS.Interfaces;
    using ModelBase = Honeywell.CpOpen.Tool.ICS.Core.Model.ModelBase;

    /// <summary>
    /// Map client to server mapping
    /// </summary>
    public partial class ObjectMapperForSync : IObjectMapperForSync
    {
        /// <summary>
        /// Type Property Mapping.
        /// </summary>
        private static readonly IDictionary<string, Dictionary<string, string>> TypePropertyLocalToServerMap;

        /// <summary>
        /// Reverse Mapping.
        /// </summary>
        private static readonly IDictionary<string, Dictionary<string, string>> TypePropertyServerToLocalMap;

        /// <summary>
        /// Initializes static members of the <see cref="ObjectMapperForSync"/> class.
        /// </summary>
        static ObjectMapperForSync()
        {
            // Both outer tables must exist before any Map call below, since MapProperty reads them
            // through GetLocalToServerMap and GetServerToLocalMap. Their keys use the default
            // ordinal comparer, so "Project" and "project" are different entity types.
            TypePropertyLocalToServerMap = new Dictionary<string, Dictionary<string, string>>();
            TypePropertyServerToLocalMap = new Dictionary<string, Dictionary<string, string>>();

            //ProjectCoreModel
            Map<ProjectCoreModel, Server.Interfaces.Models.Sync.Models.Project, string, Guid>(
                t1 => t1.Guid, t2 => t2.ProjectGuid, EntityType.Project.ToString());
            // The three-type-argument overload is used when both properties share one type. After
            // this line and its neighbours, the "Project" forward table holds Guid to ProjectGuid,
            // ProjectName to Name and ProjectDescription to Description, and the backward table
            // holds the same three pairs reversed.
            Map<ProjectCoreModel, Server.Interfaces.Models.Sync.Models.Project, string>(
                t1 => t1.ProjectName, t2 => t2.Name, EntityType.Project.ToString());
            Map<ProjectCoreModel, Server.Interfaces.Models.Sync.Models.Project, string>(
                t1 => t1.ProjectDescription, t2 => t2.Description, EntityType.Project.ToString());

            ////Subnet Model
            Map<SubnetCoreModel, Server.Interfaces.Models.Sync.Models.Subnet, string, Guid>(
                t1 => t1.Guid, t2 => t2.SubnetGuid, EntityType.Subnet.ToString());

            ////Channel Model
            Map<ChannelCoreModel, Server.Interfaces.Models.Sync.Models.Channel, string, Guid>(
                 t1 => t1.Guid, t2 => t2.ChannelGuid, EntityType.Channel.ToString());

            ////Controller Model
            Map<ControllerCoreModel, Server.Interfaces.Models.Sync.Models.Controller, string, Guid>(
                 t1 => t1.Guid, t2 => t2.ControllerGuid, EntityType.Controller.ToString());
            Map<ControllerCoreModel, Server.Interfaces.Models.Sync.Models.Controller, string>(
                t1 => t1.ControllerName, t2 => t2.Name, EntityType.Controller.ToString());
            Map<ControllerCoreModel, Server.Interfaces.Models.Sync.Models.Controller, string>(
               t1 => t1.ControllerDescription, t2 => t2.Description, EntityType.Controller.ToString());

            // Plant's entries go under the "Plant" key, separate from Controller's, so both can
            // map a local name to the same server name, Name, without one replacing the other.
            Map<PlantCoreModel, Server.Interfaces.Models.Sync.Models.Plant, string, Guid>(
                 t1 => t1.Guid, t2 => t2.PlantGuid, EntityType.Plant.ToString());
            Map<PlantCoreModel, Server.Interfaces.Models.Sync.Models.Plant, string>(
                t1 => t1.PlantName, t2 => t2.Name, EntityType.Plant.ToString());

            //DataPointModel
            Map<DataPointCoreModel, Server.Interfaces.Models.Sync.Models.Datapoint, string, Guid>(
                 t1 => t1.Guid, t2 => t2.DatapointGuid, EntityType.Datapoint.ToString());
            // Some DataPointCoreModel names change on the server side (DataPointName to Name,
            // PointDescription to Description), while the later ones keep the same name on both
            // sides. Identical names are still registered, so they appear in both tables.
            Map<DataPointCoreModel, Server.Interfaces.Models.Sync.Models.Datapoint, string>(
                t1 => t1.DataPointName, t2 => t2.Name, EntityType.Datapoint.ToString());
            Map<DataPointCoreModel, Server.Interfaces.Models.Sync.Models.Datapoint, string>(
                t1 => t1.PointDescription, t2 => t2.Description, EntityType.Datapoint.ToString());
            Map<DataPointCoreModel, Server.Interfaces.Models.Sync.Models.Datapoint, string>(
                t1 => t1.EngineeringUnit, t2 => t2.EngineeringUnit, EntityType.Datapoint.ToString());
            Map<DataPointCoreModel, Server.Interfaces.Models.Sync.Models.Datapoint, string>(
                t1 => t1.DeviceType, t2 => t2.DeviceType, EntityType.Datapoint.ToString());
            Map<DataPointCoreModel, Server.Interfaces.Models.Sync.Models.Datapoint, string>(
                t1 => t1.Characteristics, t2 => t2.Characteristics, EntityType.Datapoint.ToString());
            Map<DataPointCoreModel, Server.Interfaces.Models.Sync.Models.Datapoint, string>(
                t1 => t1.StateText, t2 => t2.StateText, EntityType.Datapoint.ToString());

            ////Checkout Reason Model
            Map<CheckoutReasonCoreModel, Server.Interfaces.Models.Sync.Models.CheckoutReasons, string, Guid>(
              t1 => t1.Guid, t2 => t2.ReasonGuid, EntityType.CheckoutReason.ToString());

            //// Checkout Test History Model
            Map<CheckoutTestHistoryCoreModel, Server.Interfaces.Models.Sync.Models.CheckoutTestHistory, string, Guid>(
              t1 => t1.Guid, t2 => t2.TestHistoryGuid, EntityType.CheckoutTestHistory.ToString());

            //// SegmentModel
            Map<SegmentCoreModel, Server.Interfaces.Models.Sync.Models.Segment, string, Guid>(
              t1 => t1.Guid, t2 => t2.SegmentGuid, EntityType.Segment.ToString());
            // The four-type overload with two equal property types records exactly what the
            // three-type overload would, because only the member names are stored.
            Map<SegmentCoreModel, Server.Interfaces.Models.Sync.Models.Segment, string, string>(
             t1 => t1.Name, t2 => t2.SegmentName, EntityType.Segment.ToString());
            // The property types differ (int locally, Guid on the server), but the tables hold
            // names only. This records ProjectId to ProjectID and nothing about converting the
            // values.
            Map<SegmentCoreModel, Server.Interfaces.Models.Sync.Models.Segment, int, Guid>(
            t1 => t1.ProjectId, t2 => t2.ProjectID, EntityType.Segment.ToString());
            Map<SegmentCoreModel, Server.Interfaces.Models.Sync.Models.Segment, int, Guid>(
           t1 => t1.PlantId, t2 => t2.PlantID, EntityType.Segment.ToString());

            ////SOO Model
            Map<SOOCoreModel, Server.Interfaces.Models.Sync.Models.SOO, string, Guid>(
              t1 => t1.Guid, t2 => t2.SOOID, EntityType.SOO.ToString());
            // DisplayPosition maps to DisplaySequence and Text to TextLang1. A lookup of "SOO" in
            // the backward table therefore turns the server name DisplaySequence back into
            // DisplayPosition.
            Map<SOOCoreModel, Server.Interfaces.Models.Sync.Models.SOO, int, int>(
             t1 => t1.DisplayPosition, t2 => t2.DisplaySequence, EntityType.SOO.ToString());
            Map<SOOCoreModel, Server.Interfaces.Models.Sync.Models.SOO, string, string>(
             t1 => t1.Text, t2 => t2.TextLang1, EntityType.SOO.ToString());
            // The local type argument is int? while the server side is Guid; as with the other
            // mixed-type pairs, only the names SegmentId and SegmentID are kept.
            Map<SOOCoreModel, Server.Interfaces.Models.Sync.Models.SOO, int?, Guid>(
            t1 => t1.SegmentId, t2 => t2.SegmentID, EntityType.SOO.ToString());
            Map<SOOCoreModel, Server.Interfaces.Models.Sync.Models.SOO, int, Guid>(
           t1 => t1.ProjectId, t2 => t2.ProjectID, EntityType.SOO.ToString());
            Map<SOOCoreModel, Server.Interfaces.Models.Sync.Models.SOO, int, Guid>(
          t1 => t1.PlantId, t2 => t2.PlantID, EntityType.SOO.ToString());
            Map<SOOCoreModel, Server.Interfaces.Models.Sync.Models.SOO, string, string>(
         t1 => t1.LibOptionId, t2 => t2.LibOptionId, EntityType.SOO.ToString());

            ////Functional Checkout History Model
            Map<FunctionalCheckoutHistoryCoreModel, Server.Interfaces.Models.Sync.Models.FunctionalCheckoutHistory, string, Guid>(
            t1 => t1.Guid, t2 => t2.TestHistoryGuid, EntityType.FunctionalCheckoutHistory.ToString());
            // Under the "FunctionalCheckoutHistory" key the forward table gains PlantId to PlantID
            // here, and SegmentId to SegmentID and CheckoutStatus to CheckoutStatusId below. Each
            // pair is also reversed in the backward table.
            Map<FunctionalCheckoutHistoryCoreModel, Server.Interfaces.Models.Sync.Models.FunctionalCheckoutHistory, int, Guid>(
     t1 => t1.PlantId, t2 => t2.PlantID, EntityType.FunctionalCheckoutHistory.ToString());
            Map<FunctionalCheckoutHistoryCoreModel, Server.Interfaces.Models.Sync.Models.FunctionalCheckoutHistory, int?, Guid>(
     t1 => t1.SegmentId, t2 => t2.SegmentID, EntityType.FunctionalCheckoutHistory.ToString());
            Map<FunctionalCheckoutHistoryCoreModel, Server.Interfaces.Models.Sync.Models.FunctionalCheckoutHistory, int, int>(
     t1 => t1.CheckoutStatus, t2 => t2.CheckoutStatusId, EntityType.FunctionalCheckoutHistory.ToString());

            ////Functional Checkout Reason Mapper
            Map<FunctionalCheckoutReasonMapperCoreModel, Server.Interfaces.Models.Sync.Models.FunctionalCheckoutReasonMapper, string, Guid>(
            t1 => t1.Guid, t2 => t2.HistoryReasonMappingGuid, EntityType.FunctionalCheckoutReasonMapper.ToString());
            // FunctionalCheckoutReasonMapper and HistoryReasonMapper both map Guid to
            // HistoryReasonMappingGuid, but under different entity keys, so neither entry
            // overwrites the other.
            Map<FunctionalCheckoutReasonMapperCoreModel, Server.Interfaces.Models.Sync.Models.FunctionalCheckoutReasonMapper, int, Guid>(
     t1 => t1.FunctionalCheckoutHistoryId, t2 => t2.TestHistoryId, EntityType.FunctionalCheckoutReasonMapper.ToString());

            ////Reason Mapper
            Map<HistoryReasonMapperCoreModel, Server.Interfaces.Models.Sync.Models.HistoryReasonMapper, string, Guid>(
            t1 => t1.Guid, t2 => t2.HistoryReasonMappingGuid, EntityType.HistoryReasonMapper.ToString());

            // ParameterPoint
            Map<ParameterPointCoreModel, Server.Interfaces.Models.Sync.Models.ParameterPoint, string, Guid>(
            t1 => t1.Guid, t2 => t2.ParameterPointGuid, EntityType.ParameterPoint.ToString());
            // ControllerId maps to ControllerID, while PlantId here maps to a server property
            // named PlantGuid, not PlantID as in the Segment and SOO entries. Each entity key
            // carries its own names.
            Map<ParameterPointCoreModel, Server.Interfaces.Models.Sync.Models.ParameterPoint, int, Guid>(
       t1 => t1.ControllerId, t2 => t2.ControllerID, EntityType.ParameterPoint.ToString());
            Map<ParameterPointCoreModel, Server.Interfaces.Models.Sync.Models.ParameterPoint, int, Guid>(
   t1 => t1.PlantId, t2 => t2.PlantGuid, EntityType.ParameterPoint.ToString());
            // InstanceId maps to ID, so the "ParameterPoint" backward table turns the server name
            // "ID" into "InstanceId".
            Map<ParameterPointCoreModel, Server.Interfaces.Models.Sync.Models.ParameterPoint, int, int>(
t1 => t1.InstanceId, t2 => t2.ID, EntityType.ParameterPoint.ToString());

            //DataPointGroup
            Map<DataPointGroupCoreModel, Server.Interfaces.Models.Sync.Models.DataPointGroup, int, Guid>(
            t1 => t1.PlantId, t2 => t2.PlantGuid, EntityType.ControlLoop.ToString());
            // Both DataPointGroupCoreModel pairs, this one and PlantId to PlantGuid above, are
            // stored under the "ControlLoop" key. Callers get them only by asking for the map by
            // that name, not by the model's name.
            Map<DataPointGroupCoreModel, Server.Interfaces.Models.Sync.Models.DataPointGroup, string, Guid>(
            t1 => t1.ControlLoopId, t2 => t2.ControlLoopID, EntityType.ControlLoop.ToString());

            //InstallChecklist
            Map<InstallChecklist, Server.Interfaces.Models.Sync.Models.InstallChecklist, string, string>(
            t1 => t1.ControllerInstallationComment, t2 => t2.ControllerInstallationComment, EntityType.InstallChecklist.ToString());
            Map<InstallChecklist, Server.Interfaces.Models.Sync.Models.InstallChecklist, string, string>(
           t1 => t1.NetworkInstallationComment, t2 => t2.NetworkInstallationComment, EntityType.InstallChecklist.ToString());
            Map<InstallChecklist, Server.Interfaces.Models.Sync.Models.InstallChecklist, string, string>(
           t1 => t1.PointWiringComment, t2 => t2.PointWiringComment, EntityType.InstallChecklist.ToString());
            // The local and server names differ here: PowerLineInstallationComment becomes
            // PowerLineInstallation, unlike the three comment fields above, which keep their
            // names.
            Map<InstallChecklist, Server.Interfaces.Models.Sync.Models.InstallChecklist, string, string>(
           t1 => t1.PowerLineInstallationComment, t2 => t2.PowerLineInstallation, EntityType.InstallChecklist.ToString());
            // As the last step of the static constructor, this call runs once, after every
            // property pair above is registered, while the class is being initialised before its
            // first use.
            RegisterUnderProcessorEntityTypes();
        }

        /// <summary>
        /// Maps the specified member expression.
        /// </summary>
        /// <typeparam name="T1">Type of entity of source.</typeparam>
        /// <typeparam name="T2">Type of entity of target.</typeparam>
        /// <typeparam name="TP1">Type of property of source.</typeparam>
        /// <typeparam name="TP2">Type of property of target.</typeparam>
        /// <param name="mapExpressionSource">The source map expression.</param>
        /// <param name="mapExpressionTarget">The target map expression.</param>
        /// <param name="resourceTypeName">Name of the resource type.</param>
        private static void Map<T1, T2, TP1, TP2>(Expression<Func<T1, TP1>> mapExpressionSource, Expression<Func<T2, TP2>> mapExpressionTarget, string resourceTypeName)
        {
            // The casts require each lambda body to be a plain member access such as t1 =>
            // t1.Guid. Any other body, including one the compiler wraps in a conversion, makes the
            // cast throw. Because these calls run in the static constructor, that failure surfaces
            // as a TypeInitializationException on first use of the class.
            var memberExpressionSource = (MemberExpression)mapExpressionSource.Body;
            var memberExpressionTarget = (MemberExpression)mapExpressionTarget.Body;

            // Passing only the member bodies on drops the type arguments, so TP1 and TP2 may
            // differ, as with int and Guid; nothing below looks at the property types.
            Map(memberExpressionSource, memberExpressionTarget, resourceTypeName);
        }

        /// <summary>
        /// Maps the specified member expression.
        /// </summary>
        /// <typeparam name="T1">Type of entity of source.</typeparam>
        /// <typeparam name="T2">Type of entity of target.</typeparam>
        /// <typeparam name="TP">Type of property.</typeparam>
        /// <param name="mapExpressionSource">The source map expression.</param>
        /// <param name="mapExpressionTarget">The target map expression.</param>
        /// <param name="resourceTypeName">Name of the resource type.</param>
        private static void Map<T1, T2, TP>(Expression<Func<T1, TP>> mapExpressionSource, Expression<Func<T2, TP>> mapExpressionTarget, string resourceTypeName)
        {
            // This overload makes both lambdas return the same type TP; otherwise it extracts the
            // member bodies exactly like the four-type version.
            var memberExpressionSource = (MemberExpression)mapExpressionSource.Body;
            var memberExpressionTarget = (MemberExpression)mapExpressionTarget.Body;

            Map(memberExpressionSource, memberExpressionTarget, resourceTypeName);
        }

        /// <summary>
        /// Maps the specified member expression source.
        /// </summary>
        /// <param name="memberExpressionSource">The member expression source.</param>
        /// <param name="memberExpressionTarget">The member expression target.</param>
        /// <param name="resourceTypeName">Name of the resource type.</param>
        private static void Map(MemberExpression memberExpressionSource, MemberExpression memberExpressionTarget, string resourceTypeName)
        {
            // Member.Name gives the bare property name, e.g. "ProjectName" for t1 =>
            // t1.ProjectName, without the declaring type. The entity is therefore identified only
            // by resourceTypeName.
            var sourceMemberName = memberExpressionSource.Member.Name;
            var targetMemberName = memberExpressionTarget.Member.Name;

            MapProperty(sourceMemberName, targetMemberName, resourceTypeName);
        }

        /// <summary>
        /// Maps the property.
        /// </summary>
        /// <param name="localPropertyName">Name of the local property.</param>
        /// <param name="serverPropertyName">Name of the server property.</param>
        /// <param name="resourceTypeName">Name of the resource type.</param>
        private static void MapProperty(string localPropertyName, string serverPropertyName, string resourceTypeName)
        {
            // Both inner tables are fetched, and each is created empty on first use for this
            // entity name. The first pair registered for, say, "Subnet" therefore also creates
            // that entity's entries in both outer tables.
            var propertyMap = GetLocalToServerMap(resourceTypeName);
            var reversePropertyMap = GetServerToLocalMap(resourceTypeName);

            // POST Call
            AddToMap(propertyMap, localPropertyName, serverPropertyName);

            // GET Call
            AddToMap(reversePropertyMap, serverPropertyName, localPropertyName);
        }

        /// <summary>
        /// Attaches member level mapping.
        /// </summary>
        /// <param name="propertyMap">The property map.</param>
        /// <param name="sourceMemberPropertyName">Name of source member property.</param>
        /// <param name="targetMemberPropertyName">Name of target member property.</param>
        private static void AddToMap(IDictionary<string, string> propertyMap, string sourceMemberPropertyName, string targetMemberPropertyName)
        {
            // Assigning through the indexer when the key exists, not calling Add, lets a later
            // registration of the same source name replace the earlier target instead of throwing
            // ArgumentException. In the backward table this means two local names mapped to one
            // server name leave only the later local name.
            if (propertyMap.ContainsKey(sourceMemberPropertyName))
            {
                propertyMap[sourceMemberPropertyName] = targetMemberPropertyName;
            }
            else
            {
                propertyMap.Add(sourceMemberPropertyName, targetMemberPropertyName);
            }
        }

        /// <summary>
        /// Gets the local to server property map.
        /// </summary>
        /// <param name="entityTypeName">The entity type.</param>
        /// <returns></returns>
        public IDictionary<string, string> GetLocalToServerPropertyMap(string entityTypeName)
        {
            // The returned dictionary is the live static inner table, not a copy. Entries a caller
            // adds or removes change the mapping for every instance and every later call.
            return GetLocalToServerMap(entityTypeName);
        }

        /// <summary>
        /// Gets the local to server mapping.
        /// </summary>
        /// <param name="entityTypeName">The entity type.</param>
        /// <returns></returns>
        private static IDictionary<string, string> GetLocalToServerMap(string entityTypeName)
        {
            // An unknown name is not an error: an empty table is created and stored, so the getter
            // never returns null, and an empty result means no pairs were registered for that
            // name. A null name makes ContainsKey throw ArgumentNullException.
            if (!TypePropertyLocalToServerMap.ContainsKey(entityTypeName))
            {
                TypePropertyLocalToServerMap.Add(entityTypeName, new Dictionary<string, string>());
            }

            return TypePropertyLocalToServerMap[entityTypeName];
        }

        /// <summary>
        /// Gets the server to local property map.
        /// </summary>
        /// <param name="entityTypeName">The entity type.</param>
        /// <returns></returns>
        public IDictionary<string, string> GetServerToLocalPropertyMap(string entityTypeName)
        {
            // As with the forward map, the caller gets the shared backward table itself, keyed by
            // server property name, e.g. "Name" to "ProjectName" for "Project".
            return GetServerToLocalMap(entityTypeName);
        }

        /// <summary>
        /// Gets the server to local mapping.
        /// </summary>
        /// <param name="entityTypeName">The entity type.</param>
        /// <returns></returns>
        private static IDictionary<string, string> GetServerToLocalMap(string entityTypeName)
        {
            // Mirrors GetLocalToServerMap, including storing an empty table for a name never
            // registered. Registrations made through MapProperty therefore add the same keys to
            // both outer tables.
            if (!TypePropertyServerToLocalMap.ContainsKey(entityTypeName))
            {
                TypePropertyServerToLocalMap.Add(entityTypeName, new Dictionary<string, string>());
            }

            return TypePropertyServerToLocalMap[entityTypeName];
        }
    }
}
