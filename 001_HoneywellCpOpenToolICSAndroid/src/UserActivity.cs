/*
 * Collects a first and last name for a new user, stores the user through the user service and
 * returns the new user's Id to the calling activity. Two bindings copy each text field into the
 * pending model as the text changes, and they exist only between OnResume and OnPause. The add
 * button checks the copied names, creates the user, puts the Id and the checkbox state in the
 * result Intent and closes the screen. Leaving any other way returns Canceled.
 */
using System.Linq.Expressions;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using GalaSoft.MvvmLight.Helpers;

using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters;

using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(Label = "UserActivity", Icon = "@mipmap/icon", Theme = "@style/AppTheme", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class UserActivity : BaseActionBarActivity
    {
        private global::Android.Widget.EditText _firstName
        {
            get;
            set;
        }

        private global::Android.Widget.EditText _lastName
        {
            get;
            set;
        }

        private global::Android.Widget.CheckBox _continueCheckbox;
        private global::Android.Widget.TextView _addButtonTextView;
        private global::Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services.IUserService _userService;
        private global::System.Collections.Generic.List<global::GalaSoft.MvvmLight.Helpers.Binding> _bindingsList = new global::System.Collections.Generic.List<global::GalaSoft.MvvmLight.Helpers.Binding>();
        /// <summary>
        /// The pending user: Email starts as an empty string and the names are filled by the
        /// binding callbacks.
        /// </summary>
        private global::Honeywell.CPOpen.Tool.ICS.Core.Model.UserCoreModel _userModel = new global::Honeywell.CPOpen.Tool.ICS.Core.Model.UserCoreModel() { Email = string.Empty };

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            global::Honeywell.CpOpen.Tool.ICS.Android.Utility.AnalyticsManager.TagScreen(this.Title);
            this.SetContentView(global::Honeywell.CpOpen.Tool.ICS.Android.Resource.Layout.Activity_Add_User);
            // Set first, so backing out before adding a user reports Canceled to the caller.
            this.SetResult(global::Android.App.Result.Canceled);
            this._userService = global::Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC
                .InversionOfControlWrapper.GetInstance().Create<IUserService>();
            this.InitailizeViews();
            this.InitializeTitle();
        }

        protected override void OnPause()
        {
            // Detaching here and re-binding in OnResume keeps one binding per field. Clearing the
            // list in UnsetBindings stops each resume from piling up detached entries.
            this.UnsetBindings();
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.SetBindings();
        }

        private void InitailizeViews()
        {
            this._continueCheckbox = this.FindViewById<global::Android.Widget.CheckBox>(global::Honeywell.CpOpen.Tool.ICS.Android.Resource.Id.continueCheckbox);
            this._firstName = this.FindViewById<global::Android.Widget.EditText>(global::Honeywell.CpOpen.Tool.ICS.Android.Resource.Id.firstname);
            this._lastName = this.FindViewById<global::Android.Widget.EditText>(global::Honeywell.CpOpen.Tool.ICS.Android.Resource.Id.lastname);
            this._addButtonTextView = this.FindViewById<global::Android.Widget.TextView>(global::Honeywell.CpOpen.Tool.ICS.Android.Resource.Id.addButton);
            this._addButtonTextView.Click += this.AddButton_Click;
        }

        private void InitializeTitle()
        {
            this.SupportActionBar.SetHomeButtonEnabled(true);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SupportActionBar.SetDisplayShowHomeEnabled(true);
            this.SupportActionBar.Title = this.GetString(global::Honeywell.CpOpen.Tool.ICS.Android.Resource.String.enterDetails);
            this.SetActionbarTypeface();
        }

        private void SetBindings()
        {
            // Each callback copies the field's whole current text into the model, so the model
            // follows every edit.
            this.DoBinding<string>(() => this._firstName.Text, () => this._userModel.FirstName = this._firstName.Text);
            this.DoBinding<string>(() => this._lastName.Text, () => this._userModel.LastName = this._lastName.Text);
        }

        private void UnsetBindings()
        {
            this._bindingsList.ForEach(obj => obj.Detach());
            this._bindingsList.Clear();
        }

        private void AddButton_Click(object sender, global::System.EventArgs e)
        {
            // Checks the model's copies of the names. Empty or whitespace-only names show an error
            // and keep the screen open.
            if (string.IsNullOrWhiteSpace(this._userModel.FirstName) || string.IsNullOrWhiteSpace(this._userModel.LastName))
            {
                this.DisplayExceptionMessage(this.GetString(global::Honeywell.CpOpen.Tool.ICS.Android.Resource.String.nameCannotBeBlank));
            }
            else
            {
                this._userService.Create(this._userModel, true);
                var resultIntent = new global::Android.Content.Intent();
                // The Id is read after Create and is what the caller receives under UserDataKey;
                // LoginKey carries whether the continue checkbox is ticked.
                resultIntent.PutExtra("UserDataKey", this._userModel.Id);
                resultIntent.PutExtra("LoginKey", this._continueCheckbox.Checked);
                // A new model replaces the stored one before the screen finishes.
                this._userModel = new UserCoreModel();
                this.SetResult(global::Android.App.Result.Ok, resultIntent);
                this.Finish();
            }
        }

        private void DoBinding<TSource>(global::System.Linq.Expressions.Expression<global::System.Func<TSource>> sourcePropertyExpression, global::System.Action callback)
        {
            // Only the source side matters here: WhenSourceChanges runs the callback on each
            // source change. The binding is stored so UnsetBindings can detach it.
            var binding = this.SetBinding(sourcePropertyExpression, BindingMode.OneTime)
                .WhenSourceChanges(callback);
            this._bindingsList.Add(binding);
        }
    }
}
