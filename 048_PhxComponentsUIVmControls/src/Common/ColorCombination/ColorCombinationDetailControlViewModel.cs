/*
 * Backs a detail panel where the user browses, shuffles and stores color combinations for the
 * selected single pattern and previews them on a fabric overview. The constructor takes shared
 * data from the parent view model, resolves its services, subscribes to color-schema table,
 * color-usage, order-collection and current-pattern events, and then builds the single-pattern
 * list, the used-color list, the combination table view model and the overview. Selecting a
 * pattern rebuilds the used colors, the table view model and the expanded-state registration. In
 * shuffle mode a shuffle service supplies one combination per 1-based index, and its schema items
 * fill ShuffleElements, which pair by position with UsedColors. Table selection and shuffle
 * results are sent to the overview as pairs of color table key and yarn key, except while
 * _isInitalizing is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using ActiproSoftware.Windows.Extensions;
using JetBrains.Annotations;
using Phx.Components;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.UI.Dialogs.Common.ColorCombinationCompare;
using Phx.Components.UI.VmControls.Common.ColorCombination.Helper;
using Phx.Components.UI.VmControls.Common.Tables.ColorCombination;
using Phx.Components.UI.Views;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorCombinationRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.UI.VmControls.Common.ColorCombination
{
    /// <summary>
    /// Implements ICleanup so the owner can detach the color-usage, order-collection and
    /// current-pattern handlers and release the expanded-state registration when the panel is
    /// discarded.
    /// </summary>
    public class ColorCombinationDetailControlViewModel : BindingBase, ICleanup
    {
        #region Fields

        /// <summary>
        /// 1-based index of the shuffle result being shown; the Previous command is disabled at 1,
        /// and GetShuffleColorCombination writes back whatever index the shuffle service returns.
        /// </summary>
        private int _currentColorCombination = 1;
        private bool _isShuffleModeActive;
        private bool _isTableModeActive;

        /// <summary>
        /// Starting value only; the first shuffle call replaces it with the count reported by the
        /// service, and Next stays enabled while the current index differs from it.
        /// </summary>
        private int _maximumColorCombinations = 999;
        private ISinglePatternDataViewModel _selectedSinglePatternDataViewModel;
        private IYarnElementViewModel _selectedYarnElementViewModel;
        private string _sNewColorCombinationName;

        private TableColorCombinationControlViewModel _tableColorCombinationControlViewModel;

        /// <summary>
        /// Set for the whole constructor run; it blocks the update branch of InitOrUpdateViewModels
        /// and every push to the overview in UpdateOverviewFabricView.
        /// </summary>
        private bool _isInitalizing;

        /// <summary>
        /// Registration handle returned by the expanded-state service for the selected pattern; the
        /// previous handle is disposed before a new one is requested, and the current one is
        /// disposed in Cleanup.
        /// </summary>
        private IUpdateExpandedStateRegisterToken _token;
        private IUpdateExpandedStateService _service;

        #endregion

        #region Properties
        public ColorCombinationDetailControlViewModel(ColorCombinationControlViewModel parentViewModel)
        {
            // Must be set before InitSinglePatterns, because selecting a pattern there fires the
            // selection setter, whose update path and overview push are both gated on this flag.
            _isInitalizing = true;

            ParentViewModel = parentViewModel;
            YarnCollectionViewModel = ParentViewModel.YarnCollectionViewModel;
            PatternProjectDataViewModel = ParentViewModel.PatternProjectDataViewModel;
            ShuffleColorCombination = DependencyInjectionFactory.GetInstance<IShuffleColorCombination>();
            OverviewFabricView = DependencyInjectionFactory.GetInstance<IOverviewFabricView>();

            _service = DependencyInjectionFactory.GetInstance<IUpdateExpandedStateService>();

            // Next and Previous keep CurrentColorCombination between 1 and
            // MaximumColorCombinations through their CanExecute checks; Compare and Apply depend
            // on the selected pattern and the shuffle count.
            CompareColorCombinationsCommand = new ActionRibbonCommand(OnCompareColorCombinationsCommandExecute, OnCompareColorCombinationsCommandCanExecute, true);
            NextColorCombinationCommand = new ActionRibbonCommand(OnNextColorCombinationCommandExecute, OnNextColorCombinationCommandCanExecute, true);
            PreviousColorCombinationCommand = new ActionRibbonCommand(OnPreviousColorCombinationCommandExecute, OnPreviousColorCombinationCommandCanExecute, true);
            ApplyColorCombinationCommand = new ActionRibbonCommand(OnApplyColorCombinationCommandExecute, OnApplyColorCombinationCommandCanExecute, true);

            // Without a pattern collection the constructor reports the error and stops here, so no
            // events are subscribed, no patterns are listed and _isInitalizing stays true, which
            // keeps every later overview push suppressed.
            if (PatternProjectDataViewModel.PatternCollectionViewModel == null)
            {
                _ = MessageBox.Show(@"PatternProjectDataViewModel is null. It is not possible to create the ColorCombinationDetailControlViewModel without the PatternProjectDataViewModel.", @"Error", MessageBoxButton.OK);
                return;
            }

            // Schema table changes add a first combination or re-point combinations at a remaining
            // schema entry; color usage changes add or remove used colors.
            PatternProjectDataViewModel.TableColorSchemaViewModel.DataTable.TableCollectionChanged += DataTableOnTableCollectionChanged;
            PatternProjectDataViewModel.TableColorViewModel.IsUsedChanged += TableColorOnIsUsedChanged;

            // Order adds and removes hook and unhook the per-order single-pattern collections,
            // which in turn feed SinglePatterns.
            PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.AddCollectionChanged(OnOrderCollectionChanged);
            PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged += PatternCollectionViewModelOnCurrentSinglePatternChanged;
            // Order matters: InitSinglePatterns selects a pattern first, since InitUsedColors and
            // InitOrUpdateViewModels both return at once when nothing is selected.
            InitSinglePatterns();
            InitUsedColors(false);
            InitOrUpdateViewModels(false);
            // Set last; the setter calls UpdateOverviewFabricView, which sends nothing because
            // _isInitalizing is still true at this point.
            IsTableModeActive = true;

            _isInitalizing = false;
        }

        //Properties
        public IYarnElementCollectionViewModel YarnCollectionViewModel { get; }
        public IOverviewFabricView OverviewFabricView { get; }
        public ColorCombinationControlViewModel ParentViewModel { get; }
        /// <summary>
        /// Flat list of the single patterns of every order, kept in step by
        /// OnSinglePatternCollectionChanged; it is the pool searched when the current pattern
        /// changes and when schema entries are deleted.
        /// </summary>
        public ObservableCollection<ISinglePatternDataViewModel> SinglePatterns { get; } = new();
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
        public IShuffleColorCombination ShuffleColorCombination { get; }
        public ActionRibbonCommand CompareColorCombinationsCommand { get; }
        public ActionRibbonCommand NextColorCombinationCommand { get; }
        public ActionRibbonCommand PreviousColorCombinationCommand { get; }
        public ActionRibbonCommand ApplyColorCombinationCommand { get; }
        /// <summary>
        /// One entry per color key used by the selected pattern, in the order of the color table;
        /// entry i is paired with ShuffleElements[i] when applying a shuffle and when feeding the
        /// overview.
        /// </summary>
        public ObservableCollection<UsedColorItemViewModel> UsedColors { get; } = new();

        /// <summary>
        /// Color schema entries of the current shuffle result, in the order the shuffle service
        /// returns them; keys with no matching schema entry are left out.
        /// </summary>
        public ObservableCollection<ITableItemColorSchemaViewModel> ShuffleElements { get; } = new();

        public bool IsTableModeActive
        {
            get => _isTableModeActive;
            set
            {
                // Each setter in this region returns early on an unchanged value, so change
                // notifications and the follow-up refreshes run only on a real change.
                if (IsTableModeActive == value) return;
                _isTableModeActive = value;
                OnAutoPropertyChanged();
                UpdateOverviewFabricView();
            }
        }

        public bool IsShuffleModeActive
        {
            get => _isShuffleModeActive;
            set
            {
                if (IsShuffleModeActive == value) return;
                _isShuffleModeActive = value;
                OnAutoPropertyChanged();
                // The default name is proposed before the shuffle runs; switching shuffle off
                // leaves the name unchanged and UpdateShuffleMode then does nothing.
                CreateUniqueNewColorCombinationName();
                UpdateShuffleMode();
            }
        }

        public string NewColorCombinationName
        {
            get => _sNewColorCombinationName;
            set
            {
                if (NewColorCombinationName == value) return;
                _sNewColorCombinationName = value;
                OnAutoPropertyChanged();
            }
        }

        public int CurrentColorCombination
        {
            get => _currentColorCombination;
            set
            {
                if (CurrentColorCombination == value) return;
                _currentColorCombination = value;
                OnAutoPropertyChanged();
            }
        }

        public int MaximumColorCombinations
        {
            get => _maximumColorCombinations;
            set
            {
                if (MaximumColorCombinations == value) return;
                _maximumColorCombinations = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Computed text such as "3 &lt;translated word&gt; 12" for index 3 of 12; because it has
        /// no setter, ChangeLanguage and GetShuffleColorCombination raise its change notification
        /// themselves.
        /// </summary>
        public string ColorCombinationsInfo => CurrentColorCombination + @" " + Translation["SinglePattern_MoveToOtherOrder_Of_Snipped"] + @" " + MaximumColorCombinations;

        [CanBeNull]
        public ISinglePatternDataViewModel SelectedSinglePatternDataViewModel
        {
            get => _selectedSinglePatternDataViewModel;
            set
            {
                // The view models are rebuilt before the change notification is raised, so bound
                // views already see the new table view model when they react.
                if (SelectedSinglePatternDataViewModel == value) return;
                _selectedSinglePatternDataViewModel = value;
                UpdateViewModelsOnSinglePatternChanged();
                OnAutoPropertyChanged();
            }
        }

        public TableColorCombinationControlViewModel TableColorCombinationControlViewModel
        {
            get => _tableColorCombinationControlViewModel;
            set
            {
                // The previous table view model is unhooked and cleaned up before being replaced,
                // so a discarded instance no longer drives overview updates.
                if (TableColorCombinationControlViewModel == value) return;

                if (_tableColorCombinationControlViewModel != null)
                {
                    _tableColorCombinationControlViewModel.SelectedItemChanged -= TableColorCombinationControlViewModelOnSelectedItemChanged;
                    _tableColorCombinationControlViewModel.Cleanup();
                }

                // The new value must not be null, because the selection handler is attached to it
                // directly.
                _tableColorCombinationControlViewModel = value;
                _tableColorCombinationControlViewModel.SelectedItemChanged += TableColorCombinationControlViewModelOnSelectedItemChanged;

                OnAutoPropertyChanged();
            }
        }

        public IYarnElementViewModel SelectedYarnElementViewModel
        {
            get => _selectedYarnElementViewModel;
            set
            {
                if (SelectedYarnElementViewModel == value) return;
                _selectedYarnElementViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// A new validator is built on every read: the name must not be empty, must not contain any
        /// of the banned characters, and, when a pattern is selected, must not equal an existing
        /// combination description of that pattern.
        /// </summary>
        public Validator ColorCombinationDescriptionValidation
        {
            get
            {
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());

                var bannedStringRule = new BannedStringRule
                {
                    BannedChars = "*/%&()[]={}!(\"\\§$`´@<>|;:'?µ@~^°"
                };
                validator.AddRule(bannedStringRule);

                // The denied list is taken at read time, so CreateUniqueNewColorCombinationName
                // raises this property's change notification to make bindings pick up descriptions
                // added since.
                if (SelectedSinglePatternDataViewModel != null)
                {
                    var deniedValueRule = new DenyValuesRule();
                    var deniedValues = SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items.Select(itm => itm.Description).ToList();
                    deniedValueRule.DeniedValues = deniedValues;
                    validator.AddRule(deniedValueRule);

                }
                return validator;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Releases the handlers registered in the constructor and the expanded-state registration;
        /// a missing pattern collection skips the collection-related removals.
        /// </summary>
        public void Cleanup()
        {
            PatternProjectDataViewModel.TableColorViewModel.IsUsedChanged -= TableColorOnIsUsedChanged;

            if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.RemoveCollectionChanged(OnOrderCollectionChanged);
                PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged -= PatternCollectionViewModelOnCurrentSinglePatternChanged;
            }

            _token?.Dispose();
        }

        /// <summary>
        /// Re-raises the translation-dependent properties and, in shuffle mode, regenerates the
        /// default name in the new language.
        /// </summary>
        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
            OnPropertyChanged(() => ColorCombinationsInfo);
            CreateUniqueNewColorCombinationName();
        }

        /// <summary>
        /// Lets the owner recompute the shown shuffle result, for example after outside data
        /// changed, without changing the index here.
        /// </summary>
        public void UpdateShuffleModeResults()
        {
            GetShuffleColorCombination();
        }

        /// <summary>
        /// Used when the panel is shown again: rebuilds the table view model and refreshes the
        /// overview without re-registering the expanded state.
        /// </summary>
        public void UpdateViewModel()
        {
            UpdateViewModelOnReopen();
        }
        #endregion

        #region Private Methods

        #region Commands

        /// <summary>
        /// The overview is suspended while the modal compare dialog runs; DoModal blocks until the
        /// dialog closes, after which the overview continues.
        /// </summary>
        private void OnCompareColorCombinationsCommandExecute()
        {
            OverviewFabricView.SuspendView();
            var dialog = DependencyInjectionFactory.GetInstance<IColorCombinationCompareDialog>();

            dialog.Init(SelectedSinglePatternDataViewModel, PatternProjectDataViewModel, OverviewFabricView);
            dialog.DoModal(Application.Current.MainWindow, true);
            OverviewFabricView.ContinueView();
        }

        /// <summary>
        /// Comparing needs a selected pattern with at least one stored combination.
        /// </summary>
        private bool OnCompareColorCombinationsCommandCanExecute(object sender)
        {
            if (SelectedSinglePatternDataViewModel == null)
                return false;

            if (!SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items.Any())
                return false;

            return true;
        }

        /// <summary>
        /// The index is raised first and then handed to the shuffle service, which may adjust it;
        /// the adjusted value is written back.
        /// </summary>
        private void OnNextColorCombinationCommandExecute()
        {
            CurrentColorCombination++;

            GetShuffleColorCombination();
        }

        /// <summary>
        /// Example: at 5 of 12 Next is enabled, at 12 of 12 it is not.
        /// </summary>
        private bool OnNextColorCombinationCommandCanExecute(object sender)
        {
            if (CurrentColorCombination != MaximumColorCombinations)
                return true;

            return false;
        }

        /// <summary>
        /// Mirrors Next; the service receives the lowered index and can adjust it as well.
        /// </summary>
        private void OnPreviousColorCombinationCommandExecute()
        {
            CurrentColorCombination--;

            GetShuffleColorCombination();
        }

        private bool OnPreviousColorCombinationCommandCanExecute(object sender)
        {
            if (CurrentColorCombination <= 1)
                return false;

            return true;
        }

        /// <summary>
        /// Stores the shown shuffle result as a new combination of the selected pattern: element i
        /// takes the color key and main flag of UsedColors[i] and the schema key of
        /// ShuffleElements[i], so UsedColors must hold at least as many entries as ShuffleElements.
        /// </summary>
        private void OnApplyColorCombinationCommandExecute()
        {
            if (SelectedSinglePatternDataViewModel == null)
                return;

            var newTableItem = SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.CreateItem();
            newTableItem.Description = NewColorCombinationName;

            for (var i = 0; i < ShuffleElements.Count; i++)
            {
                newTableItem.Key = SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.DataTable.GetNextFreeKey();

                var colourCombinationElement = new YarnColorCombinationItem
                {
                    IsMainColor = UsedColors[i].IsMainColor,
                    YarnColorKey = UsedColors[i].TableItemColorViewModel.Key,
                    ColorSchemaKey = ShuffleElements[i].Key
                };

                newTableItem.Add(colourCombinationElement);
            }

            // After the combination is added, the shuffle is recomputed and a new unique default
            // name is proposed, because the current name is now taken by the added combination.
            SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.AddItem(newTableItem);

            GetShuffleColorCombination();
            CreateUniqueNewColorCombinationName();
        }

        /// <summary>
        /// A maximum of 0 means the shuffle service reported no combinations, so there is nothing
        /// to apply.
        /// </summary>
        private bool OnApplyColorCombinationCommandCanExecute(object sender)
        {
            if (MaximumColorCombinations == 0)
                return false;

            return true;
        }
        #endregion

        /// <summary>
        /// Proposes a default name that differs, ignoring case, from every combination description
        /// of the selected pattern, but only in shuffle mode.
        /// </summary>
        private void CreateUniqueNewColorCombinationName()
        {
            if (SelectedSinglePatternDataViewModel == null)
                return;

            if (IsShuffleModeActive)
            {
                var newDescription = Translation["ColorCombination_Label_ColorCombination"].ToString();
                var existingDescriptions = SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items.Select(item => item.Description.ToLower()).ToList();

                // Suffixes start at 1: with "Label" and "Label 1" already taken the loop tries
                // "Label 1" and then settles on "Label 2".
                if (existingDescriptions.Contains(newDescription.ToLower()))
                {
                    var i = 1;
                    while (existingDescriptions.Contains(newDescription.ToLower()))
                    {
                        newDescription = Translation["ColorCombination_Label_ColorCombination"] + " " + i;
                        i++;
                    }
                }

                NewColorCombinationName = newDescription;
                OnPropertyChanged(() => ColorCombinationDescriptionValidation);
            }
        }


        /// <summary>
        /// Only Add and Remove are mirrored into SinglePatterns; Replace, Move and Reset actions
        /// are ignored.
        /// </summary>
        private void OnSinglePatternCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (var newItem in e.NewItems)
                        {
                            if (newItem is ISinglePatternDataViewModel newSinglePatternDataViewModel)
                            {
                                SinglePatterns.Add(newSinglePatternDataViewModel);
                            }
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (var oldItem in e.OldItems)
                        {
                            if (oldItem is ISinglePatternDataViewModel singlePatternDataViewModel)
                            {
                                SinglePatterns.Remove(singlePatternDataViewModel);
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Hooks each existing order's pattern collection so later adds and removes are tracked,
        /// copies its patterns into the flat list, and then selects the collection's current
        /// pattern if any pattern exists.
        /// </summary>
        private void InitSinglePatterns()
        {
            if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                foreach (var order in PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection)
                {
                    order.SinglePatternCollection.AddCollectionChanged(OnSinglePatternCollectionChanged);

                    foreach (var singlePattern in order.SinglePatternCollection)
                    {
                        SinglePatterns.Add(singlePattern);
                    }
                }

                if (SinglePatterns.Any())
                {
                    SelectedSinglePatternDataViewModel = PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel;
                }
            }
        }

        /// <summary>
        /// The boolean argument is the new used state: true adds the color to the used list, false
        /// runs the removal path.
        /// </summary>
        private void TableColorOnIsUsedChanged(object sender, EventArgs<ITableItemColorViewModel, bool> e)
        {
            if (e.SecondArgument == true)
            {
                UpdateUsedColors(e.FirstArgument, false);
            }
            else
            {
                UpdateUsedColors(e.FirstArgument, true);
            }
        }

        #region UsedColors

        /// <summary>
        /// Keeps UsedColors and every combination of the selected pattern in step with the color
        /// usage of that pattern, then refreshes the shuffle result if shuffle mode is on.
        /// </summary>
        private void UpdateUsedColors(ITableItemColorViewModel tableItem, bool isDeleted)
        {
            if (SelectedSinglePatternDataViewModel == null)
                return;

            if (isDeleted)
            {
                // The color is dropped only if the selected pattern no longer uses it; a color
                // still used by this pattern stays even though the event reported it unused.
                if (!SelectedSinglePatternDataViewModel.SinglePattern.UsedInformation.GetUsedTableKeys(TableKind.Color).Contains(tableItem.Key))
                {
                    // Keys are compared by their inner Key value, which is how colors are matched
                    // throughout this class.
                    _ = UsedColors.RemoveAll(x => x.TableItemColorViewModel.Key.Key == tableItem.Key.Key);
                    foreach (var tableEntry in SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items)
                    {
                        foreach (var colorCombinationItem in tableEntry.YarnColorCombinationItems)
                        {
                            if (colorCombinationItem.YarnColorKey.Key == tableItem.Key.Key)
                            {
                                tableEntry.Remove(tableItem.Key);
                            }
                        }
                    }
                    UpdateShuffleMode();
                }
            }
            else
            {
                // A color is added only when this pattern uses it and it is not already listed, so
                // a repeated event adds no duplicate.
                if (SelectedSinglePatternDataViewModel.SinglePattern.UsedInformation.GetUsedTableKeys(TableKind.Color).Contains(tableItem.Key)
                    && !ContainsUsedColor(tableItem))
                {
                    var color = new UsedColorItemViewModel(tableItem, this);
                    UsedColors.Add(color);

                    foreach (var tableEntry in SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items)
                    {
                        // Each existing combination receives the new color, not as main color,
                        // mapped to the first schema entry; with an empty schema table the
                        // combinations stay unchanged.
                        if (PatternProjectDataViewModel.TableColorSchemaViewModel.Items.Any())
                        {
                            var colorCombinationItem = new YarnColorCombinationItem
                            {
                                IsMainColor = false,
                                YarnColorKey = tableItem.Key,
                                ColorSchemaKey = PatternProjectDataViewModel.TableColorSchemaViewModel.Items.First().Key,
                            };

                            tableEntry.Add(colorCombinationItem);
                        }
                    }

                    UpdateShuffleMode();
                }
            }
        }

        /// <summary>
        /// Matches by the inner Key value rather than by Key16 instance or by view model.
        /// </summary>
        private bool ContainsUsedColor(ITableItemColorViewModel colorViewModel)
        {
            foreach (var usedColor in UsedColors)
            {
                if (usedColor.TableItemColorViewModel.Key.Key == colorViewModel.Key.Key)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds UsedColors from the selected pattern's color usage, after first aligning every
        /// stored combination with that usage.
        /// </summary>
        private void InitUsedColors(bool isUpdate)
        {
            if (SelectedSinglePatternDataViewModel == null)
                return;

            UsedColors.Clear();
            var usedKeys = SelectedSinglePatternDataViewModel.SinglePattern.UsedInformation.GetUsedTableKeys(TableKind.Color).ToList();

            // This must run before FindMainColor, so the first combination, which supplies the
            // main flags, already matches the current usage.
            UpdateTableItemsIfNecessary(usedKeys);

            var tableItemColors = PatternProjectDataViewModel.TableColorViewModel.Items
                .Where(itm => usedKeys.Contains(itm.Key)).ToList();

            // Main colors come from the first stored combination only; with no combination none is
            // marked.
            var mainKeys = FindMainColor();
            foreach (var tableItemColor in tableItemColors)
            {
                var color = new UsedColorItemViewModel(tableItemColor, this);
                // On first build the main flag is set before the entry is added; on an update it
                // is set afterwards by looking the entry up by key.
                if (mainKeys.Contains(tableItemColor.Key) && isUpdate == false)
                {
                    color.IsMainColor = true;
                }
                UsedColors.Add(color);
            }

            if (isUpdate)
            {
                foreach (var color in tableItemColors)
                {
                    if (mainKeys.Contains(color.Key))
                    {
                        var temp = UsedColors.FirstOrDefault(x => x.TableItemColorViewModel.Key.Key == color.Key.Key);

                        if (temp != null)
                        {
                            temp.IsMainColor = true;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Only acts when combinations exist: drops keys the pattern no longer uses, then adds the
        /// keys missing from the first combination.
        /// </summary>
        private void UpdateTableItemsIfNecessary(List<Key16> usedKeys)
        {
            if (SelectedSinglePatternDataViewModel == null)
                return;

            if (SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items.Any())
            {
                RemoveInvalidKeys(usedKeys);

                var tableEntry = SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items.First();
                var missingKeys = GetMissingKeys(usedKeys, tableEntry);

                if (missingKeys.Any())
                    AddMissingKeys(usedKeys, missingKeys);
            }
        }

        /// <summary>
        /// Removes from every combination each color key that is not in the used list.
        /// </summary>
        private void RemoveInvalidKeys(IList<Key16> usedKeys)
        {
            if (SelectedSinglePatternDataViewModel == null)
                return;

            foreach (var tableItemColorCombinationViewModel in SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items)
                foreach (var yarnColorCombinationItem in tableItemColorCombinationViewModel.YarnColorCombinationItems)
                    if (!usedKeys.Contains(yarnColorCombinationItem.YarnColorKey))
                        tableItemColorCombinationViewModel.Remove(yarnColorCombinationItem.YarnColorKey);
        }

        /// <summary>
        /// Only combinations holding fewer items than there are used keys are extended; example: 4
        /// used keys and a combination with 3 items receives every missing key, while one with 4
        /// items is left alone.
        /// </summary>
        private void AddMissingKeys(IList<Key16> usedKeys, IList<Key16> missingKeys)
        {
            if (SelectedSinglePatternDataViewModel == null)
                return;

            foreach (var tableEntry in SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items)
            {
                if (tableEntry.YarnColorCombinationItems.Count < usedKeys.Count)
                {
                    foreach (var missingKey in missingKeys)
                    {
                        // New items point at the first schema entry and are not main colors; with
                        // no schema entry nothing is added.
                        if (PatternProjectDataViewModel.TableColorSchemaViewModel.Items.Any())
                        {
                            var yarnColorCombination = new YarnColorCombinationItem
                            {
                                IsMainColor = false,
                                YarnColorKey = missingKey,
                                ColorSchemaKey = PatternProjectDataViewModel.TableColorSchemaViewModel.Items.First().Key,
                            };
                            tableEntry.Add(yarnColorCombination);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the used keys and removes each key present in the given combination once;
        /// example: used [A, B, C] and a combination holding [A, C] gives [B].
        /// </summary>
        private IList<Key16> GetMissingKeys(List<Key16> usedKeys, ITableItemColorCombinationViewModel tableEntry)
        {
            var missingKeys = new List<Key16>(usedKeys);

            foreach (var colorCombinationItem in tableEntry.YarnColorCombinationItems)
            {
                _ = missingKeys.Remove(colorCombinationItem.YarnColorKey);
            }

            return missingKeys;
        }
        #endregion

        #region UpdateViewModels
        /// <summary>
        /// Rebuilds the view models for the new selection, creates a first combination when the
        /// pattern has none, and recomputes the shuffle in shuffle mode.
        /// </summary>
        private void UpdateViewModelsOnSinglePatternChanged()
        {
            InitOrUpdateViewModels(true);

            if (SelectedSinglePatternDataViewModel == null)
                return;

            if (!SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items.Any())
            {
                CreateFirstColorCombination();
                CreateUniqueNewColorCombinationName();
            }

            if (IsShuffleModeActive)
            {
                GetShuffleColorCombination();
                CreateUniqueNewColorCombinationName();
            }
        }

        /// <summary>
        /// Declared async void, so the caller continues at the first await; the table view model is
        /// assigned only after the registration has completed, except on the update path during
        /// construction, which has no await.
        /// </summary>
        private async void InitOrUpdateViewModels(bool isUpdate)
        {
            if (SelectedSinglePatternDataViewModel == null)
                return;

            if (isUpdate)
            {
                // During construction the update path is skipped, since the non-update call that
                // follows does the registration and the overview Init.
                if(!_isInitalizing)
                {
                    InitUsedColors(true);
                    // The old registration is released before the new pattern is registered, so
                    // only one registration is held.
                    _token?.Dispose();
                    _token = await _service.RegisterExpandedState(SelectedSinglePatternDataViewModel.SinglePattern);

                    // The overview is cast to UIElement to check visibility; it is refreshed only
                    // while visible and otherwise refreshed by UpdateViewModelOnReopen.
                    if (((UIElement)(object)OverviewFabricView).IsVisible)
                    {
                        OverviewFabricView.UpdateSinglePatternData(SelectedSinglePatternDataViewModel.ExpandedState, SelectedSinglePatternDataViewModel);
                    }
                }
            }
            else
            {
                _token = await _service.RegisterExpandedState(SelectedSinglePatternDataViewModel.SinglePattern);
                OverviewFabricView.Init(SelectedSinglePatternDataViewModel.ExpandedState, SelectedSinglePatternDataViewModel);
            }

            TableColorCombinationControlViewModel = new TableColorCombinationControlViewModel(SelectedSinglePatternDataViewModel.TableColorCombinationViewModel, SelectedSinglePatternDataViewModel);
        }

        /// <summary>
        /// Unlike InitOrUpdateViewModels this keeps the current registration and used colors and
        /// only rebuilds the table view model and refreshes the overview.
        /// </summary>
        private void UpdateViewModelOnReopen()
        {
            if (SelectedSinglePatternDataViewModel == null)
                return;

            TableColorCombinationControlViewModel = new TableColorCombinationControlViewModel(SelectedSinglePatternDataViewModel.TableColorCombinationViewModel, SelectedSinglePatternDataViewModel);
            OverviewFabricView.UpdateSinglePatternData(SelectedSinglePatternDataViewModel.ExpandedState, SelectedSinglePatternDataViewModel);
        }
        #endregion

        /// <summary>
        /// Creates a combination whose description is the translated default label, with one item
        /// per used color, none marked main, all mapped to the first schema entry; nothing is
        /// created while the schema table is empty.
        /// </summary>
        private void CreateFirstColorCombination()
        {
            if (SelectedSinglePatternDataViewModel == null)
                return;

            if (PatternProjectDataViewModel.TableColorSchemaViewModel.Items.Any())
            {
                var tableEntry = SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.CreateItem();
                tableEntry.Key = SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.DataTable.GetNextFreeKey();
                tableEntry.Description = Translation["ColorCombination_Label_ColorCombination"].ToString();

                foreach (var vm in UsedColors)
                {
                    var colorCombinationItem = new YarnColorCombinationItem
                    {
                        IsMainColor = false,
                        YarnColorKey = vm.TableItemColorViewModel.Key,
                        ColorSchemaKey = PatternProjectDataViewModel.TableColorSchemaViewModel.Items.First().Key,
                    };
                    tableEntry.Add(colorCombinationItem);
                }

                SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.AddItem(tableEntry);
            }
        }

        private void UpdateShuffleMode()
        {
            if (IsShuffleModeActive)
            {
                GetShuffleColorCombination();
            }
        }
        /// <summary>
        /// Asks the shuffle service for the combination at the current index; the service returns
        /// the result elements, may change the index through the ref argument, and reports the
        /// total through the out argument, and both are written back.
        /// </summary>
        private void GetShuffleColorCombination()
        {
            if (SelectedSinglePatternDataViewModel == null)
                return;

            var combinationIndex = CurrentColorCombination;
            var combinationCount = ShuffleColorCombination.GetShuffleColorCombination(SelectedSinglePatternDataViewModel, ref combinationIndex, out var outCombinationCount);
            MaximumColorCombinations = outCombinationCount;
            CurrentColorCombination = combinationIndex;

            ShuffleElements.Clear();
            foreach (var shuffleCombination in combinationCount)
            {
                // Each returned key is resolved against the schema table by inner Key value; keys
                // with no schema entry are skipped, so ShuffleElements can be shorter than the
                // result.
                var foundColorScheam = PatternProjectDataViewModel.TableColorSchemaViewModel.Items.FirstOrDefault(x => x.Key.Key == shuffleCombination.Key);
                if (foundColorScheam != null)
                {
                    ShuffleElements.Add(foundColorScheam);
                }
            }
            OnPropertyChanged(() => ColorCombinationsInfo);

            UpdateOverviewFabricView();
        }

        #region MainColor
        /// <summary>
        /// Returns the color keys flagged as main in the first stored combination of the selected
        /// pattern, or an empty list when there is no selection or no combination.
        /// </summary>
        private IList<Key16> FindMainColor()
        {
            var list = new List<Key16>();
            if (SelectedSinglePatternDataViewModel == null)
                return list;
            if (SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items.Any())
            {
                var firstItem = SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items.FirstOrDefault();
                if (firstItem != null)
                {
                    foreach (var color in firstItem.YarnColorCombinationItems)
                    {
                        if (color.IsMainColor)
                        {
                            list.Add(color.YarnColorKey);
                        }
                    }
                }
            }

            return list;
        }
        #endregion

        /// <summary>
        /// On an added schema entry that makes the table hold exactly one item, a pattern without
        /// combinations gets its first combination, which CreateFirstColorCombination could not
        /// build while the table was empty.
        /// </summary>
        private void DataTableOnTableCollectionChanged(object sender, EventArgs<Enum, ITableItemRefBase> e)
        {
            const TableChangeType itemAdded = TableChangeType.Added;
            const TableChangeType itemDeleted = TableChangeType.Removed;

            if (e.FirstArgument is itemAdded)
            {
                if (PatternProjectDataViewModel.TableColorSchemaViewModel.Items.Count == 1)
                {
                    if (SelectedSinglePatternDataViewModel == null)
                        return;

                    if (!SelectedSinglePatternDataViewModel.TableColorCombinationViewModel.Items.Any())
                    {
                        CreateFirstColorCombination();
                        CreateUniqueNewColorCombinationName();
                    }
                }
            }
            else if (e.FirstArgument is itemDeleted)
            {
                UpdateColorCombinationTablesOnDeleteYarn(e.SecondArgument.Key);
            }
        }

        /// <summary>
        /// Searches all single patterns, not just the selected one, and compares the key with each
        /// item's schema key.
        /// </summary>
        private void UpdateColorCombinationTablesOnDeleteYarn(Key16 deletedYarnKey)
        {
            foreach (var singlePatternDataViewModel in SinglePatterns)
            {
                foreach (var tableEntry in singlePatternDataViewModel.TableColorCombinationViewModel.Items)
                {
                    foreach (var yarnColorCombinationViewModel in tableEntry.YarnColorCombinationItems)
                    {
                        if (yarnColorCombinationViewModel.ColorSchemaKey.Key == deletedYarnKey.Key)
                        {
                            // A matching item is replaced by one with the same color key and main
                            // flag that points at the first remaining schema entry; with no entry
                            // left the item is removed.
                            if (PatternProjectDataViewModel.TableColorSchemaViewModel.Items.Any())
                            {
                                var tmp = new YarnColorCombinationItem
                                {
                                    IsMainColor = yarnColorCombinationViewModel.IsMainColor,
                                    YarnColorKey = yarnColorCombinationViewModel.YarnColorKey,
                                    ColorSchemaKey = PatternProjectDataViewModel.TableColorSchemaViewModel.Items.First().Key,
                                };
                                tableEntry.Remove(yarnColorCombinationViewModel);

                                tableEntry.Add(tmp);
                            }
                            else
                            {
                                tableEntry.Remove(yarnColorCombinationViewModel);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Keeps the single-pattern collection handler attached only to orders that are present in
        /// the order collection.
        /// </summary>
        private void OnOrderCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (var newItem in e.NewItems)
                        {
                            if (newItem is IOrderDataViewModel newOrderDataViewModel)
                            {
                                newOrderDataViewModel.SinglePatternCollection.AddCollectionChanged(OnSinglePatternCollectionChanged);
                            }
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (var oldItem in e.OldItems)
                        {
                            if (oldItem is IOrderDataViewModel oldOrderDataViewModel)
                            {
                                oldOrderDataViewModel.SinglePatternCollection.RemoveCollectionChanged(OnSinglePatternCollectionChanged);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Follows the pattern collection's current pattern; a null argument is ignored, and a
        /// pattern not found in SinglePatterns clears the selection.
        /// </summary>
        private void PatternCollectionViewModelOnCurrentSinglePatternChanged(object sender, EventArgs<ISinglePatternDataViewModel> e)
        {
            var singlePatternDataViewModel = e.Argument;
            if (singlePatternDataViewModel != null)
            {
                SelectedSinglePatternDataViewModel = SinglePatterns.FirstOrDefault(x => x == singlePatternDataViewModel);
            }
        }

        #region UpdateOverview

        /// <summary>
        /// Table selection changes refresh the overview with updateFromTable set, which in shuffle
        /// mode also recomputes the shuffle.
        /// </summary>
        private void TableColorCombinationControlViewModelOnSelectedItemChanged(object sender, EventArgs<TableItemColorCombinationWrapperViewModel> e)
        {
            UpdateOverviewFabricView(true);
        }

        /// <summary>
        /// Builds pairs of color table key and yarn key for the overview; shuffle mode takes
        /// precedence over the table selection regardless of IsTableModeActive.
        /// </summary>
        private void UpdateOverviewFabricView(bool updateFromTable = false)
        {
            if (TableColorCombinationControlViewModel == null)
                return;

            var tableKeyToYarnKeyList = new List<Tuple<Key16, YarnKey>>();

            if (IsShuffleModeActive)
            {
                // Shuffle pairs are built only when both lists have the same length, since they
                // are matched by position.
                if (ShuffleElements.Count == UsedColors.Count)
                {
                    for (var i = 0; i < ShuffleElements.Count; i++)
                    {
                        var tableKey = UsedColors[i].TableItemColorViewModel.Key;
                        tableKeyToYarnKeyList.Add(new Tuple<Key16, YarnKey>(tableKey, ShuffleElements[i].YarnKey));
                    }
                }

                if (updateFromTable)
                {
                    // GetShuffleColorCombination calls back into this method without
                    // updateFromTable, so this recursion stops after one level.
                    GetShuffleColorCombination();
                }
            }

            else if (TableColorCombinationControlViewModel.SelectedItem != null)
            {
                foreach (var colorCombinationItem in TableColorCombinationControlViewModel.SelectedItem.ItemViewModel.YarnColorCombinationItems)
                {
                    var tableKey = colorCombinationItem.YarnColorKey;

                    // Each combination item's schema key is resolved to that entry's yarn key;
                    // items whose schema entry cannot be found are skipped.
                    var yarnKeyViewModel = ParentViewModel.PatternProjectDataViewModel.TableColorSchemaViewModel.Items.FirstOrDefault(x => x.Key.Key == colorCombinationItem.ColorSchemaKey.Key);

                    if (yarnKeyViewModel != null)
                    {
                        var yarnKey = yarnKeyViewModel.YarnKey;
                        tableKeyToYarnKeyList.Add(new Tuple<Key16, YarnKey>(tableKey, yarnKey));
                    }
                }
            }

            // Nothing is sent for an empty list or during construction.
            if (tableKeyToYarnKeyList.Any() && !_isInitalizing)
            {
                OverviewFabricView.UseColorCombination(tableKeyToYarnKeyList);
            }
        }
        #endregion
        #endregion
    }
}
