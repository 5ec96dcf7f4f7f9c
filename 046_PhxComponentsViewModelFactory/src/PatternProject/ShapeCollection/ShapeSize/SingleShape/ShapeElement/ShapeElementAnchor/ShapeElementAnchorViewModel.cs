/*
 * Binds one shape element anchor data object to the UI. Every setter compares the new value with
 * the current one and writes only when it differs, inside a ShapeMenuItem transaction. No setter
 * raises PropertyChanged itself. The constructor subscribes to the anchor's Changed event, and
 * OnShapeElementAnchorChanged raises the matching notifications (including those for derived X/Y
 * parts), resets cached grading point view models and then forwards the event to ItemChanged.
 * Grading point view models are looked up lazily by key in the grading point table several parent
 * levels up and cached until their key changes or Cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementAnchor
{
    /// <summary>
    /// view model for the shape element anchor
    /// </summary>
    public class ShapeElementAnchorViewModel : BindingBase, IShapeElementAnchorViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeElementAnchorViewModel" /> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="shapeElementAnchor">The shape element anchor.</param>
        public ShapeElementAnchorViewModel(ShapeElementDataViewModel parentViewModel, IShapeElementAnchorRef shapeElementAnchor)
        {
            ParentViewModel = parentViewModel;
            ShapeElementAnchor = shapeElementAnchor;
            // This subscription is the only path by which property notifications reach bindings,
            // including for changes made through this view model's own setters. Cleanup removes
            // it.
            ShapeElementAnchor.Changed += OnShapeElementAnchorChanged;
        }

        #region IShapeElementAnchorViewModel Members

        

        /// <summary>
        /// Gets the shape element data view model.
        /// </summary>
        public IShapeElementDataViewModel ShapeElementDataViewModel => ParentViewModel;
        /// <summary>
        /// Starting point of the parent chain that GetGradingPointViewModel walks; it is assumed
        /// non-null, since only the levels above it are checked.
        /// </summary>
        internal ShapeElementDataViewModel ParentViewModel { get; }


        public Key16 HorizontalGradingPointKey {
            get => ShapeElementAnchor.HorizontalGradingPointKey;
            set {
                // An equal value returns without opening a transaction; the notification arrives
                // later through OnShapeElementAnchorChanged once the anchor reports the change.
                if (!HorizontalGradingPointKey.Equals(value))
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeMenuItem,
                        () => ShapeElementAnchor.HorizontalGradingPointKey = value);
            }
        }
        #region GradingPointViewModel

        /// <summary>
        /// Lazy cache for HorizontalGradingPointViewModel. It is reset in the change handler and in
        /// Cleanup.
        /// </summary>
        ITableItemGradingPointViewModel horizontalGradingPointViewModel;

        /// <summary>
        /// If the key is empty or no table item matches, the lookup gives null, nothing is cached,
        /// and the search runs again on every read.
        /// </summary>
        public ITableItemGradingPointViewModel HorizontalGradingPointViewModel =>
            horizontalGradingPointViewModel ?? (horizontalGradingPointViewModel = GetGradingPointViewModel(HorizontalGradingPointKey));

        public Key16 HorizontalGradingPointKeyOfBaseElement
        {
            get => ShapeElementAnchor.HorizontalGradingPointKeyOfBaseElement;
            set
            {
                if (!HorizontalGradingPointKeyOfBaseElement.Equals(value))
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeMenuItem,
                        () => ShapeElementAnchor.HorizontalGradingPointKeyOfBaseElement = value);
            }
        }

        ITableItemGradingPointViewModel horizontalGradingPointViewModelOfBaseElement;

        public ITableItemGradingPointViewModel HorizontalGradingPointViewModelOfBaseElement =>
            horizontalGradingPointViewModelOfBaseElement ?? (horizontalGradingPointViewModelOfBaseElement =
                GetGradingPointViewModel(HorizontalGradingPointKeyOfBaseElement));
        #endregion
        /// <summary>
        /// An integer offset, so a plain != comparison decides whether a transaction is opened.
        /// </summary>
        public int HorizontalOffsetInStitches
        {
            get => ShapeElementAnchor.HorizontalOffsetInStitches;
            set
            {
                if (HorizontalOffsetInStitches != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeMenuItem,
                        () => ShapeElementAnchor.HorizontalOffsetInStitches = value);
            }
        }

        public Position<double> PositionElement {
            get => ShapeElementAnchor.PositionElement;
            set {
                // Uses the != operator of Position<double>; an equal position returns without
                // writing.
                if (PositionElement != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeMenuItem,
                        () => ShapeElementAnchor.PositionElement = value);
            }
        }

        public Position<int> PositionElementAbsoluteStitches {
            get => ShapeElementAnchor.PositionElementAbsolutStitches;
            set {
                if (PositionElementAbsoluteStitches != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeMenuItem,
                        () => ShapeElementAnchor.PositionElementAbsolutStitches = value);
            }
        }
        
        /// <summary>
        /// Derived from PositionElementAbsoluteStitches; it has no storage of its own.
        /// </summary>
        public int PositionElementAbsoluteStitchesX {
            get => PositionElementAbsoluteStitches.X;
            set {
                // Writes a whole new position that keeps the current Y. For example, from (10,
                // 20), setting X to 15 writes (15, 20). The anchor then reports
                // PositionElementAbsolutStitches, which raises notifications for the position and
                // both of its parts.
                if (PositionElementAbsoluteStitchesX != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeMenuItem, () =>
                        ShapeElementAnchor.PositionElementAbsolutStitches =
                            new Position<int>(value, PositionElementAbsoluteStitchesY));
            }
        }

        public int PositionElementAbsoluteStitchesY {
            get => PositionElementAbsoluteStitches.Y;
            set {
                if (PositionElementAbsoluteStitchesY != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeMenuItem, () =>
                        ShapeElementAnchor.PositionElementAbsolutStitches =
                            new Position<int>(PositionElementAbsoluteStitchesX, value));
            }
        }

        public double PositionElementX {
            get => PositionElement.X;
            set {
                // double.Equals treats a NaN as equal to a current NaN, so that case counts as
                // unchanged and nothing is written. The new position keeps the current Y.
                if (!PositionElementX.Equals(value))
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeMenuItem, () =>
                        ShapeElementAnchor.PositionElement = new Position<double>(value, PositionElementY));
            }
        }

        public double PositionElementY {
            get => PositionElement.Y;
            set {
                if (!PositionElementY.Equals(value))
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeMenuItem, () =>
                        ShapeElementAnchor.PositionElement = new Position<double>(PositionElementX, value));
            }
        }

        /// <summary>
        /// The wrapped data object; every getter reads from it and every setter writes to it.
        /// </summary>
        public IShapeElementAnchorRef ShapeElementAnchor { get; }

        public Key16 VerticalGradingPointKey {
            get => ShapeElementAnchor.VerticalGradingPointKey;
            set {
                if (!VerticalGradingPointKey.Equals(value))
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeMenuItem,
                        () => ShapeElementAnchor.VerticalGradingPointKey = value);
            }
        }

        #region GradingPointViewModel

        ITableItemGradingPointViewModel verticalGradingPointViewModel;

        /// <summary>
        /// Resolved and cached in the same way as HorizontalGradingPointViewModel, using
        /// VerticalGradingPointKey.
        /// </summary>
        public ITableItemGradingPointViewModel VerticalGradingPointViewModel =>
            verticalGradingPointViewModel ??
            (verticalGradingPointViewModel = GetGradingPointViewModel(VerticalGradingPointKey));

        public Key16 VerticalGradingPointKeyOfBaseElement
        {
            get => ShapeElementAnchor.VerticalGradingPointKeyOfBaseElement;
            set
            {
                if (!VerticalGradingPointKeyOfBaseElement.Equals(value))
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeMenuItem,
                        () => ShapeElementAnchor.VerticalGradingPointKeyOfBaseElement = value);
            }
        }

        ITableItemGradingPointViewModel verticalGradingPointViewModelOfBaseElement;

        public ITableItemGradingPointViewModel VerticalGradingPointViewModelOfBaseElement =>
            verticalGradingPointViewModelOfBaseElement ??
            (verticalGradingPointViewModelOfBaseElement = GetGradingPointViewModel(VerticalGradingPointKeyOfBaseElement));
        #endregion

        public int VerticalOffsetInStitches {
            get => ShapeElementAnchor.VerticalOffsetInStitches;
            set {
                if (VerticalOffsetInStitches != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeMenuItem,
                        () => ShapeElementAnchor.VerticalOffsetInStitches = value);
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Holds the ItemChanged subscribers. OnShapeElementAnchorChanged fires it, and Cleanup
        /// clears it.
        /// </summary>
        readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public void ChangeLanguage()
        {
            // Only a notification for Translation is raised; bindings read it again to pick up the
            // new language.
            this.OnPropertyChanged(() => this.Translation);
        }

        public event EventHandler<EventArgs<ShapeElementAnchorRefProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// After this runs, changes to the anchor no longer update this view model or reach
        /// ItemChanged subscribers. The cached grading point view models are dropped and would be
        /// looked up again if read.
        /// </summary>
        public void Cleanup()
        {
            ShapeElementAnchor.Changed -= OnShapeElementAnchorChanged; 
            horizontalGradingPointViewModel = null ;
            horizontalGradingPointViewModelOfBaseElement = null;
            verticalGradingPointViewModel = null ;
            verticalGradingPointViewModelOfBaseElement = null;
            itemChangedUiWeakEvent.Clear();
        }

        private ITableItemGradingPointViewModel GetGradingPointViewModel(Key16 key)
        {
            // An empty key means no grading point is assigned, so null is returned without a
            // search.
            if (key.Equals(Key16.Empty)) return null;
            // Each level above ParentViewModel is checked in turn, and a missing one gives null
            // rather than an exception.
            if (ParentViewModel.ParentViewModel == null) return null;
            if (ParentViewModel.ParentViewModel.ParentViewModel == null) return null;
            if (ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel == null) return null;
            
            // Returns the first grading point in the grading table whose key equals the given key,
            // or null if none matches.
            return   ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.GradingDataViewModel
                .TableGradingPointViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(key));

        }


        
        #endregion
        #region Eventhandling

        /// <summary>
        ///  Occurs when: HorizontalGradingPointKey VerticalGradingPointKey 
        ///  HorizontalGradingPointKeyOfBaseElement VerticalGradingPointKeyOfBaseElement
        ///  PositionElement PositionElementAbsolutStitches  HorizontalOffsetInStitches
        ///  VerticalOffsetInStitches
        /// </summary>
        private void OnShapeElementAnchorChanged(object sender,  EventArgs<ShapeElementAnchorRefProperties> e)
        {

            // Composite properties also raise notifications for their X and Y parts, because those
            // getters derive from the composite. Arguments not listed here raise no notification
            // but are still forwarded below.
            switch (e.Argument)
            {
                   
                case ShapeElementAnchorRefProperties.PositionElement:
                    OnPropertyChanged(() => PositionElement);
                    OnPropertyChanged(() => PositionElementX);
                    OnPropertyChanged(() => PositionElementY);
                    break;
                case ShapeElementAnchorRefProperties.PositionElementAbsolutStitches:
                    OnPropertyChanged(() => PositionElementAbsoluteStitches);
                    OnPropertyChanged(() => PositionElementAbsoluteStitchesX);
                    OnPropertyChanged(() => PositionElementAbsoluteStitchesY);
                    break;
                case ShapeElementAnchorRefProperties.HorizontalGradingPointKeyOfBaseElement:
                    OnPropertyChanged(() => HorizontalGradingPointKeyOfBaseElement);
                    // The cache is cleared before the notification, so a binding that reads the
                    // property again resolves the new key instead of the old grading point.
                    horizontalGradingPointViewModelOfBaseElement = null;
                    OnPropertyChanged(() => HorizontalGradingPointViewModelOfBaseElement);
                    break;
                case ShapeElementAnchorRefProperties.HorizontalGradingPointKey:
                    OnPropertyChanged(() => HorizontalGradingPointKey);
                    horizontalGradingPointViewModel = null;
                    OnPropertyChanged(() => HorizontalGradingPointViewModel);
                    break;
                case ShapeElementAnchorRefProperties.HorizontalOffsetInStitches:
                    OnPropertyChanged(() => HorizontalOffsetInStitches);
                    break;
                case ShapeElementAnchorRefProperties.VerticalGradingPointKeyOfBaseElement:
                    OnPropertyChanged(() => VerticalGradingPointKeyOfBaseElement);
                    verticalGradingPointViewModelOfBaseElement = null;
                    OnPropertyChanged(() => VerticalGradingPointViewModelOfBaseElement);
                    break;
                case ShapeElementAnchorRefProperties.VerticalGradingPointKey:
                    OnPropertyChanged(() => VerticalGradingPointKey);
                    verticalGradingPointViewModel = null;
                    OnPropertyChanged(() => VerticalGradingPointViewModel);
                    break;
                case ShapeElementAnchorRefProperties.VerticalOffsetInStitches:
                    OnPropertyChanged(() => VerticalOffsetInStitches);
                    break;
                
            }

            // Every Changed event from the anchor, whatever its argument, is passed on unchanged
            // with this view model as sender.
            itemChangedUiWeakEvent.FireEvent(this,e);

        }

        #endregion
    }
}
