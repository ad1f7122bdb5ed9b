/*
 * Shows checkout result summaries in a RecyclerView as repeating pages: a block of small cards
 * laid out two per row and two per column, then one full-size card per item. The list's items
 * repeat along the adapter positions, and each position's view type and span come from its place
 * in that cycle. A starting jump puts the view in the middle of the repeated positions, and a
 * scroll listener snaps each horizontal swipe to a page and reports the page index through
 * ScrollEventHandler. Each card shows a ring graph of passed, failed and unable percentages.
 * Autofit text views in a card shrink together through the holder's text-size listener, which
 * binding adds and recycling removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.Constraints;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Grantland.Widget;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Android.Content.PM;

namespace Honeywell.CpOpen.Tool.ICS.Android.Adapter
{
	public class OverviewAdapter : RecyclerView.Adapter
	{
		#region Private Constants

		/// <summary>
		/// When the overview_infinite_flag resource is false, this many positions are reported, so
		/// the item list repeats along them.
		/// </summary>
		private const int INFINITE_ITEMS_COUNT = 96;
		private const int OVERVIEW_ITEM_MARGIN = 10;
		private const int FULL_ITEM_TYPE_MARGIN = 40;
		private const int INFO_TOP_LAYOUT_MARGIN = 8;
		private const int INFO_SIDE_LAYOUT_MARGIN = 16;
		private const int OVERVIEW_ITEM_MARGIN_2 = 5;
		private const int DEFAULT_RECYCLER_VIEW_SELECTED_POSITION = -1;

		#endregion

		#region Private Properties

		/// <summary>
		/// Pixel values converted from the dp constants once in the constructor, using the screen
		/// density. For example, 10 dp at density 2.0 gives 20 px.
		/// </summary>
		private int overview_dip_margin;
		private int overview_dip_margin2;
		private int full_item_margin;
		private int info_top_margin;
		private int info_side_margin;
		/// <summary>
		/// Pixel size read from a dimension resource, used both for grid stat text and to restore
		/// text that autofit shrank.
		/// </summary>
		private float _defaultTextSize;

		#endregion

		#region Events

		/// <summary>
		/// Raised after each snapped swipe with a null sender. The argument is 0 for the small-card
		/// page, or 1 to n for the full card of the n-th repeated slot.
		/// </summary>
		public EventHandler<EventArgs<int>> ScrollEventHandler;

		#endregion

		#region Private Fields

		private readonly Activity _context;
		private List<OverviewItemViewModel> _overviewItems;
		private RecyclerView _parent;
		private Typeface _typeBook;
		private Typeface _typeMedium;
		private Typeface _typeBold;
		/// <summary>
		/// Arms a single jump to the start page. ScrollToFourItemsOverviewPage clears it, and
		/// SetDefaultStartPage sets it again.
		/// </summary>
		private bool _needToScrollToStart = true;

		#endregion

		#region Public Constructors

		public OverviewAdapter(Activity context)
		{
			_context = context;

			//Create a typeface object for each defined typeface class
			var typefaceProvider = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC.InversionOfControlWrapper.GetInstance().Create<TypefaceProvider>();

			_typeBook = typefaceProvider.GetBookFontPath();
			_typeMedium = typefaceProvider.GetMediumFontPath();
			_typeBold = typefaceProvider.GetBoldFontPath();

			_overviewItems = new List<OverviewItemViewModel>();
			overview_dip_margin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, OVERVIEW_ITEM_MARGIN, _context.Resources.DisplayMetrics);
			overview_dip_margin2 = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, OVERVIEW_ITEM_MARGIN_2, _context.Resources.DisplayMetrics);
			info_top_margin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, INFO_TOP_LAYOUT_MARGIN, _context.Resources.DisplayMetrics);
			info_side_margin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, INFO_SIDE_LAYOUT_MARGIN, _context.Resources.DisplayMetrics);
			full_item_margin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, FULL_ITEM_TYPE_MARGIN, _context.Resources.DisplayMetrics);
			_defaultTextSize = _context.Resources.GetDimension(Resource.Dimension.overviewPercentNumberTextSize);
		}
		#endregion

		#region Private Enums

		private enum OverviewItemType
		{
			Grid,
			Full
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Replaces the list, redraws, and jumps to the start page if a jump is armed and the
		/// adapter is already attached.
		/// </summary>
		public void SetOverviewData(List<OverviewItemViewModel> overviewItems)
		{
			_overviewItems = overviewItems;
			NotifyDataSetChanged();
			ScrollToFourItemsOverviewPage();
		}

		/// <summary>
		/// Only sets the flag. The jump happens on the next SetOverviewData or attach.
		/// </summary>
		public void SetDefaultStartPage()
		{
			_needToScrollToStart = true;
		}

		#endregion

		#region Overridden Methods

		/// <summary>
		/// Returns 0 for a null or empty list, which keeps RecyclerView from binding.
		/// OnBindViewHolder and GetItemViewType divide by the list count and need that guard.
		/// </summary>
		public override int ItemCount
		{
			get
			{
				if (_overviewItems != null && _overviewItems.Count > 0)
				{
					// A true flag gives one position per item. A false flag gives 96 positions
					// that repeat the items.
					return (_context.Resources.GetBoolean(Resource.Boolean.overview_infinite_flag)) ? _overviewItems.Count() : INFINITE_ITEMS_COUNT;
				}
				return 0;
			}
		}

		/// <summary>
		/// Positions cycle in blocks of 2n for n items: the first n positions are Grid and the next
		/// n are Full. With 4 items, positions 0 to 3 are Grid, 4 to 7 Full, 8 to 11 Grid again.
		/// </summary>
		public override int GetItemViewType(int position)
		{
			if (position % (_overviewItems.Count * 2) < _overviewItems.Count)
			{
				return (int)OverviewItemType.Grid;
			}

			return (int)OverviewItemType.Full;

		}

		/// <summary>
		/// Installs the span lookup so Full cards take two spans. It keeps the RecyclerView for
		/// sizing and scrolling, then tries the start-page jump in case the data arrived before
		/// attach.
		/// </summary>
		public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
		{
			base.OnAttachedToRecyclerView(recyclerView);
			var overviewSpanSizeLookup = new OverviewSpanSizeLookup(this);

			var layoutManager = recyclerView.GetLayoutManager() as GridLayoutManager;
			layoutManager?.SetSpanSizeLookup(overviewSpanSizeLookup);

			_parent = recyclerView;
			_parent.AddOnScrollListener(new OverviewScrollListener());
			ScrollToFourItemsOverviewPage();
		}

		/// <summary>
		/// Runs at most once per arming. It needs both an attached RecyclerView and items, which is
		/// why both SetOverviewData and attach call it.
		/// </summary>
		private void ScrollToFourItemsOverviewPage()
		{
			if (_needToScrollToStart && _parent != null && ItemCount > 0)
			{
				_needToScrollToStart = false;

				var layoutManager = _parent.GetLayoutManager() as GridLayoutManager;
				if (layoutManager != null)
				{
					// Returns -1 while nothing is laid out yet, which matches
					// DEFAULT_RECYCLER_VIEW_SELECTED_POSITION.
					int? centralPosition =
						(layoutManager)?.FindFirstVisibleItemPosition();

					//on first load  not visible first item
					if (centralPosition == DEFAULT_RECYCLER_VIEW_SELECTED_POSITION)
					{
						// Nothing is visible yet, so it jumps straight to the middle with no
						// animation.
						_parent.ScrollToPosition(GetFourItemsOverviewScreenFirstItem());
					}    // right scrolling
					else if (centralPosition < GetFourItemsOverviewScreenFirstItem())
					{
						// The view is before the middle. It jumps to the block's last small card
						// and animates back to the first, which gives a visible slide into the
						// page.
						_parent.ScrollToPosition(GetFourItemsOverviewScreenLastItem());
						_parent.SmoothScrollToPosition(GetFourItemsOverviewScreenFirstItem());
					}
					else
					{
						// The view is at or past the middle. It jumps to the middle and animates
						// toward the block's last small card.
						_parent.ScrollToPosition(ItemCount / 2);
						_parent.SmoothScrollToPosition(GetFourItemsOverviewScreenLastItem());
					}
				}
				else
				{
					_parent.ScrollToPosition(GetFourItemsOverviewScreenFirstItem());
				}
			}
		}

		/// <summary>
		/// With 96 positions and 4 items this gives 48. Because 48 is a multiple of 8 (2n), it is
		/// the first position of a Grid block.
		/// </summary>
		private int GetFourItemsOverviewScreenFirstItem()
		{
			return ItemCount / 2;
		}

		/// <summary>
		/// With 96 positions and 4 items this gives 48 + 4 - 1 = 51, the last small card of that
		/// middle block.
		/// </summary>
		private int GetFourItemsOverviewScreenLastItem()
		{
			return (ItemCount / 2) + _overviewItems.Count - 1;
		}

		/// <summary>
		/// Removes the listeners that OnBindViewHolder added, so they don't pile up across rebinds.
		/// It also restores the default size that OnTextSizeChange may have shrunk.
		/// </summary>
		public override void OnViewRecycled(Java.Lang.Object holder)
		{
			base.OnViewRecycled(holder);

			var overviewHolder = holder as OverviewHolder;
			if (overviewHolder != null)
			{
				overviewHolder.PassedPercent.AutofitHelper.RemoveOnTextSizeChangeListener(overviewHolder);
				overviewHolder.FailedPercent.AutofitHelper.RemoveOnTextSizeChangeListener(overviewHolder);
				overviewHolder.UnablePercent.AutofitHelper.RemoveOnTextSizeChangeListener(overviewHolder);
				overviewHolder.NotTestedPercent.AutofitHelper.RemoveOnTextSizeChangeListener(overviewHolder);

				overviewHolder.PassedPercent.SetTextSize(ComplexUnitType.Px, _defaultTextSize);
				overviewHolder.FailedPercent.SetTextSize(ComplexUnitType.Px, _defaultTextSize);
				overviewHolder.UnablePercent.SetTextSize(ComplexUnitType.Px, _defaultTextSize);
				overviewHolder.NotTestedPercent.SetTextSize(ComplexUnitType.Px, _defaultTextSize);
			}
		}


		/// <summary>
		/// Picks the item for the position, fills texts and the ring graph, then sizes the card and
		/// its inner layouts by view type.
		/// </summary>
		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			// Safe only because ItemCount is 0 for an empty list, so this is never reached with a
			// zero count.
			int positionInAdapter = position % _overviewItems.Count;
			OverviewItemViewModel model = null;

			var passedArray = new float[4];

			if (_overviewItems != null && _overviewItems.Count > 0 && _overviewItems.Count > positionInAdapter)
			{
				// Swaps offsets 1 and 2 of each block. The margin rules treat offsets 0 and 2 as
				// the top row and 0 and 1 as the left column, so cells fill column by column. With
				// 4 items, offsets 0 to 3 show items 0, 2, 1, 3, and the cards read left to right,
				// top to bottom.
				if (position % (_overviewItems.Count * 2) == 1)
					model = _overviewItems[positionInAdapter + 1];
				else if (position % (_overviewItems.Count * 2) == 2)
					model = _overviewItems[positionInAdapter - 1];
				else
					model = _overviewItems[positionInAdapter];
			}

			if (model == null || holder == null || !(holder is OverviewHolder))
			{
				return;
			}

			var overviewHolder = holder as OverviewHolder;

			// Install checkouts show only the install summary. Invisible keeps the hidden stat
			// rows' space, so card height does not change.
			if (model.CheckoutName == CheckoutType.Install)
			{
				overviewHolder.InstallCheckoutLL.Visibility = ViewStates.Visible;
				overviewHolder.PassedLL.Visibility = ViewStates.Invisible;
				overviewHolder.FailedLL.Visibility = ViewStates.Invisible;
				overviewHolder.UnableLL.Visibility = ViewStates.Invisible;
				overviewHolder.NotTestedLL.Visibility = ViewStates.Invisible;
			}
			else
			{
				overviewHolder.PassedLL.Visibility = ViewStates.Visible;
				overviewHolder.FailedLL.Visibility = ViewStates.Visible;
				overviewHolder.UnableLL.Visibility = ViewStates.Visible;
				overviewHolder.NotTestedLL.Visibility = ViewStates.Visible;
				overviewHolder.InstallCheckoutLL.Visibility = ViewStates.Invisible;
			}

			overviewHolder.CheckoutPercent.Text = model.Passed.ToString();
			// Converts percentages to degrees for the ring graph: index 0 passed, 1 failed, 2
			// unable, 3 the rest. For example, 50, 25 and 10 percent give 180, 90, 36 and 54
			// degrees.
			passedArray[0] = ((model.Passed / 100f) * 360);
			passedArray[2] = ((model.UnableToTest / 100f) * 360);
			passedArray[1] = ((model.Failed / 100f) * 360);
			// Not-tested is never read here. Its arc is whatever is left of 360 degrees.
			passedArray[3] = 360f - (passedArray[0] + passedArray[1] + passedArray[2]);

			// Replaces the graph from the previous bind, including the placeholder the holder
			// created.
			overviewHolder.CheckoutProgress.RemoveAllViews();
			overviewHolder.CheckoutProgress.AddView(new GraphView(_context, passedArray));
			overviewHolder.InstallPercent.Text = string.Format(_context.GetString(Resource.String.passed_title_paper), model.Passed.ToString());
			overviewHolder.PassedPercent.Text = string.Format(_context.GetString(Resource.String.passedPercent), model.Passed.ToString());
			overviewHolder.FailedPercent.Text = string.Format(_context.GetString(Resource.String.failedPercent), model.Failed.ToString());
			overviewHolder.UnablePercent.Text = string.Format(_context.GetString(Resource.String.unable_title_paper), model.UnableToTest.ToString());
			overviewHolder.NotTestedPercent.Text = string.Format(_context.GetString(Resource.String.notTestedPercent), model.NotTested.ToString());

			// OnViewRecycled removes these again, so each holder carries one registration per view
			// at a time.
			overviewHolder.PassedPercent.AutofitHelper.AddOnTextSizeChangeListener(overviewHolder);
			overviewHolder.FailedPercent.AutofitHelper.AddOnTextSizeChangeListener(overviewHolder);
			overviewHolder.UnablePercent.AutofitHelper.AddOnTextSizeChangeListener(overviewHolder);
			overviewHolder.NotTestedPercent.AutofitHelper.AddOnTextSizeChangeListener(overviewHolder);

			switch (model.CheckoutName)
			{
				case CheckoutType.AbsoluteBurner:
					overviewHolder.CheckoutName.Text = _context.GetString(Resource.String.title_fsg);
					break;
				case CheckoutType.Install:
					overviewHolder.CheckoutName.Text = _context.GetString(Resource.String.title_install_checkout);
					break;
				case CheckoutType.Process:
					overviewHolder.CheckoutName.Text = _context.GetString(Resource.String.title_process_checkout);
					break;
				case CheckoutType.Valve:
					overviewHolder.CheckoutName.Text = _context.GetString(Resource.String.title_valve_checkout);
					break;
				// Spare sets no name, so the text already in the view stays.
				case CheckoutType.Spare:
					break;
			}

			var layoutParams = holder.ItemView.LayoutParameters as GridLayoutManager.LayoutParams;
			var progressParams = overviewHolder.ProgressLayout.LayoutParameters as LinearLayout.LayoutParams;
			var infoParams = overviewHolder.InfoLayout.LayoutParameters as LinearLayout.LayoutParams;

			//check item type
			if (holder.ItemViewType == (int)OverviewItemType.Grid)
			{
				// The outer edges get the 10 dp margin and inner edges get 5 dp, so two
				// neighbouring cards leave 5 + 5 = 10 dp between them. Offset 0 gets 10 dp on top
				// and left and 5 dp on bottom and right.
				layoutParams.BottomMargin = (positionInAdapter % 2 > 0) ? overview_dip_margin : overview_dip_margin2;
				layoutParams.TopMargin = (positionInAdapter % 2 == 0) ? overview_dip_margin : overview_dip_margin2;
				layoutParams.LeftMargin = (positionInAdapter < 2) ? overview_dip_margin : overview_dip_margin2;
				layoutParams.RightMargin = (positionInAdapter > 1) ? overview_dip_margin : overview_dip_margin2;

				// Each small card takes half the RecyclerView's width and height minus its own
				// margins, so four cards fill one screen.
				layoutParams.Width = _parent.Width / 2 - layoutParams.LeftMargin - layoutParams.RightMargin; ;
				layoutParams.Height = _parent.Height / 2 - layoutParams.TopMargin - layoutParams.BottomMargin;

				progressParams.RightMargin = progressParams.LeftMargin = 0;
				progressParams.TopMargin = info_top_margin;

				infoParams.LeftMargin = infoParams.RightMargin = infoParams.TopMargin = infoParams.BottomMargin = 0;

				overviewHolder.CompletedLabel.SetTextSize(ComplexUnitType.Px, _context.Resources.GetDimension(Resource.Dimension.overviewPercentNumberTextSize));
				overviewHolder.PercentChar.SetTextSize(ComplexUnitType.Px, _context.Resources.GetDimension(Resource.Dimension.overviewPercentCharTextSize));
				overviewHolder.CheckoutPercent.SetTextSize(ComplexUnitType.Px, _context.Resources.GetDimension(Resource.Dimension.overviewCheckoutPercentTextSize));
				overviewHolder.InstallPercent.SetTextSize(ComplexUnitType.Px, _defaultTextSize);
				overviewHolder.PassedPercent.SetTextSize(ComplexUnitType.Px, _defaultTextSize);
				overviewHolder.FailedPercent.SetTextSize(ComplexUnitType.Px, _defaultTextSize);
				overviewHolder.UnablePercent.SetTextSize(ComplexUnitType.Px, _defaultTextSize);
				overviewHolder.NotTestedPercent.SetTextSize(ComplexUnitType.Px, _defaultTextSize);
				overviewHolder.CheckoutName.SetTextSize(ComplexUnitType.Px, _context.Resources.GetDimension(Resource.Dimension.overview_checkout_name_textsize));

			}
			else
			{
				// A Full card gets 10 dp on every side and fills the whole RecyclerView, which
				// matches its two spans in OverviewSpanSizeLookup.
				layoutParams.LeftMargin = layoutParams.RightMargin = layoutParams.TopMargin = layoutParams.BottomMargin = overview_dip_margin;
				layoutParams.Width = _parent.Width - layoutParams.LeftMargin - layoutParams.RightMargin;
				layoutParams.Height = _parent.Height - layoutParams.TopMargin - layoutParams.BottomMargin;

				progressParams.TopMargin = progressParams.RightMargin = progressParams.LeftMargin = full_item_margin;

				infoParams.BottomMargin = full_item_margin;
				infoParams.TopMargin = info_top_margin; ;
				infoParams.RightMargin = infoParams.LeftMargin = info_side_margin;

				overviewHolder.CompletedLabel.SetTextSize(ComplexUnitType.Px, _context.Resources.GetDimension(Resource.Dimension.overview_2_per_row_Percent_Number_Text_Size));
				overviewHolder.PercentChar.SetTextSize(ComplexUnitType.Px, _context.Resources.GetDimension(Resource.Dimension.overview_2_per_row_Percent_Number_Text_Size));
				overviewHolder.CheckoutPercent.SetTextSize(ComplexUnitType.Px, _context.Resources.GetDimension(Resource.Dimension.overview_2_per_row_checkout_Percent_Text_Size));

				var textsize = _context.Resources.GetDimension(Resource.Dimension.overview_2_per_row_stats_textsize);
				overviewHolder.InstallPercent.SetTextSize(ComplexUnitType.Px, textsize);
				overviewHolder.PassedPercent.SetTextSize(ComplexUnitType.Px, textsize);
				overviewHolder.FailedPercent.SetTextSize(ComplexUnitType.Px, textsize);
				overviewHolder.UnablePercent.SetTextSize(ComplexUnitType.Px, textsize);
				overviewHolder.NotTestedPercent.SetTextSize(ComplexUnitType.Px, textsize);
				overviewHolder.CheckoutName.SetTextSize(ComplexUnitType.Px, textsize);
			}

			// The parameter objects were changed in place, and assigning them back makes the views
			// take the new margins and sizes.
			holder.ItemView.LayoutParameters = layoutParams;
			overviewHolder.ProgressLayout.LayoutParameters = progressParams;
			overviewHolder.InfoLayout.LayoutParameters = infoParams;

		}

		/// <summary>
		/// Every view type inflates the same layout. OnBindViewHolder then sets sizes and margins
		/// per type.
		/// </summary>
		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			var itemView =
				LayoutInflater.From(parent.Context).Inflate(Resource.Layout.overview_list_item, parent, false);

			return new OverviewHolder(itemView);
		}

		#endregion

		#region Nested types

		/// <summary>
		/// Asks the adapter for the view type of each position: Grid takes one span and Full takes
		/// two.
		/// </summary>
		private class OverviewSpanSizeLookup : GridLayoutManager.SpanSizeLookup
		{
			private readonly RecyclerView.Adapter _adapter;

			public OverviewSpanSizeLookup(RecyclerView.Adapter adapter)
			{
				_adapter = adapter;
			}

			public override int GetSpanSize(int position)
			{
				return _adapter.GetItemViewType(position) == (int)OverviewItemType.Grid ? 1 : 2;
			}
		}

		/// <summary>
		/// Snaps the list after a user drag and reports which page it stopped on. Programmatic
		/// scrolls are ignored because tracking starts only on a drag.
		/// </summary>
		private class OverviewScrollListener : RecyclerView.OnScrollListener
		{
			#region Private constants

			/// <summary>
			/// A drag longer than a quarter of the RecyclerView's width counts as a move to the
			/// next page.
			/// </summary>
			private const double SCROLL_THRESHOLD_MULTIPLIER = 0.25;

			#endregion

			#region Private fields

			/// <summary>
			/// Set when a drag starts and cleared once the gesture's snap is handled. While it is
			/// set, OnScrolled adds up horizontal movement in _scrollValue.
			/// </summary>
			private bool _scrolling;
			private int _scrollValue;

			#endregion

			#region Overriden Methods

			public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
			{
				base.OnScrollStateChanged(recyclerView, newState);
				var adapter = recyclerView.GetAdapter() as OverviewAdapter;

				if (adapter != null)
				{
					var overviewItemsCount = adapter._overviewItems.Count;
					if (overviewItemsCount == 0)
					{
						return;
					}

					// The |= keeps the flag set through the settling that follows a drag.
					_scrolling |= newState == RecyclerView.ScrollStateDragging;

					if (newState == RecyclerView.ScrollStateIdle || newState == RecyclerView.ScrollStateSettling)
					{
						if (_scrolling)
						{
							_scrolling = false;
							int currentItem = 0;
							var threshold = recyclerView.Width * SCROLL_THRESHOLD_MULTIPLIER;

							var layoutManager = recyclerView.GetLayoutManager() as GridLayoutManager;
							if (layoutManager != null)
							{
								// A forward drag past the threshold, or a short backward drag,
								// snaps to the last visible position. Anything else snaps to the
								// first.
								if ((_scrollValue > 0 && _scrollValue > threshold) ||
									(_scrollValue < 0 && -_scrollValue < threshold))
								{
									currentItem = layoutManager.FindLastVisibleItemPosition();
									// Within a block, offset 1 is moved on to offset 2 when going
									// forward, and offset 2 back to offset 1 below.
									if (currentItem % (overviewItemsCount * 2) == 1)
									{
										currentItem++;
									}
								}
								else
								{
									currentItem = layoutManager.FindFirstVisibleItemPosition();
									if (currentItem % (overviewItemsCount * 2) == 2)
									{ 
										currentItem--;
									}
								}
							}

							// If the layout manager is not a GridLayoutManager, currentItem stays
							// 0 and the list scrolls to the start.
							recyclerView.SmoothScrollToPosition(currentItem);

							// Grid positions give 0. A Full position gives its offset minus n - 1,
							// so with 4 items offsets 4 to 7 give 1 to 4.
							var position = (currentItem % (overviewItemsCount * 2) < overviewItemsCount)
								? 0
								: currentItem % (overviewItemsCount * 2) - (overviewItemsCount - 1);

							adapter.ScrollEventHandler?.Invoke(null, new EventArgs<int>(position));

							// Reset so the next drag measures from zero.
							_scrollValue = 0;
						}
					}
				}
			}

			public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
			{
				base.OnScrolled(recyclerView, dx, dy);

				if (_scrolling)
				{
					_scrollValue += dx;
				}
			}

			#endregion
		}

		/// <summary>
		/// Holds one card's views. It also listens to its four autofit views so they share the
		/// smallest size any of them reaches.
		/// </summary>
		private class OverviewHolder : RecyclerView.ViewHolder, AutofitHelper.IOnTextSizeChangeListener
		{
			public ConstraintLayout ProgressLayout { get; set; }
			public ConstraintLayout InfoLayout { get; set; }
			public LinearLayout CheckoutProgress { get; set; }
			public LinearLayout PassedLL { get; set; }
			public LinearLayout FailedLL { get; set; }
			public LinearLayout UnableLL { get; set; }
			public LinearLayout NotTestedLL { get; set; }
			public LinearLayout InstallCheckoutLL { get; set; }
			public TextView CheckoutName { get; set; }
			public TextView CheckoutPercent { get; set; }
			public TextView InstallPercent { get; set; }
			public TextView CompletedLabel { get; set; }
			public TextView PercentChar { get; set; }
			public AutofitTextView PassedPercent { get; set; }
			public AutofitTextView FailedPercent { get; set; }
			public AutofitTextView UnablePercent { get; set; }
			public AutofitTextView NotTestedPercent { get; set; }
			public GraphView GraphView { get; set; }
			/// <summary>
			/// Placeholder arcs for the first graph: the whole circle is the remainder slot until
			/// the first bind replaces it.
			/// </summary>
			float[] values = { 0f, 0f, 0f, 360f };

			public OverviewHolder(View itemView) : base(itemView)
			{
				ProgressLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.clOverviewLeft);
				InfoLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.clOverviewRight);
				CompletedLabel = itemView.FindViewById<TextView>(Resource.Id.tvCompleted);
				PercentChar = itemView.FindViewById<TextView>(Resource.Id.tvPercent);
				CheckoutName = itemView.FindViewById<TextView>(Resource.Id.tvCheckoutName);
				CheckoutPercent = itemView.FindViewById<TextView>(Resource.Id.tvCheckoutPercentage);
				CheckoutProgress = itemView.FindViewById<LinearLayout>(Resource.Id.llOverviewCheckoutProgress);
				// Uses the application context because no activity is available here.
				// OnBindViewHolder removes this graph on bind.
				GraphView = new GraphView(global::Android.App.Application.Context, values);
				CheckoutProgress.AddView(GraphView);
				PassedLL = itemView.FindViewById<LinearLayout>(Resource.Id.llOverviewPassedProgress);
				FailedLL = itemView.FindViewById<LinearLayout>(Resource.Id.llOverviewFailedProgress);
				NotTestedLL = itemView.FindViewById<LinearLayout>(Resource.Id.llOverviewNotTestedProgress);
				UnableLL = itemView.FindViewById<LinearLayout>(Resource.Id.llOverviewUnableProgress);
				InstallCheckoutLL = itemView.FindViewById<LinearLayout>(Resource.Id.llOverviewInstallCheckoutProgress);
				InstallPercent = itemView.FindViewById<TextView>(Resource.Id.tvInstallPercent);
				PassedPercent = itemView.FindViewById<AutofitTextView>(Resource.Id.tvOverviewPassedPercent);
				FailedPercent = itemView.FindViewById<AutofitTextView>(Resource.Id.tvOverviewFailedPercent);
				UnablePercent = itemView.FindViewById<AutofitTextView>(Resource.Id.tvOverviewUnablePercent);
				NotTestedPercent = itemView.FindViewById<AutofitTextView>(Resource.Id.tvOverviewNotTestedPercent);
				// Fonts are set once when the holder is created, so rebinding never changes them.
				var typefaceProvider = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC.InversionOfControlWrapper.GetInstance().Create<TypefaceProvider>();
				var BookFontPath = typefaceProvider.GetBookFontPath();
				var MediumFontPath = typefaceProvider.GetMediumFontPath();
				var BoldFontPath = typefaceProvider.GetBoldFontPath();
				CheckoutName.Typeface = BoldFontPath;
				CheckoutPercent.Typeface = BoldFontPath;
				InstallPercent.Typeface = MediumFontPath;
				PassedPercent.Typeface = MediumFontPath;
				FailedPercent.Typeface = MediumFontPath;
				UnablePercent.Typeface = MediumFontPath;
				NotTestedPercent.Typeface = MediumFontPath;
			}

			/// <summary>
			/// Called when any of the four autofit views changes size. Views larger than the new
			/// size shrink to match, and smaller ones stay, so the shared size only ever decreases
			/// until OnViewRecycled restores the default.
			/// </summary>
			public void OnTextSizeChange(float textSize, float oldTextSize)
			{
				if (PassedPercent.TextSize > textSize)
				{
					PassedPercent.SetTextSize(ComplexUnitType.Px, textSize);
				}
				if (FailedPercent.TextSize > textSize)
				{
					FailedPercent.SetTextSize(ComplexUnitType.Px, textSize);
				}
				if (UnablePercent.TextSize > textSize)
				{
					UnablePercent.SetTextSize(ComplexUnitType.Px, textSize);
				}
				if (NotTestedPercent.TextSize > textSize)
				{
					NotTestedPercent.SetTextSize(ComplexUnitType.Px, textSize);
				}
			}
		}

		#endregion
	}
}
