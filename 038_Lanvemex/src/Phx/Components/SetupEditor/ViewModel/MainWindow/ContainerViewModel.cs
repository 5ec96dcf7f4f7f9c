/*
 * Holds the icon, text resource key and tooltip for one ribbon tab button, and turns that key into
 * the shown name through the inherited Translation lookup. Each setter first compares with the
 * current value, so bound controls are notified only when a value really changes.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.SetupEditor.ViewModel.MainWindow
{
    /// <summary>Viewmodel des Ribbonbuttons für das Tab-Modellcontainer</summary>
    public class ContainerViewModel : BindingBase
    {
        #region Eigenschaften

        private string textResource;

        private string tooltip;

        private string iconResource;

        /// <summary>Das Icon des Tabs in Ribbion - UI</summary>
        public string IconResource
        {
            get
            {
                return iconResource;
            }

            set
            {
                // The check reads through the getter, so assigning an equal string again leaves
                // the field alone and raises no notification.
                if (IconResource != value)
                {
                    iconResource = value;
                    OnAutoPropertyChanged(nameof(IconResource));
                }
            }
        }

        /// <summary>Der Name des Tabs in Ribbion - UI</summary>
        public string Name
        {
            get
            {
                // There is no backing field here, so the current TextResource key is looked up in
                // Translation on every read.
                return Translation[TextResource].ToString();
            }
        }

        /// <summary>Der Info-Text des Tabs</summary>
        public string TextResource
        {
            get
            {
                return textResource;
            }

            set
            {
                if (TextResource != value)
                {
                    textResource = value;
                    OnAutoPropertyChanged(nameof(TextResource));
                }
            }
        }

        /// <summary>Der Tooltip des Tabs in Ribbion - UI</summary>
        public string Tooltip
        {
            get
            {
                return tooltip;
            }

            set
            {
                if (Tooltip != value)
                {
                    tooltip = value;
                    OnAutoPropertyChanged(nameof(Tooltip));
                }
            }
        }

        #endregion
    }
}
