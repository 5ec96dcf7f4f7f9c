/*
 * Shows a yarn carrier domain whose DataContext is expected to be a YcDomainViewModel. A left
 * click left unhandled by the child elements clears that view model's selection.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls
{
    public partial class YcDomainControl : UserControlBase
    {
        public YcDomainControl()
        {
            InitializeComponent();
        }

        public YcDomainViewModel YcDomainViewModel
        {
            get
            {
                return DataContext as YcDomainViewModel;
            }
        }

        /// <summary>
        /// Children that handle the button-up event mark it Handled, so only clicks on unhandled
        /// areas clear the selection. When the DataContext is not a YcDomainViewModel, the property
        /// returns null and nothing is executed.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!e.Handled)
            {
                YcDomainViewModel?.ClearSelectionCommand.Execute();
            }

            base.OnMouseLeftButtonUp(e);
        }
    }
}
