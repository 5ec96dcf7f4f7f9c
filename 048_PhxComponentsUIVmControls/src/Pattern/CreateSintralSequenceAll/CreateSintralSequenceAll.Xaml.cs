using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Pattern.CreateSintralSequenceAll
{
  /// <summary>
  /// Provdes a user control, which starts and controls the process of the creation of sequence setup sintral
  /// </summary>
  public partial class CreateSintralSequenceAllUI : UserControl
  {

    #region Constructors (1)

    /// <summary>
    /// Initializes a new instance of the <see cref="CreateSintralSequenceAllUI" /> class.
    /// </summary>
    public CreateSintralSequenceAllUI()
    {
      // Loads the XAML layout of the control.
      this.InitializeComponent();
    }
    #endregion Constructors
  }
}
