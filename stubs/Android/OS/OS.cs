// Stand-in for Android.OS (Mono.Android): bundles, the main looper with its queue of posted
// work, handlers, and the build version.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;

namespace Android.OS
{
    public interface IParcelable : IJavaObject
    {
    }

    /// <summary>A map of typed values (intent extras, fragment arguments, saved state).</summary>
    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();

        public Bundle()
        {
        }

        internal Bundle(Bundle other)
        {
            foreach (var pair in other.Map)
            {
                Map[pair.Key] = pair.Value;
            }
        }

        public bool ContainsKey(string key) => Map.ContainsKey(key);

        /// <summary>The value as an object: numbers and flags boxed, strings as Java strings.</summary>
        public Java.Lang.Object Get(string key)
        {
            if (!Map.TryGetValue(key, out var value) || value == null)
            {
                return null;
            }
            if (value is Java.Lang.Object javaObject)
            {
                return javaObject;
            }
            if (value is string text)
            {
                return new Java.Lang.String(text);
            }
            return new Java.Lang.Object.Value(value);
        }

        public int GetInt(string key) => GetInt(key, 0);

        public int GetInt(string key, int defaultValue) => Map.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public bool GetBoolean(string key) => GetBoolean(key, false);

        public bool GetBoolean(string key, bool defaultValue) => Map.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;

        public string GetString(string key) => Map.TryGetValue(key, out var v) ? v as string : null;

        public void PutInt(string key, int value) => Map[key] = value;

        public void PutBoolean(string key, bool value) => Map[key] = value;

        public void PutString(string key, string value) => Map[key] = value;
    }

    /// <summary>
    /// The UI thread's queue. The device program calls <see cref="PrepareMainLooper"/> on its UI
    /// thread and then <see cref="RunPending"/> / <see cref="RunFor"/> between its commands. Until a
    /// thread is prepared, every thread counts as the UI thread and posted work runs at once.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        private static readonly Looper Main = new Looper();
        private readonly object _lock = new object();
        private readonly List<KeyValuePair<DateTime, Action>> _queue = new List<KeyValuePair<DateTime, Action>>();

        private Looper()
        {
        }

        public static Looper MainLooper => Main;

        public Thread Thread { get; private set; }

        public static Looper MyLooper() => Main.IsCurrentThread ? Main : null;

        /// <summary>Makes the calling thread the UI thread.</summary>
        public static void PrepareMainLooper() => Main.Thread = Thread.CurrentThread;

        internal bool IsCurrentThread => Thread == null || Thread == Thread.CurrentThread;

        internal void Post(Action action, long delayMillis)
        {
            if (Thread == null)
            {
                if (delayMillis <= 0)
                {
                    Run(action);
                }
                else
                {
                    Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => Run(action));
                }
                return;
            }
            lock (_lock)
            {
                var due = DateTime.UtcNow.AddMilliseconds(delayMillis);
                var index = _queue.FindIndex(item => item.Key > due);
                _queue.Insert(index < 0 ? _queue.Count : index, new KeyValuePair<DateTime, Action>(due, action));
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>Runs the work that is due now, including work it posts; returns how many ran.</summary>
        public int RunPending()
        {
            var count = 0;
            while (TryTakeDue(out var action))
            {
                Run(action);
                count++;
            }
            return count;
        }

        /// <summary>Runs work as it comes due for the given time.</summary>
        public void RunFor(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            while (true)
            {
                RunPending();
                lock (_lock)
                {
                    var now = DateTime.UtcNow;
                    if (now >= end)
                    {
                        return;
                    }
                    var wake = _queue.Count > 0 && _queue[0].Key < end ? _queue[0].Key : end;
                    if (wake > now)
                    {
                        Monitor.Wait(_lock, wake - now);
                    }
                }
            }
        }

        private bool TryTakeDue(out Action action)
        {
            lock (_lock)
            {
                if (_queue.Count > 0 && _queue[0].Key <= DateTime.UtcNow)
                {
                    action = _queue[0].Value;
                    _queue.RemoveAt(0);
                    return true;
                }
            }
            action = null;
            return false;
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (AndroidEnvironment.RaiseUnhandled(e))
            {
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        public Handler() : this(Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        public bool Post(Action action)
        {
            _looper.Post(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Post(action, delayMillis);
            return true;
        }
    }

    public enum BuildVersionCodes
    {
        P = 28,
        Q = 29,
        R = 30,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public static class Environment
    {
        /// <summary>The app may write to this machine's storage.</summary>
        public static bool IsExternalStorageManager => true;
    }
}
