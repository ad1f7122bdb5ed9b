/*
 * Fills one row of a point-checkout list with a point's basic details by binding six text views to
 * a checkout view model through MvvmLight one-way bindings. SetBindings runs on every rebind. It
 * removes the previous point's handlers, stores the new model and point type, detaches the old
 * bindings, registers handlers on the new model and builds new bindings. The point type chooses
 * which property feeds the two dynamic views, or hides them. The typed accessors cast the stored
 * model only when the stored point type matches, and the register and unregister methods use them
 * to attach handlers that rewrite the mode text directly.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class APBasicInfoViewHolder : APBaseViewHolder
    {
        /// <summary>
        /// Composite format for the type and mode lines, with the label resource as argument 0 and
        /// the value as argument 1 joined by one space. A label "Mode:" with the value "Auto"
        /// yields "Mode: Auto".
        /// </summary>
        private const string MODE_FORMAT = "{0} {1}";
        /// <summary>
        /// View model of the point currently shown, read together with _pointType by the typed
        /// accessors. It is null until the first SetBindings call, which is how that call knows
        /// there are no handlers to remove yet.
        /// </summary>
        private PointCheckoutBase _pointViewModel;

        /// <summary>
        /// Each typed accessor returns the stored model cast to one class, but only while
        /// _pointType names the matching point kind; otherwise it returns null. The `as` cast also
        /// yields null when the stored model is some other class, so with _pointType AnalogOutput
        /// and an AiPointCheckoutViewModel stored, this returns null.
        /// </summary>
        private AoPointCheckoutViewModel _pointCheckoutViewModelAsAO
        {
            get
            {
                if (_pointType != DbPointType.AnalogOutput)
                {
                    return null;
                }
                return _pointViewModel as AoPointCheckoutViewModel;
            }
        }

        private AiPointCheckoutViewModel _pointCheckoutViewModelAsAI
        {
            get
            {
                if (_pointType != DbPointType.AnalogInput)
                {
                    return null;
                }
                return _pointViewModel as AiPointCheckoutViewModel;
            }
        }
        private AvPointCheckoutViewModel _pointCheckoutViewModelAsAV
        {
            get
            {
                if (_pointType != DbPointType.AnalogValue)
                {
                    return null;
                }
                return _pointViewModel as AvPointCheckoutViewModel;
            }
        }
        private BiPointCheckoutViewModel _pointCheckoutViewModelAsBI
        {
            get
            {
                if (_pointType != DbPointType.BinaryInput)
                {
                    return null;
                }
                return _pointViewModel as BiPointCheckoutViewModel;
            }
        }
        private BoPointCheckoutViewModel _pointCheckoutViewModelAsBO
        {
            get
            {
                if (_pointType != DbPointType.BinaryOutput)
                {
                    return null;
                }
                return _pointViewModel as BoPointCheckoutViewModel;
            }
        }
        private BvPointCheckoutViewModel _pointCheckoutViewModelAsBV
        {
            get
            {
                if (_pointType != DbPointType.BinaryValue)
                {
                    return null;
                }
                return _pointViewModel as BvPointCheckoutViewModel;
            }
        }
        private MiPointCheckoutViewModel _pointCheckoutViewModelAsMI
        {
            get
            {
                if (_pointType != DbPointType.MultiStateInput)
                {
                    return null;
                }
                return _pointViewModel as MiPointCheckoutViewModel;
            }
        }
        private MoPointCheckoutViewModel _pointCheckoutViewModelAsMO
        {
            get
            {
                if (_pointType != DbPointType.MultiStateOutput)
                {
                    return null;
                }
                return _pointViewModel as MoPointCheckoutViewModel;
            }
        }
        private MvPointCheckoutViewModel _pointCheckoutViewModelAsMV
        {
            get
            {
                if (_pointType != DbPointType.MultiStateValue)
                {
                    return null;
                }
                return _pointViewModel as MvPointCheckoutViewModel;
            }
        }
        private AccPointCheckoutViewModel _pointCheckoutViewModelAsACC
        {
            get
            {
                if (_pointType != DbPointType.Accumulator)
                {
                    return null;
                }
                return _pointViewModel as AccPointCheckoutViewModel;
            }
        }

        /// <summary>
        /// Six row views, looked up once in the constructor. The first and second dynamic views
        /// show different properties depending on the point type bound.
        /// </summary>
        public TextView PointTypeTextView { get; private set; }

        public TextView EventStateTextView { get; private set; }

        public TextView FirstDynamicTextView { get; private set; }

        public TextView StatusTextView { get; private set; }

        public TextView ModeTextView { get; private set; }

        public TextView SecondDynamicTextView { get; private set; }

        /// <summary>
        /// Every binding built by the latest SetBindings call, kept so the next call can detach
        /// them before the row is bound to another point.
        /// </summary>
        private List<Binding> _bindingsList = new List<Binding>();

        /// <summary>
        /// Looks up the six views by resource id in the row layout. FindViewById returns null for
        /// an id absent from the layout, and later typeface or visibility assignments on that view
        /// would then throw.
        /// </summary>
        public APBasicInfoViewHolder(View itemView) : base(itemView)
        {
            PointTypeTextView = itemView.FindViewById<TextView>(Resource.Id.tvPointType);
            EventStateTextView = itemView.FindViewById<TextView>(Resource.Id.tv_event_state);
            FirstDynamicTextView = itemView.FindViewById<TextView>(Resource.Id.tv_first_dynamic_text);
            StatusTextView = itemView.FindViewById<TextView>(Resource.Id.tv_status);
            ModeTextView = itemView.FindViewById<TextView>(Resource.Id.tv_mode);
            SecondDynamicTextView = itemView.FindViewById<TextView>(Resource.Id.tv_second_dynamic_text);
        }

        /// <summary>
        /// Loads the medium font asset once and assigns that single typeface instance to all six
        /// text views.
        /// </summary>
        protected override void SetTypeface()
        {
            using (var regularTypeface = Typeface.CreateFromAsset(Application.Context.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                PointTypeTextView.Typeface = regularTypeface;
                EventStateTextView.Typeface = regularTypeface;
                FirstDynamicTextView.Typeface = regularTypeface;
                StatusTextView.Typeface = regularTypeface;
                ModeTextView.Typeface = regularTypeface;
                SecondDynamicTextView.Typeface = regularTypeface;
            }
        }

        /// <summary>
        /// Sets the bindings.
        /// </summary>
        /// <param name="pointViewModel">Item.</param>
        public void SetBindings(PointCheckoutBase pointViewModel, DbPointType DataPointType)
        {
            // The typed accessors read both fields, so the previous point's handlers are removed
            // before the fields are assigned, and the new handlers are registered after.
            if (_pointViewModel != null)
            {
                // Reached only after an earlier call has stored a model. On the very first call
                // there is nothing registered to remove.
                UnregisterViewModelEvents();
            }
            _pointViewModel = pointViewModel;
            _pointType = DataPointType;

            // Detaches and drops the bindings from the previous point before new ones are
            // built.
            foreach (var binding in _bindingsList)
            {
                // Once detached, an old binding no longer writes its view, so the row stops
                // tracking the previous point's model.
                binding.Detach();
            }
            _bindingsList.Clear();

            // Registration picks handlers by the new point type. It throws NullReferenceException
            // if the passed model is not the class matching DataPointType, because the typed
            // accessor then returns null.
            RegisterViewModelEvents();

            // Name of the TextView property that every binding writes into.
            const string textBindingPath = "Text";

            // Each binding reads a named source property from the model and pushes it one way into
            // a view's text. The converter turns a null value into an empty string before
            // formatting, so a missing type shows as the label followed by one space.
            var typeBinding = new Binding<object, string>(_pointViewModel, "Type", PointTypeTextView, textBindingPath, BindingMode.OneWay);
            typeBinding.ConvertSourceToTarget(arg =>
            {
                if (arg == null)
                {
                    arg = string.Empty;
                }
                // arg.ToString() renders whatever the source property holds, such as an enum or a
                // number, in its default text form.
                return string.Format(MODE_FORMAT, Application.Context.Resources.GetString(Resource.String.point_type), arg.ToString());
            });

            // Event state and status use the localized resource string itself as the format, with
            // the value as argument 0. The type and mode lines instead join label and value
            // through MODE_FORMAT.
            var eventStateBinding = new Binding<object, string>(_pointViewModel, "EventState", EventStateTextView, textBindingPath, BindingMode.OneWay);
            eventStateBinding.ConvertSourceToTarget(arg =>
            {
                if (arg == null)
                {
                    arg = string.Empty;
                }

                return string.Format(Application.Context.Resources.GetString(Resource.String.event_state), arg.ToString());
            });

            // The out-of-service and priority-array handlers can overwrite the text this binding
            // sets. The binding writes it again the next time the model reports a change to Mode.
            var modeBinding = new Binding<object, string>(_pointViewModel, "Mode", ModeTextView, textBindingPath, BindingMode.OneWay);
            modeBinding.ConvertSourceToTarget(arg =>
            {
                if (arg == null)
                {
                    arg = string.Empty;
                }
                return string.Format(MODE_FORMAT, Application.Context.Resources.GetString(Resource.String.mode), arg.ToString());
            });

            var statusBinding = new Binding<object, string>(_pointViewModel, "CheckoutStatus", StatusTextView, textBindingPath, BindingMode.OneWay);
            statusBinding.ConvertSourceToTarget(arg =>
            {
                if (arg == null)
                {
                    arg = string.Empty;
                }

                return string.Format(Application.Context.Resources.GetString(Resource.String.status), arg.ToString());
            });

            // These stay null for point types that bind no dynamic property, and they are added to
            // the list only when set.
            Binding<object, string> firstDynamicTextBinding = null;

            Binding<object, string> secondDynamicTextBinding = null;

            // A case hides only the views it leaves unbound. A point type with no case below keeps
            // both views visible and binds neither of them.
            FirstDynamicTextView.Visibility = ViewStates.Visible;
            SecondDynamicTextView.Visibility = ViewStates.Visible;
            // Analog inputs and outputs show device type and terminal address, and binary inputs
            // and outputs show polarity and terminal address. Multistate kinds show the number of
            // states and accumulators show the terminal address. Analog and binary values show
            // neither dynamic line.
            switch (DataPointType)
            {
                case DbPointType.AnalogInput:

                    firstDynamicTextBinding = new Binding<object, string>(_pointViewModel, "DeviceType", FirstDynamicTextView, textBindingPath, BindingMode.OneWay);
                    firstDynamicTextBinding.ConvertSourceToTarget(arg =>
                    {
                        if (arg == null)
                        {
                            arg = string.Empty;
                        }

                        // Same null-to-empty step as the fixed lines. The device type resource is
                        // the format, and the value fills argument 0.
                        return string.Format(Application.Context.Resources.GetString(Resource.String.device_type), arg.ToString());
                    });

                    secondDynamicTextBinding = new Binding<object, string>(_pointViewModel, "TerminalAddress", SecondDynamicTextView, textBindingPath, BindingMode.OneWay);
                    secondDynamicTextBinding.ConvertSourceToTarget(arg =>
                    {
                        if (arg == null)
                        {
                            arg = string.Empty;
                        }

                        return string.Format(Application.Context.Resources.GetString(Resource.String.terminal_address), arg.ToString());
                    });

                    break;

                case DbPointType.AnalogOutput:

                    firstDynamicTextBinding = new Binding<object, string>(_pointViewModel, "DeviceType", FirstDynamicTextView, textBindingPath, BindingMode.OneWay);
                    firstDynamicTextBinding.ConvertSourceToTarget(arg =>
                    {
                        if (arg == null)
                        {
                            arg = string.Empty;
                        }

                        return string.Format(Application.Context.Resources.GetString(Resource.String.device_type), arg.ToString());
                    });

                    secondDynamicTextBinding = new Binding<object, string>(_pointViewModel, "TerminalAddress", SecondDynamicTextView, textBindingPath, BindingMode.OneWay);
                    secondDynamicTextBinding.ConvertSourceToTarget(arg =>
                    {
                        if (arg == null)
                        {
                            arg = string.Empty;
                        }

                        return string.Format(Application.Context.Resources.GetString(Resource.String.terminal_address), arg.ToString());
                    });

                    break;

                case DbPointType.AnalogValue:

                    // Visibility is set to Gone here; it is set back to Visible before the switch
                    // on each rebind.
                    FirstDynamicTextView.Visibility = ViewStates.Gone;
                    SecondDynamicTextView.Visibility = ViewStates.Gone;

                    break;

                case DbPointType.BinaryInput:

                    // Binary inputs and outputs differ from the analog ones only in the first
                    // line, which shows polarity instead of device type.
                    firstDynamicTextBinding = new Binding<object, string>(_pointViewModel, "Polarity", FirstDynamicTextView, textBindingPath, BindingMode.OneWay);
                    firstDynamicTextBinding.ConvertSourceToTarget(arg =>
                    {
                        if (arg == null)
                        {
                            arg = string.Empty;
                        }

                        return string.Format(Application.Context.Resources.GetString(Resource.String.polarity), arg.ToString());
                    });

                    secondDynamicTextBinding = new Binding<object, string>(_pointViewModel, "TerminalAddress", SecondDynamicTextView, textBindingPath, BindingMode.OneWay);
                    secondDynamicTextBinding.ConvertSourceToTarget(arg =>
                    {
                        if (arg == null)
                        {
                            arg = string.Empty;
                        }

                        return string.Format(Application.Context.Resources.GetString(Resource.String.terminal_address), arg.ToString());
                    });

                    break;

                case DbPointType.BinaryOutput:

                    firstDynamicTextBinding = new Binding<object, string>(_pointViewModel, "Polarity", FirstDynamicTextView, textBindingPath, BindingMode.OneWay);
                    firstDynamicTextBinding.ConvertSourceToTarget(arg =>
                    {
                        if (arg == null)
                        {
                            arg = string.Empty;
                        }

                        return string.Format(Application.Context.Resources.GetString(Resource.String.polarity), arg.ToString());
                    });

                    secondDynamicTextBinding = new Binding<object, string>(_pointViewModel, "TerminalAddress", SecondDynamicTextView, textBindingPath, BindingMode.OneWay);
                    secondDynamicTextBinding.ConvertSourceToTarget(arg =>
                    {
                        if (arg == null)
                        {
                            arg = string.Empty;
                        }

                        return string.Format(Application.Context.Resources.GetString(Resource.String.terminal_address), arg.ToString());
                    });

                    break;

                case DbPointType.BinaryValue:

                    // Binary values, like analog values, show only the four fixed lines.
                    FirstDynamicTextView.Visibility = ViewStates.Gone;
                    SecondDynamicTextView.Visibility = ViewStates.Gone;

                    break;

                case DbPointType.MultiStateInput:

                    firstDynamicTextBinding = new Binding<object, string>(_pointViewModel, "NumberOfStates", FirstDynamicTextView, textBindingPath, BindingMode.OneWay);
                    firstDynamicTextBinding.ConvertSourceToTarget(arg =>
                    {
                        if (arg == null)
                        {
                            arg = string.Empty;
                        }

                        return string.Format(Application.Context.Resources.GetString(Resource.String.no_of_states), arg.ToString());
                    });

                    // Multistate points use only the first dynamic view, so the second one is
                    // hidden.
                    SecondDynamicTextView.Visibility = ViewStates.Gone;

                    break;

                case DbPointType.MultiStateOutput:

                    firstDynamicTextBinding = new Binding<object, string>(_pointViewModel, "NumberOfStates", FirstDynamicTextView, textBindingPath, BindingMode.OneWay);
                    firstDynamicTextBinding.ConvertSourceToTarget(arg =>
                    {
                        if (arg == null)
                        {
                            arg = string.Empty;
                        }

                        return string.Format(Application.Context.Resources.GetString(Resource.String.no_of_states), arg.ToString());
                    });

                    SecondDynamicTextView.Visibility = ViewStates.Gone;
                    break;

                case DbPointType.MultiStateValue:

                    firstDynamicTextBinding = new Binding<object, string>(_pointViewModel, "NumberOfStates", FirstDynamicTextView, textBindingPath, BindingMode.OneWay);
                    firstDynamicTextBinding.ConvertSourceToTarget(arg =>
                    {
                        if (arg == null)
                        {
                            arg = string.Empty;
                        }

                        return string.Format(Application.Context.Resources.GetString(Resource.String.no_of_states), arg.ToString());
                    });

                    SecondDynamicTextView.Visibility = ViewStates.Gone;

                    break;

                case DbPointType.Accumulator:

                    // Binds the method argument rather than the field; both refer to the same
                    // model, because the field was assigned at the top of this method.
                    firstDynamicTextBinding = new Binding<object, string>(pointViewModel, "TerminalAddress", FirstDynamicTextView, textBindingPath, BindingMode.OneWay);
                    firstDynamicTextBinding.ConvertSourceToTarget(arg =>
                    {
                        if (arg == null)
                        {
                            arg = string.Empty;
                        }

                        return string.Format(Application.Context.Resources.GetString(Resource.String.terminal_address), arg.ToString());
                    });

                    SecondDynamicTextView.Visibility = ViewStates.Gone;

                    break;
            }

            // The four fixed bindings are added on every call, so the list holds four to six
            // entries afterwards.
            _bindingsList.Add(typeBinding);
            _bindingsList.Add(eventStateBinding);
            _bindingsList.Add(statusBinding);
            _bindingsList.Add(modeBinding);
            if (firstDynamicTextBinding != null)
            {
                _bindingsList.Add(firstDynamicTextBinding);
            }
            if (secondDynamicTextBinding != null)
            {
                _bindingsList.Add(secondDynamicTextBinding);
            }
        }

        /// <summary>
        /// Handles the model's out-of-service flag. It converts the bool into a mode through
        /// PointDataConverter, localizes the mode's name and writes "label value" straight to the
        /// mode view. It acts only for analog input, binary input, multistate input and accumulator
        /// points, which are the types whose registration attaches just this handler. For the other
        /// registered types the call changes nothing.
        /// </summary>
        private void OutOfServicePropertyChangedHandler(object sender, EventArgs<bool> e)
        {
            // Every accessor returns null when the stored type is none of these four, and the mode
            // text then keeps whatever its binding last wrote.
            if (_pointCheckoutViewModelAsAI != null || _pointCheckoutViewModelAsBI != null || _pointCheckoutViewModelAsACC != null || _pointCheckoutViewModelAsMI != null)
            {
                var mode = PointDataConverter.GetMode(e.Value);
                // LocalizationManager receives the mode's enum name as the key, with an empty
                // string as the second argument.
                ModeTextView.Text = string.Format(MODE_FORMAT, Application.Context.Resources.GetString(Resource.String.mode), LocalizationManager.GetLocalizedString(mode.ToString(), ""));
            }
        }

        /// <summary>
        /// Handles priority-array changes. Registration attaches this only to analog, binary and
        /// multistate outputs and values. The string from the model is turned into a mode through
        /// PointDataConverter.GetMode, then localized and formatted the same way as the
        /// out-of-service flag.
        /// </summary>
        private void PriorityArrayChanged(object sender, EventArgs<string> e)
        {
            if (_pointCheckoutViewModelAsAI == null || _pointCheckoutViewModelAsBI == null || _pointCheckoutViewModelAsACC == null || _pointCheckoutViewModelAsMI != null)
            {
                var mode = PointDataConverter.GetMode(e.Value);
                ModeTextView.Text = string.Format(MODE_FORMAT, Application.Context.Resources.GetString(Resource.String.mode), LocalizationManager.GetLocalizedString(mode.ToString(), ""));
            }
        }

        /// <summary>
        /// Attaches handlers to delegate members of the typed model by plain assignment, so any
        /// delegate already held there is replaced rather than added to. Input types and
        /// accumulators take only the out-of-service handler, while output and value types take
        /// both. A point type not listed attaches nothing.
        /// </summary>
        private void RegisterViewModelEvents()
        {
            switch (_pointType)
            {
                case DbPointType.AnalogInput:
                    _pointCheckoutViewModelAsAI.RaiseOutOfServicePropertyChanged = OutOfServicePropertyChangedHandler;
                    break;
                case DbPointType.AnalogOutput:
                    _pointCheckoutViewModelAsAO.RaiseOutOfServicePropertyChanged = OutOfServicePropertyChangedHandler;
                    // Output and value types also take the priority-array handler, which replaces
                    // the mode text from that value.
                    _pointCheckoutViewModelAsAO.PriorityArrayChanged = PriorityArrayChanged;
                    break;
                case DbPointType.AnalogValue:
                    _pointCheckoutViewModelAsAV.RaiseOutOfServicePropertyChanged = OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsAV.PriorityArrayChanged = PriorityArrayChanged;
                    break;
                case DbPointType.BinaryInput:
                    _pointCheckoutViewModelAsBI.RaiseOutOfServicePropertyChanged = OutOfServicePropertyChangedHandler;
                    break;
                case DbPointType.BinaryOutput:
                    _pointCheckoutViewModelAsBO.RaiseOutOfServicePropertyChanged = OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsBO.PriorityArrayChanged = PriorityArrayChanged;
                    break;
                case DbPointType.BinaryValue:
                    _pointCheckoutViewModelAsBV.RaiseOutOfServicePropertyChanged = OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsBV.PriorityArrayChanged = PriorityArrayChanged;
                    break;
                case DbPointType.MultiStateInput:
                    _pointCheckoutViewModelAsMI.RaiseOutOfServicePropertyChanged = OutOfServicePropertyChangedHandler;
                    break;
                case DbPointType.MultiStateOutput:
                    _pointCheckoutViewModelAsMO.RaiseOutOfServicePropertyChanged = OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsMO.PriorityArrayChanged = PriorityArrayChanged;
                    break;
                case DbPointType.MultiStateValue:
                    _pointCheckoutViewModelAsMV.RaiseOutOfServicePropertyChanged = OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsMV.PriorityArrayChanged = PriorityArrayChanged;
                    break;
                case DbPointType.Accumulator:
                    _pointCheckoutViewModelAsACC.RaiseOutOfServicePropertyChanged = OutOfServicePropertyChangedHandler;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Mirrors RegisterViewModelEvents case by case, removing each handler with -=. It must run
        /// with the same _pointType and model that registration used, which is why SetBindings
        /// calls it before overwriting them. Removal leaves a member null when this handler was the
        /// only delegate it held.
        /// </summary>
        private void UnregisterViewModelEvents()
        {
            switch (_pointType)
            {
                case DbPointType.AnalogInput:
                    _pointCheckoutViewModelAsAI.RaiseOutOfServicePropertyChanged -= OutOfServicePropertyChangedHandler;
                    break;
                case DbPointType.AnalogOutput:
                    _pointCheckoutViewModelAsAO.RaiseOutOfServicePropertyChanged -= OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsAO.PriorityArrayChanged -= PriorityArrayChanged;
                    break;
                case DbPointType.AnalogValue:
                    _pointCheckoutViewModelAsAV.RaiseOutOfServicePropertyChanged -= OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsAV.PriorityArrayChanged -= PriorityArrayChanged;
                    break;
                case DbPointType.BinaryInput:
                    _pointCheckoutViewModelAsBI.RaiseOutOfServicePropertyChanged -= OutOfServicePropertyChangedHandler;
                    break;
                case DbPointType.BinaryOutput:
                    _pointCheckoutViewModelAsBO.RaiseOutOfServicePropertyChanged -= OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsBO.PriorityArrayChanged -= PriorityArrayChanged;
                    break;
                case DbPointType.BinaryValue:
                    _pointCheckoutViewModelAsBV.RaiseOutOfServicePropertyChanged -= OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsBV.PriorityArrayChanged -= PriorityArrayChanged;
                    break;
                case DbPointType.MultiStateInput:
                    _pointCheckoutViewModelAsMI.RaiseOutOfServicePropertyChanged -= OutOfServicePropertyChangedHandler;
                    break;
                case DbPointType.MultiStateOutput:
                    _pointCheckoutViewModelAsMO.RaiseOutOfServicePropertyChanged -= OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsMO.PriorityArrayChanged -= PriorityArrayChanged;
                    break;
                case DbPointType.MultiStateValue:
                    _pointCheckoutViewModelAsMV.RaiseOutOfServicePropertyChanged -= OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsMV.PriorityArrayChanged -= PriorityArrayChanged;
                    break;
                case DbPointType.Accumulator:
                    _pointCheckoutViewModelAsACC.RaiseOutOfServicePropertyChanged -= OutOfServicePropertyChangedHandler;
                    break;
                default:
                    break;
            }
        }
    }
}
