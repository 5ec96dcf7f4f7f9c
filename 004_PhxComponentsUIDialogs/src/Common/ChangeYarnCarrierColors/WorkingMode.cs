/*
 * Defines two working modes: Replace is 0 and Exchange is 1.
 */
using System.Windows;
using Image = System.Windows.Controls.Image;

namespace Phx.Components.UI.Dialogs.Common.ChangeYarnCarrierColors
{
    public enum WorkingMode { Replace, Exchange }
}
