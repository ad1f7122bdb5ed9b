using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util
{
    /// <summary>
    /// Maps the model name a controller reports to its controller type.
    /// </summary>
    public static class ControllerTypeMapperHelper
    {
        /// <summary>
        /// Type id of operator panels, which the network view leaves out.
        /// </summary>
        public const int CP_HMI = (int)DbControllerType.CP_HMI;

        private static readonly Dictionary<string, DbControllerType> ModelNames = new Dictionary<string, DbControllerType>
        {
            { "CP-IPC", DbControllerType.CP_IPC },
            { "CP-CORE", DbControllerType.CP_CORE },
            { "CP-VAV", DbControllerType.CP_VAV },
            { "CP-SPC", DbControllerType.CP_SPC },
            { "CPO-VAV2A", DbControllerType.CPO_VAV2A }
        };

        /// <summary>
        /// The model name as text, trimmed; an empty string when there is none.
        /// </summary>
        public static string GetControllerType(object modelNameValue)
        {
            return TypeCast.ToString(modelNameValue).Trim();
        }

        /// <summary>
        /// The type of a model name; None for a name that is not known.
        /// </summary>
        public static DbControllerType GetDbControllerType(string controllerType)
        {
            DbControllerType type;
            return ModelNames.TryGetValue(controllerType, out type) ? type : DbControllerType.None;
        }

        /// <summary>
        /// Controller types that answer read-property-multiple requests.
        /// </summary>
        public static List<DbControllerType> GetRpmSupportedControllerTypeMapper()
        {
            return new List<DbControllerType>
            {
                DbControllerType.CP_IPC, DbControllerType.CP_CORE, DbControllerType.CP_VAV,
                DbControllerType.CP_SPC, DbControllerType.CPO_VAV2A
            };
        }

        public static bool IsRpmSupported(DbControllerType controllerType)
        {
            return GetRpmSupportedControllerTypeMapper().Contains(controllerType);
        }
    }

    public static class ControllerTypeUtility
    {
        /// <summary>
        /// True for the id of a known controller type.
        /// </summary>
        public static bool IsSupportedController(int controllerTypeId)
        {
            return controllerTypeId != (int)DbControllerType.None && Enum.IsDefined(typeof(DbControllerType), controllerTypeId);
        }
    }
}
