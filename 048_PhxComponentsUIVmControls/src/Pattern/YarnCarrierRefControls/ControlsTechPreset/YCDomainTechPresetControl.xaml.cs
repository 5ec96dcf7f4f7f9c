/*
 * Code-behind for a control whose DataContext is expected to be a YcDomainTechPresetViewModel;
 * YcDomainViewModel returns it, or null for any other DataContext.
 */
using System.Windows.Controls;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModelTechPreset;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ControlsTechPreset
{
    public partial class YcDomainTechPresetControl : UserControlBase
    {
        public YcDomainTechPresetControl()
        {
            InitializeComponent();
        }
        public YcDomainTechPresetViewModel YcDomainViewModel => DataContext as YcDomainTechPresetViewModel;
    }
}
