/*
 * Two AppCompat base activities that render the support action bar title in a bundled font, log
 * lifecycle events, and register this activity's RunOnUiThread with UITaskExecutor while resumed,
 * clearing it on pause. The first class also installs a back arrow and a custom title layout,
 * fills that layout from HeaderText, finishes when Home is tapped, and hides the soft keyboard
 * after clearing focus from an assigned search view. In SetUpActionBar, Title is assigned before
 * SetActionbarTypeface is called, because that method does nothing when the title is empty.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;
using Android.Support.V7.Widget;
using AU = Android.Support.V7.App;
using Color = Android.Graphics.Color;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class BaseActionBarActivity : AU.AppCompatActivity
    {
        /// <summary>
        /// This variable use to assign the search view id which user wants to remove when user click on search activity to hide the keyboard.
        /// </summary>
        public global::Android.Support.V7.Widget.SearchView _supportSearchView;
        /// <summary>
        /// This variable use to assign the title 
        /// </summary>
        public string HeaderText { get; set; }

        /// <summary>
        /// Wraps the current action bar title in a font span. If the custom layout holds a
        /// textViewTitle view, it also shows HeaderText there in the blue colour, sized to the
        /// title dimension.
        /// </summary>
        public void SetActionbarTypeface()
        {
            var actionBarTitle = SupportActionBar.Title;
            // A null or empty title leaves both the native and the custom title untouched, so
            // Title must be set first.
            if (string.IsNullOrEmpty(actionBarTitle))
            {
                return;
            }
            var actionBarTitleTypeFace = new SpannableString(actionBarTitle);
            // The span runs from 0 to Length and so covers the whole title; for example, "Network"
            // is spanned over 0 to 7.
            actionBarTitleTypeFace.SetSpan(new CustomTypefaceSpan(this, "fonts/HoneywellSans-Medium.otf"), 0, actionBarTitleTypeFace.Length(), SpanTypes.ExclusiveExclusive);

            // CustomView stays null until SetCustomView runs, and the null-conditional then skips
            // the custom title styling.
            var customTitle = SupportActionBar.CustomView?.FindViewById<TextView>(Resource.Id.textViewTitle);
            if (customTitle != null)
            {
                customTitle.Text = HeaderText;
                customTitle.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.honeywell_dodger_blue)));
                // GetDimensionPixelSize already returns pixels, which is why the size is applied
                // with the Px unit below rather than being scaled again.
                var dpi = (Resources).GetDimensionPixelSize(Resource.Dimension.title);
                customTitle.SetTextSize(ComplexUnitType.Px, dpi);
            }
            try
            {
                // Only an InvalidCastException is caught and logged here; any other exception
                // reaches the caller.
                SupportActionBar.TitleFormatted = actionBarTitleTypeFace;
            }
            catch (System.InvalidCastException ex)
            {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            Logger.Info("ActivityLifeCycleMethod", () => $"{GetType().Name} Activity - On Resume");
            // While resumed, work posted through UITaskExecutor runs on this activity's UI thread;
            // OnPause sets the runner back to null.
            UITaskExecutor.SetRunner(RunOnUiThread);
        }

        protected override void OnPause()
        {
            base.OnPause();
            UITaskExecutor.SetRunner(null);
        }

        protected override void OnStop()
        {
            base.OnStop();
            Logger.Info("ActivityLifeCycleMethod", () => GetType().Name + " Activity - On Stope");
        }

        public void DisplayExceptionMessage(string userMessage)
        {
            // The activity Title is used as the dialog heading, with a single OK button.
            DialogHelper.DisplayMessage(this, Title, userMessage, null, "OK");
        }

        public virtual void SetUpActionBar()
        {
            // The drawable wrapper is disposed at the end of the block, after SetHomeAsUpIndicator
            // has received it.
            using (var drawable = ContextCompat.GetDrawable(this, Resource.Drawable.ic_arrow_back))
            {
                SupportActionBar.SetHomeAsUpIndicator(drawable);
            }
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayUseLogoEnabled(false);
            // This layout supplies the textViewTitle view that SetActionbarTypeface fills and
            // styles.
            SupportActionBar.SetCustomView(Resource.Layout.NetworkActionBarLayout);
            SupportActionBar.SetDisplayShowCustomEnabled(true);
            // Title has to be set before SetActionbarTypeface, which returns early when the title
            // is empty.
            Title = HeaderText;
            SetActionbarTypeface();
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Tapping Home, the up arrow, closes the activity; the base handler still runs for
            // every item, and its result is returned.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);

        }

        /// <summary>
        /// hide the keyboard to search the equipment
        /// </summary>
        public void HideKeyboard()
        {
            // If no search view has been assigned, the method returns without touching the
            // keyboard.
            if (_supportSearchView != null)
                _supportSearchView.ClearFocus();
            else
            {
                return;
            }
            using (var inputManager = GetSystemService(InputMethodService) as InputMethodManager)
            {
                // A window token from the focused view is needed to hide the input; NotAlways
                // hides it only if the user did not explicitly show it.
                if (inputManager != null && CurrentFocus != null)
                {
                    inputManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
                }
            }
        }
    }
    /// <summary>
    /// A lighter base activity with the same UI runner registration and lifecycle logging, and
    /// title font styling but no custom view or up button.
    /// </summary>
    public class BaseAppCompatActivity : AU.AppCompatActivity
    {
        public void SetActionbarTypeface()
        {
            try
            {
                // There is no empty-title check here; any exception raised while building or
                // assigning the span is logged instead of propagated.
                using (var actionBarTitleTypeFace = new SpannableString(SupportActionBar.Title))
                {
                    actionBarTitleTypeFace.SetSpan(new CustomTypefaceSpan(this, "fonts/HoneywellSans-Medium.otf"), 0, actionBarTitleTypeFace.Length(),
                        SpanTypes.ExclusiveExclusive);
                    SupportActionBar.TitleFormatted = actionBarTitleTypeFace;
                }
            }
            catch (System.Exception ex)
            {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
         
            Logger.Info("ActivityLifeCycleMethod", () => $"{GetType().Name} Activity - On Resume");
            UITaskExecutor.SetRunner(RunOnUiThread);
        }

        protected override void OnPause()
        {
            base.OnPause();
            UITaskExecutor.SetRunner(null);
        }

        protected override void OnStop()
        {
            base.OnStop();
            Logger.Info("ActivityLifeCycleMethod", () => GetType().Name + " Activity - On Stope");
        }
    }
}
