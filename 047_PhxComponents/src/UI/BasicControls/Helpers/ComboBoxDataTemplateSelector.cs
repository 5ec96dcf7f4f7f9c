/*
 * Chooses between two templates for the same item by where it is shown. If
 * VisualHelperClass.FindAncestor finds a ComboBox above the container, the selected-item template
 * is used; otherwise the drop-down template is used.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.BasicControls.Helpers {
    public class ComboBoxDataTemplateSelector : DataTemplateSelector {
        #region Data

        #endregion

        #region Events, Delegates and Callbacks

        #endregion

        #region Commands

        #endregion

        #region Properties

        public DataTemplate DropDownItemDataTemplate { get; set; }
        public DataTemplate SelectedItemDataTemplate { get; set; }

        #endregion

        #region Overrides of DataTemplateSelector

        /// <summary>
        /// The item itself is never inspected. A template property that was never set is null, and
        /// SelectTemplate then returns null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (VisualHelperClass.FindAncestor<ComboBox>(container) !=
                null)
                return SelectedItemDataTemplate;
            return DropDownItemDataTemplate;
        }

        #endregion

        #region Constructors and Destructor

        #endregion

        #region Methods

        #endregion
    }
}
