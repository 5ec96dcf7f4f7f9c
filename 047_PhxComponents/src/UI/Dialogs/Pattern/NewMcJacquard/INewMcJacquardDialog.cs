/*
 * Declares a dialog for a new MC jacquard that can start from a selection and exposes width,
 * height and the resulting element data.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.NewMcJacquard
{
    [Guid("4C63F161-C486-4612-B823-B72B4DB4D828")]
    public interface INewMcJacquardDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// Get-only: the created MC jacquard element is read back here.
        /// </summary>
        IMcJacquardPatternElementData McJacquardPatternElementData { get; }
        /// <summary>
        /// IsFromSelection and PatternElementData let a caller seed the dialog with an existing
        /// pattern element.
        /// </summary>
        bool IsFromSelection { get; set; }
        IPatternElementData PatternElementData { get; set; }
        int WidthOfJacquard { get; set; }
        int HeightOfJacquard { get; set; }
    }
}
