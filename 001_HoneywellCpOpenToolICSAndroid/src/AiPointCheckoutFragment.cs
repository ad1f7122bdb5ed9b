/*
 * Drives the analog-input checkout screen. It shows a point's present value, a recorded test value
 * and a sensor offset, and passes user edits to the hosting PointCheckoutActivity. Each edit is
 * sent as a ParameterDataForUpdate that names one property. OnCreate captures the activity.
 * OnCreateView then finds every view before wiring view-model bindings, colours, click and focus
 * handlers, input filters and IME handlers, so every callback can use the view fields. Each value
 * switches between a read-only display and an EditText: tapping a row opens its editor, and the
 * keyboard's Done action commits the edit. Committing a recorded value also queues a step on the
 * activity that recomputes the offset and sends it.
 */
using Android.OS;
using Android.Text.Style;
using Android.Text;
using Android.Views.InputMethods;
using Android.Views;
using Android.Support.V4.Content;
using GalaSoft.MvvmLight.Helpers;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Presentation.Common;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Java.Lang;
using System;
using System.Collections.Generic;
using Android.Widget;
using Java.Interop;
using Android.Runtime;
using Android.Content;
using Android.Graphics;
using Grantland.Widget;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class AiPointCheckoutFragment : BaseFragment
    {
        #region Member variables
        /// <summary>
        /// The hosting activity, set in OnCreate. Every view-model access, the point id, the online
        /// flag and every property update go through it.
        /// </summary>
        private PointCheckoutActivity _context;
        private RelativeLayout _presentValueLL;
        private RelativeLayout _recordValueLL;

        private TextView _presentValueTitle;
        private TextView _recordValueTitle;

        private TextView _engineeringUnitTextView;

        private AutofitTextView _presentValueTextView,_recordValueTextView;
        private EditText _presentValueEditText,_recordValueEditText, _offsetEditText;
        private ImageView _recordImageView;

        /// <summary>
        /// True while the offset editor has focus. While it is true, the Offset binding does not
        /// write to that editor, so a value arriving from the view model cannot overwrite what the
        /// user is typing.
        /// </summary>
        private bool _inEditMode;

        private const string ZERO_FRACTION_PART = ".0";
        private const string ZERO_STRING = "0";
        private const string VALUE_FORMAT = "{0}{1}";
        private const string VALUE_SEPARATED_FORMAT = "{0}.{1}";
        private const char SEPARATOR_CHAR = '.';
        private const float FONT_SIZE_COEFFITIENT = 0.5f;
        private Color _presentValueColor;
        #endregion

        /// <summary>
        /// Holds the bindings created in SetBindings so that UnsetBindings can detach every one of
        /// them in OnDestroy.
        /// </summary>
        private List<GalaSoft.MvvmLight.Helpers.Binding> _bindingsList = new List<GalaSoft.MvvmLight.Helpers.Binding>();

        /// <summary>
        /// Uses an 'as' cast, so this is null when the activity's view model is of another type.
        /// InitializeData checks for null; the other members that read it do not.
        /// </summary>
        public AiPointCheckoutViewModel PointCheckoutViewModel
        {
            get { return _context.PointCheckoutViewModel as AiPointCheckoutViewModel; }
        }

        public bool IsControllerOnline
        {
            get { return _context.IsControllerOnline; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A direct cast, so hosting this fragment in any other kind of activity throws here.
            _context = (PointCheckoutActivity)Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.FragmentAi, container, false);

            _presentValueEditText = view.FindViewById<EditText>(Resource.Id.input_current_value_io_test);
            _recordValueEditText = view.FindViewById<EditText>(Resource.Id.input_recorded_value_io_test);
            _offsetEditText = view.FindViewById<EditText>(Resource.Id.input_offset_ai);
            _recordImageView = view.FindViewById<ImageView>(Resource.Id.imageview_recording_ai);
            _presentValueTextView = view.FindViewById<AutofitTextView>(Resource.Id.textview_value_io_test);
            _recordValueTextView = view.FindViewById<AutofitTextView>(Resource.Id.textview_value_recording_io_test);
            _presentValueLL = view.FindViewById<RelativeLayout>(Resource.Id.layout_presentvalue_ai);
            _recordValueLL = view.FindViewById<RelativeLayout>(Resource.Id.layout_recording_ai);
            _presentValueTitle = view.FindViewById<TextView>(Resource.Id.textview_title_current_value_io_test);
            _recordValueTitle = view.FindViewById<TextView>(Resource.Id.textview_title_recording_value_io_test);
            _engineeringUnitTextView = view.FindViewById<TextView>(Resource.Id.textview_eng_unit);

            // Views are looked up first because the binding callbacks and every later setup step
            // write to these fields.
            SetBindings();

            InitializeData();
            InitializeUI();

            SetClickListeners();

            SetDecimalInputFilter();

            RegisterKeyboardEvents();

            return view;
        }

        private void InitializeData()
        {
            if (PointCheckoutViewModel != null)
            {
                // When the record editor holds nothing, the placeholder image is shown in place of
                // the recorded value. The editor itself is hidden either way.
                CheckRecordViewState(string.IsNullOrEmpty(_recordValueEditText.Text));

                if (!string.IsNullOrEmpty(PointCheckoutViewModel.PresentValue.ToString()))
                {
                    // The present value is split into integer and fraction parts so that the
                    // fraction can be drawn smaller.
                    var splittedPresentValues = Formatter.SplitFloatValue(PointCheckoutViewModel.PresentValue.ToString());
                    _presentValueTextView.TextFormatted = PrepareTextForPresentValue(splittedPresentValues.Item1, splittedPresentValues.Item2);
                }
            }
        }

        private void SetClickListeners()
        {
            _recordValueEditText.SetOnClickListener(new ItemClickListener(this));
            _presentValueEditText.SetOnClickListener(new ItemClickListener(this));
            _presentValueLL.SetOnClickListener(new ItemClickListener(this));
            _recordValueLL.SetOnClickListener(new ItemClickListener(this));
            _offsetEditText.SetOnClickListener(new ItemClickListener(this));

            // Leaving the present-value editor switches back to the display text view, whether or
            // not Done was pressed.
            _presentValueEditText.FocusChange += (sender, e) =>
            {
                if (!_presentValueEditText.IsFocused)
                {
                    CheckPresentViewState(false);
                }
            };

            // On losing focus, the record row shows the formatted value if the text view has one,
            // otherwise it shows the image.
            _recordValueEditText.FocusChange += (sender, e) =>
            {
                if (!_recordValueEditText.IsFocused)
                {
                    CheckRecordViewState(string.IsNullOrEmpty(_recordValueTextView.Text));
                }
            };

            _offsetEditText.FocusChange += (sender, e) =>
            {
                _inEditMode = _offsetEditText.IsFocused;
            };
        }

        private void InitializeUI()
        {
            // When the controller is offline, all three editors and the record row are disabled
            // and their text is drawn in the grey colour.
            _presentValueEditText.Enabled = IsControllerOnline;
            _recordValueEditText.Enabled = IsControllerOnline;
            _offsetEditText.Enabled = IsControllerOnline;
            _recordValueLL.Enabled = IsControllerOnline;

            var disabledTextColor = new Color(ContextCompat.GetColor(_context, Resource.Color.grey_warm_4));
            _presentValueColor = IsControllerOnline ? new Color(ContextCompat.GetColor(_context, Resource.Color.cyan)) : disabledTextColor;
            _presentValueTextView.SetTextColor(_presentValueColor);
            _engineeringUnitTextView.SetTextColor(_presentValueColor);
            _presentValueEditText.SetTextColor(_presentValueColor);
            _recordValueTextView.SetTextColor(IsControllerOnline ? Color.White : disabledTextColor);
            _recordValueEditText.SetTextColor(IsControllerOnline ? Color.White : disabledTextColor);
            _offsetEditText.SetTextColor(IsControllerOnline ? Color.Black : disabledTextColor);
            // The record row background reuses the present-value colour: cyan when online, grey
            // when offline.
            _recordValueLL.SetBackgroundColor(_presentValueColor);
            SetTypefaces();
        }

        private void RecordTestValue()
        {
            // Hides the display and the image and shows the editor. It then focuses the editor,
            // forces the soft keyboard open and puts the cursor after the existing text.
            _recordValueTextView.Visibility = ViewStates.Gone;
            _recordImageView.Visibility = ViewStates.Gone;
            _recordValueEditText.Visibility = ViewStates.Visible;
            _recordValueEditText.RequestFocus();
            (_context.GetSystemService(Context.InputMethodService) as InputMethodManager).ShowSoftInput(_recordValueEditText, ShowFlags.Forced);
            _recordValueEditText.SetSelection(_recordValueEditText.Text.Length);
        }

        private void PresentTestEditable()
        {
            // Does the same swap for the present value. This is only reached when the view model
            // reports the point as out of service.
            CheckPresentViewState(true);
            _presentValueEditText.RequestFocus();
            (_context.GetSystemService(Context.InputMethodService) as InputMethodManager).ShowSoftInput(_presentValueEditText, ShowFlags.Forced);
            _presentValueEditText.SetSelection(_presentValueEditText.Text.Length);
        }

        /// <summary>
        /// Passing true shows the editor and hides the value and the unit; passing false does the
        /// opposite.
        /// </summary>
        private void CheckPresentViewState(bool hideRecord)
        {
            _presentValueTextView.Visibility = hideRecord ? ViewStates.Gone : ViewStates.Visible;
            _presentValueEditText.Visibility = hideRecord ? ViewStates.Visible : ViewStates.Gone;
            _engineeringUnitTextView.Visibility = hideRecord ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Passing true shows the image and hides the value text; passing false shows the value
        /// text. The editor is hidden in both cases.
        /// </summary>
        private void CheckRecordViewState(bool hideRecord)
        {
            _recordValueTextView.Visibility = hideRecord ? ViewStates.Gone : ViewStates.Visible;
            _recordImageView.Visibility = hideRecord ? ViewStates.Visible : ViewStates.Gone;
            _recordValueEditText.Visibility = ViewStates.Gone;
        }

        private void SetTypefaces()
        {
            // The medium weight is used for the titles and the offset editor, and the book weight
            // for the value displays and editors. Both fonts come from the app's assets.
            using (var font = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                _presentValueTitle.Typeface = font;
                _recordValueTitle.Typeface = font;
                _offsetEditText.Typeface= font;
            }

            using (var font2 = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Book.otf"))
            {
                _presentValueTextView.Typeface = font2;
                _presentValueEditText.Typeface = font2;
                _engineeringUnitTextView.Typeface = font2;
                _recordValueTextView.Typeface = font2;
                _recordValueEditText.Typeface = font2;
            }
        }

        private void RegisterKeyboardEvents()
        {
            // These handlers are attached here and removed in UnregisterKeyboardEvents, which
            // OnDestroy calls.
            _recordValueEditText.EditorAction += HandleEditorActionRecordTest;
            _presentValueEditText.EditorAction += HandleEditorActionPresentValue;
            _offsetEditText.EditorAction += SensorOffsetEditorAction;
        }

        private void UnregisterKeyboardEvents()
        {
            _recordValueEditText.EditorAction -= HandleEditorActionRecordTest;
            _presentValueEditText.EditorAction -= HandleEditorActionPresentValue;
            _offsetEditText.EditorAction -= SensorOffsetEditorAction;
        }

        /// <summary>
        /// Writes the result of Formatter.OffsetDifferenceValue into the offset editor. If that
        /// call throws a BaseException, the editor keeps its old text and the exception's user
        /// message is shown in a dialog.
        /// </summary>
        private void OffsetDifferenceValue(string presentValue, string recordTestValue, float offset)
        {
            try
            {
                var value = Formatter.OffsetDifferenceValue(presentValue, recordTestValue, offset);
                _offsetEditText.Text = value;
            }
            catch (BaseException e)
            {
                DialogHelper.DisplayMessage(_context, _context.Title, e.UserMessage, null, "OK");
            }
        }

        /// <summary>
        /// Builds the display text with the fraction drawn at half size. For example, "12" and "5"
        /// give "12.5" with the span starting at index 2, so ".5" is shrunk. "12." and "5" also
        /// give "12.5", because the start index is stepped back over the trailing dot.
        /// </summary>
        private SpannableString PrepareTextForPresentValue(string intPart, string floatPart)
        {
            // Empty parts default to "0", so two empty parts render as "0.0". This default also
            // keeps intPart non-empty, so the last-character index below is always valid.
            if (string.IsNullOrEmpty(intPart))
            {
                intPart = ZERO_STRING;
            }

            if (string.IsNullOrEmpty(floatPart))
            {
                floatPart = ZERO_STRING;
            }

            var valueForParsing = string.Empty;
            int floatPartStartIndex = intPart.Length;

            if (intPart[intPart.Length - 1] == SEPARATOR_CHAR)
            {
                valueForParsing = string.Format(VALUE_FORMAT, intPart, floatPart);
                floatPartStartIndex--;
            }
            else
            {
                valueForParsing = string.Format(VALUE_SEPARATED_FORMAT, intPart, floatPart);
            }

            double res;

            // Text that does not parse as a double is shown as the integer part alone, without
            // styling.
            if (!double.TryParse(valueForParsing, out res))
            {
                return new SpannableString(intPart);
            }

            var spannableValue = new SpannableString(valueForParsing);
            // ExclusiveInclusive means any text later appended at the end also takes the smaller
            // size.
            spannableValue.SetSpan(new RelativeSizeSpan(FONT_SIZE_COEFFITIENT), floatPartStartIndex, spannableValue.Length(), SpanTypes.ExclusiveInclusive);

            return spannableValue;
        }

        private void SetDecimalInputFilter()
        {
            // All three editors get the same DecimalDigitInputFilter with argument 6. SetFilters
            // replaces any filters set in the layout.
            _recordValueEditText.SetFilters(new IInputFilter[] { new DecimalDigitInputFilter(6) });
            _presentValueEditText.SetFilters(new IInputFilter[] { new DecimalDigitInputFilter(6) });
            _offsetEditText.SetFilters(new IInputFilter[] { new DecimalDigitInputFilter(6) });
        }

        private void SetBindings()
        {
            // A change to either half of the present value rebuilds the whole display from both
            // view-model properties.
            _bindingsList.Add(this.SetBinding(() => PointCheckoutViewModel.PresentValueMantissa).WhenSourceChanges(() =>
            {
                _presentValueTextView.TextFormatted = PrepareTextForPresentValue(PointCheckoutViewModel.PresentValueMantissa, PointCheckoutViewModel.PresentValueCharacteristic);
            }));

            _bindingsList.Add(this.SetBinding(() => PointCheckoutViewModel.PresentValueCharacteristic).WhenSourceChanges(() =>
            {
                _presentValueTextView.TextFormatted = PrepareTextForPresentValue(PointCheckoutViewModel.PresentValueMantissa, PointCheckoutViewModel.PresentValueCharacteristic);
            }));

            _bindingsList.Add(this.SetBinding(() => PointCheckoutViewModel.EngineeringUnit).WhenSourceChanges(() =>
            {
                _engineeringUnitTextView.Text = PointCheckoutViewModel.EngineeringUnit;
            }));

            // Skipped while the offset editor has focus, so that incoming values do not overwrite
            // what the user is typing.
            _bindingsList.Add(this.SetBinding(() => PointCheckoutViewModel.Offset).WhenSourceChanges(() =>
            {
                if (!_inEditMode)
                {
                    _offsetEditText.Text = PointCheckoutViewModel.Offset.ToString();
                }
            }));
        }

        private void UnsetBindings()
        {
            _bindingsList.ForEach(obj => obj.Detach());
            _bindingsList.Clear();
        }

        private void HandleEditorActionPresentValue(object sender, TextView.EditorActionEventArgs e)
        {
            // The event is left unhandled unless the action is Done, so other IME actions keep
            // their default behaviour.
            e.Handled = false;

            var imm = (InputMethodManager)_context.GetSystemService(Context.InputMethodService);

            if (e.ActionId == ImeAction.Done)
            {
                imm.HideSoftInputFromWindow(_presentValueEditText.WindowToken, 0);

                // An empty editor sends nothing and leaves the display as it was. The view still
                // switches back to the display below.
                if (!string.IsNullOrEmpty(_presentValueEditText.Text))
                {
                    var mParameterDataForUpdate = new ParameterDataForUpdate
                    {
                        PointId = _context.PointId,
                        ListOfUpdatedData = new List<UpdatedData>
                        {
                            new UpdatedData { PropertyName = "PresentValue", Value = _presentValueEditText.Text }
                        }
                    };

                    // The display is updated from the typed text straight away, before the update
                    // is handed to the activity.
                    var splittedPresentValues = Formatter.SplitFloatValue(_presentValueEditText.Text);
                    _presentValueTextView.TextFormatted = PrepareTextForPresentValue(splittedPresentValues.Item1, splittedPresentValues.Item2);
                    _context.UpdatePointPropertiesInPresenter(mParameterDataForUpdate, IsControllerOnline);
                }

                CheckPresentViewState(false);
                e.Handled = true;
            }
        }

        private void HandleEditorActionRecordTest(object sender, TextView.EditorActionEventArgs e)
        {
            e.Handled = false;

            var imm = (InputMethodManager)_context.GetSystemService(Context.InputMethodService);

            if (e.ActionId == ImeAction.Done)
            {
                imm.HideSoftInputFromWindow(_recordValueEditText.WindowToken, 0);

                if (!string.IsNullOrEmpty(_recordValueEditText.Text))
                {
                    var mParameterDataForUpdate = new ParameterDataForUpdate
                    {
                        PointId = _context.PointId,
                        ListOfUpdatedData = new List<UpdatedData>
                        {
                            new UpdatedData { PropertyName = "RecordedValue", Value = _recordValueEditText.Text }
                        }
                    };

                    // The offset step is queued on the activity before the RecordedValue update is
                    // sent. When the queue runs is up to the activity.
                    _context.EnqueueAction(UpdateOffsetOnRecordTestValueChange);
                    _context.UpdatePointPropertiesInPresenter(mParameterDataForUpdate, IsControllerOnline);
                }
                else
                {
                    // Clearing focus on an empty editor fires the focus handler, which restores
                    // the image or the value display.
                    _recordValueEditText.ClearFocus();
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Formats the recorded value and computes the new offset into the offset editor. It then
        /// shows the recorded value and sends the offset as a separate update.
        /// </summary>
        private void UpdateOffsetOnRecordTestValueChange()
        {
            var splittedRecordValues = Formatter.SplitFloatValue(_recordValueEditText.Text);
            _recordValueTextView.TextFormatted = PrepareTextForPresentValue(splittedRecordValues.Item1, splittedRecordValues.Item2);

            // Uses the typed present value when the present editor has text, otherwise the view
            // model's PresentValue.
            if (string.IsNullOrEmpty(_presentValueEditText.Text))
            {
                OffsetDifferenceValue(PointCheckoutViewModel.PresentValue.ToString(), _recordValueEditText.Text, PointCheckoutViewModel.Offset);
            }
            else
            {
                OffsetDifferenceValue(_presentValueEditText.Text, _recordValueEditText.Text, PointCheckoutViewModel.Offset);
            }

            CheckRecordViewState(false);

            var mParameterDataForUpdate = new ParameterDataForUpdate
            {
                PointId = _context.PointId,
                ListOfUpdatedData = new List<UpdatedData>
                {
                    new UpdatedData { PropertyName = "Offset", Value = _offsetEditText.Text }
                }
            };

            // Sends whatever the offset editor holds. If the offset computation threw, this is the
            // editor's previous text.
            _context.UpdatePointPropertiesInPresenter(mParameterDataForUpdate, IsControllerOnline);

            // If the record editor is empty by the time this runs, the image is shown again.
            if (string.IsNullOrEmpty(_recordValueEditText.Text))
            {
                CheckRecordViewState(true);
            }
        }

        private void SensorOffsetEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            var imm = (InputMethodManager)_context.GetSystemService(Context.InputMethodService);

            if (e.ActionId == ImeAction.Done)
            {
                imm.HideSoftInputFromWindow(_offsetEditText.WindowToken, 0);
                // Focus is cleared even when the offset editor is empty, although nothing is sent
                // in that case.
                _offsetEditText.ClearFocus();

                if (!string.IsNullOrEmpty(_offsetEditText.Text))
                {
                    var mParameterDataForUpdate = new ParameterDataForUpdate
                    {
                        PointId = _context.PointId,
                        ListOfUpdatedData = new List<UpdatedData>
                        {
                            new UpdatedData { PropertyName = "Offset", Value = _offsetEditText.Text }
                        }
                    };

                    _context.UpdatePointPropertiesInPresenter(mParameterDataForUpdate, IsControllerOnline);
                }
            }

            // Reset after any editor action, Done or not, so the Offset binding can write to the
            // editor again.
            _inEditMode = false;
        }

        /// <summary>
        /// Routes clicks by view id, and each registered view gets its own instance. The two value
        /// editors have no case, so clicks on them do nothing here.
        /// </summary>
        private class ItemClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly AiPointCheckoutFragment _context;

            public ItemClickListener(AiPointCheckoutFragment context)
            {
                _context = context;
            }

            public void OnClick(View view)
            {
                switch (view.Id)
                {
                    case Resource.Id.layout_recording_ai:
                        _context.RecordTestValue();
                        break;
                    case Resource.Id.layout_presentvalue_ai:
                        if (_context.PointCheckoutViewModel.OutOfService)
                        {
                            _context.PresentTestEditable();
                        }
                        break;
                    case Resource.Id.input_offset_ai:
                        // Tapping the offset editor makes its cursor visible.
                        _context._offsetEditText.SetCursorVisible(true);
                        break;
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // The bindings and editor-action handlers are released after the base call.
            UnsetBindings();
            UnregisterKeyboardEvents();
        }
    }
}
