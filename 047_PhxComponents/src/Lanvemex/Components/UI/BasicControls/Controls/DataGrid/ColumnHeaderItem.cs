using System.Windows.Media;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid;

/// <summary>
///     The column headers context menu item wrapper
/// </summary>
/// <seealso cref="Phx.Components.UI.BasicControls.BaseClasses.BindingBase" />
public class ColumnHeaderItem : BindingBase
{
    #region Fields

    private readonly ColumnPropertyWrapper columnPropertyWrapper;

    /// <summary>
    /// Cached on the first read of ImageSource. A null result from the loader leaves this null, so
    /// the next read loads again.
    /// </summary>
    private DrawingBrush imageSource;

    #endregion

    #region ctor

    /// <summary>
    ///     Initializes a new instance of the <see cref="ColumnHeaderItem" /> class.
    /// </summary>
    /// <param name="columnPropertyWrapper">The column property wrapper.</param>
    public ColumnHeaderItem(ColumnPropertyWrapper columnPropertyWrapper) =>
        this.columnPropertyWrapper = columnPropertyWrapper;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the column property wrapper.
    /// </summary>
    /// <value>
    /// The column property wrapper.
    /// </value>
    public ColumnPropertyWrapper ColumnPropertyWrapper => columnPropertyWrapper;

    /// <summary>
    /// Gets the image source.
    /// </summary>
    /// <value>
    /// The image source.
    /// </value>
    public DrawingBrush ImageSource => imageSource ??=
        ImageLibrary.LoadDrawingBrush(ColumnPropertyWrapper.ColumnProperties.HeaderIconResource, true);

    /// <summary>
    /// Gets the text.
    /// </summary>
    /// <value>
    /// The text.
    /// </value>
    public string Text
    {
        get
        {
            // the name
            var columnLocalizedName = columnPropertyWrapper.ColumnProperties.LocalizedName;

            // optional header name
            var localizedHeaderName = columnPropertyWrapper.ColumnProperties.LocalizedHeaderName;

            // same structure: "Default   XS"
            var containingText = columnLocalizedName;
            // Only a null header name is skipped. An empty header name is still appended, so
            // "Default" plus "" gives "Default" followed by three trailing spaces.
            if (localizedHeaderName != null)
            {
                // Example: "Default" and "XS" give "Default   XS" with three spaces. A null or
                // empty name gives just "XS".
                containingText = string.IsNullOrEmpty(containingText)
                    ? localizedHeaderName
                    : containingText + "   " + localizedHeaderName;
            }

            // Null when both the name and the header name are null.
            return containingText;
        }
    }

    #endregion
}
