/*
 * Keeps the single shape last supplied by callers and feeds it into the shape editor table. It
 * also points DataContract at that shape's collection, or at null when no shape is set. The source
 * is pushed into the content when it is updated while the window is open, when the window opens
 * with initialized content, and when the tracked shape is removed. SaveLayout and hot keys are
 * forwarded to the content.
 */
using System;
using System.Windows.Input;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Shape.ShapeEditorTable;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowShapeEditorTableViewModel : ToolWindowViewModelBase<ShapeEditorTableViewModel>, IToolWindowShapeEditorTableViewModel
    {
        /// <summary>
        /// Holds the shape that the table should show. It is null until one is supplied, and it is
        /// reset to null when that shape is removed.
        /// </summary>
        private ISingleShapeDataViewModel sourceSingleShapeDataViewModel;

        public ToolWindowShapeEditorTableViewModel(MainWindowViewModelBase mainWindowViewModel, Func<ShapeEditorTableViewModel> shapeEditorTableViewModel)
            : base(mainWindowViewModel, ToolWindowType.ShapeEditorTable, shapeEditorTableViewModel)
        {
        }

        public void UpdateSingleShapeSource(ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            sourceSingleShapeDataViewModel = singleShapeDataViewModel;
            // While the window is closed the source is only stored, and OnOpened applies it later.
            if (IsOpen)
            {
                UpdateToolWindowContent();
            }
        }

        public void SingleShapeWasRemoved(ISingleShapeData singleShapeData)
        {
            // The interface-typed == here compares references, so only removal of the exact
            // tracked shape object clears the source.
            if (sourceSingleShapeDataViewModel is not null && sourceSingleShapeDataViewModel.SingleShape == singleShapeData)
            {
                sourceSingleShapeDataViewModel = null;
                // Runs whether or not the window is open, so the content and DataContract drop the
                // removed shape immediately.
                UpdateToolWindowContent();
            }
        }

        public override void OnOpened()
        {
            // Refreshes only content that already exists, so a stored source reaches a previously
            // initialized table when the window is reopened.
            if (IsViewModelInitialized)
            {
                UpdateToolWindowContent();
            }

            base.OnOpened();
        }

        public override void SaveLayout()
        {
            base.SaveLayout();

            if (IsViewModelInitialized)
            {
                this.ToolWindowContentViewModel.SaveLayout();
            }
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Returns false when no line shape table is present, and otherwise returns whatever
            // that table reports.
            return this.ToolWindowContentViewModel.TableShapeLineControlViewModelLineShape is not null && this.ToolWindowContentViewModel.TableShapeLineControlViewModelLineShape.HandleHotKey(e);
        }

        private void UpdateToolWindowContent()
        {
            // Init also receives null, which lets the table clear itself when the source was
            // removed.
            this.ToolWindowContentViewModel.Init(sourceSingleShapeDataViewModel);
            if (sourceSingleShapeDataViewModel != null)
            {
                DataContract = this.sourceSingleShapeDataViewModel.ShapeCollectionViewModel.ShapeCollection;
            }
            else
            {
                DataContract = null;
            }
        }
    }
}
