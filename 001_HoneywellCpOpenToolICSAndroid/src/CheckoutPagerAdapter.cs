/*
 * Builds the fixed list of pages for the point checkout pager from the owning
 * PointCheckoutActivity's state. The constructor creates the fragments once, copies the activity's
 * data point type, wiring-checkout and online flags into them, and stores each in the matching
 * activity property. It also appends each fragment to _fragments, which Count and GetItem read by
 * position. A wiring checkout gets two pages, checkout and history; any other checkout also gets a
 * properties page.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Support.V4.App;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Class CheckoutPagerAdapter.
    /// </summary>
    public class CheckoutPagerAdapter : FragmentPagerAdapter
    {
        #region Private Fields

        readonly PointCheckoutActivity outerInstance;

        #endregion Private Fields

        #region Internal Fields

        internal Context context;
        /// <summary>
        /// Insertion order is page order: checkout at 0, history at 1, and properties at 2 when
        /// present.
        /// </summary>
        internal readonly IList<Fragment> _fragments = new List<Fragment>();

        #endregion Internal Fields

        #region Public Constructors

        public CheckoutPagerAdapter(PointCheckoutActivity activity, FragmentManager fragmentManager) : base(fragmentManager)
        {
            outerInstance = activity;
            RegisterFragments();
        }

        #endregion Public Constructors

        #region Public Properties

        public override int Count
        {
            get { return _fragments.Count; }
        }

        #endregion Public Properties

        #region Public Methods

        public override Fragment GetItem(int position)
        {
            // Returns null only while the list is empty; otherwise the position is used directly
            // as an index into it.
            if (_fragments != null && _fragments.Count > 0)
                return _fragments[position];

            return null;
        }

        #endregion Public Methods

        #region Private Methods

        void AddFragment(Fragment fragment, Context newContext)
        {
            _fragments.Add(fragment);
            // Overwritten on every add, and each call passes the same activity.
            context = newContext;
        }

        void RegisterFragments()
        {
            // The activity's flags are copied at construction, so they must be set before the
            // adapter is built, and later changes do not reach these fragments.
            outerInstance.CheckoutFragment = new PointCheckoutFragment();
            outerInstance.CheckoutFragment.DataPointType = outerInstance.DataPointType;
            outerInstance.CheckoutFragment.IsWiringCheckout = outerInstance.IsWiringCheckout;
            outerInstance.CheckoutFragment.IsControllerOnline = outerInstance.IsControllerOnline;
            AddFragment(outerInstance.CheckoutFragment, outerInstance);

            outerInstance.HistoryFragment = new TestHistoryFragment();
            AddFragment(outerInstance.HistoryFragment, outerInstance);

            if (!outerInstance.IsWiringCheckout)
            {
                outerInstance.PropertiesFragment = new AdvancedPropertiesFragment();
                outerInstance.PropertiesFragment.DataPointType = outerInstance.DataPointType;
                outerInstance.PropertiesFragment.IsControllerOnline = outerInstance.IsControllerOnline;
                outerInstance.PropertiesFragment.PointCheckoutType = CheckoutType.PointCheckout;
                AddFragment(outerInstance.PropertiesFragment, outerInstance);
            }
        }

        #endregion Private Methods
    }
}
