/*
 * Shows and records the functional checkout result of one sequence-of-operation point (SOOModel)
 * in a landscape screen. The status tabs, the status bar and the comment box either save a result
 * at once or open a reason or comment screen. Those screens return through OnActivityResult into
 * HandleClick, carrying the status kept in _selectedCheckoutStatus across the round trip.
 * CreateHistory updates the point, writes or overwrites a history record, maps a reason to it and
 * recalculates the segment or plant and controller percentages on a background task. It then
 * reloads the newest record through UpdateUI and raises HistoryUpdatedEvent.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Android.Content;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Android.Graphics;
using Android.Support.V4.Content;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// SOOModel must be assigned before the view is created, because loading history and saving
    /// read it without a null check.
    /// </summary>
    public class SooCheckoutFragment : BaseFragment, SooCheckoutFragment.ISOOCheckoutFragmentCallBack
    {
        /// <summary>
        /// Lets callers record a result and read the point's current status, reason and comment.
        /// </summary>
        public interface ISOOCheckoutFragmentCallBack
        {
            void HandleClick(PointCheckoutStatus status, string comment = null, List<CheckoutReason> reasons = null);
            CheckoutInfo GetPointCheckoutInformation();
        }

        #region Variables

        private const int CHECKOUT_DEFAULTIMAGE_ID = -1;
        /// <summary>
        /// Request codes that let OnActivityResult tell the reason screen's result from the comment
        /// screen's result.
        /// </summary>
        private const int CHECKOUT_REASON_CODE = 123;
        private const int CHECKOUT_COMMENT_CODE = 124;
        /// <summary>
        /// Marks "no image" in ConfigureUI: the status image is hidden when no case of the switch
        /// sets a drawable.
        /// </summary>
        private const int WRONG_CHECKOUT_IMAGE_ID = -1;
        private const int WRONG_REASON_ID = -1;


        private IFunctionalCheckoutHistoryService _checkoutHistoryService;
        private IFunctionalCheckoutReasonMapperService _reasonMapperService;
        private ISOOService _sooService;
        private IPlantService _plantService;
        private ISegmentService _segmentService;
        private IControllerService _controllerService;

        LinearLayout _passedTabLL;
        LinearLayout _failedTabLL;
        LinearLayout _unabledToTestTabLL;
        LinearLayout _notRequiredTabLL;
        LinearLayout _bottomTabsLL;
        RelativeLayout _testAgainRL;
        LinearLayout _statusBarLL;

        ImageView _checkoutStatusImageView;
        TextView _checkoutStatusTextView;
        TextView _descriptionTextView;
        EditText _commentsEditText;


        /// <summary>
        /// When true, the next CreateHistory reuses the Id and Guid of _lastHistoryModel, so the
        /// newest record is overwritten rather than a new one added.
        /// </summary>
        private bool _updateExistingHistoryRecord;
        /// <summary>
        /// Newest stored history record, or an unsaved placeholder when none exists; it stays null
        /// until the first background load finishes, and the status bar and comment box ignore taps
        /// until then.
        /// </summary>
        private FunctionalCheckoutHistoryCoreModel _lastHistoryModel;
        /// <summary>
        /// Holds the status across a trip to a child screen, because the result arriving in
        /// OnActivityResult carries no status of its own.
        /// </summary>
        private PointCheckoutStatus _selectedCheckoutStatus;
        /// <summary>
        /// Reason of the newest record, taken from its reason mapper; if that record has no mapper,
        /// the previous value is kept.
        /// </summary>
        private int _checkoutReasonId = 0;

        public SOOCoreModel SOOModel { get; set; }

        /// <summary>
        /// Raised on the UI thread after each background save, with null event arguments.
        /// </summary>
        public event EventHandler<EventArgs> HistoryUpdatedEvent;

        #endregion

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Services are resolved once per fragment, before any view exists, so the click
            // handlers and the background tasks share the same instances.
            InitializeServices();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_pointbuilding_checkout, container, false);
            InitializeView(view);
            InitializeButtons();
            // Paints the status stored on the point at once; UpdateUI then repaints from the
            // newest history record once it has loaded.
            ConfigureUI((PointCheckoutStatus)SOOModel?.CheckoutStatus);
            UpdateUI();
            return view;
        }

        #region Navigation to Activity & Control

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            switch (requestCode)
            {
                case CHECKOUT_REASON_CODE:
                    if (resultCode == (int)Result.Ok && data != null)
                    {
                        // Only a Done press records a result; backing out of the reason screen
                        // saves nothing.
                        var doneButtonPressed = data.GetBooleanExtra("DoneButtonPressed", false);

                        if (doneButtonPressed)
                        {
                            // A missing reason extra falls back to -1, which is not above
                            // CheckoutReason.None, so CreateHistory writes no reason mapper for
                            // it.
                            var checkoutReasonId = (CheckoutReason)data.GetIntExtra("ReasonId", WRONG_CHECKOUT_IMAGE_ID);
                            var comments = data.GetStringExtra("CommentMessage");

                            // Uses the status chosen before the reason screen opened, which is
                            // Failed, UnableToTest or the newest record's own status.
                            HandleClick(_selectedCheckoutStatus, comments, new List<CheckoutReason> { checkoutReasonId });
                        }
                    }
                    break;

                case CHECKOUT_COMMENT_CODE:
                    if (resultCode == (int)Result.Ok && data != null)
                    {
                        var comments = data.GetStringExtra("CheckoutReasonComment");
                        // No reasons are passed, so the reason id becomes None and the record's
                        // reason mapper is left as it is.
                        HandleClick(_selectedCheckoutStatus, comments);
                    }
                    break;
            }
        }

        /// <summary>
        /// Preloads the comment screen with the current reason and the newest record's comment, so
        /// the user edits that text rather than starting empty.
        /// </summary>
        private void NavigateToCommentsActivity()
        {
            using (var intent = new Intent(Activity, typeof(CheckoutCommentActivity)))
            {
                CheckoutInfo checkoutInfo = GetPointCheckoutInformation();
                // ReasonId and comment come from GetPointCheckoutInformation, which needs
                // _lastHistoryModel to be loaded.
                intent.PutExtra("ReasonId", checkoutInfo?.ReasonId ?? 0);
                intent.PutExtra("CheckoutReasonComment", checkoutInfo?.Comment ?? null);
                intent.PutExtra("CheckoutReasonTitle", Activity.GetString(Resource.String.Comments));
                intent.PutExtra("IsLandscapeOrientation", true);
                StartActivityForResult(intent, CHECKOUT_COMMENT_CODE);
            }
        }

        private void NavigateToCheckoutReasonActivity()
        {
            using (var intent = new Intent(Activity, typeof(CheckoutReasonActivity)))
            {
                intent.PutExtra("PointCheckoutType", (int)CheckoutType.Functional);
                intent.PutExtra("PointCheckoutStatus", (int)_selectedCheckoutStatus);
                intent.PutExtra("UpdateExistingHistoryRecord", _updateExistingHistoryRecord);
                intent.PutExtra("IsLandscapeOrientation", true);

                // When the newest record is being edited, its reason and comment are passed so the
                // reason screen shows them.
                if (_updateExistingHistoryRecord)
                {
                    CheckoutInfo checkoutInfo = GetPointCheckoutInformation();
                    if (checkoutInfo != null && checkoutInfo.CheckoutStatusId == 0)
                        checkoutInfo.CheckoutStatusId = (int)PointCheckoutStatus.NotRequired;

                    intent.PutExtra("ReasonId", checkoutInfo.ReasonId);
                    intent.PutExtra("CommentMessage", checkoutInfo.Comment);
                }

                // The flag only tells the reason screen to preselect the record's reason and
                // comment; the history service itself updates the latest record when the status
                // is unchanged.
                _updateExistingHistoryRecord = false;
                StartActivityForResult(intent, CHECKOUT_REASON_CODE);
            }
        }

        #endregion

        #region UI

        /// <summary>
        /// Each service comes from the shared inversion-of-control container.
        /// </summary>
        private void InitializeServices()
        {
            _checkoutHistoryService = InversionOfControlWrapper.GetInstance().Create<IFunctionalCheckoutHistoryService>();
            _reasonMapperService = InversionOfControlWrapper.GetInstance().Create<IFunctionalCheckoutReasonMapperService>();
            _sooService = InversionOfControlWrapper.GetInstance().Create<ISOOService>();
            _controllerService = InversionOfControlWrapper.GetInstance().Create<IControllerService>();
            _plantService = InversionOfControlWrapper.GetInstance().Create<IPlantService>();
            _segmentService = InversionOfControlWrapper.GetInstance().Create<ISegmentService>();
        }

        private void InitializeView(View view)
        {

            _passedTabLL = view.FindViewById<LinearLayout>(Resource.Id.start_checkout_passedtab_ll);
            _failedTabLL = view.FindViewById<LinearLayout>(Resource.Id.start_checkout_failedtab_ll);
            _unabledToTestTabLL = view.FindViewById<LinearLayout>(Resource.Id.start_checkout_unabletoTest_ll);
            _notRequiredTabLL = view.FindViewById<LinearLayout>(Resource.Id.start_checkout_notrequired_ll);
            _bottomTabsLL = view.FindViewById<LinearLayout>(Resource.Id.start_checkout_bottomtabs_ll);
            _testAgainRL = view.FindViewById<RelativeLayout>(Resource.Id.start_checkout_testagain_rl);
            _statusBarLL = view.FindViewById<LinearLayout>(Resource.Id.start_checkout_statusbar_ll);

            _checkoutStatusImageView = view.FindViewById<ImageView>(Resource.Id.start_checkout_status_imageview);
            _checkoutStatusTextView = view.FindViewById<TextView>(Resource.Id.start_checkout_status_textview);
            _commentsEditText = view.FindViewById<EditText>(Resource.Id.start_checkout_point_comments_edittext);
            _descriptionTextView = view.FindViewById<TextView>(Resource.Id.point_info_textview);

            // The description line shows the point's text and is left empty when SOOModel is null.
            _descriptionTextView.Text = SOOModel?.Text;
            // The same font is applied to the status label, the description and the comment box.
            using (Typeface typeFace = Typeface.CreateFromAsset(Activity.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                _checkoutStatusTextView.Typeface = typeFace;
                _descriptionTextView.Typeface = typeFace;
                _commentsEditText.Typeface = typeFace;
            }
        }

        /// <summary>
        /// Passed, Not Required and Test Again save at once, because they need no reason. Failed
        /// and Unable To Test first open the reason screen, and the result is saved when that
        /// screen returns.
        /// </summary>
        private void InitializeButtons()
        {
            _passedTabLL.Click += (sender, e) =>
            {
                _selectedCheckoutStatus = PointCheckoutStatus.Passed;
                HandleClick(PointCheckoutStatus.Passed);
            };

            _failedTabLL.Click += (sender, e) =>
            {
                _selectedCheckoutStatus = PointCheckoutStatus.Failed;
                NavigateToCheckoutReasonActivity();
            };

            _unabledToTestTabLL.Click += (sender, e) =>
            {
                _selectedCheckoutStatus = PointCheckoutStatus.UnableToTest;
                NavigateToCheckoutReasonActivity();
            };

            _notRequiredTabLL.Click += (sender, e) =>
            {
                _selectedCheckoutStatus = PointCheckoutStatus.NotRequired;
                HandleClick(PointCheckoutStatus.NotRequired);
            };

            _testAgainRL.Click += (sender, e) =>
            {
                _selectedCheckoutStatus = PointCheckoutStatus.TestAgain;
                HandleClick(PointCheckoutStatus.TestAgain);
            };

            _statusBarLL.Click += (sender, e) =>
            {
                // Ignored until the first history load has set _lastHistoryModel.
                if (_lastHistoryModel == null)
                    return;
                _selectedCheckoutStatus = (PointCheckoutStatus)_lastHistoryModel.CheckoutStatus;
                // Tapping the status bar edits the newest record rather than adding one. A Test
                // Again record cannot be edited. Passed and Not Required records only have a
                // comment to change, while the other statuses reopen the reason screen.
                if (_selectedCheckoutStatus != PointCheckoutStatus.TestAgain)
                {
                    _updateExistingHistoryRecord = true;
                    if (_selectedCheckoutStatus == PointCheckoutStatus.Passed || _selectedCheckoutStatus == PointCheckoutStatus.NotRequired)
                        NavigateToCommentsActivity();
                    else
                        NavigateToCheckoutReasonActivity();
                }
            };

            _commentsEditText.Click += (s, e) =>
            {
                // Tapping the comment box edits the comment of the newest record and keeps its
                // status.
                if (_lastHistoryModel != null)
                {
                    _selectedCheckoutStatus = (PointCheckoutStatus)_lastHistoryModel.CheckoutStatus;
                    _updateExistingHistoryRecord = true;
                    NavigateToCommentsActivity();
                }
            };
        }

        /// <summary>
        /// Runs on a background task from UpdateUI. It loads all history for this point, sorts it
        /// newest first by TestedOn with DateComparer and keeps the first entry.
        /// </summary>
        private void GetLastHistoryModel()
        {
            var historyList = _checkoutHistoryService.GetFiltered(new FunctionalCheckoutHistorySearchParameters
            {
                SOOId = SOOModel.Id
            })
               .OrderByDescending(x => x.TestedOn, new DateComparer())
               .ToList();
            _lastHistoryModel = historyList.FirstOrDefault();

            // With no history, a placeholder that is never saved is built from the point. It has a
            // new Guid and the point's status, no Id and no comment, and _checkoutReasonId keeps
            // its current value.
            if (_lastHistoryModel == null)
            {
                _lastHistoryModel = new FunctionalCheckoutHistoryCoreModel
                {
                    ProjectId = SOOModel.ProjectId,
                    PlantId = SOOModel.PlantId,
                    SegmentId = SOOModel.SegmentId,
                    SOOId = SOOModel.Id,
                    CheckoutStatus = SOOModel.CheckoutStatus,
                    Guid = Guid.NewGuid().ToString()
                };
                return;
            }

            // Mappers are looked up by the history record's Id, which ties a reason to one record.
            var checkoutMapper = _reasonMapperService.GetByCheckoutId(_lastHistoryModel.Id);
            if (checkoutMapper != null)
                _checkoutReasonId = checkoutMapper.ReasonId;
        }

        /// <summary>
        /// Sets the status label, image, colours and button row for one status. For example, Failed
        /// gives a red bar, the failed image and the Failed text, and shows Test Again in place of
        /// the four tabs.
        /// </summary>
        private void ConfigureUI(PointCheckoutStatus status)
        {
            bool displayButtons = true;
            int viewBackgroundColor = ContextCompat.GetColor(Activity, Resource.Color.white);
            string descriptionText = string.Empty;
            int textColor = ContextCompat.GetColor(Activity, Resource.Color.lightBlue);
            int imageResource = WRONG_CHECKOUT_IMAGE_ID;

            // Any status outside these five keeps the defaults above: empty text, no image, a
            // white bar and the same button layout as a tested point.
            switch (status)
            {
                case PointCheckoutStatus.Passed:
                    descriptionText = GetString(Resource.String.Passed);
                    viewBackgroundColor = ContextCompat.GetColor(Activity, Resource.Color.darkBlueGreen);
                    textColor = ContextCompat.GetColor(Activity, Resource.Color.lightBlue);
                    imageResource = Resource.Drawable.sooCheckout_tick_rectangle;
                    break;
                case PointCheckoutStatus.Failed:
                    descriptionText = GetString(Resource.String.Failed);
                    viewBackgroundColor = ContextCompat.GetColor(Activity, Resource.Color.red);
                    textColor = ContextCompat.GetColor(Activity, Resource.Color.lightBlue);
                    imageResource = Resource.Drawable.sooCheckout_failed_rectangle;
                    break;
                case PointCheckoutStatus.UnableToTest:
                    descriptionText = GetString(Resource.String.SOOChecOutUnableToTest);
                    viewBackgroundColor = ContextCompat.GetColor(Activity, Resource.Color.white);
                    textColor = ContextCompat.GetColor(Activity, Resource.Color.darkGray);
                    imageResource = Resource.Drawable.sooCheckout_dash_rectangle;
                    break;
                case PointCheckoutStatus.NotRequired:
                    descriptionText = GetString(Resource.String.NotRequired);
                    viewBackgroundColor = ContextCompat.GetColor(Activity, Resource.Color.white);
                    textColor = ContextCompat.GetColor(Activity, Resource.Color.darkGray);
                    imageResource = Resource.Drawable.sooCheckout_dash;
                    break;
                case PointCheckoutStatus.TestAgain:
                    descriptionText = GetString(Resource.String.TestAgain);
                    viewBackgroundColor = ContextCompat.GetColor(Activity, Resource.Color.white);
                    textColor = ContextCompat.GetColor(Activity, Resource.Color.darkGray);
                    displayButtons = false;
                    break;
            }
            if (imageResource != WRONG_CHECKOUT_IMAGE_ID)
            {
                _checkoutStatusImageView.SetBackgroundResource(imageResource);
            }
            _checkoutStatusImageView.Visibility = (imageResource == WRONG_CHECKOUT_IMAGE_ID) ? ViewStates.Gone : ViewStates.Visible;
            _checkoutStatusTextView.Text = descriptionText;
            _checkoutStatusTextView.SetTextColor(new Color(textColor));
            // Once a point has a result, the four status tabs are hidden and only Test Again is
            // offered. After Test Again, the tabs return and the Test Again button is hidden.
            _bottomTabsLL.Visibility = displayButtons ? ViewStates.Gone : ViewStates.Visible;
            _testAgainRL.Visibility = !displayButtons ? ViewStates.Gone : ViewStates.Visible;
            _statusBarLL.SetBackgroundColor(new Color(viewBackgroundColor));
        }

        /// <summary>
        /// Loads the newest history record off the UI thread, then repaints the status and comment
        /// from it.
        /// </summary>
        private async void UpdateUI()
        {
            await BackgroundTaskExecutor.Execute(() =>
            {
                GetLastHistoryModel();
            });
            // The fragment may have been detached while the load ran, so views and resources are
            // touched only while it is still added.
            if (!IsAdded || Activity == null)
                return;
            ConfigureUI((PointCheckoutStatus)_lastHistoryModel.CheckoutStatus);
            InitializeComment();
        }

        private void InitializeComment()
        {
            CheckoutInfo checkoutInfo = GetPointCheckoutInformation();
            // An empty or null comment shows the placeholder text in the comment box.
            if (!string.IsNullOrEmpty(checkoutInfo.Comment))
                _commentsEditText.Text = checkoutInfo.Comment;
            else
                _commentsEditText.Text = Resources.GetString(Resource.String.AddCommentsText);
        }

        #endregion

        #region Utility

        /// <summary>
        /// Creates the history.
        /// </summary>
        /// <param name="comment">The comment.</param>
        private void CreateHistory(string comment = null, int checkoutReasonId = 0)
        {
            // The point and the screen change at once, before the background save runs, so the
            // user sees the new status immediately.
            SOOModel.CheckoutStatus = (int)_selectedCheckoutStatus;
            ConfigureUI(_selectedCheckoutStatus);

            // Each save builds a fresh record with a new Guid, the current time and the current
            // user's name.
            var historyObject = new FunctionalCheckoutHistoryCoreModel
            {
                Guid = (Guid.NewGuid()).ToString(),
                ProjectId = SOOModel.ProjectId,
                CheckoutStatus = (int)_selectedCheckoutStatus,
                SOOId = SOOModel.Id,
                Comment = comment,
                TestedOn = DateTime.Now.ToStringICS(),
                TestedBy = CurrentUser.FullName,
                PlantId = SOOModel.PlantId,
                SegmentId = SOOModel.SegmentId
            };

            if (_updateExistingHistoryRecord)
            {
                // When editing, the new record takes the Id and Guid of the newest record, so
                // AddOrUpdateTestRecord replaces that record and GetByGuid below finds it again.
                historyObject.Id = (int)_lastHistoryModel.Id;
                historyObject.Guid = _lastHistoryModel.Guid;
            }
            // This task is not awaited, so CreateHistory and HandleClick return before the save
            // finishes.
            BackgroundTaskExecutor.Execute(() =>
            {
                _sooService.Save(SOOModel, true);
                _checkoutHistoryService.AddOrUpdateTestRecord(historyObject);
                // The record is read back by Guid to get the Id the store gave it, which the
                // reason mapper below needs.
                historyObject = _checkoutHistoryService.GetByGuid(new Guid(historyObject.Guid));

                // A reason is stored only when its id is above None and the status is neither
                // Passed, Test Again nor Not Required.
                if (historyObject != null && checkoutReasonId > (int)CheckoutReason.None
                    && historyObject.CheckoutStatus != (int)PointCheckoutStatus.Passed
                    && historyObject.CheckoutStatus != (int)PointCheckoutStatus.TestAgain
                    && historyObject.CheckoutStatus != (int)PointCheckoutStatus.NotRequired
                    )
                {
                    FunctionalCheckoutReasonMapperCoreModel reasonMapper = _reasonMapperService.GetByCheckoutId(historyObject.Id);

                    // The record's existing mapper gets the new reason; otherwise a new mapper is
                    // created and linked to the record's Id.
                    if (reasonMapper != null)
                    {
                        reasonMapper.ReasonId = checkoutReasonId;
                    }
                    else
                    {
                        reasonMapper = new FunctionalCheckoutReasonMapperCoreModel
                        {
                            Guid = (System.Guid.NewGuid()).ToString(),
                            FunctionalCheckoutHistoryId = historyObject.Id,
                            ReasonId = checkoutReasonId,
                            ProjectId = historyObject.ProjectId
                        };
                    }
                    _reasonMapperService.Save(reasonMapper, true);
                }

                PlantCoreModel plant = _plantService.GetById(SOOModel.PlantId);
                // A point in a segment recalculates the segment's percentage; otherwise the
                // plant's is recalculated. The controller's is recalculated in both cases, using
                // the plant's ControllerId.
                if (SOOModel.SegmentId != null)
                {
                    _segmentService.RecalcCheckoutPercentage((int)SOOModel.SegmentId, CheckoutType.Functional);
                }
                else
                {
                    _plantService.RecalcCheckoutPercentage(SOOModel.PlantId, CheckoutType.Functional);
                }
                _controllerService.RecalcCheckoutPercentage(plant.ControllerId, CheckoutType.Functional);

                // The stored record becomes the newest, so a further edit overwrites it.
                _lastHistoryModel = historyObject;

                if (IsAdded)
                {
                    // The view is refreshed and listeners are told on the UI thread, and only
                    // while the fragment is still added.
                    UITaskExecutor.Execute(() =>
                    {
                        UpdateUI();
                        HistoryUpdatedEvent?.Invoke(this, null);
                    });
                }

            });
        }

        /// <summary>
        /// Through the interface the comment defaults to null, while a direct call defaults to an
        /// empty string. Only the first reason in the list is used; a null list gives None, and an
        /// empty list gives the enum's default value.
        /// </summary>
        public void HandleClick(PointCheckoutStatus status, string comment = "", List<CheckoutReason> reasons = null)
        {
            _selectedCheckoutStatus = status;
            var checkoutReasonId = reasons != null ? reasons.FirstOrDefault() : (CheckoutReason?)null;
            CreateHistory(comment, checkoutReasonId != null ? (int)checkoutReasonId : (int)CheckoutReason.None);
            // CreateHistory reads the update flag before it starts its background task, so the
            // flag can be cleared here without affecting the save under way.
            _updateExistingHistoryRecord = false;
        }

        /// <summary>
        /// Builds a new CheckoutInfo on each call from the selected status, the newest record's
        /// reason and that record's comment. Changing the returned object does not change the
        /// fragment. It needs _lastHistoryModel to be set, which happens after the first load or
        /// the first save.
        /// </summary>
        public CheckoutInfo GetPointCheckoutInformation()
        {
            return new CheckoutInfo
            {
                CheckoutType = CheckoutType.Functional,
                CheckoutStatusId = (int)_selectedCheckoutStatus,
                ReasonId = _checkoutReasonId,
                Comment = _lastHistoryModel.Comment
            };
        }

        #endregion
    }
}
