/*
 * Backs a list of online controllers from which one is picked by radio button as the mapping
 * target for an offline controller. GetView inflates or reuses each row, fills it from the
 * ControllerViewModel at that position and sets its radio button from SavedPosition, which stays
 * -1 until the user clicks a row. Until then the default row is the first controller matching the
 * offline controller by UniqueId, then by InstanceNumber, then by its MappedDeviceInstance.
 * Selections are reported through RadioButtonChecked, and the list is shared with an
 * UnmappedControllerFilter so filtering works on the same data.
 */
using System;
using System.Collections.Generic;

using IoC = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZXing.Mobile;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CPOpen.Tool.ICS.Presentation;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Android.OS;
using Android.App;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class UnmappedOnlineControllersAdapter : BaseAdapter, IFilterable
    {
        #region Private Variables
        /// <summary>
        /// These are the views of the row currently being bound; InitView overwrites them on each
        /// GetView call, so they hold only until the next row is bound.
        /// </summary>
        private TextView txtDeviceInstance;
        private TextView txtDvInstanceValue;
        private TextView txtControllerName;
        private TextView txtUniqueId;
        private TextView txtUniqueIdValue;
        Activity Context;
        /// <summary>
        /// Receives the row view and the position that became selected.
        /// </summary>
        public delegate void RadioButtonCheckedListener(View v, int position);
        private UnmappedControllerFilter _filter;
        private List<ControllerViewModel> _controllerList;
        #endregion

        #region Constructor
        public UnmappedOnlineControllersAdapter(Activity context, ControllerViewModel offlineController)
        {
            ControllerList = new List<ControllerViewModel>();
            Context = context;
            _offlineController = offlineController;
            // The list is created first so the filter is given the same instance.
            Filter = new UnmappedControllerFilter(this, ControllerList);
        }

        #endregion

        public override int Count
        {
            get { return ControllerList.Count; }
        }

        public global::Android.Widget.Filter Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // Only an UnmappedControllerFilter can be assigned; any other Filter makes the
                // cast throw InvalidCastException.
                _filter = (UnmappedControllerFilter)value;
            }
        }

        public List<ControllerViewModel> ControllerList
        {
            get { return _controllerList; }
            set { _controllerList = value; }
        }


        #region Public Variables

        public event RadioButtonCheckedListener RadioButtonChecked;


        public override Java.Lang.Object GetItem(int position)
        {
            // No Java object is exposed per row; callers get controllers through GetSelectedItem.
            return null;
        }


        public ControllerViewModel GetSelectedItem(int position)
        {
            ControllerViewModel selectedItem = null;
            // A negative position, such as the -1 SavedPosition before any pick, gives null; other
            // positions index ControllerList directly.
            if (position >= 0)
            {
                selectedItem = ControllerList[position];
            }
            return selectedItem;
        }


        public override long GetItemId(int position)
        {
            return position;
        }
        #endregion


        /// <summary>
        /// -1 means the user has not picked a row yet, which lets GetView fall back to the default
        /// position.
        /// </summary>
        private int _savedPosition = -1;

        public int SavedPosition
        {
            get { return _savedPosition; }
            set { _savedPosition = value; }
        }

        ControllerViewModel _offlineController;

        /// <summary>
        /// Recycled rows keep their radio state, so the button is set here to checked only for
        /// SavedPosition, or for the default row until the user picks one.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            ControllerViewModel item = ControllerList[position];

            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = Context.LayoutInflater.Inflate(Resource.Layout.unmappedControllerItem, null);


            InitView(view, position);



            SetValuesToLayout(item);

            var radioBtn = (RadioButton)view.FindViewById(Resource.Id.rdoMapController);
            int defaultPosition = GetDefaultPosition();
            if (radioBtn != null)
            {
                // With SavedPosition -1 and default 2, only row 2 is checked; after the user
                // clicks row 0, SavedPosition becomes 0 and only row 0 is checked.
                radioBtn.Checked = position == _savedPosition || (_savedPosition == -1 && position == defaultPosition);
            }

            if (_savedPosition == -1)
            {
                // While nothing is saved, each bind of the default row raises RadioButtonChecked,
                // so listeners learn the default without a click.
                if (position == defaultPosition)
                    RadioButtonChecked(view, position);
            }

            return view;
        }


        private void InitView(View view, int position)
        {
            txtControllerName = view.FindViewById<TextView>(Resource.Id.txtControllerNameValue);
            txtDeviceInstance = view.FindViewById<TextView>(Resource.Id.txtdeviceInstance);
            txtDvInstanceValue = view.FindViewById<TextView>(Resource.Id.txtDvInstanceValue);
           txtUniqueId = view.FindViewById<TextView>(Resource.Id.txtUniqueId);
            txtUniqueIdValue = view.FindViewById<TextView>(Resource.Id.txtUniqueIdValue);

          var rdButton = view.FindViewById<RadioButton>(Resource.Id.rdoMapController);
            bool isNewButton = rdButton.Tag == null;
            rdButton.Tag = position;
            // The handler is added only once per button; the tag is read when the click happens,
            // so a recycled button reports its current position.
            if (isNewButton)
            rdButton.Click += (o, e) =>
            {
                RadioButtonChecked(view, (int)rdButton.Tag);
                SavedPosition = (int)rdButton.Tag;
                // Redraws all rows so the previously checked button is cleared and only the
                // clicked one stays checked.
                NotifyDataSetChanged();

                Logger.Debug("Handling", () =>
                {
                    return $"RadioButtonClicked in UnmappedOnlineControllerAdapter at time { TimeProvider.GetCurrentTime() }";

                });
            };

            SetTypeface();
        }

        private void SetTypeface()
        {
            // A typeface provider is resolved from the container on every bind, and the same
            // typeface is set on all five text views of the row.
            using (var typeface = IoC.InversionOfControlWrapper.GetInstance().Create<Utility.TypefaceProvider>().GetMediumFontPath())
            {
                txtControllerName.Typeface = txtDeviceInstance.Typeface = txtDvInstanceValue.Typeface = txtUniqueId.Typeface = txtUniqueIdValue.Typeface = typeface;
            }
        }

        private void SetValuesToLayout(ControllerViewModel item)
        {
            txtControllerName.Text = item.ControllerName;
            txtDvInstanceValue.Text = item.InstanceNumber.ToString();
            txtUniqueIdValue.Text = item.UniqueId;

        }

        /// <summary>
        /// The filter is given the same list so filtering works on the current data; the default
        /// position is worked out on each bind.
        /// </summary>
        public void SetControllerList(List<ControllerViewModel> list)
        {
            _controllerList = list;

            if (_filter != null)
            {
                // The filter keeps its own reference to the list, so it is pointed at the new list
                // too; otherwise it would go on filtering the old one.
                _filter.Controllerlist = this._controllerList;
            }
            NotifyDataSetChanged();
        }

        private int GetDefaultPosition()
        {
            int defaultSelectionPosition = -1;
            // Three searches run in turn, each giving -1 when nothing matches. If the offline
            // UniqueId is absent and its InstanceNumber 7 is found at index 3, the result is 3; if
            // no search matches, the result stays -1 and no row is checked by default.
            defaultSelectionPosition = _controllerList.FindIndex(obj => obj.UniqueId == _offlineController.UniqueId);
            if (defaultSelectionPosition == -1)
            {
                defaultSelectionPosition = _controllerList.FindIndex(obj => obj.InstanceNumber == _offlineController.InstanceNumber);
            }
            if (defaultSelectionPosition == -1)
            {
                defaultSelectionPosition = _controllerList.FindIndex(obj => obj.InstanceNumber == _offlineController.MappedDeviceInstance);
            }
            return defaultSelectionPosition;
        }
    }
}
