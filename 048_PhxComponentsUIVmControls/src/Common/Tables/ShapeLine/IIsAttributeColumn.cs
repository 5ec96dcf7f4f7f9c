namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine;

/// <summary>
///     Defines the information of IsAttributeColumn property for  <see cref="ShapeLinesGrid" />
/// </summary>
internal interface IIsAttributeColumn
{
    /// <summary>
    ///     Gets or Sets a value indicating whether <see cref="ShapeLinesGrid" /> column is an attribute <see cref="ShapeLine" />
    /// </summary>
    bool IsAttribute { get; set; }

    /// <summary>
    ///     Gets or Sets a value indicating whether <see cref="ShapeLinesGrid" /> column should be visible or not
    /// </summary>
    bool IsVisible { get; set; }
}
