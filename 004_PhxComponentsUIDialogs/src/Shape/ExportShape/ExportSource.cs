using Phx.Components.UI.Dialogs.Shape.Grading.GlobalInputPanel.Dxf;
using System.Windows;
using Dalranix.Cps.Dialogs.Communication.FilePresentation;
using Dalranix.Cps.Dialogs.Communication;
using Dalranix.Cps.DialogsUtilities;
using Dalranix.Cps.Dialogs.Panel.Shape;
using Phx.Presentation.Dialogs;
using Phx.Components.UI.Dialogs.Pattern.CloseProject;
using Dalranix.Cps.Dialogs.Panel;
using Dalranix.Cps.KnittingDomain.Common;
using Dalranix.Cps.DataBasics;
using Phx.Components.VmControlList;

namespace Phx.Components.UI.Dialogs.Shape.ExportShape
{
    /// <summary>
    /// Whether an exported shape comes from a line shape or a grading shape.
    /// </summary>
    public enum ExportSource { LineShape, GradingShape }
}
