using Microsoft.Win32;
using Dalranix.Cps.Dialogs.Panel;
using Dalranix.Cps.DialogsUtilities;
using Dalranix.Cps.Dialogs.Communication;
using System.Windows;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using Dalranix.Cps.Vision;
using Dalranix.Cps.KnittingDomain.Common;
using Phx.Common.VisionManagementSwitch.Query;

namespace Phx.Components.UI.Dialogs.Shape.ImportSHPShape
{
    /// <summary>
    /// On import, keep the current stitch density or set a new one.
    /// </summary>
    public enum ImportSHPShapeAction { UseExistingStitchDenisty, NewStitchDenisty }
}
