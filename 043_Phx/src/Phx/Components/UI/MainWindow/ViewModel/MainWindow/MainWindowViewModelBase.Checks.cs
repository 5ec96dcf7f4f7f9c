/*
 * Keeps the main window's project items in step with the open document windows, and runs project
 * and device checks. CheckOpenViews compares each pattern, order, module, pattern element, color
 * arrangement, module arrangement and shape item with the view models held by open document
 * windows, and sets that item's open flag. The SetActiProResource overloads write translated
 * strings into the UI library's string resources. VerifyMachineGaugeInPattern and
 * VerifyAllElementsInPattern report a machine gauge warning and offer to refresh project items
 * that are older than the database copies. SetupGraphicAdapter picks the DirectX 12 device, warns
 * if it is not the one selected, and stores it globally.
 */
namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow;

using ActiproSoftware.Products.Bars;
using ActiproSoftware.Products.Docking;
using ActiproSoftware.Products.Ribbon;
using ActiproSoftware.Products.Shared;
using ActiproSoftware.Products.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Members;
using ActiproSoftware.Windows.Media;
using Business;
using Commands;
using Data;
using static Data.PatternData.FileReport;
using Data.PatternData.PatternProject;
using Infrastructure;
using Native.NativeExtensions;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using UI.ApplicationService.Services;
using UI.BasicControls.BaseClasses;
using UI.Dialogs.Common;
using UI.MainWindow.ViewModel.DocumentWindow;
using UI.MainWindow.ViewModel.DocumentWindow.LineShapeView;
using UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using UI.MainWindow.ViewModel.Ribbon;
using ViewModelFactory.Base;
using ViewModelFactory.PatternProject;
using ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using ViewModelFactory.PatternProject.KnittingElementCollection;
using ViewModelFactory.PatternProject.PatternCollection.Order;
using ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using ViewModelFactory.PatternProject.PatternElementCollection;
using ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.PatternEngine.Checking;

public abstract partial class MainWindowViewModelBase : ViewModelBase, IToolWindowManagerService, IEventAggregatorConsumer<ActivateHelpMessage>, IHotkeyConfigurationMainWindowViewModel, IHotKeyMouseOverService, IEventAggregatorConsumer<EvidenceMessageOutput>
{
    #region Methodes

    #region private

    /// <summary>
    /// Sets the open flag on every item in each covered collection on each call, so an item whose
    /// window has closed is set back to false. An item counts as open when a window holds the same
    /// instance, because == on interface-typed operands compares references.
    /// </summary>
    private void CheckOpenViews()
    {
        // A null pattern collection skips only the order and single-pattern part; the other
        // collections below are still processed.
        if (PatternProjectDataViewModel.PatternCollectionViewModel is not null)
        {
            // Each window kind is copied into a list once, so the Any checks inside the loops do
            // not query the open windows again for every item.
            List<DocumentWindowYcViewViewModel> docYc = this.GetOpenDocumentWindowViewModels().OfType<DocumentWindowYcViewViewModel>().ToList();
            List<IDocumentWindowPatternViewViewModelBase> docPatterns = this.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowPatternViewViewModelBase>().ToList();
            foreach (IOrderDataViewModel orderData in this.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection)
            {
                // An order is open when any open Yc view window holds this exact order view model;
                // its single patterns are then matched against the pattern view windows.
                orderData.SetDocumentOpen(docYc.Any(itm => itm.OrderDataViewModel == orderData));
                foreach (ISinglePatternDataViewModel singlePattern in orderData.SinglePatternCollection)
                {
                    singlePattern.SetDocumentOpen(
                        docPatterns.Any(
                            itm =>
                                itm.SinglePatternDataViewModel == singlePattern));
                }
            }

            // With no pattern view window open, the current single pattern is cleared; while at
            // least one is open, the current selection is left as it is.
            if (docPatterns.Count == 0)
            {
                this.PatternProjectDataViewModel.PatternCollectionViewModel.SetCurrentSinglePattern(null);
            }
        }

        List<DocumentWindowModuleViewViewModel> documentWindowModules = this.GetOpenDocumentWindowViewModels().OfType<DocumentWindowModuleViewViewModel>().ToList();
        // Unlike the pattern and shape collections, the module, pattern element, color arrangement
        // and module arrangement collections are used without a null check, so they must be set
        // when this runs.
        foreach (IModuleLocalViewModel localKnittingElementDataViewModel in this.PatternProjectDataViewModel.ModuleCollectionViewModel.Collection)
        {
            // Module, pattern element, color arrangement and module arrangement windows all expose
            // the edited item through KnittingActionViewModelBase. Filtering by window type first
            // means an item is only matched against windows of its own kind.
            localKnittingElementDataViewModel.SetDocumentOpen(documentWindowModules.Any(itm => itm.KnittingActionViewModelBase == localKnittingElementDataViewModel));
        }

        List<DocumentWindowPatternElementViewViewModel> documentWindowPatternElements = this.GetOpenDocumentWindowViewModels().OfType<DocumentWindowPatternElementViewViewModel>().ToList();
        foreach (IPatternElementLocalViewModel localPatternElementDataViewModel in this.PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection)
        {
            localPatternElementDataViewModel.SetDocumentOpen(documentWindowPatternElements.Any(itm => itm.KnittingActionViewModelBase == localPatternElementDataViewModel));
        }

        List<DocumentWindowCaViewViewModel> documentWindowCa = this.GetOpenDocumentWindowViewModels().OfType<DocumentWindowCaViewViewModel>().ToList();
        foreach (IColorArrangementLocalViewModel localColorArrangeElementDataViewModel in this.PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection)
        {
            localColorArrangeElementDataViewModel.SetDocumentOpen(documentWindowCa.Any(itm => itm.KnittingActionViewModelBase == localColorArrangeElementDataViewModel));
        }

        List<DocumentWindowMaViewViewModel> documentWindowMa = this.GetOpenDocumentWindowViewModels().OfType<DocumentWindowMaViewViewModel>().ToList();
        foreach (IModuleArrangementLocalViewModel localKnittingArrangeElementDataViewModel in this.PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.Collection)
        {
            localKnittingArrangeElementDataViewModel.SetDocumentOpen(documentWindowMa.Any(itm => itm.KnittingActionViewModelBase == localKnittingArrangeElementDataViewModel));
        }

        // The line shape windows are listed before the null check, so the list is built even when
        // there is no shape collection.
        List<DocumentWindowLineShapeViewViewModel> lineShape = this.GetOpenDocumentWindowViewModels().OfType<DocumentWindowLineShapeViewViewModel>().ToList();
        if (this.PatternProjectDataViewModel.ShapeCollectionViewModel is not null)
        {
            // For projects of kind Project9529 or Project9550, the shape flags are left as they
            // were: they are neither set nor cleared.
            // other version: PatternProjectDataViewModel.ProjectKind != PatternProjectKind.Project9529 && PatternProjectDataViewModel.ProjectKind != PatternProjectKind.Project9550 (no such kinds here)
            if (true)
            {
                // Shapes are nested two levels deep: every single shape of every shape size gets
                // its flag.
                foreach (IShapeSizeDataViewModel shapeSize in PatternProjectDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection)
                {
                    foreach (ISingleShapeDataViewModel singleShapeDataViewModel in shapeSize.SingleShapeCollection)
                    {
                        singleShapeDataViewModel.SetDocumentOpen(lineShape.Any(itm => itm.SingleShapeDataViewModel == singleShapeDataViewModel));
                    }
                }
            }
        }
    }

