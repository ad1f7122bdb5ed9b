/*
 * Shows a point's advanced properties as a RecyclerView list, with one row layout and view holder
 * for each AdvancedPropertyType. Each position reports its own view type, so OnCreateViewHolder
 * can read the item's type straight from the data list. OnBindViewHolder then hands that item to
 * the holder's SetData, along with the point checkout data and the fragment callback that fits the
 * row. A row can save an edit, relinquish the point or open event enrollment. When a row is
 * recycled, holders that derive from APBaseViewHolder release their data.
 */
using System;
using System.Collections.Generic;

using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;

using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class AdvancedPropertiesAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The list passed in by the caller, kept by reference, so later changes the caller makes
        /// to it show up here after a notify call.
        /// </summary>
        private readonly List<AdvancedPropertyTemplate> _data;
        private readonly AdvancedPropertiesFragment _fragment;
        private readonly PointCheckoutBase _pointCheckoutBase;
        private readonly Typeface _typeMedium;

        public AdvancedPropertiesAdapter(AdvancedPropertiesFragment fragment, List<AdvancedPropertyTemplate> dataPoints, PointCheckoutBase pointCheckoutBase)
        {
            _data = dataPoints;
            _fragment = fragment;
            _pointCheckoutBase = pointCheckoutBase;
            // Reads the fragment's Activity assets, so the fragment must be attached to an
            // activity when the adapter is built.
            _typeMedium = Typeface.CreateFromAsset(_fragment.Activity.Assets, "fonts/HoneywellSans-Medium.otf");
        }

        public override int ItemCount => _data.Count;

        /// <summary>
        /// The position is used as the view type, so every row has its own type and a holder is
        /// only reused for the same position. For example, position 3 gets view type 3, and
        /// OnCreateViewHolder reads _data[3].Type to choose its layout.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return position;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // viewType is a list index here, which holds only because GetItemViewType returns the
            // position.
            switch (_data[viewType].Type)
            {
                case AdvancedPropertyType.AdvancedPropertyPickList:
                    return new APDropdownViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_advanced_property_dropdown, parent, false));

                // Both types share one layout; OnBindViewHolder tells them apart by which SetData
                // overload it calls.
                case AdvancedPropertyType.EventState:
                case AdvancedPropertyType.AcknowledgedTransitions:
                   return new APEvendAndAckedViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_ap_event_ack, parent, false));

                case AdvancedPropertyType.AlarmEvent:
                case AdvancedPropertyType.AlarmSummary:
                    return new APLabelViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_ap_label, parent, false));

                case AdvancedPropertyType.RelinquishDefault:
                    return new APLabelViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_ap_label, parent, false));

                case AdvancedPropertyType.ApTextField:
                    return new APTextFieldViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_ap_text_field, parent, false));

                case AdvancedPropertyType.StatusFlags:
                    return new APStatusFlagsViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_ap_status, parent, false));

                case AdvancedPropertyType.LimitDisplay:
                    return new APLimitViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_ap_limit, parent, false));

                case AdvancedPropertyType.AdvancedPropertiesSectionHeader:
                    return new APSectionHeaderViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_ap_section_header, parent, false));

                case AdvancedPropertyType.AdvancedPopertiesSeparator:
                    return new APSeparatorViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_ap_separator, parent, false));

                case AdvancedPropertyType.BasicInfo:
                    return new APBasicInfoViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_basic_info, parent, false));

                case AdvancedPropertyType.CheckboxDisplay:
                case AdvancedPropertyType.CheckboxEditable:
                    return new APCheckboxViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_ap_checkbox, parent, false));

                // An item type with no layout case stops list creation with an exception.
                default:
                    throw new Exception("Invalide advanced property type");
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // A position outside the list leaves the holder unbound instead of throwing.
            if (_data != null && _data.Count > 0 && position < _data.Count && position >= 0)
            {
                var item = _data[position];
                // The holder casts below match because view type equals position, so the holder
                // was built from this same item's type.
                switch (item.Type)
                {
                    case AdvancedPropertyType.AdvancedPopertiesSeparator:
                        // Separator rows have nothing to bind.
                        return;

                    case AdvancedPropertyType.AdvancedPropertyPickList:
                        (holder as APDropdownViewHolder).SetData(item as AdvancedPropertyDropdownTemplate, _fragment.PointCheckoutViewModel, _fragment.UpdatePresenterData);
                        break;

                    // An event state row gets the save callback, while acknowledged transitions
                    // below shares the holder but gets none.
                    case AdvancedPropertyType.EventState:
                        (holder as APEvendAndAckedViewHolder).SetData(item, _pointCheckoutBase, _fragment.UpdatePresenterData);
                        break;

                    case AdvancedPropertyType.AcknowledgedTransitions:
                        (holder as APEvendAndAckedViewHolder).SetData(item, _pointCheckoutBase);
                        break;

                    case AdvancedPropertyType.AlarmEvent:
                    case AdvancedPropertyType.AlarmSummary:
                        (holder as APLabelViewHolder).SetData(item, _pointCheckoutBase);
                        break;

                    // The relinquish default row uses the same label holder as the alarm rows but
                    // also gets the fragment's relinquish action.
                    case AdvancedPropertyType.RelinquishDefault:
                        (holder as APLabelViewHolder).SetData(item, _pointCheckoutBase, _fragment.RelinquishPoint);
                        break;

                    case AdvancedPropertyType.ApTextField:
                        (holder as APTextFieldViewHolder).SetData(item, _pointCheckoutBase, _fragment.UpdatePresenterData);
                        break;

                    case AdvancedPropertyType.StatusFlags:
                        (holder as APStatusFlagsViewHolder).SetData(item, _pointCheckoutBase);
                        break;

                    case AdvancedPropertyType.LimitDisplay:
                        (holder as APLimitViewHolder).SetData(item, _pointCheckoutBase, _fragment.UpdatePresenterData);
                        break;

                    case AdvancedPropertyType.AdvancedPropertiesSectionHeader:
                        (holder as APSectionHeaderViewHolder).SetData(item.Title);
                        break;

                    case AdvancedPropertyType.BasicInfo:
                        (holder as APBasicInfoViewHolder).SetBindings(_pointCheckoutBase, _fragment.DataPointType);
                        break;

                   // A display-only checkbox opens event enrollment when used, while an editable
                   // one saves its value through UpdatePresenterData.
                   case AdvancedPropertyType.CheckboxDisplay:
                        (holder as APCheckboxViewHolder).SetData(item, _pointCheckoutBase, _fragment.NavigateToEventEnrollmentActivity);
                        break;

                    case AdvancedPropertyType.CheckboxEditable:
                        (holder as APCheckboxViewHolder).SetData(item, _pointCheckoutBase, _fragment.UpdatePresenterData);
                        break;

                    default:
                        throw new Exception("Invalide advanced property type");
                }
            }
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            base.OnViewRecycled(holder);

            // Only holders deriving from APBaseViewHolder have data to release;
            // APSeparatorViewHolder derives directly from RecyclerView.ViewHolder and is skipped.
            var baseHolder = holder as APBaseViewHolder;
            if(baseHolder != null)
            {
                baseHolder.ReleaseData();
            }
        }

        /// <summary>
        /// Holds the separator layout and binds nothing.
        /// </summary>
        public class APSeparatorViewHolder : RecyclerView.ViewHolder
        {
            public APSeparatorViewHolder(global::Android.Views.View itemView) : base(itemView)
            {
            }
        }
    }
}
