/*
 * Backs a tooltip for the needle-bar area of a drawing view, exposing header text, footer text,
 * content and visibility as bindable properties that notify only when their value actually
 * changes. The constructor hooks drawing-attribute changes, module-collection changes and the
 * tooltip option view model, and Cleanup detaches those handlers and drops the references. When
 * the control data kind under the mouse changes, OnCurrentMouseControlDataKindChanged reads the
 * topmost column under the mouse and fills the properties. In KeDataView mode the content is a
 * shared drawing tooltip view model; in other modes the footer shows the column number. Visibility
 * follows the option's control-data tooltip flag and defaults to true.
 */
using Microsoft.Xaml.Behaviors;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Icons;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip;
using Phx.Components.UI.RasterViews.Views.RasterViews;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Drawing;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ycs;
using Phx.Components.ViewModelFactory.Repositories;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Translation;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Media;
using System;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.UI.RasterViews.ViewModels.ToolTips
{
    public class NdBarAreaTooltipViewModel: BindingBase, ICleanup
    {
        public NdBarAreaTooltipViewModel(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            DrawingViewViewModelBase = drawingViewViewModelBase;
            DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.Changed += OnDrawingAttributesChanged;
            // One drawing tooltip view model is built per instance and reused on every hover; its
            // StartColumn and EndColumn are updated in place rather than replaced.
            drawingViewModelTooltip = new NdBarArea.NdBarTooltipDrawingViewModel(this);
            // GeneralOptionViewModel may be null, leaving the option null and unsubscribed.
            // Assigning through the property subscribes to the option's changes.
            ToolTipOptionViewModel = Factory.GetOptionManagementViewModel().GeneralOptionViewModel?.SymbolViewToolTipOptionViewModel;
            // Set after the option is assigned and not read from it, so the tooltip starts visible
            // until the option raises a change, whatever the option's flag is.
            IsVisible = true;
            drawingViewViewModelBase.PatternProjectData.ModuleCollection.CollectionChanged += OnKeCollectionOnCollectionChanged;
        }

        /// <summary>
        /// Readonly, so the same instance is both assigned as content and given column numbers.
        /// </summary>
        private readonly NdBarArea.NdBarTooltipDrawingViewModel drawingViewModelTooltip;

        private ViewModelFactory.Base.IRepositoryItem contentAsVmFactoryRepository;

        /// <summary>
        /// Like the other bindable properties here, the setter raises a notification only when the
        /// reference differs, so assigning the same content again does not refresh bindings.
        /// </summary>
        public IRepositoryItem ContentAsVmFactoryRepository
        {
            get => contentAsVmFactoryRepository;
            set
            {
                if (contentAsVmFactoryRepository != value)
                {
                    contentAsVmFactoryRepository = value;
                    OnAutoPropertyChanged(nameof(ContentAsVmFactoryRepository));
                }
            }
        }
        /// <summary>
        /// Private setter. Cleanup nulls it, so the mouse handlers must not run after Cleanup
        /// because they dereference it without a check.
        /// </summary>
        public DrawingViewViewModelBase DrawingViewViewModelBase { get; private set; }

        private string footerText;
        public string FooterText
        {
            get => footerText;
            set
            {
                if (footerText != value)
                {
                    footerText = value;
                    OnAutoPropertyChanged(nameof(FooterText));
                }
            }
        }

        private FullSizeRasterView fullSizeRasterView;
        private FullSizeRasterViewViewModel fullSizeRasterViewViewModel;

        private string headerText;
        public string HeaderText
        {
            get => headerText;
            set
            {
                if (headerText != value)
                {
                    headerText = value;
                    OnAutoPropertyChanged(nameof(HeaderText));
                }
            }
        }

        private bool isVisible;
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    OnAutoPropertyChanged(nameof(IsVisible));
                }
            }
        }

        ISymbolViewToolTipOptionViewModel toolTipOptionViewModel;

        /// <summary>
        /// The setter unhooks the previous option before hooking the new one, so at most one option
        /// view model holds this handler. Reassigning the same instance is skipped and does not
        /// subscribe twice.
        /// </summary>
        private ISymbolViewToolTipOptionViewModel ToolTipOptionViewModel
        {
            get => toolTipOptionViewModel;
            set
            {
                if (toolTipOptionViewModel != value)
                {
                    if(toolTipOptionViewModel != null)
                    {
                        toolTipOptionViewModel.PropertyChangedEvent -= OnToolTipOptionChanged;
                    }
                    toolTipOptionViewModel = value;
                    if (toolTipOptionViewModel != null)
                    {
                        toolTipOptionViewModel.PropertyChangedEvent += OnToolTipOptionChanged;
                    }
                }
            }
        }

        public void Cleanup()
        {
            // Clears the backing field directly, after removing the handler, rather than going
            // through the setter.
            if (toolTipOptionViewModel != null)
            {
                toolTipOptionViewModel.PropertyChangedEvent -= OnToolTipOptionChanged;
                toolTipOptionViewModel = null;
            }
            if (DrawingViewViewModelBase != null)
            {
                // The module collection is reached here through StateData and PatternProject with
                // null checks, so a missing link skips only this unsubscription.
                var moduleCollection = DrawingViewViewModelBase.StateData?.PatternProject?.ModuleCollection;
                if (moduleCollection != null)
                {
                    moduleCollection.CollectionChanged -= OnKeCollectionOnCollectionChanged;
                }
                // Handlers are removed before DrawingViewViewModelBase is nulled, because they are
                // reached through it.
                DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.Changed -= OnDrawingAttributesChanged;

                DrawingViewViewModelBase = null;
            }

            if (fullSizeRasterViewViewModel != null)
            {
                fullSizeRasterViewViewModel.Cleanup();
                fullSizeRasterViewViewModel = null;
            }
            if (fullSizeRasterView != null)
            {
                fullSizeRasterView.DataContext = null;
                fullSizeRasterView = null;
            }
        }

        protected virtual void OnDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
        {
            if (sender != DrawingViewViewModelBase.GlobalStatus.DrawingAttributes)
            {
                return;
            }

            switch (e.Argument)
            {
                // case DrawingAttributeKind.StitchControlDataSetting_CounterweightType: (other version)
                    // (ContentAsVmFactoryRepository as UI.RasterViews.ViewModels.CdArea.ToolTip.ControlDataToolTipInTableStyleViewModel)?.UpdateForGsValues(ControlDataKind.CwType);
                    // break;
                // case DrawingAttributeKind.StitchControlDataSetting_NonKnitPlateDirectorySetting: (other version)
                    // (ContentAsVmFactoryRepository as UI.RasterViews.ViewModels.CdArea.ToolTip.ControlDataToolTipInTableStyleViewModel)?.UpdateForGsValues(ControlDataKind.NkpDir);
                    // break;
                // case DrawingAttributeKind.Menu_FsSettings_YarnCarrierSystemSetting: (other version)
                    // (ContentAsVmFactoryRepository as UI.RasterViews.ViewModels.CdArea.ToolTip.ControlDataToolTipInTableStyleViewModel)?.UpdateForGsValues(ControlDataKind.Ycs);
                    // break;
                // case DrawingAttributeKind.SelectedCsgFilePath: (other version)
                    // (ContentAsVmFactoryRepository as UI.RasterViews.ViewModels.CdArea.ToolTip.ControlDataToolTipInTableStyleViewModel)?.UpdateForGsValues(ControlDataKind.Csg);
                    // break;
                // case DrawingAttributeKind.StitchControlDataSetting_KnitPlateDirectorySetting: (other version)
                    // (ContentAsVmFactoryRepository as UI.RasterViews.ViewModels.CdArea.ToolTip.ControlDataToolTipInTableStyleViewModel)?.UpdateForGsValues(ControlDataKind.PpDir);
                    // break;
            }
        }

        internal void OnCurrentMouseControlDataInfoBaseChanged()
        {
            var currentTopMostRowData = StateDataBusinessHelper.GetRowByIndexOfTopmostState(
                DrawingViewViewModelBase, DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated);
            if (false /* DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse == RasterImageControlDataKind.YarnCarrierIndex (other version) */)
            {
                SetYcsTooltipContent(currentTopMostRowData);
            }
        }

        internal void OnCurrentMouseControlDataKindChanged()
        {
            // Leaving the area returns without touching the properties, so the last header,
            // content and footer remain as they were.
            if (!DrawingViewViewModelBase.IsMouseOverNdBarArea)
            {
                return;
            }

            IColumnData columnDataUnderMouse = StateDataBusinessHelper.GetColumnByIndexOfTopmostState(
                DrawingViewViewModelBase,
                DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_Validated);
            RasterImageControlDataKind? dataKindUnderMouse = DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse;
            // If the mouse index has no column in the topmost state, or there is no data kind
            // under the mouse, all three displayed values are cleared and the tooltip has nothing
            // to show.
            if (columnDataUnderMouse == null || dataKindUnderMouse == null ||
                !DrawingViewViewModelBase.IsMouseOverNdBarArea)
            {
                HeaderText = null;
                ContentAsVmFactoryRepository = null;
                FooterText = null;
                return;
            }

            // In KeDataView mode only the drawing content is shown. The hovered column becomes its
            // end column, while its start column keeps whatever was last set outside this mode.
            if (DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.WorkingMode ==
                WorkingModeKind.KeDataView)
            {
                HeaderText = null;
                ContentAsVmFactoryRepository = drawingViewModelTooltip;
                drawingViewModelTooltip.EndColumn = columnDataUnderMouse.ColumnNumber;
                FooterText = null;
                return;
            }

            // StartColumn is set only on this path. For example, hovering column 5 in another mode
            // and then column 9 in KeDataView leaves the drawing tooltip spanning 5 to 9.
            drawingViewModelTooltip.StartColumn = columnDataUnderMouse.ColumnNumber;
            ControlDataKind indexType = ControlDataKindHelper.ToControlDataKind(dataKindUnderMouse);
            // The validated index is zero-based, so it is shifted to a one-based label. Index 0
            // gives the footer "# 1".
            int currentMousePositionInStateColumnIndex = DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_Validated + 1;
            FooterText = $"# {currentMousePositionInStateColumnIndex}";
            // A kind that converts to zero stops here, after the footer is set, with the header
            // and content left from the previous call.
            if (indexType == (ControlDataKind)0 /* ControlDataKind.Unknown (other version; 0 is "no control data kind" here) */)
            {
                return;
            }

            // The content is always taken from the needle-bar entry of the column, not from the
            // kind under the mouse; the extra out value is discarded.
            // (other version: ControlDataKind holds no NdBar, the column's needle-bar entry)
            // ContentAsVmFactoryRepository = columnDataUnderMouse.GetOrDefault(ControlDataKind.NdBar).GetControlDataToolTipViewModel(DrawingViewViewModelBase, DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_Validated, out _);
        }

        private void OnKeCollectionOnCollectionChanged(object sender,
            EventArgs<ModuleCollectionChangeType, IModuleRegionHost> eventArgs)
        {
            // Collection changes can be raised off the UI thread. The handler then re-enters
            // itself synchronously through the UI dispatcher, so the caller blocks until the UI
            // thread has run it, and the work happens only on the UI thread.
            if (!ApplicationSettings.UIDispatcher.CheckAccess())
            {
                ApplicationSettings.UIDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() => OnKeCollectionOnCollectionChanged(sender, eventArgs)));
                return;
            }

            if (false /* eventArgs.FirstArgument == ModuleCollectionChangeType.Removing (other version) */)
            {
                if (fullSizeRasterViewViewModel != null)
                {
                    fullSizeRasterViewViewModel.Cleanup();
                    fullSizeRasterViewViewModel = null;
                }
                if (fullSizeRasterView != null)
                {
                    fullSizeRasterView.DataContext = null;
                    fullSizeRasterView = null;
                }
            }
        }

        private void OnToolTipOptionChanged(object sender, SymbolViewToolTipOptionProperties e)
        {
            // A missing option falls back to visible. For example, if the option is null,
            // IsVisible becomes true; if the option's flag is false, the tooltip is hidden.
            IsVisible = ToolTipOptionViewModel?.IsSymbolViewControlDataToolTipActive ?? true;    //IsVisible shall be true by default
        }

        /// <summary>
        /// Sets the YCS tooltip content.
        /// </summary>
        /// <param name="rowData">The row information.</param>
        private void SetYcsTooltipContent(IRowData rowData)
        {
            HeaderText = TranslationManager.Translation["ShowYarnCarrierCdSubContextRowBar"].ToString();
            if (DrawingViewViewModelBase is TechnicViewViewModel technicViewViewModel &&
                technicViewViewModel.SinglePatternDataViewModel.TechnicStateViewModel != null)
            {
                IControlDataYcsToolTipViewModel controlDataYcsToolTipViewModel = technicViewViewModel.SinglePatternDataViewModel.TechnicStateViewModel.GetYcsToolTipViewModel(rowData);
                if (technicViewViewModel.CurrentMouseControlDataInfoBase is CdInfoYcs selectedYarnCarriers &&
                    controlDataYcsToolTipViewModel.YcsToolTipItems.Any() &&
                    selectedYarnCarriers.ControlDataYcIndex < controlDataYcsToolTipViewModel.YcsToolTipItems.Count)
                {
                    IControlDataItemYcsToolTipViewModel item = controlDataYcsToolTipViewModel.YcsToolTipItems[selectedYarnCarriers.ControlDataYcIndex];
                    ContentAsVmFactoryRepository = item;
                    return;
                }
            }

            ContentAsVmFactoryRepository = null;
        }
    }
}
