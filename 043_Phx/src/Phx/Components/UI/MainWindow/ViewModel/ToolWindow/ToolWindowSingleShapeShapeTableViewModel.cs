/*
 * Builds the tool window for one shape's shape-line table, with dock side, floating size and
 * floating point read from and saved to InterProcessData. The constructor reads the stored display
 * option to pick a dock side or else always-floating, and derives a stable SerializationId from
 * the shape key. Cleanup and SaveLayout pass to the content view model only once it is
 * initialized. Hot keys go to the line-shape control when one exists.
 */
using System;
using System.Windows;
using Phx.Components.Data;
using Phx.Extensions;
using Phx.Extensions.UI;

#nullable enable

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{

    public class ToolWindowSingleShapeShapeTableViewModel : ToolWindowViewModelBaseDefaultLayout<Phx.Components.UI.VmControls.Shape.ShapeEditorTable.ShapeEditorTableSingleShapeSpecificShapeViewModel>
    {

        public ToolWindowSingleShapeShapeTableViewModel(Phx.Components.UI.MainWindow.ViewModel.MainWindow.MainWindowViewModelBase mainWindowViewModel, Phx.Components.UI.VmControls.Shape.ShapeEditorTable.ShapeEditorTableSingleShapeSpecificShapeViewModel shapeEditorTableViewModel) : base(mainWindowViewModel, Phx.Components.UI.MainWindow.ViewModel.ToolWindowType.SingleShapeShapeTable, shapeEditorTableViewModel)
        {
            // A null result means the stored option maps to no dock side, so the window floats
            // instead.
            var toolItemDockSide = Phx.Components.UI.ApplicationService.Services.DocumentWindowLayoutConstants.ConvertOpenPositionToToolItemDockSide(InterProcessData.GetDisplayOptionTableShapeLine());

            if(toolItemDockSide != null)
            {
                DefaultDockSide = toolItemDockSide.Value;
            }else
            {
                // Both flags are set together so the window opens floating and keeps that floating
                // auto-hide behavior.
                OpenFloating = true;
                IsAlwaysFloatingAutoHideBehavior = true;
            }


            // The id depends only on the shape key, so each shape gets its own id that is the same
            // across sessions.
            SerializationId = CreateGuidFromKey16(ToolWindowContentViewModel!.SingleShapeDataViewModel.Key);

            var position = this.InterProcessData.GetSingleShapeShapeTableInitialSize();
            // The stored Position keeps width in X and height in Y, matching the order
            // SaveInitialSize writes.
            InitialFloatingSize = new Size(position.X, position.Y);
            InitialFloatingPoint = InterProcessData.GetSingleShapeShapeTableInitialFloatingPoint().ToPoint();


        }

        public override void Cleanup()
        {
            // The content is cleaned up only if it was created, then the base cleanup runs.
            if(IsViewModelInitialized)
            {
                ToolWindowContentViewModel!.Cleanup();
            }
            base.Cleanup();
        }

        public override void SaveLayout()
        {
            // The base layout is saved first, then the content's own layout if it exists.
            base.SaveLayout();
            if (IsViewModelInitialized)
            {
                ToolWindowContentViewModel!.SaveLayout();
            }
        }

        public override bool HandleHotKey(System.Windows.Input.KeyEventArgs e)
        {
            // Returns false without calling anything when there is no line-shape control;
            // otherwise its result tells whether the key was handled.
            return ToolWindowContentViewModel!.TableShapeLineControlViewModelLineShape != null &&
                   ToolWindowContentViewModel!.TableShapeLineControlViewModelLineShape!.HandleHotKey(e);
        }

        private Guid CreateGuidFromKey16(Phx.Components.Data.Key16 key)
        {

            // The key goes into the second group as four upper-case hex digits, for example Key
            // 418 gives 00000000-01A2-0000-0000-000000000000.
            return Guid.Parse($"00000000-{key.Key.ToString("X4")}-0000-0000-000000000000");
        }


        protected override void SaveInitialFloatingPoint(double initialLeft, double initialTop)
        {
            InterProcessData.SetSingleShapeShapeTableInitialFloatingPoint(new Components.Data.Position<double>(initialLeft, initialTop));
        }

        protected override void SaveInitialSize(double initialHeight, double initialWidth)
        {
            // The arguments come in as height then width but are stored as (width, height).
            InterProcessData.SetSingleShapeShapeTableInitialSize(new Components.Data.Position<double>(initialWidth, initialHeight));
        }




    }

}
