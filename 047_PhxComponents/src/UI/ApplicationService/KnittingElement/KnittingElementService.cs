/*
 * Opens views for knitting actions, imports dropped element files and imports elements from a
 * dropped project group into an open pattern project. Repository actions start a separate app
 * process with a command-line option, while local actions are passed by key to the matching
 * sibling service on ApplicationService, which returns the document view. File drops are routed by
 * file extension. Modules, pattern elements and both arrangement kinds are imported by the sibling
 * services, and yarn types and textures are loaded and localized here. After each import that
 * succeeds, the matching tool window is shown. The only state held is the ApplicationService
 * reference, through which all sibling services and tool windows are reached.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Business.DataObject.ExtensionMethods;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Translation;

namespace Phx.Components.UI.ApplicationService.KnittingElement
{
    /// <summary>
    /// Stateless apart from the ApplicationService passed in, so every call works only on the
    /// project and view models it is given.
    /// </summary>
    internal class KnittingElementService : IKnittingElementService
    {
        /// <summary>
        /// The ApplicationService is kept and used later to reach the module, pattern element,
        /// color arrangement and module arrangement services and the tool window manager.
        /// </summary>
        public KnittingElementService(ApplicationService applicationService)
        {
            this.ApplicationService = applicationService;
        }

        /// <summary>
        /// Read-only after construction; every delegation in this class goes through it.
        /// </summary>
        public ApplicationService ApplicationService
        {
            get;
        }

        /// <summary>
        /// Uses only the identifier's own KnittingActionViewModel, with no fallback to a default,
        /// and returns null when that is missing.
        /// </summary>
        public IDocumentWindowViewModelBase OpenViewForKnittingAction(IPatternProjectData patternProjectData, IKnittingActionIdentifierViewModel knittingActionIdentifierViewModel)
        {
            var knittingActionViewModelBase = knittingActionIdentifierViewModel.KnittingActionViewModel;

            if(knittingActionViewModelBase is null)
            {
                return null;
            }

            return this.OpenViewForKnittingElement(patternProjectData, knittingActionViewModelBase);
        }

        /// <summary>
        /// Falls back to DefaultKnittingActionViewModel when the identifier has no action of its
        /// own, so an inherited default can still be opened; null is returned only when both are
        /// null.
        /// </summary>
        public IDocumentWindowViewModelBase OpenViewForKnittingAction(IPatternProjectData patternProjectData, IKnittingActionIdentifierWithInheritanceViewModel knittingActionIdentifierViewModel)
        {
            var knittingActionViewModelBase = knittingActionIdentifierViewModel.KnittingActionViewModel
                                              ?? knittingActionIdentifierViewModel.DefaultKnittingActionViewModel;

            if(knittingActionViewModelBase is null)
            {
                return null;
            }

            return this.OpenViewForKnittingElement(patternProjectData, knittingActionViewModelBase);
        }

        /// <summary>
        /// Same fallback as the inheritance overload: the identifier's own action is used first,
        /// then the default action, and null is returned when neither exists.
        /// </summary>
        public IDocumentWindowViewModelBase OpenViewForKnittingAction(IPatternProjectData patternProjectData, IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel knittingActionIdentifierViewModel)
        {
            var knittingActionViewModelBase = knittingActionIdentifierViewModel.KnittingActionViewModel
                                              ?? knittingActionIdentifierViewModel.DefaultKnittingActionViewModel;

            if(knittingActionViewModelBase is null)
            {
                return null;
            }

            return this.OpenViewForKnittingElement(patternProjectData, knittingActionViewModelBase);
        }

        /// <summary>
        /// Returns a view only for local kinds; repository elements open in a separate process, and
        /// this method then returns null for them.
        /// </summary>
        private IDocumentWindowViewModelBase OpenViewForKnittingElement(IPatternProjectData patternProjectData, IKnittingActionViewModelBase knittingActionViewModelBase)
        {

            if(knittingActionViewModelBase is null)
            {
                return null;
            }

            // Repository elements are opened by starting the external app with the element's Id
            // rather than by opening a document in this window, so patternProjectData is not
            // needed on this branch.
            if(knittingActionViewModelBase.IsRepositoryElement)
            {
                // Maps each repository kind to its start option; any other kind, including the
                // local ones, yields null.
                StartOptions? startOption = knittingActionViewModelBase.KnittingActionKind switch
                {
                    KnittingActionKind.RepositoryKnittingElement => StartOptions.PptAppStartRepositoryModuleStart,
                    KnittingActionKind.RepositoryPatternElement => StartOptions.PptAppStartRepositoryPatternElementStart,
                    KnittingActionKind.RepositoryColorArrangement => StartOptions.PptAppStartRepositoryColorArrangementStart,
                    KnittingActionKind.RepositoryKnittingArrangeElement => StartOptions.PptAppStartRepositoryModuleArrangementStart,
                    _ => null
                };
                // For an unmapped kind no process is started and the method still returns null.
                if (startOption is not null)
                {
                    // The nullable enum is written by name, giving an argument of the form
                    // "-PptAppStartRepositoryModuleStart:42" when Id is 42.
                    ProcessStarter.StartPhxApp($"-{startOption}:{knittingActionViewModelBase.KeyOrId.Id}");
                }
            }
            else
            {
                // Local elements are looked up by key inside the project, so without a project
                // nothing can be opened.
                if(patternProjectData is null)
                {
                    return null;
                }

                // Each local kind goes to its own service and uses KeyOrId.Key, not Id as on the
                // repository branch; kinds not listed here give null.
                return knittingActionViewModelBase.KnittingActionKind switch
                {
                    KnittingActionKind.LocalKnittingElement => this.ApplicationService.ModuleService.OpenViewForModule(patternProjectData, knittingActionViewModelBase.KeyOrId.Key),
                    KnittingActionKind.LocalPatternElement => this.ApplicationService.PatternElementService.OpenViewForPatternElement(patternProjectData,
                                                                                                                                     knittingActionViewModelBase.KeyOrId.Key),
                    KnittingActionKind.LocalColorArrangeElement => this.ApplicationService.ColorArrangementService.OpenViewForColorArrangementElement(patternProjectData,
                                                                                                                                                     knittingActionViewModelBase
                                                                                                                                                        .KeyOrId.Key),
                    KnittingActionKind.LocalKnittingArrangeElement => this.ApplicationService.ModuleArrangementService.OpenViewForModuleArrangementElement(patternProjectData,
                                                                                                                                                          knittingActionViewModelBase
                                                                                                                                                             .KeyOrId.Key),
                    _ => null
                };
            }
            // Reached only after the repository branch, whether or not a process was started.
            return null;
        }
       
        /// <summary>
        /// Makes a yarn type name unique by appending " (n)" to the original name, counting up from
        /// 1. For example, if "Wool" and "Wool (1)" are taken, the result is "Wool (2)". A null or
        /// empty name is replaced by the translated default item name first.
        /// </summary>
        private static string ValidateNameForYarnType(string originalName, IYarnElementCollection yarnElementCollection)
        {
            if(string.IsNullOrEmpty(originalName))
            {
                originalName = TranslationManager.Translation["KnitExplorer_ItemName_CopyPasteDefaultItemName"].ToString();
            }
            var constant = 0;
            // The names are read once before the loop and only yarn types are checked, so a yarn
            // texture with the same name does not block a name. Matching is the list's default
            // string equality, which is case-sensitive.
            var cTakenNames = yarnElementCollection.YarnTypes.Select(itm => itm.MetaData.Name)
                                                   .ToList();
            var proposedName = originalName;
            // Ends because the list is finite. The suffix is always added to the original name, so
            // results never stack, such as "Wool (1) (1)".
            while(cTakenNames.Contains(proposedName))
            {
                constant++;
                proposedName = originalName + " (" + constant + ")";
            }
            return proposedName;
        }

        /// <summary>
        /// Same scheme as the yarn type helper, but checked only against the existing yarn texture
        /// names.
        /// </summary>
        private static string ValidateNameForYarnTexture(string originalName, IYarnElementCollection yarnElementCollection)
        {
            if(string.IsNullOrEmpty(originalName))
            {
                originalName = TranslationManager.Translation["KnitExplorer_ItemName_CopyPasteDefaultItemName"].ToString();
            }
            var constant = 0;
            // Yarn texture names are checked on their own, so a texture may share a name with a
            // yarn type.
            var cTakenNames = yarnElementCollection.YarnTextures.Select(itm => itm.MetaData.Name)
                                                   .ToList();
            var proposedName = originalName;
            while(cTakenNames.Contains(proposedName))
            {
                constant++;
                proposedName = originalName + " (" + constant + ")";
            }
            return proposedName;
        }

        /// <summary>
        /// Takes a fresh yarn type instance from the container and loads the file into it. On
        /// failure it shows an error box and returns null, and the collection is not touched.
        /// </summary>
        public IYarnTypeData ImportYarnTypeFile(string file, IYarnElementCollection yarnElementCollection)
        {
            var csn = DependencyInjectionFactory.GetInstance<IYarnTypeData>();
            if(!csn.LoadFile(file))
            {
                PhxMessageBox.Show(TranslationManager.Translation["PatternElementList_MsgBox_LoadFailed"].ToString(),
                                   TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            // The file name without its folder and extension becomes the base name; for example
            // "C:\\yarns\\Cotton.syf" gives "Cotton".
            csn.MetaData.Name = Path.GetFileNameWithoutExtension(file);
            IYarnBaseElementData data;
            var localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
            // The localizer hands back the element that belongs to the project through the out
            // parameter; the name is written on that element, not on the loaded one.
            // The name is made unique against the collection before localization, so the element's
            // own entry is not counted. The base name is the file
            // name without extension, set on the loaded object before localizing.
            var uniqueName = ValidateNameForYarnType(csn.MetaData.Name, yarnElementCollection);
            localizer.LocalizeYarnElement(csn, yarnElementCollection, out data, true);
            data.MetaData.Name = uniqueName;
            // The "as" cast yields null if the localized element is not a yarn type.
            return data as IYarnTypeData;
        }
        /// <summary>
        /// Texture counterpart of the yarn type import: it loads into a new container instance,
        /// reports a failed load with an error box and returns null, and otherwise localizes into
        /// the collection under a unique name.
        /// </summary>
        public IYarnTextureData ImportYarnTextureFile(string file, IYarnElementCollection yarnElementCollection)
        {
            var csn = DependencyInjectionFactory.GetInstance<IYarnTextureData>();
            if(!csn.LoadFile(file))
            {
                PhxMessageBox.Show(TranslationManager.Translation["PatternElementList_MsgBox_LoadFailed"].ToString(),
                                   TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            // The base name comes from the file name without its extension, as in the yarn type
            // import.
            csn.MetaData.Name = Path.GetFileNameWithoutExtension(file);
            IYarnBaseElementData data;
            var localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
            // The localizer hands back the element that belongs to the project through the out
            // parameter; the name is written on that element, not on the loaded one.
            // Same order as the yarn type import: name from the file, make the name unique among
            // existing yarn textures, then localize.
            var uniqueName = ValidateNameForYarnTexture(csn.MetaData.Name, yarnElementCollection);
            localizer.LocalizeYarnElement(csn, yarnElementCollection, out data, true);
            data.MetaData.Name = uniqueName;
            // The "as" cast yields null if the localized element is not a yarn texture.
            return data as IYarnTextureData;
        }

        /// <summary>
        /// Each dropped file is tested against every extension in turn, and files matching none are
        /// skipped without a message. EndsWith here is case-sensitive, so for example ".SMF" does
        /// not match. CanHandleFileDrop accepts the same extension set.
        /// </summary>
        public void HandleFileDrop(string[] files, IPatternProjectData patternProjectData)
        {
            foreach(var f in files)
            {
                if(f.EndsWith(".smf"))
                {
                    // module
                    var module = this.ApplicationService.ModuleService.ImportModuleFile(f, patternProjectData.ModuleCollection);
                    // The tool window is shown, and switched to the module's type group, only when
                    // the import returned a module.
                    if(module != null)
                    {
                        this.ApplicationService.ToolWindowManagerService.ToolWindowKnittingElementViewModel.Show();
                        this.ApplicationService.ToolWindowManagerService.ToolWindowKnittingElementViewModel.SwitchToGroup(module.ModuleType);
                    }
                }

                // Color arrangement files are imported into the project's color arrangement
                // collection and reveal that tool window.
                if(f.EndsWith(".scaf"))
                {
                    // color arrangement
                    var ca = this.ApplicationService.ColorArrangementService.ImportColorArrangementElementFile(f, patternProjectData.ColorArrangementCollection);
                    if(ca != null)
                    {
                        this.ApplicationService.ToolWindowManagerService.ToolWindowCaViewModel.Show();
                    }
                }

                // Module arrangement files are imported into the module arrangement collection.
                if(f.EndsWith(".smaf"))
                {
                    // module arrangement
                    var ma = this.ApplicationService.ModuleArrangementService.ImportModuleArrangementFile(f, patternProjectData.ModuleArrangementCollection);
                    if(ma != null)
                    {
                        this.ApplicationService.ToolWindowManagerService.ToolWindowMaViewModel.Show();
                    }
                }

                // Both extensions go through the same pattern element import and the same tool
                // window.
                if(f.EndsWith(".spef") || f.EndsWith(".sprf"))
                {
                    // pattern element
                    var pe = this.ApplicationService.PatternElementService.ImportPatternElementFile(f, patternProjectData.PatternElementCollection);
                    if(pe != null)
                    {
                        this.ApplicationService.ToolWindowManagerService.ToolWindowPatternElementViewModel.Show();
                    }
                }

                // Yarn types are imported in this class rather than through a sibling service.
                if(f.EndsWith(".syf"))
                {
                    // yarn type
                    var yt = this.ImportYarnTypeFile(f, patternProjectData.YarnElementCollection);
                    if(yt != null)
                    {
                        this.ApplicationService.ToolWindowManagerService.ToolWindowYarnElementViewModel.Show();
                    }
                }
                // Yarn textures share the yarn element tool window with yarn types.
                if(f.EndsWith(".sytf"))
                {
                    // yarn texture
                    var yt = this.ImportYarnTextureFile(f, patternProjectData.YarnElementCollection);
                    if(yt != null)
                    {
                        this.ApplicationService.ToolWindowManagerService.ToolWindowYarnElementViewModel.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Accepts the same seven extensions that HandleFileDrop routes; when a new kind is added,
        /// both methods must change together.
        /// </summary>
        public bool CanHandleFileDrop(string file)
        {
            if(file.EndsWith(".smf"))
            {
                return true;
            }

            if(file.EndsWith(".scaf"))
            {
                return true;
            }

            if(file.EndsWith(".spef"))
            {
                return true;
            }

            if(file.EndsWith(".sprf"))
            {
                return true;
            }

            if(file.EndsWith(".smaf"))
            {
                return true;
            }
            if(file.EndsWith(".syf"))
            {
                return true;
            }
            if(file.EndsWith(".sytf"))
            {
                return true;
            }
            // Any other extension, including an uppercase variant of a listed one, is rejected.
            return false;
        }

        /// <summary>
        /// The descriptor fills six lists of tuples: a name, a loaded element or null, and errors.
        /// They are handled in a fixed order: pattern elements, module arrangements, color
        /// arrangements, modules, yarn types, then yarn textures. An entry with neither an element
        /// nor errors is skipped.
        /// </summary>
        public void HandlePatternProjectGroupDrop(IPatternProjectGroupDescriptor patternProjectGroupDescriptor, IPatternProjectData patternProjectData)
        {

            patternProjectGroupDescriptor.GetPatternProjects(out var modules, out var patternElements, out var colorArrangements, out var moduleArrangements, out var yarnTypes, out var yarnTextures);
            foreach(var patternElementName in patternElements)
            {
                var patternElement = patternElementName.Item2;
                if(patternElement != null)
                {
                    // Pattern element localization takes no extra flag, unlike the module,
                    // arrangement and yarn calls in this method.
                    var afterLocalizationPatternElement = this.ApplicationService.PatternElementService.LocalizePatternElement(patternElement, patternProjectData.PatternElementCollection);
                    if(afterLocalizationPatternElement != null)
                    {
                        this.ApplicationService.ToolWindowManagerService.ToolWindowPatternElementViewModel.Show();
                    }
                }
                else
                {
                    var errors = patternElementName.Item3;
                    if(errors != null)
                    {
                        // The last flag to ShowFileError is true for pattern elements and both
                        // yarn kinds, and false for modules and both arrangement kinds.
                        DragDropUtils.ShowFileError(patternElementName.Item1, errors, true);
                    }
                }
            }

            foreach(var moduleArrangementName in moduleArrangements)
            {
                var moduleArrangement = moduleArrangementName.Item2;
                if(moduleArrangement != null)
                {
                    // The result of the localization, not the dropped element, decides whether the
                    // tool window is shown.
                    var afterLocalizationModuleArrangement = this.ApplicationService.ModuleArrangementService.LocalizeModuleArrangement(moduleArrangement,
                                                                                                                                        patternProjectData.ModuleArrangementCollection,
                                                                                                                                        true);
                    if(afterLocalizationModuleArrangement != null)
                    {
                        this.ApplicationService.ToolWindowManagerService.ToolWindowMaViewModel.Show();
                    }
                }
                else
                {
                    var errors = moduleArrangementName.Item3;
                    if(errors != null)
                    {
                        DragDropUtils.ShowFileError(moduleArrangementName.Item1, errors, false);
                    }
                }
            }

            foreach(var colorArrangementName in colorArrangements)
            {
                var colorArrangement = colorArrangementName.Item2;
                if(colorArrangement != null)
                {
                    var afterLocalizationColorArrangement = this.ApplicationService.ColorArrangementService.LocalizeColorArrangement(colorArrangement,
                                                                                                                                      patternProjectData.ColorArrangementCollection,
                                                                                                                                      true);
                    if(afterLocalizationColorArrangement != null)
                    {
                        this.ApplicationService.ToolWindowManagerService.ToolWindowCaViewModel.Show();
                    }
                }
                else
                {
                    var errors = colorArrangementName.Item3;
                    if(errors != null)
                    {
                        DragDropUtils.ShowFileError(colorArrangementName.Item1, errors, false);
                    }
                }
            }

            foreach(var moduleName in modules)
            {
                var module = moduleName.Item2;
                if(module != null)
                {
                    // The localized module is checked before the tool window is touched.
                    var afterLocalizationModule = this.ApplicationService.ModuleService.LocalizeModule(module, patternProjectData.ModuleCollection, true);
                    if(afterLocalizationModule != null)
                    {
                        this.ApplicationService.ToolWindowManagerService.ToolWindowKnittingElementViewModel.Show();
                        // Switches to the group of the localized module's type, as the file drop
                        // path does with the imported module.
                        this.ApplicationService.ToolWindowManagerService.ToolWindowKnittingElementViewModel.SwitchToGroup(afterLocalizationModule.ModuleType);
                    }
                }
                else
                {
                    var errors = moduleName.Item3;
                    if(errors != null)
                    {
                        DragDropUtils.ShowFileError(moduleName.Item1, errors, false);
                    }
                }
            }
            // One localizer instance serves both yarn loops that follow.
            var localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

            foreach(var yarnTypeName in yarnTypes)
            {
                var yarnType = yarnTypeName.Item2;
                if(yarnType != null)
                {
                    // The yarn type takes the descriptor's name before localizing. Unlike the file
                    // import, the name is not made unique against existing yarn types, and yarn
                    // textures below keep the name they already carry.
                    yarnType.MetaData.Name = yarnTypeName.Item1;
                    // The out parameter is the element as placed in the project; null means
                    // nothing was added, and no tool window is shown.
                    localizer.LocalizeYarnElement(yarnType, patternProjectData.YarnElementCollection, out var afterLocalizationYarnType, true);
                    if(afterLocalizationYarnType != null)
                    {
                        this.ApplicationService.ToolWindowManagerService.ToolWindowYarnElementViewModel.Show();
                    }
                }
                else
                {
                    var errors = yarnTypeName.Item3;
                    if(errors != null)
                    {
                        DragDropUtils.ShowFileError(yarnTypeName.Item1, errors, true);
                    }
                }
            }

            // Yarn textures are localized with the same localizer and flag as yarn types, but
            // without renaming first.
            foreach(var yarnTextureName in yarnTextures)
            {
                var yarnTexture = yarnTextureName.Item2;
                if(yarnTexture != null)
                {
                    localizer.LocalizeYarnElement(yarnTexture, patternProjectData.YarnElementCollection, out var afterLocalizationYarnTexture, true);
                    if(afterLocalizationYarnTexture != null)
                    {
                        this.ApplicationService.ToolWindowManagerService.ToolWindowYarnElementViewModel.Show();
                    }
                }
                else
                {
                    var errors = yarnTextureName.Item3;
                    if(errors != null)
                    {
                        // The flag is true here as for yarn types, matching the pattern element
                        // case.
                        DragDropUtils.ShowFileError(yarnTextureName.Item1, errors, true);
                    }
                }
            }
        }
    }
}
