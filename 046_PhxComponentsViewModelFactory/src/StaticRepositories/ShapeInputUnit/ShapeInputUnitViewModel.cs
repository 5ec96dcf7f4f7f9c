using System;
using Phx.Components.Data.PatternData;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputUnit
{
    /// <summary>
    /// Defines the <see cref="ShapeInputUnitViewModel" />
    /// </summary>
    public class ShapeInputUnitViewModel : StaticRepository<IShapeInputUnitItemViewModel, Data.PatternData.Shape.ShapeInputUnit>, IShapeInputUnitViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeInputUnitViewModel"/> class.
        /// </summary>
        public ShapeInputUnitViewModel()
        {
            InternalItems = new AsyncObservableCollection<IShapeInputUnitItemViewModel>();

            // All units of the enum are listed in ascending numeric order, so adding a unit adds
            // an option without any change here.
            foreach (Data.PatternData.Shape.ShapeInputUnit shapeInputUnit in Enum.GetValues(typeof(Data.PatternData.Shape.ShapeInputUnit)))
            {
                InternalItems.Add(CreateNewItem(shapeInputUnit));
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Gets the CreateNewItem
        /// </summary>
        /// <param name="value">The value<see cref="Data.PatternData.Shape.ShapeInputUnit"/></param>
        /// <returns>The <see cref="IShapeInputUnitItemViewModel"/></returns>
        internal sealed override IShapeInputUnitItemViewModel CreateNewItem(Data.PatternData.Shape.ShapeInputUnit value)
        {
            return new ShapeInputUnitItemViewModel(value);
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
