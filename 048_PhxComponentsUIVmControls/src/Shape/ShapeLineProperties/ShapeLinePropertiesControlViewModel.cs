/*
 * Backs a shape line properties tool window. It follows the global selection of main lines, sub
 * lines and line points, narrows it to one main line, and exposes that line's title, effective
 * curve length and tab-dependent commands. Selection events from the global status go through
 * SynchronizeSelectedShapeLineWithGlobalStatus and UpdateDataFromSelection into the
 * SelectedTableItemMainShapeLineViewModel setter. The first non-null line passed there runs Init,
 * which builds the curve parameter and line table view models, and later lines only retarget the
 * curve parameter view model. The attribute tab, pushed from ShapeLineAttributeViewModel, decides
 * which commands are offered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.Tables.ShapeLine;
using Phx.Components.UI.VmControls.Shape.CurveParameter;
using Phx.Components.UI.VmControls.Shape.ShapeLineAttribute;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Math = System.Math;

namespace Phx.Components.UI.VmControls.Shape.ShapeLineProperties
{
    public class ShapeLinePropertiesControlViewModel : ToolWindowContentViewModelBase
    {
        /// <summary>
        /// Resolved from the dependency injection factory when the object is created. All selection
        /// state and navigation or copy commands are read from its SelectionService.
        /// </summary>
        public IGlobalStatus GlobalStatus { get; } = Phx.DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        private CurveParameterControlViewModel curveParameterControlViewModel;
        /// <summary>
        /// Set by Init, so the curve parameter and table view models are built only once, from the
        /// first line that gets selected.
        /// </summary>
        private bool isInitialized = false;
        private ITableItemShapeLineViewModel? selectedTableItemMainShapeLineViewModel;
        private ShapeLineAttributeCurrentTab shapeLineAttributeCurrentTab;
        private TableShapeLineControlViewModelGks? tableShapeLineControlViewModelGks;

        public ShapeLinePropertiesControlViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            // Assigned first because the grading subscription, the attribute view model and the
            // Init reached through the final sync all read it.
            ShapeCollectionViewModel = shapeCollectionViewModel;
            
            ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged +=
                OnGradingPropertiesDataViewModelChanged;
            ShapeLineAttributeViewModel =
                new ShapeLineAttributeViewModel(ShapeCollectionViewModel);
            ShapeLineAttributeViewModel.SelectedTabIndexChanged += OnShapeLineAttributeSelectedTabIndexChanged;
            GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged +=
                GlobalStatusSelectedShapeMainLineItemsChanged;
            GlobalStatus.SelectionService.SelectedShapeSubLineViewModels.SelectedItemsChanged +=
                GlobalStatusSelectedShapeSubLineItemsChanged;
            GlobalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItemsChanged +=
                GlobalStatusSelectedShapeLinePointItemsChanged;
            // Runs after every handler is attached, so a selection that already exists when the
            // window opens is shown at once.
            SynchronizeSelectedShapeLineWithGlobalStatus();
        }

        /// <summary>
        /// On the Attribute tab this is the attribute copy command, and on the ShapeMark tab the
        /// mark copy command. Behavior and any other tab get null.
        /// </summary>
        public ICommand? CopyAttributesToMirroredShapeLineCommand
        {
            get
            {
                switch (ShapeLineAttributeCurrentTab)
                {
                    case ShapeLineAttributeCurrentTab.Attribute:
                        return GlobalStatus.SelectionService.CopyShapeLineAttributesToMirroredShapeLineCommand;
                    case ShapeLineAttributeCurrentTab.ShapeMark:
                        return GlobalStatus.SelectionService.CopyShapeMarkLineDependedToMirroredShapeLineCommand;
                    case ShapeLineAttributeCurrentTab.Behavior:
                    default:
                        return null;
                }
            }
        }

        public CurveParameterControlViewModel CurveParameterControlViewModel
        {
            get => curveParameterControlViewModel;
            set
            {
                if (curveParameterControlViewModel == value)
                {
                    return;
                }
                curveParameterControlViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        public string EffectiveCurveLength
        {
            get
            {
                if (SelectedTableItemMainShapeLineViewModel != null)
                {
                    // Lengths are held in centimetres, and the grading unit setting only decides
                    // how they are shown.
                    bool isInCm = ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm;

                    double effectiveCurveLength = SelectedTableItemMainShapeLineViewModel.EffectiveCurveLengthInCm;

                    if (!isInCm)
                    {
                        effectiveCurveLength /= 2.54;
                    }

                    // Centimetres get one decimal and inches two, with midpoints rounded away from
                    // zero. For example, 30 cm in inch mode gives 30 / 2.54 = 11.811..., shown as
                    // 11.81. The invariant culture keeps a dot as the separator whatever the UI
                    // language is.
                    string strElc = Math.Round(effectiveCurveLength, isInCm ? 1 : 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture).Replace(',', '.');

                    // Joins the translated label, the number and the translated unit word with
                    // spaces. Without a selected line the text is empty.
                    return Translation["ShapeLineProperties_EffectiveCurveLength"] + " " + strElc + " " + Translation[isInCm ? "OptionsDlgGradingControl_RadioButton_Cm" : "OptionsDlgGradingControl_RadioButton_Inch"];
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// True for exactly the tabs on which UpdateShapeLineInOtherSizesCommand and
        /// CopyAttributesToMirroredShapeLineCommand are non-null.
        /// </summary>
        public bool IsCommandsVisible
        {
            get
            {
                switch (ShapeLineAttributeCurrentTab)
                {
                    case ShapeLineAttributeCurrentTab.Attribute:
                    case ShapeLineAttributeCurrentTab.ShapeMark:
                        return true;
                    case ShapeLineAttributeCurrentTab.Behavior:
                    default:
                        return false;
                }
            }
        }

        public bool IsShapeLineSelected => SelectedTableItemMainShapeLineViewModel != null;

        public ICommand NavigateBackwardCommand => GlobalStatus.SelectionService.NavigateBackwardCommand;

        public ICommand NavigateForwardCommand => GlobalStatus.SelectionService.NavigateForwardCommand;

        public ICommand NavigateMirroredCommand => GlobalStatus.SelectionService.NavigateMirroredCommand;

        public ITableItemShapeLineViewModel? SelectedTableItemMainShapeLineViewModel
        {
            get => selectedTableItemMainShapeLineViewModel;
            set
            {
                // An equal value returns early, so re-selecting the same line neither resubscribes
                // nor notifies. Setting null while the field is already null also does nothing, so
                // Init only ever runs with a non-null line.
                if (SelectedTableItemMainShapeLineViewModel != value)
                {
                    if (selectedTableItemMainShapeLineViewModel != null)
                    {
                        // Moves the ItemChanged subscription from the old line to the new one, so
                        // only the shown line's length changes refresh EffectiveCurveLength.
                        selectedTableItemMainShapeLineViewModel.ItemChanged -= OnMainShapeLinesChanged;
                    }
                    selectedTableItemMainShapeLineViewModel = value;
                    if (selectedTableItemMainShapeLineViewModel != null)
                    {
                        selectedTableItemMainShapeLineViewModel.ItemChanged += OnMainShapeLinesChanged;
                        // Set before Init, because Init passes this property to the table view
                        // model. On deselection it is not cleared and keeps the last line's data.
                        SingleShapeDataViewModel = selectedTableItemMainShapeLineViewModel.SingleShapeDataViewModel;
                    }
                    if (isInitialized == false)
                    {
                        Init();
                    }
                    // Only main lines retarget the curve parameter view model. On deselection it
                    // keeps pointing at the previous line.
                    if (value?.IsMainLine == true)
                    {
                        CurveParameterControlViewModel.TableItemShapeLineViewModel = SelectedTableItemMainShapeLineViewModel;
                    }
                    OnPropertyChanged(() => EffectiveCurveLength);
                    OnPropertyChanged(() => IsShapeLineSelected);
                }
            }
        }

        public IShapeCollectionViewModel ShapeCollectionViewModel { get; set; }

        public ShapeLineAttributeCurrentTab ShapeLineAttributeCurrentTab
        {
            get => shapeLineAttributeCurrentTab;
            set
            {
                // The command and visibility properties are derived from the tab, so their change
                // notifications are raised here along with the tab's own.
                if (ShapeLineAttributeCurrentTab != value)
                {
                    shapeLineAttributeCurrentTab = value;
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => UpdateShapeLineInOtherSizesCommand);
                    OnPropertyChanged(() => CopyAttributesToMirroredShapeLineCommand);
                    OnPropertyChanged(() => IsCommandsVisible);
                }
            }
        }

        public ISingleShapeDataViewModel SingleShapeDataViewModel { get; set; }

        /// <summary>
        /// Stays null until Init runs on the first selected line, and HandleHotKey only forwards to
        /// it once it exists.
        /// </summary>
        public TableShapeLineControlViewModelGks? TableShapeLineControlViewModelGks
        {
            get => tableShapeLineControlViewModelGks;
            private set
            {
                if (tableShapeLineControlViewModelGks == value)
                {
                    return;
                }
                tableShapeLineControlViewModelGks = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Builds for example "&lt;fabric piece name&gt; - &lt;right part label&gt;". The name part
        /// is left out when the line has no fabric piece, and any location other than RightHalf
        /// gives the left part label.
        /// </summary>
        public string Title
        {
            get
            {
                string title = string.Empty;

                if (SelectedTableItemMainShapeLineViewModel != null)
                {
                    if (SelectedTableItemMainShapeLineViewModel.SingleShapeDataViewModel?.FabricPieceViewModel is not null)
                    {
                        title += SelectedTableItemMainShapeLineViewModel.SingleShapeDataViewModel.FabricPieceViewModel.Name;
                        title += " - ";
                    }

                    if (SelectedTableItemMainShapeLineViewModel.LineLocationForMainLine == LineLocation.RightHalf)
                    {
                        title += Translation["ShapeLineProperties_Title_Part_Right"];
                    }
                    else
                    {
                        title += Translation["ShapeLineProperties_Title_Part_Left"];
                    }
                }
                return title;
            }
        }

        public ICommand? UpdateShapeLineInOtherSizesCommand
        {
            get
            {
                switch (ShapeLineAttributeCurrentTab)
                {
                    case ShapeLineAttributeCurrentTab.Attribute:
                        return GlobalStatus.SelectionService.ApplyShapeLineAttributesInOtherSizesCommand;
                    case ShapeLineAttributeCurrentTab.ShapeMark:
                        return GlobalStatus.SelectionService.ApplyShapeMarkLineDependedInOtherSizesCommand;
                    case ShapeLineAttributeCurrentTab.Behavior:
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Disposes the curve parameter view model and detaches the line and selection handlers
        /// before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            CurveParameterControlViewModel?.Cleanup();
            if (selectedTableItemMainShapeLineViewModel != null)
            {
                selectedTableItemMainShapeLineViewModel.ItemChanged -= OnMainShapeLinesChanged;
            }
            GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged -=
                GlobalStatusSelectedShapeMainLineItemsChanged;
            GlobalStatus.SelectionService.SelectedShapeSubLineViewModels.SelectedItemsChanged -=
                GlobalStatusSelectedShapeSubLineItemsChanged;
            GlobalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItemsChanged -=
                GlobalStatusSelectedShapeLinePointItemsChanged;
            base.Cleanup();
        }

        /// <summary>
        /// Title and EffectiveCurveLength are built from Translation, so both are re-read after a
        /// language switch.
        /// </summary>
        public override void OnLanguageChanged()
        {
            OnTitleChanged();
            OnPropertyChanged(() => EffectiveCurveLength);
            base.OnLanguageChanged();
        }

        public ShapeLineAttributeViewModel ShapeLineAttributeViewModel { get; }

        /// <summary>
        /// Until the first line is selected no table exists, and hot keys go to the base handling.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            if (TableShapeLineControlViewModelGks != null)
            {
                return TableShapeLineControlViewModelGks.HandleHotKey(e);
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// Virtual so derived view models can raise more notifications when the title changes.
        /// </summary>
        protected virtual void OnTitleChanged()
        {
            OnPropertyChanged(() => Title);
        }

        private void GlobalStatusSelectedShapeMainLineItemsChanged(object? sender,
            EventArgs<IEnumerable<ITableItemShapeLineViewModel>> eventArgs)
        {
            SynchronizeSelectedShapeLineWithGlobalStatus();
        }

        private void GlobalStatusSelectedShapeSubLineItemsChanged(object? sender,
            EventArgs<IEnumerable<ITableItemShapeLineViewModel>> eventArgs)
        {
            SynchronizeSelectedShapeLineWithGlobalStatus();
        }

        private void GlobalStatusSelectedShapeLinePointItemsChanged(object? sender,
            EventArgs<IEnumerable<ITableItemShapeLineViewModel>> e)
        {
            SynchronizeSelectedShapeLineWithGlobalStatus();
        }

        /// <summary>
        /// Builds the curve parameter and table view models from the first selected line.
        /// </summary>
        private void Init()
        {
            // Only reached from the setter right after a non-null line was stored, so the selected
            // line is set here.
            ISingleShapeDataViewModel singleShapeDataViewModel = SelectedTableItemMainShapeLineViewModel.SingleShapeDataViewModel;
            bool isSilksModeActive = false /* other version: SelectedTableItemMainShapeLineViewModel.SingleShapeDataViewModel.ShapeData.PatternProject.ProjectKind == PatternProjectKind.Silks (no such project kind here) */;

            // Curve parameter
            CurveParameterControlViewModel = new CurveParameterControlViewModel(isSilksModeActive, SelectedTableItemMainShapeLineViewModel, singleShapeDataViewModel);

            // setup the shape line table
            TableShapeLineControlViewModelGks = new TableShapeLineControlViewModelGks(
                ShapeCollectionViewModel,
                SingleShapeDataViewModel,
                SelectedTableItemMainShapeLineViewModel);
            // Set last, after both view models exist.
            isInitialized = true;
        }

        private void OnGradingPropertiesDataViewModelChanged(object? sender,
            EventArgs<GradingPropertiesDataProperties> e)
        {
            // Only a change of input unit alters the shown length text, so other grading property
            // changes are ignored.
            if (e.Argument == GradingPropertiesDataProperties.UserInputUnit)
            {
                OnPropertyChanged(() => EffectiveCurveLength);
            }
        }

        private void OnMainShapeLinesChanged(object? sender, EventArgs<TableItemShapeLineViewModelProperties> e)
        {
            // Refreshes the length text only when the shown line's own curve length changes.
            if (e.Argument == TableItemShapeLineViewModelProperties.EffectiveCurveLengthInCm)
            {
                OnPropertyChanged(() => EffectiveCurveLength);
            }
        }

        private void OnShapeLineAttributeSelectedTabIndexChanged(object? sender, EventArgs<ShapeLineAttributeCurrentTab> e)
        {
            // Goes through the property setter so the dependent command and visibility
            // notifications fire.
            ShapeLineAttributeCurrentTab = e.Argument;
        }

        private void SynchronizeSelectedShapeLineWithGlobalStatus()
        {
            // Main and sub line selections are merged into one list, and UpdateDataFromSelection
            // then reduces it to main lines.
            List<ITableItemShapeLineViewModel> shapeLineViewModels =
                GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems.ToList();
            shapeLineViewModels.AddRange(
                GlobalStatus.SelectionService.SelectedShapeSubLineViewModels.SelectedItems.ToList());
            // A point selection counts only when no lines are selected and exactly one point item
            // is selected. Two points with no lines give an empty list, which clears the
            // selection.
            if (shapeLineViewModels.Any() == false &&
                GlobalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItems.Count() == 1)
            {
                shapeLineViewModels.Add(
                    GlobalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItems.FirstOrDefault());
            }

            UpdateDataFromSelection(shapeLineViewModels);
        }

        /// <summary>
        /// Keeps the directly selected main lines and adds the main line of every selected sub line
        /// or point, each only once. If exactly one main line results, it becomes the selected
        /// line; zero or several clear it. For example, sub lines of A plus A itself give [A],
        /// while sub lines of A and B give [A, B] and clear the selection.
        /// </summary>
        private void UpdateDataFromSelection(IList<ITableItemShapeLineViewModel> selectedShapeLineViewModels)
        {
            var filteredLineViewModels = selectedShapeLineViewModels.Where(a => a.IsMainLine).ToList();

            // Prüfe, ob die mainLine nach der Auswahl schon dabei ist, falls nicht, die MainShapeLine der nicht MainShapeLinen hinzufügen.
            foreach (var group in selectedShapeLineViewModels.Where(a => !a.IsMainLine)
                                                                                             .Select(a => a.GetMainLine())
                                                                                             .GroupBy(item => item)
                                                                                             .Select(group => group.Key))
            {
                // Skips main lines that were already selected directly, so they are not counted
                // twice.
                if (!filteredLineViewModels.Contains(group))
                {
                    filteredLineViewModels.Add(group);
                }
            }

            if (filteredLineViewModels.Count == 1)
            {
                var item = filteredLineViewModels.FirstOrDefault();
                if (item is not null)
                    SelectedTableItemMainShapeLineViewModel = item;
            }
            else
            {
                SelectedTableItemMainShapeLineViewModel = null;
            }
            // Raised in every case, because the selected line setter itself never announces Title.
            OnTitleChanged();
        }
    }
}
