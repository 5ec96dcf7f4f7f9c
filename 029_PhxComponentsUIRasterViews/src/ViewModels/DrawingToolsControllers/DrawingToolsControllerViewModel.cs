/*
 * Routes keyboard, mouse, zoom and global-status events from a drawing view to one active drawing
 * tool for each of the three areas (Nd, Cd and NdBar) and to a repetition mode controller. The
 * Set…InDrawingToolsController methods read tool kinds from the global status and pick a lazily
 * created tool, using the Kw variant whenever a DrawingKwPropertiesViewModel was found. They also
 * record each tool they activate so that Cleanup can release it. Most handlers ask the Nd tool,
 * then the Cd tool, then the NdBar tool, and stop at the first that reports handling. The class
 * also tracks a hotspot offset, which is defined by holding Scroll or a configured hotkey while
 * moving the mouse. Most handlers dereference the active tools without null checks, so
 * SetCurrentActiveNdAreaDrawingToolInDrawingToolsController has to run before events arrive.
 */
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
using System.Collections.Generic;
using Phx;
using System;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Storage;
using Phx.Components.Data.Storage.Context;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.Native.FilterAnalysis;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.DrawingTools.CdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingTools.DrawingToolsControllerManagers;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools.RowColumn;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools.RowColumnKw;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdBarAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingTools.RasterShapeDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingTools.SingleShapeDrawingTools;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties;
using Phx.Components.UI.RasterViews.ViewModels.LayerSwitcher;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Extensions.DataContext;
using Phx.Extensions.UI;
using Phx.Components.Data.Storage.Command;
using Phx.Components.UI.RasterViews.Common.DrawingTools;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties.ModuleKwObjectProperties;
using Phx.DependencyInjection.Autofac;

namespace Phx.Components.UI.RasterViews.ViewModels.DrawingToolsControllers
{
    public class DrawingToolsControllerViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds every tool made active by the three Set methods. Because it is a set, repeated
        /// activations of the same instance collapse, and Cleanup calls each tool's Cleanup once.
        /// Tools that were created lazily but never made active are not in here and are not cleaned
        /// up.
        /// </summary>
        private readonly HashSet<DrawingToolBase> usedDrawingTools = new HashSet<DrawingToolBase>();
        /// <summary>
        /// Finds out which kind of Kw view, if any, owns this controller. From that it decides both
        /// the Kw properties view model and the repetition controller variant.
        /// </summary>
        public DrawingToolsControllerViewModel(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            DrawingViewViewModelBase = drawingViewViewModelBase;

            // Each `as` cast yields null unless the view has that type. The null-coalescing chain
            // below takes the properties from the first non-null one, in the order design, pattern
            // element, module.
            DesignKwViewViewModel = drawingViewViewModelBase as DesignKwViewViewModel;
            PatternElementKwViewViewModel = drawingViewViewModelBase as PatternElementKwViewViewModel;
            ModuleKwViewViewModel = drawingViewViewModelBase as ModuleKwViewViewModel;

            DrawingKwPropertiesViewModel = DesignKwViewViewModel?.DrawingKwPropertiesViewModel ??
                                           PatternElementKwViewViewModel?.DrawingKwPropertiesViewModel ??
                                           ModuleKwViewViewModel?.DrawingKwPropertiesViewModel;

            // The controller variant is fixed at construction. Assigning
            // DrawingKwPropertiesViewModel later does not swap it.
            RepetitionModeControllerViewModel = DrawingKwPropertiesViewModel == null
                ? new RepetitionModeControllerViewModel(this, drawingViewViewModelBase)
                : new RepetitionModeKwControllerViewModel(this, drawingViewViewModelBase);
        }

        public  RepetitionModeControllerViewModel RepetitionModeControllerViewModel { get; }

        // repetition modes

        [CanBeNull]
        public DrawingKwPropertiesViewModel DrawingKwPropertiesViewModel { get; set; }

        // visual hosts
        public DrawingViewCdAreaVisualHost CdAreaVisualHost { get; set; }

        // tools

        private DrawingToolCdAreaBase currentActiveDrawingToolCdArea;
        /// <summary>
        /// The Cd-area tool that receives Cd-area events.
        /// </summary>
        public DrawingToolCdAreaBase CurrentActiveDrawingToolCdArea
        {
            get
            {
                return currentActiveDrawingToolCdArea;
            }
            // Assigning a different tool copies its Cursor to the view's Cd-area cursor and raises
            // change notification. The value must be non-null, because its Cursor is read.
            // Reassigning the same instance returns early, so the cursor is not refreshed in that
            // case.
            set
            {
                if (currentActiveDrawingToolCdArea == value)
                {
                    return;
                }

                currentActiveDrawingToolCdArea = value;

                DrawingViewViewModelBase.DrawingToolCursorCdArea = currentActiveDrawingToolCdArea.Cursor;

                OnAutoPropertyChanged();
            }
        }

        private DrawingToolNdAreaBase currentActiveDrawingToolNdArea;
        /// <summary>
        /// Same pattern as the Cd-area tool. A new non-null tool pushes its Cursor to the view's
        /// Nd-area cursor, and re-assigning the same instance is ignored.
        /// </summary>
        public DrawingToolNdAreaBase CurrentActiveDrawingToolNdArea
        {
            get
            {
                return currentActiveDrawingToolNdArea;
            }
            set
            {
                if (currentActiveDrawingToolNdArea == value)
                {
                    return;
                }

                currentActiveDrawingToolNdArea = value;
                DrawingViewViewModelBase.DrawingToolCursorNdArea = CurrentActiveDrawingToolNdArea.Cursor;

                OnAutoPropertyChanged();
            }
        }

        private DrawingToolNdBarAreaBase currentActiveDrawingToolNdBarArea;
        /// <summary>
        /// Same pattern for the NdBar area. The new tool's Cursor becomes the view's NdBar-area
        /// cursor.
        /// </summary>
        public DrawingToolNdBarAreaBase CurrentActiveDrawingToolNdBarArea
        {
            get
            {
                return currentActiveDrawingToolNdBarArea;
            }
            set
            {
                if (currentActiveDrawingToolNdBarArea == value)
                {
                    return;
                }

                currentActiveDrawingToolNdBarArea = value;
                DrawingViewViewModelBase.DrawingToolCursorNdBarArea = CurrentActiveDrawingToolNdBarArea.Cursor;

                OnAutoPropertyChanged();
            }
        }

