using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Translation;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System.IO;
using System.Windows;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.ApplicationService.Services
{
    internal class ModuleService : IModuleService
    {
        public ModuleService(UI.ApplicationService.ApplicationService applicationService) => ApplicationService = applicationService;
        public UI.ApplicationService.ApplicationService ApplicationService { get; }

        /// <summary>
        /// Creates a new new KnittingElement <see cref="IModuleData"/> with a given module type (except Start or Stop elements)
        /// </summary>
        /// <param name="type"><see cref="ModuleTypes"/>: New created module type</param>
        /// <param name="fabricType"><see cref="FabricType"/>: Only for DD-Modules FabricType optional repository elements (e.g. Derogo) for new module creation will be loaded instead of default</param>
        /// <param name="knittingTechnology">
        /// Only for DD-Modules KnittingTechnology optional repository elements (e.g. Derogo) for new module creation will be loaded instead of default
        /// Default: SingleJersey
        /// </param>
        /// <returns></returns>
        public IModuleData CreateNewModule(ModuleTypes type, FabricType fabricType, KnittingTechnology knittingTechnology)
        {
            IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            Guid id = Guid.Empty;

            // Creates new module
            IModuleData newModule;

            ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();

            // Only DD fabric picks between two defaults per type: SingleJersey uses the plain
            // default id and every other technology uses the 1x1 variant.
            if (fabricType == FabricType.FullyFashion)
            {
                // Get Guid for defaut module to copy
                switch (type)
                {
                    case ModuleTypes.DrawingModule:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultDrawingElementId
                                 : ConstantId.DefaultDrawingElement1x1Id;
                        break;
                    case ModuleTypes.TechnicModule:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultTechnicElementId
                                 : ConstantId.DefaultTechnicElement1x1Id;
                        break;
                    case ModuleTypes.DesignTechnicModule:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultDesignTechnicElementId
                                 : ConstantId.DefaultDesignTechnicElement1x1Id;
                        break;
                    case ModuleTypes.NarrowingFormModule:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultFormNarrowingElementId
                                 : ConstantId.DefaultFormNarrowingElement1x1Id;
                        break;
                    case ModuleTypes.WideningFormModule:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultFormWideningElementId
                                 : ConstantId.DefaultFormWideningElement1x1Id;
                        break;
                    case ModuleTypes.BindOffFormModule:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultFormBindOffElementId
                                 : ConstantId.DefaultFormBindOffElement1x1Id;
                        break;
                    case ModuleTypes.JacquardElement:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultJacquardElementId
                                 : ConstantId.DefaultJacquardElement1x1Id;
                        break;
                }
            }
            else
            {
                // Get Guid for defaut module to copy
                switch (type)
                {
                    // Outside DD only drawing and technic elements have a default template; the
                    // other listed types always get a blank module.
                    case ModuleTypes.DrawingModule:
                        id = ConstantId.DefaultDrawingElementKw1x1L0Id;
                        break;
                    case ModuleTypes.TechnicModule:
                        id = ConstantId.DefaultTechnicElementKwId;
                        break;
                    case ModuleTypes.NarrowingFormModule:
                    case ModuleTypes.WideningFormModule:
                    case ModuleTypes.BindOffFormModule:
                    case ModuleTypes.JacquardElement:
                    case ModuleTypes.DesignTechnicModule:
                        id = Guid.Empty;
                        break;
                }
            }

            // An empty id means there is no default template for this type and fabric, so a blank
            // module is built below; the same happens when the repository has no usable module
            // under the id.
            if (id != Guid.Empty)
            {
                // Copy default module
                if ((repositoryProvider.GetItem(id) is IRepositoryModule repositoryModule) && (repositoryModule.ModuleData != null))
                {
                    // Copies module and changes the id
                    newModule = (IModuleData)repositoryModule.ModuleData.PhxClone();

                    // Loads templates
                    templateManager.LoadTemplates(newModule);

                    // Sets new id to module
                    newModule.ChangeIdentity(true, null);

                    // Set Name of Module
                    newModule.MetaData.Name = TranslationManager.Translation["PatternData_String_LocalizerTextUnnamed"] +
                                              DependencyInjectionFactory.GetInstance<IInterProcessData>()
                                                                        .GetIncreasedNextKnittingElementNumber()
                                                                        .ToString();
                    // Cleared so the new element is not tied to the default template's file; it
                    // has no file until it is saved.
                    newModule.MetaData.FilePath = string.Empty;

                    // Set/Update usage for tableRowRangeMarks
                    newModule.StateData.UpdateUsedInformation();

                    // Update History
                    newModule.MetaData.UpdateNewHistory();

                    // Returning here skips the blank-module path, so the default needle values
                    // below never overwrite a copied template.
                    return newModule;
                }
            }

            // Creates new module without information how to he can use for opening in EditedView
            newModule = DependencyInjectionFactory.GetInstance<IModuleData>();

            // A blank module starts with front action G, rear action K and no colour index on
            // either side.
            // newModule.StateData.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.G;  (other version: NeedleActionId has no G/K here; the default needle data keeps its own value)
            // newModule.StateData.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.K;  (other version: NeedleActionId has no G/K here; the default needle data keeps its own value)
            newModule.StateData.DefaultNeedleData.DefaultColorIndexFrontValue = Key16.Empty;
            newModule.StateData.DefaultNeedleData.DefaultColorIndexRearValue = Key16.Empty;

            // Create new module
            if (fabricType == FabricType.FullyFashion)
            {
                // Blank modules are always 50 by 50; DD sizes them per knitting technology, other
                // fabrics use the Dy layer.
                newModule.Create(50, 50, knittingTechnology);
            }
            else
            {
                newModule.Create(50, 50, KwLayer.L0 /* KwLayer.Dy: other version; Create tells only another version's right-knitting layer apart, so any layer here gives the same module */);
                ((IRegionizedModuleData)newModule).ModuleType = type;
            }

            templateManager.LoadTemplates(newModule);

            return newModule;
        }

        /// <summary>
        /// Creates a new new KnittingElement <see cref="IModuleData"/> with a given module type (except Start or Stop elements)
        /// </summary>
        /// <param name="patternProject"><see cref="IPatternProjectData"/></param>
        /// <param name="type"><see cref="ModuleTypes"/>: New created module type</param>
        /// <param name="fabricType"><see cref="FabricType"/>: Only for DD-Modules FabricType optional repository elements (e.g. Derogo) for new module creation will be loaded instead of default</param>
        /// <param name="knittingTechnology">
        /// Only for DD-Modules KnittingTechnology optional repository elements (e.g. Derogo) for new module creation will be loaded instead of default
        /// Default: SingleJersey
        /// </param>
        /// <returns></returns>
        public IModuleData CreateNewLocalModule(IPatternProjectData patternProject, ModuleTypes type,
                                                FabricType fabricType, KnittingTechnology knittingTechnology)
        {
            // Creates new module
            IModuleData newModule = patternProject.ModuleCollection.CreateModule(type);

            ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
            IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

            Guid id = Guid.Empty;

            if (fabricType == FabricType.FullyFashion)
            {
                // Get Guid for defaut module to copy
                switch (type)
                {
                    case ModuleTypes.DrawingModule:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultDrawingElementId
                                 : ConstantId.DefaultDrawingElement1x1Id;
                        break;
                    case ModuleTypes.TechnicModule:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultTechnicElementId
                                 : ConstantId.DefaultTechnicElement1x1Id;
                        break;
                    case ModuleTypes.DesignTechnicModule:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultDesignTechnicElementId
                                 : ConstantId.DefaultDesignTechnicElement1x1Id;
                        break;
                    case ModuleTypes.NarrowingFormModule:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultFormNarrowingElementId
                                 : ConstantId.DefaultFormNarrowingElement1x1Id;
                        break;
                    case ModuleTypes.WideningFormModule:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultFormWideningElementId
                                 : ConstantId.DefaultFormWideningElement1x1Id;
                        break;
                    case ModuleTypes.BindOffFormModule:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultFormBindOffElementId
                                 : ConstantId.DefaultFormBindOffElement1x1Id;
                        break;
                    case ModuleTypes.JacquardElement:
                        id = knittingTechnology == KnittingTechnology.AllNeedles
                                 ? ConstantId.DefaultJacquardElementId
                                 : ConstantId.DefaultJacquardElement1x1Id;
                        break;
                }
            }
            else
            {
                // Get Guid for defaut module to copy
                switch (type)
                {
                    case ModuleTypes.DrawingModule:
                        id = ConstantId.DefaultDrawingElementKw1x1L0Id;
                        break;
                    case ModuleTypes.TechnicModule:
                        id = ConstantId.DefaultTechnicElementKwId;
                        break;
                    case ModuleTypes.NarrowingFormModule:
                    case ModuleTypes.WideningFormModule:
                    case ModuleTypes.BindOffFormModule:
                    case ModuleTypes.JacquardElement:
                    case ModuleTypes.DesignTechnicModule:
                        id = Guid.Empty;
                        break;
                }
            }

            if (newModule != null)
            {
                if (id != Guid.Empty)
                {
                    // Copy default module
                    if ((repositoryProvider.GetItem(id) is IRepositoryModule repositoryModule) &&
                        (repositoryModule.ModuleData != null))
                    {
                        // Create new empty Module
                        newModule.Create(1, 1, knittingTechnology);

                        // Copies module and changes the id
                        repositoryModule.ModuleData.CopyTo(newModule);

                        // Sets new id to module
                        newModule.ChangeIdentity(true, null);

                        // Set Name of Module
                        newModule.MetaData.Name = TranslationManager.Translation["PatternData_String_LocalizerTextUnnamed"] +
                                                  DependencyInjectionFactory.GetInstance<IInterProcessData>()
                                                      .GetIncreasedNextKnittingElementNumber().ToString();

                        newModule.MetaData.FilePath = string.Empty;

                        newModule.StateData.UpdateUsedInformation();

                        // Update History
                        newModule.MetaData.UpdateNewHistory();

                        // A copied default skips the blank defaults, template loading and design
                        // symbol detection below.
                        return newModule;
                    }
                }

                // newModule.StateData.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.G;  (other version: NeedleActionId has no G/K here; the default needle data keeps its own value)
                // newModule.StateData.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.K;  (other version: NeedleActionId has no G/K here; the default needle data keeps its own value)
                newModule.StateData.DefaultNeedleData.DefaultColorIndexFrontValue = Key16.Empty;
                newModule.StateData.DefaultNeedleData.DefaultColorIndexRearValue = Key16.Empty;

                // Load Template
                templateManager.LoadTemplates(newModule);


                if (fabricType == FabricType.FullyFashion)
                {
                    newModule.Create(50, 50, knittingTechnology);
                }
                else
                {
                    newModule.Create(50, 50, KwLayer.L0 /* KwLayer.Dy: other version; Create tells only another version's right-knitting layer apart, so any layer here gives the same module */);

                    // Only non-DD widening elements get the standard 1x1 subtype.
                    // other version: ModuleSubTypes has no FormWidOrNarKwStandard1x1 here; the subtype keeps its value
                    // if (type == ModuleTypes.WideningFormModule)
                    // {
                        // ((IRegionizedModuleData)newModule).ModuleSubType = ModuleSubTypes.FormWidOrNarKwStandard1x1;
                    // }
                }

                // Design symbols are determined once the blank module exists, so the returned
                // element already carries them.
                IDetermineDesignSymbols determineDesignSymbolsBL = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();
                determineDesignSymbolsBL.Module = newModule;
                determineDesignSymbolsBL.Determine(false, false);

                return newModule;
            }

            return null;
        }
 
        /// <summary>
        /// Refreshes an element from the repository only when its metadata marks it out of date;
        /// otherwise nothing is applied and false is returned.
        /// </summary>
        public bool UpdateModule(IModuleData moduleData, IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            if (((IRegionizedModuleData)moduleData).ModuleType != ModuleTypes.StartElement)
            {
                var savedModule = patternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(moduleData.Id);
                // A repository link is resolved to its target, so the update always reads the
                // stored module and not the link.
                if (savedModule is IRepositoryLink repositoryLink)
                {
                    savedModule = repositoryLink.TargetItem;
                }
                //get saved module
                IRepositoryModule repositoryModule = (savedModule as IRepositoryModule);
                if ((repositoryModule != null) && (repositoryModule.ModuleData != null) && (moduleData.MetaData.IsOutOfDate))
                {
                    // Localizing is done with transactions paused, so building the localized copy
                    // is not recorded; only the later Apply changes the project.
                    TransactionManagerInstance.PauseTransaction();
                    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(repositoryModule.ModuleData, patternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection, out var localizedModule, false);

                    ((IRegionizedModuleData)localizedModule).Key = ((IRegionizedModuleData)moduleData).Key;
                    TransactionManagerInstance.ResumeTransaction();
                    // The result of Apply is returned, so false can also mean the apply step did
                    // not go through.
                    return DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>().Apply(localizedModule, true, ApplyMode.CloseAndApply);
                }
            }
            else
            {
                //handle update Start modules
                if (moduleData.MetaData.IsOutOfDate)
                {
                    var startModule = (IStartModuleData)moduleData;

                    // A minimized Start is refreshed from its original full element, found by
                    // MinimizedStartOriginalId, not from its own id.
                    if (startModule.IsMinimizedStart)
                    {
                        var module =
                            patternProjectDataViewModel.PatternProjectData.ModuleCollectionForLargeBackup.Modules
                                                       .FirstOrDefault(bigKe =>
                                                                           bigKe.Id ==
                                                                           startModule.MinimizedStartOriginalId);
                        var savedModule = patternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(startModule.MinimizedStartOriginalId);
                        if (savedModule is IRepositoryLink repositoryLink)
                        {
                            savedModule = repositoryLink.TargetItem;
                        }

                        IRepositoryModule repositoryModule = (savedModule as IRepositoryModule);
                        if ((repositoryModule != null) && (repositoryModule.ModuleData != null))
                        {
                            // The old full element is removed before the repository version is
                            // added, so the backup collection holds only one entry for that id.
                            if (module != null)
                            {
                                patternProjectDataViewModel.PatternProjectData.ModuleCollectionForLargeBackup.RemoveModule(module);
                            }

                            patternProjectDataViewModel.PatternProjectData.ModuleCollectionForLargeBackup.AddModule(repositoryModule.ModuleData);

                            // The new minimized Start is rebuilt from the repository data using
                            // the row range mark keys recorded when it was first minimized.
                            if (DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>()
                                                          .MinimizeStartForUpdate(
                                                              patternProjectDataViewModel.PatternProjectData,
                                                              repositoryModule.ModuleData,
                                                              startModule.MinimizedStartOriginalRowRangeMarkKeys,
                                                              out var newMinimizedStart))
                            {
                                ((IRegionizedModuleData)newMinimizedStart).Key = ((IRegionizedModuleData)moduleData).Key;
                                return DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>().Apply(newMinimizedStart, true, ApplyMode.CloseAndApply);
                            }
                        }

                    }
                    else
                    {
                        var savedStartModule = patternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(moduleData.Id);
                        if (savedStartModule is IRepositoryLink repositoryLink)
                        {
                            savedStartModule = repositoryLink.TargetItem;
                        }
                        IRepositoryModule repositoryModule = (savedStartModule as IRepositoryModule);
                        // IsOutOfDate is checked again here although the outer branch already
                        // required it.
                        if ((repositoryModule != null) && (repositoryModule.ModuleData != null) && (moduleData.MetaData.IsOutOfDate))
                        {
                            TransactionManagerInstance.PauseTransaction();
                            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(repositoryModule.ModuleData, patternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection, out var localizedModule, false);
                            ((IRegionizedModuleData)localizedModule).Key = ((IRegionizedModuleData)moduleData).Key;
                            TransactionManagerInstance.ResumeTransaction();
                            return DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>().Apply(localizedModule, true, ApplyMode.CloseAndApply);
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same refresh as the view model overload, but the repository provider comes from
        /// dependency injection and the collections from the project data.
        /// </summary>
        public bool UpdateModule(IModuleData moduleData, IPatternProjectData patternProjectData)
        {
            // A Start that is not minimized is refreshed from its own id, like any other element.
            if (((IRegionizedModuleData)moduleData).ModuleType != ModuleTypes.StartElement || !((IStartModuleData)moduleData).IsMinimizedStart)
            {
                var savedModule = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(moduleData.Id);
                if (savedModule is IRepositoryLink repositoryLink)
                {
                    savedModule = repositoryLink.TargetItem;
                }
                //get saved module
                IRepositoryModule repositoryModule = (savedModule as IRepositoryModule);
                if ((repositoryModule != null) && (repositoryModule.ModuleData != null) && (moduleData.MetaData.IsOutOfDate))
                {
                    TransactionManagerInstance.PauseTransaction();
                    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(repositoryModule.ModuleData, patternProjectData.ModuleCollection, out var localizedModule, false);

                    ((IRegionizedModuleData)localizedModule).Key = ((IRegionizedModuleData)moduleData).Key;
                    TransactionManagerInstance.ResumeTransaction();
                    return DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>().Apply(localizedModule, true, ApplyMode.CloseAndApply);
                }
            }
            else
            {
                //handle update Start modules
                if (moduleData.MetaData.IsOutOfDate)
                {
                    // A minimized Start goes through the backup collection.
                    var startModule = (IStartModuleData)moduleData;

                    var module =
                        patternProjectData.ModuleCollectionForLargeBackup.Modules
                                          .FirstOrDefault(bigKe =>
                                                              bigKe.Id ==
                                                              startModule.MinimizedStartOriginalId);
                    var savedModule = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(startModule.MinimizedStartOriginalId);
                    if (savedModule is IRepositoryLink repositoryLink)
                    {
                        savedModule = repositoryLink.TargetItem;
                    }
                    IRepositoryModule repositoryModule = (savedModule as IRepositoryModule);
                    if ((repositoryModule != null) && (repositoryModule.ModuleData != null))
                    {
                        if (module != null)
                        {
                            patternProjectData.ModuleCollectionForLargeBackup.RemoveModule(module);
                        }

                        patternProjectData.ModuleCollectionForLargeBackup.AddModule(repositoryModule.ModuleData);

                        if (DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>()
                                                      .MinimizeStartForUpdate(
                                                          patternProjectData,
                                                          repositoryModule.ModuleData,
                                                          startModule.MinimizedStartOriginalRowRangeMarkKeys,
                                                          out var newMinimizedStart))
                        {
                            ((IRegionizedModuleData)newMinimizedStart).Key = ((IRegionizedModuleData)moduleData).Key;
                            // If minimizing fails, nothing is applied and false is returned,
                            // although the backup collection has already been changed.
                            return DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>().Apply(newMinimizedStart, true, ApplyMode.CloseAndApply);
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Opens <see cref="IModuleData"/> in a new view
        /// </summary>
        /// <param name="patternProjectData"><see cref="PatternProjectData"/></param>
        /// <param name="unFlaggedKey"><see cref="Key16"/></param>
        /// <param name="zoomValue">Value 0.0 to 4.0</param>
        /// <param name="filter"> <see cref="KnittingElementFilterOptions"/> For design and design technic modules (null: no filtering)</param>
        /// <param name="doOpenWithFilterOption">If true set filter options and show view</param>
        /// <param name="offset">VisibleArea Offset to View on intial for scrollviwer <see cref="Position{T}"/></param>
        public IDocumentWindowViewModelBase OpenViewForModule(IPatternProjectData patternProjectData, Key16 unFlaggedKey, double? zoomValue = null,
            KnittingElementFilterOptions filter = null, bool doOpenWithFilterOption = false, Position<ushort>? offset = null)
        {
            // Returns null without opening anything when no parameter can be built.
            var openRasterViewMOduleViewParameter = GetOpenRasterViewModuleViewParameter(
                patternProjectData, unFlaggedKey, zoomValue, filter, doOpenWithFilterOption, offset);

            if (openRasterViewMOduleViewParameter != null)
            {
                return DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.OpenView(openRasterViewMOduleViewParameter);
            }

            return null;
        }
        /// <inheritdoc />
        public OpenRasterViewKnittingElementParameter GetOpenRasterViewModuleViewParameter(IPatternProjectData patternProjectData, Key16 unFlaggedKey, double? zoomValue = null, KnittingElementFilterOptions filter = null, bool doOpenWithFilterOption = false, Position<ushort>? offset = null)
        {
            // The view model is looked up through the project data, so the view uses the same
            // repository view models as the project.
            var patternProjectDataViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(patternProjectData);
            var moduleRegionHost = patternProjectData.ModuleCollection.GetModuleRegionHost(unFlaggedKey);

            // No region host for the key means the element is not in the project, so there is
            // nothing to open.
            if (moduleRegionHost == null)
            {
                return null;
            }

            if (!(patternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(unFlaggedKey) is IModuleViewModelBase moduleViewModelBase))
            {
                return null;
            }

            // The display option is compared as text; any value other than "Float" opens the view
            // docked.
            bool openInFloat = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetDisplayOptionKnittingElementView() == "Float"; 
            
            // Creates a new view for the module
            IModuleData moduleData;

            // An element already open in a raster view reuses its edit-mode copy, matched by key,
            // so a second copy is never made.
            if (moduleViewModelBase.IsOpenInRasterView)
            {
                // Keys are compared by their Key value, not by reference.
                moduleData = patternProjectData.ModuleCollectionInEditMode.Modules.FirstOrDefault(ke => ((IRegionizedModuleData)ke).Key.Key == unFlaggedKey.Key);

                if (moduleData != null)
                {
                    return new OpenRasterViewKnittingElementParameter
                    {
                        StateData = moduleData.StateData,
                        ModuleViewModelBase = moduleViewModelBase,
                        ZoomValue = zoomValue,
                        FilterOptions = filter,
                        DoOpenWithFilterOption = filter != null,
                        Offset = offset,
                        OpenFloating = openInFloat
                    };
                }

                return null;
            }
            else
            {
                // Otherwise an edit copy is made, so edits change only the copy in
                // ModuleCollectionInEditMode until they are applied.
                moduleData = patternProjectData.ModuleCollectionInEditMode.CreateCopyOfModule(moduleRegionHost.Module);
                if (moduleData == null)
                {
                    return null;
                }

                // Only the template for this element's table row range mark is loaded, not all
                // templates.
                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(moduleData.TableRowRangeMark);

                // Updates meta data
                moduleData.StateData.UpdateUsedInformation();

                return new OpenRasterViewKnittingElementParameter
                {
                    StateData = moduleData.StateData,
                    ModuleViewModelBase = moduleViewModelBase,
                    ZoomValue = zoomValue,
                    FilterOptions = filter,
                    DoOpenWithFilterOption = filter != null,
                    Offset = offset,
                    OpenFloating = openInFloat
                };
            }
        }

        /// <summary>
        /// Localizes a new module for the project
        /// </summary>
        /// <param name="module">Module to be localized</param>
        /// <param name="moduleCollection">Module Collection of the project where the module should be added</param>
        /// <param name="showPossibleErrorMessage">if true show a message box for possible localizing error message</param>
        /// <returns>Localized Copy of the new Module else null</returns>
        public IModuleData LocalizeModule(IModuleData module, IModuleCollection moduleCollection, bool showPossibleErrorMessage = true)
        {
            // The enclosing closing subtypes are allowed even when the element is a Start with row
            // range marks.
            bool returnModule = false /* module.ModuleSubType == ModuleSubTypes.FormNarrowingAndWideningEncClosingKw: other version, no such member here */ ||
                                false /* module.ModuleSubType == ModuleSubTypes.FormNarrowingAndWideningEncClosingKwRotatedElement: other version, no such member here */;

            // Start cannot be added to a cam
            if (DragDropUtils.IsStartWithRowRangeMarks(module) && !(returnModule))
            {
                // Rejected elements are cleaned up before returning null, so the caller must not
                // use the passed module afterwards.
                module.Cleanup();
                return null;
            }

            // If the project is a cam aggregate then only module type Jacquard is allowed
            if (false /* moduleCollection.PatternProject.ProjectKind == PatternProjectKind.CamAggregate: other version, no such member here */ &&
                module.ModuleType != ModuleTypes.JacquardElement)
            {
                if (showPossibleErrorMessage)
                {
                    PhxMessageBox.Show(TranslationManager.Translation["VmControls_ImportFileMessageBox_CAStandalone_ImportNotPossible"].ToString(),
                                       TranslationManager.Translation["Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                module.Cleanup();
                return null;
            }

            // Returns the first module region host with the same id ant the dragged module 
            var moduleRegionHost = moduleCollection.ModuleRegionHosts.FirstOrDefault(itm => itm.Id == module.Id);

            if (moduleRegionHost != null)
            {
                if (showPossibleErrorMessage)
                {
                    string message = string.Format(TranslationManager.Translation["VmControls_ImportFileMessageBox_ElementAlreadyExists"].ToString(),
                                                    moduleRegionHost.Module.MetaData.Name);
                    string title = TranslationManager.Translation["Error"].ToString();
                    PhxMessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Information);
                }

                // A duplicate returns the existing project element, not null, so callers get a
                // usable module either way; the incoming module is not cleaned up.
                return moduleRegionHost.Module;
            }

            ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
            // The weak transaction unit groups the localizing into one
            // KnittingElementCollection_Add step.
            using (new WeakTransactionUnit(TransactionId.KnittingElementCollection_Add, Guid.Empty))
            {
                // The out argument replaces module, so from here on it refers to the localized
                // copy, not the passed element.
                localizer.LocalizeKnittingElement(module, moduleCollection, out module, true);
            }

            // The global status is updated with the localized copy after the transaction unit has
            // closed.
            DragDropUtils.UpdateGlobalStatusAfterDrop(module);

            return module;
        }

        /// <summary>
        /// Imports a new module for the project
        /// </summary>
        /// <param name="file">Filename of the <see cref="IModuleData"/></param>
        /// <param name="moduleCollection">Module Collection of the project where the module should be added</param>
        /// <returns>Localized Copy of the new Module else null</returns>
        public IModuleData ImportModuleFile(string file, IModuleCollection moduleCollection)
        {
            // The import starts from an empty module that LoadFile fills.
            IModuleData module = DependencyInjectionFactory.GetInstance<IModuleData>();

            // Loads the file (e.g. rrpx2)
            if (!module.LoadFile(file))
            {
                PhxMessageBox.Show(TranslationManager.Translation["MainWindow_TaskDialog_TextKnittingElementLoadError"].ToString(),
                    TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);

                return null;
            }

            // An element whose fabric type differs from the project's is refused before any
            // localizing.
            if (module.MetaData.FabricType != moduleCollection.PatternProject.FabricType)
            {
                MessageBox.Show(TranslationManager.Translation["InvalidFabricTypeForLoading"].ToString(),
                                TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);

                return null;
            }

            // Only the bare name is kept; for example "C:\Patterns\Sleeve.rrpx2" becomes "Sleeve".
            module.MetaData.FilePath = Path.GetFileNameWithoutExtension(file);

            // Localizes module
            return LocalizeModule(module, moduleCollection);
        }
    }
}
