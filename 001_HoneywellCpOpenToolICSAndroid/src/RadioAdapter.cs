/*
 * Shows a single-choice list of reasons, where each row holds a radio button and a comment field.
 * The comment field is visible only for the item whose IsEnabled flag is set. Clicking a row's
 * button sets IsEnabled on that item alone and redraws the list. GetView then checks that button,
 * shows its field and records the position in _currentlySelectedItemPosition. That shared position
 * is what SelectedItem returns and where HandleReasonComment stores text after the keyboard's Done
 * action.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class RadioAdapter : BaseAdapter<RadioModel>
    {
        /// <summary>
        /// This starts at 0, so until a row with IsEnabled is bound, SelectedItem returns the first
        /// item whenever the list is not empty.
        /// </summary>
        private int _currentlySelectedItemPosition;
       
        readonly Activity mContext;
        private List<RadioModel> mArrayList;


        public RadioAdapter(Activity activity, List<RadioModel> arrayList)
        {            
            mArrayList = arrayList;
            mContext = activity;
        }


        public void SetIsEnabledAtPosition(int i, bool isEnabled)
        {
        }

        public RadioModel SelectedItem
        {
            get
            {
                // With three items, only positions 0 to 2 give an item; any other value returns
                // null.
                if (this._currentlySelectedItemPosition >= 0 && this._currentlySelectedItemPosition < this.mArrayList.Count)
                {
                    return this.mArrayList[this._currentlySelectedItemPosition];
                }
                return null;
            }
        }


        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count => mArrayList.Count;


        public override RadioModel this[int position] => mArrayList[position];

        public override View GetView(int position, View convertView, ViewGroup parent)
        {       
            var view = convertView;

            RadioViewHolder holder;
            if (view == null) // no view to re-use, create new
            {
                holder = new RadioViewHolder();
                view = mContext.LayoutInflater.Inflate(Resource.Layout.radio_list_item, null);

                holder.mRadioButton = view.FindViewById<RadioButton>(Resource.Id.radio_button);
                holder.mRadioEditText = view.FindViewById<EditText>(Resource.Id.edittext_reason);

                view.Tag = holder;
            }
            else
            {
                holder = view.Tag as RadioViewHolder;
            }

            //Fill in your items
            if (mArrayList != null && mArrayList.Count > 0)
            {
                holder.mRadioButton.Text = mArrayList[position].ReasonDescription;
                // The comment is rewritten from the model on every bind, so text typed without
                // pressing Done is replaced when the row is redrawn.
                holder.mRadioEditText.Text = mArrayList[position].Comment;

                if (null != mArrayList[position] && null != holder)
                {
                    if (mArrayList[position].IsEnabled)
                    {
                        holder.mRadioEditText.Visibility = ViewStates.Visible;
                        holder.mRadioButton.Checked = true;
                        _currentlySelectedItemPosition = position;
                    }
                    else
                    {
                        holder.mRadioButton.Checked = false;
                        holder.mRadioEditText.Visibility = ViewStates.Gone;
                    }
                }

                // The row's previous click handler is removed before a new one is added, so a
                // recycled row only reacts for its current position.
                holder.mRadioButton.Click -= holder.ClickHandler;
                holder.ClickHandler = (sender, events) =>
                {
                    _currentlySelectedItemPosition = position;
                    for (int i = 0; i < this.Count; i++)
                    {
                        // For example, with three items and row 2 clicked, the flags become false,
                        // false, true, and the redraw that follows checks only row 2.
                        this.mArrayList[i].IsEnabled = position == i;
                    }
                    NotifyDataSetChanged();
                };
                holder.mRadioButton.Click += holder.ClickHandler;

                // EditText Comment Handling
                holder.mRadioEditText.EditorAction -= HandleReasonComment;
                // Removing the same method before adding it keeps exactly one subscription even
                // when the EditText is recycled across binds.
                holder.mRadioEditText.EditorAction += HandleReasonComment;
            }

            //Finally return the view
            return view;
        }

        /// <summary>
        /// Acts only on the Done action and ignores other editor actions. It stores the text on the
        /// item at _currentlySelectedItemPosition, not on the row whose field raised the event.
        /// </summary>
        private void HandleReasonComment(object sender, TextView.EditorActionEventArgs e)
        {
            EditText editText = sender as EditText;

            InputMethodManager imm = (InputMethodManager)mContext.GetSystemService(Context.InputMethodService);

            if (e.ActionId == ImeAction.Done)
            {
                imm.HideSoftInputFromWindow(editText.WindowToken, HideSoftInputFlags.None);
                var listItem = this.mArrayList[_currentlySelectedItemPosition];
                EditText et = sender as EditText;
                if (et !=null)
                {
                    listItem.Comment  = et.Text;
                }               
            }
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in the view's Tag, and also keeps the
        /// current click delegate so it can be removed later.
        /// </summary>
        private class RadioViewHolder : Java.Lang.Object
        {

            public RadioButton mRadioButton { get; set; }
            public EditText mRadioEditText { get; set; }
            public EventHandler ClickHandler { get; set; }

        }
    }
}
