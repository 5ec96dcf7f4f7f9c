using System;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.DxfImport
{
    /// <summary>
    /// The DXF import window (declared nowhere; the ribbon's DXF import opens it modeless through
    /// <see cref="IDxfImportDialog"/>): it shows <see cref="DxfImportDialogViewModel"/> with 048's DXF
    /// import view, and cleans up when it closes, as no caller does for a modeless window.
    /// </summary>
    public partial class DxfImportDialog : DialogBase, IDxfImportDialog
    {
        public DxfImportDialog()
        {
            InitializeComponent();
        }

        public void Init(IPatternProjectDataViewModel patternProjectDataViewModel, string fileName)
        {
            DataContext = new DxfImportDialogViewModel(patternProjectDataViewModel, fileName);
            InitViewModel();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Cleanup();
        }
    }
}
