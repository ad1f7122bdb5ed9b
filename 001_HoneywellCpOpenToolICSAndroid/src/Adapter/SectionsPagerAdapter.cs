/*
 * Builds the tabs of the home screen pager. The constructor creates an overview fragment and three
 * network fragments and stores each one on the host activity. Each fragment is recorded with its
 * title and icon in three parallel lists, and the pager reads fragments from those lists by
 * position.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using System;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Android.Adapter
{
    public class SectionsPagerAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// These three lists are parallel: index i in each describes the same tab, so entries are
        /// added together through AddFragment.
        /// </summary>
        internal readonly IList<string> mFragmentTitles = new List<string>();
        internal readonly IList<int?> mImages = new List<int?>();
        internal readonly IList<Fragment> mFragments = new List<Fragment>();
        internal Context context;
        readonly HomeActivity outerInstance;

        public SectionsPagerAdapter(HomeActivity activity, FragmentManager fm) : base(fm)
        {
            outerInstance = activity;

            RegisterFragments();
        }

        public virtual void AddFragment(Fragment fragment, string title, int mImage, Context context)
        {
            mFragments.Add(fragment);
            mFragmentTitles.Add(title);
            mImages.Add(mImage);
            // Overwritten on every call, so only the last context passed is kept.
            this.context = context;
        }

        void RegisterFragments()
        {
            // Registration order fixes the tab positions: overview is 0, site is 1, the object
            // network tab is 2 and the data source tab is 3.
            outerInstance.OverviewFragment = new OverviewFragment();
            AddFragment(outerInstance.OverviewFragment, outerInstance.Resources.GetString(Resource.String.overview), Resource.Mipmap.i_overview, outerInstance);

            // Each NetworkFragment gets a new Bundle carrying mode 0, 1 or 2, so the three
            // instances differ only by that argument.
            Bundle bundle = new Bundle();
            bundle.PutInt(NetworkFragment.CHECKOUT_MODE_KEY, 0);
            outerInstance.InstallCheckoutFragment = new NetworkFragment { Arguments = bundle };
            AddFragment(outerInstance.InstallCheckoutFragment, outerInstance.Resources.GetString(Resource.String.site), Resource.Mipmap.i_install_network, outerInstance);

            bundle = new Bundle();
            bundle.PutInt(NetworkFragment.CHECKOUT_MODE_KEY, 1);
            outerInstance.PointCheckoutFragment = new NetworkFragment { Arguments = bundle };
            AddFragment(outerInstance.PointCheckoutFragment, outerInstance.Resources.GetString(Resource.String.bacnet_object_network_tab), Resource.Mipmap.i_network, outerInstance);

            bundle = new Bundle();
            bundle.PutInt(NetworkFragment.CHECKOUT_MODE_KEY, 2);
            outerInstance.FunctionalFragment = new NetworkFragment { Arguments = bundle };
            AddFragment(outerInstance.FunctionalFragment, outerInstance.Resources.GetString(Resource.String.datasource_tab), Resource.Drawable.datasource, outerInstance);
        }

        public override Fragment GetItem(int position)
        {
            // A position equal to or beyond the number of registered fragments returns null
            // instead of throwing.
            if (mFragments != null && mFragments.Count > position)
            {
                return mFragments[position];
            }
            return null;
        }

        public override int Count
        {
            get
            {
                // After construction this is 4, the number of fragments registered.
                return mFragments.Count;
            }

        }
    }
}
