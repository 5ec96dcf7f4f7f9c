/*
 * Exposes a read-only collection of action ribbon commands for the GKS views.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using System.Collections.Generic;

namespace Phx.Components.UI.GksViews.Common.Interfaces;

internal interface IActionRibbonCommands
{
    IReadOnlyCollection<ActionRibbonCommand> ActionRibbonCommands_GKS { get; }
}
