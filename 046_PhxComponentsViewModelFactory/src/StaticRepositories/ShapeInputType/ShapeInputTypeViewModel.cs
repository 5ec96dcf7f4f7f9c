/*
 * Provides the fixed, ordered list of shape input types as item view models. The constructor
 * builds one item per input type through CreateNewItem and assigns the finished collection to
 * InternalItems. The base information step is empty, so the list sets no title or icon of its own.
 */
using Phx.Components.Data.PatternData;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputType
{
    /// <summary>
    /// Defines the <see cref="ShapeInputTypeViewModel" />
    /// </summary>
    public class ShapeInputTypeViewModel : StaticRepository<IShapeInputTypeItemViewModel, Data.PatternData.Shape.ShapeInputType>, IShapeInputTypeViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeInputTypeViewModel"/> class.
        /// </summary>
        public ShapeInputTypeViewModel()
        {
            // The order here is the display order, Grading first and HandKnitting last,
            // independent of the enum's declared order. An input type not named here never shows
            // up in the list.
            AsyncObservableCollection<IShapeInputTypeItemViewModel> items = new AsyncObservableCollection<IShapeInputTypeItemViewModel>
                                                                            {
                                                                                CreateNewItem(Data.PatternData.Shape.ShapeInputType.Grading),
                                                                                CreateNewItem(Data.PatternData.Shape.ShapeInputType.Stitches),
                                                                                CreateNewItem(Data.PatternData.Shape.ShapeInputType.Steps),
                                                                                CreateNewItem(Data.PatternData.Shape.ShapeInputType.HandKnitting)
                                                                            };
            // Assigned only after all four items exist, so InternalItems is never seen partly
            // filled.
            InternalItems = items;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Gets the CreateNewItem
        /// </summary>
        /// <param name="value">The value<see cref="Data.PatternData.Shape.ShapeInputType"/></param>
        /// <returns>The <see cref="IShapeInputTypeItemViewModel"/></returns>
        internal sealed override IShapeInputTypeItemViewModel CreateNewItem(Data.PatternData.Shape.ShapeInputType value)
        {
            // The only place the concrete item class is chosen; callers receive each item through
            // its interface.
            return new ShapeInputTypeItemViewModel(value);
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
