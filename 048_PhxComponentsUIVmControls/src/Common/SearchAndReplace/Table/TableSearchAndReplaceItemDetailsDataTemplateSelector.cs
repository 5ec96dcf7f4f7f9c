/*
 * Picks the WPF template that shows the details value of a search-and-replace entry by testing the
 * value's runtime type against a fixed series of view model types, interfaces, Brush and string.
 * The first matching test decides, so the order of the checks sets priority when a value matches
 * more than one. A null value gets the no-value template, and any value no test matches gets the
 * default template.
 */
using Phx.Components.Business;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.InsideOutsideForm;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SystemModification;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Table;

/// <summary>
/// Holds one template per kind of details value; each property has to be assigned by whoever builds
/// the selector, because an unassigned one is returned as null when its case is chosen.
/// </summary>
public class TableSearchAndReplaceItemDetailsDataTemplateSelector : DataTemplateSelector {

    #region Public Properties
    public DataTemplate Details_BrushDataTemplate { get; set; }
    public DataTemplate Details_DefaultDataTemplate { get; set; }
    public DataTemplate Details_NoValueDataTemplate { get; set; }
    public DataTemplate Details_KnittingElementDataTemplate { get; set; }
    public DataTemplate Details_ColorArrangement { get; set; }
    public DataTemplate Details_ModuleArrangement { get; set; }
    public DataTemplate Details_StepMarkItemDataTemplate { get; set; }
    public DataTemplate Details_IndicatorAndTooltipDataTemplate { get; set; }
    public DataTemplate Details_IndicatorViewModelDataTemplate { get; set; }
    public DataTemplate Details_TableRowRangeMarkItemDataTemplate { get; set; }
    public DataTemplate Details_IndicatorWithIconResourceAndValueAndDisplayTextDataTemplate { get; set; }
    public DataTemplate Details_IndicatorWithIconResourceDataTemplate { get; set; }
    public DataTemplate Details_ItemResourceStringDataTemplate { get; set; }
    public DataTemplate Details_ParameterTableItemWithPatternEntryDataTemplate { get; set; }
    public DataTemplate Details_SymbolItemViewModelDataTemplate { get; set; }
    public DataTemplate Details_TableItemColorViewModelDataTemplate { get; set; }
    public DataTemplate Details_TableItemFournisseurIndexViewModelDataTemplate { get; set; }

    #endregion

    #region Public Methods
    /// <summary>
    /// Tests run top to bottom and return at the first hit; moving a check up or down changes the
    /// result for any object that passes more than one test.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container) {

        // Parameter table items are tested before the row range mark, supplier index and color
        // table items, so an object implementing several of these interfaces gets the parameter
        // template.
        if (item is ITableItemRefParameterBaseViewModelT) {
            return Details_ParameterTableItemWithPatternEntryDataTemplate;
        }

        if (item is ITableItemRowRangeMarkViewModel) {
            return Details_TableRowRangeMarkItemDataTemplate;
        }

        if (item is ITableItemFournisseurIndexViewModel) {
            return Details_TableItemFournisseurIndexViewModelDataTemplate;
        }

        if (item is ITableItemColorViewModel) {
            return Details_TableItemColorViewModelDataTemplate;
        }

        // Two view model types share one template here.
        if (item is SymbolItemViewModel || item is NeedleRangeMarkItemViewModel) {
            return Details_SymbolItemViewModelDataTemplate;
        }
        // A Brush passed as the value itself, rather than wrapped in a view model, is shown with
        // the brush template.
        if (item is Brush) {
            return Details_BrushDataTemplate;
        }

        // The three indicator interfaces are tested from the richest to the plainest, so an item
        // implementing several gets the template of the first one listed.
        if (item is IIndicatorWithIconResourceAndValueAndDisplayTextViewModel) {
            return Details_IndicatorWithIconResourceAndValueAndDisplayTextDataTemplate;
        }

        if (item is IIndicatorWithIconResourceViewModel) {
            return Details_IndicatorWithIconResourceDataTemplate;
        }
        if (item is IIndicatorViewModel) {
            return Details_IndicatorViewModelDataTemplate;
        }

        // These three types share the tooltip template, but only if none of the indicator tests
        // above matched them first.
        if (item is NeedleActionItemViewModel || item is SystemModificationRepositoryItemViewModel || item is InsideOutsideFormRepositoryItemViewModel) {
            return Details_IndicatorAndTooltipDataTemplate;
        }
        if (item is KnittingElementSelectionItemViewModel) {
            return Details_KnittingElementDataTemplate;
        }

        if (item is SearchAndReplaceColorArrangeElementItemViewModel) {
            return Details_ColorArrangement;
        }
        if (item is SearchAndReplaceKnittingArrangeElementItemViewModel) {
            return Details_ModuleArrangement;
        }

        if (item is StepMarkItemViewModel)
            return Details_StepMarkItemDataTemplate;

        if (item is string)
            return Details_ItemResourceStringDataTemplate;

        // A null value fails every `is` test above, so it always reaches this check, even though
        // it sits near the end.
        if (item == null)
            return Details_NoValueDataTemplate;

        // Any other value, for example a boxed number, falls through to the default template.
        return Details_DefaultDataTemplate;
    }
    #endregion
}
