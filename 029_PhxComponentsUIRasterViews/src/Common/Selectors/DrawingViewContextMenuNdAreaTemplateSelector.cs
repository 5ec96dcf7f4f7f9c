#region Using

using System.Windows;
using System.Windows.Controls;

using Phx.Components.Data.PatternData;
using State = Phx.Components.Data.PatternData.State;
using Phx.Components.UI.RasterViews.ViewModels;

#endregion

namespace Phx.Components.UI.RasterViews.Common.Selectors
{
    /// <summary>
    ///     Klasse zur Klasse zur Ermittlung der zu verwendenden Kontextmenü-DataTemplates für Design-/Expanded-
    ///     /Technikansichten.
    /// </summary>
    public class DrawingViewContextMenuNdAreaTemplateSelector : DataTemplateSelector
    {
        #region Overrides of DataTemplateSelector

        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Only drawing view models get a view-specific menu; any other item, or a state kind
            // not listed below, falls through to the base selector.
            if (item is DrawingViewViewModelBase drawingViewViewModelBase)
            {
                // Pattern element state is tested first so it wins over the expanded and technic
                // checks that follow.
                if (drawingViewViewModelBase.StateData.StateKind == State.StateKind.PatternElement)
                {
                    return PatternElementViewNdAreaContextMenuTemplate;
                }

                var stateKind = drawingViewViewModelBase.StateData.StateKind;
                // The expanded and partial expanded states share the expanded view menu; the design
                // view takes its nd-area menu from DesignViewContextMenuDataTemplateSelector.
                if (stateKind == State.StateKind.Expanded || stateKind == State.StateKind.PartialExpanded)
                {
                    return ExpandedViewNdAreaContextMenuTemplate;
                }

                if (drawingViewViewModelBase.StateData.StateKind == State.StateKind.Technic)
                {
                    return TechnicViewNdAreaContextMenuTemplate;
                }
            }

            // The base DataTemplateSelector is reached for unknown items and unmatched state
            // kinds, so the context menu gets no template from this selector.
            return base.SelectTemplate(item, container);
        }

        #endregion

        #region Public Properties

        public DataTemplate PatternElementViewNdAreaContextMenuTemplate { get; set; }

        public DataTemplate ExpandedViewNdAreaContextMenuTemplate { get; set; }

        public DataTemplate TechnicViewNdAreaContextMenuTemplate { get; set; }

        #endregion
    }
}
