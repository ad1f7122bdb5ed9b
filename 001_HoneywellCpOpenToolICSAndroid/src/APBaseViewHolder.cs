using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using GalaSoft.MvvmLight.Helpers;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Base of the advanced property rows. SetData fills a row from its template and view model;
    /// the action passed with it sends an edited value on as (property name, value). Rows are
    /// recycled, so each SetData first releases what the row held for its previous property.
    /// </summary>
    public class APBaseViewHolder : RecyclerView.ViewHolder
    {
        protected Action<string, object> _action;
        protected DbPointType _pointType;
        protected string _bindingPropertyName;
        protected Binding<object, string> _binding;
        /// <summary>
        /// Converters of the row's bindings, kept for as long as the row shows its property.
        /// </summary>
        protected List<Func<object, string>> _converters = new List<Func<object, string>>();

        public APBaseViewHolder(View itemView) : base(itemView)
        {
        }

        /// <summary>
        /// Sets the fonts of the row's views; called from SetData, once the subclass constructor
        /// has looked the views up.
        /// </summary>
        protected virtual void SetTypeface()
        {
        }

        public virtual void SetData(AdvancedPropertyTemplate template, PointCheckoutBase pointViewModel, Action<string, object> action = null)
        {
            ReleaseData();
            SetTypeface();
        }

        public virtual void SetData(AdvancedPropertyDropdownTemplate template, PointCheckoutBase pointViewModel, Action<string, object> action = null)
        {
            ReleaseData();
            SetTypeface();
        }

        public virtual void SetData(AdvancedPropertyTemplate template, EventEnrollmentBase pointViewModel, Action<string, object> action = null)
        {
            ReleaseData();
            SetTypeface();
        }

        /// <summary>
        /// Detaches the row's binding from the view model and drops its converters and action.
        /// </summary>
        public virtual void ReleaseData()
        {
            _binding?.Detach();
            _binding = null;
            _converters.Clear();
            _action = null;
        }
    }
}
