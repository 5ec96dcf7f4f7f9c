/*
 * Lists the two import targets; with no explicit values, ToGrading is 0 and the default.
 */
namespace Phx.Components.UI.Dialogs.Shape.ImportShape;

public enum ImportDirection
{
    ToGrading,
    ToLineShape,
}
