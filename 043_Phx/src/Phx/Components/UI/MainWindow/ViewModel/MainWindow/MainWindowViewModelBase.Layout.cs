/*
 * Restores or reloads the main window's docking layout and reopens the views tied to pattern data
 * that is in edit mode. InitializeLayout and ReloadLayout raise the view's loading flag, pass a
 * layout XML element through the dock-site serializer, and open a fallback view when no document
 * window remains. They then focus the first document, restore window placement from a string and
 * clear the flags. OnDocumentWindowLayoutChanged acts only while that view flag is raised, so the
 * ribbon's layout selection follows layout changes made during loading. LayoutInitializedFinish
 * and OpenInEditKnittingElements reopen edit-mode modules, pattern elements and arrangements, and
 * ResetLayoutInformation clears the shared InterProcessData record of which documents were open
 * and where.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.Service;
using Phx.Components.UI.MainWindow.View.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Extensions;
using Phx.Components.PatternEngine.Checking;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow
{
    /// <summary>
    /// Provides the base class for all main window view models.
    /// </summary>
    public abstract partial class MainWindowViewModelBase : ViewModelBase, IToolWindowManagerService, IEventAggregatorConsumer<ActivateHelpMessage>,
        IHotkeyConfigurationMainWindowViewModel, IHotKeyMouseOverService, IEventAggregatorConsumer<EvidenceMessageOutput>
    {
        /// <summary>
        /// Runs after the layout is in place. It focuses the dock site, then opens one floating
        /// raster view per edit-mode module and then one per edit-mode pattern element, each
        /// restored from the state data saved with that element.
        /// </summary>
        internal virtual void LayoutInitializedFinish()
        {
            DockSiteControl.Focus();
            switch (MainWindowType)
            {
                // Only the Cpn variants check the machine gauge; CpsDesign sets up the graphic
                // adapter without it, and the remaining listed types only verify elements. Any
                // window type not listed skips verification entirely.
                // other version: case MainWindowType.Cpn:
                //     VerifyMachineGaugeInPattern();
                //     SetupGraphicAdapter();
                //     VerifyAllElementsInPattern(false);
                //     break;
                // other version: case MainWindowType.CpnConfigure:
                //     VerifyMachineGaugeInPattern();
                //     SetupGraphicAdapter();
                //     VerifyAllElementsInPattern(false);
                //     break;
                // other version: case MainWindowType.CpsDesign:
                //     SetupGraphicAdapter();
                //     VerifyAllElementsInPattern(false);
                //     break;
                // other version: case MainWindowType.CpsTeachIn:
                // other version: case MainWindowType.ColorView:
                // other version: case MainWindowType.ThumbnailGenerator:
                // other version: case MainWindowType.FruMetadata:
                // other version: case MainWindowType.FruAnalzer:
                // other version: case MainWindowType.YarnInspection:
                //     VerifyAllElementsInPattern(false);
                //     break;
            }

            // An empty module collection skips straight to the pattern elements.
            if (PatternProjectDataViewModel.PatternProjectData.ModuleCollectionInEditMode.Modules.Any())
            {
                foreach (var m in PatternProjectDataViewModel.PatternProjectData.ModuleCollectionInEditMode.Modules)
                {
                    // The repository item is looked up by the module's unflagged key. The as cast
                    // leaves reference null when the item is not an IModuleViewModelBase, and the
                    // parameter then carries that null.
                    var reference = PatternProjectDataViewModel.RepositoryCollectionViewModel
                            .GetKnittingActionItemViewModel(m.Key.UnFlaggedKey) as IModuleViewModelBase;
                    // OpenFloating makes the view open as a floating window rather than docked,
                    // and StateData carries the element's saved view state into it.
                    var rasterViewKnittingElementParameter = new OpenRasterViewKnittingElementParameter()
                    {
                        StateData = m.StateData,
                        ModuleViewModelBase = reference,
                        OpenFloating = true
                    };
                    var knittingElementParameter = rasterViewKnittingElementParameter;
                    this.ViewManagerService.OpenView(knittingElementParameter);
                }
            }

            // Nothing follows the pattern-element loop, so an empty collection simply ends the
            // method here.
            if (!PatternProjectDataViewModel.PatternProjectData.PatternElementCollectionInEditMode.PatternElements.Any())
            {
                return;
            }

            foreach (var patternElementData in PatternProjectDataViewModel.PatternProjectData.PatternElementCollectionInEditMode.PatternElements)
            {
                // The view model is matched by key equality. When no item in the collection has
                // that key, source is null.
                var source = PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Key.Equals(patternElementData.Key));

                var rasterViewPatternElementParameter = new OpenRasterViewPatternElementParameter()
                {
                    StateData = patternElementData.StateData,
                    PatternElementLocalViewModel = source,
                    OpenFloating = true
                };

                var patternElementParameter = rasterViewPatternElementParameter;
                this.ViewManagerService.OpenView(patternElementParameter);
            }
        }

        /// <summary>
        /// Reacts only while a layout is being loaded, meaning the view's IsLoadingLayout is true
        /// as set by InitializeLayout or ReloadLayout. Layout changes at any other time are
        /// ignored.
        /// </summary>
        private void OnDocumentWindowLayoutChanged(object sender, EventArgs e)
        {
            if (!MainWindowBaseView.IsLoadingLayout)
            {
                return;
            }

            // The ribbon first marks the layout as changed. It then reselects the current
            // configuration by its Id without loading it again, so the selection moves but no
            // second layout load starts.
            RibbonViewModel.SelectChangedLayout();
            RibbonViewModel.SelectLayoutWithoutLoadIt(OptionManagementViewModel.LayoutConfigurationViewModel.CurrentConfigurationViewModel.Id);
        }

        /// <summary>
        /// Dockings the window closed.
        /// </summary>
        /// <param name="dockingViewModel">The docking view model.</param>
        internal void DockingWindowClosed(DockingViewModelBase dockingViewModel)
        {
            // Only forwards the closed window to the dialog container service. No other state of
            // this class changes here.
            DialogContainerService.OnDockingWindowClosed(dockingViewModel);
        }

        /// <summary>
        /// Handles the <see cref="E:PrimaryDocumentChanged"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DockingWindowEventArgs"/> instance containing the event data.</param>
        private void OnPrimaryDocumentChanged(object sender, DockingWindowEventArgs e)
        {
            // The dialog container is told first. CurrentActiveDocumentWindow is then refreshed
            // before the ribbon updates its active document, its contextual tab and its drawing
            // options.
            DialogContainerService.OnPrimaryDocumentChanged();
            CurrentActiveDocumentWindow = GetCurrentActiveDocument();
            RibbonViewModel.UpdateActiveDocument();
            RibbonViewModel.UpdateContextualTab(false);
            RibbonViewModel.DrawingOptionsControlViewModel.OnPrimaryDocumentChanged(sender, e);
        }

        /// <summary>
        /// A single-document application takes its content from
        /// GetSingleDocumentApplicationContent. Otherwise the primary document's DataContext is
        /// used, and the result is null when there is no dock site, no primary document, or a
        /// DataContext of another type.
        /// </summary>
        private DocumentWindowViewModelBase? GetCurrentActiveDocument()
        {
            if (IsSingleDocumentApplication)
            {
                return GetSingleDocumentApplicationContent();
            }

            return DockSiteControl?.PrimaryDocument?.DataContext as DocumentWindowViewModelBase;
        }

        /// <summary>
        /// Opens a view for every color arrangement key, then every module arrangement key, then
        /// every module key in edit mode, in that order. All three services are reached through the
        /// ribbon's ApplicationService.
        /// </summary>
        private void OpenInEditKnittingElements()
        {
            var colorArrangementService = RibbonViewModel.ApplicationService;
            foreach (var key in PatternProjectDataViewModel.PatternProjectData.ColorArrangementCollectionInEditMode.ColorArrangementKeys)
            {
                colorArrangementService.ColorArrangementService.OpenViewForColorArrangementElement(PatternProjectDataViewModel.PatternProjectData, key);
            }

            foreach (var key in
                PatternProjectDataViewModel.PatternProjectData.ModuleArrangementCollectionInEditMode.ModuleArrangementKeys)
            {
                colorArrangementService.ModuleArrangementService.OpenViewForModuleArrangementElement(PatternProjectDataViewModel.PatternProjectData, key);
            }

            foreach (var keyInCollection in PatternProjectDataViewModel.PatternProjectData.ModuleCollectionInEditMode.ModuleKeys)
            {
                colorArrangementService.ModuleService.OpenViewForModule(PatternProjectDataViewModel.PatternProjectData, keyInCollection);
            }
        }

        /// <summary>
        /// Without a dock site the method returns before any flag is set. A null
        /// layoutConfiguration skips the serializer, but the fallback view, the edit-mode views,
        /// focus and placement steps still run.
        /// </summary>
        private void InitializeLayout(XElement? layoutConfiguration, XElement? viewConfiguration, string? positionSizeAndWindowsState)
        {
            if (DockSiteControl == null)
            {
                return;
            }

            // Pattern bundles loaded with schema version "10.0" skip the saved layout and get the
            // default layout configuration instead. Both loading flags are cleared here because
            // this branch returns before the normal reset at the end.
            // other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternBundle && LoadedSchemaVersion == "10.0" (no such kind here)
            if (false)
            {
                ReloadLayout(OptionManagementViewModel.LayoutConfigurationViewModel.DefaultLayoutConfigurationViewModel);
                IsLoadingLayout = false;
                MainWindowBaseView.IsLoadingLayout = false;
                return;
            }

            // Both flags are raised before the dock site is touched, so layout-change events fired
            // during loading reach OnDocumentWindowLayoutChanged.
            IsLoadingLayout = true;
            MainWindowBaseView.IsLoadingLayout = true;
            if (layoutConfiguration != null)
            {
                // When the attribute exists it is rewritten to "All" before the XML is serialized
                // to a string. When it is absent the XML is passed on unchanged.
                var serializationFormatAttribute = layoutConfiguration.Attribute("SerializationFormat");
                if (serializationFormatAttribute != null)
                {
                    serializationFormatAttribute.Value = "All";
                }

                // In a multi-document application every document window is first made closable, so
                // that CloseAllDocuments can close all of them. The items are then rebuilt from
                // viewConfiguration inside a BeginUpdate and EndUpdate batch, and finally none is
                // left marked active.
                if (!IsSingleDocumentApplication)
                {
                    DocumentWindowItems.ForEach(itm => itm.CanClose = true);
                    DockSiteControl.CloseAllDocuments();
                    DocumentWindowItems.BeginUpdate();
                    if (viewConfiguration != null)
                    {
                        LoadViewConfiguration(viewConfiguration);
                    }

                    DocumentWindowItems.EndUpdate();
                    DocumentWindowItems.ForEach(itm => itm.IsActive = false);
                }

                // The serializer reads the layout XML in string form and then applies it to the
                // dock site.
                dockSiteLayoutSerializer.LoadFromString(layoutConfiguration.ToString());
                dockSiteLayoutSerializer.ApplyTo(DockSiteControl);
            }

            // When loading left no document window, a fallback view is opened. The edit-mode
            // elements are reopened afterwards in every case.
            if (this.DocumentWindowItems.Count == 0)
            {
                this.OpenAnyViewAfterLayoutReload();
            }
            OpenInEditKnittingElements();

            // other version: ApplicationSettings.ApplicationKind != ApplicationKind.CpsCore (no such kind here)
            if (true)
            {
                TryToFocusFirstDocument();
            }

            // Placement, size and window state are restored only when an application main window
            // exists and the string is non-empty. A null or empty string leaves the window as it
            // is.
            if (Application.Current?.MainWindow is not null && !string.IsNullOrEmpty(positionSizeAndWindowsState))
            {
                Application.Current.MainWindow.SetPositionSizeAndWindowsState(positionSizeAndWindowsState);
            }

            // Both flags drop only after all views are open and focused, so every layout-change
            // event raised up to this point is treated as part of loading.
            IsLoadingLayout = false;
            MainWindowBaseView.IsLoadingLayout = false;
        }

        /// <summary>
        /// Applies a layout on top of the current state. CanKeepExistingDocumentWindowsOpen keeps
        /// open documents in place. Unlike InitializeLayout, it neither closes nor rebuilds the
        /// document items and does not reopen edit-mode elements.
        /// </summary>
        private void ReloadLayout(XElement? layoutConfiguration, string? positionSizeAndWindowsState)
        {
            if (DockSiteControl == null)
            {
                return;
            }

            // Only the view's flag is raised at the start, which is the flag
            // OnDocumentWindowLayoutChanged reads. Both flags are cleared at the end.
            MainWindowBaseView.IsLoadingLayout = true;
            if (layoutConfiguration != null)
            {
                dockSiteLayoutSerializer.CanKeepExistingDocumentWindowsOpen = true;
                // After the two writes the attribute holds "All", the same value InitializeLayout
                // sets.
                var serializationFormatAttribute = layoutConfiguration.Attribute("SerializationFormat");
                if (serializationFormatAttribute != null)
                {
                    serializationFormatAttribute.Value = "ToolWindowsOnly";
                    serializationFormatAttribute.Value = "All";
                }

                dockSiteLayoutSerializer.LoadFromString(layoutConfiguration.ToString());
                dockSiteLayoutSerializer.ApplyTo(DockSiteControl);
            }

            // As in InitializeLayout, a fallback view is opened when the applied layout leaves no
            // document window.
            if (this.DocumentWindowItems.Count == 0)
            {
                this.OpenAnyViewAfterLayoutReload();
            }

            // other version: ApplicationSettings.ApplicationKind != ApplicationKind.CpsCore (no such kind here)
            if (true)
            {
                TryToFocusFirstDocument();
            }

            if (Application.Current?.MainWindow is not null && !string.IsNullOrEmpty(positionSizeAndWindowsState))
            {
                Application.Current.MainWindow.SetPositionSizeAndWindowsState(positionSizeAndWindowsState);
            }

            IsLoadingLayout = false;
            MainWindowBaseView.IsLoadingLayout = false;
        }

        /// <summary>
        /// Clears the shared InterProcessData record of layout history. Every "was open before"
        /// flag, covering raster, fabric, editor, yarn carrier, element and jacquard documents, is
        /// set to false.
        /// </summary>
        private void ResetLayoutInformation()
        {
            this.InterProcessData.SetWasDocumentRasterViewTechnicStateOpenBefore(false);
            this.InterProcessData.SetWasDocumentRasterViewDesignStateOpenBefore(false);
            this.InterProcessData.SetWasDocumentFabricViewTechnicOpenBefore(false);
            this.InterProcessData.SetWasDocumentFabricViewExpandedOpenBefore(false);
            this.InterProcessData.SetWasDocumentLineShapeEditorOpenBefore(false);
            this.InterProcessData.SetWasDocumentSyntaxEditorOpenBefore(false);
            this.InterProcessData.SetWasDocumentRasterViewExpandedStateOpenBefore(false);
            this.InterProcessData.SetWasDocumentYarnCarrierViewOpenBefore(false);
            this.InterProcessData.SetWasDocumentKnittingElementOpenBefore(false);
            this.InterProcessData.SetWasDocumentPatternElementOpenBefore(false);
            this.InterProcessData.SetWasDocumentJacquardOpenBefore(false);

            // Then the last display container for each of these view kinds, including the color
            // and knitting arrangement element views, goes back to its default.
            this.InterProcessData.ResetToDefaultLastDisplayContainerDocumentWindowRasterViewDesignState();
            this.InterProcessData.ResetToDefaultLastDisplayContainerDocumentWindowRasterViewExpandedState();
            this.InterProcessData.ResetToDefaultLastDisplayContainerDocumentWindowRasterViewTechnicState();
            this.InterProcessData.ResetToDefaultLastDisplayContainerWindowFabricViewExpanded();
            this.InterProcessData.ResetToDefaultLastDisplayContainerWindowFabricViewTechnic();
            this.InterProcessData.ResetToDefaultLastDisplayContainerWindowLineShapeEditor();
            this.InterProcessData.ResetToDefaultLastDisplayContainerWindowSyntaxEditor();
            this.InterProcessData.ResetToDefaultLastDisplayContainerKnittingElementView();
            this.InterProcessData.ResetToDefaultLastDisplayContainerColorArrangeElementView();
            this.InterProcessData.ResetToDefaultLastDisplayContainerKnittingArrangeElementView();
            this.InterProcessData.ResetToDefaultLastDisplayContainerPatternElementView();
            this.InterProcessData.ResetToDefaultLastDisplayContainerYarnCarrierView();
            this.InterProcessData.ResetToDefaultLastDisplayContainerJacquardView();
        }
    }
}
