/*
 * Plain data holder for one program that can open a file: its display name, the command to run
 * with its argument list, an icon for the UI, and two commands for opening with it.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Phx.Components.Tools.ImageImport;
using Phx.Components.Tools.ImageImport.Properties;
using Phx.Components.Tools.ImageImport.Type;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Commands;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

using Path = System.IO.Path;

namespace Phx.Components.Tools.ImageImport.OpenWithList
{
    /// <summary>
    /// Has no logic of its own; every member is a settable auto-property that stays null until
    /// assigned.
    /// </summary>
    public class AssosiatedPrograms
    {
        public ICommand OpenWithCommand { get; set; }
        public ICommand OpenWithCommandReduced { get; set; }
        public string Name { get; set; }
        public string Command { get; set; }
        public string[] Args { get; set; }
        public ImageSource Icon { get; set; }
    }
}
