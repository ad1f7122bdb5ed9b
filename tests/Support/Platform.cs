using System;
using System.Collections.Concurrent;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Core.Android;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Init;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;

namespace Tests.Support
{
    /// <summary>
    /// Registers what the phone's platform step registers: the app's FileManager and BACnet stack
    /// wrapper, and the small test types below for the preferences and the UI thread.
    /// </summary>
    public class TestPlatformInitializer : BaseInitializer
    {
        public override void Initialize()
        {
            var container = InversionOfControlWrapper.GetInstance();
            container.RegisterInstance<IUserPreferences>(new TestPreferences());
            container.Register<IFileManager, FileManager>();
            container.Register<IUIThreadChecker, TestUIThreadChecker>();
            container.Register<IBacnetStackWrapper, BacnetStackWrapper>();
        }
    }

    /// <summary>
    /// Preferences kept in memory; a missing key reads as the type's default.
    /// </summary>
    public class TestPreferences : IUserPreferences
    {
        private readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

        public void SetValue(string key, object anyValue) => _values[key] = anyValue;

        public T GetValue<T>(string key) => (T)GetValue(typeof(T), key);

        public object GetValue(Type type, string key) =>
            _values.TryGetValue(key, out var value) ? Convert.ChangeType(value, type) : (type.IsValueType ? Activator.CreateInstance(type) : null);

        public void ClearSaves() => _values.Clear();

        public bool DoesValueExist(string key) => _values.ContainsKey(key);
    }

    /// <summary>
    /// Tests have no UI thread.
    /// </summary>
    public class TestUIThreadChecker : IUIThreadChecker
    {
        public bool IsUIThread => false;
    }
}
