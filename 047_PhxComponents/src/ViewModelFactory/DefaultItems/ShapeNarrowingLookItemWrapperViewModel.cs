/*
 * Wraps a shape narrowing look repository item for binding and adds a default flag and an optional
 * ShapeNarrowingLook value; only replacing the wrapped item raises a change notification.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;

namespace Phx.Components.ViewModelFactory.DefaultItems
{
    public class ShapeNarrowingLookItemWrapperViewModel : BindingBase
    {
        private IShapeNarrowingLookItemViewModel shapeNarrowingLookItemViewModel;

        public ShapeNarrowingLookItemWrapperViewModel(IShapeNarrowingLookItemViewModel shapeNarrowingLookItemViewModel)
        {
            // This goes through the setter, so passing a non-null item raises a change
            // notification from inside the constructor.
            this.ShapeNarrowingLookItemViewModel = shapeNarrowingLookItemViewModel;
        }

        public bool IsDefaultValue { get; set; }

        public IShapeNarrowingLookItemViewModel ShapeNarrowingLookItemViewModel
        {
            get
            {
                return shapeNarrowingLookItemViewModel;
            }
            set
            {
                // Operands typed as an interface compare by reference, so assigning the same
                // instance again notifies no one.
                if (ShapeNarrowingLookItemViewModel != value)
                {
                    shapeNarrowingLookItemViewModel = value;
                    
                    OnAutoPropertyChanged();
                }
            }
        }

        public ShapeNarrowingLook? Value { get; set; }
    }
}
