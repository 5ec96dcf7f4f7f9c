/*
 * Declares a resize dialog for design state data, which must not be null as its annotation marks.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.ResizePattern
{
    [Guid("B3C66E5C-6214-4F2B-B0EA-D621D0951CD9")]
    public interface IResizeDesignPatternDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init([NotNull] IDesignStateData designStateData);
    }
}
