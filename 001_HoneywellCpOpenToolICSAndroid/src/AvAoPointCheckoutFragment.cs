/*
 * Fragment that shows and sets the present value of an analog output or analog value point on the
 * point checkout screen. All of its data comes from the hosting PointCheckoutActivity: the
 * activity's DataPointType decides which view model (AO or AV) is read, bound and subscribed to.
 * PresentValue and EngineeringUnit changes flow through MvvmLight bindings into the labels, and
 * PriorityArrayChanged toggles the relinquish label. User choices flow back the other way: the 0,
 * 50 and 100 presets or a typed value go to the activity's UpdateParameters, and relinquish goes
 * to RelinquishControl. OnCreate must run before OnCreateView because every member reads _context,
 * and OnDestroy detaches what OnCreateView attached.
 */
using System;
using GalaSoft.MvvmLight.Helpers;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using Android.Graphics;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using System.Collections.Generic;
using Android.Views.InputMethods;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Android.Text;
using Android.Text.Style;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
	public class AvAoPointCheckoutFragment : BaseFragment
	{
		#region Constants

		/// <summary>
		/// Appended when a value has no decimal point, so that splitting on the point always gives
		/// an integer part and a fraction part.
		/// </summary>
		private const string ZERO_FRACTION_PART = ".0";
		private const string ZERO_STRING = "0";
		private const string NULL_STRING = "Null";
		private const string POINT_CHARACTER = ".";
		private const string VALUE_FORMAT = "{0}{1}";
		private const string VALUE_SEPARATED_FORMAT = "{0}.{1}";
		private const string ENGINEERING_UNIT_FORMAT = "({0})";
		private const char SEPARATOR_CHAR = '.';
		/// <summary>
		/// Relative size of the fractional part of the present value label, so the digits after the
		/// integer part are drawn at half size.
		/// </summary>
		private const float FONT_SIZE_COEFFITIENT = 0.5f;

		/// <summary>
		/// Preset values sent to the activity by the three quick-select buttons.
		/// </summary>
		private const int ZERO_PRESENT_VALUE = 0;
		private const int HALF_PRESENT_VALUE = 50;
		private const int FULL_PRESENT_VALUE = 100;

		#endregion

		#region MemberVariables

		private PointCheckoutActivity _context;

		private TextView _zeroValueTextView;
		private TextView _halfValueTextView;
		private TextView _fullValueTextView;
		private TextView _engineeringUnitTextView;
		private TextView _relinquishTextView;
		private TextView _presentValueTextView;

		private EditText _presentValueEditText;
		private ImageView _presentValueImageView;
		private RelativeLayout _presentValueRL;

		private Color _onlineColor;

		#endregion

		#region Properties

		/// <summary>
		/// Every binding created in SetBindings is kept here so UnsetBindings can detach and drop
		/// them on destroy.
		/// </summary>
		private List<Binding> _bindingsList = new List<Binding>();

		/// <summary>
		/// Null unless the point type is ANALOG_OUTPUT, and also null if the view model is not an
		/// AoPointCheckoutViewModel; callers dereference it without a check, so use it only inside
		/// an ANALOG_OUTPUT branch.
		/// </summary>
		private AoPointCheckoutViewModel _pointCheckoutViewModelAsAO
		{
			get
			{
				return _context.DataPointType != DbPointType.ANALOG_OUTPUT ? null : _context.PointCheckoutViewModel as AoPointCheckoutViewModel;
			}
		}
		private AvPointCheckoutViewModel _pointCheckoutViewModelAsAV
		{
			get
			{
				return _context.DataPointType != DbPointType.ANALOG_VALUE ? null : _context.PointCheckoutViewModel as AvPointCheckoutViewModel;
			}
		}

		/// <summary>
		/// Read from the activity on every access, so click handlers see the connection state at
		/// the moment of the click rather than at creation.
		/// </summary>
		public bool IsControllerOnline
		{
			get
			{
				return _context.IsControllerOnline;
			}
		}

		#endregion

		#region Methods

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The direct cast throws InvalidCastException if the fragment is hosted by any other
			// activity.
			_context = (PointCheckoutActivity)Activity;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var fragmentView = inflater.Inflate(Resource.Layout.PointCheckout_AnalogInput_PointDetailsInformation, container, attachToRoot: false);

			_presentValueEditText = fragmentView.FindViewById<EditText>(Resource.Id.PointCheckout_AnalogInput_PresentValBox);
			_presentValueImageView = fragmentView.FindViewById<ImageView>(Resource.Id.PointCheckout_AnalogInput_PresentValImage);
			_presentValueTextView = fragmentView.FindViewById<TextView>(Resource.Id.PointCheckout_AnalogInput_PresntValue);
			_presentValueRL = fragmentView.FindViewById<RelativeLayout>(Resource.Id.PointCheckout_PresentValueLabel);
			_zeroValueTextView = fragmentView.FindViewById<TextView>(Resource.Id.PointCheckout_AnalogInput_EngUnitVal_0);
			_halfValueTextView = fragmentView.FindViewById<TextView>(Resource.Id.PointCheckout_AnalogInput_EngUnitVal_10);
			_fullValueTextView = fragmentView.FindViewById<TextView>(Resource.Id.PointCheckout_AnalogInput_EngUnitVal_100);
			_engineeringUnitTextView = fragmentView.FindViewById<TextView>(Resource.Id.PointCheckout_AnalogInput_EngUnit_Txt);
			_relinquishTextView = fragmentView.FindViewById<TextView>(Resource.Id.PointCheckout_Forced_Override_Txt);
			
			_onlineColor = new Color(ContextCompat.GetColor(_context, Resource.Color.Controller_Online));

			// RegisterViewModelEvents throws for any point type other than ANALOG_OUTPUT or
			// ANALOG_VALUE, so creating the view fails for those types.
			SetBindings();

			RegisterViewModelEvents();

			InitializeUI();

			InitializeData();

			SetClickListeners();
			RegisterKeyboardEvents();

			_presentValueEditText.SetFilters(new IInputFilter[] { new DecimalDigitInputFilter(6) });

			// When the edit box loses focus, it is hidden again, the image is shown and any
			// half-typed text is discarded.
			_presentValueEditText.FocusChange += (sender, e) =>
			{
				if (!_presentValueEditText.IsFocused)
				{
					ChangeUserInputEditFieldVisibility(isHidden: false);

					_presentValueEditText.Text = string.Empty;
				}
			};

			return fragmentView;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			UnsetBindings();

			UnregisterViewModelEvents();
			UnregisterKeyboardEvents();
		}

		private void InitializeData()
		{
			// Seeds the label with the current value so it is filled before any binding change
			// arrives.
			if (_context.PointCheckoutViewModel != null)
			{
				switch (_context.DataPointType)
				{
					case DbPointType.ANALOG_OUTPUT:
						UpdatePresentValueLabel(_pointCheckoutViewModelAsAO.PresentValue);
						break;
					case DbPointType.ANALOG_VALUE:
						UpdatePresentValueLabel(_pointCheckoutViewModelAsAV.PresentValue);
						break;
				}
			}
		}

		private void SetTypefaces()
		{
			using (var boldTypeface = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Medium.otf"))
			{
				_zeroValueTextView.Typeface = boldTypeface;
				_halfValueTextView.Typeface = boldTypeface;
				_fullValueTextView.Typeface = boldTypeface;
			}

			using (var regularTypeface = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Book.otf"))
			{
				_presentValueTextView.Typeface = regularTypeface;
				_presentValueEditText.Typeface = regularTypeface;
				_engineeringUnitTextView.Typeface = regularTypeface;
			}
		}

		private void InitializeUI()
		{
			// Offline, every label and preset uses the plain label color and disabled frames,
			// matching the click handlers that ignore taps while offline.
			var textColor = IsControllerOnline ? _onlineColor : new Color(ContextCompat.GetColor(_context, Resource.Color.ControllerLabelTextColor));

			_presentValueTextView.SetTextColor(textColor);
			_presentValueEditText.SetTextColor(textColor);
			_engineeringUnitTextView.SetTextColor(textColor);
			_zeroValueTextView.SetTextColor(textColor);
			_halfValueTextView.SetTextColor(textColor);
			_fullValueTextView.SetTextColor(textColor);

			_zeroValueTextView.SetBackgroundResource(IsControllerOnline ? Resource.Drawable.bordered_background_accent : Resource.Drawable.bordered_background_accent_disabled);
			_halfValueTextView.SetBackgroundResource(IsControllerOnline ? Resource.Drawable.bordered_background_accent : Resource.Drawable.bordered_background_accent_disabled);
			_fullValueTextView.SetBackgroundResource(IsControllerOnline ? Resource.Drawable.bordered_background_accent : Resource.Drawable.bordered_background_accent_disabled);
			_presentValueRL.SetBackgroundResource(IsControllerOnline ? Resource.Drawable.bordered_background_accent : Resource.Drawable.bordered_background_accent_disabled);
			_presentValueRL.SetBackgroundResource(IsControllerOnline ? Resource.Drawable.bordered_background_accent : Resource.Drawable.bordered_background_accent_disabled);

			SetTypefaces();
		}

		private void SetClickListeners()
		{
			// Tapping the present value frame while online clears preset highlights, swaps the
			// image for the edit box, focuses it and forces the soft keyboard open.
			_presentValueRL.Click += (sender, e) =>
			{
				if (IsControllerOnline)
				{
					ClearButtonColors();

					ChangeUserInputEditFieldVisibility(IsControllerOnline);

					_presentValueEditText.RequestFocus();

					((InputMethodManager)_context.GetSystemService(Context.InputMethodService)).ShowSoftInput(_presentValueEditText, ShowFlags.Forced);
				}
			};

			_zeroValueTextView.Click += (sender, e) =>
			{
				if (IsControllerOnline)
				{
					// Each preset first sends its value to the activity, then resets all
					// highlights, clears any typed text and marks only this button with white text
					// on an online-colored fill.
					_context.UpdateParameters(ZERO_PRESENT_VALUE);

					ClearButtonColors();

					HideKeyboard();

					SetUserInputSelected(false);

					_zeroValueTextView.SetTextColor(Color.White);
					_zeroValueTextView.SetBackgroundColor(_onlineColor);
				}
			};

			_halfValueTextView.Click += (sender, e) =>
			{
				if (IsControllerOnline)
				{
					_context.UpdateParameters(HALF_PRESENT_VALUE);

					ClearButtonColors();

					HideKeyboard();

					SetUserInputSelected(false);

					_halfValueTextView.SetTextColor(Color.White);
					_halfValueTextView.SetBackgroundColor(_onlineColor);
				}
			};

			_fullValueTextView.Click += (sender, e) =>
			{
				if (IsControllerOnline)
				{
					_context.UpdateParameters(FULL_PRESENT_VALUE);

					ClearButtonColors();

					HideKeyboard();

					SetUserInputSelected(false);

					_fullValueTextView.SetTextColor(Color.White);
					_fullValueTextView.SetBackgroundColor(_onlineColor);
				}
			};

			// Unlike the presets, relinquish is not gated on the controller being online; it
			// resets all selection state before asking the activity to relinquish.
			_relinquishTextView.Click += (sender, args) =>
			{
				ClearButtonColors();

				HideKeyboard();

				ChangeUserInputEditFieldVisibility(isHidden: false);

				SetUserInputSelected(false);

				_context.RelinquishControl();
			};
		}

		private void SetBindings()
		{
			switch (_context.DataPointType)
			{
				case DbPointType.ANALOG_OUTPUT:
					// Each PresentValue change re-formats the label; an empty EngineeringUnit
					// leaves the previous unit text in place.
					_bindingsList.Add(this.SetBinding(() => _pointCheckoutViewModelAsAO.PresentValue).WhenSourceChanges(() =>
					{
						UpdatePresentValueLabel(_pointCheckoutViewModelAsAO.PresentValue);
					}));
					_bindingsList.Add(this.SetBinding(() => _pointCheckoutViewModelAsAO.EngineeringUnit).WhenSourceChanges(() =>
					{
						if (!string.IsNullOrEmpty(_pointCheckoutViewModelAsAO.EngineeringUnit))
						{
							_engineeringUnitTextView.Text = string.Format(ENGINEERING_UNIT_FORMAT, _pointCheckoutViewModelAsAO.EngineeringUnit);
						}
					}));
					break;
				case DbPointType.ANALOG_VALUE:
					_bindingsList.Add(this.SetBinding(() => _pointCheckoutViewModelAsAV.PresentValue).WhenSourceChanges(() =>
					{
						UpdatePresentValueLabel(_pointCheckoutViewModelAsAV.PresentValue);
					}));
					_bindingsList.Add(this.SetBinding(() => _pointCheckoutViewModelAsAV.EngineeringUnit).WhenSourceChanges(() =>
					{
						if (!string.IsNullOrEmpty(_pointCheckoutViewModelAsAV.EngineeringUnit))
						{
							_engineeringUnitTextView.Text = string.Format(ENGINEERING_UNIT_FORMAT, _pointCheckoutViewModelAsAV.EngineeringUnit);
						}
					}));
					break;
			}
		}

		private void UnsetBindings()
		{
			// Detaching stops view model changes from updating views of a destroyed fragment.
			_bindingsList.ForEach(obj =>
			{
				obj.Detach();
			});

			_bindingsList.Clear();
		}

		/// <summary>
		/// isHidden refers to the image: true shows the edit box and hides the image, false shows
		/// the image and hides the edit box.
		/// </summary>
		private void ChangeUserInputEditFieldVisibility(bool isHidden)
		{
			_presentValueImageView.Visibility = isHidden ? ViewStates.Gone : ViewStates.Visible;
			_presentValueEditText.Visibility = !isHidden ? ViewStates.Gone : ViewStates.Visible;
		}

		/// <summary>
		/// Selected means a typed value was sent: the frame is filled with the online color.
		/// Unselected clears the typed text and restores the bordered frame for the current
		/// connection state.
		/// </summary>
		private void SetUserInputSelected(bool isSelected)
		{
			if (!isSelected)
			{
				_presentValueEditText.Text = string.Empty;
			}
			_presentValueImageView.SetBackgroundResource(isSelected ? Resource.Color.Controller_Online : Resource.Color.ControllerLabelTextColor);

			if (isSelected)
			{
				_presentValueRL.SetBackgroundColor(_onlineColor);
			}
			else
			{
				_presentValueRL.SetBackgroundResource(IsControllerOnline ? Resource.Drawable.bordered_background_accent : Resource.Drawable.bordered_background_accent_disabled);
			}
		}

		/// <summary>
		/// Puts the three presets and the edit text back to their unselected look and fills the
		/// present value frame white; callers then highlight their own choice.
		/// </summary>
		private void ClearButtonColors()
		{
			_zeroValueTextView.SetTextColor(_onlineColor);
			_halfValueTextView.SetTextColor(_onlineColor);
			_fullValueTextView.SetTextColor(_onlineColor);
			_presentValueEditText.SetTextColor(_onlineColor);

			_zeroValueTextView.SetBackgroundResource(Resource.Drawable.bordered_background_accent);
			_halfValueTextView.SetBackgroundResource(Resource.Drawable.bordered_background_accent);
			_fullValueTextView.SetBackgroundResource(Resource.Drawable.bordered_background_accent);
			_presentValueRL.SetBackgroundColor(Color.White);
		}

		/// <summary>
		/// Empty or "Null" hides the unit and leaves the label as is; text that does not parse as a
		/// double is shown raw without the unit. A numeric value such as "72" becomes "72.0",
		/// splits into "72" and "0", and is shown as "72.0" with ".0" at half size.
		/// </summary>
		private void UpdatePresentValueLabel(string presentValue)
		{
			if (string.IsNullOrEmpty(presentValue) || presentValue.Equals(NULL_STRING))
			{
				_engineeringUnitTextView.Visibility = ViewStates.Gone;

				return;
			}
			double doubleValue;
			if (!string.IsNullOrEmpty(presentValue) && !double.TryParse(presentValue, out doubleValue))
			{
				_engineeringUnitTextView.Visibility = ViewStates.Gone;

				_presentValueTextView.Text = presentValue;

				return;
			}

			_engineeringUnitTextView.Visibility = ViewStates.Visible;

			if (!presentValue.Contains(POINT_CHARACTER))
			{
				presentValue += ZERO_FRACTION_PART;
			}

			// The point is guaranteed present here, so the split yields at least two parts.
			var splitArray = presentValue.Split(SEPARATOR_CHAR);

			_presentValueTextView.TextFormatted = PrepareTextForPresentValue(splitArray[0], splitArray[1]);
		}

		/// <summary>
		/// Joins the integer and fraction parts and shrinks everything from the separator on. For
		/// "72" and "5" the text is "72.5" with startSpan 2, so ".5" is drawn at half size; empty
		/// parts become "0", so "" and "5" give "0.5".
		/// </summary>
		private SpannableString PrepareTextForPresentValue(string intPart, string floatPart)
		{
			if (string.IsNullOrEmpty(intPart))
			{
				intPart = ZERO_STRING;
			}

			if (string.IsNullOrEmpty(floatPart))
			{
				floatPart = ZERO_STRING;
			}

			string value = string.Empty;
			int startSpan = intPart.Length;

			// For an integer part such as "12." with "5", the parts are joined as "12.5" without
			// adding a second point.
			if (intPart[intPart.Length - 1] == SEPARATOR_CHAR)
			{
				value = string.Format(VALUE_FORMAT, intPart, floatPart);
				// Decrease on one because of one symbol (.) is added and increase index.
				startSpan--;
			}
			else
			{
				value = string.Format(VALUE_SEPARATED_FORMAT, intPart, floatPart);
			}

			double result;
			// If the joined text is not a number, only the integer part is returned, with no size
			// span.
			if (!double.TryParse(value, out result))
			{
				return new SpannableString(intPart);
			}

			var ss = new SpannableString(value);
			ss.SetSpan(new RelativeSizeSpan(FONT_SIZE_COEFFITIENT), startSpan, ss.Length(), SpanTypes.ExclusiveExclusive);

			return ss;
		}

		private void RegisterKeyboardEvents()
		{
			_presentValueEditText.EditorAction += HandleEditorActionPresentValue;
		}

		private void UnregisterKeyboardEvents()
		{
			_presentValueEditText.EditorAction -= HandleEditorActionPresentValue;
		}

		/// <summary>
		/// The same handler is attached for either view model type, so the relinquish label behaves
		/// identically for AO and AV points.
		/// </summary>
		private void RegisterViewModelEvents()
		{
			switch (_context.DataPointType)
			{
				case DbPointType.ANALOG_OUTPUT:
					_pointCheckoutViewModelAsAO.PriorityArrayChanged += PriorityArrayChangedHandler;
					break;
				case DbPointType.ANALOG_VALUE:
					_pointCheckoutViewModelAsAV.PriorityArrayChanged += PriorityArrayChangedHandler;
					break;
				default:
					throw new Exception("Invalide data point type");
			}
		}

		private void UnregisterViewModelEvents()
		{
			switch (_context.DataPointType)
			{
				case DbPointType.ANALOG_OUTPUT:
					_pointCheckoutViewModelAsAO.PriorityArrayChanged -= PriorityArrayChangedHandler;
					break;
				case DbPointType.ANALOG_VALUE:
					_pointCheckoutViewModelAsAV.PriorityArrayChanged -= PriorityArrayChangedHandler;
					break;
				default:
					throw new Exception("Invalide data point type");
			}
		}

		private void HideKeyboard()
		{
			using (var imm = (InputMethodManager)_context.GetSystemService(Context.InputMethodService))
			{
				// With nothing focused there is no window token to hide the keyboard from, so
				// nothing is done.
				if (_context.CurrentFocus != null)
				{
					imm.HideSoftInputFromWindow(_context.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
				}
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The mode decoded from the priority array text decides the relinquish label: it is
		/// visible only when the mode is UNAVAILABLE.
		/// </summary>
		private void PriorityArrayChangedHandler(object sender, EventArgs<string> e)
		{
			if (PointDataConverter.GetMode(e.Value) == Mode.UNAVAILABLE)
			{
				_relinquishTextView.Visibility = ViewStates.Visible;
			}
			else
			{
				_relinquishTextView.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Only the Done action is consumed; other actions leave Handled false so default editor
		/// processing continues.
		/// </summary>
		private void HandleEditorActionPresentValue(object sender, TextView.EditorActionEventArgs e)
		{
			e.Handled = false;

			var manager = (InputMethodManager)_context.GetSystemService(Context.InputMethodService);
			if (e.ActionId == ImeAction.Done)
			{
				manager.HideSoftInputFromWindow(_presentValueEditText.WindowToken, 0);

				if (!string.IsNullOrEmpty(_presentValueEditText.Text))
				{
					// The frame is marked selected before the typed text is passed as a string to
					// the activity; an empty entry instead clears all highlights.
					SetUserInputSelected(isSelected: true);

					_context.UpdateParameters(_presentValueEditText.Text);
				}
				else
				{
					ClearButtonColors();

					SetUserInputSelected(isSelected: false);
				}

				// After Done, the edit box is always hidden and the image shown again, whether or
				// not a value was sent.
				ChangeUserInputEditFieldVisibility(isHidden: false);

				e.Handled = true;
			}
		}

		#endregion
	}
}
