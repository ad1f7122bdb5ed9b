// Namespaces that files of this project import or alias without using any type from them.

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Common { }

namespace Honeywell.CPOpen.Tool.ICS.Core.Util { }

namespace Honeywell.CPOpen.Tool.ICS.Core.BacnetHandler { }

namespace Honeywell.CPOpen.Tool.ICS.Core.Model.SpecializedSO.LibSO { }

namespace Honeywell.CpOpen.Tool.ICS.Core.Model.ModelBase { }
