/*
 * Describes one order for data binding. Editable name, description, sort index and recolor options
 * sit beside the IOrderData record and its single patterns, held both as view models and as data.
 * Table references are paired with table view models for Yc, track, plating and multi-system data.
 * Changes surface through Changed with an OrderDataProperties payload.
 */
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YarnFeeding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcTrackRef;
using JetBrains.Annotations;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

public interface IOrderDataViewModel : IRepositoryItem, IRepositoryBindingBase, INotifyPropertyChanged, IDocumentContentInformation
{
    /// <summary>
    /// NotNull is a contract for static analysis: implementations must not return null, and callers
    /// may use the value without a check.
    /// </summary>
    [NotNull]
    string Description { get; set; }

    [NotNull]
    string Name { get; set; }
    string DisplayName { get; }
    Validator NameValidation { get; }
    IOrderData OrderData { get; }
    /// <summary>
    /// CanBeNull: an order may have no recolor state, so readers must check first.
    /// RecolorSlimStateViewModel below carries the same annotation.
    /// </summary>
    [CanBeNull]
    IRecolorSlimStateData RecolorSlimState { get; }
    /// <summary>
    /// Bound lists can follow additions and removals here but cannot change the collection.
    /// SinglePatterns gives ISinglePatternData items instead of view models.
    /// </summary>
    ReadOnlyObservableCollection<ISinglePatternDataViewModel> SinglePatternCollection { get; }
    IEnumerable<ISinglePatternData> SinglePatterns { get; }
    ushort SortIndex { get; set; }
    bool IsRecolorSecureYarnInsertion { get; set; }
    FancyStitchMode RecolorFancyMode { get; set; }
    [NotNull]
    ITableRefMultiSystemYarnCarrier TableMultiSystemYarnCarrier { get; }
    ITableMultiSystemYarnCarrierViewModel TableMultiSystemYarnCarrierViewModel { get; }
    [NotNull]
    ITableRefPlatingYarnCarrier TablePlatingYarnCarrier { get; }
    ITablePlatingYarnCarrierViewModel TablePlatingYarnCarrierViewModel { get; }
    [NotNull]
    ITableRefYc TableYc { get; }
    ITableRefYcTrack TableYcTrack { get; }
    ITableYcViewModel TableYcViewModel { get; }
    ITableFournisseurGroupViewModel TableFournisseurGroupViewModel { get; }
    ITableYcTrackViewModel TableYcTrackViewModel { get; }
    ITableYarnFeedingViewModel TableYarnFeedingViewModel { get; }
    IPatternCollectionViewModel PatternCollectionViewModel { get; }

    /// <summary>
    /// The new modifier hides a Key member inherited from a base interface and exposes it as Key16.
    /// Code that holds a base interface reference still sees the inherited member.
    /// </summary>
    new Key16 Key { get; }
    Guid Id { get; set; }
    bool IsYcViewOpen { get; }
    [CanBeNull]
    IRecolorSlimStateViewModel RecolorSlimStateViewModel { get; }

    /// <summary>
    /// Separate from PropertyChanged: it carries an OrderDataProperties value instead of a
    /// property-name string.
    /// </summary>
    event EventHandler<EventArgs<OrderDataProperties>>? Changed;
}
