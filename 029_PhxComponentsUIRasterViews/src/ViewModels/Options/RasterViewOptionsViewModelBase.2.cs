/*
 * Connects the raster view's option view models (grid, display parameter entries, symbol tooltip
 * and the global drawing attributes) to the IRasterImage of the RasterViewViewModel. The
 * constructor subscribes to their change events and Cleanup removes the same handlers, so an
 * instance stays attached until Cleanup runs. A change flows from an event handler into an Update
 * method, which sets properties on the image; for drawing views it then refreshes the hit-point
 * raster, drawing echo and cursor echo. The Load methods replay every enum value through those
 * same Update methods to push the complete option state onto an image.
 */
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
using System;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Options;
using Phx.Components.UI.BasicControls.ViewModels.Options;
using Phx.Components.UI.RasterViews.ViewModels.Options.Common;
using Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView;
using Phx.Components.UI.RasterViews.ViewModels.RecalculationManager;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Symbol.Common;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;
using Phx.Win32;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    /// <summary>
    /// Base class for all option view models for raster view.
    /// </summary>
    public abstract class RasterViewOptionsViewModelBase<TVmfRasterViewBaseOptionsViewModel> : RasterViewOptionsViewModelBase
        where TVmfRasterViewBaseOptionsViewModel : IVmfRasterViewBaseOptionsViewModel
    {
        #region Fields

        /// <summary>
        /// The display parameter entry currently applied to the image. It stays null until the
        /// first CurrentEntry update, and the property setter keeps a single Changed subscription
        /// on it.
        /// </summary>
        private IRasterViewDisplayParameterEntryViewModel currentDisplayParameterOptionViewModel;

        /// <summary>
        /// Created on first use by the DrawingViewOptionEditorController getter. While it is null
        /// the editor was never opened, so Cleanup and ClosePopups leave it alone.
        /// </summary>
        private ViewOptionEditorController drawingViewOptionEditorController;

        /// <summary>
        /// Backing field for IsOptionWindowVisible. It is set back to false when the editor raises
        /// Closed.
        /// </summary>
        private bool isOptionWindowVisible;
        #endregion

        #region Constructor

        protected RasterViewOptionsViewModelBase(RasterViewViewModel rasterViewViewModel, TVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsBaseViewModel)
            : base(rasterViewViewModel, vmfRasterViewBaseOptionsBaseViewModel)
        {
            // This goes through the typed property, which writes the base property; the typed
            // getter later casts that value back to the type parameter.
            VmfRasterViewBaseOptionsViewModel = vmfRasterViewBaseOptionsBaseViewModel;

            // Cleanup resolves IGlobalStatus again and removes this handler; every subscription
            // made in this constructor has a matching removal there.
            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            globalStatus.DrawingAttributes.Changed += OnDrawingAttributesChanged;

            VmfRasterViewBaseOptionsViewModel.GridOptionViewModel.Changed += OnGridOptionChanged;
            VmfRasterViewBaseOptionsViewModel.DisplayParameterOptionViewModel.Changed += OnDisplayParameterOptionChanged;
            GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.PropertyChangedEvent += OnOptionViewModelChanged;

            // When the colors-and-settings data is null no handler is attached, and Cleanup tests
            // the same condition before detaching.
            if (VmfRasterViewBaseOptionsViewModel.GridOptionViewModel.ColorsAndSettingsForRasterViewsData != null) 
                VmfRasterViewBaseOptionsViewModel.GridOptionViewModel.ColorsAndSettingsForRasterViewsData.Changed += OnColorsAndSettingsForRasterViewsDataChanged;
        }
        #endregion

        #region Properties

        public IRasterViewDisplayParameterEntryViewModel CurrentDisplayParameterOptionViewModel
        {
            get
            {
                return currentDisplayParameterOptionViewModel;
            }

            set
            {
                // Assigning the instance already held does nothing, so the Changed handler is
                // never attached twice to one entry.
                if (CurrentDisplayParameterOptionViewModel != value)
                {
                    if (CurrentDisplayParameterOptionViewModel != null)
                    {
                        // The old entry is detached first so its later changes no longer reach
                        // this view.
                        CurrentDisplayParameterOptionViewModel.Changed -= OnCurrentDisplayParameterOptionChanged;
                    }

                    currentDisplayParameterOptionViewModel = value;

                    // The new entry is applied to the image at once. The result is true only when
                    // the rear row-color bar height changed, between 0 and 3, and only then are
                    // the bar-dependent properties recalculated.
                    var isNecessaryToRecalculate = UpdateDisplayParameter();

                    if (isNecessaryToRecalculate)
                    {
                        this.RasterViewViewModel.RecalculateRasterBarDependentProperties();
                    }

                    // The entry is subscribed after the image update, so the handler reacts only
                    // to changes made from now on.
                    if (CurrentDisplayParameterOptionViewModel != null)
                    {
                        CurrentDisplayParameterOptionViewModel.Changed += OnCurrentDisplayParameterOptionChanged;
                    }
                }
            }
        }

        public ViewOptionEditorController DrawingViewOptionEditorController
        {
            get
            {
                // Created once and kept; Closed is wired here and nowhere else, and Cleanup is
                // where it is unhooked.
                if (this.drawingViewOptionEditorController == null)
                {
                    this.drawingViewOptionEditorController = new ViewOptionEditorController();
                    this.drawingViewOptionEditorController.Closed += OnDrawingViewOptionEditorClosed;
                }

                return this.drawingViewOptionEditorController;
            }
        }

        public bool IsOptionWindowVisible
        {
            get
            {
                return isOptionWindowVisible;
            }

            set
            {
                if (IsOptionWindowVisible != value)
                {
                    isOptionWindowVisible = value;

                    // The change notification is raised before the editor is shown or closed.
                    OnAutoPropertyChanged(nameof(IsOptionWindowVisible));

                    if (IsOptionWindowVisible)
                    {
                        // Shows the editor for the current options, with false as the second
                        // argument.
                        this.DrawingViewOptionEditorController.Show(VmfRasterViewBaseOptionsViewModel, false /* this.RasterViewViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Shape (other version) */);
                    }
                    else
                    {
                        // Close raises Closed, whose handler sets this property to false. The
                        // value is already false, so the setter returns at the equality check and
                        // does not recurse.
                        this.DrawingViewOptionEditorController.Close();
                    }
                }
            }
        }

        /// <summary>
        /// This hides the base property with a typed view of it. The getter throws
        /// InvalidCastException if the base holds an object of another type.
        /// </summary>
        public new TVmfRasterViewBaseOptionsViewModel VmfRasterViewBaseOptionsViewModel
        {
            get
            {
                return (TVmfRasterViewBaseOptionsViewModel)base.VmfRasterViewBaseOptionsViewModel;
            }

            set
            {
                base.VmfRasterViewBaseOptionsViewModel = value;
           }
        }
        #endregion

        #region Methods


        /// <summary>
        /// Called when the view model shuld clean up all resources.
        /// </summary>
        public override void Cleanup()
        {
            // Removes, in turn, each subscription the constructor made, tested with the same null
            // condition for the colors-and-settings data.
            if (VmfRasterViewBaseOptionsViewModel.GridOptionViewModel.ColorsAndSettingsForRasterViewsData != null) VmfRasterViewBaseOptionsViewModel.GridOptionViewModel.ColorsAndSettingsForRasterViewsData.Changed -= OnColorsAndSettingsForRasterViewsDataChanged;

            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            globalStatus.DrawingAttributes.Changed -= OnDrawingAttributesChanged;
            VmfRasterViewBaseOptionsViewModel.GridOptionViewModel.Changed -= OnGridOptionChanged;
            VmfRasterViewBaseOptionsViewModel.DisplayParameterOptionViewModel.Changed -= OnDisplayParameterOptionChanged;
            GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.PropertyChangedEvent -= OnOptionViewModelChanged;
            // The editor exists only if it was ever opened. Its Closed handler is removed before
            // Close, so closing it here does not set IsOptionWindowVisible or raise a property
            // change during cleanup.
            if (this.drawingViewOptionEditorController != null)
            {
                this.drawingViewOptionEditorController.Closed -= OnDrawingViewOptionEditorClosed;
                this.drawingViewOptionEditorController.Close();
            }

            // Drops the subscription the CurrentDisplayParameterOptionViewModel setter attached.
            if (CurrentDisplayParameterOptionViewModel != null)
            {
                CurrentDisplayParameterOptionViewModel.Changed -= OnCurrentDisplayParameterOptionChanged;
            }

            ((ViewModelBase)DisplayParameterControlViewModel).Cleanup();
        }

        public override void ClosePopups()
        {
            // The null-conditional call covers an editor that was never created. Closing an
            // existing editor fires Closed, which resets IsOptionWindowVisible to false.
            this.drawingViewOptionEditorController?.Close();
            base.ClosePopups();
        }
        /// <summary>
        /// Only GridOptionProperties.IsVisible has an effect; see UpdateRasterImageGridOption.
        /// </summary>
        protected virtual void OnGridOptionChanged(object sender, EventArgs<GridOptionProperties> e)
        {
            UpdateRasterImageGridOption(e.Argument, this.RasterViewViewModel.RasterImage);
        }


        /// <summary>
        /// Updates only the display parameter. May be called directly or from an outside undo/redo method.
        /// </summary>
        protected virtual bool UpdateDisplayParameter()
        {
            // Derived classes can override this hook; this version targets the view's own image
            // and returns whether a recalculation is needed.
            return UpdateRasterImageDisplayParameter(RasterViewViewModel.RasterImage);
        }

        /// <summary>
        /// Without an image nothing is applied and false is returned, so the caller skips the
        /// recalculation.
        /// </summary>
        protected bool UpdateRasterImageDisplayParameter(IRasterImage rasterImage)
        {
            if (rasterImage == null) return false;

            // Foreground, background and middle horizontal are set between one BeginInit and
            // EndInit pair. Only the middle horizontal step reports whether bar-dependent
            // properties must be recalculated.
            rasterImage.BeginInit();

            UpdateDisplayParameterForeground(rasterImage);

            UpdateDisplayParameterBackground(rasterImage);

            var isNecessaryToRecalculate = UpdateDisplayParameterMiddleHorizontal(rasterImage);

            rasterImage.EndInit();

            return isNecessaryToRecalculate;
        }

        protected void UpdateRasterImageGridOption(GridOptionProperties property, IRasterImage rasterImage)
        {
            if (rasterImage == null) return;

            // Every other grid property is ignored here; LoadGridOptions assigns the grid colors
            // and settings as a whole object.
            if (property == GridOptionProperties.IsVisible)
            {
                rasterImage.IsGridVisible = VmfRasterViewBaseOptionsViewModel.GridOptionViewModel.IsVisible;
            }
        }

        internal void LoadDisplayParameterOptions()
        {
            // Replays every option property; only CurrentEntry has an effect in
            // UpdateDisplayParameterOption.
            foreach (RasterViewDisplayParameterOptionProperties property in Enum.GetValues(typeof(RasterViewDisplayParameterOptionProperties)))
            {
                UpdateDisplayParameterOption(property);
            }
        }

        internal void LoadGridOptions(IRasterImage destinationRasterImage = null)
        {
            var rasterImage = destinationRasterImage ?? RasterViewViewModel.RasterImage;

            if (rasterImage == null) return;

            // The shared colors-and-settings object is assigned first. The loop then replays each
            // grid property, so IsGridVisible ends up matching the option.
            rasterImage.ColorsAndSettings = VmfRasterViewBaseOptionsViewModel.GridOptionViewModel.ColorsAndSettingsForRasterViewsData;

            foreach (GridOptionProperties property in Enum.GetValues(typeof(GridOptionProperties)))
            {
                this.UpdateRasterImageGridOption(property, rasterImage);
            }
        }

        internal void LoadToolTipOptions()
        {
            // Replays every tooltip property; only IsSymbolViewToolTipActive acts, and only in
            // drawing views.
            foreach (SymbolViewToolTipOptionProperties property in Enum.GetValues(typeof(SymbolViewToolTipOptionProperties)))
            {
                this.UpdateGeneralOption(property);
            }
        }

        internal virtual void UpdateBaseProperty(RasterViewBaseOptionProperties baseOptionProperties, IRasterImage destinationRasterImage = null)
        {
            // An explicit destination image lets a caller apply the option to an image other than
            // the view's; without one, the view's current image is used.
            IRasterImage rasterImage = destinationRasterImage ?? RasterViewViewModel.RasterImage;

            if (rasterImage == null) return;

            // Properties with no case here, such as ShowStitchDensityScaling, leave the image
            // unchanged at this level.
            switch (baseOptionProperties)
            {
                case RasterViewBaseOptionProperties.ShowBigShapeSymbol:
                    // True selects big shape symbols and false small ones; for drawing views the
                    // cursor echo is then redrawn.
                    if (VmfRasterViewBaseOptionsViewModel.ShowBigShapeSymbol) rasterImage.ShapeSymbolMode = RasterImageShapeSymbolMode.BigSymbols;
                    else rasterImage.ShapeSymbolMode = RasterImageShapeSymbolMode.SmallSymbols;

                    var drawingViewViewModel = this.RasterViewViewModel as DrawingViewViewModelBase;
                    if (drawingViewViewModel != null)
                    {
                        drawingViewViewModel.CursorEchoViewModel.UpdateRasterImageCursorEcho();
                    }

                    break;
                case RasterViewBaseOptionProperties.ShowNeedleAllocation:
                    // True maps to SymbolsLikePhx and false to NoSymbols.
                    rasterImage.NeedleAllocationMode = VmfRasterViewBaseOptionsViewModel.ShowNeedleAllocation ? RasterImageNeedleAllocationMode.SymbolsLikePhx : RasterImageNeedleAllocationMode.NoSymbols;
                    break;
                case RasterViewBaseOptionProperties.ShowRacking:
                    rasterImage.IsRacking = VmfRasterViewBaseOptionsViewModel.ShowRacking;
                    break;
                case RasterViewBaseOptionProperties.ShowStructureShadow:
                    rasterImage.IsStructureShadesVisible = VmfRasterViewBaseOptionsViewModel.ShowStructureShadow;
                    break;
                case RasterViewBaseOptionProperties.ShowSecondStitchLength:
                    if (VmfRasterViewBaseOptionsViewModel.ShowSecondStitchLength)
                    {
                        rasterImage.BeginInit();
                        // The cast happens before the integer division: a zoom of 9 gives height
                        // 4, and any zoom below 2 gives 0. Front and rear bars always get the same
                        // height.
                        rasterImage.FrontBars.SecondStitchLength.Height = (int)rasterImage.Zoom / 2;
                        rasterImage.RearBars.SecondStitchLength.Height = (int)rasterImage.Zoom / 2;
                        rasterImage.EndInit();
                    }
                    else
                    {
                        rasterImage.BeginInit(); //because of recalculation if secondStichLength is set

                        // A height of 0 on both front and rear bars hides the second stitch length
                        // rows.
                        rasterImage.FrontBars.SecondStitchLength.Height = 0;
                        rasterImage.RearBars.SecondStitchLength.Height = 0;
                        rasterImage.EndInit();
                    }
                    break;
            }
        }

        // (other version: every arm maps another version's foreground modes; its only caller is commented out)
        // /// <summary>
        // /// Values not listed here, such as Symbols, fall back to WorkingDirectionKnittingPattern.
        // /// </summary>
        // static RasterImageForegroundMode GetRasterImageForegroundMode(RasterViewImageForegroundMode rasterViewImageForegroundMode)
        // {
            // switch (rasterViewImageForegroundMode)
            // {
                // // case RasterViewImageForegroundMode.WorkingDirectionKnittingPattern: (other version)
                    // // return RasterImageForegroundMode.WorkingDirectionKnittingPattern;

                // // case RasterViewImageForegroundMode.StitchLength: (other version)
                    // // return RasterImageForegroundMode.StitchLength;

                // // case RasterViewImageForegroundMode.StitchDensity: (other version)
                    // // return RasterImageForegroundMode.StitchDensity;

                // // case RasterViewImageForegroundMode.CriticalDensities: (other version)
                    // // return RasterImageForegroundMode.CriticalDensities;

                // // case RasterViewImageForegroundMode.TransferStitchLength: (other version)
                    // // return RasterImageForegroundMode.TransferStitchLength;

                // default:
                    // return RasterImageForegroundMode.WorkingDirectionKnittingPattern;
            // }
        // }

        private void OnColorsAndSettingsForRasterViewsDataChanged(object sender, EventArgs<ColorsAndSettingsForRasterViewsDataProperties> e)
        {
        }

        private void OnCurrentDisplayParameterOptionChanged(object sender, EventArgs<RasterViewDisplayParameterEntryProperties> e)
        {
            // This is null for views that are not drawing views, so every null-conditional call
            // below is skipped for them.
            var drawingViewViewModel = RasterViewViewModel as DrawingViewViewModelBase;
            switch (e.Argument)
            {
                // Only the changed part of the entry is applied again, outside any BeginInit and
                // EndInit pair.
                case RasterViewDisplayParameterEntryProperties.Foreground:
                    this.UpdateDisplayParameterForeground(RasterViewViewModel.RasterImage);
                    break;

                case RasterViewDisplayParameterEntryProperties.MiddleHorizontal:
                    var isNecessaryToRecalculate = this.UpdateDisplayParameterMiddleHorizontal(RasterViewViewModel.RasterImage);
                    // When the rear row-color height changed, the bar-dependent properties and
                    // then the drawing element size are recalculated.
                    if (isNecessaryToRecalculate)
                    {
                        RasterViewViewModel.RecalculateRasterBarDependentProperties();
                        drawingViewViewModel?.CursorEchoViewModel.UpdateSizeOfDrawingElementAndRecalculate();
                    }
                    break;

                case RasterViewDisplayParameterEntryProperties.Background:
                    UpdateDisplayParameterBackground(RasterViewViewModel.RasterImage);
                    break;
            }

            // The echo refresh runs for every argument, including values with no case above.
            drawingViewViewModel?.CursorEchoViewModel.UpdateRasterImageCursorEcho();
            drawingViewViewModel?.ExternalDrawingComponentsManagementViewModel.CreateNdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho(true);
            drawingViewViewModel?.CursorEchoViewModel.UpdateRasterImageCursorEcho();
        }

        private void OnDisplayParameterOptionChanged(object sender, EventArgs<RasterViewDisplayParameterOptionProperties> e)
        {
            // An option-level change; only CurrentEntry leads to any work.
            UpdateDisplayParameterOption(e.Argument);
        }

        private void OnDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
        {
            // do nothing if the raster view has not yet been loaded
            if (CurrentDisplayParameterOptionViewModel == null) return;

            // if present, the width/height of the knitted fabric background yarn may have changed (when selecting existing floats, the height may have changed)
            if (false /* e.Argument == DrawingAttributeKind.SelectedPatternElements (other version) */)
            {
                var activeView = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView();
                if (activeView != null)
                {
                    if (!(activeView is IDocumentWindowDrawingViewViewModelBase)) return;

                    IDrawingAttribute.IDrawingAttributePatternElement drawingAttributePatternElement;
                    if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement, out drawingAttributePatternElement))
                    {
                        if (drawingAttributePatternElement != null && false /* drawingAttributePatternElement.SourcePatternElementData.MetaData.Source == PatternElementSource.NdStitchTextileCloth (other version) */)
                        {
                            drawingAttributePatternElement.SetViewMode(CurrentDisplayParameterOptionViewModel.Foreground, CurrentDisplayParameterOptionViewModel.Background, CurrentDisplayParameterOptionViewModel.MiddleHorizontal);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Keeps the flag in step when the editor closes by itself, so that setting it to true
        /// later shows the editor again.
        /// </summary>
        private void OnDrawingViewOptionEditorClosed(object sender, EventArgs eventArgs)
        {
            IsOptionWindowVisible = false;
        }

        private void OnOptionViewModelChanged(object sender, SymbolViewToolTipOptionProperties e)
        {
            // Routes a tooltip option change to the same method LoadToolTipOptions uses.
            UpdateGeneralOption(e);
        }

        /// <summary>
        /// Update background display parameter.
        /// </summary>
        private void UpdateDisplayParameterBackground(IRasterImage rasterImage)
        {
            // The background mode is copied straight from the current entry, with no mapping.
            rasterImage.BackgroundMode = CurrentDisplayParameterOptionViewModel.Background;
        }

        /// <summary>
        /// Update foreground display parameter.
        /// </summary>
        private void UpdateDisplayParameterForeground(IRasterImage rasterImage)
        {
            var rasterViewImageForegroundMode = CurrentDisplayParameterOptionViewModel.Foreground;
            switch (rasterViewImageForegroundMode)
            {
                // case RasterViewImageForegroundMode.WorkingDirectionKnittingPattern: (other version)
                // case RasterViewImageForegroundMode.StitchLength: (other version)
                // case RasterViewImageForegroundMode.StitchDensity: (other version)
                // case RasterViewImageForegroundMode.CriticalDensities: (other version)
                // case RasterViewImageForegroundMode.TransferStitchLength: (other version)
                    // rasterImage.ForegroundMode = GetRasterImageForegroundMode(CurrentDisplayParameterOptionViewModel.Foreground);
                    // // Every color-based foreground mode turns the symbols off. In Symbols mode the
                    // // foreground mode is left as it was and only the symbols are turned on.
                    // rasterImage.SymbolMode = RasterImageSymbolMode.NoSymbols;
                    // break;

                // case RasterViewImageForegroundMode.Symbols: (other version)
                    // rasterImage.SymbolMode = RasterImageSymbolMode.SymbolsOnKnittedFabric;
                    // break;
            }
        }

        /// <summary>
        /// Update Middle horizontal (display) parameter.
        /// </summary>
        private bool UpdateDisplayParameterMiddleHorizontal(IRasterImage rasterImage)
        {
            // With no image, false is returned and nothing changes.
            if (rasterImage == null) return false;

            var isNecessaryToRecalculate = false;

            // A MiddleHorizontal value shows the rear row-color bar at height 3 with that control
            // data kind; null hides the bar with height 0. For example, switching to an entry
            // without a value changes the height from 3 to 0 and returns true, while switching
            // between two entries that both have values keeps 3 and returns false.
            if (CurrentDisplayParameterOptionViewModel.MiddleHorizontal != null)
            {
                var height = 3;
                // The comparison must come before the assignment, because after it the two heights
                // are always equal.
                if (rasterImage.RearBars.RowColor.Height != height) isNecessaryToRecalculate = true;
                rasterImage.RearBars.RowColor.Height = height;
                rasterImage.RearBars.RowColor.Kind = RowColorKind.ControlData;
                rasterImage.RearBars.RowColor.ControlDataKind = CurrentDisplayParameterOptionViewModel.MiddleHorizontal.Value;
            }
            else
            {
                var height = 0;
                if (rasterImage.RearBars.RowColor.Height != height) isNecessaryToRecalculate = true;
                rasterImage.RearBars.RowColor.Height = height;
            }

            return isNecessaryToRecalculate;
        }
        private void UpdateDisplayParameterOption(RasterViewDisplayParameterOptionProperties property)
        {
            // Every other option property is ignored.
            if (property == RasterViewDisplayParameterOptionProperties.CurrentEntry)
            {
                // Finds the collection entry whose Id equals CurrentEntry. If none matches, the
                // current entry stays as it was, but the active status and echoes below are still
                // refreshed.
                var vmfCurrentDisplayParameterOptionViewModel = VmfRasterViewBaseOptionsViewModel.DisplayParameterOptionViewModel.Collection.FirstOrDefault(itm => itm.Id == VmfRasterViewBaseOptionsViewModel.DisplayParameterOptionViewModel.CurrentEntry);

                var oldMiddleHorizontalStatus = false;
                if (vmfCurrentDisplayParameterOptionViewModel != null)
                {
                    // This is true only when exactly one of the old and new entries has a
                    // MiddleHorizontal value, meaning the row-color height flips between 0 and 3.
                    // It stays false on the first load, when there is no previous entry.
                    if (CurrentDisplayParameterOptionViewModel != null) oldMiddleHorizontalStatus = (CurrentDisplayParameterOptionViewModel.MiddleHorizontal != null) != (vmfCurrentDisplayParameterOptionViewModel.MiddleHorizontal != null);
                    // The setter applies the new entry to the image, recalculates if needed and
                    // moves the Changed subscription.
                    CurrentDisplayParameterOptionViewModel = vmfCurrentDisplayParameterOptionViewModel;
                }

                DisplayParameterControlViewModel.UpdateActiveStatus();

                var drawingViewViewModel = RasterViewViewModel as DrawingViewViewModelBase;
                if (drawingViewViewModel != null)
                {
                    // Order matters: first the hit-point raster and drawing echo, then the drawing
                    // element size if the row-color height flipped, and last the cursor echo.
                    drawingViewViewModel.ExternalDrawingComponentsManagementViewModel.CreateNdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho(true);
                    if (oldMiddleHorizontalStatus) drawingViewViewModel.CursorEchoViewModel.UpdateSizeOfDrawingElementAndRecalculate();
                    drawingViewViewModel.CursorEchoViewModel.UpdateRasterImageCursorEcho();
                }
            }
        }

        private void UpdateGeneralOption(SymbolViewToolTipOptionProperties e)
        {
            var drawingViewViewModel = this.RasterViewViewModel as DrawingViewViewModelBase;
            // Tooltip options affect only drawing views; other views return here.
            if (drawingViewViewModel == null) return;

            switch (e)
            {
                case SymbolViewToolTipOptionProperties.IsSymbolViewToolTipActive:

                    // Only a switch to active pushes an update to the needle data tooltip;
                    // deactivating does nothing here.
                    if (GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive)
                    {
                        drawingViewViewModel.NeedleDataToolTipViewModel.UpdateAfterIsActiveChanged();
                    }

                    break;
                // case SymbolViewToolTipOptionProperties.CurrentConfigurationType: (other version)

                    // switch (GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.CurrentConfigurationType)
                    // {
                        // case ToolTipConfigurationType.Comma:

                            // var commaToolTipConfigurationViewModel = GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.CommaConfigurationViewModel;
                            // drawingViewViewModel.NeedleDataToolTipViewModel.UpdateToolTipConfigurationViewModel(commaToolTipConfigurationViewModel);

                            // break;
                        // case ToolTipConfigurationType.Dot:

                            // var dotToolTipConfigurationViewModel = GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.DotConfigurationViewModel;
                            // drawingViewViewModel.NeedleDataToolTipViewModel.UpdateToolTipConfigurationViewModel(dotToolTipConfigurationViewModel);

                            // break;
                        // case ToolTipConfigurationType.Minus:

                            // var minusToolTipConfigurationViewModel = GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.MinusConfigurationViewModel;
                            // drawingViewViewModel.NeedleDataToolTipViewModel.UpdateToolTipConfigurationViewModel(minusToolTipConfigurationViewModel);

                            // break;
                    // }

                    // break;
            }
        }
        #endregion
    }
}
