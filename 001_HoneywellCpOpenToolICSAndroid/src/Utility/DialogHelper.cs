/*
 * Activity extension methods that build the app's custom-layout dialogs: a two-button dialog, a
 * single-button message, an OK/cancel question, a spinner dialog, and a relinquish question with a
 * coloured OK button. The first three load three Honeywell Sans fonts from the assets, then
 * inflate, fill and show their layout inside UITaskExecutor.Execute and return the dialog
 * variable. The last two build a Dialog directly and return it without showing it. Every button
 * click schedules Hide and Cancel through UITaskExecutor, then invokes the caller's callback with
 * true.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.Design.Widget;
using Android.Text.Method;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Core;
using System;
using System.IO;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    public static class DialogHelper
    {
        /// <summary>
        /// Button labels default to "Yes" and "No", and both callbacks are optional. Unlike
        /// DisplayMessage and DisplayQuestion, this method never calls SetCancelable(false), so
        /// AlertDialog's default cancel behaviour applies.
        /// </summary>
        public static AlertDialog DisplayTwoButtonsDialog(this Activity activity, string title, string body, string firstButtonText = "Yes", Action<bool> firstButtonClicked = null, string scondButtonText = "No", Action<bool> secondButtonClicked = null)
        {
            // Assigned inside the UITaskExecutor delegate, so the caller gets a non-null dialog
            // only if Execute has already run the delegate by the time it returns.
            AlertDialog adDialog = null;
            var tfHoneywellLight = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Book.otf");
            var typeMedium = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Medium.otf");
            var typeBold = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Bold.otf");

			// All view work happens inside this delegate, while the typefaces above are loaded
			// beforehand on the calling thread.
			UITaskExecutor.Execute(() =>
			{
				adDialog = new AlertDialog.Builder(activity).Create();
				var controlView = LayoutInflater.From(activity).Inflate(Resource.Layout.twoButtonsDialog, null);

				var information = controlView.FindViewById<TextView>(Resource.Id.information);
				information.Text = body;
				information.Typeface = typeMedium;
				var textBox = controlView.FindViewById<TextView>(Resource.Id.title);
				textBox.Text = title;
				textBox.Typeface = typeBold;

				var firstButton = controlView.FindViewById<Button>(Resource.Id.firstButton);
				firstButton.Text = firstButtonText;
				firstButton.Typeface = typeBold;
				// The close is only scheduled through UITaskExecutor before the callback is
				// invoked directly, so if Execute defers work, the callback may run before the
				// dialog is hidden.
				firstButton.Click += (sender, args) =>
				{
					UITaskExecutor.Execute(() =>
					{
						adDialog.Hide();
						adDialog.Cancel();
					});
					// The callback always receives true; callers tell the buttons apart only by
					// passing separate callbacks.
					firstButtonClicked?.Invoke(true);
				};

				var secondButton = controlView.FindViewById<Button>(Resource.Id.secondButton);
				secondButton.Text = scondButtonText;
				secondButton.Typeface = typeBold;
				secondButton.Click += (sender, args) =>
				{
					UITaskExecutor.Execute(() =>
					{
						adDialog.Hide();
						adDialog.Cancel();
					});
					secondButtonClicked?.Invoke(true);
				};

				adDialog.RequestWindowFeature(1);
				adDialog.SetView(controlView);
				adDialog.Show();
			});
            return adDialog;
        }

		/// <summary>
		/// Single-button message; SetCancelable(false) below keeps the back key from cancelling it,
		/// so the button is its normal way to close, and pressing it calls clicked with true.
		/// </summary>
		public static AlertDialog DisplayMessage(this Activity activity, string title, string body, System.Action<bool> clicked =null, string buttonText = "OK")
        {
            AlertDialog adDialog = null;
            var tfHoneywellLight = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Book.otf");
            var typeMedium = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Medium.otf");
            var typeBold = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Bold.otf");

			UITaskExecutor.Execute(() =>
			{
				adDialog = new AlertDialog.Builder(activity).Create();
				var controlView = LayoutInflater.From(activity).Inflate(Resource.Layout.simple_information_board, null);

				var information = controlView.FindViewById<TextView>(Resource.Id.information);
				information.Text = body;
				information.Typeface = typeMedium;
				var textBox = controlView.FindViewById<TextView>(Resource.Id.title);
				textBox.Text = title;
				textBox.Typeface = typeBold;

				Button continueButton = controlView.FindViewById<Button>(Resource.Id.continueButton);
				continueButton.Text = buttonText;
				continueButton.Typeface = typeBold;
				continueButton.Click += (sender, args) =>
				{
					UITaskExecutor.Execute(() =>
						{
							adDialog.Hide();
							adDialog.Cancel();
						});
					clicked?.Invoke(true);
				};

				adDialog.RequestWindowFeature(1);
				adDialog.SetCancelable(false);
				adDialog.SetView(controlView);
				adDialog.Show();
			});			
			return adDialog;
        }


        /// <summary>
        /// okClicked has no default value but may still be null, because it is invoked with ?.
        /// </summary>
        public static AlertDialog DisplayQuestion(this Activity activity, string title, string body, Action<bool> okClicked, Action<bool> cancelClicked = null, string okButtonText = "OK", string cancelButtonText = "Cancel")
        {
            AlertDialog questionDialog = null;
            var tfHoneywellLight = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Book.otf");
            var typeMedium = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Medium.otf");
            var typeBold = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Bold.otf");

			UITaskExecutor.Execute(() =>
			{
				questionDialog = new AlertDialog.Builder(activity).Create();
				var controlView = LayoutInflater.From(activity).Inflate(Resource.Layout.information_board_with_buttons, null);

				var information = controlView.FindViewById<TextView>(Resource.Id.information);
				information.Text = body;
				information.Typeface = typeMedium;
				// In this layout the title goes into the view with id message, not title.
				var textBox = controlView.FindViewById<TextView>(Resource.Id.message);
				textBox.Text = title;
				textBox.Typeface = typeBold;

				var okButton = controlView.FindViewById<Button>(Resource.Id.okButton);
				okButton.Text = okButtonText;
				okButton.Typeface = typeBold;
				okButton.Click += (sender, args) =>
				{
					UITaskExecutor.Execute(() =>
					{
						questionDialog.Hide();
						questionDialog.Cancel();
					});
					okClicked?.Invoke(true);
				};

				// The button with id directMappingButton acts as the cancel button here: it gets
				// cancelButtonText and fires cancelClicked.
				var directMappingButton = controlView.FindViewById<Button>(Resource.Id.directMappingButton);
				directMappingButton.Text = cancelButtonText;
				directMappingButton.Typeface = typeBold;
				directMappingButton.Click += (sender, args) =>
				{
					UITaskExecutor.Execute(() =>
					{
						questionDialog.Hide();
						questionDialog.Cancel();
					});
					cancelClicked?.Invoke(true);
				};

				questionDialog.RequestWindowFeature(1);
				questionDialog.SetCancelable(false);
				questionDialog.SetView(controlView);
				questionDialog.Show();
			});
            
            return questionDialog;
        }

        /// <summary>
        /// Builds, but does not show, a non-cancelable dialog holding the spinner image and the
        /// message text; the caller must call Show and later dismiss it. The rotate_endless
        /// animation is started before the dialog is visible.
        /// </summary>
        public static Dialog CreateSpinnerDialogWithMessage(this Activity activity,string message="")
        {
            Animation animation = AnimationUtils.LoadAnimation(activity, Resource.Animation.rotate_endless);
            Dialog progressDialog = new Dialog(activity);
            progressDialog.RequestWindowFeature(1);
            progressDialog.SetCancelable(false);
            progressDialog.SetContentView(Resource.Layout.spinner_with_information);
            ImageView img = progressDialog.FindViewById<ImageView>(Resource.Id.loadingSpinner);
            TextView informationTextView = progressDialog.FindViewById<TextView>(Resource.Id.information);
            informationTextView.Text = message;
            img.StartAnimation(animation);
            return progressDialog;
        }

        /// <summary>
        /// Unlike the AlertDialog helpers, this method does its view work on the calling thread,
        /// loads no custom fonts, and returns the Dialog unshown, so the caller must call Show.
        /// okButtonColor tints only the OK button's text.
        /// </summary>
        public static Dialog DisplayRelinquishQuestion(this Activity activity, string title, string body,Color okButtonColor, Action<bool> okClicked, Action<bool> cancelClicked = null, string okButtonText = "OK", string cancelButtonText = "Cancel")
        {
            Dialog questionAlert = new Dialog(activity);
            // A window feature must be requested before SetContentView adds content; Android
            // throws if it is requested afterwards.
            questionAlert.Window.RequestFeature(WindowFeatures.NoTitle);
            questionAlert.SetContentView(Resource.Layout.warning_question_dialog_with_body_and_title);
            var title_text = (TextView)questionAlert.FindViewById(Resource.Id.textTitle);
            title_text.Text = title;
            var body_text = (TextView)questionAlert.FindViewById(Resource.Id.textDescription);
            body_text.Text = body;
            var okButton = (Button)questionAlert.FindViewById(Resource.Id.okButton);
            // In this layout too, the cancel button is the view with id directMappingButton.
            var cancelButton = (Button)questionAlert.FindViewById(Resource.Id.directMappingButton);

            okButton.SetTextColor(okButtonColor);

            okButton.Text = okButtonText;
            cancelButton.Text = cancelButtonText;

            okButton.Click += delegate
            {
				UITaskExecutor.Execute(() =>
				{
					questionAlert.Hide();
					questionAlert.Cancel();
				});
				okClicked?.Invoke(true);
            };

            cancelButton.Click += delegate
            {
				UITaskExecutor.Execute(() =>
				{
					questionAlert.Hide();
					questionAlert.Cancel();
				});
				cancelClicked?.Invoke(true);
            };

            return questionAlert;
        }

    }
}
