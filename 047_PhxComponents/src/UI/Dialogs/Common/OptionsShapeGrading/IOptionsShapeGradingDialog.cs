using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.OptionsShapeGrading;

/// <summary>
/// The modal options dialog of the grading shapes (declared nowhere; the grading shape ribbon and
/// the start page ask DI for it, show it and clean it up). No class implements it yet, so DI binds
/// nothing to it.
/// </summary>
public interface IOptionsShapeGradingDialog : IDialogBase, ICleanup
{
}
