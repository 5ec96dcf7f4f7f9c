/*
 * Picks the data template for each top-level statistics container. It tests the item's runtime
 * type against the eleven container view model types in turn and returns the matching template
 * property. The first matching test wins, and an item of any other type, including null, gets
 * null. Each template is supplied through its public property, so a property left unset yields
 * null for its container type.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.TemplateSelector
{
    public class MainContainerItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TakeDownDataTemplate { get; set; }
        public DataTemplate StitchLengthDataTemplate { get; set; }
        public DataTemplate YarnCarrierDataTemplate { get; set; }
        public DataTemplate CarriageSpeedDataTemplate { get; set; }
        public DataTemplate RackingDataTemplate { get; set; }
        public DataTemplate ColorArrangementDataTemplate { get; set; }
        public DataTemplate NeedleDataDataTemplate { get; set; }
        public DataTemplate ModuleArrangementDataTemplate { get; set; }
        public DataTemplate CycleDataTemplate { get; set; }
        public DataTemplate PresserFootDataTemplate { get; set; }
        public DataTemplate FournisseurDataTemplate { get; set; }


        /// <summary>
        /// Adding a new container type needs both a template property and a matching is-test here;
        /// without the test, its items get no template from this selector.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is StitchLengthContainerViewModel)
            {
                return StitchLengthDataTemplate;
            }

            if (item is TakeDownContainerViewModel)
            {
                return TakeDownDataTemplate;
            }

            if (item is YarnCarrierContainerViewModel)
            {
                return YarnCarrierDataTemplate;
            }

            if (item is CarriageSpeedContainerViewModel)
            {
                return CarriageSpeedDataTemplate;
            }

            if (item is RackingContainerViewModel)
            {
                return RackingDataTemplate;
            }

            if (item is ColorArrangementContainerViewModel)
            {
                return ColorArrangementDataTemplate;
            }

            if (item is NeedleDataContainerViewModel)
            {
                return NeedleDataDataTemplate;
            }

            if (item is ModuleArrangementContainerViewModel)
            {
                return ModuleArrangementDataTemplate;
            }

            if (item is CycleContainerViewModel)
            {
                return CycleDataTemplate;
            }

            if (item is PresserFootContainerViewModel)
            {
                return PresserFootDataTemplate;
            }

            if (item is FournisseurContainerViewModel)
            {
                return FournisseurDataTemplate;
            }

            // A null result means this selector chooses no template, which matches what WPF's base
            // selector returns.
            return null;
        }
    }
}
