/*
 * Builds a non-cancelable Android dialog from a layout resource and sets up its text views and
 * buttons from instructions stored in each view's content description. LaunchDialog creates the
 * Dialog, inflates the layout and walks every nested view through ReadLayout and CheckViews, then
 * shows the dialog. Each leaf view goes to BindData. BindData parses the description with
 * FormatString, GetKeyVal and FormatKeyVal, then applies text, an asset typeface, visibility and
 * click handlers. It also swaps in the launch-time header or body on views tagged HEAD or BODY. A
 * configured button click dismisses the dialog and can call a named fragment method by reflection.
 */
using Android.App;
using Android.Content;
using System.Collections.Generic;
using Android.Widget;
using Android.Graphics;
using Java.Lang;
using Android.Views;
using System.Linq;
using System;
using System.Reflection;

using Android.Support.V4.App;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// CustomDialog.cs
    /// This class is used to implement Custom dialogs
    /// </summary>
    public class CustomDialog
    {
        /// <summary>
        /// Keys and values recognized in a view's content description or tag; matching is exact and
        /// case-sensitive, so "visible" or "text" is ignored.
        /// </summary>
        const string STRING = "string";
        const string TEXT = "Text";
        const string TYPEFACE = "Typeface";
        const string VISIBILITY = "Visibility";
        const string VISIBLE = "Visible";
        const string GONE = "Gone";
        const string INVISIBLE = "Invisible";
        const string HEAD = "HEAD";
        const string BODY = "BODY";
        const string CLICK = "Click";


        /// <summary>
        /// Owner of the dialog; also supplies the inflater, the assets used for typefaces and the
        /// resources used to look up string names.
        /// </summary>
        private Activity mContext;
        /// <summary>
        /// Target for reflective Click callbacks; it stays null with the single-argument
        /// constructor.
        /// </summary>
        private global::Android.Support.V4.App.Fragment specClass;
       
        /// <summary>
        /// Set only by the three-argument LaunchDialog and never cleared, so a later
        /// LaunchDialog(resID) reuses the previous header and body.
        /// </summary>
        private string mHeader, mBody;

        /// <summary>
        /// Created anew on each launch and set to null by DismissCustomDialog.
        /// </summary>
        private Dialog mDialog;
        private Typeface typeface;
        /// <summary>
        /// Replaced with a fresh dictionary for every view BindData handles, so it only holds the
        /// most recent view's pairs.
        /// </summary>
        Dictionary<string, string> ValueToSet = new Dictionary<string, string>();
        /// <summary>
        /// Constructor of a class
        /// </summary>
        public CustomDialog(Activity context, global::Android.Support.V4.App.Fragment act_frag)
        {
            mContext = context;
            specClass = act_frag;
        }
        public CustomDialog(Activity context)
        {
            // With this constructor specClass is null, so a Click entry with a method name
            // dismisses the dialog but invokes nothing.
            mContext = context;
        }
        /// <summary>
        /// Launch the dialog
        /// </summary>
        public void LaunchDialog(int resID, string header, string body)
        {
            // Stored before the layout is read, because BindData reads these fields while binding
            // HEAD and BODY views.
            mHeader = header;
            mBody = body;
            LaunchDialog(resID);
        }
        /// <summary>
        /// Launch the dialog
        /// </summary>
        public void LaunchDialog(int resID)
        {
            // The window feature must be requested before content is set, which is why the Dialog
            // is initialized before ReadLayout calls SetContentView.
            IntializeDialog(resID);
            ReadLayout(resID);
            mDialog.Show();
        }
        /// <summary>
        /// Intialize Dialog 
        /// </summary>
        public void IntializeDialog(int resID)
        {
            mDialog = new Dialog(mContext);
            mDialog.RequestWindowFeature(1);
            mDialog.SetCancelable(false);
        }
        /// <summary>
        /// Read the Layout of the Dialog to set the values in appropiate fields
        /// </summary>
        public void ReadLayout(int resID)
        {
            // Inflated without a parent; the root must be a ViewGroup or this cast throws, and the
            // root itself is never passed to BindData.
            ViewGroup parent = (ViewGroup)mContext.LayoutInflater.Inflate(resID, null);
            View view;
            for (int i = 0; i < parent.ChildCount; i++)
            {
                if (parent.GetChildAt(i) is ViewGroup)
                {
                    var subParent = (ViewGroup)parent.GetChildAt(i);
                    // Nested groups are searched depth-first, so views at any depth are bound.
                    CheckViews(subParent);
                }
                else
                {
                    view = parent.GetChildAt(i);
                    BindData(view);
                }
            }
            // Binding finishes before the content is attached, so the dialog first appears already
            // configured.
            mDialog.SetContentView(parent);
        }
        /// <summary>
        /// Check the individual views for Textview//Button and beyond
        /// </summary>
        public void CheckViews(ViewGroup subParent)
        {
            // Only leaf views, meaning those that are not ViewGroups, reach BindData; an empty
            // group is skipped.
            if (subParent.ChildCount > 0)
            {
                for (int i = 0; i < subParent.ChildCount; i++)
                {
                    if (subParent.GetChildAt(i) is ViewGroup)
                    {
                        var subParent1 = (ViewGroup)subParent.GetChildAt(i);
                        CheckViews(subParent1);
                    }
                    else
                    {
                        var view = subParent.GetChildAt(i);
                        BindData(view);
                    }
                }
            }
        }

        /// <summary>
        /// Using the dictionary key and values the values are assigned to the respective views
        /// </summary>
        public void BindData(View view)
        {
            // Button derives from TextView, so a button passes this block and also the Button
            // block below, and HEAD/BODY tags apply to buttons too.
            if (view is TextView)
            {
                string contentDesc = view.ContentDescription;
                // For example "Text:Hello;Visibility:Gone" yields {Text: Hello, Visibility: Gone};
                // a null or empty description yields no pairs and changes nothing.
                ValueToSet = FormatString(contentDesc);

                foreach (var content in ValueToSet)
                {
                    switch (content.Key)
                    {
                        case TEXT:
                            ((TextView)view).Text = content.Value;
                            break;
                        case TYPEFACE:
                            // The value is a path inside the app's assets folder; a new Typeface
                            // is loaded for every view that names one.
                            typeface = Typeface.CreateFromAsset(mContext.Assets, content.Value);
                            ((TextView)view).Typeface = typeface;
                            break;
                        case VISIBILITY:
                            // Any other visibility value leaves the view's visibility unchanged.
                            switch (content.Value)
                            {
                                case VISIBLE:
                                    ((TextView)view).Visibility = ViewStates.Visible;
                                    break;
                                case GONE:
                                    ((TextView)view).Visibility = ViewStates.Gone;
                                    break;
                                case INVISIBLE:
                                    ((TextView)view).Visibility = ViewStates.Invisible;
                                    break;
                            }
                            break;
                    }

                }

                //for setting the header and body for dynamically - set the body and the header at the runtime if the assigned tag is "HEAD" for header and "BODY" for body
                if (((TextView)view).Tag != null)
                {
                    // Runs after the description pairs, so a HEAD or BODY tag with a non-empty
                    // header or body overrides any Text entry.
                    var tagValue = ((TextView)view).Tag.ToString();
                    if (!string.IsNullOrEmpty(tagValue))
                    {
                        switch (tagValue)
                        {
                            case HEAD:
                                if (!string.IsNullOrEmpty(mHeader))
                                    ((TextView)view).Text = mHeader;
                                break;
                            case BODY:
                                if (!string.IsNullOrEmpty(mBody))
                                    ((TextView)view).Text = mBody;
                                break;
                        }
                    }
                }
            }

            if (view is Button)
            {
                string contentDesc = view.ContentDescription;
                ValueToSet = FormatString(contentDesc);

                foreach (var content in ValueToSet)
                {
                    switch (content.Key)
                    {
                        case TEXT:
                            ((Button)view).Text = content.Value;
                            break;
                        case TYPEFACE:
                            typeface = Typeface.CreateFromAsset(mContext.Assets, content.Value);
                            ((Button)view).Typeface = typeface;
                            break;
                        case VISIBILITY:
                            switch (content.Value)
                            {
                                case VISIBLE:
                                    ((Button)view).Visibility = ViewStates.Visible;
                                    break;
                                case GONE:
                                    ((Button)view).Visibility = ViewStates.Gone;
                                    break;
                                case INVISIBLE:
                                    ((Button)view).Visibility = ViewStates.Invisible;
                                    break;
                            }
                            break;
                        case CLICK:
                            // A non-empty value is a method name to call after dismissing; an
                            // empty one such as "Click:" only dismisses. Binding the same layout
                            // twice would add a second handler to a reused view, but each launch
                            // inflates new views.
                            if (!string.IsNullOrEmpty(content.Value))
                            {
                                ((Button)view).Click += (b, c) =>
                                {
                                    DismissCustomDialog();
                                    InvokeSpecMethod(content.Value);
                                };
                            }
                            else
                            {
                                ((Button)view).Click += (b, c) =>
                                {
                                    DismissCustomDialog();
                                };
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// if the call back method or specific methods are assigned then they are invoked when the Dialog is closed
        /// </summary>
        public void InvokeSpecMethod(string methodName)
        {
            // Only a NavigationDrawerFragment target is supported; the name must match a public
            // parameterless instance method, otherwise mi is null and Invoke throws.
            if (specClass != null && specClass is NavigationDrawerFragment)
            {
                MethodInfo mi = typeof(NavigationDrawerFragment).GetMethod(methodName);
                mi.Invoke(specClass, null);
            }
            // After the Click handler's own dismissal mDialog is already null, so this call does
            // nothing there.
            DismissCustomDialog();
        }
        /// <summary>
        /// Format the string in the contentDesc as KeyValue pair using GetKeyVal() and FormatKeyVal().
        /// </summary>
        public Dictionary<string, string> FormatString(string value)
        {
            Dictionary<string, string> keyValuePair = new Dictionary<string, string>();
            // Empty input skips parsing, so views without a description get an empty dictionary.
            if (!string.IsNullOrEmpty(value))
            {
                keyValuePair = GetKeyVal(value);
                keyValuePair = FormatKeyVal(keyValuePair);
            }
            return keyValuePair;
        }

        /// <summary>
        /// Separate the keys and Values
        /// </summary>
        public Dictionary<string, string> GetKeyVal(string value)
        {
            Dictionary<string, string> keyValuePair = new Dictionary<string, string>();
            char[] fseparator = { ';' };
            // Pairs are split on ';' and then on ':'. Each segment needs a ':', so a trailing ';'
            // or a missing colon makes keyVal[1] throw. A repeated key makes Add throw, and
            // anything after a second ':' in a segment is dropped.
            var sepString = value.Split(fseparator);
            char[] ssperator = { ':' };
            for (int i = 0; i < sepString.Length; i++)
            {
                var keyVal = sepString[i].Split(ssperator);
                keyValuePair.Add(keyVal[0], keyVal[1]);
            }
            return keyValuePair;
        }
        /// <summary>
        /// Format the String for "Text" section it should be in slash and not in ':'
        /// </summary>
        public Dictionary<string, string> FormatKeyVal(Dictionary<string, string> dictionary)
        {
            // The keys are copied to a list first because the loop assigns into the dictionary
            // while walking it.
            var keys = dictionary.Keys.ToList();

            foreach (var key in keys)
            {
                var val = dictionary[key];
                if (TEXT == key && val.Contains("/"))
                {
                    char[] lseparator = { '/' };
                    var lsepString = val.Split(lseparator);
                    // For "Text:@string/ok" the value "@string/ok" splits into "@string" and "ok",
                    // and "ok" is looked up as a string resource of this package. An unknown name
                    // gives 0, and GetString then throws.
                    var resource = mContext.Resources.GetIdentifier(lsepString[1], STRING, mContext.PackageName);
                    dictionary[key] = mContext.Resources.GetString(resource);
                }
            }
            return dictionary;
        }
        /// <summary>
        /// Dismiss the CustomDialog when the Dialog is showing and when the context is not finishing or destroyed
        /// </summary>
        private void DismissCustomDialog()
        {
            try
            {
                // Dismiss is only tried while the Java peer exists, the dialog is showing and the
                // activity is still alive, because dismissing after the window is gone raises an
                // error.
                if (mDialog != null && mDialog.HasPeerConnection() && mDialog.IsShowing && mContext != null
                    && !mContext.IsFinishing && !mContext.IsDestroyed)
                    mDialog.Dismiss();

            }
            catch (IllegalArgumentException e)
            {
                // The exception is logged and swallowed, so a failed dismissal does not crash the
                // click handler.
                Logger.Error("Exception", () => $"Message: {e.Message}\n Stacktrace: {e.StackTrace} at time {TimeProvider.GetCurrentTime()}");
            }
            finally
            {
                // Runs on every path, so one dialog instance is dismissed at most once and a new
                // launch is needed to show it again.
                mDialog = null;
            }

        }

        internal void InvokeSpecMethod(object returnToHomeActivity)
        {
        }
    }

}