    /// <summary>
    /// The enum value's name becomes the resource key and the ResourceString's text becomes the
    /// custom value. The five overloads differ only in the SRName enum type, which selects the
    /// product whose SR class receives the string.
    /// </summary>
    private static void SetActiProResource(ActiproSoftware.Products.Shared.SRName enumValue, ResourceString newValue)
    {
        ActiproSoftware.Products.Shared.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
    }

    private static void SetActiProResource(ActiproSoftware.Products.Ribbon.SRName enumValue, ResourceString newValue)
    {
        ActiproSoftware.Products.Ribbon.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
    }

    private static void SetActiProResource(ActiproSoftware.Products.Docking.SRName enumValue, ResourceString newValue)
    {
        ActiproSoftware.Products.Docking.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
    }

    private static void SetActiProResource(ActiproSoftware.Products.SyntaxEditor.SRName enumValue, ResourceString newValue)
    {
        ActiproSoftware.Products.SyntaxEditor.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
    }

    private static void SetActiProResource(ActiproSoftware.Products.Bars.SRName enumValue, ResourceString newValue)
    {
        ActiproSoftware.Products.Bars.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
    }

    private void VerifyMachineGaugeInPattern()
    {
        // Reads the existing Warnings list without re-running any check, and adds one output
        // message however many gauge warnings there are.
        if (Warnings.Any(warning => warning.TypeOfWarning == WarningType.MachineGaugeChanged))
        {
            var msgMachineGauge = new EvidenceMessageOutput(TranslationManager.Translation["MainWindow_MsgBox_ForcedMachineGaugeChanged"].ToString(), false);
            DependencyInjectionFactory.GetInstance<IOutputMessageService>().AddOutputMessage(msgMachineGauge);
        }
    }

