/*
 * Describes a dialog that receives region names and returns selection flags through an out array.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.UI.UserControls;

[Guid("9308520D-8A9A-44B4-96A0-AEDF63C8370A")]
public interface IRegionSelector
{
    /// <summary>
    /// Because isSelected is an out parameter, the implementation must create and assign the array,
    /// so callers do not pass one in.
    /// </summary>
    void RunSelectionDialog (string[] regionNames, out bool[] isSelected);
}
