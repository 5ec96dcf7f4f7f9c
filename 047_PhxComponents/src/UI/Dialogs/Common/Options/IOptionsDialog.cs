/*
 * Declares an options dialog contract whose Init takes a standalone flag and a PatternProjectKind.
 */
using System;
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.Options;

[Guid("8BE41C0E-D1DF-4B23-987D-A8781E93AF6A")]
public interface IOptionsDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(bool useStandalone, PatternProjectKind patternProjectKind);
}
