/*
 * Code-behind for a view whose DataContext is a TechnicalProcessingControlViewModel; pressing
 * Delete in a data grid asks that view model to delete a process unit.
 */
using System.Windows.Controls;
using System.Windows.Input;

using Phx.Components.Technic;

using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.TechnicalProcessing
{
    public partial class TechnicalProcessingControl : UserControlBase
    {
        public TechnicalProcessingControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Hard cast, so this throws when DataContext is null or another type, whereas ViewModel
        /// below yields null instead.
        /// </summary>
        public ITechnicalProcessing TechnicalProcessingEngine => ((TechnicalProcessingControlViewModel)this.DataContext).TechnicalProcessingEngine;

        internal TechnicalProcessingControlViewModel ViewModel => this.DataContext as TechnicalProcessingControlViewModel;

        private void DataGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is DataGrid dataGrid && e.Key == Key.Delete)
            {
                (dataGrid.DataContext as TechnicalProcessingControlViewModel)?.DeleteProcessUnit();
            }
        }
    }
}
