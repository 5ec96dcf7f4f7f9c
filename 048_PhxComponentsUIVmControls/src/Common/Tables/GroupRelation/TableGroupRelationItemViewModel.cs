/*
 * A view model for one row of a table that links a yc key to a fournisseur group, a fournisseur
 * model and a comment, all read from a YcFournisseurGroupAssignement record. The getters read that
 * record, or find the related view models in the parent's pattern collection. They look first by
 * the record's Order, then by its SinglePattern's Order, and otherwise use the first order in the
 * collection. Each setter skips unchanged values and sends the change through IFournisseur with
 * the project data, the yc key and the owning order. Most setters then call
 * ParentViewModel.UpdateTableAfterChange. The constructor subscribes to the machine feed wheel's
 * DataChanged event and Cleanup unsubscribes, so Cleanup must run when the row is discarded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.DummyViewModels;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef;

namespace Phx.Components.UI.VmControls.Common.Tables.GroupRelation;

public class TableGroupRelationItemViewModel : ViewModelBase, ICleanup
{
    /// <summary>
    /// Held as an ObservableCollection and handed out as this same instance by
    /// PossibleFournisseurModels, so a Clear on it reaches a bound list without rebinding.
    /// </summary>
    private readonly IList<FournisseurModel> possibleFournisseurModels = new System.Collections.ObjectModel.ObservableCollection<FournisseurModel>();

    /// <summary>
    /// The IFournisseur business service is resolved once from DependencyInjectionFactory, and
    /// every setter below uses that instance.
    /// </summary>
    public TableGroupRelationItemViewModel(TableGroupRelationViewModel parentViewModel, YcFournisseurGroupAssignement ycFournisseurGroupAssignement)
    {
        this.ParentViewModel = parentViewModel;
        this.YcFournisseurGroupAssignement = ycFournisseurGroupAssignement;
        this.FournisseurBusiness = DependencyInjectionFactory.GetInstance<IFournisseur>();

        // The event subscription exists only when a pattern collection is present, and Cleanup
        // checks the same condition before it unsubscribes.
        if (this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
        {
            // set the possible fournisseur models selections after change of the machine's FeedWheel to BCFs
            this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel
                .DataChanged += this.OnFeedWheelOnDataChanged;

            // the selectable fournisseurModels depend on the machines feeding systems/solutions
            if (true /* other version: this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.MagazineViewer */ &&
                true /* other version: this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel
                    .GetCurrentActiveFeedWheelType() != FeedWheelType.XFeed */)
            {
                // this.possibleFournisseurModels.Add(FournisseurModel.Default); (other version)
                // this.possibleFournisseurModels.Add(FournisseurModel.PolishTambourine); (other version)
                if (false /* other version: this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel
                        .GetCurrentActiveFeedWheelType() == FeedWheelType.Genius */)
                {
                    // this.possibleFournisseurModels.Add(FournisseurModel.MultipleInSerie); (other version)
                }
            }
            else if (true /* other version: this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.XFeed */)
            {
                // this.possibleFournisseurModels.Add(FournisseurModel.BCFMagazin); (other version)
            }
            else
            {
                // this.possibleFournisseurModels.Add(FournisseurModel.CompactXFeed); (other version)
            }
        }
    }

    public TableGroupRelationViewModel ParentViewModel { get; }

    public YcFournisseurGroupAssignement YcFournisseurGroupAssignement { get; }

    public IFournisseur FournisseurBusiness { get; }

    /// <summary>
    /// Returns null when there is no pattern collection or no yc item with the record's YcKey.
    /// </summary>
    public ITableItemYcViewModel? TableItemYcViewModel
    {
        get
        {
            if (this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
            {
                // First throws InvalidOperationException if no order in the collection has the
                // record's order key, whereas a missing yc only gives null.
                if (this.YcFournisseurGroupAssignement.Order is not null)
                {
                    // find the order with that yc
                    return this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.First(x => x.Key.Key == this.YcFournisseurGroupAssignement.Order.Key.Key)
                        .TableYcViewModel.Items.FirstOrDefault(x => x.Key.Key == this.YcFournisseurGroupAssignement.YcKey.Key);
                }

                if (this.YcFournisseurGroupAssignement.SinglePattern is not null)
                {
                    // find the order from which the single pattern is from with that yc
                    return this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection
                        .First(x => x.Key.Key == this.YcFournisseurGroupAssignement.SinglePattern.Order.Key.Key).TableYcViewModel.Items
                        .FirstOrDefault(x => x.Key.Key == this.YcFournisseurGroupAssignement.YcKey.Key);
                }

                // A record with neither Order nor SinglePattern falls back to the first order. An
                // empty collection, or a first order without the yc, gives null.
                if (this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.FirstOrDefault() is IOrderDataViewModel orderViewModel)
                {
                    ITableItemYcViewModel? tableItemYcViewModel =
                        orderViewModel.TableYcViewModel.Items.FirstOrDefault(x => x.Key.Key == this.YcFournisseurGroupAssignement.YcKey.Key);

                    if (tableItemYcViewModel is not null)
                    {
                        return tableItemYcViewModel; // this might be a Wester's Pattern
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Non-null only when the record has a SinglePattern, a pattern collection exists and
    /// GetSinglePatternViewModel finds a matching view model.
    /// </summary>
    public ISinglePatternDataViewModel? SinglePatternDataViewModel
    {
        get
        {
            if (this.YcFournisseurGroupAssignement.SinglePattern is not null && this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
            {
                if (this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(this.YcFournisseurGroupAssignement.SinglePattern) is
                    { } relatedSinglePatternViewModel)
                {
                    return relatedSinglePatternViewModel;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Only rows bound directly to an Order get a name. Rows bound to a single pattern get an empty
    /// string even though their pattern has an order. FirstOrDefault makes a missing order give an
    /// empty string instead of throwing.
    /// </summary>
    public string OrderName
    {
        get
        {
            if (this.YcFournisseurGroupAssignement.Order is not null && this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
            {
                if (this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.FirstOrDefault(x => x.Key.Key == this.YcFournisseurGroupAssignement.Order.Key.Key) is { } orderViewModel)
                {
                    return orderViewModel.DisplayName;
                }
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Holds no field of its own: the getter always reads FourniModel from the assignment record.
    /// </summary>
    public FournisseurModel SelectedFournisseurModel
    {
        get
        {
            return this.YcFournisseurGroupAssignement.FourniModel;
        }

        set
        {
            // An equal value returns early, so it causes no business call and no table refresh.
            if (this.SelectedFournisseurModel != value)
            {
                // The owning order is the single pattern's Order when the record has a
                // SinglePattern, otherwise the record's own Order.
                this.FournisseurBusiness.SetFournisseurModelForGroupRelation(
                    this.ParentViewModel.PatternProjectDataViewModel.PatternProjectData,
                    this.YcFournisseurGroupAssignement.YcKey,
                    this.YcFournisseurGroupAssignement.SinglePattern is null ? this.YcFournisseurGroupAssignement.Order : this.YcFournisseurGroupAssignement.SinglePattern.Order,
                    value);

                this.ParentViewModel.UpdateTableAfterChange();
            }
        }
    }

    public IList<FournisseurModel> PossibleFournisseurModels
    {
        get
        {
            return this.possibleFournisseurModels;
        }
    }

    /// <summary>
    /// The comment text is likewise read straight from the assignment record.
    /// </summary>
    public string Comment
    {
        get
        {
            return this.YcFournisseurGroupAssignement.Comment;
        }

        set
        {
            if (this.Comment != value)
            {
                // Unlike the other setters, the business call here needs a pattern collection, but
                // the table refresh below runs either way.
                if (this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
                {
                    this.FournisseurBusiness.SetFournisseurCommentForGroupRelation(
                        this.ParentViewModel.PatternProjectDataViewModel.PatternProjectData,
                        this.YcFournisseurGroupAssignement.YcKey,
                        this.YcFournisseurGroupAssignement.SinglePattern is null ? this.YcFournisseurGroupAssignement.Order : this.YcFournisseurGroupAssignement.SinglePattern.Order,
                        value);
                }

                this.ParentViewModel.UpdateTableAfterChange();
            }
        }
    }

    /// <summary>
    /// Two keys count as equal when their Key values match. Unlike the other setters, this one
    /// never refreshes the table itself, and SelectedTableItemFournisseurGroupViewModel does that
    /// after assigning it.
    /// </summary>
    public Key16 GroupKey
    {
        get
        {
            return this.YcFournisseurGroupAssignement.FournisseurGroupKey;
        }

        set
        {
            if (this.GroupKey.Key != value.Key)
            {
                // set the new group according to the group in the provided fournisseurGroupRef
                this.FournisseurBusiness.SetFournisseurGroupForGroupRelation(
                    this.ParentViewModel.PatternProjectDataViewModel.PatternProjectData,
                    this.YcFournisseurGroupAssignement.YcKey,
                    this.YcFournisseurGroupAssignement.SinglePattern is null ? this.YcFournisseurGroupAssignement.Order : this.YcFournisseurGroupAssignement.SinglePattern.Order,
                    value);
            }
        }
    }

    /// <summary>
    /// Finds the group item whose key matches the record's FournisseurGroupKey. It is null when
    /// there is no group list or no match.
    /// </summary>
    public ITableItemFournisseurGroupViewModel? SelectedTableItemFournisseurGroupViewModel
    {
        get
        {
            if (this.PossibleGroupsViewModels is not null)
            {
                return this.PossibleGroupsViewModels.FirstOrDefault(x => x.Key.Key == this.YcFournisseurGroupAssignement.FournisseurGroupKey.Key);
            }

            return null;
        }

        set
        {
            // Compared by reference. Assigning null is ignored.
            if (value is not null && this.SelectedTableItemFournisseurGroupViewModel != value)
            {
                this.GroupKey = value.Key;
                this.ParentViewModel.UpdateTableAfterChange();
            }
        }
    }

    /// <summary>
    /// Chooses the group table by the same order lookup as TableItemYcViewModel: the record's
    /// Order, then the single pattern's Order, then the first order. First throws when the named
    /// order is missing.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyObservableCollection<ITableItemFournisseurGroupViewModel>? PossibleGroupsViewModels
    {
        get
        {
            if (this.YcFournisseurGroupAssignement.Order is not null)
            {
                if (this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
                {
                    return this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection
                        .First(x => x.Key.Key == this.YcFournisseurGroupAssignement.Order.Key.Key).TableFournisseurGroupViewModel.Items;
                }
            }
            else if (this.YcFournisseurGroupAssignement.SinglePattern is not null)
            {
                if (this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
                {
                    return this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection
                        .First(x => x.Key.Key == this.YcFournisseurGroupAssignement.SinglePattern.Order.Key.Key).TableFournisseurGroupViewModel.Items;
                }
            }
            else
            {
                // WesterPattern
                if (this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
                {
                    // If the collection is empty, control falls through to the null return.
                    if (this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.FirstOrDefault() is IOrderDataViewModel firstOrder)
                    {
                        return firstOrder.TableFournisseurGroupViewModel.Items;
                    }
                }
            }

            return null;
        }
    }

    public override void OnLanguageChanged()
    {
        // update all bindings to store TranslationDictionary
        this.OnPropertyChanged(() => this.Translation);
        base.OnLanguageChanged();
    }

    /// <summary>
    /// Detaching the handler stops the feed wheel event from keeping this row reachable and from
    /// calling it after the row is gone.
    /// </summary>
    public override void Cleanup()
    {
        if (this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
        {
            this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel
                .DataChanged -= this.OnFeedWheelOnDataChanged;
        }

        base.Cleanup();
    }

    private void OnFeedWheelOnDataChanged(object? sender, System.EventArgs<FeedWheelProperties> e)
    {
        if (false /* other version: e.Argument is FeedWheelProperties.ActualFeedWheelType or FeedWheelProperties.GroupMagazineFaller or FeedWheelProperties.PolishFaller */)
        {
            if (false /* other version: this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() ==
                FeedWheelType.MagazineViewer */)
            {
                this.possibleFournisseurModels.Clear();
                // this.possibleFournisseurModels.Add(FournisseurModel.BCFMagazin); (other version)
            }
            else if (false /* other version: this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel
                         .GetCurrentActiveFeedWheelType() == FeedWheelType.XFeed */)
            {
                this.possibleFournisseurModels.Clear();
                // this.possibleFournisseurModels.Add(FournisseurModel.CompactXFeed); (other version)
            }
            else
            {
                this.possibleFournisseurModels.Clear();
                // this.possibleFournisseurModels.Add(FournisseurModel.Default); (other version)
                // this.possibleFournisseurModels.Add(FournisseurModel.PolishTambourine); (other version)
                if (false /* other version: this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel
                        .GetCurrentActiveFeedWheelType() == FeedWheelType.Genius */)
                {
                    // this.possibleFournisseurModels.Add(FournisseurModel.MultipleInSerie); (other version)
                }
            }
        }
    }
}
