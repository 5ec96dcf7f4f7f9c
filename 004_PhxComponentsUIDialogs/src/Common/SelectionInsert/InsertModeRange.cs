using Dalranix.Cps.VisionNavigation.Queries;
using System.Windows;
using Dalranix.Cps.Vision;
using Phx.Components.UI.Dialogs.Common.HintHost;

namespace Phx.Components.UI.Dialogs.Common.SelectionInsert
{
    /// <summary>
    /// Unit an insert spans; None means no range is chosen.
    /// </summary>
    public enum InsertModeRange
    {
        None,
        Row,
        Column,
        NeedleArea
    }
}
