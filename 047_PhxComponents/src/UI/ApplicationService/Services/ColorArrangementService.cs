/*
 * Builds, refreshes, imports and opens color arrangements for a pattern project by combining
 * repository defaults, the localizer and the view manager. A new arrangement starts from a
 * repository default chosen by fabric type. It then gets a fresh identity, a "CA" name from the
 * inter-process counter and initialized segments, and the local variant also adds it to the
 * project's collection. Imports load a file into a fresh instance and pass it to
 * LocalizeColorArrangement, which returns an element already present with the same Id instead of
 * localizing a second copy. Opening a view first builds an OpenRasterViewCaParameter, which can
 * create an edit-mode copy, and then hands it to the view manager.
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
    using Phx.Components.Data.Templates;
    using Phx.Components.UI.Dialogs.ColorArrangeElement.ColorArrangeElementProperties;
    using Phx.Components.UI.Dialogs.Common;
    using Phx.Components.ViewModelFactory.PatternProject;
    using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
    using Phx.Translation;
    using static Phx.Components.ViewModelFactory.ViewModel;

    /// <summary>
    /// Class Color Arrangement Service
    /// </summary>
    /// <seealso cref="IColorArrangementService" />
    internal class ColorArrangementService : IColorArrangementService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorArrangementService"/> class.
        /// </summary>
        /// <param name="applicationService">The application service.</param>
        public ColorArrangementService(ApplicationService applicationService)
        {
            // Kept so OpenViewForColorArrangementElement can reach DialogContainerService and
            // detect an open properties dialog.
            this.ApplicationService = applicationService;
        }

        /// <summary>
        /// Gets the application service.
        /// </summary>
        /// <value>The application service.</value>
        public ApplicationService ApplicationService { get; }

        /// <summary>
        /// Creates the new default color arrangement.
        /// </summary>
        /// <param name="fabricType">Type of fabric.</param>
        /// <returns>
        /// The color arrangement.
        /// </returns>
        public IColorArrangementData CreateNewColorArrangement(FabricType fabricType)
        {
            // The repository comes from the container here, while UpdateColorArrangement uses the
            // repository provider of the pattern project's view model.
            var repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            // FullyFashion selects ColorArrangementDefaultId; every other fabric type falls back
            // to ColorArrangementKwDefaultId.
            var defaultId = fabricType == FabricType.FullyFashion ? ConstantId.ColorArrangementDefaultId : ConstantId.ColorArrangementKwDefaultId;
            if (defaultId != Guid.Empty)
            {
                // A missing item and an item of another repository type both become null through
                // the as cast, and the method then returns null.
                var defaultItem = repositoryProvider.GetItem(defaultId) as IRepositoryColorArrangement;

                if ((defaultItem != null) && defaultItem.ColorArrangementData != null)
                {
                    // The clone is detached: unlike CreateNewLocalColorArrangement, it is not
                    // added to any collection, so the caller decides where it goes.
                    var item = (IColorArrangementData)defaultItem.ColorArrangementData.PhxClone();
                    DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(item);
                    // Identity is changed after cloning so the new arrangement does not share its
                    // identity with the repository default it came from.
                    item.ChangeIdentity();
                    // The name is "CA" followed by the counter value; a returned 12 gives "CA12".
                    item.MetaData.Name = "CA" + DependencyInjectionFactory.GetInstance<IInterProcessData>().GetIncreasedNextColorArrangementNumber();
                    // Cleared so the new element is not tied to the default's file.
                    item.MetaData.FilePath = String.Empty;
                    // Segments are initialized after templates are loaded and identity is changed,
                    // and before UpdateUsedInformation runs on the state data.
                    DependencyInjectionFactory.GetInstance<ICASegments>().Init(item);
                    item.StateData.UpdateUsedInformation();
                    item.MetaData.UpdateNewHistory();
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a new local color arrangement.
        /// </summary>
        /// <param name="patternProject">The pattern project.</param>
        /// <param name="fabricType">Type of fabric.</param>
        /// <returns>
        /// The color arrangement.
        /// </returns>
        public IColorArrangementData CreateNewLocalColorArrangement(IPatternProjectData patternProject, FabricType fabricType)
        {
            var defaultId = fabricType == FabricType.FullyFashion ? ConstantId.ColorArrangementDefaultId : ConstantId.ColorArrangementKwDefaultId;
            var defaultItem = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(defaultId) as IRepositoryColorArrangement;

            if ((defaultItem != null) && defaultItem.ColorArrangementData != null)
            {
                // The collection creates the empty element, Create(1, 1) sizes it, and CopyTo then
                // overwrites it with the default's content.
                var item = patternProject.ColorArrangementCollection.CreateColorArrangement();
                item.Create(1, 1);
                defaultItem.ColorArrangementData.CopyTo(item);
                item.ChangeIdentity();
                item.MetaData.Name = "CA" + DependencyInjectionFactory.GetInstance<IInterProcessData>().GetIncreasedNextColorArrangementNumber();
                item.MetaData.FilePath = String.Empty;
                // FabricType is copied from the default's metadata, so it follows the repository
                // item rather than the fabricType argument.
                item.MetaData.FabricType = defaultItem.ColorArrangementData.MetaData.FabricType;
                DependencyInjectionFactory.GetInstance<ICASegments>().Init(item);
                item.StateData.UpdateUsedInformation();
                item.MetaData.UpdateNewHistory();
                // The element is added only once it is fully named and initialized; when the
                // default is missing, nothing is created and the collection stays untouched.
                patternProject.ColorArrangementCollection.AddColorArrangement(item);
                return item;
            }

            return null;
        }

        /// <summary>
        /// Updates the color arrangement.
        /// </summary>
        /// <param name="ca">The color arrangement.</param>
        /// <param name="patternProjectDataViewModel">The pattern project data view model.</param>
        public bool UpdateColorArrangement(IColorArrangementData ca, IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // The lookup uses ca.Id; if a link is found under that id, it is replaced by its
            // target, so a linked element updates from the item it points to.
            var repositoryItem = patternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(ca.Id);
            var repositoryLink = repositoryItem as IRepositoryLink;

            if (repositoryLink != null)
            {
                repositoryItem = repositoryLink.TargetItem;
            }

            var repositoryColorArrangement = repositoryItem as IRepositoryColorArrangement;

            // All three conditions must hold: a color-arrangement repository item, ca flagged out
            // of date, and repository data present. Otherwise nothing changes and false is
            // returned.
            if (repositoryColorArrangement != null && ca.MetaData.IsOutOfDate && repositoryColorArrangement.ColorArrangementData != null)
            {
                TransactionManagerInstance.PauseTransaction();

                // The out argument overwrites this starting value with the localized copy of the
                // repository data.
                var colorArrangementData = ca;
                DependencyInjectionFactory.GetInstance<Business.Localizing.ILocalizer>().LocalizeColorArrangement(repositoryColorArrangement.ColorArrangementData, patternProjectDataViewModel.ColorArrangementCollectionViewModel.ColorArrangementCollection, out colorArrangementData, false);
                // The copy takes ca's Key so the apply step addresses the same project element
                // that was out of date.
                colorArrangementData.Key = ca.Key;

                TransactionManagerInstance.ResumeTransaction();

                // The caller receives the result of the close-and-apply step as the method's
                // result.
                var result = DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>().Apply(colorArrangementData, true, ApplyMode.CloseAndApply);
                return result;
            }

            return false;
        }

        /// <summary>
        /// Opens the view for color arrangement.
        /// </summary>
        /// <param name="patternProjectData">The pattern project data.</param>
        /// <param name="key">The key.</param>
        public IDocumentWindowViewModelBase OpenViewForColorArrangementElement(IPatternProjectData patternProjectData, Key16 key, Position<ushort>? offset = null, Key16? colorKey = null, int insideShapeSpanIndex = -1)
        {
            // The parameter is built before the properties-dialog check, so a null from it (no
            // local view model, or no copy made) returns before any message is shown.
            var openViewParameter = this.GetOpenViewForColorArrangementElement(patternProjectData, key, offset, colorKey, insideShapeSpanIndex);
            if (openViewParameter == null)
            {
                return null;
            }

            var data = patternProjectData.ColorArrangementCollection.GetColorArrangement(key);

            // If a properties dialog is open for this element, the user is told and no view is
            // opened.
            if (this.ApplicationService.DialogContainerService.ColorArrangementPropertiesDialogService.IsDialogOpen(out IColorArrangeElementPropertiesDialog dialog, data))
            {
                // With a name such as "CA3", the text ends in a new line followed by "- CA3"; a
                // null data leaves the name part empty.
                var text = TranslationManager.Translation["MessageBox_Description_OpenColorArrangement"].ToString() + "\n- " + data?.MetaData.Name;
                var caption = TranslationManager.Translation["MessageBox_Caption_OpenColorArrangement"].ToString();
                PhxMessageBox.Show(text, caption);
                return null;
            }

            return DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.OpenView(openViewParameter);
        }

        /// <summary>
        /// Gets the open view for color arrangement.
        /// </summary>
        /// <param name="patternProjectData">The pattern project data.</param>
        /// <param name="key">The key.</param>
        public OpenRasterViewCaParameter GetOpenViewForColorArrangementElement(IPatternProjectData patternProjectData, Key16 key, Position<ushort>? offset, Key16? colorKey = null, int insideShapeSpanIndex = -1)
        {
            var colorArrangementLocalViewModel = Factory.GetPatternProjectDataViewModel(patternProjectData).ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(key);

            if (colorArrangementLocalViewModel == null)
            {
                return null;
            }

            // The comparison is exact and case-sensitive, so only the string "Float" opens the
            // view floating.
            var isFloat = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetDisplayOptionColorArrangeElementView() == "Float";

            //Check, if the ca is open in another view
            if (colorArrangementLocalViewModel.IsOpenInRasterView)
            {
                // An element already shown in a raster view is reused from the edit-mode
                // collection by key instead of being copied again; if no entry has that key, null
                // is returned.
                var ca = patternProjectData.ColorArrangementCollectionInEditMode.ColorArrangements.FirstOrDefault(ca => ca.Key.Equals(key));
                if (ca != null)
                {
                    return new OpenRasterViewCaParameter { StateData = ca.StateData, ColorArrangementLocalViewModel = colorArrangementLocalViewModel, Offset = offset, OpenFloating = isFloat, ColorKey = colorKey, InsideShapeSpanIndex = insideShapeSpanIndex };
                }

                return null;
            }

            // Otherwise a new copy of the local view model's data is made in the edit-mode
            // collection, and the view edits that copy's state data.
            var caLocal = patternProjectData.ColorArrangementCollectionInEditMode.CreateCopyOfColorArrangement(colorArrangementLocalViewModel.ColorArrangementData);
            if (caLocal == null)
            {
                return null;
            }

            // Only the template referenced by the copy's TableRowRangeMark is loaded here, not the
            // full template set loaded when a new arrangement is created.
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(caLocal.TableRowRangeMark);
            caLocal.StateData.UpdateUsedInformation();
            return new OpenRasterViewCaParameter { StateData = caLocal.StateData, ColorArrangementLocalViewModel = colorArrangementLocalViewModel, Offset = offset, OpenFloating = isFloat, ColorKey = colorKey, InsideShapeSpanIndex = insideShapeSpanIndex };
        }

        /// <summary>
        /// Localizes the color arrangement.
        /// </summary>
        /// <param name="colorArrangementData">The color arrangement data.</param>
        /// <param name="colorArrangementCollection">The color arrangement collection.</param>
        public IColorArrangementData LocalizeColorArrangement(IColorArrangementData colorArrangementData, IColorArrangementCollection colorArrangementCollection, bool showPossibleErrorMessage = true)
        {
            // Elements are matched by Id, not by Key or name.
            var existingItem = colorArrangementCollection.ColorArrangements.FirstOrDefault(itm => itm.Id == colorArrangementData.Id);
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
                // The existing element is returned whether or not the message is shown, so the
                // caller always gets a usable element.
                return existingItem;
            }

            var localizer = DependencyInjectionFactory.GetInstance<Business.Localizing.ILocalizer>();
            // Localization runs inside a WeakTransactionUnit tagged KnittingElementCollection_Add,
            // and the using block disposes it even if the localizer throws.
            using (new WeakTransactionUnit(TransactionId.KnittingElementCollection_Add))
            {
                localizer.LocalizeColorArrangement(colorArrangementData, colorArrangementCollection, out colorArrangementData);
            }

            // Returns the localized result written to the out parameter, not the object that was
            // passed in.
            return colorArrangementData;
        }

        /// <summary>
        /// Imports the color arrangement element file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="colorArrangementCollection">The color arrangement collection.</param>
        public IColorArrangementData ImportColorArrangementElementFile(string file, IColorArrangementCollection colorArrangementCollection)
        {
            // A fresh instance from the container receives the file contents.
            IColorArrangementData colorArrangementData = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
            if (!colorArrangementData.LoadFile(file))
            {
                PhxMessageBox.Show(TranslationManager.Translation["MainWindow_TaskDialog_TextKnittingElementLoadError"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                // Cleanup runs on the instance that failed to load, before null is returned.
                colorArrangementData.Cleanup();
                return null;
            }

            // Only the file name is kept, without folder or extension; "patterns/Stripe.ca"
            // becomes "Stripe".
            colorArrangementData.MetaData.FilePath = Path.GetFileNameWithoutExtension(file);
            // Duplicates are reported with a message because showPossibleErrorMessage keeps its
            // default of true.
            return this.LocalizeColorArrangement(colorArrangementData, colorArrangementCollection);
        }
    }
}
