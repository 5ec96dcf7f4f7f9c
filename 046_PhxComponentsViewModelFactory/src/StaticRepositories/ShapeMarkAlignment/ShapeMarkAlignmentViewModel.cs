/*
 * Builds the list of corner anchors offered for a shape mark's alignment. The constructor walks
 * every ShapeSideAnchor value but keeps only the four corners, creating each item through
 * CreateNewItem. The base information step is empty.
 */
using System;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkAlignment
{
    /// <summary>
    /// Defines the <see cref="ShapeMarkAlignmentViewModel" />
    /// </summary>
    public class ShapeMarkAlignmentViewModel : StaticRepository<IShapeMarkAlignmentItemViewModel, ShapeSideAnchor>, IShapeMarkAlignmentViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeMarkAlignmentViewModel"/> class.
        /// </summary>
        public ShapeMarkAlignmentViewModel()
        {
            // An empty collection is assigned first and then filled, so items are added to
            // InternalItems one by one.
            InternalItems = new AsyncObservableCollection<IShapeMarkAlignmentItemViewModel>();

            // Enum.GetValues returns members in order of their underlying values, so the list
            // order follows the enum's numbering rather than the case order below.
            foreach (ShapeSideAnchor type in Enum.GetValues(typeof(ShapeSideAnchor)))
            {
                // This switch acts as a filter. Any anchor other than the four corners falls
                // through, because there is no default, and is never added.
                switch (type)
                {
                    case ShapeSideAnchor.LeftTop:
                    case ShapeSideAnchor.RightTop:
                    case ShapeSideAnchor.LeftBottom:
                    case ShapeSideAnchor.RightBottom:
                        InternalItems.Add(CreateNewItem(type));
                        break;
                }
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Gets the CreateNewItem
        /// </summary>
        /// <param name="value">The value<see cref="ShapeSideAnchor"/></param>
        /// <returns>The <see cref="IShapeMarkAlignmentItemViewModel"/></returns>
        internal sealed override IShapeMarkAlignmentItemViewModel CreateNewItem(ShapeSideAnchor value)
        {
            return new ShapeMarkAlignmentItemViewModel(value);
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
