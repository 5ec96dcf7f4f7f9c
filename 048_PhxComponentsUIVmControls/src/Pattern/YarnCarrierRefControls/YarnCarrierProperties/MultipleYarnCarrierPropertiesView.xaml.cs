using System.Windows.Markup;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.YarnCarrierProperties
{
    public partial class MultipleYarnCarrierPropertiesView : UserControlBase
    {
        #region public MultipleYarnCarrierPropertiesView()

        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleYarnCarrierPropertiesView"/> class.
        /// </summary>
        public MultipleYarnCarrierPropertiesView()
        {
            // Loads the XAML layout; the view has no code of its own beyond this.
            this.InitializeComponent();
        }

        #endregion
    }
}
