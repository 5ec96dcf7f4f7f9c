/*
 * Declares the contract for a dialog that is set up from one pattern element's data, combining the
 * dialog, cleanup and hot-key contracts.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Common.TextPreview
{
    [Guid("B0EC6C50-0A0A-43FD-907C-75095FB7DBBC")]
    public interface ITextPreviewDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(IPatternElementData patternElementData);
    }
}
