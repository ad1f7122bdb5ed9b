/*
 * Lets the user edit the comment for one checkout reason and hands it back to the calling screen.
 * The caller passes a reason id, any existing comment, a title and an orientation flag as intent
 * extras. OnCreate reads these before building the view, so the text field and action bar can be
 * filled from them. Done or Enter in the field, or the action bar's up button, ends in
 * NavigateBack. It returns Result.Ok with the reason id as received and the current text, so the
 * caller can attach the comment to the matching reason row.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Content;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(Label = "CheckoutCommentActivity", Icon = "@mipmap/icon",
        Theme = "@style/AppTheme")]
    public class CheckoutCommentActivity : BaseActionBarActivity
    {
        /// <summary>
        /// Intent extra keys shared with CheckoutReasonActivity. IS_LANDSCAPE_CHECKOUT holds the
        /// same string as that activity's constant of the same name, so the flag passes through
        /// unchanged.
        /// </summary>
        public const string CHECKOUT_REASON_COMMENT = "CheckoutReasonComment";
        public const string CHECKOUT_REASON_TITLE = "CheckoutReasonTitle";
        public const string IS_LANDSCAPE_CHECKOUT = "IsLandscapeOrientation";

        /// <summary>
        /// Default when the reason id extra is absent. It is passed back as is, and the caller then
        /// finds no row whose reason equals it.
        /// </summary>
        private const int WRONG_REASON_ID = -1;
        private EditText _commentEditText;
        private int _reasonId;
        private string _comment;
        private string _title;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Must run before InitializeView, which fills the field and the title from _comment
            // and _title.
            ReadIntentData();
            InitializeView();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            try
            {
                _commentEditText?.Dispose();
            }
            catch (ObjectDisposedException ex)
            {
                Logger.Fatal("Exception",
                    () =>
                        $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
            }
        }

        private class OnEditorActionClickListener : Java.Lang.Object,
           TextView.IOnEditorActionListener
        {
            private readonly CheckoutCommentActivity _activity;

            public OnEditorActionClickListener(CheckoutCommentActivity activity)
            {
                _activity = activity;
            }

            /// <summary>
            /// Fires for IME actions, where e is null, and for hardware key events, hence the
            /// null-conditional check. Returning true for every action consumes it, including
            /// actions other than Done.
            /// </summary>
            public bool OnEditorAction(TextView v,[global::Android.Runtime.GeneratedEnum] ImeAction actionId, KeyEvent e)
            {
                if (actionId == ImeAction.Done || e?.KeyCode == Keycode.Enter)
                {
                    using (var inputMethodManager = (InputMethodManager) _activity.GetSystemService(InputMethodService))
                    {
                        inputMethodManager.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
                        v.SetCursorVisible(false);
                    }
                    v.ClearFocus();
                    _activity.NavigateBack();
                }
                return true;
            }
        }

        private void NavigateBack()
        {
            var intent = new Intent();
            // The reason id goes back exactly as received so the caller can match the comment to
            // its row. The text is whatever the field holds, which is empty if the user cleared
            // it.
            intent.PutExtra(CheckoutReasonActivity.REASON_ID_KEY, _reasonId);
            intent.PutExtra(CHECKOUT_REASON_COMMENT, _commentEditText.Text);
            SetResult(Result.Ok, intent);
            Finish();
        }

        private void ReadIntentData()
        {
            _reasonId = Intent.GetIntExtra(CheckoutReasonActivity.REASON_ID_KEY, WRONG_REASON_ID);
            _comment = Intent.GetStringExtra(CHECKOUT_REASON_COMMENT);
            _title = Intent.GetStringExtra(CHECKOUT_REASON_TITLE);
            // Locks the screen to the caller's orientation; a missing flag gives portrait.
            SetCurrentOrientation(Intent.GetBooleanExtra(IS_LANDSCAPE_CHECKOUT, false));
        }

        private void SetCurrentOrientation(bool isLandscapeOrientaion)
        {
            RequestedOrientation = isLandscapeOrientaion
                ? ScreenOrientation.Landscape
                : ScreenOrientation.Portrait;
        }

        private void InitializeView()
        {
            SetContentView(Resource.Layout.checkout_reason_comment_layout);
            _commentEditText = FindViewById<EditText>(Resource.Id.commentEditText);
            // A null or empty comment leaves the field as the layout defines it.
            if (!string.IsNullOrEmpty(_comment))
            {
                _commentEditText.Text = _comment;
            }
            using (var typeface = Typeface.CreateFromAsset(Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                _commentEditText.Typeface = typeface;
            }
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SetActionbarTypeface();
            SupportActionBar.Title = _title;
            _commentEditText.SetOnEditorActionListener(new OnEditorActionClickListener(this));
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow enabled in InitializeView returns the comment the same way Done does,
            // so edits are kept rather than discarded.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                NavigateBack();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
