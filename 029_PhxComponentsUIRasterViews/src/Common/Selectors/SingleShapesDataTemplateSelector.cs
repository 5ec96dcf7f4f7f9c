/*
 * Switches a single shape between two templates by its edit mode. A SingleShapeViewModel in single
 * shape edit mode gets ActiveSingleShape; any other SingleShapeViewModel gets InactiveSingleShape.
 */
#region Using

using System.Windows;
using System.Windows.Controls;

using Phx.Components.UI.RasterViews.ViewModels.SingleShape;

#endregion

namespace Phx.Components.UI.RasterViews.Common.Selectors
{
    /// <summary>
    ///     Klasse zur Klasse zur Ermittlung der SingleShapes SinglePatternExpandedView
    /// </summary>
    /// <seealso cref="System.Windows.Controls.DataTemplateSelector" />
    public class SingleShapesDataTemplateSelector : DataTemplateSelector
    {
        #region Overrides of DataTemplateSelector

        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Anything that is not a SingleShapeViewModel, null included, returns null directly
            // instead of going through the base selector.
            if (!(item is SingleShapeViewModel singleShapeViewModel))
            {
                return null;
            }
            // The negated test lists the inactive template first. For example,
            // IsInSingleShapeEditMode false yields InactiveSingleShape, and true yields
            // ActiveSingleShape.
            return !singleShapeViewModel.IsInSingleShapeEditMode
                       ? InactiveSingleShape
                       : ActiveSingleShape;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     DataTemplate für ActiveSingleShape
        /// </summary>
        public DataTemplate ActiveSingleShape { get; set; }

        /// <summary>
        ///     DataTemplate für inaktive SingleShape
        /// </summary>
        public DataTemplate InactiveSingleShape { get; set; }

        #endregion
    }
}
