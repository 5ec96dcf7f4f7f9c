/*
 * Builds the selectable entries for one search-or-replace category. Each private Init method
 * creates a repository or selector for its kind of item: yarn carrier presets, step marks, system
 * modifications, inside/outside forms, knitting elements, needle range marks, symbols, needle
 * actions or colors. It copies the entries that source offers into the caller's list and stores
 * the source in Repository. Every method overwrites Repository, so the last one called decides
 * which source the category keeps. The isSearchOption field is passed to several repositories and
 * switches defaults between search and replace mode, while InitKnittingElement adds nothing to a
 * list and hands a selector controller over as Repository.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.InsideOutsideForm;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SystemModification;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag;
using Phx.Components.ViewModelFactory.StaticRepositories.SystemModification;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    public partial class SearchOrReplaceCategoryViewModel : BindingBase, ICleanup
    {

        #region private methods

        /// <summary>
        /// Creates a yarn carrier preset repository for the current project, adds its presets to
        /// the list in repository order and then keeps the repository as the category source.
        /// </summary>
        private void InitYcPreset(ICollection<IRepositoryBindingBase> list)
        {
            // The repository reads its presets from this category's pattern project data view
            // model.
            YarnCarrierPresetRepository newRepository = new YarnCarrierPresetRepository(this.PatternProjectDataViewModel);
            foreach (var presetViewModel in newRepository.Items)
            {
                if (false /* other version: presetViewModel.YcBorderPos == IControlDataEnums.YCBorderPos.YARN_CARRIER_LEFT_BORDER_POS_SELECTION */)
                {
                    //Disable preset 'Always set to the left border position when selecting a yarn carrier' if its no multi color pattern
                    if (false /* other version: this.ParentViewModel.PatternProjectDataViewModel.PatternProjectData.PatternCollection?.MachineData.Attrib.BaseData.NeedleSelection == NeedleSelectionType.SINGLE */)
                    {
                        if (this.ParentViewModel.SearchTargetStateData is IModuleStateData module &&
                            module.Module.MetaData.IsFirmware)
                        {
                            list.Add(presetViewModel);
                        }
                        continue;
                    }
                }
                list.Add(presetViewModel);
            }
            // Repository is assigned only after the list is filled, so it refers to the same
            // repository whose items were just copied.
            this.Repository = newRepository;
        }

        /// <summary>
        /// Fills the list with the step mark entries that describe shape attributes and keeps the
        /// step mark view model as the category source.
        /// </summary>
        private void InitShapeAttribute(ICollection<IRepositoryBindingBase> list)
        {
            // The shape flag view model comes from the shared Factory and is handed to the step
            // mark repository, together with this category as owner, the project data and the
            // search/replace flag.
            IShapeFlagViewModel shapeFlagViewModel = Factory.GetShapeFlagViewModel();
            StepMarkViewModel newRepository = new StepMarkViewModel(this, this.PatternProjectDataViewModel,shapeFlagViewModel,isSearchOption);

            // Items are copied one at a time because the target is a plain ICollection, which has
            // no AddRange.
            foreach (var item in newRepository.Items)
            {
                list.Add(item);
            }

            // Overwrites any source set by an earlier Init call.
            this.Repository = newRepository;
        }
        /// <summary>
        /// Same pattern as InitShapeAttribute, but the entries come from a system modification
        /// repository built around the Factory's system modification view model.
        /// </summary>
        private void InitSystemModification(ICollection<IRepositoryBindingBase> list)
        {
            ISystemModificationViewModel systemModificationViewModel = Factory.GetSystemModificationViewModel();
            // This category, the project data and the search flag are passed along, so the
            // repository's items depend on search versus replace mode.
            SystemModificationRepositoryViewModel newRepository = new SystemModificationRepositoryViewModel(this, this.PatternProjectDataViewModel,systemModificationViewModel,isSearchOption);

            foreach (var item in newRepository.Items)
            {
                list.Add(item);
            }

            this.Repository = newRepository;
        }

        /// <summary>
        /// Fills the list with inside/outside form entries and keeps their repository as the
        /// category source; no Factory view model is involved here.
        /// </summary>
        private void InitInsideOutsideForm(ICollection<IRepositoryBindingBase> list)
        {
            InsideOutsideFormRepositoryViewModel newRepository = new InsideOutsideFormRepositoryViewModel(this, this.PatternProjectDataViewModel, isSearchOption);
            foreach (var item in newRepository.Items)
            {
                list.Add(item);
            }
            this.Repository = newRepository;
        }

        /// <summary>
        /// Unlike the other Init methods, this one takes no list and adds no entries. The knitting
        /// element selector is presented through the controller itself, which becomes Repository,
        /// and isKnittingElement is set to true first.
        /// </summary>
        private void InitKnittingElement()
        {
            this.isKnittingElement = true;
            // The nested ViewModel = { ... } initializer sets properties on the view model the
            // controller already holds rather than assigning a new one. Automatic selection is
            // turned off and only drawing modules are allowed as knitting element types.
            var currentViewController = new SearchAndReplaceKnittingElementSelectorController(this.PatternProjectDataViewModel)
            {
                ViewModel =
                {
                    IsAutomaticAllowed = false,
                    AllowedKnittingElementTypes = new List<ModuleTypes>
                    {
                        ModuleTypes.DrawingModule,
                        // other version: ModuleTypes.KNITTING_ELEMENT,
                    },
                }
            };

            // Search mode limits the selector to local knitting elements and opens the local root
            // folder with the breadcrumb hidden. Replace mode instead offers a change-directory
            // entry and opens the default basic drawing items folder.
            if (this.isSearchOption)
            {
                currentViewController.ViewModel.KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowOnlyLocalKnittingElements =
                    true;

                // AllNeedles is the fallback technology when the project has no pattern collection
                // view model; otherwise the collection's single pattern default is used.
                KnittingTechnology defaultKnittingTechnology = KnittingTechnology.AllNeedles;

                if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
                {
                    defaultKnittingTechnology = PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.SinglePatternDefaults.KnittingTechnology;
                }

                // A default variant is applied, combining the resolved technology with no
                // mirroring.
                currentViewController.ViewModel.SetDefaultVariant = true;
                currentViewController.ViewModel.DefaultKnittingTechnology = defaultKnittingTechnology;
                currentViewController.ViewModel.DefaultMirrorKind = MirrorKind.NotMirrored;

                // Of all the selector settings, only the starting folder and breadcrumb visibility
                // differ from the replace branch.
                currentViewController.ViewModel.SetFolderId(ConstantId.LocalRootId, true, false);
                currentViewController.ViewModel.IsBreadcrumbVisible = false;
            }
            else
            {
                currentViewController.ViewModel.KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowChangeDirectoryEntry =
                    true;

                // Same fallback as in the search branch: AllNeedles unless a pattern collection
                // view model supplies the single pattern default.
                KnittingTechnology defaultKnittingTechnology = KnittingTechnology.AllNeedles;

                if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
                {
                    defaultKnittingTechnology = PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.SinglePatternDefaults.KnittingTechnology;
                }

                currentViewController.ViewModel.SetDefaultVariant = true;
                currentViewController.ViewModel.DefaultKnittingTechnology = defaultKnittingTechnology;
                currentViewController.ViewModel.DefaultMirrorKind = MirrorKind.NotMirrored;

                // Breadcrumb visibility is left unchanged here, unlike in the search branch.
                currentViewController.ViewModel.SetFolderId(ConstantId.DefaultDrawingBasicKnittingItemsFolderId, true, false);
            }

            // The controller, not a repository of items, becomes the category source.
            this.Repository = currentViewController;
        }

        /// <summary>
        /// Fills the list with needle range mark entries and keeps their repository as the category
        /// source.
        /// </summary>
        private void InitNeedleRangeMarks(ICollection<IRepositoryBindingBase> list)
        {
            // Only the Factory's symbol view model is passed; neither the project data nor the
            // search flag reaches this repository.
            NeedleRangeMarkRepositoryViewModel newRepository = new NeedleRangeMarkRepositoryViewModel(Factory.GetSymbolViewModel());
            foreach (var item in newRepository.Items)
            {
                list.Add(item);
            }

            this.Repository = newRepository;
        }

        /// <summary>
        /// Builds the symbol repository and adds only those symbols whose value, cast to int, falls
        /// outside a set of excluded blocks; the unfiltered repository still becomes the category
        /// source.
        /// </summary>
        private void InitSymbolId(ICollection<IRepositoryBindingBase> list)
        {
            // The repository gets the shared symbol view model and the search flag; its items are
            // filtered below while Repository keeps all of them.
            SymbolRepositoryViewModel newRepository = new SymbolRepositoryViewModel(Factory.GetSymbolViewModel(),isSearchOption);

            foreach (var item in newRepository.Items)
            {
                // Each nested test removes a block of values: 4000 to 4198 here, then 2519 to
                // 2522, 2621 to 2699, 2600, 3021 to 3999, 5021 to 5999, 6021 to 6999, 7021 to
                // 7999, 9021 to 9999, 10021 to 10999 and 2721 to 2799. For example, 4150 stops
                // here and 3500 stops at the 3021 to 3999 test, while 3010 and 4199 pass every
                // test.
                if ((int)item.InnerSymbolItemViewModel.Value <4000||(int)item.InnerSymbolItemViewModel.Value>=4199 )
                {
                    if ((int)item.InnerSymbolItemViewModel.Value != 2522 &&
                        (int)item.InnerSymbolItemViewModel.Value != 2520 &&
                        (int)item.InnerSymbolItemViewModel.Value != 2519 && (int)item.InnerSymbolItemViewModel.Value != 2521)
                    {
                        // Most excluded ranges start 21 above a round hundred or thousand, so low
                        // blocks such as 2601 to 2620 (2600 itself is removed separately), 3000 to
                        // 3020 and 5000 to 5020 stay in the list.
                        if ((int)item.InnerSymbolItemViewModel.Value < 2621 || (int)item.InnerSymbolItemViewModel.Value > 2699)
                        {
                            if ((int)item.InnerSymbolItemViewModel.Value != 2600)
                            {
                                if ((int)item.InnerSymbolItemViewModel.Value < 3021 || (int)item.InnerSymbolItemViewModel.Value > 3999)
                                {
                                    if ((int)item.InnerSymbolItemViewModel.Value < 5021 || (int)item.InnerSymbolItemViewModel.Value > 5999)
                                    {
                                        if ((int)item.InnerSymbolItemViewModel.Value < 6021 || (int)item.InnerSymbolItemViewModel.Value > 6999)
                                        {
                                            if ((int)item.InnerSymbolItemViewModel.Value < 7021 || (int)item.InnerSymbolItemViewModel.Value > 7999)
                                            {
                                                if ((int)item.InnerSymbolItemViewModel.Value < 9021 || (int)item.InnerSymbolItemViewModel.Value > 9999)
                                                {
                                                    if ((int)item.InnerSymbolItemViewModel.Value < 10021 || (int)item.InnerSymbolItemViewModel.Value > 10999)
                                                    {
                                                        // Last range check; 2700 to 2720 are kept because
                                                        // this excluded block starts at 2721.
                                                        if ((int)item.InnerSymbolItemViewModel.Value < 2721 || (int)item.InnerSymbolItemViewModel.Value > 2799)
                                                        {
                                                            if (false /* other version: ParentViewModel.SearchTargetStateData.StateKind == StateKind.OTHER_MARK */)
                                                            {
                                                                if (
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2519 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 1348 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 1349 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 1341 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 1342 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2500 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2501 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2502 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2523 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2524 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2512 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2590 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2525 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2514 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2591 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2527 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2526 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2584 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2585 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 1542 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2507 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2508 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2509 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2506 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 1343 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 8030 ||

                                                                    (int)item.InnerSymbolItemViewModel.Value >= 2701 && (int)item.InnerSymbolItemViewModel.Value < 2721 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value >= 3001 && (int)item.InnerSymbolItemViewModel.Value < 3021 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value >= 7001 && (int)item.InnerSymbolItemViewModel.Value < 7021 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value >= 8000 && (int)item.InnerSymbolItemViewModel.Value <= 8002 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value >= 5000 && (int)item.InnerSymbolItemViewModel.Value < 5021 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value >= 6000 && (int)item.InnerSymbolItemViewModel.Value < 6021 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value >= 9000 && (int)item.InnerSymbolItemViewModel.Value < 9021 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value >= 10000 && (int)item.InnerSymbolItemViewModel.Value < 10021 ||

                                                                    (int)item.InnerSymbolItemViewModel.Value == 2548 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2549 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2550 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2551 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 2552 ||

                                                                    (int)item.InnerSymbolItemViewModel.Value == 8010 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 8013 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 8020 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 8023 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 8040 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 8043 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 8050 ||
                                                                    (int)item.InnerSymbolItemViewModel.Value == 8053)
                                                                {
                                                                    list.Add(item);
                                                                }
                                                            }
                                                            else if (false /* other version: ParentViewModel.SearchTargetStateData.PatternProject.ProjectKind == PatternProjectKind.UNIFORMATION */)
                                                            {
                                                                if ((int)item.InnerSymbolItemViewModel.Value >= 2833 && (int)item.InnerSymbolItemViewModel.Value <= 2976)
                                                                {
                                                                    list.Add(item);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Values that pass every range check are added in
                                                                // repository order.
                                                                list.Add(item);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Repository holds the full symbol repository, including the symbols that were
            // filtered out of the list.
            this.Repository = newRepository;
        }

        /// <summary>
        /// Fills the list with needle action entries and keeps their repository as the category
        /// source.
        /// </summary>
        private void InitNeedleActions(ICollection<IRepositoryBindingBase> list)
        {
            // The repository also receives the parent's search target state data. ParentViewModel
            // is dereferenced here, so a null parent throws before any item is added.
            NeedleActionRepository newRepository =
                new NeedleActionRepository(Factory.GetNeedleActionViewModel(), ParentViewModel.SearchTargetStateData);

            foreach (var item in newRepository.Items)
            {
                list.Add(item);
            }

            Repository = newRepository;
        }

        /// <summary>
        /// Unlike the other methods, this adds a single entry, the color selection view model
        /// itself, which also becomes Repository.
        /// </summary>
        private void InitColor(ICollection<IRepositoryBindingBase> list)
        {
            // All color groups, including empty colors, start visible and palette commands start
            // hidden; the checks below only narrow or extend this set before Init runs.
            var colorSelectionViewModel = new ColorSelectionViewModel()
            {
                 ShowYarnColor = true,
                 ShowTechnicalColor = true,
                 ShowMagazineColor = true,
                 ShowYarnCarrierColor = true,
                 ShowPlatingColor = true,
                 ShowMultiSystemColor = true,
                 ShowEmptyColor = true,
                 IsUsedInSearchAndReplace = true,
                 ShowColorPaletteCommands = false
            };

            if (false /* other version: this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.FASHION_DESIGN */ &&
                !this.isSearchOption)
            {
                colorSelectionViewModel.ShowMagazineColor = false;
                colorSelectionViewModel.ShowTechnicalColor = false;
                colorSelectionViewModel.ShowYarnCarrierColor = false;
                colorSelectionViewModel.ShowPlatingColor = false;
                colorSelectionViewModel.ShowMultiSystemColor = false;
            }

            // Module state data and color arrangement state data both enable definition colors,
            // but only color arrangement data also enables placeholder colors. A target
            // implementing both interfaces gets both.
            if (this.ParentViewModel.SearchTargetStateData is IModuleStateData)
            {
                colorSelectionViewModel.ShowDefinitionColor = true;
            }

            if (this.ParentViewModel.SearchTargetStateData is IColorArrangementStateData)
            {
                colorSelectionViewModel.ShowDefinitionColor = true;
                colorSelectionViewModel.ShowPlaceholderColor = true;
            }

            // Search mode overrides the ShowEmptyColor = true set in the initializer.
            if (this.isSearchOption)
            {
                colorSelectionViewModel.ShowEmptyColor = false;
            }

            // Init receives the project data after all Show flags are set; the yarn carrier
            // control is touched only after this call and only when it is not null.
            colorSelectionViewModel.Init(this.PatternProjectDataViewModel);
            if (colorSelectionViewModel.YarnCarrierColorControlViewModel != null)
            {
                colorSelectionViewModel.YarnCarrierColorControlViewModel.ShowAllYarnCarrier = true;
            }

            if (this.isSearchOption)
            {
                // In search mode every table color whose IsUsed is false is hidden, so only colors
                // in use can be picked. ToList copies the keys at this point, and creating sub
                // colors is switched off as well.
                colorSelectionViewModel.HiddenColors = colorSelectionViewModel.TableColorViewModel.Items.Where(itm => !itm.IsUsed).Select(itm => itm.Key).ToList();
                colorSelectionViewModel.CanCreateSubColors = false;
            }

            // The list entry and Repository are the same instance.
            list.Add(colorSelectionViewModel);
            Repository = colorSelectionViewModel;
        }

        #endregion
    }
}
