/*
 * Serves fixed test data listing which configuration and firmware files each controller model and
 * firmware version exposes. Get, GetFirmwareFile and IsControllerSupported each normalise the raw
 * version string through GetControllerVersion, build the store on first use, trim the model name
 * and search the store. The store is cached in _controllerConfigStore for the life of the instance
 * and never rebuilt. Lookups that match nothing return empty arrays rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.ObjectCreate;

namespace TestBacnetStack
{
    public class ControllerConfigurationFilesDetailsProvider : IControllerConfigurationFilesDetailsProvider
    {
        /// <summary>
        /// Maps a substring that may occur in a reported version string to the normalised version
        /// kept in the store. For example, "Rev v2.5" contains "v2.5" and normalises to "2.5".
        /// </summary>
        private readonly IDictionary<string, string> _supportedVersions;

        /// <summary>
        /// Null until the first public lookup builds it; every later call reuses the same array.
        /// </summary>
        private ControllerJsonData[] _controllerConfigStore;


        #region Json reader

        public ControllerConfigurationFilesDetailsProvider()
        {
            _supportedVersions = new Dictionary<string, string>();
            _supportedVersions.Add(" 2.2", "2.2");
            _supportedVersions.Add(" 2.1", "2.1");
            _supportedVersions.Add("v2.5", "2.5");
            _supportedVersions.Add("v2.6", "2.6");
            _supportedVersions.Add("v2.1", "2.1");
            _supportedVersions.Add("1.3", "1.3");
        }

        /// <summary>
        /// Returns the configuration files of the entry whose normalised version and trimmed model
        /// name both match. For example, ("CP-VAV ", "v2.5") finds the 2.5 CP-VAV entry and returns
        /// its seven files. An unrecognised version becomes an empty string, which no entry has, so
        /// the result is an empty array. Throws if modelName or version is null.
        /// </summary>
        public ConfigurationFilesDetails[] Get(string modelName, string version)
        {
            var controllerVersion = GetControllerVersion(version);

            if (_controllerConfigStore == null)
            {
                _controllerConfigStore = JsonReader();
            }

            // Trimming lets stray spaces pass the exact, case-sensitive comparison below.
            modelName = modelName.Trim();

            var controllerModel =
                _controllerConfigStore.FirstOrDefault(
                    x => x.FirmwareVersion == controllerVersion && x.ModelName == modelName);
            if (controllerModel != null)
            {
                return controllerModel.ConfigurationFiles;
            }

            return new ConfigurationFilesDetails[0];
        }

        /// <summary>
        /// Same lookup as Get, but returns the firmware list. For example, ("CP-IPC", " 2.2")
        /// yields a single "bin" entry.
        /// </summary>
        public FirmwareFileDetails[] GetFirmwareFile(string modelName, string version)
        {
            {
                var controllerVersion = GetControllerVersion(version);

                if (_controllerConfigStore == null)
                {
                    _controllerConfigStore = JsonReader();
                }

                modelName = modelName.Trim();

                var controllerModel =
                    _controllerConfigStore.FirstOrDefault(
                        x => x.FirmwareVersion == controllerVersion && x.ModelName == modelName);
                if (controllerModel != null)
                {
                    return controllerModel.firmwareFiles;
                }

                return new FirmwareFileDetails[0];
            }
        }

        /// <summary>
        /// Returns the value of the first key found anywhere in version by ordinal, case-sensitive
        /// substring search. Returns an empty string when no key occurs.
        /// </summary>
        private string GetControllerVersion(string version)
        {
            foreach (var versionKey in _supportedVersions.Keys)
            {
                if (version.Contains(versionKey))
                {
                    return _supportedVersions[versionKey];
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Requires only that the version normalises to a supported value; the model check ignores
        /// the version. So ("CPO-VAV2A", "v2.1") returns true, although Get returns no files for
        /// that pair. A null modelName gives false.
        /// </summary>
        public bool IsControllerSupported(string modelName, string version)
        {
            if (string.IsNullOrEmpty(GetControllerVersion(version)))
            {
                return false;
            }
             
            if (_controllerConfigStore == null)
            {
                _controllerConfigStore = JsonReader();
            }

            // The model name is trimmed here, as in Get and GetFirmwareFile.
            return _controllerConfigStore.Any(x => x.ModelName == modelName?.Trim());
        }

        /// <summary>
        /// Returns the hard-coded store; no file is read.
        /// </summary>
        private ControllerJsonData[] JsonReader()
        {
            return GetControllerData();
        }

        /// <summary>
        /// Builds six entries: CP-IPC for 2.1 and 2.2, CP-CORE for 2.1, CP-VAV and CP-SPC for 2.5,
        /// and CPO-VAV2A for 2.6. No entry uses 1.3, so lookups that normalise to it return empty
        /// arrays.
        /// </summary>
        private ControllerJsonData[] GetControllerData()
        {
            var Cpipc210 = new ControllerJsonData()
            {
                FirmwareVersion = "2.1",
                ModelName = "CP-IPC",
                ConfigurationFiles =
                    GetConfigurationFiles("sch", "racl", "pnt", "pts", "mod", "ioc", "adm", "dls"),
                firmwareFiles = GetFirmwareFiles(new[] { "bin" })
            };

            var CpCore210 = new ControllerJsonData()
            {
                FirmwareVersion = "2.1",
                ModelName = "CP-CORE",
                ConfigurationFiles =
                    GetConfigurationFiles("sch", "racl", "pnt", "pts", "mod", "ioc", "adm", "dls"),
                firmwareFiles = GetFirmwareFiles(new[] { "bin" })
            };

            var Cpipc220 = new ControllerJsonData()
            {
                FirmwareVersion = "2.2",
                ModelName = "CP-IPC",
                ConfigurationFiles =
                    GetConfigurationFiles("sch", "racl", "pnt", "pts", "mod", "ioc", "adm", "dls"),
                firmwareFiles = GetFirmwareFiles(new[] { "bin" })
            };

            var Cpvav12 = new ControllerJsonData()
            {
                FirmwareVersion = "2.5",
                ModelName = "CP-VAV",
                ConfigurationFiles =
                     GetConfigurationFiles("sch", "racl", "pnt", "pts", "ioc", "adm", "dls"),
                firmwareFiles = GetFirmwareFiles(new[] { "frm" })
            };

            var Cpspc13 = new ControllerJsonData()
            {
                FirmwareVersion = "2.5",
                ModelName = "CP-SPC",
                ConfigurationFiles =
                     GetConfigurationFiles("sch", "racl", "pnt", "pts", "ioc", "adm", "dls"),
                firmwareFiles = GetFirmwareFiles(new[] { "frm" })
            };

            // Only this entry adds scfg and spxy, which gives it nine configuration files.
            var CpoVav2a = new ControllerJsonData()
            {
                FirmwareVersion = "2.6",
                ModelName = "CPO-VAV2A",
                ConfigurationFiles =
                     GetConfigurationFiles(new[] { "sch", "racl", "pnt", "pts", "ioc", "adm", "dls", "scfg", "spxy" }),
                firmwareFiles = GetFirmwareFiles(new[] { "frm" })
            };
            // No two entries share a model and version, so FirstOrDefault finds at most one match
            // whatever the order.
            return new[] { Cpipc210, Cpipc220, Cpvav12, CpoVav2a, Cpspc13, CpCore210 };
        }

        /// <summary>
        /// Creates one entry per type, in the given order, using the type as both FileType and
        /// ObjectName and MaxInstance as the instance id.
        /// </summary>
        private static ConfigurationFilesDetails[] GetConfigurationFiles(params string[] fileTypeList)
        {
            var configurationsFilesList = new List<ConfigurationFilesDetails>();
            foreach (var fileTypeName in fileTypeList)
            {
                configurationsFilesList.Add(ConfigurationFilesDetails(fileTypeName, MaxInstance, fileTypeName));
            }

            return configurationsFilesList.ToArray();
        }

        /// <summary>
        /// Get the firmware files
        /// </summary>
        /// <param name="fileTypeList">Accepts file type list</param>
        /// <returns>list of firmware files</returns>
        private static FirmwareFileDetails[] GetFirmwareFiles(params string[] fileTypeList)
        {
            var configurationsFilesList = new List<FirmwareFileDetails>();
            foreach (var fileTypeName in fileTypeList)
            {
                // Unlike configuration entries, every firmware entry gets the fixed object name
                // "Firmware" instead of its type.
                configurationsFilesList.Add(FirmwareFileDetails(fileTypeName, MaxInstance, "Firmware"));
            }

            return configurationsFilesList.ToArray();
        }
        /// <summary>
        /// FirmwareFileDetails
        /// </summary>
        /// <param name="fileType">input file type</param>
        /// <param name="instanceId">input object instance</param>
        /// <param name="objectName">input object name</param>
        /// <returns>after calling method gets FirmwareFileDetails</returns>
        static FirmwareFileDetails FirmwareFileDetails(string fileType, uint instanceId, string objectName)
        {
            return new FirmwareFileDetails()
            {
                FileType = fileType,
                InstanceId = instanceId,
                ObjectName = objectName
            };
        }

        /// <summary>
        /// Builds the same three fields as the firmware factory above, but for configuration file
        /// entries.
        /// </summary>
        static ConfigurationFilesDetails ConfigurationFilesDetails(string fileType, uint instanceId, string objectName)
        {
            return new ConfigurationFilesDetails()
            {
                FileType = fileType,
                InstanceId = instanceId,
                ObjectName = objectName
            };
        }
        #endregion

        /// <summary>
        /// 0x3FFFFF is 4194303, the largest 22-bit value and the top of the BACnet object instance
        /// range; every file entry uses it.
        /// </summary>
        private const uint MaxInstance = 0x3FFFFF;
    }

}
