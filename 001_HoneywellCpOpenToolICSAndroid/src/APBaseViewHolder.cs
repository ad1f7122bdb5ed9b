using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Graphics;
using Android.Views;
using Android.Widget;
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
        /// Gives each of the views the medium font.
        /// </summary>
        protected static void SetMediumTypeface(params TextView[] views)
        {
            using (var typeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                foreach (var view in views)
                {
                    view.Typeface = typeface;
                }
            }
        }

        /// <summary>
        /// Keeps the action and the template's point type and property name, shows the title, and
        /// binds the named property one way to the value view's text through the converter.
        /// </summary>
        protected void BindText(AdvancedPropertyTemplate template, object viewModel, Action<string, object> action, TextView titleView, TextView valueView, Func<object, string> convert)
        {
            _action = action;
            _pointType = template.PointType;
            _bindingPropertyName = template.PropertyName;
            titleView.Text = template.Title;
            if (!string.IsNullOrEmpty(template.PropertyName))
            {
                _binding = new Binding<object, string>(viewModel, template.PropertyName, valueView, nameof(valueView.Text), BindingMode.OneWay);
                _binding.ConvertSourceToTarget(convert);
            }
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