        private VisualHostBase currentVisualHostUnderMouse;
        /// <summary>
        /// Set only by OnPreviewMouseMoveFromHost when the repetition controller does not consume
        /// the move, and cleared by Cleanup. Unlike the tool properties, it raises no change
        /// notification.
        /// </summary>
        public VisualHostBase CurrentVisualHostUnderMouse
        {
            get
            {
                return currentVisualHostUnderMouse;
            }
            set
            {
                if (currentVisualHostUnderMouse == value)
                {
                    return;
                }

                currentVisualHostUnderMouse = value;
            }
        }

        // tools instances
        private DrawingToolCdAreaClickClick drawingToolCdAreaClickClick;
        /// <summary>
        /// Each tool property creates its instance on first access and caches it in the backing
        /// field. A tool therefore keeps its internal state across deactivation and reactivation
        /// within this controller.
        /// </summary>
        public DrawingToolCdAreaClickClick DrawingToolCdAreaClickClick => drawingToolCdAreaClickClick ?? (drawingToolCdAreaClickClick = new DrawingToolCdAreaClickClick(DrawingViewViewModelBase));
        private DrawingToolCdAreaClickClickKw drawingToolCdAreaClickClickKw;
        /// <summary>
        /// Kw tools also receive DrawingKwPropertiesViewModel. The value current at first access is
        /// passed once, so a later reassignment of that property does not reach an instance already
        /// created.
        /// </summary>
        public DrawingToolCdAreaClickClickKw DrawingToolCdAreaClickClickKw => drawingToolCdAreaClickClickKw ?? (drawingToolCdAreaClickClickKw = new DrawingToolCdAreaClickClickKw(DrawingViewViewModelBase, DrawingKwPropertiesViewModel));
        private DrawingToolCdAreaClickMove drawingToolCdAreaClickMove;
        public DrawingToolCdAreaClickMove DrawingToolCdAreaClickMove => drawingToolCdAreaClickMove ?? (drawingToolCdAreaClickMove = new DrawingToolCdAreaClickMove(DrawingViewViewModelBase));
        private DrawingToolCdAreaClickMoveKw drawingToolCdAreaClickMoveKw;
        public DrawingToolCdAreaClickMoveKw DrawingToolCdAreaClickMoveKw => drawingToolCdAreaClickMoveKw ?? (drawingToolCdAreaClickMoveKw = new DrawingToolCdAreaClickMoveKw(DrawingViewViewModelBase, DrawingKwPropertiesViewModel));
        private DrawingToolCircle drawingToolCircle;
        public DrawingToolCircle DrawingToolCircle => drawingToolCircle ?? (drawingToolCircle = new DrawingToolCircle(DrawingViewViewModelBase));
        private DrawingToolDeleteColumns drawingToolDeleteColumns;
        public DrawingToolDeleteColumns DrawingToolDeleteColumns => drawingToolDeleteColumns ?? (drawingToolDeleteColumns = new DrawingToolDeleteColumns(DrawingViewViewModelBase));
        private DrawingToolDeleteColumnsKw drawingToolDeleteColumnsKw;
        public DrawingToolDeleteColumnsKw DrawingToolDeleteColumnsKw => drawingToolDeleteColumnsKw ?? (drawingToolDeleteColumnsKw = new DrawingToolDeleteColumnsKw(DrawingViewViewModelBase, DrawingKwPropertiesViewModel));
        private DrawingToolDeleteRows drawingToolDeleteRows;
        public DrawingToolDeleteRows DrawingToolDeleteRows => drawingToolDeleteRows ?? (drawingToolDeleteRows = new DrawingToolDeleteRows(DrawingViewViewModelBase));
        private DrawingToolFilling drawingToolFilling;
        public DrawingToolFilling DrawingToolFilling => drawingToolFilling ?? (drawingToolFilling = new DrawingToolFilling(DrawingViewViewModelBase));
        private DrawingToolFillingLine drawingToolFillingLine;
        public DrawingToolFillingLine DrawingToolFillingLine => drawingToolFillingLine ?? (drawingToolFillingLine = new DrawingToolFillingLine(DrawingViewViewModelBase));
        private DrawingToolFillingSelection drawingToolFillingSelection;
        public DrawingToolFillingSelection DrawingToolFillingSelection => drawingToolFillingSelection ?? (drawingToolFillingSelection = new DrawingToolFillingSelection(DrawingViewViewModelBase));
        private DrawingToolInsertColumns drawingToolInsertColumns;
        public DrawingToolInsertColumns DrawingToolInsertColumns => drawingToolInsertColumns ?? (drawingToolInsertColumns = new DrawingToolInsertColumns(DrawingViewViewModelBase));
        private DrawingToolInsertColumnsKw drawingToolInsertColumnsKw;
        /// <summary>
        /// Declared as DrawingToolInsertColumns while returning the Kw instance. This compiles
        /// because the Kw class derives from DrawingToolInsertColumns, so callers see the base
        /// type.
        /// </summary>
        public DrawingToolInsertColumns DrawingToolInsertColumnsKw => drawingToolInsertColumnsKw ?? (drawingToolInsertColumnsKw = new DrawingToolInsertColumnsKw(DrawingViewViewModelBase, DrawingKwPropertiesViewModel));
        private DrawingToolInsertModuleInMa drawingToolInsertModuleInMa;
        public DrawingToolInsertModuleInMa DrawingToolInsertModuleInMa => drawingToolInsertModuleInMa ?? (drawingToolInsertModuleInMa = new DrawingToolInsertModuleInMa(DrawingViewViewModelBase));
        private DrawingToolInsertRows drawingToolInsertRows;
        public DrawingToolInsertRows DrawingToolInsertRows => drawingToolInsertRows ?? (drawingToolInsertRows = new DrawingToolInsertRows(DrawingViewViewModelBase));
        private DrawingToolLine drawingToolLine;
        public DrawingToolLine DrawingToolLine => drawingToolLine ?? (drawingToolLine = new DrawingToolLine(DrawingViewViewModelBase));
        private DrawingToolMove drawingToolMove;
        public DrawingToolMove DrawingToolMove => drawingToolMove ?? (drawingToolMove = new DrawingToolMove(DrawingViewViewModelBase));
        private DrawingToolMultiCopy drawingToolMultiCopy;
        public DrawingToolMultiCopy DrawingToolMultiCopy => drawingToolMultiCopy ?? (drawingToolMultiCopy = new DrawingToolMultiCopy(DrawingViewViewModelBase));
        private DrawingToolNdBarAreaClickClick drawingToolNdBarAreaClickClick;
        public DrawingToolNdBarAreaClickClick DrawingToolNdBarAreaClickClick => drawingToolNdBarAreaClickClick ?? (drawingToolNdBarAreaClickClick = new DrawingToolNdBarAreaClickClick(DrawingViewViewModelBase));
        private DrawingToolNdBarAreaClickClickKw drawingToolNdBarAreaClickClickKw;
        public DrawingToolNdBarAreaClickClickKw DrawingToolNdBarAreaClickClickKw => drawingToolNdBarAreaClickClickKw ?? (drawingToolNdBarAreaClickClickKw = new DrawingToolNdBarAreaClickClickKw(DrawingViewViewModelBase, DrawingKwPropertiesViewModel));
        private DrawingToolNdBarAreaClickMove drawingToolNdBarAreaClickMove;
        public DrawingToolNdBarAreaClickMove DrawingToolNdBarAreaClickMove => drawingToolNdBarAreaClickMove ?? (drawingToolNdBarAreaClickMove = new DrawingToolNdBarAreaClickMove(DrawingViewViewModelBase));
        private DrawingToolNdBarAreaClickMoveKw drawingToolNdBarAreaClickMoveKw;
        public DrawingToolNdBarAreaClickMoveKw DrawingToolNdBarAreaClickMoveKw => drawingToolNdBarAreaClickMoveKw ?? (drawingToolNdBarAreaClickMoveKw = new DrawingToolNdBarAreaClickMoveKw(DrawingViewViewModelBase, DrawingKwPropertiesViewModel));
        private DrawingToolPen drawingToolPen;
        public DrawingToolPen DrawingToolPen => drawingToolPen ?? (drawingToolPen = new DrawingToolPen(DrawingViewViewModelBase));
        private DrawingToolPolygon drawingToolPolygon;
        public DrawingToolPolygon DrawingToolPolygon => drawingToolPolygon ?? (drawingToolPolygon = new DrawingToolPolygon(DrawingViewViewModelBase));


