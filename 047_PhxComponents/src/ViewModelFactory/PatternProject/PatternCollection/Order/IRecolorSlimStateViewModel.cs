/*
 * Wraps an IRecolorSlimStateData record for binding and tracks whether it is out of date.
 * IsOutOfDate is read-only, ResetOutOfDate is the method offered to clear it, and OutOfDateChanged
 * carries a bool. Reload is a separate signal with plain EventArgs. The interface links to an
 * IOrderDataViewModel and exposes the same three table view model types as that interface.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using JetBrains.Annotations;
using System.ComponentModel;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

public interface IRecolorSlimStateViewModel : IRepositoryItem, IRepositoryBindingBase, INotifyPropertyChanged
{
    event EventHandler<EventArgs<bool>>? OutOfDateChanged;
    event EventHandler<System.EventArgs>? Reload;
    bool IsOutOfDate { get; }
    void ResetOutOfDate();
    IOrderDataViewModel OrderDataViewModel { get; }
    /// <summary>
    /// Unlike IOrderDataViewModel.RecolorSlimState, which is annotated CanBeNull, this one is
    /// annotated NotNull, so callers need no null check.
    /// </summary>
    [NotNull]
    IRecolorSlimStateData RecolorSlimState { get; }
    RecolorSlimStateInformation StateInformation { get; }
    ITableMultiSystemYarnCarrierViewModel TableMultiSystemYarnCarrierViewModel { get; }
    ITablePlatingYarnCarrierViewModel TablePlatingYarnCarrierViewModel { get; }
    ITableYcViewModel TableYcViewModel { get; }
}
