/*
 * Declares a resize dialog that is set up from design state data and returns the new size as a
 * pair of ints.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.ResizePattern
{
    [Guid("EC458E61-3DAC-42CF-9C05-4346ADEFA421")]
    public interface IResizeDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// GetResult returns an unnamed (int, int) tuple, so callers must know which item is which
        /// size value.
        /// </summary>
        void Init([NotNull] IDesignStateData designStateData);
        (int, int) GetResult();
    }
}
