using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// Base of the view models that screens bind to. A property takes its new value at once, on
    /// whatever thread sets it; the change notification is raised on the UI thread through
    /// UITaskExecutor, because the screen bindings update views from it.
    /// </summary>
    public abstract class ObservableViewModel : ObservableObject
    {
        /// <summary>
        /// Property values by property name; a property never set reads as its type's default.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Raises PropertyChanged on the UI thread: at once when called there, queued otherwise.
        /// Nothing is queued while no one listens.
        /// </summary>
        public override void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChangedHandler != null)
            {
                UITaskExecutor.Execute(() => base.RaisePropertyChanged(propertyName));
            }
        }

        protected T Get<T>([CallerMemberName] string propertyName = null)
        {
            object value;
            return _values.TryGetValue(propertyName, out value) ? (T)value : default(T);
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the stored one.
        /// </summary>
        protected void Set<T>(T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(Get<T>(propertyName), value))
            {
                return;
            }

            _values[propertyName] = value;
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Calls the handler that a screen assigned to one of the delegate properties, on the UI
        /// thread; the handler is looked up there, so a screen that is still being built when the
        /// value arrives gets it.
        /// </summary>
        protected void RaiseOnUIThread<T>(Func<EventHandler<EventArgs<T>>> handler, T value)
        {
            UITaskExecutor.Execute(() => handler()?.Invoke(this, new EventArgs<T>(value)));
        }
    }
}
