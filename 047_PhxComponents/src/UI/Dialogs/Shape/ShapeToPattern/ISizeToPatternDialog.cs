/*
 * Declares one dialog hook, UpdateCheckedFlags, which takes and returns nothing; unlike the other
 * dialogs here it has no Guid and no base contracts.
 */
namespace Phx.Components.UI.Dialogs.Shape.ShapeToPattern;

public interface ISizeToPatternDialog
{
    void UpdateCheckedFlags ();
}