        private DrawingToolRectangle drawingToolRectangle;
        public DrawingToolRectangle DrawingToolRectangle => drawingToolRectangle ?? (drawingToolRectangle = new DrawingToolRectangle(DrawingViewViewModelBase));
        private DrawingToolRectangleKw drawingToolRectangleKw;
        public DrawingToolRectangleKw DrawingToolRectangleKw => drawingToolRectangleKw ?? (drawingToolRectangleKw = new DrawingToolRectangleKw(DrawingViewViewModelBase, DrawingKwPropertiesViewModel));
        private DrawingToolRotate drawingToolRotate;
        public DrawingToolRotate DrawingToolRotate => drawingToolRotate ?? (drawingToolRotate = new DrawingToolRotate(DrawingViewViewModelBase));
        private DrawingToolRotateSelection drawingToolRotateSelection;
        public DrawingToolRotateSelection DrawingToolRotateSelection => drawingToolRotateSelection ?? (drawingToolRotateSelection = new DrawingToolRotateSelection(DrawingViewViewModelBase));
        private DrawingToolScale drawingToolScale;
        public DrawingToolScale DrawingToolScale => drawingToolScale ?? (drawingToolScale = new DrawingToolScale(DrawingViewViewModelBase));
        private DrawingToolScaleSelection drawingToolScaleSelection;
        public DrawingToolScaleSelection DrawingToolScaleSelection => drawingToolScaleSelection ?? (drawingToolScaleSelection = new DrawingToolScaleSelection(DrawingViewViewModelBase));
        private DrawingToolSpline drawingToolSpline;
        public DrawingToolSpline DrawingToolSpline => drawingToolSpline ?? (drawingToolSpline = new DrawingToolSpline(DrawingViewViewModelBase));
        private DrawingToolSprayCan drawingToolSprayCan;
        public DrawingToolSprayCan DrawingToolSprayCan => drawingToolSprayCan ?? (drawingToolSprayCan = new DrawingToolSprayCan(DrawingViewViewModelBase));
        private DrawingToolSuspendInsert drawingToolSuspendInsert;
        public DrawingToolSuspendInsert DrawingToolSuspendInsert => drawingToolSuspendInsert ?? (drawingToolSuspendInsert = new DrawingToolSuspendInsert(DrawingViewViewModelBase));
        private DrawingToolText drawingToolText;
        public DrawingToolText DrawingToolText => drawingToolText ?? (drawingToolText = new DrawingToolText(DrawingViewViewModelBase));

        // private

        private Position<int> hotspotOffsetInRowColumnIndex;

        /// <summary>
        /// Raises change notification on every set, even when the value is unchanged. The default
        /// Position&lt;int&gt; means "no offset defined"; EndHotspotOffsetDefinition and
        /// OnGlobalStatusDrawingAttributes_HasChanged both compare against it and reset to it.
        /// </summary>
        public Position<int> HotspotOffsetInRowColumnIndex
        {
            get
            {
                return hotspotOffsetInRowColumnIndex;
            }
            set
            {
                hotspotOffsetInRowColumnIndex = value;
                OnAutoPropertyChanged();
            }
        }

        private SingleShapePointerDrawingTool singleShapePointerDrawingTool;
        /// <summary>
        /// Nd-area tool used when the shape layer is selected in a design view or the
        /// SingleShapePointer kind is chosen. It is created lazily like the other tools.
        /// </summary>
        public SingleShapePointerDrawingTool SingleShapePointerDrawingTool => singleShapePointerDrawingTool ?? (singleShapePointerDrawingTool = new SingleShapePointerDrawingTool(DrawingViewViewModelBase));


        private RasterShapePointerDrawingTool rasterShapePointerDrawingTool;
        /// <summary>
        /// Nd-area tool used while a design view is in raster shape edit mode.
        /// </summary>
        public RasterShapePointerDrawingTool RasterShapePointerDrawingTool => rasterShapePointerDrawingTool ?? (rasterShapePointerDrawingTool = new RasterShapePointerDrawingTool(DrawingViewViewModelBase));

        /// <summary>
        /// Set on the first key-down with only Ctrl held and cleared when either Ctrl key is
        /// released. Held-key repeats therefore call UpdateGlobalStatusVisualizerInactiveMode(true)
        /// only once per press.
        /// </summary>
        public bool IsGlobalStatusVisualizerInactiveHotKeyDefinitionActive { get; set; }
        /// <summary>
        /// True from StartHotspotDefinition until EndHotspotOffsetDefinition. While true, every
        /// preview mouse move recomputes HotspotOffsetInRowColumnIndex.
        /// </summary>
        public bool IsHotspotOffsetDefinitionActive { get; set; }
        public DrawingViewNdAreaVisualHostBase NdAreaVisualHost { get; set; }
        public DrawingViewNdBarAreaVisualHost NdBarAreaVisualHost { get; set; }
        public Position<int> RepetitionElementStartPositionInRowColumnIndex { get; set; }

