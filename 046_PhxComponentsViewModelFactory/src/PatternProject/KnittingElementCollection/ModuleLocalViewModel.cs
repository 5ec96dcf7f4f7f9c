/*
 * Wraps one module's data, taken from its region host, as a view model. Most properties read the
 * module's metadata or state data on each access. The public constructor builds the metadata,
 * state, row-range-mark and predefined-distortion child view models in InitInternal and subscribes
 * to the module's Changed event. Module changes come back as property-change notifications and as
 * a weak Changed event. The used and referenced flags and data exchange are pushed in from
 * outside, and each fires its own weak event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.PredefinedDistortion;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection
{
 [DebuggerDisplay("{" + nameof(DebuggerDisplay) + "}")]
 public class ModuleLocalViewModel : ModuleViewModelBase, IModuleLocalViewModel
 {
  /// <summary>
  /// Each weak event has a descriptive label, and its subscribers are added and removed through the
  /// matching public event accessors below.
  /// </summary>
  private readonly UiWeakEvent exchangeWeakEvent = new UiWeakEvent("LocalKnittingElement Data ContentExchange");
  private readonly UiWeakEvent updateReferencedUiWeakEvent = new UiWeakEvent("LocalKnittingElement Update Is Referenced");
  private readonly UiWeakEvent updateUsedUiWeakEvent = new UiWeakEvent("LocalKnittingElement Update Is Used");
  private readonly UiWeakEvent changedWeakEvent = new UiWeakEvent("Module Change Event");

  /// <summary>
  /// Set in InitInternal from the key's unflagged form. It keeps its default value if InitInternal
  /// returns early because there is no module data.
  /// </summary>
  private UnionKeKeyOrId keKeyOrId;

  /// <summary>
  /// This constructor leaves ModuleRegionHost unset and does not call InitInternal. The child view
  /// models and the key-or-id stay unset unless a derived type initializes them.
  /// </summary>
  protected ModuleLocalViewModel(ModuleCollectionViewModel parentViewModel)
  {
   ParentViewModel = parentViewModel;
  }

  public ModuleLocalViewModel(ModuleCollectionViewModel parentViewModel, IModuleRegionHost moduleRegionHost)
  {
   ParentViewModel = parentViewModel;
   ModuleRegionHost = moduleRegionHost;
   // ModuleRegionHost must be assigned first, because ModuleData reads ModuleRegionHost.Module and
   // InitInternal depends on it.
   InitInternal();
  }

  public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.PatternProjectDataViewModel;

  public string DebuggerDisplay => $"{nameof(ModuleLocalViewModel)} {Name} \t {nameof(Key)}" + $" : {Key.Key}";

  public ModuleCollectionViewModel ParentViewModel { get; }

  public event EventHandler<EventArgs<bool>> IsUsedChanged
  {
   add => updateUsedUiWeakEvent.Add(value);
   remove => updateUsedUiWeakEvent.Remove(value);
  }

  public event EventHandler<EventArgs<bool>> IsReferencedChanged
  {
   add => updateReferencedUiWeakEvent.Add(value);
   remove => updateReferencedUiWeakEvent.Remove(value);
  }


  public override ModuleRegionKind ActiveRegionKind
  {
   get => ModuleData.MetaData.ActiveRegionKind;
   set
    {
     // Writes and notifies only on a real change. ActiveRegionizedModuleViewModel is raised as
     // well, because the regionized view depends on which region kind is active.
     if (ActiveRegionKind != value)
     {
      ModuleData.MetaData.ActiveRegionKind = value;
      OnPropertyChanged(() => ActiveRegionizedModuleViewModel);
      OnAutoPropertyChanged();
     }
    }
  }

  public override DataColor DataColor => ModuleData.MetaData.Color;

  public override UnionKeKeyOrId KeyOrId => keKeyOrId;

  public override bool IsFirmware => ModuleData.MetaData.IsFirmware;

  public override bool IsFileVersionIncompatible => false;

  public override bool IsFromDb => ModuleData.MetaData.IsFromDb;

  public override bool IsJacquardSymbol => ModuleType == ModuleTypes.JacquardSymbol;

  public override bool IsHidden => ModuleData.MetaData.IsHiddenCps;

  public override int VisualRowHeight => ModuleData.StateData.NrOfDesignRows;

  public override int Width => ModuleData.StateData.NrOfNeedles;

  public override string Name => ModuleData.MetaData.Name;

  public override IKnittingActionFolderViewModel ParentFolder { get; set; }

  /// <summary>
  /// Projects to the region kinds and builds a new list on every read, so callers get a snapshot
  /// rather than a live view.
  /// </summary>
  public override IEnumerable<ModuleRegionKind> Regions => ModuleData.StateData.Regions.Select(region => region.RegionKind).ToList();

  /// <summary>
  /// Every data-backed property reads through the host on each access, so a module swapped into the
  /// host is seen immediately.
  /// </summary>
  public override IModuleData ModuleData => ModuleRegionHost.Module;

  public override Guid Id => ModuleData.Id;

  public Data.KeKey16 Key => ModuleData.Key;

  public bool IsDalranixDbStart
  {
   get
    {
     // True only when all of these hold: the module is a start element, it is minimized, it has a
     // non-empty original id, and the repository item for that id is firmware. Every other path
     // returns false.
     if (ModuleData.ModuleType == ModuleTypes.StartElement && ModuleData is IStartModuleData startModule)
     {
      //if in dalranix db, falls es sich um ein start element handelt, muss man abfragen, ob es sich um ein relatives start element von dalranix handelt
      if (startModule.IsMinimizedStart && startModule.MinimizedStartOriginalId != Guid.Empty)
      {
       // The repository provider is resolved through dependency injection on each call of the
       // getter. A lookup that finds no item falls through to false.
       if (Phx.DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(startModule.MinimizedStartOriginalId) is { } originalModule)
       {
        if (originalModule.IsFirmware)
         return true;
       }
      }
     }
     return false;
    }
  }

  public IModuleCollectionViewModel ModuleCollectionViewModel => ParentViewModel;

  public override IModuleRegionHost ModuleRegionHost { get; }

  public override ModuleSubTypes ModuleSubType => ModuleData.ModuleSubType;

  public override ModuleTypes ModuleType => ModuleData.ModuleType;


  public override IThumbnailViewModel ThumbnailViewModel => MetaDataViewModel.ThumbnailViewModel;

  public IKnittingElementStateViewModel StateViewModel { get; private set; }

  public ITableRowRangeMarkViewModel TableRowRangeMarkViewModel { get; private set; }

  protected void InitInternal()
  {
   if (ModuleData is null)
    return;
   // The Changed subscription is removed again in Cleanup.
   ModuleData.Changed += OnModuleChanged;
   TableRowRangeMarkViewModel = new TableRowRangeMarkViewModel(ModuleData.TableRowRangeMark);
   MetaDataViewModel = new ModuleMetaDataViewModel(this, ModuleData.MetaData);
   StateViewModel = new KnittingElementStateViewModel(this, ModuleData.StateData);
   PredefinedDistortionCollectionViewModel = new PredefinedDistortionCollectionViewModel(this);
   // Derived from Key last, after the child view models exist. KeyOrId always carries the
   // unflagged key, not the flagged one.
   keKeyOrId = new UnionKeKeyOrId(Key.UnFlaggedKey);
  }

  public override KnittingActionKind KnittingActionKind => KnittingActionKind.LocalKnittingElement;

  public IPredefinedDistortionCollectionViewModel PredefinedDistortionCollectionViewModel { get; private set; }

  public bool IsCastOffDelayedForBindOffModules
  {
   get => ModuleData.IsCastOffDelayedForBindOffModules;
   // Unlike ActiveRegionKind, this setter writes and notifies even when the value is unchanged.
   set
    {
     ModuleData.IsCastOffDelayedForBindOffModules = value;
     OnAutoPropertyChanged();
    }
  }

  public byte CastOffDelayedPatternRows
  {
   get => ModuleData.CastOffDelayedPatternRows;
   // The value is a byte, so the setter accepts 0 to 255 delay rows. It writes and notifies
   // without comparing to the current value.
   set
    {
     ModuleData.CastOffDelayedPatternRows = value;
     OnAutoPropertyChanged();
    }
  }

  public void UpdateParentFolder(KnittingActionFolderViewModel newFolder)
  {
   // Raises a ParentFolder notification after the assignment, so bindings see the new folder.
   ParentFolder = newFolder;
   OnPropertyChanged(() => ParentFolder);
  }

  public event EventHandler<EventArgs<ModuleDataProperties>> Changed
  {
   add => changedWeakEvent.Add(value);
   remove => changedWeakEvent.Remove(value);
  }

  public override void Cleanup()
  {
   // Detaches from the module before tearing down the children. The casts assume the concrete
   // types that InitInternal created.
   ModuleData.Changed -= OnModuleChanged;
   ((ModuleMetaDataViewModel)MetaDataViewModel).Cleanup();
   ((TableRowRangeMarkViewModel)TableRowRangeMarkViewModel).Cleanup();
   ((StateBaseViewModel)StateViewModel).Cleanup();
   exchangeWeakEvent.Clear();
   updateReferencedUiWeakEvent.Clear();
   updateUsedUiWeakEvent.Clear();
  }

  public event EventHandler<EventArgs<IModuleLocalViewModel>> ContentExchange
  {
   add => exchangeWeakEvent.Add(value);
   remove => exchangeWeakEvent.Remove(value);
  }

  /// <summary>
  /// The data is exchanged and all dependent stuff is initialized again
  /// </summary>
  public void ExchangeData(IModuleData eSecondArgument)
  {
   // Regions are rebuilt from the module the host currently holds. Then bindings, ContentExchange
   // subscribers and name listeners are notified, in that order.
   ReloadRegions();
   OnPropertyChanged(() => ActiveRegionizedModuleViewModel);
   exchangeWeakEvent.FireEvent(this, new EventArgs<IModuleLocalViewModel>(this));
   ((ModuleMetaDataViewModel)MetaDataViewModel).FireNameChangeEvent();
  }

  /// <summary>
  /// The children are updated first, so Name and Translation are raised only after the translated
  /// texts beneath them are current.
  /// </summary>
  public override void ChangeLanguage()
  {
   ((ModuleMetaDataViewModel)MetaDataViewModel).ChangeLanguage();
   ((TableRowRangeMarkViewModel)TableRowRangeMarkViewModel).ChangeLanguage();
   ((StateBaseViewModel)StateViewModel).ChangeLanguage();
   OnPropertyChanged(() => Name);
   OnPropertyChanged(() => Translation);
  }

  internal void UpdateUsedFlag(bool used)
  {
   // The flag is stored before the event fires, so handlers that read IsUsed already see the new
   // value.
   IsUsed = used;
   updateUsedUiWeakEvent.FireEvent(this, new EventArgs<bool>(used));
  }

  internal void UpdateReferencedFlag(bool referenced)
  {
   // Same order as UpdateUsedFlag: the flag is stored first, then subscribers get the new value.
   IsReferenced = referenced;
   updateReferencedUiWeakEvent.FireEvent(this, new EventArgs<bool>(referenced));
  }

  private void OnModuleChanged(object sender, EventArgs<ModuleDataProperties> e)
  {
   // Only four property kinds map to specific notifications. Any other kind raises nothing here
   // but still reaches the Changed event at the end.
   switch (e.Argument)
   {
    case ModuleDataProperties.ModuleType:
     {
      // The repository's element type is updated only when the collection is the concrete
      // RepositoryCollectionViewModel. After that, ModuleType is raised either way.
      if (ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel is RepositoryCollectionViewModel repo)
       repo.UpdateKnittingElementType(this);
      OnPropertyChanged(() => ModuleType);
      break;
     }
    case ModuleDataProperties.ModuleSubType:
     {
      OnPropertyChanged(() => ModuleSubType);
      break;
     }
    case ModuleDataProperties.IsCastOffDelayedForBindOffModules:
     {
      OnPropertyChanged(() => IsCastOffDelayedForBindOffModules);
      break;
     }
    case ModuleDataProperties.CastOffDelayedPatternRows:
     {
      OnPropertyChanged(() => CastOffDelayedPatternRows);
      break;
     }
   }
   // Runs for every argument, handled or not, and passes the same ModuleDataProperties value on to
   // this view model's Changed subscribers.
   changedWeakEvent.FireEvent(this, new EventArgs<ModuleDataProperties>(e.Argument));
  }
 }
}
