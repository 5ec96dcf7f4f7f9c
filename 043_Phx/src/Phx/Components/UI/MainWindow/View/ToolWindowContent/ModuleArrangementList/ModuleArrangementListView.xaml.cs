/*
 * Hosts the module arrangement list and gives it a drag-and-drop helper tied to this control,
 * which Cleanup releases again.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Commands.MainWindow;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.BaseControls;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ModuleArrangementList;
using Phx.Extensions;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.ModuleArrangementList
{
    /// <summary>
    /// Interaction logic for ModuleArrangementListView.xaml
    /// </summary>
    public partial class ModuleArrangementListView : UserControlBase
    {
        #region Properties

        internal DragAndDrop DragAndDrop { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleArrangementListView"/> class.
        /// </summary>
        public ModuleArrangementListView()
        {
            // Created before InitializeComponent, so the helper already exists while the XAML
            // content is being built.
            this.DragAndDrop = new DragAndDrop(this);
            InitializeComponent();
        }

        /// <summary>
        /// A direct cast: it yields null when no DataContext is set and throws when the DataContext
        /// is of another type.
        /// </summary>
        public ModuleArrangementListViewModel ViewModel => (ModuleArrangementListViewModel)this.DataContext;

        /// <summary>
        /// Cleaning up resources.
        /// </summary>
        public override void Cleanup()
        {
            // Only the reference is dropped, before the base cleanup runs, and the property stays
            // null afterwards.
            this.DragAndDrop = null;
            base.Cleanup();
        }
    }
}
