/*
 * Code-behind for a XAML-defined user control derived from UserControlBase, adding no logic beyond
 * building its markup when constructed.
 */
using Phx.Components.Classes.DataBasics;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.DxfImport.Windows;
using Phx.Components.UI.VmControls.EyeShot.Classes.V3D;
using Phx.Runtime.Contracts;
using Phx.Runtime.Packages.Vm.Contracts;
using Phx.Runtime.Packages.Vm.Model.Data;
using System.Windows.Media.Media3D;


namespace Phx.Components.UI.VmControls.Common.DxfImport
{
    /// <summary>
    /// Interaction logic for DxfImportControl.xaml
    /// </summary>
    public partial class DxfImportControl : UserControlBase
    {

        public DxfImportControl()
        {
            // The generated InitializeComponent loads the paired XAML and assigns its named
            // elements, which stay null if this call is skipped.
            InitializeComponent();
        }
    }
}
