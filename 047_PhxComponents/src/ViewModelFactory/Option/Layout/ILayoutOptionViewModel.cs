/*
 * Wraps one layout configuration model, loaded and saved per main window type, with a layout
 * reset.
 */
using Phx.Components.UI.BasicControls.Enums;

namespace Phx.Components.ViewModelFactory.Option.Layout
{
    public interface ILayoutOptionViewModel
    {
        ILayoutConfigurationViewModel ConfigurationViewModel { get; }

        void LoadConfiguration(MainWindowType mainWindowType);
        void SaveConfiguration(MainWindowType mainWindowType);
        void ResetLayout();
    }
}
