namespace Phx.Components.UI.VmControls.Common.Tables.Cycles
{
    using System.Windows;
    using System.Windows.Controls;

    using Phx.Components.UI.VmControls.Common.Tables.Base;

    /// <summary>
    /// Interaction logic for TableCounterSetupControl.xaml
    /// </summary>
    public partial class TableCounterSetupControl : TableControlBase
    {
        public TableCounterSetupControl()
        {
            this.InitializeComponent();
            // Selections are cleared as they happen, so rows never look selected.
            this.DataGridControl.SelectedCellsChanged += this.OnDataGridSelectionChanged;
        }

        protected override void InitialDataContext()
        {
            if (this.DataContext is TableBaseControlViewModel vm)
            {
                vm.SetInitialDataGrid(this.DataGridControl);
            }
        }

        private void OnDataGridSelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // We don't want to have any cells or rows selected/highlighted.
            if (sender is TableDataGridBase dg)
            {
                // The handler unsubscribes itself before clearing, because clearing raises
                // SelectedCellsChanged again, and subscribes again once clearing is done.
                dg.SelectedCellsChanged -= this.OnDataGridSelectionChanged;
                dg.SelectedItem = null;
                dg.SelectedCells.Clear();
                dg.SelectedCellsChanged += this.OnDataGridSelectionChanged;
            }
        }
    }
}
