/*
 * Holds the template selectors and small data holders for the global status visualizer's item
 * lists. Each item in a row is passed to a header selector and a details selector. Each selector
 * tests the item's runtime type in a fixed order and returns the template property bound to the
 * first match. The order is the rule a maintainer must keep: an item that matches several checks
 * gets the earliest template. The three plain classes at the end carry icon, indicator or brush
 * data with a tooltip. The selectors route them to their own templates.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;

namespace Phx.Components.UI.UserControls.GlobalStatusVisualizer
{
    public partial class GlobalStatusVisualizerViewModel : ViewModelBase, IEventAggregatorConsumer<ConfigurationDataChangedMessage>
    {
    }

    /// <summary>
    /// Chooses the header template for one status item. The template properties are assigned from
    /// XAML, and a property left unset makes the selector return null for items that reach it.
    /// </summary>
    public class ItemHeaderDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Header_IconResourceKeyAndTooltipDataTemplate { get; set; }

        public DataTemplate Header_RepositoryBaseDataTemplate { get; set; }
        public DataTemplate Header_IndicatorWithIconResourceDataTemplate { get; set; }
        public DataTemplate Header_DefaultDataTemplate { get; set; }


        public DataTemplate Header_KnittingElementItemDataTemplate { get; set; }

        public DataTemplate Header_ColorArrangementItemDataTemplate { get; set; }
        public DataTemplate Header_ModuleArrangementItemDataTemplate { get; set; }

        public DataTemplate Header_JacquardSymbolModuleDataTemplate { get; set; }


        public DataTemplate Header_PatternElementDataTemplate { get; set; }

        public DataTemplate Header_ItemResourceStringDataTemplate { get; set; }

        /// <summary>
        /// An item that is both an IRepositoryBase and one of the later types gets the repository
        /// template, because that test comes first.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is IRepositoryBase)
            {
                return Header_RepositoryBaseDataTemplate;
            }

            if (item is IIndicatorWithIconResourceViewModel)
            {
                return Header_IndicatorWithIconResourceDataTemplate;
            }

            // Module view models split by ModuleType: only JacquardSymbol gets the jacquard
            // template. Every other module, including one that is neither a local nor a repository
            // module, gets the knitting element template.
            if (item is IModuleViewModelBase itemKeasDevice)
            {
                var moduleType = false;
                if (itemKeasDevice is IModuleLocalViewModel moduleLocal)
                {
                    moduleType = moduleLocal.ModuleType == ModuleTypes.JacquardSymbol;
                }
                else if (itemKeasDevice is IModuleRepositoryViewModel moduleRepository)
                {
                    moduleType = moduleRepository.ModuleType == ModuleTypes.JacquardSymbol;
                }

                return moduleType ? 
                    Header_JacquardSymbolModuleDataTemplate : 
                    Header_KnittingElementItemDataTemplate;
            }

            if (item is IColorArrangementViewModelBase)
            {
                return Header_ColorArrangementItemDataTemplate;
            }

            if (item is IModuleArrangementViewModelBase)
            {
                return Header_ModuleArrangementItemDataTemplate;
            }

            if (item is IPatternElementLocalViewModel)
            {
                return Header_PatternElementDataTemplate;
            }

            if (item is IconResourceKeyAndTooltip)
            {
                return Header_IconResourceKeyAndTooltipDataTemplate;
            }

            if (item is string)
            {
                return Header_ItemResourceStringDataTemplate;
            }

            // A null item fails every `is` test and also ends here, as do strings' siblings of
            // unknown type.
            return Header_DefaultDataTemplate;
        }
    }

    /// <summary>
    /// Chooses the details template for one status item, using the same first-match rule as the
    /// header selector but with a longer, more specific list of checks.
    /// </summary>
    public class ItemDetailsDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Details_BrushAndTooltipDataTemplate { get; set; }
        public DataTemplate Details_BrushDataTemplate { get; set; }
        public DataTemplate Details_DefaultDataTemplate { get; set; }
        public DataTemplate Details_IconResourceAndTooltipDataTemplate { get; set; }
        public DataTemplate Details_IndicatorAndTooltipDataTemplate { get; set; }
        public DataTemplate Details_IndicatorViewModelDataTemplate { get; set; }
        public DataTemplate Details_IndicatorWithIconResourceAndValueAndDisplayTextDataTemplate { get; set; }
        public DataTemplate Details_IndicatorWithIconResourceDataTemplate { get; set; }
        public DataTemplate Details_ItemResourceStringDataTemplate { get; set; }
        public DataTemplate Details_KnittingElementItemViewModelDataTemplate { get; set; }
        public DataTemplate Details_JacquardSymbolModulelDataTemplate { get; set; }
        public DataTemplate Details_ParameterTableItemWithPatternEntryDataTemplate { get; set; }
        public DataTemplate Details_PatternElementDataViewModelDataTemplate { get; set; }
        public DataTemplate Details_SymbolItemViewModelDataTemplate { get; set; }
        public DataTemplate Details_TableItemColorViewModel { get; set; }
        public DataTemplate Details_TableItemColorViewModelDataTemplate { get; set; }
        public DataTemplate Details_TableItemFournisseurIndexViewModelDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Sortierung IMPORTANT!!: Reihenfolge von Parameterwerttabellen muss hinter die einfache Parameterwerttabelle definiert werden!

            if (item is ITableItemRefParameterBaseViewModelT)
            {
                // Both parameter table kinds share this template; the needle bed distance check
                // only matters for items that are not already caught here.
                return Details_ParameterTableItemWithPatternEntryDataTemplate;
            }

            if (item is ITableItemNeedleBedDistanceViewModel)
            {
                return Details_ParameterTableItemWithPatternEntryDataTemplate;
            }

            // Fournisseur index and color table items get their own templates only if they did not
            // match the parameter table checks above.
            if (item is ITableItemFournisseurIndexViewModel)
            {
                return Details_TableItemFournisseurIndexViewModelDataTemplate;
            }

            if (item is ITableItemColorViewModel)
            {
                return Details_TableItemColorViewModelDataTemplate;
            }

            if (item is IPatternElementLocalViewModel)
            {
                return Details_PatternElementDataViewModelDataTemplate;
            }

            // Unlike the header selector, this branch keys on IKnittingActionViewModelBase. So a
            // module view model that is not a knitting action skips it and may reach a later check
            // or the default.
            if (item is IKnittingActionViewModelBase itemKeasDevice)
            {
                // besonderes DataTemplate für JacquardSymbol
                var moduleType = false;
                if (itemKeasDevice is IModuleLocalViewModel moduleLocal)
                {
                    moduleType = moduleLocal.ModuleType == ModuleTypes.JacquardSymbol;
                }
                else if (itemKeasDevice is IModuleRepositoryViewModel moduleRepository)
                {
                    moduleType = moduleRepository.ModuleType == ModuleTypes.JacquardSymbol;
                }

                return moduleType ?
                    Details_JacquardSymbolModulelDataTemplate :
                    Details_KnittingElementItemViewModelDataTemplate;
            }

            if (item is ISymbolItemViewModel)
            {
                return Details_SymbolItemViewModelDataTemplate;
            }

            if (item is ItemBrushAndTooltip)
            {
                return Details_BrushAndTooltipDataTemplate;
            }

            // Covers raw Brush values placed directly in the list; ItemBrushAndTooltip is tested
            // first because it is not itself a Brush.
            if (item is Brush)
            {
                return Details_BrushDataTemplate;
            }

            // The indicator checks run from most to least detailed. An item implementing several
            // of these interfaces gets the template with value and display text.
            if (item is IIndicatorWithIconResourceAndValueAndDisplayTextViewModel)
            {
                return Details_IndicatorWithIconResourceAndValueAndDisplayTextDataTemplate;
            }

            if (item is IIndicatorWithIconResourceViewModel)
            {
                return Details_IndicatorWithIconResourceDataTemplate;
            }

            if (item is IIndicatorViewModel)
            {
                return Details_IndicatorViewModelDataTemplate;
            }

            if (item is IndicatorAndTooltip)
            {
                return Details_IndicatorAndTooltipDataTemplate;
            }

            if (item is IconResourceKeyAndTooltip)
            {
                return Details_IconResourceAndTooltipDataTemplate;
            }

            if (item is string)
            {
                return Details_ItemResourceStringDataTemplate;
            }

            // Null items and any unmatched type land here.
            return Details_DefaultDataTemplate;
        }
    }

    /// <summary>
    /// Icon key plus tooltip; both selectors send it to their icon-resource templates. Its plain
    /// auto properties raise no change notification, so later edits are not seen by a binding.
    /// </summary>
    public class IconResourceKeyAndTooltip
    {
        public string IconResourceKey { get; set; }
        public string ToolTip { get; set; }
    }

    /// <summary>
    /// Indicator text, resource key, color and tooltip for the details indicator-and-tooltip
    /// template; like the other holders it raises no change notification.
    /// </summary>
    public class IndicatorAndTooltip
    {
        #region Properties

        public string IndicatorText { get; set; }
        public string IndicatorResourceKey { get; set; }
        public Color IndicatorColor { get; set; }
        public string ToolTip { get; set; }

        #endregion Properties
    }

    /// <summary>
    /// Foreground and background brushes with a tooltip, shown by the details brush-and-tooltip
    /// template.
    /// </summary>
    public class ItemBrushAndTooltip
    {
        public Brush BackgroundBrush { get; set; }
        public Brush Brush { get; set; }
        public string ToolTip { get; set; }
    }
}
