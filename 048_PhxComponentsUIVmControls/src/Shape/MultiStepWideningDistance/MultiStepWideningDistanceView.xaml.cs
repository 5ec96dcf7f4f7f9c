using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Shape.MultiStepWideningDistance
{
    public partial class MultiStepWideningDistanceView : UserControlBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiStepWideningDistanceView" /> class.
        /// </summary>
        public MultiStepWideningDistanceView()
        {
            // Creates the DataGridControl declared in the XAML.
            this.InitializeComponent();
        }

        #endregion
    }
}
