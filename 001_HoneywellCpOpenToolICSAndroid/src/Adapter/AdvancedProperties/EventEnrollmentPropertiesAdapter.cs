/*
 * A RecyclerView adapter that shows a list of AdvancedPropertyTemplate rows on the event
 * enrollment screen, picking a layout and holder class by each row's Type. GetItemViewType hands
 * back the row index, so OnCreateViewHolder gets a position as its viewType and reads that row's
 * Type to choose what to inflate. OnBindViewHolder then casts the holder to the class matching the
 * same Type and passes it the item together with the EventEnrollmentBase given at construction.
 * The list is kept by reference, so rows added to the caller's list change ItemCount.
 */
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Android.Support.V7.Widget;
using Android.Views;
using System;
using System.Collections.Generic;
using Java.Lang;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;

namespace Honeywell.CpOpen.Tool.ICS.Android.Adapter.AdvancedProperties
{
	class EventEnrollmentPropertiesAdapter : RecyclerView.Adapter
	{
		#region Members

		readonly List<AdvancedPropertyTemplate> _data;
		readonly EventEnrollmentActivity _fragment;
		/// <summary>
		/// Shared event enrollment state passed to every SetData call except the section header's,
		/// which only takes the title.
		/// </summary>
		readonly EventEnrollmentBase _pointCheckoutBase;

		#endregion

		#region Public Methods

		public EventEnrollmentPropertiesAdapter(EventEnrollmentActivity fragment, List<AdvancedPropertyTemplate> dataPoints, EventEnrollmentBase pointCheckoutBase)
		{
			_data = dataPoints;
			_fragment = fragment;
			this._pointCheckoutBase = pointCheckoutBase;
		}

		public override int ItemCount => _data.Count;

		#endregion

		#region Private Methods

		/// <summary>
		/// Because each position is its own view type, RecyclerView only reuses a holder for the
		/// same row index, and the index reaches OnCreateViewHolder unchanged.
		/// </summary>
		public override int GetItemViewType(int position)
		{
			return position;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			// viewType is a position here, so it indexes _data directly: if row 3 is a Limit,
			// viewType 3 yields an APLimitViewHolder.
			switch (_data[viewType].Type)
			{
				//for Dropdown type
				case AdvancedPropertyType.Dropdown:
					{
						var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.APDropdownViewHolder, parent, false);
						return new APDropdownViewHolder(view);
					}
				//For event enrolment dara type
				case AdvancedPropertyType.EventState:
				case AdvancedPropertyType.Acked:
					{
						var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.APEventStateAckedViewHolder, parent, false);
						return new APEvendAndAckedViewHolder(view);
					}
				//For label and readonley properties type
				case AdvancedPropertyType.StaticText:
				case AdvancedPropertyType.Unit:
					{
						var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.APLabelViewHolder, parent, false);
						return new APLabelViewHolder(view);
					}
				// Out-of-service rows reuse the label layout and holder that StaticText and Unit
				// rows use.
				case AdvancedPropertyType.OutOfService:
					{
						var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.APLabelViewHolder, parent, false);
						return new APLabelViewHolder(view);
					}
				//For text data
				case AdvancedPropertyType.TextField:
					{
						var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.APTextFieldViewHolder, parent, false);
						return new APTextFieldViewHolder(view);
					}
				//For status flags type
				case AdvancedPropertyType.StatusFlags:
					{
						var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.APStatusFlagsViewHolder, parent, false);
						return new APStatusFlagsViewHolder(view);
					}
				//For high low limit 
				case AdvancedPropertyType.Limit:
					{
						var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.APLimitViewHolder, parent, false);
						return new APLimitViewHolder(view);
					}
				//For Subitem header
				case AdvancedPropertyType.SectionHeader:
					{
						var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.APSectionHeaderViewHolder, parent, false);
						return new APSectionHeaderViewHolder(view);
					}
				//For sepertor in item
				case AdvancedPropertyType.Separator:
					{
						var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.APSeparatorViewHolder, parent, false);
						return new APSeparatorViewHolder(view);
					}
				//For device and controller information
				case AdvancedPropertyType.BasicInfo:
					{
						var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.APBasicInfoViewHolder, parent, false);
						return new APBasicInfoViewHolder(view);
					}
				// for checkbox
				case AdvancedPropertyType.EnableAlarm:
				case AdvancedPropertyType.Coselection:
					{
						var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.APCheckboxViewHolder, parent, false);
						return new APCheckboxViewHolder(view);
					}
			}
			// A Type with no case above gets no view, so creating its row raises an exception.
			throw new System.Exception("Invalide advanced property type");
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			// With a null or empty list, or a position outside 0 to Count - 1 (for 5 rows,
			// position 5), nothing is bound and no exception is raised.
			if (_data != null && _data.Count > 0 && position < _data.Count && position >= 0)
			{
				var item = _data[position];

				// Each type that OnCreateViewHolder builds a view for is bound here; a row whose
				// holder has no event-enrollment form gets the base one, which clears the row.
				switch (item.Type)
				{
					//for acked type
					case AdvancedPropertyType.Acked:
					case AdvancedPropertyType.EventState:
						(holder as APEvendAndAckedViewHolder).SetData(item, this._pointCheckoutBase);
						break;

					//for label and readonley properties type
					case AdvancedPropertyType.StaticText:
					case AdvancedPropertyType.Unit:
					case AdvancedPropertyType.OutOfService:
						(holder as APLabelViewHolder).SetData(item, this._pointCheckoutBase);
						break;

					case AdvancedPropertyType.Dropdown:
					case AdvancedPropertyType.TextField:
					case AdvancedPropertyType.StatusFlags:
					case AdvancedPropertyType.EnableAlarm:
					case AdvancedPropertyType.Coselection:
						(holder as APBaseViewHolder).SetData(item, this._pointCheckoutBase);
						break;

					//for high low limit type
					case AdvancedPropertyType.Limit:
						(holder as APLimitViewHolder).SetData(item, this._pointCheckoutBase);
						break;

					case AdvancedPropertyType.SectionHeader:
						(holder as APSectionHeaderViewHolder).SetData(item.Title);
						break;

					// Separators show no data, and the header's point fields are not those of an
					// event enrollment, so there is nothing to bind.
					case AdvancedPropertyType.BasicInfo:
					case AdvancedPropertyType.Separator:
						break;

					// Types that OnCreateViewHolder cannot build also fail here, keeping both
					// switches covering the same set.
					default:
						throw new System.Exception("Invalide advanced property type");
				}
			}
		}
		#endregion

		#region ViewHolder Classes
		/// <summary>
		/// Holder with no fields of its own: the separator row is just its inflated layout and is
		/// never bound.
		/// </summary>
		public class APSeparatorViewHolder : RecyclerView.ViewHolder
		{
			public APSeparatorViewHolder(View itemView) : base(itemView)
			{
			}
		}
		#endregion
	}
}
