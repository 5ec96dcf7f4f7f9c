/*
 * Creates, localizes, refreshes, imports and opens module arrangements of a pattern project. A new
 * arrangement is built from a repository default chosen by fabric type and receives a new
 * identity, an "MA" name from the inter-process counter and initialized segments; the local
 * variant adds it to the project's module arrangement collection. Imports load a file and go
 * through LocalizeModuleArrangement, which returns an existing element with the same Id instead of
 * localizing again. Opening a view checks for an open properties dialog first, and only then
 * builds the OpenRasterViewMaParameter that the view manager opens.
 */
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
namespace Phx.Components.UI.ApplicationService.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;

    using Phx.Components.Business;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.Templates;
    using Phx.Components.UI.Dialogs.Common;
    using Phx.Components.UI.Dialogs.KnittingArrangeElement.KnittingArrangeElementProperties;
    using Phx.Components.ViewModelFactory.PatternProject;
    using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
    using Phx.Translation;
    using static Phx.Components.ViewModelFactory.ViewModel;

    /// <summary>
    /// Class Module Arrangement Service
    /// </summary>
    /// <seealso cref="IModuleArrangementService" />
    internal class ModuleArrangementService : IModuleArrangementService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleArrangementService"/> class.
        /// </summary>
        /// <param name="applicationService">The application service.</param>
        public ModuleArrangementService(ApplicationService applicationService)
        {
            // Kept for DialogContainerService in OpenViewForModuleArrangementElement and for the
            // ModuleArrangementService call in ImportModuleArrangementFile.
            this.ApplicationService = applicationService;
        }

        /// <summary>
        /// Gets the application service.
        /// </summary>
        /// <value>The application service.</value>
        public ApplicationService ApplicationService { get; }

        /// <summary>
        /// Creates the new default module arrangement.
        /// </summary>
        /// <param name="fabricType">Type of fabric.</param>
        /// <returns>
        /// The module arrangement.
        /// </returns>
        public IModuleArrangementData CreateNewModuleArrangement(FabricType fabricType)
        {
            // The repository comes from the container, not from a pattern project view model as in
            // UpdateModuleArrangement.
            var repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            // FullyFashion selects DefaultModuleArrangementId; any other fabric type uses
            // DefaultModuleArrangementKwId.
            var defaultId = fabricType == FabricType.FullyFashion ? ConstantId.DefaultModuleArrangementId : ConstantId.DefaultModuleArrangementKwId;
            // A missing item and an item of another repository type both give null here, and null
            // is then returned.
            var defaultItem = repositoryProvider.GetItem(defaultId) as IRepositoryModuleArrangement;

            if ((defaultItem != null) && defaultItem.ModuleArrangementData != null)
            {
                // The clone is detached and not added to any collection, so the caller decides
                // where it ends up.
                var item = (IModuleArrangementData)defaultItem.ModuleArrangementData.PhxClone();
                // For firmware defaults, every row of the clone is set to NoHookClear before the
                // templates are loaded.
                // other version: NeedleDataKind.NoHookClear is no kind here
                // if (defaultItem.IsFirmware)
                // {
                    // foreach (var row in item.StateData.Rows)
                    // {
                        // row.Set(NeedleDataKind.NoHookClear);
                    // }
                // }

                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(item);
                // Identity is changed after cloning and template loading so the result does not
                // share its identity with the repository default.
                item.ChangeIdentity();
                // The name is "MA" followed by the counter value; a returned 4 gives "MA4".
                item.MetaData.Name = "MA" + DependencyInjectionFactory.GetInstance<IInterProcessData>().GetIncreasedNextModuleArrangementNumber();
                // Cleared so the new element is not tied to the default's file.
                item.MetaData.FilePath = String.Empty;
                // Segments are initialized before UpdateUsedInformation and UpdateNewHistory run.
                DependencyInjectionFactory.GetInstance<IMASegments>().Init(item);
                item.StateData.UpdateUsedInformation();
                item.MetaData.UpdateNewHistory();
                return item;
            }

            return null;
        }

        /// <summary>
        /// Creates a new local module arrangement.
        /// </summary>
        /// <param name="patternProject">The pattern project.</param>
        /// <param name="fabricType">Type of fabric.</param>
        /// <returns>
        /// The module arrangement.
        /// </returns>
        public IModuleArrangementData CreateNewLocalModuleArrangement(IPatternProjectData patternProject, FabricType fabricType)
        {
            var defaultId = fabricType == FabricType.FullyFashion ? ConstantId.DefaultModuleArrangementId : ConstantId.DefaultModuleArrangementKwId;
            var defaultItem = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(defaultId) as IRepositoryModuleArrangement;

            if ((defaultItem != null) && defaultItem.ModuleArrangementData != null)
            {
                // The collection creates the empty element, Create(1, 1) sizes it, and CopyTo then
                // fills it with the default's content.
                var item = patternProject.ModuleArrangementCollection.CreateModuleArrangement();
                item.Create(1, 1);
                defaultItem.ModuleArrangementData.CopyTo(item);
                // Firmware defaults get NoHookClear on every row of the copy, as in
                // CreateNewModuleArrangement.
                // other version: NeedleDataKind.NoHookClear is no kind here
                // if (defaultItem.IsFirmware)
                // {
                    // foreach (var row in item.StateData.Rows)
                    // {
                        // row.Set(NeedleDataKind.NoHookClear);
                    // }
                // }

                item.ChangeIdentity();
                // Here segments are initialized right after the identity change and before the
                // name and file path are set; CreateNewModuleArrangement does it after naming.
                DependencyInjectionFactory.GetInstance<IMASegments>().Init(item);
                item.MetaData.Name = "MA" + DependencyInjectionFactory.GetInstance<IInterProcessData>().GetIncreasedNextModuleArrangementNumber();
                item.MetaData.FilePath = String.Empty;
                // FabricType is taken from the default's metadata, not from the fabricType
                // argument.
                item.MetaData.FabricType = defaultItem.ModuleArrangementData.MetaData.FabricType;
                item.StateData.UpdateUsedInformation();
                item.MetaData.UpdateNewHistory();
                // The element joins the collection only after every field is set; when the default
                // is missing, nothing is created or added.
                patternProject.ModuleArrangementCollection.AddModuleArrangement(item);
                return item;
            }

            return null;
        }

        /// <summary>
        /// Localizes the module arrangement.
        /// </summary>
        /// <param name="moduleArrangementData">The module arrangement data.</param>
        /// <param name="moduleArrangementCollection">The module arrangement collection.</param>
        public IModuleArrangementData LocalizeModuleArrangement(IModuleArrangementData moduleArrangementData, IModuleArrangementCollection moduleArrangementCollection, bool showPossibleErrorMessage = true)
        {
            // Elements are matched by Id, not by Key or name.
            var existingItem = moduleArrangementCollection.ModuleArrangements.FirstOrDefault(itm => itm.Id == moduleArrangementData.Id);
            if (existingItem != null)
            {
                if (showPossibleErrorMessage)
                {
                    // The existing element's name fills the first placeholder of the translated
                    // text.
                    var message = string.Format(TranslationManager.Translation["VmControls_ImportFileMessageBox_ElementAlreadyExists"].ToString(), existingItem.MetaData.Name);
                    var caption = TranslationManager.Translation["Error"].ToString();
                    PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                // The existing element is returned whether or not the message is shown.
                return existingItem;
            }

            var localizer = DependencyInjectionFactory.GetInstance<Business.Localizing.ILocalizer>();
            // Localization runs inside a WeakTransactionUnit tagged KnittingElementCollection_Add,
            // which the using block disposes even on an exception.
            using (new WeakTransactionUnit(TransactionId.KnittingElementCollection_Add))
            {
                localizer.LocalizeModuleArrangement(moduleArrangementData, moduleArrangementCollection, out moduleArrangementData);
            }

            // Returns the localized result from the out parameter, not the object that was passed
            // in.
            return moduleArrangementData;
        }

        /// <summary>
        /// Updates the module arrangement.
        /// </summary>
        /// <param name="ma">The module arrangement.</param>
        /// <param name="patternProjectDataViewModel">The pattern project data view model.</param>
        public bool UpdateModuleArrangement(IModuleArrangementData ma, IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // The lookup uses ma.Id; a link found under that id is followed to its target below.
            var repositoryItem = patternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(ma.Id);
            var repositoryLink = repositoryItem as IRepositoryLink;

            if (repositoryLink != null)
            {
                repositoryItem = repositoryLink.TargetItem;
            }

            var repositoryModuleArrangement = repositoryItem as IRepositoryModuleArrangement;

            // All three conditions must hold: a module-arrangement repository item, ma flagged out
            // of date, and repository data present; otherwise false is returned with nothing
            // changed.
            if (repositoryModuleArrangement != null && ma.MetaData.IsOutOfDate && repositoryModuleArrangement.ModuleArrangementData != null)
            {
                TransactionManagerInstance.PauseTransaction();

                // The out argument replaces this starting value with the localized copy of the
                // repository data.
                var moduleArrangementData = ma;
                DependencyInjectionFactory.GetInstance<Business.Localizing.ILocalizer>().LocalizeModuleArrangement(repositoryModuleArrangement.ModuleArrangementData, patternProjectDataViewModel.ModuleArrangementCollectionViewModel.ModuleArrangementCollection, out moduleArrangementData, false);
                // The copy takes ma's Key so the apply step targets the same project element.
                moduleArrangementData.Key = ma.Key;

                TransactionManagerInstance.ResumeTransaction();

                // The caller receives the result of the close-and-apply step.
                var result = DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>().Apply(moduleArrangementData, true, ApplyMode.CloseAndApply);
                return result;
            }

            return false;
        }

        /// <summary>
        /// Imports the module arrangement element file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="moduleArrangementCollection">The module arrangement collection.</param>
        public IModuleArrangementData ImportModuleArrangementFile(string file, IModuleArrangementCollection moduleArrangementCollection)
        {
            // A fresh instance from the container receives the file contents.
            IModuleArrangementData moduleArrangementData = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
            if (!moduleArrangementData.LoadFile(file))
            {
                PhxMessageBox.Show(TranslationManager.Translation["MainWindow_TaskDialog_TextKnittingElementLoadError"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                // Cleanup runs on the instance that failed to load, before null is returned.
                moduleArrangementData.Cleanup();
                return null;
            }

            // Only the file name without folder or extension is stored; "patterns/Rib.ma" becomes
            // "Rib".
            moduleArrangementData.MetaData.FilePath = Path.GetFileNameWithoutExtension(file);
            // Routed through the ApplicationService's ModuleArrangementService property, with the
            // default showPossibleErrorMessage of true, so duplicates are reported.
            return this.ApplicationService.ModuleArrangementService.LocalizeModuleArrangement(moduleArrangementData, moduleArrangementCollection);
        }

        /// <summary>
        /// Opens the view for module arrangement.
        /// </summary>
        /// <param name="patternProjectData">The pattern project data.</param>
        /// <param name="key">The key.</param>
        public IDocumentWindowViewModelBase OpenViewForModuleArrangementElement(IPatternProjectData patternProjectData, Key16 key, Position<ushort>? offset = null)
        {
            // The data is fetched only for the dialog check and the message text; it may be null,
            // in which case the name part of the message is empty.
            var data = patternProjectData.ModuleArrangementCollection.GetModuleArrangement(key);

            // The dialog check comes before the parameter is built, so no edit-mode copy is
            // created when an open dialog blocks the view.
            if (this.ApplicationService.DialogContainerService.ModuleArrangementPropertiesDialogService.IsDialogOpen(out IKnittingArrangeElementPropertiesDialog dialog, data))
            {
                var text = TranslationManager.Translation["MessageBox_Description_OpenModuleArrangement"].ToString() + "\n- " + data?.MetaData.Name;
                var caption = TranslationManager.Translation["MessageBox_Caption_OpenModuleArrangement"].ToString();
                PhxMessageBox.Show(text, caption);
                return null;
            }

            // A null parameter (no local view model, or no copy made) means no view is opened.
            var openViewParameter = this.GetOpenViewForModuleArrangementElement(patternProjectData, key, offset);
            if (openViewParameter == null)
            {
                return null;
            }

            return DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.OpenView(openViewParameter);
        }

        /// <summary>
        /// Gets the open view for module arrangement.
        /// </summary>
        /// <param name="patternProjectData">The pattern project data.</param>
        /// <param name="key">The key.</param>
        public OpenRasterViewMaParameter GetOpenViewForModuleArrangementElement(IPatternProjectData patternProjectData, Key16 key, Position<ushort>? offset = null)
        {
            // Without a local view model for the key, there is nothing to open and null is
            // returned.
            var moduleArrangementLocalViewModel = Factory.GetPatternProjectDataViewModel(patternProjectData).ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(key);

            if (moduleArrangementLocalViewModel == null)
            {
                return null;
            }

            // Only the exact, case-sensitive string "Float" opens the view floating.
            var isFloat = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetDisplayOptionKnittingArrangeElementView() == "Float";

            //Check, if the ma is open in another view
            if (moduleArrangementLocalViewModel.IsOpenInRasterView)
            {
                // An element already open in a raster view is looked up by key in the project's
                // ModuleArrangementCollection, not in the edit-mode collection used for the copy
                // below; if none matches, null is returned.
                var ma = patternProjectData.ModuleArrangementCollection.ModuleArrangements.FirstOrDefault(ma => ma.Key.Equals(key));
                if (ma != null)
                {
                    return new OpenRasterViewMaParameter { StateData = ma.StateData, ModuleArrangementLocalViewModel = moduleArrangementLocalViewModel, Offset = offset, OpenFloating = isFloat };
                }

                return null;
            }

            // Otherwise a new copy is created in the edit-mode collection from the local view
            // model's data, and the view edits that copy.
            var maLocal = patternProjectData.ModuleArrangementCollectionInEditMode.CreateCopyOfModuleArrangement(moduleArrangementLocalViewModel.ModuleArrangementData);
            if (maLocal == null)
            {
                return null;
            }

            // The parameter carries the copy's state data; no templates are loaded and no used
            // information is updated here, unlike the color arrangement path.
            return new OpenRasterViewMaParameter { StateData = maLocal.StateData, ModuleArrangementLocalViewModel = moduleArrangementLocalViewModel, Offset = offset, OpenFloating = isFloat };
        }
    }
}
