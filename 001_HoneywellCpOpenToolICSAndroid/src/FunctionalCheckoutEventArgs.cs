/*
 * Carries a row position and a point checkout status as event data, both settable after
 * construction, for handlers that react to a status at a given position.
 */
using System;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class FunctionalCheckoutEventArgs : EventArgs
    {
        public int Position { get; set; }

        public PointCheckoutStatus CheckoutStatus { get; set; }

        public FunctionalCheckoutEventArgs(int position, PointCheckoutStatus checkoutStatus)
        {
            Position = position;            
            CheckoutStatus = checkoutStatus;
        }
    }
}
