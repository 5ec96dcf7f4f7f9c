/*
 * Lays out a two-sided table control in which each side has an items table and a completion table
 * inside a grid row that is sized either Auto or by star. Size-change, thumb-drag and visibility
 * events feed CalculateHeight, which measures each side and sets the isLeftSizeAuto and
 * isRightSizeAuto flags; SetRowDefinitionHeight then applies them. A one-second timer and changes
 * in scroll-bar visibility reapply those flags without remeasuring. InitScrollviewer must succeed
 * before any measuring happens: it finds each side's ScrollViewers and links them so horizontal
 * scrolling stays in step. Unloading undoes that wiring so a later load starts fresh, and Dispose
 * stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
    /// <summary>
    /// Interaktionslogik für TableShapeLineControlLineShape.xaml
    /// </summary>
    public sealed partial class TableShapeLineControlLineShape : UserControlBase, IDisposable
    {

        #region Fields - Private

        /// <summary>
        /// When true, every path into SetRowDefinitionHeight returns before LeftRowDefinition or
        /// RightRowDefinition is touched.
        /// </summary>
        private readonly bool ignoreCalculation;

        private const bool DebugOutput = false;

        /// <summary>
        /// Set while OnScrollViewerToSyncScrollChanged moves the linked viewers, so ScrollChanged
        /// events raised during that loop are ignored instead of starting another loop.
        /// </summary>
        private bool isScrollOffsetChanging;

        /// <summary>
        /// Found inside LeftItemsTable by InitScrollviewer and reset to null on unload;
        /// CanCalculate reports false until both this and rightItemsScrollViewer are set.
        /// </summary>
        private ScrollViewer? leftItemsScrollViewer;

        private ScrollViewer? rightItemsScrollViewer;

        /// <summary>
        /// Whether each side's outer row should be Auto (true) or 100 star (false); CalculateHeight
        /// writes these and SetRowDefinitionHeight applies them.
        /// </summary>
        private bool isLeftSizeAuto = true;
        private bool isRightSizeAuto = true;

        /// <summary>
        /// Every ScrollViewer linked for horizontal syncing: each side's items viewer and, if
        /// found, its completion viewer. The list is rebuilt on each InitScrollviewer call and
        /// emptied on unload.
        /// </summary>
        private readonly List<ScrollViewer> scrollViewersToSync = new List<ScrollViewer>();
        private readonly DispatcherTimer? scrollViewerDispatcherTimer;

        /// <summary>
        /// True only once both sides have found their items and completion viewers; until then
        /// InitScrollviewer keeps rebuilding on each call.
        /// </summary>
        private bool isScrollviewerInitilized;

        /// <summary>
        /// Expander state saved before InitScrollviewer forces a hidden side open through the view
        /// model; null means nothing was saved. It is restored when initialization completes and
        /// cleared on unload.
        /// </summary>
        private bool? backupIsRightExpanderExpanded;

        private bool? backupIsLeftExpanderExpanded;


        #endregion

        #region Constructors

        public TableShapeLineControlLineShape()
        {
            this.InitializeComponent();
            // Caps both items tables at two thirds of the primary screen height; for example, a
            // height of 1080 gives a cap of 720.
            this.LeftItemsTable.MaxHeight = (SystemParameters.PrimaryScreenHeight / 3) * 2;
            this.RightItemsTable.MaxHeight = this.LeftItemsTable.MaxHeight;

            // All four grids get the same handler, which clears the selection of whichever grid
            // raised it.
            this.LeftItemsTable.SelectedCellsChanged += this.OnDataGridSelectionChanged;
            this.LeftCompletionTable.SelectedCellsChanged += this.OnDataGridSelectionChanged;
            this.RightItemsTable.SelectedCellsChanged += this.OnDataGridSelectionChanged;
            this.RightCompletionTable.SelectedCellsChanged += this.OnDataGridSelectionChanged;

            // Polls once a second so the row heights are reapplied even when no size or scroll-bar
            // event arrives.
            this.scrollViewerDispatcherTimer = new DispatcherTimer();
            this.scrollViewerDispatcherTimer.Tick += this.CheckScrollBarVisibility;
            this.scrollViewerDispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            this.scrollViewerDispatcherTimer.Start();

        }

        #endregion

        #region Methods/Functions/Operators or Static - Private

        /// <summary>
        /// Measures each side and decides whether its outer row can be Auto, then applies the
        /// result. A side stays Auto only if three things hold: its title, items table and
        /// completion table fit in the size row, counting margins only for nonempty tables; its
        /// items grid with margins also fits; and its items ScrollViewer currently shows a vertical
        /// scroll bar. Otherwise the side becomes star-sized.
        /// </summary>
        private void CalculateHeight()
        {
            // Readiness is checked before HandlePartlyVisible so that a missing ScrollViewer
            // triggers one init attempt; if a viewer is still missing after that, nothing is
            // measured.
            var wasInitilized = this.CanCalculate();

            this.HandlePartlyVisible();

            if (!wasInitilized)
            {
                this.TryToInit();

                if (!this.CanCalculate())
                {
                    return;
                }
            }

            var leftAvailableHeight = this.LeftSizeRowDefinition.ActualHeight;
            var leftNeededHeight = this.LeftItemsTable.ActualHeight;
            leftNeededHeight += this.LeftTitleTextBlock.ActualHeight;

            // Margins count only for tables that take up height, so a collapsed table with zero
            // height adds nothing.
            if (this.LeftItemsTable.ActualHeight > 0)
            {
                leftNeededHeight += this.LeftItemsTable.Margin.Top;
                leftNeededHeight += this.LeftItemsTable.Margin.Bottom;
            }

            leftNeededHeight += this.LeftCompletionTable.ActualHeight;
            if (this.LeftCompletionTable.ActualHeight > 0)
            {
                leftNeededHeight += this.LeftCompletionTable.Margin.Top;
                leftNeededHeight += this.LeftCompletionTable.Margin.Bottom;
            }

            // Example: with 400 available, an items table of 250 plus 10 margin, a title of 20 and
            // a completion table of 40, 320 is needed and 80 is left, so the left side is a
            // candidate for Auto.
            var leftSubtraction = leftAvailableHeight - leftNeededHeight;
            this.isLeftSizeAuto = leftSubtraction > 0;

            // Second check, against the whole items grid: with the grid at 300 plus 10 margin, 400
            // minus 310 is 90, so the candidate survives.
            if (this.isLeftSizeAuto)
            {
                var leftScrollViewerNeededHeight = this.LeftItemsGrid.ActualHeight;
                leftScrollViewerNeededHeight += this.LeftItemsGrid.Margin.Top;
                leftScrollViewerNeededHeight += this.LeftItemsGrid.Margin.Bottom;
                this.isLeftSizeAuto = leftAvailableHeight - leftScrollViewerNeededHeight >= 0;
            }

            // The final value needs both a passed size check and a visible vertical scroll bar on
            // the left items viewer; a missing viewer or a hidden scroll bar makes the side
            // star-sized.
            if (this.isLeftSizeAuto && this.leftItemsScrollViewer?.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                this.isLeftSizeAuto = true;
            }
            else
            {
                this.isLeftSizeAuto = false;
            }

            var rightAvailableHeight = this.RightSizeRowDefinition.ActualHeight;
            var rightNeededHeight = this.RightItemsTable.ActualHeight;
            rightNeededHeight += this.RightTitleTextBlock.ActualHeight;
            if (this.RightItemsTable.ActualHeight > 0)
            {
                rightNeededHeight += this.RightItemsTable.Margin.Top;
                rightNeededHeight += this.RightItemsTable.Margin.Bottom;
            }

            rightNeededHeight += this.RightCompletionTable.ActualHeight;
            if (this.RightCompletionTable.ActualHeight > 0)
            {
                rightNeededHeight += this.RightCompletionTable.Margin.Top;
                rightNeededHeight += this.RightCompletionTable.Margin.Bottom;
            }

            var rightSubtraction = rightAvailableHeight - rightNeededHeight;

            // Here a leftover of exactly zero still counts as fitting, whereas the left side needs
            // a positive leftover.
            this.isRightSizeAuto = rightSubtraction >= 0;

            if (this.isRightSizeAuto)
            {
                var rightScrollViewerNeededHeight = this.RightItemsGrid.ActualHeight;
                rightScrollViewerNeededHeight += this.RightItemsGrid.Margin.Top;
                rightScrollViewerNeededHeight += this.RightItemsGrid.Margin.Bottom;
                this.isRightSizeAuto = rightAvailableHeight - rightScrollViewerNeededHeight >= 0;
            }


            if (this.isRightSizeAuto && this.rightItemsScrollViewer?.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                this.isRightSizeAuto = true;
            }
            else
            {
                this.isRightSizeAuto = false;
            }


            this.SetRowDefinitionHeight();
        }

        private void TryToInit()
        {
            this.InitScrollviewer();
        }

        /// <summary>
        /// Timer tick: reapplies the stored flags without remeasuring, so it only changes a row
        /// whose flag disagrees with its current kind of height.
        /// </summary>
        private void CheckScrollBarVisibility(object sender, EventArgs e)
        {
            if (this.ignoreCalculation)
            {
                return;
            }
            this.SetRowDefinitionHeight();
        }

        /// <summary>
        /// Raised through the descriptor registered in InitScrollviewer whenever an items viewer's
        /// vertical scroll bar appears or disappears; like the timer, it reapplies the flags
        /// without remeasuring.
        /// </summary>
        private void OnComputedVerticalScrollBarVisibilityPropertyChanged(object sender, EventArgs e)
        {
            if (this.ignoreCalculation)
            {
                return;
            }

            this.SetRowDefinitionHeight();
        }

        /// <summary>
        /// The handler unsubscribes itself before clearing, so only the first selection change in
        /// each grid is cleared and later selections remain.
        /// </summary>
        private void OnDataGridSelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (sender is not TableDataGridBase dataGrid1)
            {
                return;
            }

            dataGrid1.SelectedCellsChanged-= this.OnDataGridSelectionChanged;
            dataGrid1.SelectedItem = null;
            dataGrid1.SelectedCells.Clear();
        }

        /// <summary>
        /// Links the ScrollViewers and, once both sides are ready, marks the control initialized
        /// and restores any expander states it forced open. A side whose items grid is hidden is
        /// opened by setting its expander flag on the view model. A side whose viewers are not yet
        /// in the visual tree re-queues this method at Loaded priority, so calls repeat until both
        /// sides succeed.
        /// </summary>
        private void InitScrollviewer()
        {
            if (this.isScrollviewerInitilized)
            {
                return;
            }

            // Old ScrollChanged handlers are removed before the list is rebuilt, so a repeated
            // call never attaches the same handler twice.
            foreach (var scrollViewer in this.scrollViewersToSync)
            {
                scrollViewer.ScrollChanged -= this.OnScrollViewerToSyncScrollChanged;
            }


            this.scrollViewersToSync.Clear();

            var left = false;
            var right = false;

            // ScrollViewer has no changed event for ComputedVerticalScrollBarVisibility, so a
            // property descriptor is used to watch it on both sides.
            var dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ScrollViewer.ComputedVerticalScrollBarVisibilityProperty, typeof(ScrollViewer));

            // The backup is taken only once; later retries see a saved value and must not
            // overwrite the original state with the forced true.
            if (!this.LeftItemsGrid.IsVisible && !this.backupIsLeftExpanderExpanded.HasValue)
            {
                if (this.DataContext is TableShapeLineControlViewModelLineShape viewModel)
                {
                    this.backupIsLeftExpanderExpanded = viewModel.IsLeftExpanderExpanded;
                    // This call still sees the grid as hidden and skips the block below; a later
                    // call or a visibility change retries.
                    viewModel.IsLeftExpanderExpanded = true;
                }
            }
            if (this.LeftItemsGrid.IsVisible)
            {
                this.leftItemsScrollViewer = VisualHelperClass.FindChild<ScrollViewer>(this.LeftItemsTable);

                if (this.leftItemsScrollViewer != null)
                {
                    // Removing before adding keeps exactly one registration when this method runs
                    // again for the same viewer.
                    dpd.RemoveValueChanged(this.leftItemsScrollViewer, this.OnComputedVerticalScrollBarVisibilityPropertyChanged);
                    dpd.AddValueChanged(this.leftItemsScrollViewer, this.OnComputedVerticalScrollBarVisibilityPropertyChanged);

                    this.scrollViewersToSync.Add(this.leftItemsScrollViewer);
                    var leftCompletionScrollViewer = VisualHelperClass.FindChild<ScrollViewer>(this.LeftCompletionTable);
                    if (leftCompletionScrollViewer != null)
                    {
                        this.scrollViewersToSync.Add(leftCompletionScrollViewer);
                        left = true;
                    }
                    else
                    {
                        // The completion viewer is not built yet, so the method is retried at
                        // Loaded priority; left stays false, which keeps initialization
                        // incomplete.
                        this.LeftCompletionTable.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(this.InitScrollviewer));
                    }
                }
                else
                {
                    this.LeftItemsTable.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(this.InitScrollviewer));
                }
            }

            if (!this.RightItemsGrid.IsVisible && !this.backupIsRightExpanderExpanded.HasValue)
            {
                if (this.DataContext is TableShapeLineControlViewModelLineShape viewModel)
                {
                    this.backupIsRightExpanderExpanded = viewModel.IsRightExpanderExpanded;
                    viewModel.IsRightExpanderExpanded = true;
                }
            }
            if (this.RightItemsGrid.IsVisible)
            {
                this.rightItemsScrollViewer = VisualHelperClass.FindChild<ScrollViewer>(this.RightItemsTable);

                if (this.rightItemsScrollViewer != null)
                {
                    dpd.RemoveValueChanged(this.rightItemsScrollViewer, this.OnComputedVerticalScrollBarVisibilityPropertyChanged);
                    dpd.AddValueChanged(this.rightItemsScrollViewer, this.OnComputedVerticalScrollBarVisibilityPropertyChanged);

                    this.scrollViewersToSync.Add(this.rightItemsScrollViewer);
                    var rightCompletionScrollViewer = VisualHelperClass.FindChild<ScrollViewer>(this.RightCompletionTable);
                    if (rightCompletionScrollViewer != null)
                    {
                        this.scrollViewersToSync.Add(rightCompletionScrollViewer);
                        right = true;
                    }
                    else
                    {
                        this.RightCompletionTable.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(this.InitScrollviewer));
                    }
                }
                else
                {
                    this.RightItemsTable.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(this.InitScrollviewer));
                }
            }

            foreach (var scrollViewer in this.scrollViewersToSync)
            {
                scrollViewer.ScrollChanged += this.OnScrollViewerToSyncScrollChanged;
            }

            // Both sides must have found both viewers; a hidden side with no view model to open it
            // leaves this false, and the next call starts over.
            this.isScrollviewerInitilized = left && right;

            // The saved expander states are restored only now, after the viewers were captured
            // while the sides were open.
            if (this.isScrollviewerInitilized)
            {
                if (this.DataContext is TableShapeLineControlViewModelLineShape viewModel)
                {
                    if (this.backupIsRightExpanderExpanded.HasValue)
                    {
                        viewModel.IsRightExpanderExpanded = this.backupIsRightExpanderExpanded.Value;
                    }

                    if (this.backupIsLeftExpanderExpanded.HasValue)
                    {
                        viewModel.IsLeftExpanderExpanded = this.backupIsLeftExpanderExpanded.Value;
                    }
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Initialization is attempted only when the control is both loaded and visible.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || !this.IsVisible)
            {
                return;
            }

            this.InitScrollviewer();
        }

        /// <summary>
        /// Any size change of the layout grid remeasures both sides.
        /// </summary>
        private void OnLayoutGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.ignoreCalculation)
            {
                return;
            }

            this.CalculateHeight();
        }

        private void OnLeftContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.ignoreCalculation)
            {
                return;
            }

            this.CalculateHeight();
        }

        private void OnRightContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.ignoreCalculation)
            {
                return;
            }

            this.CalculateHeight();
        }

        /// <summary>
        /// Copies a nonzero horizontal change to every linked viewer, the sender included; vertical
        /// scrolling is not synced. Example: scrolling the left items table to offset 120 moves the
        /// left completion table and both right-side viewers to 120 as well.
        /// </summary>
        private void OnScrollViewerToSyncScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.isScrollOffsetChanging)
            {
                return;
            }
            this.isScrollOffsetChanging = true;
            // Any horizontal move larger than double.Epsilon, which means any nonzero move, is
            // propagated; purely vertical scrolls pass through.
            if (Math.Abs(e.HorizontalChange) > double.Epsilon)
            {
                foreach (var scrollViewer in this.scrollViewersToSync)
                {
                    scrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
                }
            }
            this.isScrollOffsetChanging = false;
        }

        /// <summary>
        /// Maps each flag to Auto or a 100 star height. It returns while the row definitions are
        /// null and writes a row only when its Auto-ness differs, so repeated timer calls with no
        /// change leave the grid untouched.
        /// </summary>
        private void SetRowDefinitionHeight()
        {
            if (this.ignoreCalculation)
            {
                return;
            }

            if (this.LeftRowDefinition == null || this.RightRowDefinition == null)
            {
                return;
            }

            var leftHeightToSet = this.isLeftSizeAuto ? GridLength.Auto : new GridLength(100, GridUnitType.Star);
            var rightHeightToSet = this.isRightSizeAuto ? GridLength.Auto : new GridLength(100, GridUnitType.Star);

            if (this.LeftRowDefinition.Height.IsAuto != leftHeightToSet.IsAuto)
            {
                this.LeftRowDefinition.Height = leftHeightToSet;
            }

            if (this.RightRowDefinition.Height.IsAuto != rightHeightToSet.IsAuto)
            {
                this.RightRowDefinition.Height = rightHeightToSet;
            }
        }
        /// <summary>
        /// Undoes all wiring from InitScrollviewer and resets its state so the next initialization
        /// rebuilds everything. The descriptor handlers are removed only when both items viewers
        /// were found.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (this.leftItemsScrollViewer != null && this.rightItemsScrollViewer != null)
            {
                var dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ScrollViewer.ComputedVerticalScrollBarVisibilityProperty, typeof(ScrollViewer));
                dpd.RemoveValueChanged(this.leftItemsScrollViewer, this.OnComputedVerticalScrollBarVisibilityPropertyChanged);
                dpd.RemoveValueChanged(this.rightItemsScrollViewer, this.OnComputedVerticalScrollBarVisibilityPropertyChanged);
            }

            foreach (var scrollViewer in this.scrollViewersToSync)
            {
                scrollViewer.ScrollChanged -= this.OnScrollViewerToSyncScrollChanged;
            }
            this.scrollViewersToSync.Clear();
            this.leftItemsScrollViewer = null;
            this.rightItemsScrollViewer = null;
            this.isScrollviewerInitilized = false;
            this.backupIsLeftExpanderExpanded = null;
            this.backupIsRightExpanderExpanded = null;
        }

        #endregion

        /// <summary>
        /// Remeasures both sides on every drag step.
        /// </summary>
        private void Thumb_OnDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            this.CalculateHeight();
        }


        /// <summary>
        /// When an items grid shows or hides, the size rows are adjusted first and initialization
        /// is retried, which picks up a side that has just become visible.
        /// </summary>
        private void OnItemsGridIsVisibleChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {

            this.HandlePartlyVisible();
            this.TryToInit();
        }

        /// <summary>
        /// When exactly one items grid is visible, the hidden side's size row collapses to Auto
        /// with no minimum height. When both or neither are visible, both rows get one star with a
        /// minimum of 140, which splits the space evenly. Each row is written only when its kind of
        /// height differs.
        /// </summary>
        private void HandlePartlyVisible()
        {
            if ((this.LeftItemsGrid.IsVisible && !this.RightItemsGrid.IsVisible) || (!this.LeftItemsGrid.IsVisible && this.RightItemsGrid.IsVisible))
            {
                if (!this.LeftItemsGrid.IsVisible)
                {
                    if (!this.LeftSizeRowDefinition.Height.IsAuto)
                    {
                        this.LeftSizeRowDefinition.Height = GridLength.Auto;
                        this.LeftSizeRowDefinition.MinHeight = 0;
                    }
                }

                if(!this.RightItemsGrid.IsVisible)
                {
                    if (!this.RightSizeRowDefinition.Height.IsAuto)
                    {
                        this.RightSizeRowDefinition.Height = GridLength.Auto;
                        this.RightSizeRowDefinition.MinHeight = 0;
                    }
                }
            }
            else
            {
                if (!this.LeftSizeRowDefinition.Height.IsStar)
                {
                    this.LeftSizeRowDefinition.Height = new GridLength(1, GridUnitType.Star);
                    this.LeftSizeRowDefinition.MinHeight = 140;
                }

                if (!this.RightSizeRowDefinition.Height.IsStar)
                {
                    this.RightSizeRowDefinition.Height = new GridLength(1, GridUnitType.Star);
                    this.RightSizeRowDefinition.MinHeight = 140;
                }
            }
        }

        /// <summary>
        /// True only when the named elements exist and InitScrollviewer has found both items
        /// ScrollViewers, which CalculateHeight needs for its scroll-bar check.
        /// </summary>
        private bool CanCalculate()
        {
            if (this.LayoutGrid == null ||
                this.LeftItemsTable == null ||
                this.RightItemsTable == null ||
                this.LeftCompletionTable == null ||
                this.RightCompletionTable == null ||
                this.leftItemsScrollViewer == null ||
                this.rightItemsScrollViewer == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only this method stops the one-second timer; unloading does not.
        /// </summary>
        public void Dispose()
        {
            this.scrollViewerDispatcherTimer?.Stop();
        }
    }
}
