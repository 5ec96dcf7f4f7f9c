/*
 * Lists the two plying model values, S and Z; S is 0, the default value.
 */
namespace Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;

public enum YarnPlyingModel
{
    S,
    Z
}
