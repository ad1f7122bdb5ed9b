// Stand-in for the phone's activity manager: keeps the app's activities in a stack, creates and
// runs them through their lifecycle as StartActivity, StartActivityForResult, SetResult and
// Finish ask, and hands results back to the activity that asked for them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace AndroidHost
{
    internal sealed class DeviceHost : IDeviceHost
    {
        private sealed class Record
        {
            public Activity Activity;
            public Activity Caller;
            public int RequestCode;
            public bool Started;
            public bool Resumed;
            public readonly List<Tuple<int, Result, Intent>> Results = new List<Tuple<int, Result, Intent>>();
        }

        private readonly Assembly _app;
        private readonly Handler _handler = new Handler(Looper.MainLooper);
        private readonly List<Record> _stack = new List<Record>();
        private readonly List<Intent> _outside = new List<Intent>();

        public DeviceHost(Assembly app)
        {
            _app = app;
        }

        /// <summary>The activity on top (the one shown), or null.</summary>
        public Activity Top => _stack.LastOrDefault()?.Activity;

        /// <summary>The dialogs in view: those of the top activity (a covered activity's dialogs are hidden with it).</summary>
        public IList<Dialog> ShownDialogs => Dialog.Showing.Where(d => !(d.Context is Activity) || d.Context == Top).ToList();

        /// <summary>The activities, bottom first.</summary>
        public IEnumerable<Activity> Stack => _stack.Select(r => r.Activity).ToList();

        /// <summary>Intents for other apps (share, e-mail) asked for since the last call.</summary>
        public IList<Intent> TakeOutsideIntents()
        {
            lock (_outside)
            {
                var intents = _outside.ToList();
                _outside.Clear();
                return intents;
            }
        }

        /// <summary>Finds the activity class and starts it on the UI thread once the caller's work is done.</summary>
        public void StartActivity(Context caller, Intent intent, int requestCode)
        {
            if (intent.Component == null)
            {
                lock (_outside)
                {
                    _outside.Add(intent);
                }
                // The other app (a share target, a browser) comes back at once; a caller waiting for
                // its result gets Canceled, as a chooser gives.
                var waiting = _stack.FirstOrDefault(r => r.Activity == caller);
                if (requestCode >= 0 && waiting != null)
                {
                    _handler.Post(() =>
                    {
                        Pause(waiting);
                        waiting.Results.Add(Tuple.Create(requestCode, Result.Canceled, (Intent)null));
                        Resume(waiting);
                    });
                }
                return;
            }
            // The app's own activities, and those of the libraries it uses (the sign-in page).
            var type = _app.GetType(intent.Component.ClassName)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(intent.Component.ClassName)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("Unable to find explicit activity class " + intent.Component.ClassName);
            _handler.Post(() => Launch(type, intent, caller as Activity, requestCode));
        }

        public void FinishActivity(Activity activity) => _handler.Post(() => Close(activity));

        /// <summary>Closes the activity and those below it.</summary>
        public void FinishAffinity(Activity activity)
        {
            var index = _stack.FindIndex(r => r.Activity == activity);
            _handler.Post(() => Close(activity));
            for (var i = index - 1; i >= 0; i--)
            {
                _stack[i].Activity.Finish();
            }
        }

        public void FinishActivity(Activity caller, int requestCode)
        {
            _stack.FirstOrDefault(r => r.Caller == caller && r.RequestCode == requestCode)?.Activity.Finish();
        }

        /// <summary>Pauses the shown activity, creates, starts and resumes the new one, then stops the old one.</summary>
        private void Launch(Type type, Intent intent, Activity caller, int requestCode)
        {
            var previous = _stack.LastOrDefault();
            Pause(previous);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            if (attribute?.Label != null)
            {
                activity.Title = Label(activity, attribute.Label);
            }
            if (attribute != null && attribute.ScreenOrientation != ScreenOrientation.Unspecified)
            {
                activity.RequestedOrientation = attribute.ScreenOrientation;
            }
            var record = new Record { Activity = activity, Caller = caller, RequestCode = requestCode };
            _stack.Add(record);
            activity.PerformCreate(null);
            // An activity that finishes in OnCreate is neither started nor resumed.
            if (!activity.IsFinishing)
            {
                activity.PerformStart();
                record.Started = true;
                Resume(record);
            }
            if (previous != null && previous.Started && _stack.LastOrDefault() != previous)
            {
                previous.Activity.PerformStop();
                previous.Started = false;
            }
        }

        /// <summary>Removes a finishing activity; the one below comes back with its results first.</summary>
        private void Close(Activity activity)
        {
            var record = _stack.FirstOrDefault(r => r.Activity == activity);
            if (record == null)
            {
                return;
            }
            var wasTop = record == _stack.Last();
            Pause(record);
            _stack.Remove(record);
            if (record.RequestCode >= 0 && record.Caller != null)
            {
                _stack.FirstOrDefault(r => r.Activity == record.Caller)?.Results.Add(Tuple.Create(record.RequestCode, activity.ResultCode, activity.ResultData));
            }
            if (wasTop && _stack.Count > 0 && !_stack.Last().Activity.IsFinishing)
            {
                var next = _stack.Last();
                if (!next.Started)
                {
                    next.Activity.PerformRestart();
                    next.Activity.PerformStart();
                    next.Started = true;
                }
                Resume(next);
            }
            if (record.Started)
            {
                activity.PerformStop();
            }
            activity.PerformDestroy();
        }

        /// <summary>Delivers waiting results, then resumes the activity unless it finished meanwhile.</summary>
        private static void Resume(Record record)
        {
            foreach (var result in record.Results.ToList())
            {
                record.Results.Remove(result);
                record.Activity.PerformActivityResult(result.Item1, result.Item2, result.Item3);
            }
            if (record.Activity.IsFinishing)
            {
                return;
            }
            record.Activity.PerformResume();
            record.Resumed = true;
            if (record.Activity.OptionsMenu == null)
            {
                record.Activity.PerformCreateOptionsMenu();
            }
        }

        private static void Pause(Record record)
        {
            if (record != null && record.Resumed)
            {
                record.Resumed = false;
                record.Activity.PerformPause();
            }
        }

        /// <summary>An activity's label: its text, or the string a "@string/name" names.</summary>
        private static string Label(Context context, string label)
        {
            return label.StartsWith("@string/", StringComparison.Ordinal)
                ? context.Resources.GetString(ResourceRegistry.GetIdentifier(label.Substring("@string/".Length), "string"))
                : label;
        }
    }
}
