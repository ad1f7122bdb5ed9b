/*
 * Displays a point's present value and engineering unit from the hosting activity's view model,
 * and lets the user type a new present value while the controller is online. OnCreate captures the
 * PointCheckoutActivity. OnCreateView then inflates the layout, binds to the view model, sets
 * colors and font, fills the initial text, and hooks click, focus and editor-action handlers.
 * Tapping the value swaps the text views for an edit box, and pressing Done sends the typed text
 * to the activity's UpdateParameters and swaps back. OnDestroy detaches the bindings and the
 * editor-action handler.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Class AccPointCheckoutFragment.
    /// </summary>
    public class AccPointCheckoutFragment : BaseFragment
    {
        #region Private Fields

        /// <summary>
        /// Collects every binding made in SetBindings so UnsetBindings can detach them all together
        /// in OnDestroy.
        /// </summary>
        List<Binding> _bindingsList = new List<Binding>();
        /// <summary>
        /// Assigned in OnCreate, which Android runs before OnCreateView, so every view setup step
        /// below can dereference it.
        /// </summary>
        PointCheckoutActivity _context;
        TextView _engineeringUnitTextView;
        TextView _presentValueTextView;
        EditText _presentValueEditText;

        /// <summary>
        /// Uses an as cast, so it yields null when the activity's view model is of some other type.
        /// </summary>
        AccPointCheckoutViewModel _pointCheckoutViewModel
        {
            get { return _context.PointCheckoutViewModel as AccPointCheckoutViewModel; }
        }

        #endregion Private Fields

        #region Public Properties
        public bool IsControllerOnline
        {
            get { return _context.IsControllerOnline; }
        }

        #endregion Public Properties

        /// <summary>
        /// Shown in place of the value whenever PresentValueMantissa is null.
        /// </summary>
        const string ZERO_STRING = "0";
        const char SEPARATOR_CHAR = '.';

        #region Public Methods

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _context = (PointCheckoutActivity)Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                           Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.CpOpen_PointCheckout_Advanced_Fragment, container, false);

            _presentValueEditText = view.FindViewById<EditText>(Resource.Id.edittext_present_value);
            _presentValueTextView = view.FindViewById<TextView>(Resource.Id.textview_present_value);
            _engineeringUnitTextView = view.FindViewById<TextView>(Resource.Id.textview_acc_engg_unit);

            SetBindings();
            InitializeUI();
            InitializeData();
            SetClickListeners();
            RegisterKeyboardEvents();
            _presentValueEditText.SetFilters(new IInputFilter[] { new DecimalDigitInputFilter(6) });
            return view;
        }

        #endregion Public Methods

        #region Private Methods

        void InitializeData()
        {
            if (_context.PointCheckoutViewModel != null  && _pointCheckoutViewModel.PresentValueMantissa != null)
            {
                    // Drops the mantissa's last character for display, for example "12.50" shows
                    // as "12.5", so a non-null mantissa must be non-empty for Remove to succeed.
                    _presentValueTextView.Text = _pointCheckoutViewModel.PresentValueMantissa.Remove(_pointCheckoutViewModel.PresentValueMantissa.Length - 1);

                if (!string.IsNullOrEmpty(_pointCheckoutViewModel.EngineeringUnit))
                    _engineeringUnitTextView.Text = _pointCheckoutViewModel.EngineeringUnit;
            }
            else
            {
                    _presentValueTextView.Text = ZERO_STRING;
            }
        }

        void SetTypefaces()
        {
            // Loads the font from assets once and assigns that one instance to all three views.
            using (Typeface typeface = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Book.otf"))
            {
                _presentValueTextView.Typeface = typeface;
                _presentValueEditText.Typeface = typeface;
                _engineeringUnitTextView.Typeface = typeface;
            }
        }

        void InitializeUI()
        {
            // The color is chosen once when the view is built, so a later change in online state
            // does not recolor these views.
            Color fontColor = (IsControllerOnline) ? new Color(ContextCompat.GetColor(_context, Resource.Color.PointCheckout_Font_Color1)) : new Color(ContextCompat.GetColor(_context, Resource.Color.PointCheckout_Font_ColorOffline));

            _presentValueTextView.SetTextColor(fontColor);
            _presentValueEditText.SetTextColor(fontColor);
            _engineeringUnitTextView.SetTextColor(fontColor);
            SetTypefaces();
        }

        void SetClickListeners()
        {
            // Taps do nothing while offline; online, the value and unit text are hidden and a
            // focused, empty edit box is shown with the soft keyboard forced open.
            _presentValueTextView.Click += ((sender, e) =>
            {
                if (IsControllerOnline)
                {
                    ChangePresentEditFieldVisibility(IsControllerOnline);
                    _presentValueEditText.RequestFocus();
                    var inputMethodManager = _context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                    inputMethodManager.ShowSoftInput(_presentValueEditText, ShowFlags.Forced);
                }
            });
            // Losing focus, whether from Done's ClearFocus or from tapping elsewhere, restores the
            // text views and throws away whatever was typed.
            _presentValueEditText.FocusChange += ((sender, e) =>
            {
                if (!_presentValueEditText.IsFocused)
                {
                    ChangePresentEditFieldVisibility(false);
                    _presentValueEditText.Text = string.Empty;
                }
            });
        }

        /// <summary>
        /// isHidden refers to the text views: true hides value and unit and shows an empty edit
        /// box; false shows them again, hides the edit box and loads PresentValue into it.
        /// </summary>
        void ChangePresentEditFieldVisibility(bool isHidden)
        {
            _presentValueTextView.Visibility = isHidden ? ViewStates.Gone : ViewStates.Visible;
            _engineeringUnitTextView.Visibility = isHidden ? ViewStates.Gone : ViewStates.Visible;
            _presentValueEditText.Visibility = !isHidden ? ViewStates.Gone : ViewStates.Visible;
            _presentValueEditText.Text = isHidden ? string.Empty : _pointCheckoutViewModel.PresentValue.ToString();
        }

        void RegisterKeyboardEvents()
        {
            _presentValueEditText.EditorAction += HandleEditorActionPresentValue;
        }

        void UnregisterKeyboardEvents()
        {
            _presentValueEditText.EditorAction -= HandleEditorActionPresentValue;
        }

        void SetBindings()
        {
            // Keeps the displayed value in step with PresentValueMantissa, using the same
            // last-character trim and "0" fallback as InitializeData.
            _bindingsList.Add(this.SetBinding(() => _pointCheckoutViewModel.PresentValueMantissa).WhenSourceChanges(() =>
            {
                if (_pointCheckoutViewModel.PresentValueMantissa != null)
                {
                    _presentValueTextView.Text = _pointCheckoutViewModel.PresentValueMantissa.Remove(_pointCheckoutViewModel.PresentValueMantissa.Length - 1);                }
                else
                {
                    _presentValueTextView.Text = ZERO_STRING;
                }   
            }));
            // The unit text is only replaced by a non-empty value, so a cleared unit leaves the
            // previous one on screen.
            _bindingsList.Add(this.SetBinding(() => _pointCheckoutViewModel.EngineeringUnit).WhenSourceChanges(() =>
            {
                if (!string.IsNullOrEmpty(_pointCheckoutViewModel.EngineeringUnit))
                    _engineeringUnitTextView.Text = _pointCheckoutViewModel.EngineeringUnit;
            }));
        }

        void UnsetBindings()
        {
            // Detaching and then clearing makes a repeated call do nothing.
            _bindingsList.ForEach(obj => obj.Detach());
            _bindingsList.Clear();
        }

        void HandleEditorActionPresentValue(object sender, TextView.EditorActionEventArgs e)
        {
            // Actions other than Done stay unhandled so the keyboard's default behavior applies.
            e.Handled = false;

            var imm = (InputMethodManager)_context.GetSystemService(Context.InputMethodService);

            if (e.ActionId == ImeAction.Done)
            {
                imm.HideSoftInputFromWindow(_presentValueEditText.WindowToken, HideSoftInputFlags.None);
                // Empty input is not sent; otherwise the raw string is passed as typed.
                if (!string.IsNullOrEmpty(_presentValueEditText.Text))
                    _context.UpdateParameters(_presentValueEditText.Text);
                // ClearFocus fires the FocusChange handler, which empties the edit box, so the
                // text has to be sent before this call.
                _presentValueEditText.ClearFocus();

                e.Handled = true;
            }
        }

        #endregion Private Methods


        /// <summary>
        /// Releases the bindings and the editor-action handler that OnCreateView attached.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            this.UnsetBindings();
            this.UnregisterKeyboardEvents();
        }
    }
}
