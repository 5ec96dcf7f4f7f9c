using Lanvemex;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Controls
{
    /// <summary>
    /// Just a normal <see cref="ComboBox"/>, but with more view logic.
    /// It handles the drop-down that was needed for the <see cref="DataGridComboBoxColumn"/>. 
    /// </summary>
    public class DataGridComboBox : ComboBox
    {
        #region Constructors (1)

        static DataGridComboBox()
        {
            // Points the default style lookup at a style keyed by this type instead of the plain
            // ComboBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridComboBox), new FrameworkPropertyMetadata(typeof(DataGridComboBox)));
        }

        #endregion Constructors (1)

        #region Properties (1)

        /// <summary>
        /// Only stored here; nothing in this class reads it, so any effect comes from styles or
        /// bindings.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        #endregion Properties (1)

        #region Fields (1)

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(DataGridComboBox),
                new FrameworkPropertyMetadata(false));

        #endregion Fields (1)
    }
}
