/*
 * Drives the knitting-element symbols tool window. It builds five symbol tabs that share two color
 * controls, and it exposes commands that write the user's choice into the global drawing
 * attributes. It then mirrors those attributes back as button highlights and as active states. A
 * click only toggles an attribute. The Changed event that follows runs
 * GlobalStatus_DrawingAttributesChanged, which picks one current SymbolId, sets IsSelected on
 * every wrapper in every tab, and recomputes the remove-needle-action and delete-ranges states.
 * The subscription made in the constructor stays until Cleanup removes it, so Cleanup must run
 * when the window goes away or the global status keeps calling into this instance.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.ColorSelection.ColorSelectionParts.Placeholder;
using Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;
using Phx.Components.UI.VmControls.Common.GlobalDeleteDefault;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols.Tabs;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using static Phx.DependencyInjectionFactory;
using Dalranix.Phx.HelpManagement.Model;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols
{
    /// <summary>
    /// Tool-window content whose HelpTopic attribute links it to the knitting-element symbol help
    /// topic.
    /// </summary>
    [HelpTopic(HelpTopicId.CadKnittingElementSymbol)]
    public class KnittingElementSymbolsViewModel : ToolWindowContentViewModelBase
    {
        /// <summary>
        /// Backing field for IsMcJacTabVisible; the constructor sets it to false and nothing in
        /// this class sets it to true.
        /// </summary>
        private bool isMcJacTabVisible;
        /// <summary>
        /// Backing field for IsRemoveNeedleActionActive, recomputed on every drawing-attribute
        /// change.
        /// </summary>
        private bool isRemoveNeedleActionActive;
        /// <summary>
        /// True only while the NeedleRangeMarks attribute maps to the NeedleAreaDelete symbol.
        /// </summary>
        private bool isDeleteRangesActionActive;
        /// <summary>
        /// The order of steps matters. SymbolViewModel must exist before the NeedleAreaDelete
        /// lookup. The tabs are built last and get this instance, so every command and
        /// SymbolViewModel are already set when their constructors run.
        /// </summary>
        public KnittingElementSymbolsViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, IStateDataBase stateDataBase,
            ColorSelectionViewModel colorSelectionViewModel, GlobalDeleteDefaultControlViewModel globalDeleteDefaultControlViewModel)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            ColorSelectionViewModel = colorSelectionViewModel;
            GlobalDeleteDefaultControlViewModel = globalDeleteDefaultControlViewModel;
            StateData = stateDataBase;

            // Shared global status whose DrawingAttributes hold the active symbol, the needle
            // range mark and the needle actions that this window reads and writes.
            GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            // Unsubscribed in Cleanup. The handler is not run here, so nothing is highlighted
            // until the first change event, even if attributes are already set.
            GlobalStatus.DrawingAttributes.Changed += GlobalStatus_DrawingAttributesChanged;

            SymbolViewModel = ViewModelFactory.ViewModel.Factory.GetSymbolViewModel();

            // Writes an Undefined/Undefined needle action pair; the Changed handler reads that
            // pair back as the remove state.
            RemoveNeedleActionCommand = new ActionRibbonCommand(OnRemoveNeedleActionCommandExecute)
            {
                ImageSourceSmallKey = "DeleteNeedleAction16",
                ScreenTipDescriptionTranslationKey = "NeedleActionToolwindow_DeleteNeedleActionAndKnittingElementSymbol"
            };

            // Forwards to the color selection's own select command with its delete-color item, so
            // deleting behaves like picking that item.
            DeleteColorCommand = new ActionRibbonCommand(OnDeleteColorCommandExecute)
            {
                ImageSourceSmallKey = "DeletePatternColor16",
                ScreenTipDescriptionTranslationKey = "EmptyColorTextColorTool"
            };

            // Looked up once; DeleteRangesCommand toggles this item's NeedleRangeMark.
            NeedleAreaDeleteSymbolItemViewModel = SymbolViewModel.GetSymbol(SymbolId.NeedleAreaDelete);
            DeleteRangesCommand = new ActionRibbonCommand(OnDeleteRangesCommandExecute)
            {
                ImageSourceSmallKey = "RangeDelete16",
                ScreenTipDescriptionTranslationKey = "SymbolId_NeedleAreaDelete"
            };

            // Symbol buttons pass their wrapper as the parameter, and both handlers dereference
            // it, so the parameter must not be null.
            SelectSymbolCommand = new ActionCommand<SymbolWrapperViewModel>(OnSelectSymbolCommandExecute);
            SelectWarpRotationCommand = new ActionCommand<SymbolWrapperViewModel>(OnSelectWarpRotationCommandExecute);

            // Both color controls below work on the Color drawing attribute.
            const DrawingAttributeKind drawingAttributeKindDefinitionColor = DrawingAttributeKind.Color;

            // One instance of each color control is handed to both color arrangement tabs, and the
            // pattern one also goes to the control tab, so these tabs show the same objects.
            var patternColorControlViewModel = new DefinitionColorControlViewModel(patternProjectDataViewModel, true, drawingAttributeKindDefinitionColor);
            var placeholderColorControlViewModel = new PlaceholderColorControlViewModel(patternProjectDataViewModel, true, drawingAttributeKindDefinitionColor);

            IsMcJacTabVisible = false /* (patternProjectDataViewModel.ProjectKind == PatternProjectKind.Jacquard || patternProjectDataViewModel.ProjectKind == PatternProjectKind.Mariacherl)
                                && patternProjectDataViewModel.PatternProjectData.PatternElementCollection.PatternElements[0].IsMcJacquard - other version: no Jacquard/Mariacherl project kinds here */;

            // Each tab receives this instance, and the Changed handler later reads each tab's
            // symbol collections.
            ColorArrangementSymbolsViewModel = new ColorArrangementSymbolsViewModel(this, patternColorControlViewModel, placeholderColorControlViewModel);
            ColorArrangementSymbolsKwViewModel = new ColorArrangementSymbolsKwViewModel(this, patternColorControlViewModel, placeholderColorControlViewModel);
            DesignSymbolsViewModel = new DesignSymbolsViewModel(this);
            ControlSymbolsViewModel = new ControlSymbolsViewModel(this, patternColorControlViewModel);
            MachineJacquardSymbolsViewModel = new MachineJacquardSymbolsViewModel(this);
        }

        /// <summary>
        /// Settable, but DeleteRangesCommand reads it on each execution, so replacing it changes
        /// which mark the command toggles.
        /// </summary>
        public ISymbolItemViewModel NeedleAreaDeleteSymbolItemViewModel { get; set; }

        public ColorArrangementSymbolsViewModel ColorArrangementSymbolsViewModel { get; set; }
        public ColorArrangementSymbolsKwViewModel ColorArrangementSymbolsKwViewModel { get; set; }
        public ColorSelectionViewModel ColorSelectionViewModel { get; }
        public ControlSymbolsViewModel ControlSymbolsViewModel { get; }
        public ActionRibbonCommand DeleteColorCommand { get; }
        public ActionRibbonCommand DeleteRangesCommand { get; }

        public DesignSymbolsViewModel DesignSymbolsViewModel { get; }
        public GlobalDeleteDefaultControlViewModel GlobalDeleteDefaultControlViewModel { get; }

        /// <summary>
        /// Raises a change notification only when the value actually changes.
        /// </summary>
        public bool IsMcJacTabVisible
        {
            get { return isMcJacTabVisible; }
            set
            {
                if (isMcJacTabVisible != value)
                {
                    isMcJacTabVisible = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The setter compares through the getter, which returns the field, so it behaves like the
        /// other flags.
        /// </summary>
        public bool IsRemoveNeedleActionActive
        {
            get
            {
                return isRemoveNeedleActionActive;
            }

            set
            {
                if (IsRemoveNeedleActionActive != value)
                {
                    isRemoveNeedleActionActive = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsDeleteRangesActionActive
        {
            get { return isDeleteRangesActionActive; }

            set
            {
                if (isDeleteRangesActionActive != value)
                {
                    isDeleteRangesActionActive = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        public MachineJacquardSymbolsViewModel MachineJacquardSymbolsViewModel { get; }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
        public ActionRibbonCommand RemoveNeedleActionCommand { get; }

        public ActionCommand<SymbolWrapperViewModel> SelectSymbolCommand { get; }
        public ActionCommand<SymbolWrapperViewModel> SelectWarpRotationCommand { get; }
        public IStateDataBase StateData { get; }
        public ISymbolViewModel SymbolViewModel { get; }

        private IGlobalStatus GlobalStatus { get; }

        /// <summary>
        /// Only detaches the handler attached in the constructor; after this, attribute changes no
        /// longer update highlights or button states.
        /// </summary>
        public override void Cleanup()
        {
            GlobalStatus.DrawingAttributes.Changed -= GlobalStatus_DrawingAttributesChanged;
        }

        /// <summary>
        /// Each tab refreshes its translated texts before the base handling runs.
        /// </summary>
        public override void OnLanguageChanged()
        {
            ColorArrangementSymbolsViewModel.ChangeLanguage();
            ColorArrangementSymbolsKwViewModel.ChangeLanguage();
            DesignSymbolsViewModel.ChangeLanguage();
            MachineJacquardSymbolsViewModel.ChangeLanguage();
            ControlSymbolsViewModel.ChangeLanguage();
            base.OnLanguageChanged();
        }

        /// <summary>
        /// Turns the current drawing attributes into highlight and button states.
        /// symbolIdNeedleRangeMark is filled from the SymbolId attribute, and symbolIdNeedleArea
        /// from the mapped NeedleRangeMarks attribute; both start as None so that a missing
        /// attribute counts as no selection.
        /// </summary>
        private void GlobalStatus_DrawingAttributesChanged(object sender, EventArgs e)
        {
            SymbolId symbolIdNeedleRangeMark = SymbolId.None;
            SymbolId symbolIdNeedleArea = SymbolId.None;

            // The stored value is cast to NeedleRangeMark, so anything else stored under this kind
            // throws InvalidCastException.
            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.NeedleRangeMarks, out var needleRangeMark))
            {
                symbolIdNeedleArea = SymbolViewModel.MapNeedleRangeMarkToSymbolId((NeedleRangeMark)needleRangeMark);
            }

            if (GlobalStatus.DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.SymbolId, out var symbol))
            {
                symbolIdNeedleRangeMark = (SymbolId)symbol;
            }

            SymbolId symbolId;
            // The SymbolId attribute wins. For example, if it holds symbol X and NeedleRangeMarks
            // maps to NeedleAreaDelete, X is highlighted, yet IsDeleteRangesActionActive still
            // becomes true, because it looks only at symbolIdNeedleArea.
            if (symbolIdNeedleRangeMark != SymbolId.None)
            {
                symbolId = symbolIdNeedleRangeMark;
            }
            else if (symbolIdNeedleArea != SymbolId.None)
            {
                symbolId = symbolIdNeedleArea;
            }
            else
            {
                symbolId = SymbolId.None;
            }

            UpdateCheckedStatus(symbolId);

            // A NeedleActions attribute takes precedence over SystemModification. Remove is active
            // when both front and rear are Undefined or DoDelete is set; a null stored value gives
            // false.
            if (GlobalStatus.DrawingAttributes.TryGetValue<IDrawingAttribute.IDrawingAttributeNeedleActions>(DrawingAttributeKind.NeedleActions, out var needleActions))
            {
                IsRemoveNeedleActionActive = (needleActions != null && needleActions.NeedleActionFront == NeedleActionId.Undefined && needleActions.NeedleActionRear == NeedleActionId.Undefined) || (needleActions != null && needleActions.DoDelete);
            }
            else if (GlobalStatus.DrawingAttributes.TryGetValue<IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData>(DrawingAttributeKind.SystemModification, out var systemModificationDrawingAttribute))
            {
                IsRemoveNeedleActionActive = systemModificationDrawingAttribute != null && systemModificationDrawingAttribute.DoDelete;
            }
            else
            {
                // Neither attribute present, so the remove button is shown inactive.
                IsRemoveNeedleActionActive = false;
            }

            // Computed apart from the highlighted symbol, so it can be true while another symbol
            // is highlighted.
            IsDeleteRangesActionActive = symbolIdNeedleArea == SymbolId.NeedleAreaDelete;
        }

        private void OnDeleteColorCommandExecute()
        {
            ColorSelectionViewModel.SelectColorCommand.Execute(ColorSelectionViewModel.DeleteColorItem);
        }

        /// <summary>
        /// Only toggles the attribute; IsDeleteRangesActionActive follows through the Changed
        /// handler, not here.
        /// </summary>
        private void OnDeleteRangesCommandExecute()
        {
            GlobalStatus.DrawingAttributes.Toggle(DrawingAttributeKind.NeedleRangeMarks, NeedleAreaDeleteSymbolItemViewModel.NeedleRangeMark);
        }

        /// <summary>
        /// The helper writes to the global status; IsRemoveNeedleActionActive is then set by the
        /// Changed handler from the Undefined pair.
        /// </summary>
        private void OnRemoveNeedleActionCommandExecute()
        {
            GlobalStatusHelper.SetNeedleActionToGlobalStatus(new NeedleActionIds(NeedleActionId.Undefined, NeedleActionId.Undefined));
        }

        /// <summary>
        /// Needle range mark symbols go to the NeedleRangeMarks attribute and all others to
        /// SymbolId; the Changed handler maps both back to one SymbolId for highlighting.
        /// </summary>
        private void OnSelectSymbolCommandExecute(SymbolWrapperViewModel symbolWrapperViewModel)
        {
            if (symbolWrapperViewModel.SymbolViewModel.IsNeedleRangeMarkSymbol)
            {
                GlobalStatus.DrawingAttributes.Toggle(DrawingAttributeKind.NeedleRangeMarks, symbolWrapperViewModel.SymbolViewModel.NeedleRangeMark);
            }
            else
            {
                GlobalStatus.DrawingAttributes.Toggle(DrawingAttributeKind.SymbolId, symbolWrapperViewModel.SymbolViewModel.Value);
            }
        }

        private void OnSelectWarpRotationCommandExecute(SymbolWrapperViewModel symbolWrapperViewModel)
        {
            // Only NeedleAreaDelete is mapped here: it stands for no rotation. The four rotation
            // angles are another version's kinds. Any other SymbolId does nothing.
            switch (symbolWrapperViewModel.SymbolViewModel.Value)
            {
                // case SymbolId.WarpRotation0GreaterEqual0Less6: (other version: WarpRotationKind holds NoRotation, RearSide*, FrontSide* here, no rotation angles)
                    // GlobalStatus.DrawingAttributes.Toggle(DrawingAttributeKind.WarpRotationKind, WarpRotationKind.WarpRotation0GreaterEqual0Less6);
                    // break;
                // case SymbolId.WarpRotation90GreaterEqual90Less96: (other version)
                    // GlobalStatus.DrawingAttributes.Toggle(DrawingAttributeKind.WarpRotationKind, WarpRotationKind.WarpRotation90GreaterEqual90Less96);
                    // break;
                // case SymbolId.WarpRotation180GreaterEqual180Less186: (other version)
                    // GlobalStatus.DrawingAttributes.Toggle(DrawingAttributeKind.WarpRotationKind, WarpRotationKind.WarpRotation180GreaterEqual180Less186);
                    // break;
                // case SymbolId.WarpRotation270GreaterEqual270Less276: (other version)
                    // GlobalStatus.DrawingAttributes.Toggle(DrawingAttributeKind.WarpRotationKind, WarpRotationKind.WarpRotation270GreaterEqual270Less276);
                    // break;
                case SymbolId.NeedleAreaDelete:
                    // Toggles WarpRotation, which the Changed handler does not read, so this click
                    // changes no highlight or button state.
                    GlobalStatus.DrawingAttributes.Toggle(DrawingAttributeKind.WarpRotation, WarpRotationKind.NoRotation);
                    break;
            }
        }

        /// <summary>
        /// Walks every listed symbol collection of every tab. A collection that is not listed here
        /// never has its highlight updated. The order does not matter, because each wrapper is set
        /// on its own.
        /// </summary>
        private void UpdateCheckedStatus(SymbolId currentSymbol)
        {
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsViewModel.NeedleRepetitionSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsViewModel.RowRepetitionSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsViewModel.RackingParameterSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsViewModel.CaAreaDefinitionSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsViewModel.RowAndColumnSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsViewModel.RefNumberSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsViewModel.RefNumberIncrementSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsViewModel.RefNumberNSymbol);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsViewModel.AlternativeExcessWidthSymbol);

            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.NeedleRepetitionSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.RowRepetitionSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.RackingParameterSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.CaAreaDefinitionSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.RowAndColumnSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.RefNumberSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.RefNumberIncrementSymbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.RefNumberNSymbol);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.AlternativeExcessWidthSymbol);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.RefNumberIncrementKwL0Symbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.RefNumberIncrementKwL1Symbols);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.RefNumberSymbolsL0);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.RefNumberSymbolsL1);
            UpdateCheckedStatus(currentSymbol, ColorArrangementSymbolsKwViewModel.CaFormPieceSymbols);

            UpdateCheckedStatus(currentSymbol, DesignSymbolsViewModel.TransferWithRackingSymbols);
            UpdateCheckedStatus(currentSymbol, DesignSymbolsViewModel.OtherSymbols);
            UpdateCheckedStatus(currentSymbol, DesignSymbolsViewModel.DesignWithYarnSymbols);
            UpdateCheckedStatus(currentSymbol, DesignSymbolsViewModel.DesignWithoutYarnSymbols);
            UpdateCheckedStatus(currentSymbol, DesignSymbolsViewModel.CharsetPart1Symbols);
            UpdateCheckedStatus(currentSymbol, DesignSymbolsViewModel.CharsetPart2Symbols);
            UpdateCheckedStatus(currentSymbol, DesignSymbolsViewModel.CharsetPart3Symbols);
            UpdateCheckedStatus(currentSymbol, DesignSymbolsViewModel.CharsetPart4Symbols);
            UpdateCheckedStatus(currentSymbol, DesignSymbolsViewModel.JacquardSymbols);
            UpdateCheckedStatus(currentSymbol, DesignSymbolsViewModel.SpecialSymbols);

            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.RowDefinitionForFunctionColumnSymbols);
            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.RowDefinitionForEndColumnSymbols);
            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.ColumnDefinitionForRepetitionRowSymbols);
            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.SearchRowSymbols);
            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.PropertiesRowSymbols);
            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.NeedleSymbolsInExecuteRow);
            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.NarrowingUnderneathSymbol);
            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.NarrowingAboveSymbol);
            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.ProcessingOrderSymbol);
            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.ProcessingWidthSymbol);
            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.RepetitionWidthSymbol);
            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.Widening1Symbol);
            UpdateCheckedStatus(currentSymbol, ControlSymbolsViewModel.Widening2Symbol);

            UpdateCheckedStatus(currentSymbol, MachineJacquardSymbolsViewModel.Symbols);
        }

        /// <summary>
        /// Each collection must be non-null, because foreach over null throws
        /// NullReferenceException.
        /// </summary>
        private static void UpdateCheckedStatus(SymbolId currentSymbol, IEnumerable<SymbolWrapperViewModel> collection)
        {
            foreach (var symbolWrapperViewModel in collection)
            {
                UpdateCheckedStatus(currentSymbol, symbolWrapperViewModel);
            }
        }

        /// <summary>
        /// Wrappers without a symbol are left unchanged. Otherwise a wrapper is selected exactly
        /// when its Value equals currentSymbol, so None clears every wrapper whose symbol's Value
        /// is not itself None.
        /// </summary>
        private static void UpdateCheckedStatus(SymbolId currentSymbol, SymbolWrapperViewModel symbolWrapperViewModel)
        {
            if (symbolWrapperViewModel.SymbolViewModel == null)
                return;

            symbolWrapperViewModel.IsSelected = symbolWrapperViewModel.SymbolViewModel.Value == currentSymbol;
        }
    }
}
