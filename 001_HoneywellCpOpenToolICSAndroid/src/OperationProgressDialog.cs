using System;
using System.Linq;
using Android.App;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Runs an import or sync of the import screens off the UI thread behind a spinner dialog,
    /// which shows the progress texts passed to ShowProgress. Then, on the UI thread, a failure
    /// message is shown in a message dialog, or the success action runs.
    /// </summary>
    internal class OperationProgressDialog
    {
        private readonly Activity _activity;
        private readonly Dialog _dialog;
        private readonly TextView _informationTextView;

        public OperationProgressDialog(Activity activity, string text)
        {
            _activity = activity;
            _dialog = activity.CreateSpinnerDialogWithMessage(text);
            _informationTextView = _dialog.FindViewById<TextView>(Resource.Id.information);
        }

        /// <summary>
        /// Progress event handler of the presenters; may be called from any thread.
        /// </summary>
        public void ShowProgress(object sender, string status)
        {
            UITaskExecutor.Execute(() => _informationTextView.Text = status);
        }

        /// <summary>
        /// operation returns null when it succeeded, otherwise the message for the user; a
        /// BaseException it throws ends with its user message.
        /// </summary>
        public void Run(Func<string> operation, Action onSuccess)
        {
            _dialog.Show();
            BackgroundTaskExecutor.Execute(() =>
            {
                string failure;
                try
                {
                    failure = operation();
                }
                catch (BaseException ex)
                {
                    Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
                    failure = ex.UserMessage;
                }
                catch (Exception ex)
                {
                    // The Studio coordinator lets a refused passcode or a failed connection through
                    // as a plain exception whose message is meant for the user.
                    Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
                    failure = ex.Message;
                }
                UITaskExecutor.Execute(() =>
                {
                    _dialog.Dismiss();
                    if (failure == null)
                    {
                        onSuccess();
                    }
                    else
                    {
                        _activity.DisplayMessage(_activity.Title, failure);
                    }
                });
            });
        }

        /// <summary>
        /// The first error message of an import that did not complete, or defaultMessage when it
        /// has none; null for a completed import.
        /// </summary>
        public static string FailureOf(InsertOperationResult result, string defaultMessage)
        {
            return result.IsCompleted ? null : result.ErrorMessages?.FirstOrDefault() ?? defaultMessage;
        }
    }
}
