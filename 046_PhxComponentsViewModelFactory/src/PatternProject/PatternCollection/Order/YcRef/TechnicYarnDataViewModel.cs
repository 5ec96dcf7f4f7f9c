/*
 * Exposes the technic-color entries assigned to one yarn carrier as bindable properties, by
 * filtering a shared technic-color table for entries whose AssignedYarnCarrierKey matches the
 * parent's YarnCarrierColorViewModel key. TableTechnicColor chooses that table again on each read,
 * from the recolor state, the order, the properties dialog or the machine data. The filtering
 * properties query the table on every read, while the two view model lists are cached. Per-item
 * change events become property-change notifications, cache resets and events forwarded to
 * subscribers and the parent. Setters write to all matching entries inside one transaction, and
 * Cleanup detaches the handlers and drops the caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Contracts;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

public class TechnicYarnDataViewModel : RepositoryBindingBase, ITechnicYarnDataViewModel
{
    /// <summary>
    /// Backs the ItemChanged event; ItemOnTableItemChanged fires it and Cleanup empties it.
    /// </summary>
    private readonly UiWeakEvent dataChangedUiWeakEvent = new UiWeakEvent();

    /// <summary>
    /// Cache for AssignedTechnicColorsViewModels; null means it is rebuilt on the next read.
    /// </summary>
    private List<ITableItemColorViewModel> assignedTechnicColorsViewModels;

    /// <summary>
    /// Cache for TechnicColorsPresetViewModels, reset together with the assigned cache when an
    /// entry's AssignedYarnCarrierKey changes.
    /// </summary>
    private List<ITableItemColorViewModel> technicColorsPresetViewModels;

    public TechnicYarnDataViewModel(TableItemYcViewModel parentViewModel)
    {
        this.ParentViewModel = parentViewModel;

        // ParentViewModel must be set first, because TableTechnicColor resolves through it.
        foreach (var tableItem in this.TableTechnicColor)
        {
            tableItem.TableItemChanged += this.ItemOnTableItemChanged;
        }

        // An empty table has no entries to subscribe to, so the view model waits for it to be
        // filled; TableTechnicColorOnTableCollectionChanged then does the per-item hook-up.
        if (this.TableTechnicColor.Count == 0)
        {
            TableTechnicColor.TableCollectionChanged += this.TableTechnicColorOnTableCollectionChanged;
        }
    }

    public event EventHandler<EventArgs<TableItemRefTechnicColorProperties>> ItemChanged
    {
        add { this.dataChangedUiWeakEvent.Add(value); }
        remove { this.dataChangedUiWeakEvent.Remove(value); }
    }

    public TableItemYcViewModel ParentViewModel { get; }

    public ITableItemYcViewModel TableItemYcViewModel => this.ParentViewModel;

    public ITableRefTechnicColor TableTechnicColor
    {
        get
        {
            // The recolor state's table takes priority over the order's own table, which takes
            // priority over the temporary dialog table and then the machine's base table. For
            // example, an order without RecolorSlimState returns OrderData.TableTechnicColor. The
            // chain is evaluated on every access, so the result follows whatever the parent holds
            // at that moment.
            if (ParentViewModel.ParentViewModel.OrderDataViewModel != null && ParentViewModel.ParentViewModel.OrderDataViewModel.RecolorSlimState != null)
            {
                return ParentViewModel.ParentViewModel.OrderDataViewModel.RecolorSlimState.TableTechnicColorRecolor;
            }

            if (ParentViewModel.ParentViewModel.OrderDataViewModel != null)
            {
                return ParentViewModel.ParentViewModel.OrderDataViewModel.OrderData.TableTechnicColor;
            }

            if (ParentViewModel.ParentViewModel.IsTemporaryTable)
            {
                return ParentViewModel.ParentViewModel.TableRefTechnicColorForPropertiesDialog;
            }

            return ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel
                .MachineDataViewModel.MachineData.Attrib.BaseData.TableTechnicColor;
        }
    }

    public List<ITableItemColorViewModel> TechnicColorsPresetViewModels =>
        this.technicColorsPresetViewModels ??= this.CreateTechnicColorsPresetViewModelsForStandardTechnicColors();

    public TableColorTypes TechnicColorPresetViewModelsColorType => default; // TableColorTypes.YcAndTechnic (other version: TableColorTypes holds no YcAndTechnic; nothing here reads the type)

    public bool IsUsedByTechnicalColor
    {
        /*
         * Get the value from data.
         */
        get
        {
            // True when any entry assigned to this yarn carrier has the flag; false when no entry
            // is assigned.
            return
                this.TableTechnicColor.Where(x =>
                        x.AssignedYarnCarrierKey.Key == this.ParentViewModel.YarnCarrierColorViewModel.Key.Key)
                    .Any(x => x.IsUsedByTechnicalColor);
        }

        /*
         * Set the value to the data is selected by the TM.
         */
        set
        {
            // Returning on an unchanged value avoids opening a transaction that changes nothing.
            if (this.IsUsedByTechnicalColor.Equals(value))
            {
                return;
            }

            // The query is lazy, so it is enumerated inside the transaction and sees the table as
            // it is at that point.
            var list = this.TableTechnicColor.Where(x =>
                x.AssignedYarnCarrierKey.Key == this.ParentViewModel.YarnCarrierColorViewModel.Key.Key);

            // All matching entries are changed under a single DefaultChangeValue transaction.
            TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                () => list.ForEach(x => x.IsUsedByTechnicalColor = value));
        }
    }

    /// <summary>
    /// Uses the same any-match rule as IsUsedByTechnicalColor.
    /// </summary>
    public bool IsUsed => this.TableTechnicColor.Where(x =>
            x.AssignedYarnCarrierKey.Key == this.ParentViewModel.YarnCarrierColorViewModel.Key.Key)
        .Any(x => x.IsUsed);

    public List<Key16> AssignedTechnicColors
    {
        get
        {
            var assignedTechnicColors = new List<Key16>();
            // Collects the keys of every entry assigned to this yarn carrier, in table order. The
            // list is empty when nothing matches, and a new list is built on each read.
            foreach (var assignedTechnicColor in (from tt in this.TableTechnicColor
                     where tt.AssignedYarnCarrierKey.Key == this.ParentViewModel.YarnCarrierColorViewModel.Key.Key
                     select tt).ToList())
            {
                assignedTechnicColors.Add(assignedTechnicColor.Key);
            }

            return assignedTechnicColors;
        }
    }

    public List<Key16> TechnicColorPresets
    {
        get
        {
            var assignedTechnicColors = new List<Key16>();

            // Uses the same filter as AssignedTechnicColors, so both return the same keys; the
            // preset view models are built from this list.
            var list = (from tt in this.TableTechnicColor
                where tt.AssignedYarnCarrierKey.Key == this.ParentViewModel.YarnCarrierColorViewModel.Key.Key
                select tt).ToList();

            foreach (var assignedTechnicColor in list)
            {
                assignedTechnicColors.Add(assignedTechnicColor.Key);
            }

            return assignedTechnicColors;
        }
    }

    public bool IsFromSintralFunction
    {
        get
        {
            // True if any matching entry has IsFromSintralFunction set.
            return this.TableTechnicColor.Where(x =>
                    x.AssignedYarnCarrierKey.Key == this.ParentViewModel.YarnCarrierColorViewModel.Key.Key)
                .Any(x => x.IsFromSintralFunction);
        }

        set
        {
            if (this.IsFromSintralFunction == value)
            {
                return;
            }

            var list = this.TableTechnicColor.Where(x =>
                x.AssignedYarnCarrierKey.Key == this.ParentViewModel.YarnCarrierColorViewModel.Key.Key);

            // Writes the value to every matching entry inside one DefaultChangeValue transaction.
            TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                () => list.ForEach(x => x.IsFromSintralFunction = value));
        }
    }

    public FixedType TechnicColorStateFixed
    {
        get
        {
            // Only the first matching entry is read, so if a later entry holds a different state,
            // the first one wins.
            var technicColor = this.TableTechnicColor.Where(x =>
                    x.AssignedYarnCarrierKey.Key == this.ParentViewModel.YarnCarrierColorViewModel.Key.Key)
                .ToList();

            // When no entry is assigned to this yarn carrier, the state is reported as NotFixed.
            if (!technicColor.Any())
            {
                return FixedType.NotFixed;
            }

            return technicColor.First().TechnicColorStateFixed;
        }

        set
        {
            if (this.TechnicColorStateFixed == value)
            {
                return;
            }

            var list = this.TableTechnicColor.Where(x =>
                x.AssignedYarnCarrierKey.Key == this.ParentViewModel.YarnCarrierColorViewModel.Key.Key);

            TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                () => list.ForEach(x => x.TechnicColorStateFixed = value));
        }
    }

    /// <summary>
    /// Built on first read and kept until an AssignedYarnCarrierKey change or Cleanup clears it.
    /// </summary>
    public List<ITableItemColorViewModel> AssignedTechnicColorsViewModels =>
        this.assignedTechnicColorsViewModels ??= this.CreateAssignedTechnicColorViewModels();

    private void TableTechnicColorOnTableCollectionChanged(object sender,
        EventArgs<Enum, ITableItemRefBase> e)
    {
        // The handler runs on every collection change but acts only when the table holds exactly
        // 16 entries. For example, it returns after the 15th addition and proceeds on the 16th.
        if (this.TableTechnicColor.Count != 16)
        {
            return;
        }

        // Unsubscribing first makes the per-item hook-up run only once.
        TableTechnicColor.TableCollectionChanged -= this.TableTechnicColorOnTableCollectionChanged;

        foreach (var tableItem in this.TableTechnicColor)
        {
            tableItem.TableItemChanged += this.ItemOnTableItemChanged;
            // Raises an AssignedYarnCarrierKey change for each item, so the caches reset and
            // bindings, subscribers and the parent see the new entries. With 16 items this runs 16
            // times.
            this.ItemOnTableItemChanged(this, new EventArgs<TableItemRefTechnicColorProperties>(TableItemRefTechnicColorProperties.AssignedYarnCarrierKey));
        }
    }

    private void ItemOnTableItemChanged(object sender,
        EventArgs<TableItemRefTechnicColorProperties> e)
    {
        // Maps the changed entry property to the affected properties of this view model. Other
        // arguments raise no property change but are still forwarded below.
        switch (e.Argument)
        {
            case TableItemRefTechnicColorProperties.AssignedYarnCarrierKey:
                this.OnPropertyChanged(() => this.AssignedTechnicColors);
                // The cache is cleared before its change notification, so a binding that reads the
                // property again gets a rebuilt list.
                this.assignedTechnicColorsViewModels = null;
                this.OnPropertyChanged(() => this.AssignedTechnicColorsViewModels);
                this.OnPropertyChanged(() => this.TechnicColorPresets);
                this.technicColorsPresetViewModels = null;
                this.OnPropertyChanged(() => this.TechnicColorsPresetViewModels);
                break;
            case TableItemRefTechnicColorProperties.IsFromSintralFunction:
                this.OnPropertyChanged(() => this.IsFromSintralFunction);
                this.OnPropertyChanged(() => this.IsUsed);
                break;
            case TableItemRefTechnicColorProperties.TechnicColorStateFixed:
                this.OnPropertyChanged(() => this.TechnicColorStateFixed);
                break;
            // Either flag refreshes both IsUsedByTechnicalColor and IsUsed.
            case TableItemRefTechnicColorProperties.IsUsedByTechnicalColor:
            case TableItemRefTechnicColorProperties.IsUsed:
                this.OnPropertyChanged(() => this.IsUsedByTechnicalColor);
                this.OnPropertyChanged(() => this.IsUsed);
                break;
        }

        // Forwarded for every argument, first to this object's ItemChanged subscribers and then to
        // the parent.
        this.dataChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefTechnicColorProperties>(e.Argument));
        this.ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefTechnicColorProperties>(e.Argument));
    }

    private List<ITableItemColorViewModel> CreateAssignedTechnicColorViewModels()
    {
        var assignedTechnicColorsViewModels = new List<ITableItemColorViewModel>();
        // Each key is looked up in the project's color view model table, and the first match is
        // taken. Keys without a view model are dropped, so the result can be shorter than
        // AssignedTechnicColors.
        foreach (var assignedTechnicColor in this.AssignedTechnicColors)
        {
            var colorViewmodel = this.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.TableColorViewModel
                .Items.FirstOrDefault(itm => itm.Key.Equals(assignedTechnicColor.Key));

            if (colorViewmodel != null)
            {
                assignedTechnicColorsViewModels.Add(colorViewmodel);
            }
        }

        return assignedTechnicColorsViewModels;
    }

    private List<ITableItemColorViewModel> CreateTechnicColorsPresetViewModelsForStandardTechnicColors()
    {
        var technicColorsPresetViewModels = new List<ITableItemColorViewModel>();
        // Same lookup as CreateAssignedTechnicColorViewModels, but fed from TechnicColorPresets.
        foreach (var assignedTechnicColor in this.TechnicColorPresets)
        {
            var colorViewmodel = this.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.TableColorViewModel
                .Items.FirstOrDefault(itm => itm.Key.Equals(assignedTechnicColor.Key));

            if (colorViewmodel != null)
            {
                technicColorsPresetViewModels.Add(colorViewmodel);
            }
        }

        return technicColorsPresetViewModels;
    }

    public override void Cleanup()
    {
        // Detaches from the entries of the table resolved now, undoing the per-item subscriptions
        // made by the constructor or the collection handler.
        foreach (var tableItem in this.TableTechnicColor)
        {
            tableItem.TableItemChanged -= this.ItemOnTableItemChanged;
        }

        // Also removed here in case the table was still empty and the 16-entry hook-up never ran.
        TableTechnicColor.TableCollectionChanged -= this.TableTechnicColorOnTableCollectionChanged;


        this.technicColorsPresetViewModels = null;
        this.assignedTechnicColorsViewModels = null;
        
        // Drops all ItemChanged subscribers.
        this.dataChangedUiWeakEvent.Clear();
    }

    public override void ChangeLanguage()
    {
        // A language change refreshes only Translation.
        this.OnPropertyChanged(() => this.Translation);
    }
}
