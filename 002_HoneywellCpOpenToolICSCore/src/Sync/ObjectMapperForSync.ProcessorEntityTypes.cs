namespace Honeywell.CPOpen.Tool.ICS.Core.Sync
{
    using System.Collections.Generic;
    using Honeywell.CPOpen.Tool.Server.Interfaces.Common;

    public partial class ObjectMapperForSync
    {
        /// <summary>
        /// Entity types whose maps are registered under one name while their changeset processors
        /// and change tracking rows use another.
        /// </summary>
        private static readonly Dictionary<EntityType, EntityType> ProcessorEntityTypes = new Dictionary<EntityType, EntityType>
        {
            { EntityType.Datapoint, EntityType.BacnetDatapoint },
            { EntityType.CheckoutTestHistory, EntityType.PointHistory },
            { EntityType.CheckoutReason, EntityType.CheckoutReasons },
            { EntityType.ParameterPoint, EntityType.ParameterPoint_V2 },
            { EntityType.ControlLoop, EntityType.DataPointGroup },
            { EntityType.InstallChecklist, EntityType.IcsInstallChecklist_V1 }
        };

        /// <summary>
        /// Makes the processors' names find the same maps as the registered names.
        /// </summary>
        private static void RegisterUnderProcessorEntityTypes()
        {
            foreach (var pair in ProcessorEntityTypes)
            {
                TypePropertyLocalToServerMap[pair.Value.ToString()] = TypePropertyLocalToServerMap[pair.Key.ToString()];
                TypePropertyServerToLocalMap[pair.Value.ToString()] = TypePropertyServerToLocalMap[pair.Key.ToString()];
            }
        }
    }
}
