/*
 * Builds and shows the modal dialogs for a checkout test and the failure pop-ups, and reports the
 * user's choice back through IDialogClickListener. ShowCustomDialog picks a dialog from the
 * checkout status: Pass and NotRequired collect a comment, while Failed and Unable list reasons
 * loaded from ICheckoutReasonService and bound to a RadioAdapter. Every dialog method writes the
 * shared mDialog, button fields and mRadioAdapter. The class is itself the click listener, so
 * OnClick reads those same fields, sends the result to mCallback and then dismisses mDialog.
 * Reason lookups run on BackgroundTaskExecutor, and UI work is posted back through UITaskExecutor.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Support.V4.App;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    /// <summary>
    /// Implements View.IOnClickListener so one instance handles the save and cancel buttons of
    /// whichever dialog it last built. It derives from Java.Lang.Object because Android needs a
    /// Java peer to call OnClick.
    /// </summary>
    public class AlertDialogManager : Java.Lang.Object, View.IOnClickListener
    {
        #region Member variables

        private const string FAILEDREASON = "Failed Reason";
        /// <summary>
        /// The hosting activity. RadioAdapter, the typefaces, the string resources and the dismiss
        /// guard all use it, rather than the context passed to ShowCustomDialog.
        /// </summary>
        private readonly global::Android.App.Activity mContext;
        /// <summary>
        /// Resolved once, when the instance is created. GetListOfReasons queries it, and the fail
        /// and unable save handlers look up a reason through it.
        /// </summary>
        private readonly ICheckoutReasonService _checkoutReasonService = InversionOfControlWrapper.GetInstance().Create<ICheckoutReasonService>();
        /// <summary>
        /// Holds whichever dialog was built last. Each dialog method replaces it, so OnClick and
        /// DismissCustomDialog always act on the most recent dialog.
        /// </summary>
        private global::Android.App.Dialog mDialog;
        private TextView mSave;
        private TextView mCancel;
        private Button mPassSave;
        private Button mPassCancel;
        /// <summary>
        /// Set only by the two fragment constructors. OnClick does nothing while this is null.
        /// </summary>
        private IDialogClickListener mCallback;
        private int mDialogValue;
        private ListView mListView;
        /// <summary>
        /// Built by FailDialog1 or UnableToTestDialog1. The save handlers read SelectedItem from
        /// it, so it must match the dialog currently shown.
        /// </summary>
        private RadioAdapter mRadioAdapter;
        /// <summary>
        /// The reason list most recently loaded by GetListOfReasons. The preselected entry is
        /// changed in place before the adapter is built from it.
        /// </summary>
        private List<RadioModel> _listofReasons;
        private Typeface typeMedium;
        private Typeface typeBook;
        private Typeface typeBold;
        private TextView fail_dialog_project_name;
        private TextView fail_dialog_point2;
        private TextView fail_dialog_point3;
        private TextView fail_dialog_pointtext_24;
        private TextView fail_dialog_pointtext_13;
        private TextView fail_dialog_pointtext_68;
        private TextView fail_dialog_header;
        private Button fail_dialog_ok;
        private Button fail_dialog_tryAgain;
        private ListView mUnableListView;
        private EditText _passCommentEditText;
        private EditText _notRequiredCommentEditText;
        /// <summary>
        /// The failed-reason maps are keyed by the same layout resource ids. One map gives the
        /// comment box for a reason and the other gives its CheckoutReason value.
        /// </summary>
        private Dictionary<int, EditText> _failedReasonToCommentEditTextMap;
        private Dictionary<int, CheckoutReason> _failedResonResourceIdToFailedResonIdMap;
        private EditText etAbnormalValue;
        private EditText etWrongDevice;
        private EditText etWrongPlacementLoc;
        private EditText etResonTemplate;
        private EditText etOthers;
        private EditText etSensorNotInst;
        private EditText edDeviceNotPow;
        private EditText etDeviceNotResp;
        private EditText etDetectedCable;
        private EditText etunsafeLoc;
        private EditText etNoPermit;
        private EditText etwrongDeviceType;
        /// <summary>
        /// These maps mirror the failed-reason maps for the radio buttons of the unable-to-test
        /// layout.
        /// </summary>
        private Dictionary<int, EditText> _unableToTestReasonToCommentEditTextMap;
        private Dictionary<int, CheckoutReason> _unableToTestResourceIdToUnableToTestReasonIdMap;
        private RadioGroup radioGroup1;
        private IOpenProjectManager openProjectManager = InversionOfControlWrapper.GetInstance().Create<IOpenProjectManager>();

        #endregion

        #region Constructor

        /// <summary>
        /// Use this constructor when dialog is loaded from main activity
        /// </summary>
        /// <param name="context"></param>
        public AlertDialogManager(global::Android.App.Activity context)
        {
            mContext = context;
            // Only this constructor creates mDialog up front. LaunchFailureDialog and
            // LaunchVersionFailureDialog configure that existing dialog rather than creating one,
            // so they need an instance built this way.
            mDialog = new global::Android.App.Dialog(context);
        }

        /// <summary>
        /// Use this constructor when dialog is loaded from PointCheckOutTestFragment
        /// </summary>
        /// <param name="pointCheckOutFragment"></param>
        public AlertDialogManager(global::Android.App.Fragment pointCheckOutFragment)
        {
            // The cast throws InvalidCastException if the fragment does not implement
            // IDialogClickListener. mDialog stays null until ShowCustomDialog builds one.
            this.mCallback = (IDialogClickListener)pointCheckOutFragment;
            mContext = pointCheckOutFragment.Activity;
        }

        /// <summary>
        /// Use this constructor when dialog is loaded from FunctionalCheckOutTestFragment
        /// </summary>
        /// <param name="functionalCheckOutFragment"></param>
        public AlertDialogManager(global::Android.Support.V4.App.Fragment functionalCheckOutFragment)
        {
            // Same contract as the other fragment constructor, for support-library fragments.
            this.mCallback = (IDialogClickListener)functionalCheckOutFragment;
            mContext = functionalCheckOutFragment.Activity;
        }

        #endregion

        #region Custom Dialog

        /// <summary>
        /// Dismisses only while the dialog still has its Java peer, is showing, and its activity is
        /// neither finishing nor destroyed. Dismissing a window that is already detached raises
        /// IllegalArgumentException, which is caught here and logged with the current time instead
        /// of crashing the click handler.
        /// </summary>
        private void DismissCustomDialog(global::Android.App.Dialog dialog)
        {
            try
            {
                if (dialog != null && dialog.HasPeerConnection() && dialog.IsShowing && mContext != null && !mContext.IsFinishing && !mContext.IsDestroyed)
                {
                    dialog.Dismiss();
                }
            }
            catch (Java.Lang.IllegalArgumentException e)
            {
                Logger.Error("Exception", () => ($"Message: {e.Message}\n Stacktrace: {e.StackTrace} at time {TimeProvider.GetCurrentTime()}"));
            }
            finally
            {
                dialog = null;
            }
        }

        /// <summary>
        /// Showing custom dialog
        /// </summary>
        /// <param name="context">Context can be application context</param>
        /// <param name="pointInfo"></param>
        public void ShowCustomDialog(global::Android.Content.Context context, CheckoutInfo pointInfo)
        {
            // The raw status id is kept before dispatch. The switch below casts the same value to
            // CheckoutStatus.
            mDialogValue = pointInfo.CheckoutStatusId;
            // Any value outside the four handled statuses reaches default, and then no dialog is
            // built or shown.
            switch ((CheckoutStatus)pointInfo.CheckoutStatusId)
            {
                case CheckoutStatus.Pass:
                    PassDialog(context, pointInfo);
                    break;
                case CheckoutStatus.Failed:
                    FailDialog1(context, pointInfo);
                    break;
                case CheckoutStatus.Unable:
                    UnableToTestDialog1(context, pointInfo);
                    break;
                case CheckoutStatus.NotRequired:
                    TestNotRequiredDialog(context, pointInfo);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Comment-only dialog for a passed test. It is pre-filled with the point's existing
        /// comment, and OnClick returns the edited text with PassSave.
        /// </summary>
        private void PassDialog(global::Android.Content.Context context, CheckoutInfo pointInfo)
        {
            mDialog = new global::Android.App.Dialog(context);
            mDialog.RequestWindowFeature(1); // (int) Window.FEATURE_NO_TITLE
            mDialog.SetCancelable(false); //to prevent cancel on back button press
            mDialog.SetContentView(Resource.Layout.funct_dialog_pass); //should be done after RequestWindowFeature
            _passCommentEditText = mDialog.FindViewById<EditText>(Resource.Id.commentEditText);
            _passCommentEditText.Text = pointInfo.Comment;

            // Show the dialog
            mDialog.Show();

            // The buttons are looked up after Show, from the content view set above. OnClick tells
            // them apart by their resource ids.
            mPassSave = (Button)mDialog.FindViewById(Resource.Id.pass_dialog_save);
            mPassCancel = (Button)mDialog.FindViewById(Resource.Id.pass_dialog_cancel);

            // Makes the keyboard action key show Done for the single comment field.
            _passCommentEditText.ImeOptions = global::Android.Views.InputMethods.ImeAction.Done;

            mPassSave.SetOnClickListener(this);
            mPassCancel.SetOnClickListener(this);
        }

        /// <summary>
        /// Same flow as PassDialog, with the not-required layout. OnClick reads
        /// _notRequiredCommentEditText for NotRequiredSave.
        /// </summary>
        private void TestNotRequiredDialog(global::Android.Content.Context context, CheckoutInfo pointInfo)
        {
            mDialog = new global::Android.App.Dialog(context);
            mDialog.RequestWindowFeature(1); // (int) Window.FEATURE_NO_TITLE
            mDialog.SetCancelable(false); //to prevent cancel on back button press
            mDialog.SetContentView(Resource.Layout.funct_dialog_test_not_required); //should be done after RequestWindowFeature
            _notRequiredCommentEditText = mDialog.FindViewById<EditText>(Resource.Id.commentEditText);
            _notRequiredCommentEditText.Text = pointInfo.Comment;
            mDialog.Show();

            mPassSave = (Button)mDialog.FindViewById(Resource.Id.not_required_dialog_save);
            mPassCancel = (Button)mDialog.FindViewById(Resource.Id.not_required_dialog_cancel);

            mPassSave.SetOnClickListener(this);
            mPassCancel.SetOnClickListener(this);
        }

        /// <summary>
        /// Merges three queries for the same CheckoutType, in this order: reasons for the open
        /// project id, reasons with ProjectId 0, and reasons with no ProjectId set. Concat keeps
        /// duplicates. For example, lists of 2, 3 and 4 entries give 9 entries in that order.
        /// </summary>
        private List<RadioModel> GetListOfReasons(CheckoutType checkoutType)
        {
            var lPpSpecificReasons = _checkoutReasonService.GetFiltered(new CheckoutReasonSearchParameters { ProjectId = openProjectManager.GetOpenProjectId(), CheckoutType = checkoutType }).ToList();
            var lCommonReasons = _checkoutReasonService.GetFiltered(new CheckoutReasonSearchParameters { ProjectId = 0, CheckoutType = checkoutType }).ToList();
            var lGeneralReasons = _checkoutReasonService.GetFiltered(new CheckoutReasonSearchParameters { CheckoutType = checkoutType }).ToList();

            var lReasons = lPpSpecificReasons.Concat(lCommonReasons).Concat(lGeneralReasons).ToList();
            // First throws InvalidOperationException if no reason has this Guid. If several
            // entries share it, only the first is moved.
            var otherIndex = lReasons.IndexOf(lReasons.First(r => r.Guid.ToString() == "0ccd4875-ed8c-4dd0-a755-df485c1f76d7"));
            var othersoption = lReasons[otherIndex];
            // Removing and re-adding the matched entry moves it to the end of the list. With 9
            // entries and a match at index 4, it ends at index 8 and the others shift up one
            // place.
            lReasons.RemoveAt(otherIndex);
            lReasons.Add(othersoption);
            // The null-description filter runs after the move, so the moved entry is dropped too
            // if its description is null. Each remaining reason becomes a RadioModel keyed by its
            // Id.
            return lReasons
                .Where(x => x.ReasonDescription != null)
                .Select(x => new RadioModel(x.Id, x.ReasonDescription)).ToList();
        }

        /// <summary>
        /// Loads the reason list off the UI thread, then switches back to bind the adapter and show
        /// the dialog. The dialog therefore appears only after the reasons are ready.
        /// </summary>
        private void FailDialog1(global::Android.Content.Context context, CheckoutInfo pointInfo)
        {
            RadioModel pointCheckoutReason;
            mDialog = new global::Android.App.Dialog(context);
            mDialog.RequestWindowFeature(1); // (int) Window.FEATURE_NO_TITLE
            mDialog.SetCancelable(false); //to prevent cancel on back button press
            mDialog.SetContentView(Resource.Layout.funct_dialog_fail1); //should be done after RequestWindowFeature
            TextView txtView = (TextView)mDialog.FindViewById(Resource.Id.funct_dialog_fail_header);
            txtView.Text = FAILEDREASON;
            mListView = (ListView)mDialog.FindViewById(Resource.Id.listview);
            BackgroundTaskExecutor.Execute(() =>
            {
                _listofReasons = GetListOfReasons(pointInfo.CheckoutType);
                UITaskExecutor.Execute(() =>
                {
                    // A ReasonId of 0 preselects the first entry. With an empty list, the index
                    // throws ArgumentOutOfRangeException.
                    if (pointInfo.ReasonId == 0)
                    {
                        pointCheckoutReason = _listofReasons[0];
                    }
                    else
                    {
                        // FirstOrDefault returns null when the stored ReasonId is not in the
                        // filtered list, and then no entry is preselected.
                        pointCheckoutReason = _listofReasons.FirstOrDefault(x => x.ReasonId == pointInfo.ReasonId);
                    }
                    // The chosen model is marked enabled and given the stored comment before the
                    // adapter is built, so the dialog opens with the earlier selection and text.
                    if (pointCheckoutReason != null)
                    {
                        pointCheckoutReason.IsEnabled = true;
                        pointCheckoutReason.Comment = pointInfo.Comment;
                    }

                    // The adapter uses mContext, not the context passed in. Its SelectedItem is
                    // what the fail1 save handler reads.
                    mRadioAdapter = new RadioAdapter(mContext, _listofReasons);
                    mListView.Adapter = mRadioAdapter;

                    mPassSave = (Button)mDialog.FindViewById(Resource.Id.fail1_dialog_save);
                    mPassCancel = (Button)mDialog.FindViewById(Resource.Id.fail1_dialog_cancel);

                    mPassSave.SetOnClickListener(this);
                    mPassCancel.SetOnClickListener(this);

                    mDialog.Show();
                });
            });
        }

        /// <summary>
        /// Uses the fixed-reason fail layout, with one comment box per reason. The EditTexts must
        /// be found before the fill helpers run, because the comment map stores those view
        /// references.
        /// </summary>
        private void FailDialog(global::Android.Content.Context context)
        {
            mDialog = new global::Android.App.Dialog(context);
            mDialog.RequestWindowFeature(1); // (int) Window.FEATURE_NO_TITLE
            mDialog.SetCancelable(false); //to prevent cancel on back button press
            mDialog.SetContentView(Resource.Layout.funct_dialog_fail); //should be done after RequestWindowFeature
            mDialog.Show();

            mSave = (TextView)mDialog.FindViewById(Resource.Id.fail1_dialog_save);
            mCancel = (TextView)mDialog.FindViewById(Resource.Id.fail1_dialog_cancel);

            etAbnormalValue = mDialog.FindViewById<EditText>(Resource.Id.etAbnormalValue);
            etWrongDevice = mDialog.FindViewById<EditText>(Resource.Id.etWrongDevice);
            etWrongPlacementLoc = mDialog.FindViewById<EditText>(Resource.Id.etWrongPlacementLoc);
            etResonTemplate = mDialog.FindViewById<EditText>(Resource.Id.etResonTemplate);
            etOthers = mDialog.FindViewById<EditText>(Resource.Id.etOthers);

            FillFailedReasonToCommentEditTextMapper();
            FillFailedReasonResourceIdToFailedReasonMap();

            mSave.SetOnClickListener(this);
            mCancel.SetOnClickListener(this);
        }

        /// <summary>
        /// Same preselection logic as FailDialog1, but the reasons are queried on the calling
        /// thread, and the dialog is shown before its buttons are wired.
        /// </summary>
        private void UnableToTestDialog1(global::Android.Content.Context context, CheckoutInfo pointInfo)
        {
            mDialog = new global::Android.App.Dialog(context);
            mDialog.RequestWindowFeature(1); // (int) Window.FEATURE_NO_TITLE
            mDialog.SetCancelable(false); //to prevent cancel on back button press
            mDialog.SetContentView(Resource.Layout.funct_dialog_unable2); //should be done after RequestWindowFeature
            mUnableListView = (ListView)mDialog.FindViewById(Resource.Id.listview);

            _listofReasons = GetListOfReasons(pointInfo.CheckoutType);
            RadioModel unabletomodel;
            if (pointInfo.ReasonId == 0)
            {
                unabletomodel = _listofReasons[0];
            }
            else
            {
                unabletomodel = _listofReasons.FirstOrDefault(x => x.ReasonId == pointInfo.ReasonId);
            }
            if (unabletomodel != null)
            {
                unabletomodel.IsEnabled = true;
                unabletomodel.Comment = pointInfo.Comment;
            }

            mRadioAdapter = new RadioAdapter(mContext, _listofReasons);
            mUnableListView.Adapter = mRadioAdapter;

            mDialog.Show();

            mPassSave = (Button)mDialog.FindViewById(Resource.Id.unable2_dialog_save);
            mPassCancel = (Button)mDialog.FindViewById(Resource.Id.unable2_dialog_cancel);

            mPassSave.SetOnClickListener(this);
            mPassCancel.SetOnClickListener(this);
        }

        /// <summary>
        /// Fixed-reason unable layout. The radio group's change handler shows only the comment box
        /// of the checked option.
        /// </summary>
        private void UnableToTestDialog(global::Android.Content.Context context)
        {
            mDialog = new global::Android.App.Dialog(context);
            mDialog.RequestWindowFeature(1); // (int) Window.FEATURE_NO_TITLE
            mDialog.SetCancelable(false); //to prevent cancel on back button press
            mDialog.SetContentView(Resource.Layout.funct_dialog_unable); //should be done after RequestWindowFeature
            mDialog.Show();

            mSave = (TextView)mDialog.FindViewById(Resource.Id.unable2_dialog_save);
            mCancel = (TextView)mDialog.FindViewById(Resource.Id.unable2_dialog_cancel);
            radioGroup1 = mDialog.FindViewById<RadioGroup>(Resource.Id.radioGroup1);
            etSensorNotInst = mDialog.FindViewById<EditText>(Resource.Id.etSensorNotInst);
            edDeviceNotPow = mDialog.FindViewById<EditText>(Resource.Id.edDeviceNotPow);
            etDeviceNotResp = mDialog.FindViewById<EditText>(Resource.Id.etDeviceNotResp);
            etDetectedCable = mDialog.FindViewById<EditText>(Resource.Id.etDetectedCable);
            etunsafeLoc = mDialog.FindViewById<EditText>(Resource.Id.etunsafeLoc);
            etNoPermit = mDialog.FindViewById<EditText>(Resource.Id.etNoPermit);
            etwrongDeviceType = mDialog.FindViewById<EditText>(Resource.Id.etwrongDeviceType);
            etOthers = mDialog.FindViewById<EditText>(Resource.Id.etOthers);

            FillUnableToTestReasonResourceIdToUnableToTestReasonMap();
            FillUnableToTestReasonToCommentEditTextMapper();

            mSave.SetOnClickListener(this);
            mCancel.SetOnClickListener(this);
            // The handler is added each time this method runs. It applies to the radioGroup1 found
            // in the new content view.
            this.radioGroup1.CheckedChange += new EventHandler<RadioGroup.CheckedChangeEventArgs>(this.RadioGroupCheckedChangeUnable);
        }

        /// <summary>
        /// Hides all eight comment boxes and then shows the one paired with the checked button. For
        /// example, checking unable_rb3 leaves only etDeviceNotResp visible. An id matching no
        /// case, such as -1 when nothing is checked, leaves every box hidden.
        /// </summary>
        public void RadioGroupCheckedChangeUnable(object sender, EventArgs e)
        {
            var id = (sender as RadioGroup).CheckedRadioButtonId;
            etSensorNotInst.Visibility = ViewStates.Gone;
            edDeviceNotPow.Visibility = ViewStates.Gone;
            etDeviceNotResp.Visibility = ViewStates.Gone;
            etDetectedCable.Visibility = ViewStates.Gone;
            etunsafeLoc.Visibility = ViewStates.Gone;
            etNoPermit.Visibility = ViewStates.Gone;
            etwrongDeviceType.Visibility = ViewStates.Gone;
            etOthers.Visibility = ViewStates.Gone;
            switch (id)
            {
                case Resource.Id.unable_rb1:
                    etSensorNotInst.Visibility = ViewStates.Visible;
                    break;
                case Resource.Id.unable_rb2:
                    edDeviceNotPow.Visibility = ViewStates.Visible;
                    break;
                case Resource.Id.unable_rb3:
                    etDeviceNotResp.Visibility = ViewStates.Visible;
                    break;
                case Resource.Id.unable_rb4:
                    etDetectedCable.Visibility = ViewStates.Visible;
                    break;
                case Resource.Id.unable_rb5:
                    etunsafeLoc.Visibility = ViewStates.Visible;
                    break;
                case Resource.Id.unable_rb6:
                    etNoPermit.Visibility = ViewStates.Visible;
                    break;
                case Resource.Id.unable_rb7:
                    etwrongDeviceType.Visibility = ViewStates.Visible;
                    break;
                case Resource.Id.unable_rb8:
                    etOthers.Visibility = ViewStates.Visible;
                    break;
            }
        }
        #endregion

        #region View onClick event
        /// <summary>
        /// Requires both mCallback and mDialog. Clicks on an instance built from an Activity are
        /// therefore ignored, since that constructor never sets mCallback.
        /// </summary>
        public void OnClick(View view)
        {
            if (mCallback != null && mDialog != null)
            {
                var buttonId = view.Id;

                switch (buttonId)
                {
                    case Resource.Id.pass_dialog_save:
                        mCallback.OnPositiveButtonClick(new CheckoutTestDetails { DialogInterfaceClick = DialogInterfaceClick.PassSave,
                            Comment = this._passCommentEditText.Text
                        });
                        DismissCustomDialog(mDialog);
                        break;
                    case Resource.Id.pass_dialog_cancel:
                        mCallback.OnNegativeButtonClick(DialogInterfaceClick.PassCancel);
                        DismissCustomDialog(mDialog);
                        break;
                    // With nothing selected the handler returns early, so the dialog stays open
                    // and no callback is made.
                    case Resource.Id.fail1_dialog_save:
                        var model = mRadioAdapter.SelectedItem;

                        if (model == null)
                        {
                            return;
                        }

                        // The reason is fetched by id in the background. The callback and dismiss
                        // then run on the UI thread, so the dialog stays visible until the lookup
                        // finishes.
                        BackgroundTaskExecutor.Execute(() =>
                        {
                            var chReason = _checkoutReasonService.GetById(model.ReasonId);
                            UITaskExecutor.Execute(() =>
                            {
                                // Sends the fetched reason's Id together with the comment stored
                                // on the selected model, not text read from a view.
                                mCallback.OnPositiveButtonClick(new CheckoutTestDetails
                                {
                                    CheckoutReason = chReason.Id,
                                    Comment = model.Comment,
                                    DialogInterfaceClick = DialogInterfaceClick.FailSave
                                });

                                DismissCustomDialog(mDialog);
                            });
                        });
                        break;
                    case Resource.Id.fail1_dialog_cancel:
                        mCallback.OnNegativeButtonClick(DialogInterfaceClick.FailCancel);
                        DismissCustomDialog(mDialog);
                        break;
                    // Mirrors the fail save path, but reports UnableSave.
                    case Resource.Id.unable2_dialog_save:
                        var model2 = mRadioAdapter.SelectedItem;

                        if (model2 == null)
                        {
                            return;
                        }

                        BackgroundTaskExecutor.Execute(() =>
                        {
                            var chReasonUnable = _checkoutReasonService.GetById(model2.ReasonId);
                            UITaskExecutor.Execute(() =>
                            {
                                mCallback.OnPositiveButtonClick(new CheckoutTestDetails
                                {
                                    CheckoutReason = chReasonUnable.Id,
                                    Comment = model2.Comment,
                                    DialogInterfaceClick = DialogInterfaceClick.UnableSave
                                });

                                DismissCustomDialog(mDialog);
                            });
                        });
                        break;
                    case Resource.Id.unable2_dialog_cancel:
                        mCallback.OnNegativeButtonClick(DialogInterfaceClick.UnableCancel);
                        DismissCustomDialog(mDialog);
                        break;
                    // Returns whatever the not-required comment box holds, which may be empty.
                    case Resource.Id.not_required_dialog_save:
                        mCallback.OnPositiveButtonClick(new CheckoutTestDetails { DialogInterfaceClick = DialogInterfaceClick.NotRequiredSave, Comment = this._notRequiredCommentEditText.Text});
                        DismissCustomDialog(mDialog);
                        break;
                    case Resource.Id.not_required_dialog_cancel:
                        mCallback.OnNegativeButtonClick(DialogInterfaceClick.NotRequiredCancel);
                        DismissCustomDialog(mDialog);
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region Fail reason helpers
        /// <summary>
        /// Dictionary.Add would throw on a duplicate key, but each call starts from a new
        /// dictionary, so calling it again only replaces the map.
        /// </summary>
        private void FillFailedReasonToCommentEditTextMapper()
        {
            _failedReasonToCommentEditTextMap = new Dictionary<int, EditText>();
            _failedReasonToCommentEditTextMap.Add(Resource.Id.AbnormalValue, etAbnormalValue);
            _failedReasonToCommentEditTextMap.Add(Resource.Id.WrongDevice, etWrongDevice);
            _failedReasonToCommentEditTextMap.Add(Resource.Id.WrongPlacement, etWrongPlacementLoc);
            _failedReasonToCommentEditTextMap.Add(Resource.Id.ReasonTemplate, etResonTemplate);
            _failedReasonToCommentEditTextMap.Add(Resource.Id.OtherText, etOthers);
        }

        private void FillFailedReasonResourceIdToFailedReasonMap()
        {
            _failedResonResourceIdToFailedResonIdMap = new Dictionary<int, CheckoutReason>();
            _failedResonResourceIdToFailedResonIdMap.Add(Resource.Id.AbnormalValue, CheckoutReason.AbnormalValue);
            _failedResonResourceIdToFailedResonIdMap.Add(Resource.Id.WrongDevice, CheckoutReason.WrongDevice);
            _failedResonResourceIdToFailedResonIdMap.Add(Resource.Id.WrongPlacement, CheckoutReason.WrongLocation);
            // The ReasonTemplate button maps to PPNotInstalled. Lookups go strictly by this table,
            // not by the names of the ids.
            _failedResonResourceIdToFailedResonIdMap.Add(Resource.Id.ReasonTemplate, CheckoutReason.PPNotInstalled);
            _failedResonResourceIdToFailedResonIdMap.Add(Resource.Id.OtherText, CheckoutReason.Other);
        }

        /// <summary>
        /// Returns the text of the comment box paired with the radio resource id, or an empty
        /// string for an id not in the map. It throws NullReferenceException once
        /// ResetFailedReasonMappers has cleared the map.
        /// </summary>
        private string GetFailedReasonComment(int failedResonResourceId)
        {
            if (_failedReasonToCommentEditTextMap.ContainsKey(failedResonResourceId))
            {
                return _failedReasonToCommentEditTextMap[failedResonResourceId].Text;
            }

            return string.Empty;
        }

        /// <summary>
        /// An unknown resource id falls back to AbnormalValue, not to Other.
        /// </summary>
        private CheckoutReason GetFailedReasonId(int failedResonResourceId)
        {
            if (_failedResonResourceIdToFailedResonIdMap.ContainsKey(failedResonResourceId))
            {
                return _failedResonResourceIdToFailedResonIdMap[failedResonResourceId];
            }

            return CheckoutReason.AbnormalValue;
        }

        /// <summary>
        /// After this, both failed-reason getters need the fill helpers to run again before use.
        /// </summary>
        private void ResetFailedReasonMappers()
        {
            _failedReasonToCommentEditTextMap = null;
            _failedResonResourceIdToFailedResonIdMap = null;
        }
        #endregion

        #region Unable To Test Reason Helpers

        /// <summary>
        /// Pairs each of the eight unable radio buttons with its comment box, in the same order
        /// that RadioGroupCheckedChangeUnable uses.
        /// </summary>
        private void FillUnableToTestReasonToCommentEditTextMapper()
        {
            _unableToTestReasonToCommentEditTextMap = new Dictionary<int, EditText>();
            _unableToTestReasonToCommentEditTextMap.Add(Resource.Id.unable_rb1, etSensorNotInst);
            _unableToTestReasonToCommentEditTextMap.Add(Resource.Id.unable_rb2, edDeviceNotPow);
            _unableToTestReasonToCommentEditTextMap.Add(Resource.Id.unable_rb3, etDeviceNotResp);
            _unableToTestReasonToCommentEditTextMap.Add(Resource.Id.unable_rb4, etDetectedCable);
            _unableToTestReasonToCommentEditTextMap.Add(Resource.Id.unable_rb5, etunsafeLoc);
            _unableToTestReasonToCommentEditTextMap.Add(Resource.Id.unable_rb6, etNoPermit);
            _unableToTestReasonToCommentEditTextMap.Add(Resource.Id.unable_rb7, etwrongDeviceType);
            _unableToTestReasonToCommentEditTextMap.Add(Resource.Id.unable_rb8, etOthers);

        }

        /// <summary>
        /// unable_rb6 maps to MOCInADifferentPlatform. As with the fail table, the CheckoutReason
        /// comes only from this mapping.
        /// </summary>
        private void FillUnableToTestReasonResourceIdToUnableToTestReasonMap()
        {
            _unableToTestResourceIdToUnableToTestReasonIdMap = new Dictionary<int, CheckoutReason>();
            _unableToTestResourceIdToUnableToTestReasonIdMap.Add(Resource.Id.unable_rb1, CheckoutReason.PPNotInstalled);
            _unableToTestResourceIdToUnableToTestReasonIdMap.Add(Resource.Id.unable_rb2, CheckoutReason.PPNotPowered);
            _unableToTestResourceIdToUnableToTestReasonIdMap.Add(Resource.Id.unable_rb3, CheckoutReason.NotResponding);
            _unableToTestResourceIdToUnableToTestReasonIdMap.Add(Resource.Id.unable_rb4, CheckoutReason.FieldWiringShortCircuit);
            _unableToTestResourceIdToUnableToTestReasonIdMap.Add(Resource.Id.unable_rb5, CheckoutReason.UnsafeLocation);
            _unableToTestResourceIdToUnableToTestReasonIdMap.Add(Resource.Id.unable_rb6, CheckoutReason.MOCInADifferentPlatform);
            _unableToTestResourceIdToUnableToTestReasonIdMap.Add(Resource.Id.unable_rb7, CheckoutReason.WrongDeviceType);
            _unableToTestResourceIdToUnableToTestReasonIdMap.Add(Resource.Id.unable_rb8, CheckoutReason.Other);
        }

        /// <summary>
        /// Returns an empty string for an id not in the map. The map must be filled first, or the
        /// call throws NullReferenceException.
        /// </summary>
        private string GetUnableToTestReasonComment(int failedResonResourceId)
        {
            if (_unableToTestReasonToCommentEditTextMap.ContainsKey(failedResonResourceId))
            {
                return _unableToTestReasonToCommentEditTextMap[failedResonResourceId].Text;
            }

            return string.Empty;
        }

        /// <summary>
        /// Unlike the failed-reason lookup, an unknown id here falls back to Other.
        /// </summary>
        private CheckoutReason GetUnableToTestReasonId(int failedResonResourceId)
        {
            if (_unableToTestResourceIdToUnableToTestReasonIdMap.ContainsKey(failedResonResourceId))
            {
                return _unableToTestResourceIdToUnableToTestReasonIdMap[failedResonResourceId];
            }

            return CheckoutReason.Other;
        }

        /// <summary>
        /// Clears both unable maps. The fill helpers rebuild them.
        /// </summary>
        private void ResetUnableToTestReasonMappers()
        {
            _unableToTestReasonToCommentEditTextMap = null;
            _unableToTestResourceIdToUnableToTestReasonIdMap = null;
        }
        #endregion

        #region Version Failure + CloudSource failure pop-up

        /// <summary>
        /// Configures the existing mDialog, so the instance must come from the Activity
        /// constructor. RequestWindowFeature has to come before SetContentView. Try Again dismisses
        /// the pop-up and then simulates a click on buttonToClick, so the caller's own handler
        /// reruns the failed action.
        /// </summary>
        public void LaunchFailureDialog(TextView buttonToClick, string Title, bool isSourceCloud = false)
        {
            mDialog.RequestWindowFeature(1);
            mDialog.SetCancelable(false);
            mDialog.SetContentView(Resource.Layout.version_failure_pop_up);
            fail_dialog_project_name = mDialog.FindViewById<TextView>(Resource.Id.fail_dialog_project_name);
            fail_dialog_ok = mDialog.FindViewById<Button>(Resource.Id.fail_dialog_ok);
            fail_dialog_tryAgain = mDialog.FindViewById<Button>(Resource.Id.fail_dialog_tryAgain);
            fail_dialog_header = mDialog.FindViewById<TextView>(Resource.Id.fail_dialog_header);
            fail_dialog_point2 = mDialog.FindViewById<TextView>(Resource.Id.fail_dialog_pointtext_1_3);
            fail_dialog_point3 = mDialog.FindViewById<TextView>(Resource.Id.fail_dialog_pointtext_6_8);
            fail_dialog_pointtext_24 = mDialog.FindViewById<TextView>(Resource.Id.fail_dialog_pointtext_2_4);
            fail_dialog_pointtext_13 = mDialog.FindViewById<TextView>(Resource.Id.fail_dialog_pointtext_1_3);
            fail_dialog_pointtext_68 = mDialog.FindViewById<TextView>(Resource.Id.fail_dialog_pointtext_6_8);

            // The handlers are attached to the buttons of the content view just set, so each call
            // wires the freshly inflated views.
            fail_dialog_ok.Click += (object sender, System.EventArgs e) =>
            {
                DismissCustomDialog(mDialog);
            };

            fail_dialog_tryAgain.Click += (object sender, System.EventArgs e) =>
            {
                DismissCustomDialog(mDialog);
                buttonToClick.CallOnClick();
            };

            // The fonts are loaded from assets on every launch, before they are applied below.
            InitializeTypeface();

            fail_dialog_project_name.Typeface = typeBold;
            fail_dialog_ok.Typeface = typeBold;
            fail_dialog_tryAgain.Typeface = typeBold;
            fail_dialog_header.Typeface = typeMedium;
            fail_dialog_point2.Typeface = typeMedium;
            fail_dialog_point3.Typeface = typeMedium;
            fail_dialog_pointtext_24.Typeface = typeMedium;
            fail_dialog_pointtext_13.Typeface = typeMedium;
            fail_dialog_pointtext_68.Typeface = typeMedium;

            fail_dialog_project_name.Text = Title;

            // For a cloud-source failure, the first two point texts are replaced with
            // cloud-specific strings, and the third is hidden.
            if (isSourceCloud)
            {
                fail_dialog_pointtext_24.Text = mContext.GetString(Resource.String.cloud_failure_pointtext1);
                fail_dialog_pointtext_13.Text = mContext.GetString(Resource.String.cloud_failure_pointtext2);
                fail_dialog_pointtext_68.Visibility = ViewStates.Gone;
            }

            mDialog.Show();
        }

        /// <summary>
        /// A shorter variant with only an OK button. It has the same requirement that mDialog
        /// already exists.
        /// </summary>
        public void LaunchVersionFailureDialog(string Title)
        {
            mDialog.RequestWindowFeature(1);
            mDialog.SetCancelable(false);
            mDialog.SetContentView(Resource.Layout.version_failure_pop_up_1);
            fail_dialog_project_name = mDialog.FindViewById<TextView>(Resource.Id.fail_dialog_project_name);
            fail_dialog_ok = mDialog.FindViewById<Button>(Resource.Id.fail_dialog_ok);
            fail_dialog_header = mDialog.FindViewById<TextView>(Resource.Id.fail_dialog_header);
            fail_dialog_pointtext_24 = mDialog.FindViewById<TextView>(Resource.Id.fail_dialog_pointtext_2_4);
            fail_dialog_pointtext_13 = mDialog.FindViewById<TextView>(Resource.Id.fail_dialog_pointtext_1_3);
            fail_dialog_pointtext_68 = mDialog.FindViewById<TextView>(Resource.Id.fail_dialog_pointtext_6_8);

            fail_dialog_ok.Click += (object sender, System.EventArgs e) =>
            {
                DismissCustomDialog(mDialog);
            };

            InitializeTypeface();

            fail_dialog_project_name.Typeface = typeBold;
            fail_dialog_ok.Typeface = typeBold;
            fail_dialog_header.Typeface = typeMedium;
            fail_dialog_pointtext_24.Typeface = typeMedium;
            fail_dialog_pointtext_13.Typeface = typeMedium;
            fail_dialog_pointtext_68.Typeface = typeMedium;

            fail_dialog_project_name.Text = Title;
            mDialog.Show();
        }
        #endregion

        /// <summary>
        /// Cancel, unlike Dismiss, also notifies any OnCancelListener set on the dialog before
        /// closing it.
        /// </summary>
        private void cancelDialog(global::Android.App.Dialog dialog)
        {
            dialog.Cancel();
        }

        /// <summary>
        /// Each call reads the three font files from the activity's assets again and overwrites the
        /// cached fields. It needs mContext to be non-null.
        /// </summary>
        private void InitializeTypeface()
        {
            typeBook = Typeface.CreateFromAsset(mContext.Assets, "fonts/HoneywellSans-Book.otf");
            typeMedium = Typeface.CreateFromAsset(mContext.Assets, "fonts/HoneywellSans-Medium.otf");
            typeBold = Typeface.CreateFromAsset(mContext.Assets, "fonts/HoneywellSans-Bold.otf");
        }
    }
}
