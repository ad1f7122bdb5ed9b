/*
 * Reports whether a Java wrapper object is non-null and still has a live Java-side handle, for
 * class and interface references.
 */
using Android.Runtime;
using System;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public static class PeerConnectionHelper
    {
        public static bool HasPeerConnection(this Java.Lang.Object jObj)
        {
            // Returns false after Dispose, when the wrapper's handle has been reset to zero.
            return jObj != null && jObj.Handle != IntPtr.Zero;
        }

        public static bool HasPeerConnection(IJavaObject jObj)
        {
            return jObj != null && jObj.Handle != IntPtr.Zero;
        }
    }
}