        /// <summary>
        /// Resolved from the dependency injection factory on every access rather than cached.
        /// </summary>
        internal IGlobalStatus GlobalStatus => Phx.DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        private DrawingViewViewModelBase DrawingViewViewModelBase { get; }
        private DesignKwViewViewModel DesignKwViewViewModel { get; }
        private PatternElementKwViewViewModel PatternElementKwViewViewModel { get; }
        private ModuleKwViewViewModel ModuleKwViewViewModel { get; set; }
        /// <summary>
        /// Captured as mouse position Subtract current offset when definition starts. Each move
        /// then computes mouse Subtract this start, so the offset continues from its previous value
        /// instead of restarting.
        /// </summary>
        private Position<int> HotspotStartPositionRowColumnIndex { get; set; }
        /// <summary>
        /// Offset as it was when definition began. EndHotspotOffsetDefinition compares it with the
        /// final offset to detect that nothing changed.
        /// </summary>
        private Position<int> PreviewHotspotOffsetInRowColumnIndex { get; set; }

        /// <summary>
        /// Releases mouse capture and drops the visual host references before base cleanup. It then
        /// cleans up the repetition controller and each tool recorded in usedDrawingTools.
        /// </summary>
        public override void Cleanup()
        {
            // Passing null to Mouse.Capture releases any current mouse capture, so input is no
            // longer routed to a capturing element after teardown.
            Mouse.Capture(null);

            NdAreaVisualHost = null;
            NdBarAreaVisualHost = null;
            CdAreaVisualHost = null;
            CurrentVisualHostUnderMouse = null;

            base.Cleanup();

            RepetitionModeControllerViewModel.Cleanup();

            // Only tools activated through the Set methods are visited here; lazily created tools
            // that never became active are skipped.
            foreach (var drawingTool in usedDrawingTools)
            {
                drawingTool.Cleanup();
            }
        }

        /// <summary>
        /// Forwards the cloud-of-points change only to the active Nd-area tool, which must already
        /// be set.
        /// </summary>
        public void GlobalStatus_CurrentActiveDrawingNdAreaViewModel_CloudOfPointsChanged_HasChanged(
            object sender, EventArgs eventArgs)
        {
            CurrentActiveDrawingToolNdArea.OnCurrentActiveDrawingNdAreaCloudOfPoints_HasChanged(sender, eventArgs);
        }

        /// <summary>
        /// Only the repetition controller is told about Nd-area drawing changes; the tools are not
        /// notified here.
        /// </summary>
        public void GlobalStatusNdAreaDrawing_HasChanged()
        {
            RepetitionModeControllerViewModel.GlobalStatusNdAreaDrawing_HasChanged();
        }

        /// <summary>
        /// Offers the key to the Nd, Cd and NdBar tools in that order. It returns true at the first
        /// tool that claims it, so later tools never see a claimed key, and returns false if none
        /// does.
        /// </summary>
        public bool HandleHotKey(object sender, KeyEventArgs keyEventArgs)
        {
            if(CurrentActiveDrawingToolNdArea.HandleHotKey(this, keyEventArgs))
            {
                return true;
            }

            if (CurrentActiveDrawingToolCdArea.HandleHotKey(this, keyEventArgs))
            {
                return true;
            }

            if(CurrentActiveDrawingToolNdBarArea.HandleHotKey(this, keyEventArgs))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs hotspot and Ctrl bookkeeping before the tools see the key. The repetition
        /// controller receives every key-down. After that the key goes to the Nd, Cd and NdBar
        /// tools, stopping once one sets Handled.
        /// </summary>
        public override void HandlePreviewKeyDown(KeyEventArgs keyEventArgs)
        {
            //////////////////////////////////////////////////////////////
            // repetition element start position and hotspot definition //
            //////////////////////////////////////////////////////////////

            if (DrawingViewViewModelBase.IsMouseOverNdArea)
            {
                // The configured hotkey is looked up on every key press, so a changed
                // configuration takes effect without rebuilding this controller.
                Hotkey hotSpotHotkey 
                    = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.HotspotDefinitionActive, typeof(IHotkeyConfigurationDrawingView));

                // Either Scroll or the configured key starts definition, but only while the mouse
                // is over the Nd area. StartHotspotDefinition itself ignores repeats while
                // definition is already active.
                if (keyEventArgs.Key == Key.Scroll ||keyEventArgs.Key == hotSpotHotkey.Key)
                {
                    StartHotspotDefinition();
                }
            }

            // Called unconditionally, before the tools, and its result does not stop the tools
            // from receiving the key.
            RepetitionModeControllerViewModel.HandlePreviewKeyDown(keyEventArgs);

            //////////////////////////////////////////////////////
            // GlobalStatusVisualizer inactive hot key definiton //
            //////////////////////////////////////////////////////

            if(Keyboard.Modifiers == ModifierKeys.Control 
               && !IsGlobalStatusVisualizerInactiveHotKeyDefinitionActive)
            {
                // Keyboard.Modifiers must equal Control exactly, so Ctrl combined with Shift or
                // Alt does not enter this branch.
                IsGlobalStatusVisualizerInactiveHotKeyDefinitionActive = true;
                DrawingViewViewModelBase.UpdateGlobalStatusVisualizerInactiveMode(true);
            }

            // /////////////////////
            // foward to DrawingTool
            // /////////////////////
            CurrentActiveDrawingToolNdArea.HandlePreviewKeyDown(keyEventArgs);

            // A tool that marks the event handled keeps it from the remaining area tools.
            if (keyEventArgs.Handled)
            {
                return;
            }

            CurrentActiveDrawingToolCdArea.HandlePreviewKeyDown(keyEventArgs);

            if (keyEventArgs.Handled)
            {
                return;
            }

            CurrentActiveDrawingToolNdBarArea.HandlePreviewKeyDown(keyEventArgs);
        }

        /// <summary>
        /// Mirrors HandlePreviewKeyDown: it ends hotspot definition, informs the repetition
        /// controller and clears the Ctrl flag, then forwards to the area tools until one sets
        /// Handled.
        /// </summary>
        public override void HandlePreviewKeyUp(KeyEventArgs keyEventArgs)
        {
            //////////////////////////////////////////////////////////////
            // repetition element start position and hotspot definition //
            //////////////////////////////////////////////////////////////

            Hotkey hotSpotHotkey
                = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.HotspotDefinitionActive, typeof(IHotkeyConfigurationDrawingView));

