/*
 * Represents one knitting element in the knitting action selector: it holds the element's key or
 * id together with the chosen knitting technology, KwLayer and mirror kind, and offers the choices
 * the module allows for each. The constructor subscribes to local module events and seeds the key
 * through UpdateKeyOrId, which copies the three variant values out of the key and then narrows
 * them to what the item lists permit. Each variant setter rebuilds the key through the KeyOrId
 * setter, which raises property changes and fires KeyOrIdChanged. UpdateVisibility combines module
 * type, sub type, validity, repository version and the usage filter into IsVisible, IsEnable and
 * IsError, and Cleanup detaches the module event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Model;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;
using Phx.Components.ViewModelFactory.StaticRepositories.KwLayer;
using Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.ViewModelGateways;

namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
  public class KnittingElementSelectionItemViewModel : KnittingActionSelectionItemViewModel
  {
    /// <summary>
    /// The key that the three variant fields below are taken from; UpdateKeyOrId copies values out
    /// of it, and the variant setters write changes back into it.
    /// </summary>
    private UnionKeKeyOrId? keyOrId;
    private KnittingTechnology? knittingTechnology;
    private MirrorKind? mirrorKind;
    private KwLayer? kwLayer;
    /// <summary>
    /// Null means no override, so IsKnittingTechnologySelectionEnable falls back to counting the
    /// technology items.
    /// </summary>
    private bool? canSelectKnittingTechnologyForced;
    /// <summary>
    /// Forces technology selection on or off whatever the item count is, and notifies the two
    /// properties that read this override so bindings refresh.
    /// </summary>
    public void SetCanSelectKnittingTechnologyForced(bool canSelect)
    {
      this.canSelectKnittingTechnologyForced = canSelect;
      OnPropertyChanged(() => this.IsKnittingTechnologyVisible);
      OnPropertyChanged(() => this.IsKnittingTechnologySelectionEnable);
    }

    /// <summary>
    /// Clearing the override makes the enable state depend on the item count again, so both derived
    /// properties are notified.
    /// </summary>
    public void ResetCanSelectKnittingTechnologyForced()
    {
      this.canSelectKnittingTechnologyForced = null;
      OnPropertyChanged(() => this.IsKnittingTechnologyVisible);
      OnPropertyChanged(() => this.IsKnittingTechnologySelectionEnable);
    }

    public KnittingElementSelectionItemViewModel(KnittingActionSelectorHelper parentViewModel, IModuleViewModelBase moduleViewModelBase)
      : base(parentViewModel)
    {
      this.ModuleViewModelBase = moduleViewModelBase;
      this.Type = KnittingActionSelectionItemType.KnittingElement;

      // Only local modules expose content exchange and usage events. IsUsedChanged is subscribed
      // only when the parent filters by usage, because UpdateVisibility reads IsUsed only in that
      // mode.
      IModuleLocalViewModel ke = moduleViewModelBase as IModuleLocalViewModel;
      if (ke != null)
      {
        ke.ContentExchange += this.OnKnittingElementContentExchange;

        if (this.ParentViewModel.DoFilterLocalKnittingElementsByUsed)
        {
          ke.IsUsedChanged += this.OnIsUsedChanged;
        }
      }
      // UpdateKeyOrId writes the field directly, so KeyOrIdChanged is not fired while the item is
      // being constructed.
      this.UpdateKeyOrId(this.ModuleViewModelBase.KeyOrId);

      // With default variants enabled and a module that is not in Kw state, the key is rebuilt
      // with the parent's default technology and mirror kind. If the module does not offer the
      // default technology, its first technology is used; First throws when that list is empty.
      if (this.ParentViewModel.SetDefaultVariant && this.keyOrId.HasValue && !this.ModuleViewModelBase.StateData.IsStateKw)
      {
        KnittingTechnology selectedTechnology = this.ParentViewModel.DefaultKnittingTechnology;
        
        //--- Automatic not allowed for default variant!
        if (!moduleViewModelBase.KnittingTechnologies.Contains(selectedTechnology))
        {
          selectedTechnology = moduleViewModelBase.KnittingTechnologies.First().Value;
        }

        //--- Create a new key
        this.keyOrId = this.keyOrId.Value.IsKey ? new UnionKeKeyOrId(this.keyOrId.Value.Key, selectedTechnology, this.ParentViewModel.DefaultMirrorKind) : new UnionKeKeyOrId(this.keyOrId.Value.Id, selectedTechnology, this.ParentViewModel.DefaultMirrorKind);
        // Calling UpdateKeyOrId again re-derives the variant fields from the rebuilt key and
        // re-applies the narrowing rules to them.
        this.UpdateKeyOrId(this.keyOrId);
      }
      else if(this.ParentViewModel.SetDefaultVariant && this.keyOrId.HasValue && this.ModuleViewModelBase.StateData.IsStateKw)
      {
        //--- Create a new key
        this.keyOrId = this.keyOrId.Value.IsKey ? new UnionKeKeyOrId(this.keyOrId.Value.Key, this.ModuleViewModelBase.KwLayers.FirstOrDefault(), this.ParentViewModel.DefaultMirrorKind) : new UnionKeKeyOrId(this.keyOrId.Value.Id, this.ModuleViewModelBase.KwLayers.FirstOrDefault(), this.ParentViewModel.DefaultMirrorKind);
        // Modules in Kw state get their first KwLayer in place of a technology. FirstOrDefault
        // yields the element type's default when the module lists no layers, and the parent's
        // default mirror kind is used as well.
        this.UpdateKeyOrId(this.keyOrId);
      }
    }
    
    public IModuleViewModelBase ModuleViewModelBase { get; }

    /// <summary>
    /// Null stands for the Automatic choice. The setter stores the value, then writes it into the
    /// key while keeping the key's mirror kind.
    /// </summary>
    public KnittingTechnology? KnittingTechnology
    {
      get => this.knittingTechnology;
      set
      {
        if(this.KnittingTechnology != value)
        {
          this.knittingTechnology = value;
          if (this.KeyOrId != null)
          {
            // Assigning through the KeyOrId property rather than the field makes its notifications
            // and KeyOrIdChanged fire.
            this.KeyOrId = this.KeyOrId.Value.IsKey ? new UnionKeKeyOrId(this.KeyOrId.Value.Key, value, this.KeyOrId.Value.MirrorKind) : new UnionKeKeyOrId(this.KeyOrId.Value.Id, value, this.KeyOrId.Value.MirrorKind);
          }

          OnPropertyChanged(() => this.SelectedKnittingTechnologyItemViewModel);
          OnPropertyChanged(() => this.IsKnittingTechnologyVisible);
          OnPropertyChanged(() => this.IsMirrorKindSelectionEnable);
          OnPropertyChanged(() => this.CurrentRegionizedModuleViewModel);
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Follows the same pattern as KnittingTechnology, writing the chosen layer into the key
    /// together with the key's existing mirror kind.
    /// </summary>
    public KwLayer? KwLayer
    {
      get => kwLayer;
      set
      {
        if (this.kwLayer != value)
        {
          this.kwLayer = value;
          if (this.KeyOrId != null)
          {
            this.KeyOrId = this.KeyOrId.Value.IsKey ? new UnionKeKeyOrId(this.KeyOrId.Value.Key, value, this.KeyOrId.Value.MirrorKind) : new UnionKeKeyOrId(this.KeyOrId.Value.Id, value, this.KeyOrId.Value.MirrorKind);
          }

          OnPropertyChanged(() => this.SelectedKwLayerItemViewModel);
          OnPropertyChanged(() => this.IsKwLayerVisible);
          OnPropertyChanged(() => this.IsKwLayerPresenterVisible);
          OnPropertyChanged(() => this.IsMirrorKindSelectionEnable);
          OnPropertyChanged(() => this.CurrentRegionizedModuleViewModel);
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Assigning here only swaps the key. Unlike UpdateKeyOrId, it does not copy the technology,
    /// layer or mirror kind back out of the new key.
    /// </summary>
    public sealed override UnionKeKeyOrId? KeyOrId
    {
      get => this.keyOrId;

      set
      {
        if (this.keyOrId != value)
        {
          this.keyOrId = value;
          OnAutoPropertyChanged();
          OnPropertyChanged(() => this.MirrorKindItems);
          OnPropertyChanged(() => this.IsMirrorKindSelectionEnable);
          OnPropertyChanged(() => this.MirrorKind);
          this.OnKeyOrIdChanged();
        }
      }
    }

    /// <summary>
    /// Built anew on every read, so callers that count the items and then take the first one
    /// enumerate separate lists. An Automatic entry comes first when both the module and the parent
    /// allow it, followed by the factory's technology items that the module supports, in factory
    /// order.
    /// </summary>
    public IEnumerable<IKnittingTechnologyItemViewModel> KnittingTechnologyItems
    {
      get
      {
        List<IKnittingTechnologyItemViewModel> items = new List<IKnittingTechnologyItemViewModel>();
        
        if (this.ModuleViewModelBase.IsAutoTechnologyPossible && this.ParentViewModel.IsAutomaticAllowed)
        {
         items.Add( new DefaultKnittingTechnologyItemViewModel()
          {
            IndicatorIconResource = "AutomaticValue16",

            DisplayText = this.Translation[KnittingActionSelectionStrings.KnittingElementVariant_Automatic].ToString(),
            IndicatorText = this.Translation[KnittingActionSelectionStrings.KnittingElementVariant_Automatic].ToString()
          });
        }

        //--- KnittingTechnology
        var knittingTechnologies = this.ModuleViewModelBase.KnittingTechnologies;
        if (knittingTechnologies != null)
        {
          // A null technology list from the module leaves only the optional Automatic entry.
          items.AddRange(Factory.GetKnittingTechnologyViewModel().Items.Where(itm => knittingTechnologies.Contains(itm.Value)));
        }

        return items;
      }
    }

    /// <summary>
    /// Built the same way as KnittingTechnologyItems, from the module's KwLayers and the factory's
    /// layer items.
    /// </summary>
    public IEnumerable<IKwLayerItemViewModel> KwLayerItems
    {
      get
      {
        var items = new List<IKwLayerItemViewModel>();

        if (this.ModuleViewModelBase.IsAutoKwLayerPossible && this.ParentViewModel.IsAutomaticAllowed)
        {
          items.Add(new DefaultKwLayerItemViewModel()
          {
            IndicatorIconResource = "AutomaticValue16",

            DisplayText = this.Translation[KnittingActionSelectionStrings.KnittingElementVariant_Automatic].ToString(),
            IndicatorText = this.Translation[KnittingActionSelectionStrings.KnittingElementVariant_Automatic].ToString()
          });
        }

        //--- KwLayer
        var kwLayers = this.ModuleViewModelBase.KwLayers;
        if (kwLayers != null)
        {
          items.AddRange(Factory.GetKwLayerViewModel().Items.Where(itm => kwLayers.Contains(itm.Value)));
        }

        return items;
      }
    }

    /// <summary>
    /// Null stands for the Automatic mirror kind. When the key is rebuilt, it keeps the technology
    /// if the module offers technology items and otherwise keeps the key's KnittingLayer.
    /// </summary>
    public MirrorKind? MirrorKind
    {
      get => this.mirrorKind;
      set
      {
        if (this.mirrorKind != value)
        {
          this.mirrorKind = value;
          if (this.KeyOrId != null)
          {
            if (this.KnittingTechnologyItems.Any())
            {
              this.KeyOrId = this.KeyOrId.Value.IsKey ? new UnionKeKeyOrId(this.KeyOrId.Value.Key, this.KeyOrId.Value.KnittingTechnology, value) : new UnionKeKeyOrId(this.KeyOrId.Value.Id, this.KeyOrId.Value.KnittingTechnology, value);
            }
            else
            {
              this.KeyOrId = this.KeyOrId.Value.IsKey ? new UnionKeKeyOrId(this.KeyOrId.Value.Key, this.KeyOrId.Value.KnittingLayer, value) : new UnionKeKeyOrId(this.KeyOrId.Value.Id, this.KeyOrId.Value.KnittingLayer, value);
            }
          }

          OnPropertyChanged(() => this.SelectedMirrorKindItemViewModel);
          OnPropertyChanged(() => this.IsMirrorKindVisible);
          OnPropertyChanged(() => this.CurrentRegionizedModuleViewModel);
          OnAutoPropertyChanged();
        }
      }
    }

    public bool IsKnittingTechnologySelectionEnable
    {
      get
      {
        bool? forced = canSelectKnittingTechnologyForced;
        if (forced != null) { return forced.Value; }
        // For example, an Automatic entry plus one technology gives two items and selection is
        // enabled. A single technology with Automatic disallowed gives one item and selection is
        // disabled.
        return this.KnittingTechnologyItems.Count() > 1;
      }
    }

    /// <summary>
    /// Shown only when selection is enabled and a concrete technology is chosen; Automatic (null)
    /// hides it.
    /// </summary>
    public bool IsKnittingTechnologyVisible => this.IsKnittingTechnologySelectionEnable ? this.KnittingTechnology != null : false;

    public bool IsMirrorKindSelectionEnable => this.MirrorKindItems.Count() > 1;

    public bool IsMirrorKindVisible => this.IsMirrorKindSelectionEnable ? this.MirrorKind != null : false;

    public bool IsKwLayerSelectionEnable => this.KwLayerItems.Count() > 1;

    public bool IsKwLayerVisible => this.IsKwLayerSelectionEnable ? this.KwLayer != null : false;

    /// <summary>
    /// Depends only on a KwLayer being chosen, not on whether layer selection is enabled.
    /// </summary>
    public bool IsKwLayerPresenterVisible => this.KwLayer != null && 
                                             true /* this.ModuleViewModelBase.ModuleType != ModuleTypes.OpenBorderStart: other version, no such module type here */ &&
                                             true /* this.ModuleViewModelBase.ModuleType != ModuleTypes.OpenBorderEnd: other version, no such module type here */ &&
                                             true /* this.ModuleViewModelBase.ModuleType != ModuleTypes.PalmStart: other version, no such module type here */ &&
                                             true /* this.ModuleViewModelBase.ModuleType != ModuleTypes.PalmEnd: other version, no such module type here */;

    /// <summary>
    /// Combines the mirror kinds allowed for the effective technology with those allowed for the
    /// current KwLayer. At most one Automatic entry is added even when both allow it. The factory
    /// items for the technology and for the layer are appended one after the other without removing
    /// repeats, and the resulting count drives IsMirrorKindSelectionEnable.
    /// </summary>
    public IEnumerable<IMirrorKindItemViewModel> MirrorKindItems
    {
      get
      {
        var items = new List<IMirrorKindItemViewModel>();
        
        var kt = this.KnittingTechnology;
        var kwl = this.KwLayer;

        //--- When an item is selected, its value will marked as the value to use
        if (this.SelectedKnittingTechnologyItemViewModel != null)
        {
          // The selected item's value takes precedence over the stored technology, so the list
          // follows whatever item the selector currently shows.
          kt = this.SelectedKnittingTechnologyItemViewModel.Value;
        }
        else
        {
          //--- When there is no possibility to select an item (IsAutomaticAllowed==false, count == 1), set
          //--- the item itself. Otherwise, kt could have value (if set by GUI) or not (INI file defaults ober InitialKnittingTechnology)
          if(this.KnittingTechnologyItems.Count() == 1)
          {
            kt = this.KnittingTechnologyItems.First().Value;
          }
        }

        // IsAutoMirrorKindPossible is called once with the technology and once with the layer, so
        // either one can make Automatic available.
        if (this.ModuleViewModelBase.IsAutoMirrorKindPossible(kt) && this.ParentViewModel.IsAutomaticAllowed)
        {
          items.Add(new DefaultMirrorKindItemViewModel()
          {
            IndicatorIconResource = "AutomaticValue16",
            Value = null,
            DisplayText = this.Translation[KnittingActionSelectionStrings.KnittingElementVariant_Automatic].ToString(),
            IndicatorText = this.Translation[KnittingActionSelectionStrings.KnittingElementVariant_Automatic].ToString()
          });
        }

        if (this.ModuleViewModelBase.IsAutoMirrorKindPossible(kwl) && this.ParentViewModel.IsAutomaticAllowed)
        {
          // The check for an existing null-valued entry stops a second Automatic item from being
          // added when the technology branch already added one.
          if (items.FirstOrDefault(x => !x.Value.HasValue) == null)
          {
            items.Add(new DefaultMirrorKindItemViewModel()
            {
              IndicatorIconResource = "AutomaticValue16",
              Value = null,
              DisplayText = this.Translation[KnittingActionSelectionStrings.KnittingElementVariant_Automatic].ToString(),
              IndicatorText = this.Translation[KnittingActionSelectionStrings.KnittingElementVariant_Automatic].ToString()
            });
          }
        }

        //--- MirrorKind
        var mirrorKinds = this.ModuleViewModelBase.GetMirrorKind(kt);
        if (mirrorKinds != null)
        {
          items.AddRange(Factory.GetMirrorKindViewModel().Items.Where(itm => mirrorKinds.Contains(itm.Value)));
        }
        
        var mirrorKindsKw = this.ModuleViewModelBase.GetMirrorKind(kwl);
        if (mirrorKindsKw != null)
        {
          items.AddRange(Factory.GetMirrorKindViewModel().Items.Where(itm => mirrorKindsKw.Contains(itm.Value)));
        }

         return items;
      }
    }

    /// <summary>
    /// Picks the shown item in three cases. With no technology and selection enabled, it returns
    /// the Automatic entry, or null if none exists. With no technology and selection disabled, it
    /// returns the first item, which is the only one or null. Otherwise it returns the item
    /// matching the stored technology, or null if the module no longer offers it.
    /// </summary>
    public IKnittingTechnologyItemViewModel SelectedKnittingTechnologyItemViewModel
    {
      get
      {
        if(this.KnittingTechnology == null && this.IsKnittingTechnologySelectionEnable)
        {
          return this.KnittingTechnologyItems.OfType<DefaultKnittingTechnologyItemViewModel>().FirstOrDefault();
        }
        else if (this.KnittingTechnology == null && !this.IsKnittingTechnologySelectionEnable)
        {
          return this.KnittingTechnologyItems.FirstOrDefault();
        }
        else
        {
          return this.KnittingTechnologyItems.FirstOrDefault(itm => itm.Value == this.KnittingTechnology);
        }
      }
    }
    
    /// <summary>
    /// Uses the same three-case choice as SelectedKnittingTechnologyItemViewModel, applied to the
    /// KwLayer items.
    /// </summary>
    public IKwLayerItemViewModel SelectedKwLayerItemViewModel
    {
      get
      {
        if (this.KwLayer == null && this.IsKwLayerSelectionEnable)
        {
          return this.KwLayerItems.OfType<DefaultKwLayerItemViewModel>().FirstOrDefault();
        }
        else if (this.KwLayer == null && !this.IsKwLayerSelectionEnable)
        {
          return this.KwLayerItems.FirstOrDefault();
        }
        else
        {
          return this.KwLayerItems.FirstOrDefault(itm => itm.Value == this.KwLayer);
        }
      }
    }

    /// <summary>
    /// Uses the same three-case choice, applied to MirrorKindItems; that list is rebuilt on each
    /// read, so a null mirror kind with selection enabled yields a new Automatic instance each
    /// time.
    /// </summary>
    public IMirrorKindItemViewModel SelectedMirrorKindItemViewModel
    {
      get
      {
        if (this.MirrorKind == null && this.IsMirrorKindSelectionEnable)
        {
          return this.MirrorKindItems.OfType<DefaultMirrorKindItemViewModel>().FirstOrDefault();
        }
        else if (this.MirrorKind == null && !this.IsMirrorKindSelectionEnable)
        {
          return this.MirrorKindItems.FirstOrDefault();
        }
        else
        {
          return this.MirrorKindItems.FirstOrDefault(itm => itm.Value == this.MirrorKind);
        }
      }
    }
    
    /// <summary>
    /// Returns the region whose kind maps to the current technology and mirror kind. A null
    /// technology or mirror kind never equals a region's value, so Automatic falls back to the
    /// first region. Returns null when the module has no regions. KwLayer is not considered.
    /// </summary>
    public IRegionizedModuleViewModel CurrentRegionizedModuleViewModel
    {
      get
      {
        var regions = this.ModuleViewModelBase.RegionizedModuleViewModels;
        if (regions != null)
        {
          // Materialized once so the loop and the fallback to the first region read the same
          // sequence.
          var regions1 = regions.ToList();

          foreach (IRegionizedModuleViewModel regionizedModuleViewModel in regions1)
          {
            ModuleRegionKind regionKind = regionizedModuleViewModel.RegionKind;
            KnittingTechnology regionKnittingTechnology = ModuleRegions.GetKnittingTechnologyInfo(regionKind);
            MirrorKind regionMirrorKind = ModuleRegions.GetMirrorKindInfo(regionKind);

            if (this.KnittingTechnology == regionKnittingTechnology &&
              this.MirrorKind == regionMirrorKind)
            {
              return regionizedModuleViewModel;
            }
          }

          return regions1.FirstOrDefault();
        }
        return null;
      }
    }

    /// <summary>
    /// The cast throws if the module does not implement IKnittingActionViewModelBase.
    /// </summary>
    public override bool IsLocalElement => ((IKnittingActionViewModelBase)this.ModuleViewModelBase).IsLocalElement;
    
    /// <summary>
    /// Detaches both handlers unconditionally, including IsUsedChanged, which the constructor
    /// attached only under the usage filter.
    /// </summary>
    public override void Cleanup()
    {
      IModuleLocalViewModel ke = this.ModuleViewModelBase as IModuleLocalViewModel;
      if (ke != null)
      {
        ke.ContentExchange -= this.OnKnittingElementContentExchange;

        ke.IsUsedChanged -= this.OnIsUsedChanged;
      }
      base.Cleanup();
    }

    private void OnKnittingElementContentExchange(object sender, EventArgs<IModuleLocalViewModel> e)
    {
      // Content exchange is handled by the parent, which refreshes its items after the module's
      // content changes.
      this.ParentViewModel.UpdateAfterKnittingElementContentExchange();
    }

    private void OnIsUsedChanged(object sender, EventArgs<bool> e)
    {
      // A change in usage can change the result of the usage filter in UpdateVisibility.
      UpdateVisibility();
    }
    
    /// <summary>
    /// Each check can only turn visibility off after the type checks turn it on. For example, an
    /// allowed module type with an undefined sub type passes, but a local module with invalid
    /// metadata then fails. Local elements are hidden on failure; other elements stay visible and
    /// are disabled instead.
    /// </summary>
    public override void UpdateVisibility()
    {
      bool isVisible = false;

      //--- First check, if the current module type is at all allowed
      if (this.ParentViewModel.AllowedKnittingElementTypes.Contains(this.ModuleViewModelBase.ModuleType))
      {
        //--- Second check, if the current sub type is at all allowed
        if (this.ParentViewModel.IsAllowedSubTypesAllTypes())
        {
          isVisible = true;
        }
        else if (this.ModuleViewModelBase.ModuleSubType == ModuleSubTypes.Undefined || this.ParentViewModel.AllowedKnittingElementSubTypes.Contains(this.ModuleViewModelBase.ModuleSubType))
        {
          isVisible = true;
        }
      }

      //--- Shall an invalid Element be shown?
      if (this.ModuleViewModelBase is IModuleLocalViewModel localModule)
      {
        // Local modules must have valid metadata to pass.
        isVisible = isVisible && localModule.MetaDataViewModel.IsValid;

        if (false /* localModule.ModuleType == ModuleTypes.OpenBorderStart: other version, no such module type here */ && localModule.ModuleData is IStartModuleData startModuleData)
        {
          isVisible = isVisible && !startModuleData.IsMinimizedStart;
        }
      }

      if (this.ModuleViewModelBase is IModuleRepositoryViewModel repositoryElement)
      {
        // Repository modules must have a ValidOfVersion greater than zero to pass.
        isVisible = isVisible && repositoryElement.RepositoryModule.ValidOfVersion > 0;
      }

      if (this.ParentViewModel.DoFilterLocalKnittingElementsByUsed)
      {
        // Under the usage filter, modules that are not in use fail.
        isVisible = this.ModuleViewModelBase.IsUsed && isVisible;
      }

      if(this.IsLocalElement)
      {
        // Local elements are also hidden whenever the parent hides local elements, even if every
        // check passed.
        this.IsVisible = isVisible && this.ParentViewModel.ShowLocalElements;
      }
      else
      {
        this.IsEnable = isVisible;
        this.IsVisible = true;
      }

      // Special logic: If the (full) element doesn't match the default values, it shall be shown as incompatible
      if (this.ParentViewModel.KeyOrId == this.KeyOrId &&
        !this.ParentViewModel.IsPatternElementSelected && 
        !this.ParentViewModel.IsColorArrangementSelected &&
        !this.ParentViewModel.DoFilterLocalKnittingElementsByUsed)
      {
        // The item matching the parent's current key is forced visible, so the user still sees the
        // current selection; a failed check marks it as an error instead of hiding it. This
        // overrides the IsVisible value set above.
        this.IsError = !isVisible;
        this.IsVisible = true;
      }
    }

    /// <summary>
    /// Subscriptions are kept in keyOrIdChangedWeakEvent rather than in a delegate field. The event
    /// fires only from the KeyOrId setter, never from UpdateKeyOrId.
    /// </summary>
    public event EventHandler KeyOrIdChanged
    {
      add
      {
        this.keyOrIdChangedWeakEvent.Add(value);
      }

      remove
      {
        this.keyOrIdChangedWeakEvent.Remove(value);
      }
    }

    private readonly UiWeakEvent keyOrIdChangedWeakEvent = new UiWeakEvent();

    /// <summary>
    /// Replaces the key without firing KeyOrIdChanged or notifying KeyOrId. It then copies the
    /// technology, mirror kind and layer out of the key and narrows them to the offered items. A
    /// null key leaves the three fields unchanged and raises no notifications. Technology and layer
    /// are settled before mirror kind because MirrorKindItems reads both.
    /// </summary>
    public void UpdateKeyOrId(UnionKeKeyOrId? newKeyOrId)
    {
      this.keyOrId = newKeyOrId;

      //--- Update Settings of used KnittingTechnology and MirrorKind and KwLayer him self.
      //--- Also, take care about that, only allowed settings remain.
      if (this.keyOrId != null)
      {
        this.knittingTechnology = this.keyOrId.Value.KnittingTechnology;
        this.mirrorKind = this.keyOrId.Value.MirrorKind;
        this.kwLayer = this.keyOrId.Value.KnittingLayer;

        //--- don't allow deselecting technology or sides when it's only one available!
        if(this.knittingTechnology.HasValue && !this.KnittingTechnologyItems.Any())
        {
          this.knittingTechnology = null;
        }
        else if(this.knittingTechnology == null && this.IsMirrorKindSelectionEnable && this.KnittingTechnologyItems.Count() == 1)
        {
          this.knittingTechnology = this.KnittingTechnologyItems.First().Value;
        }
        else if (this.knittingTechnology == null && this.KnittingTechnologyItems.Count() == 1)
        {
          this.knittingTechnology = this.KnittingTechnologyItems.First().Value;
        }

        // Uses the same single-item rule as for technology, applied to KwLayer.
        if (this.kwLayer == null && this.IsMirrorKindSelectionEnable && this.KwLayerItems.Count() == 1)
        {
          this.kwLayer = this.KwLayerItems.First().Value;
        }
        else if (this.kwLayer == null && this.KwLayerItems.Count() == 1)
        {
          this.kwLayer = this.KwLayerItems.First().Value;
        }

        //--- Hide KwLayerItems when IsAutomaticAllowed is Ok, but actual selection isn't supported
        if(this.kwLayer.HasValue && !this.KwLayerItems.Any())
        {
          this.kwLayer = null;
        }

        //--- Select first technology when nothing is selected, but routing doesn't allow automatic and there are available technologies!
        if (this.knittingTechnology == null && this.KnittingTechnologyItems.Any() && !this.ParentViewModel.IsAutomaticAllowed)
        {
          this.knittingTechnology = this.KnittingTechnologyItems.First().Value;
        }

        //--- Select first value when nothing is selected, but routing doesn't allow automatic and there are available layers!
        if (this.kwLayer == null && this.KwLayerItems.Any() && !this.ParentViewModel.IsAutomaticAllowed)
        {
          this.kwLayer = this.KwLayerItems.First().Value;
        }

        //--- Select first mirror kind when nothing is selected, but routing doesn't allow automatic and there are available mirror kinds!
        if (this.mirrorKind == null && this.MirrorKindItems.Any() && !this.ParentViewModel.IsAutomaticAllowed)
        {
          this.mirrorKind = this.MirrorKindItems.First().Value;
        }

        // Notifications are raised only after all fields are settled, so bindings read one
        // consistent state.
        OnPropertyChanged(()=> this.KnittingTechnology);
        OnPropertyChanged(() => this.KwLayer);
        OnPropertyChanged(() => this.MirrorKind);
        
        OnPropertyChanged(() => this.SelectedKnittingTechnologyItemViewModel);
        OnPropertyChanged(() => this.SelectedKwLayerItemViewModel);
        OnPropertyChanged(() => this.SelectedMirrorKindItemViewModel);

        OnPropertyChanged(() => this.IsKnittingTechnologyVisible);
        OnPropertyChanged(() => this.IsKwLayerVisible);
        OnPropertyChanged(() => this.IsKwLayerPresenterVisible);
        OnPropertyChanged(() => this.IsMirrorKindVisible);
        OnPropertyChanged(() => this.CurrentRegionizedModuleViewModel);
      }
    }

    private void OnKeyOrIdChanged()
    {
      // Passes this item as the sender to every subscriber.
      this.keyOrIdChangedWeakEvent.FireEvent(this, EventArgs.Empty);
    }
  }
}
