namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl
{
  using Phx.Components.Data.PatternData.Machine;
  using Phx.Components.Data.PatternData.State;
  using Phx.Components.UI.BasicControls.BaseClasses;

  /// <summary>
  /// Interaction logic for MachineCamModificationsView.xaml
  /// </summary>
  public partial class MachineCamModificationsView : UserControlBase
  {
    ///<summary>
    /// Initializes a new instance of the <see cref="MachineCamModificationsView"/> class.
    ///</summary>
    public MachineCamModificationsView()
    {
      this.InitializeComponent();
    }
  }

  /// <summary>
  /// Summary description for CamModificationInfo.
  /// </summary>
  public struct CamModificationInfo
  {
    /// <summary> Gets or sets the knitting system. </summary>
    /// <value> The knitting system. </value>
    public IControlDataEnums.KnittingSystem KnittingSystem
    {
      // Says which knitting system the changed modification belongs to.
      get;
      set;
    }

    /// <summary> Gets or sets cam modification operated by this info. </summary>
    /// <value> The cam modification. </value>
    public CamModification CamModification
    {
      get;
      set;
    }

    /// <summary> Gets or sets the needle bed on which the cam modification is changed. </summary>
    /// <value> The needle bed. </value>
    public IControlDataEnums.NeedleBed NeedleBed
    {
      // Filled in by CamModificationStateViewModel before the info is passed to its parent, so
      // readers above it get the bed.
      get;
      set;
    }

    /// <summary> Gets or sets the carriage direction wich cam modification is changed. </summary>
    /// <value> The carriage direction. </value>
    public CarriageDirection CarriageDirection
    {
      // Left or Right, matching the direction item that raised the change.
      get;
      set;
    }

    /// <summary> Gets or sets a value indicating whether the cam modification in this info is activ. </summary>
    /// <value>
    ///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
    /// </value>
    public bool IsActive
    {
      // The new state after the change, not the state before it.
      get;
      set;
    }
  }
}
