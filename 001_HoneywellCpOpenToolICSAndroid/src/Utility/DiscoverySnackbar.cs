/*
 * Snackbar shown during device discovery that displays a device count and an action, labelled by
 * the stopDiscovery string, that hides it. The DevicesCount setter formats the
 * discoverDevicesCount string resource and pushes the text to the current snackbar, if there is
 * one. Show resets the count to 0 and rebuilds the snackbar only when none is visible or the
 * requested duration has changed. Hide clears the action listener before dismissing, and Dispose
 * releases the underlying snackbar.
 */
using System;
using Android.App;
using Android.Support.Design.Widget;
using Android.Views;
using Honeywell.CPOpen.Tool.ICS.Core;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    public class DiscoverySnackbar
    {
        private int _devicesCount;
        private string _discoverText;
        private Activity _activity;
        private View _view;
        Snackbar _snackbar;

        public int DevicesCount
        {
            get { return _devicesCount; }
            set
            {
                _devicesCount = value;
                _discoverText = string.Format(_activity.GetString(Resource.String.discoverDevicesCount), _devicesCount);
                SetText(_discoverText);
            }
        }

        /// <summary>
        /// Duration in milliseconds passed to Snackbar.Make; Show overwrites it with a Duration
        /// value, for example 180000 for three minutes.
        /// </summary>
        private int _lengthLong = 10000;

        public DiscoverySnackbar(Activity activity, View view, int lengthLong = 10000)
        {
            _activity = activity;
            _view = view;
            _lengthLong = lengthLong;
            _discoverText = string.Format(_activity.GetString(Resource.String.discoverDevicesCount), _devicesCount);
        }

        public void InitSnackbar()
        {
            _snackbar = Snackbar.Make(_view, _discoverText, _lengthLong).SetAction(Resource.String.stopDiscovery, (action) =>
            {
                Hide();
            });

            // The cast yields null unless the snackbar's view sits in a CoordinatorLayout; only in
            // that case is the snackbar centred at the bottom and sized to wrap its content.
            var snackbarParams = _snackbar.View.LayoutParameters as CoordinatorLayout.LayoutParams;
            if (snackbarParams != null)
            {
                snackbarParams.Gravity = (int)(GravityFlags.Bottom | GravityFlags.CenterHorizontal);
                snackbarParams.Width = ViewGroup.LayoutParams.WrapContent;
            }
        }

        public void Show(Duration seconds = Duration.SnackBackDefaultDuration)
        {
            // Setting the count also resets the text to the zero-device message before any new
            // snackbar is built, so a rebuilt snackbar starts at 0.
            DevicesCount = 0;
            // For example, while a default 10000 ms snackbar is shown,
            // Show(SnackBackDurationThreeMinutes) finds 180000 != 10000 and rebuilds it; calling
            // Show again with the same duration while it is shown only resets the count.
            if (_snackbar == null || !_snackbar.IsShown || _lengthLong != (int)seconds)
            {
                _lengthLong = (int)seconds;
                Hide();
                InitSnackbar();
                _snackbar.Show();
            }
        }

        public void SetText(string text)
        {
            _discoverText = text;
            _snackbar?.SetText(_discoverText);
        }

        public void Hide()
        {
            if (_snackbar != null && _snackbar.IsShownOrQueued)
            {
                // Replacing the action with a null listener before Dismiss removes the handler
                // that calls Hide.
                _snackbar.SetAction(Resource.String.stopDiscovery, null);
                _snackbar.Dismiss();
            }
        }

        public void Dispose()
        {
            _snackbar?.Dispose();
        }

        public enum Duration
        {
            SnackBackDefaultDuration = 10000,
            SnackBackDurationThreeMinutes = 180000,
        }
    }
}
