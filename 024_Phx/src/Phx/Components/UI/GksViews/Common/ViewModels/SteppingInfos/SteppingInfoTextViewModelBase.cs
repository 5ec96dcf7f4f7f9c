/*
 * Adds a change-notifying Text property on top of the positioning base, which subclasses fill in
 * their Refresh implementation; Cleanup clears the text before running the base cleanup.
 */
namespace Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos;

using System.Windows;

using SingleShape;

public abstract class SteppingInfoTextViewModelBase : SteppingInfoItemsPositionBaseViewModel
{
  private string text = default!;

  protected SteppingInfoTextViewModelBase(GksSingleShapeViewModel gksSingleShapeViewModel, Point defaultDataPositionInCm)
    : base(gksSingleShapeViewModel, defaultDataPositionInCm)
  {
  }

  public string Text
  {
    get => this.text;
    set
    {
      // Setting the same string again raises no property-change notification.
      if (this.text == value) return;
      this.text = value;
      this.OnAutoPropertyChanged(nameof(this.Text));
    }
  }

  public abstract void Refresh();

  internal override void Cleanup()
  {
    this.text = null!;
    base.Cleanup();
  }
}
