/*
 * Gets and sets a docking layout as an XmlDockSiteLayout, and raises events that ask listeners to
 * save or reload it.
 */
using ActiproSoftware.Windows.Controls.Docking.Serialization;

namespace Phx.Components.ViewModelFactory.Option.ViewOption
{
    public interface IDocumentWindowLayoutStorageProvider
    {
        XmlDockSiteLayout GetDockSiteLayout();

        void SetLayout(XmlDockSiteLayout layout);

        event System.EventHandler RequestSaveLayout;
        event System.EventHandler RequestReloadLayout;
    }
}
