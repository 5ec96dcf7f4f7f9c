using System;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMainLineType
{
    /// <summary>
    /// Defines the <see cref="ShapeLineFunctionTypeViewModel" />
    /// </summary>
    public class ShapeLineFunctionTypeViewModel : StaticRepository<IShapeLineFunctionTypeItemViewModel, ShapeLineFunctionType>, IShapeLineFunctionTypeViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeLineFunctionTypeViewModel"/> class.
        /// </summary>
        public ShapeLineFunctionTypeViewModel()
        {
            InternalItems = new AsyncObservableCollection<IShapeLineFunctionTypeItemViewModel>();

            // Every enum value becomes an option, so a newly added line function type appears
            // automatically and also needs a case in the item's label switch.
            foreach (ShapeLineFunctionType type in Enum.GetValues(typeof(ShapeLineFunctionType)))
            {
                // Items are built one by one in numeric enum order; the list order is that order.
                InternalItems.Add(CreateNewItem(type));
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Gets the CreateNewItem
        /// </summary>
        /// <param name="value">The value<see cref="ShapeLineFunctionType"/></param>
        /// <returns>The <see cref="IShapeLineFunctionTypeItemViewModel"/></returns>
        internal sealed override IShapeLineFunctionTypeItemViewModel CreateNewItem(ShapeLineFunctionType value)
        {
            return new ShapeLineFunctionTypeItemViewModel(value);
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Gets the BaseInformation
        /// </summary>
        protected override void SetBaseInformation() { }

        #endregion
    }
}