            // Unlike key-down, there is no mouse-over check here. Releasing the key anywhere ends
            // an active definition, and EndHotspotOffsetDefinition also runs when none was active.
            if (keyEventArgs.Key == Key.Scroll || keyEventArgs.Key == hotSpotHotkey.Key)
            {
                EndHotspotOffsetDefinition();
            }

            RepetitionModeControllerViewModel.HandlePreviewKeyUp(keyEventArgs);


            //////////////////////////////////////////////////////
            // GlobalStatusVisualizer inactive hot key definiton //
            //////////////////////////////////////////////////////

            if (keyEventArgs.Key == Key.LeftCtrl || keyEventArgs.Key == Key.RightCtrl)
            {
                // Clearing the flag lets the next Ctrl press call
                // UpdateGlobalStatusVisualizerInactiveMode(true) again.
                IsGlobalStatusVisualizerInactiveHotKeyDefinitionActive = false;
            }
            
            // /////////////////////
            // foward to DrawingTool
            // /////////////////////
            CurrentActiveDrawingToolNdArea.HandlePreviewKeyUp(keyEventArgs);
            if (keyEventArgs.Handled)
            {
                return;
            }
            CurrentActiveDrawingToolCdArea.HandlePreviewKeyUp(keyEventArgs);
            if (keyEventArgs.Handled)
            {
                return;
            }

