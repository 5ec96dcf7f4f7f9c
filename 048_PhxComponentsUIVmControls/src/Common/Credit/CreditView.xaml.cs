using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.Credit;

/// <summary>
///     This control shows the credits.
/// </summary>
public partial class CreditView : UserControlBase
{
    #region Constructors and Destructors

    /// <summary>
    ///     Initializes a new instance of the <see cref="CreditView" /> class.
    /// </summary>
    public CreditView()
    {
        // This view has no code of its own beyond loading its XAML.
        this.InitializeComponent();
    }

    #endregion
}
