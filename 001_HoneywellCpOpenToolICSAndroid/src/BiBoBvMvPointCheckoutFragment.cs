/*
 * Shows a checkout screen for one data point of type BI, BO, BV, MI, MO or MV, as chosen by the
 * hosting PointCheckoutActivity's DataPointType. OnCreate grabs the activity, and OnCreateView
 * builds the views and subscribes to the view model matching that type. Present value events
 * rebuild the state labels from the view model, render the formatted present value for BI and MI,
 * and reload the horizontal state list with the selected index. Out-of-service events swap the
 * text and the list, and priority array events toggle the relinquish control. Tapping a state
 * sends a PresentValue update back through the activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Common;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;


namespace Honeywell.CpOpen.Tool.ICS.Android
{
       public class BiBoBvMvPointCheckoutFragment : BaseFragment
       {
              #region Constants

              /// <summary>
              /// Only the BI present value is compared with this; "0" picks the first state label
              /// and any other string picks the second.
              /// </summary>
              private const string ZERO_STRING = "0";
              /// <summary>
              /// Yields "label(value)", for example "State1(1)"; the "(value)" part is later shrunk
              /// with a span.
              /// </summary>
              private const string PRESENT_VALUE_FORMAT = "{0}({1})";
              /// <summary>
              /// Delimiter between state labels inside a view model's StateText, e.g. "A;B" gives
              /// two labels.
              /// </summary>
              private const char SEPARATOR = ';';
              /// <summary>
              /// Added to a zero-based list position for MV, MI and MO, whose present values are
              /// one-based (see the pV - 1 lookup in the present value handler), so position 0 maps
              /// to value 1.
              /// </summary>
              private const int INDEX_REASON_INCREMENT = 1;
              /// <summary>
              /// Binary StateText must split into at least this many labels, otherwise the
              /// two-entry default list is used instead.
              /// </summary>
              private const int BINARY_MINIMUM_RESULTS_COUNT = 2;
              /// <summary>
              /// Relative size applied to the "(value)" suffix, so it draws at 0.3 times the size
              /// of the label text.
              /// </summary>
              private const float FONT_SIZE_COEFFITIENT = 0.3f;

              #endregion


              #region Fields

              /// <summary>
              /// Set in OnCreate and read by every property, handler and click, so nothing here may
              /// run before OnCreate.
              /// </summary>
              private PointCheckoutActivity _context;
              private TextView _relinquishTextView;
              private TextView _presentValueTextView;
              private RecyclerView _recyclerView;
              private BiBoBvMvAdapter _recyclerViewAdapter;
              private LinearLayoutManager _layoutManager;

              #endregion

              #region Properties

              //Check which BI, BO and MV View model to return based on the Data Point type
              private BiPointCheckoutViewModel _pointCheckoutViewModelAsBi
              {
                     get
                     {
                            // Null when the activity's type is not BI; the "as" cast also yields
                            // null if the view model is another class. Each switch below touches
                            // only the property whose type matches, so it gets a non-null view
                            // model as long as the activity pairs them correctly.
                            if (_context.DataPointType != DbPointType.BI)
                            {
                                   return null;
                            }
                            return _context.PointCheckoutViewModel as BiPointCheckoutViewModel;
                     }
              }

              private BoPointCheckoutViewModel _pointCheckoutViewModelAsBo
              {
                     get
                     {
                            // Same type gate as the BI property, for BO.
                            if (_context.DataPointType != DbPointType.BO)
                            {
                                   return null;
                            }
                            return _context.PointCheckoutViewModel as BoPointCheckoutViewModel;
                     }
              }

              private BvPointCheckoutViewModel _pointCheckoutViewModelAsBv
              {
                     get
                     {
                            // Same type gate, for BV.
                            if (_context.DataPointType != DbPointType.BV)
                            {
                                   return null;
                            }
                            return _context.PointCheckoutViewModel as BvPointCheckoutViewModel;
                     }
              }

              private MiPointCheckoutViewModel _pointCheckoutViewModelAsMi
              {
                     get
                     {
                            // Same type gate, for MI.
                            if (_context.DataPointType != DbPointType.MI)
                            {
                                   return null;
                            }
                            return _context.PointCheckoutViewModel as MiPointCheckoutViewModel;
                     }
              }

              private MoPointCheckoutViewModel _pointCheckoutViewModelAsMo
              {
                     get
                     {
                            // Same type gate, for MO.
                            if (_context.DataPointType != DbPointType.MO)
                            {
                                   return null;
                            }
                            return _context.PointCheckoutViewModel as MoPointCheckoutViewModel;
                     }
              }

              private MvPointCheckoutViewModel _pointCheckoutViewModelAsMv
              {
                     get
                     {
                            // Same type gate, for MV.
                            if (_context.DataPointType != DbPointType.MV)
                            {
                                   return null;
                            }
                            return _context.PointCheckoutViewModel as MvPointCheckoutViewModel;
                     }
              }

              public bool IsControllerOnline
              {
                     get
                     {
                            // Read fresh from the activity on each access, so the click handlers
                            // use the current online state at the moment of the tap.
                            return _context.IsControllerOnline;
                     }
              }
              #endregion

              public override void OnCreate(Bundle savedInstanceState)
              {
                     base.OnCreate(savedInstanceState);
                     // The cast throws if the fragment is attached to any other activity type.
                     _context = (PointCheckoutActivity)Activity;
              }

              public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
              {
                     // attachToRoot is false because the fragment machinery adds the returned view
                     // to the container itself.
                     var view = inflater.Inflate(Resource.Layout.PointCheckout_BiBoBvMv, container, false);

                     _presentValueTextView = view.FindViewById<TextView>(Resource.Id.txtPresentValue);
                     _relinquishTextView = view.FindViewById<TextView>(Resource.Id.txtRelinquish);
                     _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerViewStates);

                     // The colour is picked once from the online state at creation; nothing in
                     // this class recolours it later.
                     _presentValueTextView.SetTextColor(IsControllerOnline ? new Color(ContextCompat.GetColor(_context, Resource.Color.black)) : new Color(ContextCompat.GetColor(_context, Resource.Color.disabled)));
                     InitalizeButtons();
                     // Must follow the FindViewById calls, since it sets up the list and may hide
                     // the views for BI.
                     InitializeRecyclerView();
                     // Subscribed last, because the handlers write to the text views and to
                     // _recyclerViewAdapter, which must already exist.
                     RegisterViewModelEvents();
                     return view;
              }
              public override void OnDestroy()
              {
                     base.OnDestroy();
                     // Uses the same DataPointType switch as registration, so the activity's type
                     // and view model must be unchanged from when the views were created.
                     UnregisterViewModelEvents();
              }

              /// <summary>
              /// Initialize command buttons
              /// </summary>
              private void InitalizeButtons()
              {
                     _relinquishTextView.Click += (sender, e) =>
                     {
                            // Taps while the controller is offline are silently ignored.
                            if (IsControllerOnline)
                                   _context.RelinquishControl();
                     };
              }

              /// <summary>
              /// Initialize recyclerView
              /// </summary>
              private void InitializeRecyclerView()
              {
                     // Starts with no labels; the labels arrive with the first present value
                     // event. The initial selection is the parsed present value.
                     _recyclerViewAdapter = new BiBoBvMvAdapter(this, new List<string>(), GetSelectedState());
                     _recyclerView.SetAdapter(_recyclerViewAdapter);

                     // Horizontal, not reversed: states lay out left to right.
                     _layoutManager = new LinearLayoutManager(_context, LinearLayoutManager.Horizontal, false);
                     _recyclerView.SetLayoutManager(_layoutManager);

                     // BI starts with both the value text and the list hidden; only
                     // OutOfServicePropertyChangedHandler later shows one of them.
                     if (_context.DataPointType == DbPointType.BI)
                     {
                            _presentValueTextView.Visibility = ViewStates.Gone;
                            _recyclerView.Visibility = ViewStates.Gone;
                     }
              }

              /// <summary>
              /// Register viewmodel events
              /// </summary>
              private void RegisterViewModelEvents()
              {
                     // BI and MI also listen for out-of-service changes, while BO, BV, MO and MV
                     // listen for priority array changes. PresentValueReceived is set with "=",
                     // which replaces any delegate the view model held, whereas the other events
                     // use "+=".
                     switch (_context.DataPointType)
                     {
                            case DbPointType.BI:
                                   _pointCheckoutViewModelAsBi.PresentValueReceived = PresentValuePropertyChangedHandler;
                                   _pointCheckoutViewModelAsBi.RaiseOutOfServicePropertyChanged += OutOfServicePropertyChangedHandler;
                                   break;
                            case DbPointType.BO:
                                   _pointCheckoutViewModelAsBo.PresentValueReceived = PresentValuePropertyChangedHandler;
                                   _pointCheckoutViewModelAsBo.PriorityArrayChanged += PriorityArrayChangedHandler;
                                   break;
                            case DbPointType.BV:
                                   _pointCheckoutViewModelAsBv.PresentValueReceived = PresentValuePropertyChangedHandler;
                                   _pointCheckoutViewModelAsBv.PriorityArrayChanged += PriorityArrayChangedHandler;
                                   break;
                            case DbPointType.MI:
                                   _pointCheckoutViewModelAsMi.PresentValueReceived = PresentValuePropertyChangedHandler;
                                   _pointCheckoutViewModelAsMi.RaiseOutOfServicePropertyChanged += OutOfServicePropertyChangedHandler;
                                   break;
                            case DbPointType.MO:
                                   _pointCheckoutViewModelAsMo.PresentValueReceived = PresentValuePropertyChangedHandler;
                                   _pointCheckoutViewModelAsMo.PriorityArrayChanged += PriorityArrayChangedHandler;
                                   break;
                            case DbPointType.MV:
                                   _pointCheckoutViewModelAsMv.PresentValueReceived = PresentValuePropertyChangedHandler;
                                   _pointCheckoutViewModelAsMv.PriorityArrayChanged += PriorityArrayChangedHandler;
                                   break;
                            default:
                                   // Any type other than these six stops fragment creation with an
                                   // exception.
                                   throw new Exception("Invalide data point type");
                     }
              }

              /// <summary>
              /// Unregister viewmodel events
              /// </summary>
              private void UnregisterViewModelEvents()
              {
                     switch (_context.DataPointType)
                     {
                            case DbPointType.BI:
                                   _pointCheckoutViewModelAsBi.PresentValueReceived -= PresentValuePropertyChangedHandler;
                                   _pointCheckoutViewModelAsBi.RaiseOutOfServicePropertyChanged -= OutOfServicePropertyChangedHandler;
                                   break;
                            case DbPointType.BO:
                                   _pointCheckoutViewModelAsBo.PresentValueReceived -= PresentValuePropertyChangedHandler;
                                   _pointCheckoutViewModelAsBo.PriorityArrayChanged -= PriorityArrayChangedHandler;
                                   break;
                            case DbPointType.BV:
                                   _pointCheckoutViewModelAsBv.PresentValueReceived -= PresentValuePropertyChangedHandler;
                                   _pointCheckoutViewModelAsBv.PriorityArrayChanged -= PriorityArrayChangedHandler;
                                   break;
                            case DbPointType.MI:
                                   _pointCheckoutViewModelAsMi.PresentValueReceived -= PresentValuePropertyChangedHandler;
                                   _pointCheckoutViewModelAsMi.RaiseOutOfServicePropertyChanged -= OutOfServicePropertyChangedHandler;
                                   break;
                            case DbPointType.MO:
                                   _pointCheckoutViewModelAsMo.PresentValueReceived -= PresentValuePropertyChangedHandler;
                                   _pointCheckoutViewModelAsMo.PriorityArrayChanged -= PriorityArrayChangedHandler;
                                   break;
                            case DbPointType.MV:
                                   _pointCheckoutViewModelAsMv.PresentValueReceived -= PresentValuePropertyChangedHandler;
                                   _pointCheckoutViewModelAsMv.PriorityArrayChanged -= PriorityArrayChangedHandler;
                                   break;
                            default:
                                   throw new Exception("Invalide data point type");
                     }
              }

              /// <summary>
              /// Tag the Analytics
              /// </summary>
              private void DoLocatytics()
              {
                     // BV tags no screen, and MV, MI and MO share one screen name. Any other type
                     // falls through with no tag and no exception.
                     switch (_context.DataPointType)
                     {
                            case DbPointType.BI:
                                   AnalyticsManager.TagScreen("BI Point Checkout");
                                   break;

                            case DbPointType.BO:
                                   AnalyticsManager.TagScreen("BO Point Checkout");
                                   break;

                            case DbPointType.BV:
                                   break;

                            case DbPointType.MV:
                            case DbPointType.MI:
                            case DbPointType.MO:
                                   AnalyticsManager.TagScreen("MV Point Checkout");
                                   break;
                     }
              }

              /// <summary>
              /// Switch the views between textview and recyclerView
              /// </summary>
              /// <param name="isManualMode"></param>
              private void SwitchBinaryViews(bool isManualMode)
              {
                     // The two views are shown exclusively: true shows the state list and hides
                     // the value text, false does the opposite.
                     _presentValueTextView.Visibility = isManualMode ? ViewStates.Gone : ViewStates.Visible;
                     _recyclerView.Visibility = !isManualMode ? ViewStates.Gone : ViewStates.Visible;
              }

              /// <summary>
              /// Get the selected current state index, used while retrieving the records in Recyclerview
              /// </summary>
              /// <returns></returns>
              private int GetSelectedState()
              {
                     // TryParse writes 0 on failure, so a null or non-numeric present value
                     // selects index 0.
                     int currentStateIndex = 0;
                     switch (_context.DataPointType)
                     {
                            case DbPointType.BI:
                                   int.TryParse(_pointCheckoutViewModelAsBi.PresentValue, out currentStateIndex);
                                   break;

                            case DbPointType.BO:
                                   int.TryParse(_pointCheckoutViewModelAsBo.PresentValue, out currentStateIndex);
                                   break;

                            case DbPointType.BV:
                                   int.TryParse(_pointCheckoutViewModelAsBv.PresentValue, out currentStateIndex);
                                   break;
                            case DbPointType.MI:
                                   int.TryParse(_pointCheckoutViewModelAsMi.PresentValue, out currentStateIndex);
                                   break;
                            case DbPointType.MO:
                                   int.TryParse(_pointCheckoutViewModelAsMo.PresentValue, out currentStateIndex);
                                   break;
                            case DbPointType.MV:
                                   int.TryParse(_pointCheckoutViewModelAsMv.PresentValue, out currentStateIndex);
                                   break;
                            default:
                                   throw new Exception("Invalide data point type");
                     }

                     return currentStateIndex;
              }

              /// <summary>
              /// Return MV state text. MV state text is different from BI & BV as it requires construction rather than splitting as BI & BV
              /// This is because in case of BI and BV, State Lable1, State label2 are built in points (EOI has to specifically specify this where as while creating MV, its not mandatory to enter states).
              /// </summary>
              /// <returns></returns>
              private List<string> GetStateText()
              {
                     var stateText = string.Empty;
                     var builtinStateArray = new string[2];
                     const string state = "State{0}";
                     const string state1 = "State1";
                     // Fallback for binary types when StateText yields fewer than two labels.
                     var defaultStateArray = new[] { state, state1 };

                     // A null view model gives null, which makes the present value handler return
                     // without updating anything.
                     if (_context.PointCheckoutViewModel == null)
                            return null;

                     switch (_context.DataPointType)
                     {
                            case DbPointType.BI:
                                   // StateText must be non-null here. For example, "A;B" gives
                                   // ["A","B"], while "A" splits to one entry and falls back to
                                   // the default pair.
                                   builtinStateArray = _pointCheckoutViewModelAsBi.StateText.Split(SEPARATOR);
                                   if (builtinStateArray == null || builtinStateArray.Count() < BINARY_MINIMUM_RESULTS_COUNT)
                                   {
                                          builtinStateArray = defaultStateArray;
                                   }
                                   return builtinStateArray.ToList();

                            case DbPointType.BO:
                                   builtinStateArray = _pointCheckoutViewModelAsBo.StateText.Split(SEPARATOR);
                                   if (builtinStateArray == null || builtinStateArray.Count() < BINARY_MINIMUM_RESULTS_COUNT)
                                   {
                                          builtinStateArray = defaultStateArray;
                                   }
                                   return builtinStateArray.ToList();

                            case DbPointType.BV:
                                   builtinStateArray = _pointCheckoutViewModelAsBv.StateText.Split(SEPARATOR);
                                   if (builtinStateArray == null || builtinStateArray.Count() < BINARY_MINIMUM_RESULTS_COUNT)
                                   {
                                          builtinStateArray = defaultStateArray;
                                   }
                                   return builtinStateArray.ToList();

                            case DbPointType.MI:
                                   // Multistate labels have no minimum count. When StateText is
                                   // null or empty, the labels are built from NumberOfStates
                                   // instead.
                                   stateText = _pointCheckoutViewModelAsMi.StateText;
                                   if (string.IsNullOrEmpty(stateText))
                                   {
                                          int numberOfStates;
                                          // For example, NumberOfStates "3" gives ["0","1","2"].
                                          // If it cannot be parsed, the method returns null and
                                          // the handler skips the update.
                                          if (int.TryParse(_pointCheckoutViewModelAsMi.NumberOfStates, out numberOfStates))
                                          {
                                                 var states = new string[numberOfStates];
                                                 for (int i = 0; i < numberOfStates; i++)
                                                 {
                                                        states[i] = string.Format("{0}", i);
                                                 }
                                                 return states.ToList();
                                          }
                                          return null;
                                   }
                                   // Each ';'-separated piece becomes one label, so "A;B;C" gives
                                   // three states.
                                   builtinStateArray = stateText.Split(SEPARATOR);
                                   return builtinStateArray.ToList();

                            case DbPointType.MO:
                                   // Same logic as MI, reading the MO view model.
                                   stateText = _pointCheckoutViewModelAsMo.StateText;
                                   if (string.IsNullOrEmpty(stateText))
                                   {
                                          int numberOfStates;
                                          if (int.TryParse(_pointCheckoutViewModelAsMo.NumberOfStates, out numberOfStates))
                                          {
                                                 var states = new string[numberOfStates];
                                                 for (int i = 0; i < numberOfStates; i++)
                                                 {
                                                        states[i] = string.Format("{0}", i);
                                                 }
                                                 return states.ToList();
                                          }
                                          return null;
                                   }
                                   builtinStateArray = stateText.Split(SEPARATOR);
                                   return builtinStateArray.ToList();

                            case DbPointType.MV:
                                   // Same logic as MI, reading the MV view model.
                                   stateText = _pointCheckoutViewModelAsMv.StateText;
                                   if (string.IsNullOrEmpty(stateText))
                                   {
                                          int numberOfStates;
                                          if (int.TryParse(_pointCheckoutViewModelAsMv.NumberOfStates, out numberOfStates))
                                          {
                                                 var states = new string[numberOfStates];
                                                 for (int i = 0; i < numberOfStates; i++)
                                                 {
                                                        states[i] = string.Format("{0}", i);
                                                 }
                                                 return states.ToList();
                                          }
                                          return null;
                                   }
                                   builtinStateArray = stateText.Split(SEPARATOR);
                                   return builtinStateArray.ToList();
                            default:
                                   throw new Exception("Invalide data point type");
                     }

              }

              /// <summary>
              /// Present value changed handler
              /// </summary>
              /// <param name="sender"></param>
              /// <param name="e"></param>
              private void PresentValuePropertyChangedHandler(object sender, EventArgs<string> e)
              {
                     // The labels are rebuilt on every event. With no labels, the text and the
                     // list are both left as they were.
                     List<string> stateList = GetStateText();
                     if (stateList == null || stateList.Count == 0)
                            return;

                     // Only BI and MI write the value text here. The other types only refresh the
                     // list, since their text is driven by the adapter selection.
                     if (_context.DataPointType == DbPointType.BI)
                     {
                            // For example, with labels ["A","B"], present value "0" gives "A(0)"
                            // and "1" gives "B(1)".
                            string value = _pointCheckoutViewModelAsBi.PresentValue == ZERO_STRING ? stateList[0] : stateList[1];
                            var str = new SpannableString(string.Format(PRESENT_VALUE_FORMAT, value, _pointCheckoutViewModelAsBi.PresentValue));
                            // The span runs from the end of the label to the end of the string, so
                            // only the "(value)" suffix is scaled down.
                            str.SetSpan(new RelativeSizeSpan(FONT_SIZE_COEFFITIENT), value.Length, str.Length(), SpanTypes.ExclusiveExclusive);
                            _presentValueTextView.TextFormatted = str;
                     }
                     else if (_context.DataPointType == DbPointType.MI)
                     {
                            string value = stateList[0];
                            // int.Parse throws if the MI present value is not numeric. The value
                            // is one-based, so with three labels, pV 2 picks stateList[1].
                            int pV = int.Parse(_pointCheckoutViewModelAsMi.PresentValue);
                            if (pV > 0 && pV <= stateList.Count)
                            {
                                   value = stateList[pV - 1];
                            }
                            else
                            {
                                   // An out-of-range value such as 0 or 4 with three labels leaves
                                   // the label empty, so the text reads just "(4)".
                                   value = string.Empty;
                            }
                            var str = new SpannableString(string.Format(PRESENT_VALUE_FORMAT, value, _pointCheckoutViewModelAsMi.PresentValue));
                            str.SetSpan(new RelativeSizeSpan(FONT_SIZE_COEFFITIENT), value.Length, str.Length(), SpanTypes.ExclusiveExclusive);
                            _presentValueTextView.TextFormatted = str;
                     }
                     // Cleared first so the adapter holds only the freshly built labels, then
                     // given the current selected index.
                     _recyclerViewAdapter.ClearList();
                     _recyclerViewAdapter.UpdateAdapterData(stateList, GetSelectedState());
              }

              /// <summary>
              /// Out of service prop changed handler
              /// </summary>
              /// <param name="sender"></param>
              /// <param name="e"></param>
              private void OutOfServicePropertyChangedHandler(object sender, EventArgs<bool> e)
              {
                     // true shows the state list and false shows the value text (see
                     // SwitchBinaryViews).
                     SwitchBinaryViews(e.Value);
              }

              /// <summary>
              /// Priority Array Changed handlers
              /// </summary>
              /// <param name="sender"></param>
              /// <param name="e"></param>
              private void PriorityArrayChangedHandler(object sender, EventArgs<string> e)
              {
                     // The mode comes from the priority array string. The relinquish control is
                     // visible only in Manual mode; Invisible keeps its layout space.
                     var newMode = PointDataConverter.GetMode(e.Value);
                     _relinquishTextView.Visibility = newMode == Mode.Manual ? ViewStates.Visible : ViewStates.Invisible;
              }

              /// <summary>
              /// Handle recyclerView item click listener
              /// </summary>
              /// <param name="selectedIndex"></param>
              public void RecyclerViewItemClick(int selectedIndex)
              {
                     // Taps are ignored when the controller is offline, and no update is sent.
                     if (IsControllerOnline)
                     {
                            var currentIndex = GetSelectedState();
                            var index = selectedIndex;
                            // For multistate types, the zero-based position becomes a one-based
                            // value. For example, tapping the second item gives 1 + 1 = 2; if the
                            // present value is already 2, nothing is sent.
                            if (_context.DataPointType == DbPointType.MV || _context.DataPointType == DbPointType.MI || _context.DataPointType == DbPointType.MO)
                            {
                                   index += INDEX_REASON_INCREMENT;
                            }
                            // For binary types, the position is used as is. Tapping the
                            // already-current state sends no update.
                            if (index != currentIndex)
                            {
                                   // A single update for the "PresentValue" property carrying the
                                   // computed index, passed along with the current online flag.
                                   ParameterDataForUpdate parameterDataForUpdate = new ParameterDataForUpdate
                                   {
                                          ListOfUpdatedData = new List<UpdatedData>
                                          {
                                              new UpdatedData{PropertyName = "PresentValue", Value = index},
                                          }
                                   };
                                   _context.UpdatePointPropertiesInPresenter(parameterDataForUpdate, IsControllerOnline);
                            }
                     }
              }
       }
}
