/*
 * Plain data for one indicator: a color plus optional text, icon resource and description, each
 * marked as possibly null.
 */
using System.Windows.Media;
using JetBrains.Annotations;

namespace Phx.Components.UI.Dialogs.Common.UsedInformation.Helper;

public class UsedInformationDialogHelper
{
    public Color IndicatorColor { get; set; }
    [CanBeNull]
    public string IndicatorText { get; set; }
    [CanBeNull]
    public string IconResource { get; set; }
    [CanBeNull]
    public string Description { get; set; }
}
