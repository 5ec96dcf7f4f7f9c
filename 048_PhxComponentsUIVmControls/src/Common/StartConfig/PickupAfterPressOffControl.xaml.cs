/*
 * Exposes five dependency properties for a pickup-after-press-off setting: a translation
 * dictionary, a two-way usage flag, enable and visible flags, and a knitting action selector view
 * model. The constructor points the inner LayoutGrid's DataContext at the control itself, so
 * bindings inside the grid read these properties. A host sets or binds the properties on the
 * control, and the grid's bindings then follow their changes. The control holds no other state,
 * and each property wrapper only forwards to GetValue or SetValue.
 */
#region

using System.Windows;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;

#endregion

namespace Phx.Components.UI.VmControls.Common.StartConfig
{

  /// <summary>
  ///   Interaction logic for PickupAfterPressOffControl.xaml
  /// </summary>
  public partial class PickupAfterPressOffControl
  {

    /// <summary>
    /// Defaults to null, so any binding inside the grid that reads from Translation finds nothing
    /// until a host supplies a dictionary.
    /// </summary>
    public static readonly DependencyProperty TranslationProperty = DependencyProperty.Register(nameof(Translation), typeof(TranslationDictionary),
      typeof(PickupAfterPressOffControl), new PropertyMetadata(null));

    /// <summary>
    /// BindsTwoWayByDefault makes a binding without an explicit Mode write changes back to its
    /// source, so a toggle inside the control updates the host's value; the default is false.
    /// </summary>
    public static readonly DependencyProperty UsePickupAfterPressOffProperty = DependencyProperty.Register(nameof(UsePickupAfterPressOff),
      typeof(bool), typeof(PickupAfterPressOffControl),
      new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    /// Defaults to false and binds one-way unless the binding requests otherwise.
    /// </summary>
    public static readonly DependencyProperty IsPickupAfterPressOffEnableProperty = DependencyProperty.Register(nameof(IsPickupAfterPressOffEnable),
      typeof(bool), typeof(PickupAfterPressOffControl), new PropertyMetadata(false));


    public static readonly DependencyProperty IsPickupAfterPressOffVisibleProperty = DependencyProperty.Register(nameof(IsPickupAfterPressOffVisible),
      typeof(bool), typeof(PickupAfterPressOffControl), new PropertyMetadata(false));

    /// <summary>
    /// Defaults to null, so anything bound to it inside the grid stays empty until a host assigns a
    /// view model.
    /// </summary>
    public static readonly DependencyProperty PickupAfterPressOffKnittingActionSelectorViewModelProperty = DependencyProperty.Register(
      nameof(PickupAfterPressOffKnittingActionSelectorViewModel), typeof(KnittingActionSelectorViewModel), typeof(PickupAfterPressOffControl),
      new PropertyMetadata(null));

    public PickupAfterPressOffControl()
    {
      InitializeComponent();
      // Only the grid, not the control, gets this DataContext, so the control keeps its inherited
      // DataContext and a host's bindings on these properties still resolve against the host. This
      // must follow InitializeComponent because LayoutGrid is created there.
      LayoutGrid.DataContext = this;
    }

    public bool IsPickupAfterPressOffEnable
    {
      get => (bool)GetValue(IsPickupAfterPressOffEnableProperty);
      set => SetValue(IsPickupAfterPressOffEnableProperty, value);
    }

    public bool IsPickupAfterPressOffVisible
    {
      get => (bool)GetValue(IsPickupAfterPressOffVisibleProperty);
      set => SetValue(IsPickupAfterPressOffVisibleProperty, value);
    }

    public KnittingActionSelectorViewModel PickupAfterPressOffKnittingActionSelectorViewModel
    {
      get => (KnittingActionSelectorViewModel)GetValue(PickupAfterPressOffKnittingActionSelectorViewModelProperty);
      set => SetValue(PickupAfterPressOffKnittingActionSelectorViewModelProperty, value);
    }

    /// <summary>
    ///   Gets or sets the translation.
    /// </summary>
    public TranslationDictionary Translation
    {
      get => (TranslationDictionary)GetValue(TranslationProperty);
      set => SetValue(TranslationProperty, value);
    }

    public bool UsePickupAfterPressOff
    {
      get => (bool)GetValue(UsePickupAfterPressOffProperty);
      set => SetValue(UsePickupAfterPressOffProperty, value);
    }
  }
}
