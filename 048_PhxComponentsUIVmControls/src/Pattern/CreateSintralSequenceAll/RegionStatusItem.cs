using ActiproSoftware.Windows.Controls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.VmControls.Pattern.CreateSintralSequenceAll;

/// <summary>
/// Progress row of one single pattern in the batch run.
/// </summary>
public class RegionStatusItem : BindingBase
{
  private RegionStatusItem.ProgressStatus status;

  private int currentPercent;

  public RegionStatusItem(
    string name,
    byte[] image,
    ISinglePatternDataViewModel singlePatternDataViewModel)
  {
    this.Name = name;
    this.Image = image;
    this.SinglePatternDataViewModel = singlePatternDataViewModel;
    // New rows start waiting, shown as paused.
    this.Status = RegionStatusItem.ProgressStatus.Waiting;
  }

  /// <summary>Gets the image.</summary>
  public byte[] Image { get; }

  /// <summary>Gets the name.</summary>
  public string Name { get; }

  /// <summary>Gets or sets the is valid.</summary>
  public bool IsValid { get; set; }

  /// <summary>Gets the single pattern data viewmodel.</summary>
  public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

  /// <summary>The process status.</summary>
  public RegionStatusItem.ProgressStatus Status
  {
    get => this.status;
    set
    {
      if (this.status == value)
        return;
      this.status = value;
      this.OnAutoPropertyChanged();
      // CurrentState derives from Status, so it is announced along with it.
      this.OnPropertyChanged<OperationState>((System.Linq.Expressions.Expression<Func<OperationState>>) (() => this.CurrentState));
    }
  }

  /// <summary>The current percentage value.</summary>
  public int CurrentPercent
  {
    get => this.currentPercent;
    set
    {
      if (this.currentPercent == value)
        return;
      this.currentPercent = value;
      this.OnAutoPropertyChanged();
    }
  }

  /// <summary>Gets the current operation state.</summary>
  public OperationState CurrentState
  {
    get
    {
      switch (this.status)
      {
        case RegionStatusItem.ProgressStatus.Failed:
          return OperationState.Error;
        case RegionStatusItem.ProgressStatus.Waiting:
          return OperationState.Paused;
        default:
          // InProgress and Completed both map to the normal state.
          return OperationState.Normal;
      }
    }
  }

  /// <summary>an enum for Pattern creation status.</summary>
  public enum ProgressStatus
  {
    /// <summary>The waiting for execution</summary>
    Waiting = 0,
    /// <summary>The region is processed.</summary>
    InProgress = 1,
    /// <summary>The process failed.</summary>
    Failed = 2,
    /// <summary>The process has completed.</summary>
    Completed = 3,
  }
}