            CurrentActiveDrawingToolNdBarArea.HandlePreviewKeyUp(keyEventArgs);
        }

        /// <summary>
        /// Forwards Nd-area drawing property changes straight to the active Nd-area tool.
        /// </summary>
        public void OnCurrentActiveDrawingNdAreaDrawingProperty_HasChanged(
            object sender, EventArgs<Drawing2PropertyKind> drawing2PropertyKind)
        {
            CurrentActiveDrawingToolNdArea.OnCurrentActiveDrawingNdAreaDrawingProperty_HasChanged(sender, drawing2PropertyKind);
        }
        /// <summary>
        /// May drop the hotspot offset when the attribute dictionary becomes empty. The repetition
        /// controller and the Nd-area tool are always notified afterwards.
        /// </summary>
        public void OnGlobalStatusDrawingAttributes_HasChanged(object sender, EventArgs<DrawingAttributeKind> e)
        {
            // With the default position there is no offset to drop, so the switch is skipped.
            if (HotspotOffsetInRowColumnIndex != new Position<int>())
            {
                    switch (e.Argument)
                    {
                        // A colour change drops the hotspot offset, since the offset was defined
                        // for the previous drawing attributes.
                        // case DrawingAttributeKind.CdPointColorValue: (other version)
                        // case DrawingAttributeKind.NdFormValues_LineColorValue: (other version)
                        // case DrawingAttributeKind.NdFormValues_FillColorValue: (other version)
                            // HotspotOffsetInRowColumnIndex = new Position<int>();
                            // break;
                        default:
                            // Every attribute kind reaches this default branch, so the emptiness
                            // check applies to all changes.
                            IDrawingAttribute.IDictionaryDrawingAttributes drawingAttributeDictionaryDrawingAttributes
                                = sender as IDrawingAttribute.IDictionaryDrawingAttributes;

                            // The offset is cleared only when the sender is an attribute
                            // dictionary with zero entries. Any other sender, or a non-empty
                            // dictionary, leaves the offset unchanged.
                            if (drawingAttributeDictionaryDrawingAttributes != null
                                && drawingAttributeDictionaryDrawingAttributes.Count == 0)
                            {
                                HotspotOffsetInRowColumnIndex = new Position<int>();
                            }
                            break;
                    }
            }

            // Runs whether or not the offset was reset. The Nd-area tool is notified after the
            // repetition controller.
            RepetitionModeControllerViewModel.OnGlobalStatusDrawingAttributes_HasChanged(sender, e);

            CurrentActiveDrawingToolNdArea.OnGlobalStatusDrawingAttributes_HasChanged(sender, e);
        }

        /// <summary>
        /// Unlike the preview variant, this release event skips the repetition controller. It tries
        /// the Nd, Cd and NdBar tools in order, and the NdBar result is the final answer.
        /// </summary>
        public bool OnMouseLeftButtonUpFromHost(VisualHostBase visualHostBase,
            object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (CurrentActiveDrawingToolNdArea.OnMouseLeftButtonUpFromHost(visualHostBase,
                sender, mouseButtonEventArgs))
            {
                return true;
            }

            if (CurrentActiveDrawingToolCdArea.OnMouseLeftButtonUpFromHost(visualHostBase,
                sender, mouseButtonEventArgs))
            {
                return true;
            }

            return CurrentActiveDrawingToolNdBarArea.OnMouseLeftButtonUpFromHost(visualHostBase, 
                sender, mouseButtonEventArgs);
        }

        /// <summary>
        /// Before any tool sees the press, chooses which state data the transaction manager records
        /// changes against, and resets tools that are busy on other state data. The repetition
        /// controller then has the first say.
        /// </summary>
        public bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase,
            object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Defaults to the view's own state data. A design view may override it below with the
            // finishing state or the filter state.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = DrawingViewViewModelBase.StateData;

            if(DrawingViewViewModelBase is DesignViewViewModel designViewViewModel)
            {
                // A selected finishing layer takes precedence over the design filter state.
                if(designViewViewModel.LayerSwitcherViewModel.IsFinishingLayerSelected)
                {
                    DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract
                        = designViewViewModel.DesignStateData.FinishingState;
                }
                else
                {
                    // Without a filter state, the view's StateData set above stays active.
                    if(designViewViewModel.DesignStateData.DesignFilterState != null)
                    {
                        DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract
                            = designViewViewModel.DesignStateData.DesignFilterState;
                    }
                }
            }

            // Each of the three active tools is checked separately. Tools that are idle, or
            // working on this view's state data, are left alone.
            ResetOtherActiveWindowDrawingTool(CurrentActiveDrawingToolNdArea);
            ResetOtherActiveWindowDrawingTool(CurrentActiveDrawingToolNdBarArea);
            ResetOtherActiveWindowDrawingTool(CurrentActiveDrawingToolCdArea);

            // A non-null result means the repetition controller took a decision, and it is
            // returned as is. Null means it declined and the tools decide.
            bool? repetitionIsHandled = RepetitionModeControllerViewModel.OnPreviewMouseLeftButtonDownFromHost(
                visualHostBase, sender, mouseButtonEventArgs);

            if(repetitionIsHandled != null)
            {
                return (bool)repetitionIsHandled;
            }

            if (CurrentActiveDrawingToolNdArea.OnPreviewMouseLeftButtonDownFromHost(visualHostBase,
                sender, mouseButtonEventArgs))
            {
                return true;
            }

            if (CurrentActiveDrawingToolCdArea.OnPreviewMouseLeftButtonDownFromHost(visualHostBase,
                sender, mouseButtonEventArgs))
            {
                return true;
            }

            return CurrentActiveDrawingToolNdBarArea.OnPreviewMouseLeftButtonDownFromHost(
                visualHostBase, sender, mouseButtonEventArgs);
        }

        /// <summary>
        /// The repetition controller is asked first, then the Nd, Cd and NdBar tools. The first one
        /// returning true ends the chain.
        /// </summary>
        public bool OnPreviewMouseLeftButtonUpFromHost(VisualHostBase visualHostBase,
            object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (RepetitionModeControllerViewModel.OnPreviewMouseLeftButtonUpFromHost(
                visualHostBase, sender, mouseButtonEventArgs))
            {
                return true;
            }

            if (CurrentActiveDrawingToolNdArea.OnPreviewMouseLeftButtonUpFromHost(visualHostBase,
                sender, mouseButtonEventArgs))
            {
                return true;
            }

            if (CurrentActiveDrawingToolCdArea.OnPreviewMouseLeftButtonUpFromHost(visualHostBase,
                sender, mouseButtonEventArgs))
            {
                return true;
            }

            return CurrentActiveDrawingToolNdBarArea.OnPreviewMouseLeftButtonUpFromHost(
                visualHostBase, sender, mouseButtonEventArgs);
        }

        /// <summary>
        /// Updates the hotspot offset before anything else. It then lets the repetition controller
        /// consume the move; otherwise every area tool receives it.
        /// </summary>
        public void OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase,
            object sender, MouseEventArgs mouseEventArgs)
        {
            if (IsHotspotOffsetDefinitionActive)
            {
                // The offset is the current unvalidated mouse position Subtract the start position
                // captured in StartHotspotDefinition.
                HotspotOffsetInRowColumnIndex = 
                    DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated
                        .Subtract(HotspotStartPositionRowColumnIndex);
            }

            // When the repetition controller consumes the move, CurrentVisualHostUnderMouse is not
            // updated and no tool sees this move.
            if(RepetitionModeControllerViewModel.OnPreviewMouseMoveFromHost(
                visualHostBase, sender, mouseEventArgs))
            {
                return;
            }

            CurrentVisualHostUnderMouse = visualHostBase;

            // No short-circuit here: each of the three tools receives every move that reaches this
            // point, whichever host it came from.
            CurrentActiveDrawingToolNdArea.OnPreviewMouseMoveFromHost(visualHostBase,
                sender, mouseEventArgs);

            CurrentActiveDrawingToolCdArea.OnPreviewMouseMoveFromHost(visualHostBase,
                sender, mouseEventArgs);

            CurrentActiveDrawingToolNdBarArea.OnPreviewMouseMoveFromHost(visualHostBase,
                sender, mouseEventArgs);
        }

        /// <summary>
        /// Virtual, and only the Nd-area tool is consulted. Cd and NdBar tools never receive
        /// right-button presses through this controller.
        /// </summary>
        public virtual bool OnPreviewMouseRightButtonDownFromHost(VisualHostBase visualHostBase,
            object sender, MouseButtonEventArgs mouseEventArgs)
        {
            return CurrentActiveDrawingToolNdArea.OnPreviewMouseRightButtonDownFromHost(visualHostBase,
                sender, mouseEventArgs);
        }

        /// <summary>
        /// Maps the global Cd-area tool kind to a tool instance and records it for cleanup.
        /// </summary>
        public void SetCurrentActiveCdAreaDrawingToolInDrawingToolsController()
        {
            IDrawingCdAreaBaseViewModel currentActiveDrawingCdAreaViewModel =
                GlobalStatus.CurrentActiveDrawingCdAreaViewModel;

            // Only CdAreaClickMove selects the click-move tool. The else-if and else branches
            // below are identical, so every other kind, including unknown ones, selects
            // click-click.
            if (currentActiveDrawingCdAreaViewModel.ToolKind == DrawingToolKind.CdAreaClickMove)
            {
                // Whenever Kw properties exist, the Kw variant is used. The cast gives both
                // branches of the conditional a common type.
                CurrentActiveDrawingToolCdArea = DrawingKwPropertiesViewModel == null
                    ? DrawingToolCdAreaClickMove : (DrawingToolCdAreaBase) DrawingToolCdAreaClickMoveKw;
            }
            else if (currentActiveDrawingCdAreaViewModel.ToolKind == DrawingToolKind.CdAreaClickClick)
            {
                CurrentActiveDrawingToolCdArea = DrawingKwPropertiesViewModel == null
                    ? DrawingToolCdAreaClickClick : (DrawingToolCdAreaBase) DrawingToolCdAreaClickClickKw;
            }
            else
            {
                CurrentActiveDrawingToolCdArea = DrawingKwPropertiesViewModel == null
                    ? DrawingToolCdAreaClickClick : (DrawingToolCdAreaBase) DrawingToolCdAreaClickClickKw;
            }

            // Adding an instance that is already in the set has no effect.
            usedDrawingTools.Add(CurrentActiveDrawingToolCdArea);
        }

        /// <summary>
        /// Clears the info box and picks the Nd-area tool from the view state or global tool kind.
        /// It then refreshes the Cd and NdBar tools, so this one call updates all three areas.
        /// </summary>
        public void SetCurrentActiveNdAreaDrawingToolInDrawingToolsController()
        {
            // Cleared before choosing, so a tool that sets header or description afterwards is not
            // mixed with text from the previous tool.
            DrawingViewViewModelBase.DrawingToolInfoBoxHeader = string.Empty;
            DrawingViewViewModelBase.DrawingToolInfoBoxDescription = string.Empty;

            ////////////////////////////////////////////////////////////
            // in design view pattern layer objects have a dedicated  //
            // drawing tool to display their pattern positions or     //
            // bounding boxes if those objects are pattern free       //
            ////////////////////////////////////////////////////////////
            if (this.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel
                && designViewViewModel.LayerSwitcherViewModel is { IsShapeLayerSelected: true})
            {
                // Reset is called on the outgoing tool only on the pointer-tool paths. The other
                // cases just replace the active tool.
                CurrentActiveDrawingToolNdArea?.Reset();
                CurrentActiveDrawingToolNdArea = SingleShapePointerDrawingTool;
            }
            else if(this.DrawingViewViewModelBase is DesignViewViewModel { IsInRasterShapeEditMode: true})
            {
                // Raster shape edit mode overrides whatever tool kind the global status holds.
                CurrentActiveDrawingToolNdArea?.Reset();
                CurrentActiveDrawingToolNdArea = RasterShapePointerDrawingTool;
            }
            else
            {
                // The global Nd-area view model must be non-null here, because its ToolKind is
                // read directly.
                switch (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.ToolKind)
                {
                    // Eraser assigns nothing, so the previously active Nd-area tool stays active.
                    case DrawingToolKind.Eraser:
                        break;
                    case DrawingToolKind.Pen:
                        CurrentActiveDrawingToolNdArea = DrawingToolPen;
                        break;
                    case DrawingToolKind.Rectangle:
                        // Of the Nd-area tools, only Rectangle, DeleteColumns and InsertColumns
                        // have Kw variants chosen here.
                        CurrentActiveDrawingToolNdArea = DrawingKwPropertiesViewModel == null
                            ? DrawingToolRectangle : (DrawingToolNdAreaBase) DrawingToolRectangleKw;
                        break;
                    case DrawingToolKind.Line:
                        CurrentActiveDrawingToolNdArea = DrawingToolLine;
                        break;
                    case DrawingToolKind.Circle:
                        CurrentActiveDrawingToolNdArea = DrawingToolCircle;
                        break;
                    case DrawingToolKind.Polygon:
                        CurrentActiveDrawingToolNdArea = DrawingToolPolygon;
                        break;
                    case DrawingToolKind.Spline:
                        CurrentActiveDrawingToolNdArea = DrawingToolSpline;
                        break;
                    case DrawingToolKind.Filling:
                        CurrentActiveDrawingToolNdArea = DrawingToolFilling;
                        break;
                    case DrawingToolKind.FillingLine:
                        CurrentActiveDrawingToolNdArea = DrawingToolFillingLine;
                        break;
                    case DrawingToolKind.FillingSelection:
                        CurrentActiveDrawingToolNdArea = DrawingToolFillingSelection;
                        break;
                    case DrawingToolKind.DeleteRows:
                        CurrentActiveDrawingToolNdArea = DrawingToolDeleteRows;
                        break;
                    case DrawingToolKind.DeleteColumns:
                        CurrentActiveDrawingToolNdArea = DrawingKwPropertiesViewModel == null
                            ? DrawingToolDeleteColumns : (DrawingToolNdAreaBase) DrawingToolDeleteColumnsKw;
                        break;
                    case DrawingToolKind.InsertRows:
                        CurrentActiveDrawingToolNdArea = DrawingToolInsertRows;
                        // SetStartupConditions runs every time this method activates the tool,
                        // even if it was already active.
                        DrawingToolInsertRows.SetStartupConditions();
                        break;
                    case DrawingToolKind.InsertColumns:
                        // Both candidates are DrawingToolInsertColumns instances, because the Kw
                        // class derives from it, so the cast on the next line works for either and
                        // startup conditions are applied to the chosen one.
                        CurrentActiveDrawingToolNdArea = DrawingKwPropertiesViewModel == null
                            ? DrawingToolInsertColumns : (DrawingToolNdAreaBase) DrawingToolInsertColumnsKw;
                        ((DrawingToolInsertColumns) CurrentActiveDrawingToolNdArea).SetStartupConditions();
                        break;
                    case DrawingToolKind.Move:
                        CurrentActiveDrawingToolNdArea = DrawingToolMove;
                        // Cursor positions are refreshed on each activation of the move tool.
                        DrawingToolMove.RefreshCursorPositions();
                        break;
                    case DrawingToolKind.SingleShapePointer:
                        // The null-conditional allows this on the very first selection, when no
                        // Nd-area tool exists yet.
                        CurrentActiveDrawingToolNdArea?.Reset();
                        CurrentActiveDrawingToolNdArea = SingleShapePointerDrawingTool;
                        break;
                    case DrawingToolKind.MultiCopy:
                        CurrentActiveDrawingToolNdArea = DrawingToolMultiCopy;
                        DrawingToolMultiCopy.SetStartupConditions();
                        break;
                    case DrawingToolKind.InsertModuleInMa:
                        CurrentActiveDrawingToolNdArea = DrawingToolInsertModuleInMa;
                        break;
                    case DrawingToolKind.Text:
                        CurrentActiveDrawingToolNdArea = DrawingToolText;
                        break;
                    case DrawingToolKind.Rotate:
                        CurrentActiveDrawingToolNdArea = DrawingToolRotate;
                        DrawingToolRotate.SetStartupConditions();
                        break;
                    case DrawingToolKind.RotateSelection:
                        CurrentActiveDrawingToolNdArea = DrawingToolRotateSelection;
                        DrawingToolRotateSelection.SetStartupConditions();
                        break;
                    case DrawingToolKind.Scale:
                        CurrentActiveDrawingToolNdArea = DrawingToolScale;
                        DrawingToolScale.SetStartupConditions();
                        break;
                    case DrawingToolKind.ScaleSelection:
                        CurrentActiveDrawingToolNdArea = DrawingToolScaleSelection;
                        DrawingToolScaleSelection.SetStartupConditions();
                        break;
                    case DrawingToolKind.SprayCan:
                        CurrentActiveDrawingToolNdArea = DrawingToolSprayCan;
                        break;
                    case DrawingToolKind.SuspendInsert:
                        CurrentActiveDrawingToolNdArea = DrawingToolSuspendInsert;
                        DrawingToolSuspendInsert.SetStartupConditions();
                        break;
                    default:
                        // Any unlisted kind falls back to the plain rectangle tool, even when Kw
                        // properties exist.
                        CurrentActiveDrawingToolNdArea = DrawingToolRectangle;
                        break;
                }
            }

            // The Cd and NdBar tools are refreshed here, and they add themselves to
            // usedDrawingTools.
            SetCurrentActiveCdAreaDrawingToolInDrawingToolsController();
            SetCurrentActiveNdBarAreaDrawingToolInDrawingToolsController();

            // Recorded after the switch. In the Eraser case this re-adds the unchanged previous
            // tool, which the set ignores.
            usedDrawingTools.Add(CurrentActiveDrawingToolNdArea);
    }

        /// <summary>
        /// Maps the global NdBar-area tool kind to a tool instance and records it for cleanup.
        /// </summary>
        public void SetCurrentActiveNdBarAreaDrawingToolInDrawingToolsController()
        {
            IDrawingNdBarAreaBaseViewModel currentActiveDrawingNdBarAreaViewModel =
                GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel;

            switch (currentActiveDrawingNdBarAreaViewModel.ToolKind)
            {
                // The switch has only a default label, so the if-chain inside decides. Only
                // NdBarAreaClickMove picks the click-move tool; every other kind gets click-click.
                default:

                    if (currentActiveDrawingNdBarAreaViewModel.ToolKind == DrawingToolKind.NdBarAreaClickMove)
                    {
                        CurrentActiveDrawingToolNdBarArea = DrawingKwPropertiesViewModel == null
                            ? DrawingToolNdBarAreaClickMove : (DrawingToolNdBarAreaBase) DrawingToolNdBarAreaClickMoveKw;
                    }
                    else if (currentActiveDrawingNdBarAreaViewModel.ToolKind == DrawingToolKind.NdBarAreaClickClick)
                    {
                        CurrentActiveDrawingToolNdBarArea = DrawingKwPropertiesViewModel == null
                            ? DrawingToolNdBarAreaClickClick : (DrawingToolNdBarAreaBase) DrawingToolNdBarAreaClickClickKw;
                    }
                    else
                    {
                        CurrentActiveDrawingToolNdBarArea = DrawingKwPropertiesViewModel == null
                            ? DrawingToolNdBarAreaClickClick : (DrawingToolNdBarAreaBase) DrawingToolNdBarAreaClickClickKw;
                    }

                    break;
            }

            // Like the Cd method, it records whichever instance is now active.
            usedDrawingTools.Add(CurrentActiveDrawingToolNdBarArea);
        }

        /// <summary>
        /// Null-conditional calls let this run before any tool has been chosen, unlike the other
        /// forwarding handlers.
        /// </summary>
        public void ZoomValueHasChanged(double zoom)
        {
            CurrentActiveDrawingToolNdArea?.ZoomValueHasChanged(zoom);
            CurrentActiveDrawingToolCdArea?.ZoomValueHasChanged(zoom);
            CurrentActiveDrawingToolNdBarArea?.ZoomValueHasChanged(zoom);
        }

        /// <summary>
        /// Leaves definition mode. If the offset ended equal to what it was when definition began,
        /// the offset is cleared instead of kept.
        /// </summary>
        private void EndHotspotOffsetDefinition()
        {
            IsHotspotOffsetDefinitionActive = false;

            // For example, if the offset was the default before the key press and the mouse did
            // not change it, the two values match and the offset stays unset. If the offset was
            // non-default and unchanged, it is cleared to the default.
            if (PreviewHotspotOffsetInRowColumnIndex == HotspotOffsetInRowColumnIndex)
            {
                // if nothing was changed, then reset to unset
                HotspotOffsetInRowColumnIndex = new Position<int>();

                // Cursor echo rectangles are recomputed only on this reset path, after the offset
                // has returned to default.
                DrawingViewViewModelBase.CursorEchoViewModel.RecalculateAllCursorEchoRects();
            }

            // Cleared so a later comparison does not use a value left over from this definition.
            PreviewHotspotOffsetInRowColumnIndex = new Position<int>();
        }

        /// <summary>
        /// Resets a busy tool whose current state data belongs to another view, so it does not
        /// continue an operation begun elsewhere once this view receives a press.
        /// </summary>
        private void ResetOtherActiveWindowDrawingTool(
            DrawingToolBase drawingToolBusinessRespondingBase)
        {
            // Null tools and tools whose working mode is Idle are skipped without any further
            // checks.
            if (drawingToolBusinessRespondingBase == null
                || drawingToolBusinessRespondingBase.DrawingBusinessViewModel.WorkingMode == WorkingModeKind.Idle)
            {
                return; // this tool does not need to be reseted anyway
            }

            // In a design view, a tool working on the design filter state counts as belonging to
            // this view. In other views it never does.
            bool isSameAsDesignFilterState;
            if (this.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel)
            {
                isSameAsDesignFilterState = designViewViewModel.DesignStateData.DesignFilterState
                                            == drawingToolBusinessRespondingBase.
                                            DrawingBusinessViewModel.CurrentActiveStateData;
            }
            else
            {
                isSameAsDesignFilterState = false;
            }

            // The reset happens only when the tool's state data is neither this view's StateData
            // nor, in a design view, the filter state.
            if ((drawingToolBusinessRespondingBase.DrawingBusinessViewModel.CurrentActiveStateData 
                 != this.DrawingViewViewModelBase.StateData)
                && (isSameAsDesignFilterState == false)
                )
            {
                drawingToolBusinessRespondingBase?.Reset();
            }
        }

        /// <summary>
        /// Starts hotspot offset definition from the current mouse position, keeping the existing
        /// offset as the starting value.
        /// </summary>
        private void StartHotspotDefinition()
        {
            // Repeated key-down events while definition is active are ignored, so the start
            // position is not moved. Definition also needs at least one drawing attribute in the
            // global status.
            if (IsHotspotOffsetDefinitionActive == false
                && GlobalStatus.DrawingAttributes.Count != 0)
            {
                IsHotspotOffsetDefinitionActive = true;

                // Saved so EndHotspotOffsetDefinition can tell whether the user changed anything.
                PreviewHotspotOffsetInRowColumnIndex = HotspotOffsetInRowColumnIndex;

                // Taking the mouse position Subtract the current offset as the start makes the
                // first move compute an offset that continues from the existing one.
                HotspotStartPositionRowColumnIndex = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated
                    .Subtract(HotspotOffsetInRowColumnIndex);
            }
        }
        
        /// <summary>
        /// Reacts only to DesignFilterState changes. It sets an error message when a design Kw view
        /// gains a filter state while the active Nd-area tool does not support it.
        /// </summary>
        public void DrawingViewModel_StateDataOnPropertyChanged(EventArgs<string> e)
        {
            if (e.Argument == nameof(DesignStateDataProperties.DesignFilterState))
            {
                // DesignKwViewViewModel is null outside design Kw views, so other views never show
                // this message. The active Nd-area tool must be set for the check to run.
                if (DesignKwViewViewModel?.DesignStateData.DesignFilterState != null &&
                    CurrentActiveDrawingToolNdArea.IsSupportingDesignFilterState == false)
                {
                    DrawingViewViewModelBase.ErrorMessage =
                        Translation["RasterView_ErrorMessage_CurrentDrawingToolOnlySupportsAllLayersView"].ToString();
                }
            }
        }
    }
}
