/*
 * Declares a Jacquard configuration dialog contract with a parameterless Init, an InitParameter
 * call taking a Jacquard item and an array of property flags, and a CurrentStateData getter.
 */
using System.Runtime.InteropServices;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.JacquardConfig;

[Guid("830915DB-871A-44A2-BE09-D5EEC36DFBBD")]
public interface IJacquardConfigDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init();

    /// <summary>
    /// The JetBrains CanBeNull attribute marks the state as possibly null, so callers must check it
    /// before use.
    /// </summary>
    [CanBeNull]
    IStateDataBase CurrentStateData { get; }

    void InitParameter(ITableItemRefJacquard initItem, TableItemRefJacquardProperties[] initFlags);
}
