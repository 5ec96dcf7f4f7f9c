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
                // Pattern element state is tested first so it wins over the design and technic
                // checks that follow.
                if (drawingViewViewModelBase.StateData.StateKind == State.StateKind.PatternElement)
                {
                    return PatternElementViewNdAreaContextMenuTemplate;
                }

                var stateKind = drawingViewViewModelBase.StateData.StateKind;
                // Design and DesignReact share the expanded view menu; there is no separate design
                // view template here.
                if (stateKind == State.StateKind.Design || false /* stateKind == State.StateKind.DesignReact (other version) */)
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