    /// <summary>
    /// As async void, this returns to the caller at the first await, and the caller cannot await
    /// completion or catch its exceptions. The five database checks run one after another. In
    /// silent mode the checks still run, but no prompt is shown and nothing is updated.
    /// </summary>
    private async void VerifyAllElementsInPattern(bool isSilent)
    {
        IUpdatePendingFormService updateService = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();
        IKeOutOfDateVerify keOutOfDateVerify = DependencyInjectionFactory.GetInstance<IKeOutOfDateVerify>();
        bool areNewerKeInDb = await keOutOfDateVerify.BeginAreKnittingElementsInDatabaseOutOfDate(this.PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection);
        bool areNewerCaInDb = await keOutOfDateVerify.BeginAreColorArrangementsInDatabaseOutOfDate(this.PatternProjectDataViewModel.ColorArrangementCollectionViewModel.ColorArrangementCollection);
        bool areNewerMaInDb = await keOutOfDateVerify.BeginAreModuleArrangementsInDatabaseOutOfDate(this.PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.ModuleArrangementCollection);
        bool areNewerPeInDb = await keOutOfDateVerify.BeginArePatternElementsInDatabaseOutOfDate(this.PatternProjectDataViewModel.PatternElementCollectionViewModel.PatternElementCollection);
        await keOutOfDateVerify.BeginAreYarnElementsInDatabaseOutOfDate(this.PatternProjectDataViewModel.YarnElementCollectionViewModel.YarnElementCollection);
        // Only the module, color arrangement, module arrangement and pattern element results
        // decide whether to prompt; the yarn check's result is not used here.
        if ((areNewerKeInDb || areNewerCaInDb || areNewerMaInDb || areNewerPeInDb) && !isSilent)
        {
            string msgTitle = Translation["MsgBox_Title_Note"].ToString();
            string msgContent = Translation["MainWindow_MsgBox_NewerKnittingElementsInDb"].ToString();
            string msgContent2 = Translation["MainWindow_MsgBox_NewerKnittingElementsInDb2"].ToString();

            // The two message parts are joined with a line break. Updating happens only when the
            // user answers Yes; No leaves all local items unchanged.
            if (PhxMessageBox.Show(msgContent + Environment.NewLine + msgContent2, msgTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // LockUpdate and UnlockUpdate bracket all the update calls below as one batch.
                updateService.LockUpdate();
                // Only kinds reported as newer are updated, but then every local item of that kind
                // is passed to the update service, not just the outdated ones.
                if (areNewerKeInDb)
                {
                    // The loop runs over a copy of the collection, so it does not depend on the
                    // live collection while updates are applied to the project.
                    foreach (IModuleLocalViewModel keLocalViewModel in PatternProjectDataViewModel.ModuleCollectionViewModel.Collection.ToList())
                    {
                        RibbonViewModel.ApplicationService.ModuleService.UpdateModule(keLocalViewModel.ModuleData, this.PatternProjectDataViewModel);
                    }
                }

                if (areNewerCaInDb)
                {
                    foreach (IColorArrangementLocalViewModel keLocalViewModel in PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection.ToList())
                    {
                        RibbonViewModel.ApplicationService.ColorArrangementService.UpdateColorArrangement(keLocalViewModel.ColorArrangementData, this.PatternProjectDataViewModel);
                    }
                }

                if (areNewerMaInDb)
                {
                    foreach (IModuleArrangementLocalViewModel keLocalViewModel in PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.Collection.ToList())
                    {
                        RibbonViewModel.ApplicationService.ModuleArrangementService.UpdateModuleArrangement(keLocalViewModel.ModuleArrangementData, this.PatternProjectDataViewModel);
                    }
                }

                if (areNewerPeInDb)
                {
                    foreach (IPatternElementLocalViewModel peLocalViewModel in PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.ToList())
                    {
                        RibbonViewModel.ApplicationService.PatternElementService.UpdatePatternElement(peLocalViewModel.PatternElementData, this.PatternProjectDataViewModel);
                    }
                }

                updateService.UnlockUpdate();
            }
        }
    }

    /// <summary>
    /// Reads the device description selected in the inter-process data and asks for the DirectX 12
    /// device to use for it.
    /// </summary>
    private void SetupGraphicAdapter()
    {
        var directXDevice = DependencyInjectionFactory.GetInstance<IDirectXDeviceSelection>();

        var selectedGraphicsDeviceDescription = this.InterProcessData.GetSelectedGraphicsDevice();
        var usedGraphicsDeviceDescription = directXDevice.GetDirectX12DeviceToUse(selectedGraphicsDeviceDescription);
        // The warning appears only when a device was selected (non-empty) and the returned
        // description differs from it in an ordinal comparison. An empty selection never warns,
        // whatever device is returned.
        if (!string.IsNullOrEmpty(selectedGraphicsDeviceDescription) && string.CompareOrdinal(usedGraphicsDeviceDescription, selectedGraphicsDeviceDescription) != 0)
        {
            // The selected and used descriptions are passed as format arguments 0 and 1 of the
            // translated text.
            var msgContent = string.Format(this.Translation["MsgBox_Error_InitFailedGraphicDevice"].ToString(), selectedGraphicsDeviceDescription, usedGraphicsDeviceDescription);
            MessageBox.Show(msgContent, this.Translation["Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        // The used device is stored globally in every case, including when it differs from the
        // selection and the warning was shown.
        directXDevice.SetDirectX12DeviceToUseToGlobalStaticVariable(usedGraphicsDeviceDescription);
    }
    #endregion private

    #endregion Methodes
}
