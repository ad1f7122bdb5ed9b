using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Presentation.Common;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CpOpen.Tool.ICS.Android.Dialogs;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Java.Lang;
using Application = Android.App.Application;
using Enums = Honeywell.CPOpen.Tool.ICS.Presentation.Enums;

using EnumFCType = Honeywell.CPOpen.Tool.ICS.Presentation.Enums.FunctionalCheckOutPointTypeAnalogOrBinary;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public abstract class BasePointAdapter : BaseExpandableListAdapter
    {
        private const string ZERO_STRING = "0";
        private const string ONE_STRING = "1";
        private const string DROPDOWN_VALUE_FORMAT = "({0})";
        private const string MV_ITEM_FORMAT = "{0}";
        private const int BINARY_MINIMUM_RESULTS_COUNT = 2;

        public delegate void OnValueChanged(FCPointSummaryViewModel viewModel, PointValueType newValueType, object newValue);
        public delegate void SetPinStatus(FCPointSummaryViewModel viewModel);

        public enum PointValueType
        {
            Analog,
            Binary,
            MultiSelect
        }

        private readonly char[] SEPARATOR = new[] { ';' };

        public OnValueChanged OnValueChangedHandler;
        public BasePointAdapter.SetPinStatus PinStatusChanged;
        protected List<FCPointSummaryViewModel> _outputDataPointsList;
        protected FunctionalCheckoutBasePointFragment _fragment;
        protected Activity _activity;
        protected const int DECIMAL_COUNT = 3;
        protected const int POINT_GROUP_OFFSET_INDEX = 1;
        protected const int DEFAULT_BACKGROUND_RESOURCE_ID = -1;
        protected const int LAYOUT_PARAM_TRUE = 1;
        protected const int DEFAULT_CHILD_COUNT = 0;
        protected readonly Typeface _typeBook;
        protected readonly Typeface _typeMedium;
        protected Color _onlineColor;
        protected int _selectedItemId = -1;
        protected int _selectedItemPosition = -1;
        protected int _lastPinnedInputPointPosition = -1;
        protected int _lastPinnedOutputPointPosition = -1;
        protected int _lastPinnedParameterPosition = -1;
        protected Enums.FCExpandState _expandState;
        protected HashSet<BasePointAdapter.ViewPointHolder> _holderSet;
        public bool IsControllerOnline;

        public BasePointAdapter(Activity activity, FunctionalCheckoutBasePointFragment fragment, List<FCPointSummaryViewModel> dataPoints)
        {
            _outputDataPointsList = dataPoints;
            _activity = activity;
            _holderSet = new HashSet<ViewPointHolder>();
            _onlineColor = new Color(global::Android.Support.V4.Content.ContextCompat.GetColor(Application.Context, Resource.Color.Online));
            _typeBook = Typeface.CreateFromAsset(_activity.Assets, "fonts/HoneywellSans-Book.otf");
            _typeMedium = Typeface.CreateFromAsset(_activity.Assets, "fonts/HoneywellSans-Medium.otf");
            _activity.Window.SetSoftInputMode(SoftInput.AdjustPan);
        }

        public virtual FCPointSummaryViewModel this[int position]
        {
            get
            {
                return _outputDataPointsList[position];
            }
        }

        public virtual int Count
        {
            get
            {
                return _outputDataPointsList.Count;
            }
        }

        public long GetItemId(int position)
        {
            return position;
        }

        public override void NotifyDataSetChanged()
        {
            //in each scenario of adding/removing/pinning point this method is called
            //recreate holder hash set / update pinned position
            _holderSet = new HashSet<ViewPointHolder>();
            _selectedItemPosition = _outputDataPointsList.FindIndex(x => x.InstanceNumber == _selectedItemId);
            _lastPinnedOutputPointPosition = _outputDataPointsList.FindLastIndex(m => m.IsPinned);
            _lastPinnedInputPointPosition = _lastPinnedOutputPointPosition + 1;

            base.NotifyDataSetChanged();
        }

        public void UpdateLayout(Enums.FCExpandState state)
        {
            _expandState = state;
            //Call to Update the values here
            foreach (ViewPointHolder item in _holderSet.ToList())
            {
                UpdateViewHolderLayout(item);
            }
        }

        private void UpdateViewHolderLayout(ViewPointHolder holder)
        {
            if (_expandState == Enums.FCExpandState.Collapse)
            {
                if (holder.PointInfoLL != null)
                {
                    var param = (RelativeLayout.LayoutParams)holder.PointInfoLL.LayoutParameters;
                    //Remove the rule placing it below the header items
                    param.RemoveRule(LayoutRules.Below);
                    //Remove the alignment to the parent's left
                    param.RemoveRule(LayoutRules.AlignParentLeft);
                    //Align it to the parent's bottom
                    param.AddRule(LayoutRules.AlignParentBottom, LAYOUT_PARAM_TRUE);
                    //Align it left of the pin icon
                    param.AddRule(LayoutRules.LeftOf, Resource.Id.pinnedContainerLayout);
                    holder.InfoRelativeLayout.RequestLayout();
                }
                if (holder.PinPropertiesInfoLL != null)
                {
                    //Removes the rule placing it right of the info container
                    ((RelativeLayout.LayoutParams)holder.PinPropertiesInfoLL.LayoutParameters).RemoveRule(LayoutRules.RightOf);
                    holder.PinPropertiesInfoLL.RequestLayout();
                }
                if (holder.PresentValueRL != null)
                {
                    var param = (RelativeLayout.LayoutParams)holder.PresentValueRL.LayoutParameters;
                    //Clears the rule placing it below
                    param.RemoveRule(LayoutRules.Below);
                    //Aligns it below the main header
                    param.AddRule(LayoutRules.Below, Resource.Id.mainHeaderRL);
                    //Align it left of the pin icon
                    param.AddRule(LayoutRules.LeftOf, Resource.Id.pinnedIconLayout);
                    holder.PinPropertiesInfoLL.RequestLayout();
                }
            }
            else
            {
                if (holder.PointInfoLL != null)
                {
                    var param = (RelativeLayout.LayoutParams)holder.PointInfoLL.LayoutParameters;
                    //Clears the rules
                    //Removes the rules which makes it appear in between the middle with the relative layout it is in
                    param.RemoveRule(LayoutRules.AlignParentBottom);
                    param.RemoveRule(LayoutRules.LeftOf);
                    //Adds the rules to make it appear below of the header items and left aligned to the parent
                    param.AddRule(LayoutRules.AlignParentLeft, LAYOUT_PARAM_TRUE);
                    param.AddRule(LayoutRules.Below, Resource.Id.mainHeaderRL);
                    holder.InfoRelativeLayout.RequestLayout();
                }
                if (holder.PinPropertiesInfoLL != null)
                {
                    //Clears the rule and places it right of the info container
                    var param = (RelativeLayout.LayoutParams)holder.PinPropertiesInfoLL.LayoutParameters;
                    param.RemoveRule(LayoutRules.RightOf);
                    param.AddRule(LayoutRules.RightOf, Resource.Id.infoContainerLayout);
                    holder.PinPropertiesInfoLL.RequestLayout();
                }
                if (holder.PresentValueRL != null)
                {
                    var param = (RelativeLayout.LayoutParams)holder.PresentValueRL.LayoutParameters;
                    //Clears the rules
                    param.RemoveRule(LayoutRules.Below);
                    param.RemoveRule(LayoutRules.LeftOf);
                    //Adds the rule to make it appear below of the pin icon
                    param.AddRule(LayoutRules.Below, Resource.Id.pinnedIconLayout);
                    holder.PinPropertiesInfoLL.RequestLayout();
                }
            }
        }

        public void UpdateValues()
        {
            foreach (ViewPointHolder item in _holderSet.ToList())
            {
                UpdateViewHolder(item, item.Position, this[item.Position]);
            }
        }

        private void SetSpinnerValue(ViewPointHolder holder, string value, string[] values)
        {
            if (holder.EditValueTextView != null)
            {
                holder.EditValueTextView.Visibility = ViewStates.Gone;
            }
            if (holder.UnitTextView != null)
            {
                holder.UnitTextView.Visibility = ViewStates.Gone;
            }
            if (holder.ValueSpinnerView != null)
            {
                holder.ValueSpinnerView.Visibility = ViewStates.Visible;
                var vls = values.ToList();
                var adapter = new SpinnerCustomAdapter(_activity, Resource.Layout.AdvancedPointAttributesInfoLevelItem, vls, IsControllerOnline);
                adapter.ItemOnlineColor = _onlineColor;
                adapter.IsSingleLine = false;
                holder.ValueSpinnerView.Adapter = adapter;
                //Ignore the first itemSelectedEvent on creation as it passes with position other than 0 and unwanted for events are raised
                //This resolves the number number state issue
                (holder.ValueSpinnerView.OnItemSelectedListener as MultiValueChangeListener)?.IgnoreNextItemSelection();
                int indexForValue = vls.IndexOf(value);
                holder.ValueSpinnerView.SetSelection(indexForValue);
            }
            else
            {
                SetTextValue(holder, value, null);
            }
        }

        private void SetTextValue(ViewPointHolder holder, string value, string unit)
        {
            if (holder.EditValueTextView != null)
            {
                holder.EditValueTextView.Text = value;
                holder.EditValueTextView.Visibility = ViewStates.Visible;
            }
            if (holder.UnitTextView != null)
            {
                if (unit != null)
                {
                    holder.UnitTextView.Text = unit;
                    holder.UnitTextView.Visibility = ViewStates.Visible;
                }
                else
                {
                    holder.UnitTextView.Visibility = ViewStates.Invisible;
                }
            }
            if (holder.ValueSpinnerView != null)
            {
                holder.ValueSpinnerView.Visibility = ViewStates.Gone;
            }
        }

        private void ShowAdvancedDialog(FCPointSummaryViewModel model)
        {
            switch (model.DataPointType)
            {
                case EnumFCType.NetworkInputObject:
                case EnumFCType.NetworkOutputObject:
                case EnumFCType.NetworkValueObject:
                case EnumFCType.BinaryAnalogObject:
                case EnumFCType.BinaryOutputObject:
                case EnumFCType.BinaryValueObject:
                case EnumFCType.MultiStateValueObject:
                case EnumFCType.AccumulatorObject:
                case EnumFCType.NetworkMultiStateOutput:
                case EnumFCType.NetworkMultiStateInput:
                    using (var intent = new Intent(_activity, typeof(FCAdvancedPropertiesActivity)))
                    {
                        intent.PutExtra("TitleKey", model.DataPointName);
                        intent.PutExtra("PointIdKey", model.DataPointId);
                        intent.PutExtra("PointTypeKey", (int)model.DataPointType);
                        intent.PutExtra("IsControllerOnlineKey", IsControllerOnline);
                        _activity.StartActivity(intent);
                    }
                    break;
            }
        }

        private void SetPinPointStatus(FCPointSummaryViewModel model, BasePointAdapter.ViewPointHolder holder)
        {
            if (holder.PinImageView == null) return;
            holder.PinImageView.SetImageResource(model.IsPinned ? Resource.Drawable.Pin : Resource.Drawable.Unpin);
        }

        protected void SetTagForValueView(BasePointAdapter.ViewPointHolder holder, int position)
        {
            holder.Position = position;
            if (holder.ValueSpinnerView != null)
            {
                holder.ValueSpinnerView.Tag = position;
            }
            if (holder.EditValueTextView != null)
            {
                holder.EditValueTextView.Tag = position;
            }
        }

        protected void UpdateViewHolder(BasePointAdapter.ViewPointHolder holder, int position, FCPointSummaryViewModel model)
        {
            _holderSet.Add(holder);
            //Collection will never have null values, do not edit this code to have a condition check
            //it will make the last item to overlap the FAB wont be visible because of this
            //Collection will never contain null issue is handled in the presentor, its a mistake to manipulate layout here
            //to get it fixed
            UpdateViewHolderLayout(holder);
            SetTagForValueView(holder, position);
            holder.NameTextView.Text = model.DataPointType == EnumFCType.ParameterObject ? model.PointDescription : model.DataPointName;
            holder.ModeTextView.Visibility = model.DataPointType == EnumFCType.ParameterObject ? ViewStates.Gone : ViewStates.Visible;
            holder.EventStateTextView.Visibility = model.DataPointType == EnumFCType.ParameterObject ? ViewStates.Gone : ViewStates.Visible;
            holder.TypeTextView.Visibility = model.DataPointType == EnumFCType.ParameterObject ? ViewStates.Gone : ViewStates.Visible;
            if (holder.InfoRelativeLayout != null)
            {
                holder.InfoRelativeLayout.Visibility = model.DataPointType == EnumFCType.ParameterObject ? ViewStates.Gone : ViewStates.Visible;
            }
            if (model.DataPointMode == Mode.Manual)
            {
                holder.ModeTextView.Text = _activity.GetString(Resource.String.ManualContextString);
            }
            else
            {
                holder.ModeTextView.Text = _activity.GetString(Resource.String.Auto);
            }
            if (holder.EventStateTextView != null)
            {
                holder.EventStateTextView.Text = model.EventState;
            }

            if (holder.ToAddCheckBox != null)
            {
                holder.ToAddCheckBox.Checked = model.IsAdded;
            }

            var typeTextColor = Color.White;
            var typeBackgroundColor = Color.White;
            int typeResourceId = DEFAULT_BACKGROUND_RESOURCE_ID;
            switch (model.DataPointType)
            {
                case EnumFCType.ParameterObject:
                    SetTextValue(holder, model.PresentValue, model.EngineeringUnit);
                    break;
                case EnumFCType.NetworkInputObject:
                    holder.TypeTextView.Text = "AI";
                    typeBackgroundColor = new Color(global::Android.Support.V4.Content.ContextCompat.GetColor(Application.Context, Resource.Color.AIColor));
                    SetTextValue(holder, model.PresentValue, model.EngineeringUnit);
                    break;
                case EnumFCType.NetworkOutputObject:
                    holder.TypeTextView.Text = "AO";
                    typeBackgroundColor = new Color(global::Android.Support.V4.Content.ContextCompat.GetColor(Application.Context, Resource.Color.AOColor));
                    SetTextValue(holder, model.PresentValue, model.EngineeringUnit);
                    break;
                case EnumFCType.NetworkValueObject:
                    holder.TypeTextView.Text = "AV";
                    typeTextColor = Color.Black;
                    typeResourceId = Resource.Drawable.ValueTypeShape;
                    SetTextValue(holder, model.PresentValue, model.EngineeringUnit);
                    break;
                case EnumFCType.BinaryAnalogObject:
                    holder.TypeTextView.Text = "BI";
                    typeBackgroundColor = new Color(global::Android.Support.V4.Content.ContextCompat.GetColor(Application.Context, Resource.Color.BIColor));
                    UpdateValueForSpinner(holder, model);
                    break;
                case EnumFCType.BinaryOutputObject:
                    holder.TypeTextView.Text = "BO";
                    typeBackgroundColor = new Color(global::Android.Support.V4.Content.ContextCompat.GetColor(Application.Context, Resource.Color.BOColor));
                    UpdateValueForSpinner(holder, model);
                    break;
                case EnumFCType.BinaryValueObject:
                    holder.TypeTextView.Text = "BV";
                    typeTextColor = Color.Black;
                    typeResourceId = Resource.Drawable.ValueTypeShape;
                    UpdateValueForSpinner(holder, model);
                    break;
                case EnumFCType.MultiStateValueObject:
                    holder.TypeTextView.Text = "MV";
                    typeTextColor = Color.Black;
                    typeResourceId = Resource.Drawable.ValueTypeShape;
                    UpdateValueForSpinner(holder, model);
                    break;
                case EnumFCType.AccumulatorObject:
                    holder.TypeTextView.Text = "ACC";
                    typeBackgroundColor = new Color(global::Android.Support.V4.Content.ContextCompat.GetColor(Application.Context, Resource.Color.ACCColor));
                    SetTextValue(holder, ZERO_STRING, null);
                    break;
                case EnumFCType.NetworkIntegerValue:
                    holder.TypeTextView.Text = "AF";
                    typeBackgroundColor = new Color(global::Android.Support.V4.Content.ContextCompat.GetColor(Application.Context, Resource.Color.AIColor));
                    SetTextValue(holder, model.PresentValue, null);
                    break;
                case EnumFCType.NetworkPositiveInteger:
                    holder.TypeTextView.Text = "BF";
                    typeBackgroundColor = new Color(global::Android.Support.V4.Content.ContextCompat.GetColor(Application.Context, Resource.Color.BIColor));
                    UpdateValueForSpinner(holder, model);
                    break;
                case EnumFCType.NetworkMultiStateOutput:
                    holder.TypeTextView.Text = "MO";
                    typeBackgroundColor = new Color(global::Android.Support.V4.Content.ContextCompat.GetColor(Application.Context, Resource.Color.AIColor));
                    UpdateValueForSpinner(holder, model);
                    break;
                case EnumFCType.NetworkMultiStateInput:
                    holder.TypeTextView.Text = "MI";
                    typeBackgroundColor = new Color(global::Android.Support.V4.Content.ContextCompat.GetColor(Application.Context, Resource.Color.AOColor));
                    UpdateValueForSpinner(holder, model);
                    break;
            }
            holder.TypeTextView.SetBackgroundColor(typeBackgroundColor);
            holder.TypeTextView.SetTextColor(typeTextColor);
            if (typeResourceId != DEFAULT_BACKGROUND_RESOURCE_ID)
            {
                holder.TypeTextView.SetBackgroundResource(typeResourceId);
            }
            if (holder.InfoRelativeLayout != null)
            {
                holder.InfoRelativeLayout.SetOnClickListener(new InfoViewOnClickListener(this, model));
                holder.PinRelativeLayout.SetOnClickListener(new PinOnClickListener(this, model, holder));
            }

            if (holder.LastPinnedItemSeparator != null)
            {
                if (model.DataPointType == EnumFCType.ParameterObject)
                {
                    holder.LastPinnedItemSeparator.Visibility = _lastPinnedParameterPosition == position ? ViewStates.Visible : ViewStates.Gone;
                }
                else if (this is OutputPointsAdapter)
                {
                    holder.LastPinnedItemSeparator.Visibility = _lastPinnedOutputPointPosition == position ? ViewStates.Visible : ViewStates.Gone;
                }
                else if (this is InputPointsAdapter)
                {
                    holder.LastPinnedItemSeparator.Visibility = _lastPinnedInputPointPosition == position ? ViewStates.Visible : ViewStates.Gone;
                }
            }

            SetPinPointStatus(model, holder);
            ApplyOnlineMode(holder, model.EventState);
        }

        #region Style
        protected void ApplyOnlineMode(BasePointAdapter.ViewPointHolder holder, string eventState)
        {
            holder.EditValueTextView.Focusable = IsControllerOnline;
            holder.ValueSpinnerView.Enabled = IsControllerOnline;

            if (!IsControllerOnline) //offline
            {
                ChangeTextColor(Color.LightGray, holder);
                holder.UnitTextView.SetTextColor(Color.Black);
            }
            else //online
            {
                if (!string.IsNullOrEmpty(eventState) && !eventState.Equals(PointPresenterHelper.GetEventStateString(0)))
                {
                    ChangeTextColor(Color.Red, holder);
                }
                else //normal case
                {
                    ChangeTextColor(_onlineColor, holder);
                    holder.EventStateTextView.SetTextColor(new Color(global::Android.Support.V4.Content.ContextCompat.GetColor(Application.Context, Resource.Color.OnlineEventTextViewColor)));
                }
            }
        }

        private void ChangeTextColor(Color color, ViewPointHolder holder)
        {
            holder.EditValueTextView.SetTextColor(color);
            holder.UnitTextView.SetTextColor(color);
            //spinner will have text only as online value, spinner custom adapter is based on text editor
            if (holder.ValueSpinnerView.Adapter != null)
            {
                var adapter = holder.ValueSpinnerView.Adapter as SpinnerCustomAdapter;
                if (adapter != null)
                {
                    adapter.ItemOnlineColor = color;
                    adapter.NotifyDataSetChanged();
                }
            }
            holder.EventStateTextView.SetTextColor(color);
        }
        #endregion

        protected void SetControlsUneditable(ViewPointHolder holder)
        {
            //Make the controls uneditable
            if (holder.ValueSpinnerView != null)
            {
                holder.ValueSpinnerView.Enabled = false;
            }
            if (holder.EditValueTextView != null)
            {
                holder.EditValueTextView.Enabled = false;
                holder.EditValueTextView.Focusable = false;
            }
        }

        protected void UpdateValueForSpinner(BasePointAdapter.ViewPointHolder holder, FCPointSummaryViewModel model)
        {
            //display as popup with drop down
            HideTextViewAndShowSpinnerForStateTextSupportedPointTypes(holder);
            int additionalIndex = (model.DataPointType == EnumFCType.BinaryAnalogObject
                || model.DataPointType == EnumFCType.BinaryOutputObject || model.DataPointType == EnumFCType.BinaryValueObject
                || model.DataPointType == EnumFCType.NetworkPositiveInteger) ? 0 : 1;
            int actualvalueIndex;
            bool ignoreValueIndex = Int32.TryParse(model.PresentValue, out actualvalueIndex);
            List<string> states = GetStates(model, additionalIndex);
            string value;
            int index = actualvalueIndex - additionalIndex;
            if (!ignoreValueIndex || index < 0 || index >= states.Count)
            { //might be a special case - as per tremp component setters might have thrown orange events;we should show the first state to be on safer side
                index = 0;
            }
            value = states[index];

            SetSpinnerValue(holder, value, states.ToArray());
        }

        private List<string> GetStates(FCPointSummaryViewModel model, int additionalIndex)
        {
            List<string> states = null;
            switch (model.DataPointType)
            {
                case EnumFCType.BinaryAnalogObject:
                case EnumFCType.BinaryOutputObject:
                case EnumFCType.BinaryValueObject:
                    states = model.AllStates.Split(SEPARATOR).ToList();
                    // Bind this block to ui Binary Values state string not come to the ui UI
                    //Check state count if not equal to 2 then bind default States or set both States -Off and Off
                    if (states == null || states.Count() < BINARY_MINIMUM_RESULTS_COUNT)
                    {
                        states = new List<string>
                        {
                          "State0", "State1"
                         };
                    }
                    break;

                case EnumFCType.NetworkMultiStateInput:
                case EnumFCType.NetworkMultiStateOutput:
                case EnumFCType.MultiStateValueObject:
                    if (string.IsNullOrEmpty(model.AllStates))
                    {
                        //special case
                        int numberOfStates;
                        if (!string.IsNullOrEmpty(model.NumberOfStates) && Int32.TryParse(model.NumberOfStates, out numberOfStates))
                        {
                            states = new List<string>();
                            for (int i = 0; i < numberOfStates; i++)
                            {
                                states.Add(string.Format(MV_ITEM_FORMAT, i));
                            }
                        }
                        else
                        {
                            states = new List<string>() { ZERO_STRING };
                        }
                    }
                    else
                    {
                        states = model.AllStates.Split(SEPARATOR).ToList();
                    }
                    break;

                case EnumFCType.NetworkPositiveInteger:
                    return new List<string>() { ZERO_STRING, ONE_STRING };

                default:
                    states = new List<string>() { ZERO_STRING };
                    break;
            }

            for (int i = 0; i < states.Count; i++)
            {
                states[i] = states[i] + string.Format(DROPDOWN_VALUE_FORMAT, i + additionalIndex);
            }
            return states;
        }

        private static void HideTextViewAndShowSpinnerForStateTextSupportedPointTypes(BasePointAdapter.ViewPointHolder holder)
        {
            if (holder.EditValueTextView != null)
            {
                holder.EditValueTextView.Visibility = ViewStates.Gone;
            }
            if (holder.UnitTextView != null)
            {
                holder.UnitTextView.Visibility = ViewStates.Gone;
            }
            if (holder.ValueSpinnerView != null)
            {
                holder.ValueSpinnerView.Visibility = ViewStates.Visible;
            }
        }

        //bind this once since we need a separate listener for each of the holders
        protected void SetChangeListeners(BasePointAdapter.ViewPointHolder holder)
        {
            if (holder.ValueSpinnerView != null)
            {
                holder.ValueSpinnerView.OnItemSelectedListener = new MultiValueChangeListener(this);
                holder.ValueSpinnerView.SetSpinnerEventsListener(new SpinnerEventsListener(this));
            }
            if (holder.EditValueTextView != null)
            {
                holder.EditValueTextView.SetOnEditorActionListener(new OnEditorActionClickListener(_activity, this));
                holder.EditValueTextView.SetOnTouchListener(new OnEditTouchListener(_activity, this));
                holder.EditValueTextView.OnFocusChangeListener = new OnEditFocusListener(this, holder);
            }
        }

        protected class ViewPointHolder : Java.Lang.Object
        {
            public int Position {get;set;}

            public AppCompatCheckBox ToAddCheckBox { get; set; }
            public ImageView PinImageView { get; set; }
            public TextView TypeTextView { get; set; }
            public TextView NameTextView { get; set; }
            public TextView ModeTextView { get; set; }
            public ExtendedEditText EditValueTextView { get; set; }
            public RelativeLayout SpinnerRelativeLayout { get; set; }
            public RelativeLayout PinRelativeLayout { get; set; }
            public RelativeLayout InfoRelativeLayout { get; set; }
            public RelativeLayout PresentValueRL { get; set; }
            public LinearLayout PointInfoLL { get; set; }
            public LinearLayout PinPropertiesInfoLL { get; set; }
            public LinearLayout HolderViewLL { get; set; }
            public View IsItemSelectedView { get; set; }
            public CustomSpinner ValueSpinnerView { get; set; }
            public TextView EventStateTextView { get; set; }
            public TextView UnitTextView { get; set; }
            public View LastPinnedItemSeparator { get; set; }

        }

        protected class SpinnerEventsListener : Java.Lang.Object, CustomSpinner.IOnSpinnerEventsListener
        {
            private readonly BasePointAdapter _adapter;
            public SpinnerEventsListener (BasePointAdapter adapter)
            {
                _adapter = adapter;
            }

            public void OnSpinnerClosed ()
            {
                _adapter._fragment.IsEditState = false;
            }

            public void OnSpinnerOpened ()
            {
                _adapter._fragment.IsEditState = true;
            }
        }

        protected class OnEditFocusListener : Java.Lang.Object, View.IOnFocusChangeListener
        {
            readonly BasePointAdapter _adapter;
            readonly ViewPointHolder _viewHolder;

            public OnEditFocusListener (BasePointAdapter adapter, ViewPointHolder viewHolder)
            {
                _adapter = adapter;
                _viewHolder = viewHolder;
            }

            public void OnFocusChange (View v, bool hasFocus)
            {
                _adapter._fragment.IsEditState = hasFocus;
                if (hasFocus)
                {
                    var digitsFilter = new DecimalDigitInputFilter(DECIMAL_COUNT);
                    _viewHolder.EditValueTextView.SetFilters(new IInputFilter[] { digitsFilter });
                }
                else
                {
                    _viewHolder.EditValueTextView.SetFilters(new IInputFilter[] { });
                }
            }
        }

        protected class OnEditTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            readonly Activity _activity;
            readonly BasePointAdapter _adapter;
            public OnEditTouchListener(Activity activity, BasePointAdapter adapter)
            {
                _activity = activity;
                _adapter = adapter;
            }
            public bool OnTouch(View v, MotionEvent e)
            {
                if (e.Action == MotionEventActions.Up)
                {
                    _adapter._fragment.IsEditState = true;
                    var editText = v as EditText;
                    if (editText != null && editText.RequestFocus())
                    {
                        using (var imm = (InputMethodManager)_activity.GetSystemService(Context.InputMethodService))
                        {
                            imm.ShowSoftInput (editText, 0);
                        }
                        editText.RequestFocus();
                        editText.SetCursorVisible(true);
                        editText.SetSelection(0, editText.Text.Length);
                    }
                }
                return true;
            }
        }

        //EditText from Tool
        protected class OnEditorActionClickListener : Java.Lang.Object, TextView.IOnEditorActionListener
        {
            readonly Activity _activity;
            readonly BasePointAdapter _adapter;
            public OnEditorActionClickListener(Activity activity, BasePointAdapter adapter)
            {
                _activity = activity;
                _adapter = adapter;
            }
            public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
            {
                if (actionId == ImeAction.Done || (e != null && e.KeyCode == Keycode.Enter))
                {
                    using (var imm = (InputMethodManager)_activity.GetSystemService(Context.InputMethodService))
                    {
                        imm.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
                        v.SetCursorVisible(false);
                    }
                    v.ClearFocus();
                    var position = (int)v.Tag;
                    if (position == -1) return false;
                    FCPointSummaryViewModel model = _adapter[position];
                    string value = v.Text;
                    if(model.PresentValue.Equals(value))
                    {
                        return false;
                    }
                    if (!string.IsNullOrEmpty(value) && _adapter.OnValueChangedHandler != null)
                    {
                        _adapter.OnValueChangedHandler(model, PointValueType.Analog, value);
                    }
                    _adapter._fragment.IsEditState = false;
                }
                return true;
            }
        }

        private class MultiValueChangeListener : Java.Lang.Object, AdapterView.IOnItemSelectedListener
        {
            BasePointAdapter _adapter;
            private bool _ignoreNextItemSelectionEvent;

            public void IgnoreNextItemSelection()
            {
                _ignoreNextItemSelectionEvent = true;
            }

            public MultiValueChangeListener(BasePointAdapter adapter)
            {
                _adapter = adapter;
            }

            public void OnItemSelected(AdapterView parent, View view, int position, long id)
            {
                if (parent == null)
                {
                    Logger.Fatal("CPO_852", () => "AdapterView parent is null");
                    return;
                }
                if (_adapter == null)
                {
                    Logger.Fatal("CPO_852", () => "_adapter is null");
                    return;
                }
                if (_ignoreNextItemSelectionEvent)
                {
                    _ignoreNextItemSelectionEvent = false;
                    return;
                }
                var modelPosition = (int)parent.Tag;
                if (modelPosition == -1) return;
                if (_adapter.OnValueChangedHandler != null)
                {
                    var model = _adapter[modelPosition];
                    if (model == null)
                    {
                        Logger.Fatal("Exception", () => "FCPointSummaryViewModel viewModel is null");
                        return;
                    }

                    var valueType = (model.DataPointType == EnumFCType.NetworkPositiveInteger
                        || model.DataPointType == EnumFCType.BinaryAnalogObject
                        || model.DataPointType == EnumFCType.BinaryOutputObject
                        || model.DataPointType == EnumFCType.BinaryValueObject) ? PointValueType.Binary : PointValueType.MultiSelect;
                    var value = (valueType == PointValueType.MultiSelect ? position + 1 : position).ToString();
                    if (model.PresentValue == null)
                    {
                        Logger.Fatal("Exception", () => "viewModel.PresentValue is null");
                        return;
                    }
                    if (model.PresentValue.Equals(value))
                    {
                        return;
                    }
                    _adapter.OnValueChangedHandler(model, valueType, value);
                }
            }

            public void OnNothingSelected(AdapterView parent)
            { }
        }


        protected class InfoViewOnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            readonly BasePointAdapter _adapter;
            readonly FCPointSummaryViewModel _model;

            public InfoViewOnClickListener(BasePointAdapter adapter, FCPointSummaryViewModel model)
            {
                _adapter = adapter;
                _model = model;
            }

            public void OnClick(View v)
            {
                _adapter.ShowAdvancedDialog(_model);
            }
        }

        protected class PinOnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            readonly BasePointAdapter _adapter;
            readonly FCPointSummaryViewModel _model;
            readonly BasePointAdapter.ViewPointHolder _holder;

            public PinOnClickListener(BasePointAdapter adapter, FCPointSummaryViewModel model)
            {
                _adapter = adapter;
                _model = model;
            }
            public PinOnClickListener(BasePointAdapter adapter, FCPointSummaryViewModel model, BasePointAdapter.ViewPointHolder holder)
            {
                _adapter = adapter;
                _model = model;
                _holder = holder;
            }

            public void OnClick(View v)
            {
                //If its the instance where the current item is closed, the ref for the item needs to be captured here
                //Else the view will scroll to the above point of currently closing point and mess with the pinning and pin shifting
                if (_adapter is OutputPointsAdapter && (_adapter as OutputPointsAdapter)._selectedItemPosition == _holder.Position)
                {
                    _adapter._selectedItemId = _model.InstanceNumber;
                }

                if (_adapter.PinStatusChanged != null)
                    _adapter.PinStatusChanged(_model);
            }
        }
    }
}
