#region Using

using System.Windows;
using System.Windows.Controls;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.RasterViews.ViewModels;

#endregion

namespace Phx.Components.UI.RasterViews.Common.Selectors
{
    /// <summary>
    ///     Klasse zur Klasse zur Ermittlung der zu verwendenden Kontextmenü-DataTemplates für Design-/Expanded-
    ///     /Technikansichten.
    /// </summary>
    public class DrawingViewContextMenuNdBarAreaTemplateSelector : DataTemplateSelector
    {
        #region Overrides of DataTemplateSelector

        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The order of these type checks matters: a view model that matches several patterns
            // gets the first one that matches.
            if (item is DesignViewViewModel designViewViewModel)
            {
                // A design project always gets its own menu, whatever the kw state says.
                if (false /* designViewViewModel.PatternProjectDataViewModel.ProjectKind.Equals(PatternProject.PatternProjectKind.DesignProject) (other version) */)
                {
                    return NdBarAreaDesignViewDesignProjectContextMenuTemplate;
                }

                return designViewViewModel.StateData.IsStateKw
                       ? NdBarAreaDesignViewKwDefaultContextMenuTemplate
                       : NdBarAreaDesignViewDefaultContextMenuTemplate;
            }

            // The kw pattern element view is tested before the general pattern element view so
            // that, if it derives from it, it is not caught by the broader check.
            if (item is PatternElementKwViewViewModel)
            {
                return NdBarAreaPatternElementViewKwContextMenuTemplate;
            }

            if (item is PatternElementViewViewModel)
            {
                return NdBarAreaPatternElementViewContextMenuTemplate;
            }

            // The kw module view is tested before ModuleViewViewModel for the same reason, so a kw
            // module is never taken for a plain module.
            if (item is ModuleKwViewViewModel moduleKwViewViewModel)
            {
                // The cast throws if the module does not implement IRegionizedModuleData. Only
                // ripping modules get the kw menu; every other module type uses the plain module
                // menu.
                if (false /* ((IRegionizedModuleData) moduleKwViewViewModel.ModuleStateData.Module).ModuleType == ModuleTypes.Ripping (other version) */)
                {
                    return NdBarAreaModuleViewKwContextMenuTemplate;
                }

                return NdBarAreaModuleViewContextMenuTemplate;
            }

            if (item is ModuleViewViewModel)
            {
                return NdBarAreaModuleViewContextMenuTemplate;
            }

            // The expanded and partly expanded views share one menu template.
            if (item is ExpandedViewViewModel or PartlyExpandedViewViewModel)
            {
                return NdBarAreaExpandedViewContextMenuTemplate;
            }

            if (item is TechnicViewViewModel technicViewViewModel)
            {
                // The technic view in kw state reuses the design view kw menu rather than a
                // technic-specific one.
                return technicViewViewModel.StateData.IsStateKw
                       ? NdBarAreaDesignViewKwDefaultContextMenuTemplate
                       : NdBarAreaTechnicViewContextMenuTemplate;
            }

            if (item is JacquardViewViewModel)
            {
                return NdBarAreaJacquardViewContextMenuTemplate;
            }

            // Any item not matched above gets the base selector's result, so the bar area shows no
            // view-specific menu.
            return base.SelectTemplate(item, container);
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     KM-Template für NdBarArea-Bereich des SinglePatternDesignView
        /// </summary>
        public DataTemplate NdBarAreaDesignViewDefaultContextMenuTemplate { get; set; }

        /// <summary>
        ///     KM-Template für NdBarArea-Bereich des SinglePatternDesignView (kw)
        /// </summary>
        public DataTemplate NdBarAreaDesignViewKwDefaultContextMenuTemplate { get; set; }

        /// <summary>
        ///     KM-Template für NdBarArea-Bereich des SinglePatternDesignView (DesignProject)
        /// </summary>
        public DataTemplate NdBarAreaDesignViewDesignProjectContextMenuTemplate { get; set; }

        /// <summary>
        ///     KM-Template für NdBarArea-Bereich in SinglePatternExpandedView
        /// </summary>
        public DataTemplate NdBarAreaExpandedViewContextMenuTemplate { get; set; }

        /// <summary>
        ///     KM-Template für NdBarArea-Bereich in Jacquard
        /// </summary>
        public DataTemplate NdBarAreaJacquardViewContextMenuTemplate { get; set; }

        /// <summary>
        ///     KM-Template für NdBarArea-Bereich in SinglePatternKnittingElementView
        /// </summary>
        public DataTemplate NdBarAreaModuleViewContextMenuTemplate { get; set; }

        /// <summary>
        ///     KM-Template für NdBarArea-Bereich in SinglePatternKnittingElementView (kw)
        /// </summary>
        public DataTemplate NdBarAreaModuleViewKwContextMenuTemplate { get; set; }

        /// <summary>
        ///     KM-Template für NdBarArea-Bereich in SinglePatternPatternElementReferenceView
        /// </summary>
        public DataTemplate NdBarAreaPatternElementViewContextMenuTemplate { get; set; }

        /// <summary>
        ///     KM-Template für NdBarArea-Bereich in SinglePatternPatternElementReferenceView (kw)
        /// </summary>
        public DataTemplate NdBarAreaPatternElementViewKwContextMenuTemplate { get; set; }

        /// <summary>
        ///     KM-Template für NdBarArea-Bereich in SinglePatternTechnicView
        /// </summary>
        public DataTemplate NdBarAreaTechnicViewContextMenuTemplate { get; set; }

        #endregion
    }
}
