/*
 * Wraps a shape overlap width narrowing repository item for binding and adds an availability flag,
 * a default flag and an optional value; only the availability flag and the wrapped item raise
 * notifications, and only when they change.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;

namespace Phx.Components.ViewModelFactory.DefaultItems
{
    public class ShapeOverlapWidthNarrowingItemWrapperViewModel : BindingBase
    {
        private IShapeOverlapWidthNarrowingItemViewModel shapeOverlapWidthNarrowingItemViewModel;
        /// <summary>
        /// Starts true, so a new wrapper counts as available until something sets it false.
        /// </summary>
        private bool isAvailable = true;

        public ShapeOverlapWidthNarrowingItemWrapperViewModel(IShapeOverlapWidthNarrowingItemViewModel shapeOverlapWidthNarrowingItemViewModel)
        {
            // This writes the field directly, so unlike the narrowing look wrapper, construction
            // raises no change notification.
            this.shapeOverlapWidthNarrowingItemViewModel = shapeOverlapWidthNarrowingItemViewModel;
        }

        public bool IsAvailable
        {
            get
            {
                return isAvailable;
            }
            set
            {
                // Setting the flag to its current value sends no notification.
                if (IsAvailable != value)
                {
                    isAvailable = value;

                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsDefaultValue { get; set; }

        public IShapeOverlapWidthNarrowingItemViewModel ShapeOverlapWidthNarrowingItemViewModel
        {
            get
            {
                return shapeOverlapWidthNarrowingItemViewModel;
            }
            set
            {
                // Interface operands compare by reference, so only a different instance triggers a
                // notification.
                if (ShapeOverlapWidthNarrowingItemViewModel != value)
                {
                    shapeOverlapWidthNarrowingItemViewModel = value;

                    OnAutoPropertyChanged();
                }
            }
        }

        public ShapeOverlapWidthNarrowing? Value { get; set; }
    }
}
