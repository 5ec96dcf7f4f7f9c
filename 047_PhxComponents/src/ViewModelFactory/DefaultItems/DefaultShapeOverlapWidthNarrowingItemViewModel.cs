using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;

namespace Phx.Components.ViewModelFactory.DefaultItems
{
    /// <summary>
    /// Instance of <see cref="ShapeOverlapWidthNarrowing" />.
    /// </summary>
    public class DefaultShapeOverlapWidthNarrowingItemViewModel : DefaultStaticRepositoryItemViewModel, IShapeOverlapWidthNarrowingItemViewModel
    {
        #region properties
        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public Data.PatternData.Shape.ShapeOverlapWidthNarrowing? Value
        {
            // Null stands for no selected value. This auto-property raises no change notification,
            // so a binding reads it only once unless something else refreshes the item.
            get;
            set;
        }
        #endregion

    }
}
