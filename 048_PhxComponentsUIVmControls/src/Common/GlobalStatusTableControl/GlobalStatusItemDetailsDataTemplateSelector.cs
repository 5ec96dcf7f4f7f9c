/*
 * Chooses which WPF data template shows a details item, based on the item's runtime type. The view
 * sets one DataTemplate property per kind of item. SelectTemplate walks a fixed chain of type
 * checks and returns the property tied to the first check the item passes. Items that match none,
 * null included, get Details_DefaultDataTemplate.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.GlobalStatusTableControl
{
    public class GlobalStatusItemDetailsDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Details_BrushDataTemplate { get; set; }
        public DataTemplate Details_DefaultDataTemplate { get; set; }
        public DataTemplate Details_IconResourceAndTooltipDataTemplate { get; set; }
        public DataTemplate Details_IndicatorAndTooltipDataTemplate { get; set; }
        public DataTemplate Details_IndicatorViewModelDataTemplate { get; set; }
        public DataTemplate Details_IndicatorWithIconResourceAndValueAndDisplayTextDataTemplate { get; set; }
        public DataTemplate Details_IndicatorWithIconResourceDataTemplate { get; set; }
        public DataTemplate Details_ItemResourceStringDataTemplate { get; set; }
        public DataTemplate Details_KnittingElementItemViewModelDataTemplate { get; set; }
        public DataTemplate Details_ParameterTableItemWithPatternEntryDataTemplate { get; set; }
        public DataTemplate Details_PatternElementDataViewModelDataTemplate { get; set; }
        public DataTemplate Details_SymbolItemViewModelDataTemplate { get; set; }
        public DataTemplate Details_TableItemColorViewModelDataTemplate { get; set; }
        public DataTemplate Details_TableItemFournisseurIndexViewModelDataTemplate { get; set; }
        public DataTemplate Details_TableItemColorViewModel { get; set; }

        /// <summary>
        /// Order is the rule here: an item that implements several of the tested types gets the
        /// template of the earliest check, so moving a branch changes the result for such items.
        /// The container argument is not consulted.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Checked first, so a parameter reference item that also implements one of the later
            // types still gets the parameter template.
            if (item is ITableItemRefParameterBaseViewModelT)
            {
                return Details_ParameterTableItemWithPatternEntryDataTemplate;
            }
            else if (item is ITableItemFournisseurIndexViewModel)
            {
                return Details_TableItemFournisseurIndexViewModelDataTemplate;
            }
            else if (item is ITableItemColorViewModel)
            {
                return Details_TableItemColorViewModelDataTemplate;
            }
            else if (item is IPatternElementLocalViewModel)
            {
                return Details_PatternElementDataViewModelDataTemplate;
            }
            else if (item is IKnittingActionViewModelBase)
            {
                return Details_KnittingElementItemViewModelDataTemplate;
            }
            else if (item is ISymbolItemViewModel)
            {
                return Details_SymbolItemViewModelDataTemplate;
            }
            else if (item is Brush)
            {
                return Details_BrushDataTemplate;
            }
            else if (item is IIndicatorWithIconResourceAndValueAndDisplayTextViewModel)
            {
                return Details_IndicatorWithIconResourceAndValueAndDisplayTextDataTemplate;
            }
            else if (item is IIndicatorWithIconResourceViewModel)
            {
                return Details_IndicatorWithIconResourceDataTemplate;
            }
            else if (item is IIndicatorViewModel)
            {
                return Details_IndicatorViewModelDataTemplate;
            }
            else if (item is GlobalStatusIndicatorAndTooltip)
            {
                return Details_IndicatorAndTooltipDataTemplate;
            }
            else if (item is GlobalStatusIconResourceKeyAndTooltip)
            {
                return Details_IconResourceAndTooltipDataTemplate;
            }
            else if (item is string)
            {
                return Details_ItemResourceStringDataTemplate;
            }
            // Null and unrecognised items fall through to here. A matched property that was never
            // set in XAML makes its branch return null for that item.
            return Details_DefaultDataTemplate;
        }
    }
}
