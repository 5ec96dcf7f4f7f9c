/*
 * Splits one list of slot view models into three filtered views: left, middle and right. When a
 * side holds more than fifteen entries, it is widened and a less-filled neighbour is narrowed.
 * Assigning ItemsSource runs OnItemsChanged. That method builds or reuses one ListCollectionView
 * per side, each live-filtered on SenBasePosition and SenYc, and then lets CheckSizes set
 * LeftSize, MiddleSize and RightSize. While a drag carrying DragDropInformation is over the
 * control, the template parts found in OnApplyTemplate show which side is under the pointer, and
 * that side's highlight flag is raised. Leaving or dropping clears all three flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;

using static Phx.Components.UI.BasicControls.Helpers.Property;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls
{
    [TemplatePart(Name = LeftPartName, Type = typeof(MagazinePartControl))]
    [TemplatePart(Name = MiddlePartName, Type = typeof(MagazinePartControl))]
    [TemplatePart(Name = RightPartName, Type = typeof(MagazinePartControl))]
    public partial class MagazineControl : UserControl
    {
        /// <summary>
        /// In this class, assigning this property is the only trigger that rebuilds the side views
        /// and recomputes their widths; the callback hands a Reset event to OnItemsChanged.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",
                typeof(IList), typeof(MagazineControl),
                new UIPropertyMetadata(null, new PropertyChangedCallback(OnItemsSourceChange)));

        public static readonly DependencyProperty IsSlotColorVisibleProperty =
            DependencyProperty.Register("IsSlotColorVisible",
                typeof(bool), typeof(MagazineControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsTechnicalColorVisibleProperty =
            DependencyProperty.Register("IsTechnicalColorVisible",
                                        typeof(bool), typeof(MagazineControl), new PropertyMetadata(true));

        /// <summary>
        /// These hold one filtered view over ItemsSource per side. OnItemsChanged replaces a view
        /// whenever it is null or wraps a list other than the current ItemsSource.
        /// </summary>
        public static readonly DependencyProperty LeftItemsProperty =
            DependencyProperty.Register("LeftItems", typeof(ListCollectionView), typeof(MagazineControl),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty MiddleItemsProperty =
            DependencyProperty.Register("MiddleItems", typeof(ListCollectionView), typeof(MagazineControl),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty RightItemsProperty =
            DependencyProperty.Register("RightItems", typeof(ListCollectionView), typeof(MagazineControl),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Each side's width starts at NormalSize, and CheckSizes later sets it to 160, 200 or 240.
        /// </summary>
        public static readonly DependencyProperty LeftSizeProperty =
            DependencyProperty.Register("LeftSize", typeof(double), typeof(MagazineControl),
                                        new UIPropertyMetadata(NormalSize));

        public static readonly DependencyProperty MiddleSizeProperty =
            DependencyProperty.Register("MiddleSize", typeof(double), typeof(MagazineControl),
                                        new UIPropertyMetadata(NormalSize));

        public static readonly DependencyProperty RightSizeProperty =
            DependencyProperty.Register("RightSize", typeof(double), typeof(MagazineControl),
                                        new UIPropertyMetadata(NormalSize));

        /// <summary>
        /// OnDragEnter raises one of these per call for the side under the pointer, and
        /// ResetDragDropValues lowers all three.
        /// </summary>
        public static readonly DependencyProperty IsLeftSideHighlightedProperty =
            DependencyProperty.Register("IsLeftSideHighlighted",
                                        typeof(bool),
                                        typeof(MagazineControl),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty IsMiddleSideHighlightedProperty =
            DependencyProperty.Register("IsMiddleSideHighlighted",
                                        typeof(bool),
                                        typeof(MagazineControl),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty IsRightSideHighlightedProperty =
            DependencyProperty.Register("IsRightSideHighlighted",
                                        typeof(bool),
                                        typeof(MagazineControl),
                                        new PropertyMetadata(false));

        /// <summary>
        /// WhichAreaIsElementOver maps a found Border to a side by comparing its Name with these
        /// constants, so the template's parts must carry exactly these names.
        /// </summary>
        private const string LeftPartName = "PART_LeftSide";

        // ReSharper disable InconsistentNaming

        private const string MiddlePartName = "PART_MiddleSide";

        private const string RightPartName = "PART_RightSide";

        /// <summary>
        /// CheckSizes treats a side with more than 15 entries as overfull; the three widths below
        /// are the only values it assigns.
        /// </summary>
        private const int MaxVisibleItems = 15;
        private const double NormalSize = 200;
        private const double MinimalSize = 160;
        private const double MaximalSize = 240;

        /// <summary>
        /// These are set in OnApplyTemplate. WhichAreaIsElementOver reads each one's Name, so all
        /// three parts must have been found before a drag reaches it.
        /// </summary>
        private MagazinePartControl leftSide;
        private MagazinePartControl middleSide;
        private MagazinePartControl rightSide;

        public MagazineControl()
        {
            InitializeComponent();
            // Without AllowDrop, the drag overrides below are never raised for this control.
            AllowDrop = true;
        }

        public bool IsSlotColorVisible
        {
            get => (bool)GetValue(IsSlotColorVisibleProperty);
            set => SetValue(IsSlotColorVisibleProperty, value);
        }

        public bool IsTechnicalColorVisible
        {
            get => (bool)GetValue(IsTechnicalColorVisibleProperty);
            set => SetValue(IsTechnicalColorVisibleProperty, value);
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public bool IsLeftSideHighlighted
        {
            get => (bool)GetValue(IsLeftSideHighlightedProperty);
            set => SetValue(IsLeftSideHighlightedProperty, value);
        }

        public bool IsMiddleSideHighlighted
        {
            get => (bool)GetValue(IsMiddleSideHighlightedProperty);
            set => SetValue(IsMiddleSideHighlightedProperty, value);
        }

        public bool IsRightSideHighlighted
        {
            get => (bool)GetValue(IsRightSideHighlightedProperty);
            set => SetValue(IsRightSideHighlightedProperty, value);
        }

        public ListCollectionView LeftItems
        {
            get => (ListCollectionView)GetValue(LeftItemsProperty);
            set => SetValue(LeftItemsProperty, value);
        }

        public double LeftSize
        {
            get => (double)GetValue(LeftSizeProperty);
            set => SetValue(LeftSizeProperty, value);
        }

        public ListCollectionView MiddleItems
        {
            get => (ListCollectionView)GetValue(MiddleItemsProperty);
            set => SetValue(MiddleItemsProperty, value);
        }

        public double MiddleSize
        {
            get => (double)GetValue(MiddleSizeProperty);
            set => SetValue(MiddleSizeProperty, value);
        }

        public ListCollectionView RightItems
        {
            get => (ListCollectionView)GetValue(RightItemsProperty);
            set => SetValue(RightItemsProperty, value);
        }

        public double RightSize
        {
            get => (double)GetValue(RightSizeProperty);
            set => SetValue(RightSizeProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template != null)
            {
                // The "as" cast leaves a field null when the template lacks that part or the part
                // is not a MagazinePartControl.
                rightSide = GetTemplateChild(RightPartName) as MagazinePartControl;
                leftSide = GetTemplateChild(LeftPartName) as MagazinePartControl;
                middleSide = GetTemplateChild(MiddlePartName) as MagazinePartControl;
            }
        }

        /// <summary>
        /// Asks FindVisualParent for a Border named like the left part, then the middle, then the
        /// right; the first hit is mapped to its DragLocation. If no part is found, the result
        /// stays DragLocation.Unset. For an element inside the middle part, the left search returns
        /// null, the middle search returns that Border, and the switch yields MagazineMiddleSide.
        /// </summary>
        internal DragLocation WhichAreaIsElementOver(FrameworkElement element)
        {
            var result = DragLocation.Unset;

            var border = element.FindVisualParent<Border>(leftSide.Name) ??
                         element.FindVisualParent<Border>(middleSide.Name);

            border ??= element.FindVisualParent<Border>(rightSide.Name);
            if (border != null)
            {
                switch (border.Name)
                {
                    case LeftPartName:
                        result = DragLocation.MagazineLeftSide;
                        break;
                    case MiddlePartName:
                        result = DragLocation.MagazineMiddleSide;
                        break;
                    case RightPartName:
                        result = DragLocation.MagazineRightSide;
                        break;
                }
            }

            return result;
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            // Only the first data format is examined. A drag whose first payload is not a
            // DragDropInformation goes straight to the base handler with nothing highlighted.
            if (e.Data.GetData((e.Data.GetFormats())[0]) is DragDropInformation)
            {
                // Drag events bubble up from the child under the pointer, so OriginalSource is
                // that child and tells which side was entered.
                var element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    // This raises one flag and clears none, so an earlier flag stays up until a
                    // DragLeave or Drop resets all three.
                    switch (WhichAreaIsElementOver(element))
                    {
                        case DragLocation.MagazineLeftSide: IsLeftSideHighlighted = true; break;
                        case DragLocation.MagazineMiddleSide: IsMiddleSideHighlighted = true; break;
                        case DragLocation.MagazineRightSide: IsRightSideHighlighted = true; break;
                    }
                }
            }
            base.OnDragEnter(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            ResetDragDropValues();
            base.OnDragLeave(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            // The drop payload is not read here; only the highlights are cleared before the base
            // handler runs.
            ResetDragDropValues();
            base.OnDrop(e);
        }

        /// <summary>
        /// Every side starts at 200. Each side with more than 15 entries becomes 240, and one of
        /// the other two shrinks to 160: the one with fewer entries. On a tie, the left and right
        /// checks shrink the middle and the middle check shrinks the left. The checks run left,
        /// middle, right, and later ones overwrite earlier ones. Example: counts 20, 16, 18 give
        /// left 240 and middle 160, then middle 240 and right 160, then right 240 and middle 160,
        /// ending at 240, 160, 240. All three views must be non-null.
        /// </summary>
        private void CheckSizes()
        {
            LeftSize = NormalSize;
            MiddleSize = NormalSize;
            RightSize = NormalSize;

            var countLeft = LeftItems.Count;
            var countMiddle = MiddleItems.Count;
            var countRight = RightItems.Count;

            if (countLeft > MaxVisibleItems)
            {
                LeftSize = MaximalSize;

                if (countMiddle > countRight)
                {
                    RightSize = MinimalSize;
                }
                else
                {
                    MiddleSize = MinimalSize;
                }
            }

            if (countMiddle > MaxVisibleItems)
            {
                MiddleSize = MaximalSize;

                if (countLeft > countRight)
                {
                    RightSize = MinimalSize;
                }
                else
                {
                    LeftSize = MinimalSize;
                }
            }

            if (countRight > MaxVisibleItems)
            {
                RightSize = MaximalSize;

                if (countMiddle > countLeft)
                {
                    LeftSize = MinimalSize;
                }
                else
                {
                    MiddleSize = MinimalSize;
                }
            }
        }

        /// <summary>
        /// Its only caller is OnItemsChanged, after all three views exist, which CheckSizes depends
        /// on.
        /// </summary>
        private void HandleItems()
        {
            CheckSizes();
        }

        /// <summary>
        /// Each side view is made while its property is null or wraps another list than the
        /// current ItemsSource. Later calls reuse the views and only recompute widths.
        /// </summary>
        private static void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender is MagazineControl items)
            {
                // A null ItemsSource makes this condition false for a view that already exists, so
                // that view keeps its old list.
                if (items.LeftItems == null ||
                    (items.ItemsSource != null && items.LeftItems.SourceCollection != items.ItemsSource))
                {
                    items.LeftItems = new ListCollectionView(items.ItemsSource);
                    // Left holds the left side's slots, middle the other version's intermediate ones
                    // (none here) and right the right side's slots.
                    SetupListCollectionView(items.LeftItems, BasePosition.Left); // BackSideSensor: the left side, as the park control's PART_LeftSide
                }

                if (items.MiddleItems == null ||
                    (items.ItemsSource != null && items.MiddleItems.SourceCollection != items.ItemsSource))
                {
                    items.MiddleItems = new ListCollectionView(items.ItemsSource);
                    // default(BasePosition) is the enum's zero value, so this view keeps slots
                    // whose SenBasePosition equals that value.
                    SetupListCollectionView(items.MiddleItems, default(BasePosition) /* other version: BasePosition.Intermediate */);
                }

                if (items.RightItems == null ||
                    (items.ItemsSource != null && items.RightItems.SourceCollection != items.ItemsSource))
                {
                    items.RightItems = new ListCollectionView(items.ItemsSource);
                    SetupListCollectionView(items.RightItems, BasePosition.Right); // FrontSideSensor: the right side, as PART_RightSide
                }

                items.HandleItems();
            }
        }

        /// <summary>
        /// Makes the view keep only YcSlotViewModel items with a non-null SenYc whose
        /// SenBasePosition equals position. Live filtering on those two properties re-runs the
        /// filter when an item reports a change to either. A slot that moves to another side
        /// therefore leaves this view and appears in the matching one without any rebuild.
        /// </summary>
        private static void SetupListCollectionView(ListCollectionView listCollectionView, BasePosition position)
        {
            YcSlotViewModel dummyItem = null; //needed to create name of structure

            // A view that cannot filter is left without a filter and shows every item of the list.
            if (listCollectionView.CanFilter)
            {
                listCollectionView.LiveFilteringProperties
                                  .Add(Property.NameOf<BasePosition>(() => dummyItem.SenBasePosition));
                listCollectionView.LiveFilteringProperties.Add(nameof(YcSlotViewModel.SenYc));

                listCollectionView.IsLiveFiltering = true;
                listCollectionView.Filter = o => o is YcSlotViewModel slotViewModel &&
                                                 slotViewModel.SenYc != null &&
                                                 slotViewModel.SenBasePosition == position;
            }
        }

        private static void OnItemsSourceChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnItemsChanged(d, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void ResetDragDropValues()
        {
            IsLeftSideHighlighted = false;
            IsMiddleSideHighlighted = false;
            IsRightSideHighlighted = false;
        }
    }

    /// <summary>
    /// Being a Border lets WhichAreaIsElementOver find these parts through
    /// FindVisualParent&lt;Border&gt;. IsDragDropChecked is a plain settable flag with no logic of
    /// its own here.
    /// </summary>
    public class MagazinePartControl : Border, IDraggableBase
    {
        public bool IsDragDropChecked { get; set; }
    }
}
