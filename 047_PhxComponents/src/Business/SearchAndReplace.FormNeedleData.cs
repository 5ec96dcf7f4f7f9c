/*
 * Builds the delete and insert drawing attributes for form-flag needle data from the current
 * search constraints and replace list, and stores them on ReplaceNeedleDataHandler. Six flags are
 * computed first, then separate blocks build a delete attribute from the searched front flags and
 * module regions and an insert attribute from the replace entries. The blocks run in a fixed
 * order, and the later clear and remove-all cases overwrite whatever delete attribute the earlier
 * blocks stored.
 */
using System.Linq;
using System.Reflection;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Business.Localizing;
using Phx.Components.Technic;

namespace Phx.Components.Business
{
  internal partial class SearchAndReplace : ISearchAndReplace
  {
    private void CreateAndInitDrawingAttributeFormNeedleData()
    {
      // Front values are split by the mask 65024: bits outside it count as a form here, and -1
      // marks an unused value. For example, 65025 & ~65024 gives 1, which is a form, while 65024
      // alone gives 0, which is not.
      bool searchHasFrontForm = CurrentStatus.SearchConstraintsNeedleData.Any(itm =>
        NeedleDataKind.FormFlags == itm.Kind && (-1 != itm.ValueFront && 0 != (itm.ValueFront & ~65024)));
      bool replaceHasFrontForm = CurrentStatus.ReplaceListNeedleData.Any(itm =>
        NeedleDataKind.FormFlags == itm.Kind && (-1 != itm.ValueFront && 0 != (itm.ValueFront & ~65024)));
      bool searchHasModuleRegion = CurrentStatus.SearchConstraintsNeedleData.Any(itm =>
        NeedleDataKind.FormFlags == itm.Kind && -1 != (int)itm.ValueRear && 0 != (int)itm.ValueRear);
      bool replaceHasModuleRegion = CurrentStatus.ReplaceListNeedleData.Any(itm =>
        NeedleDataKind.FormFlags == itm.Kind && null != itm.RegionizedModule);
      // A form-flag entry with front 0 and no module means the replace clears the form. An entry
      // with front and rear both -1 and no module means it removes everything.
      bool replaceClearsForm = CurrentStatus.ReplaceListNeedleData.Any(itm =>
        NeedleDataKind.FormFlags == itm.Kind && 0 == itm.ValueFront && null == itm.RegionizedModule);
      bool replaceRemovesAll = CurrentStatus.ReplaceListNeedleData.Any(itm =>
        NeedleDataKind.FormFlags == itm.Kind && -1 == itm.ValueFront && -1 == itm.ValueRear && null == itm.RegionizedModule);
      // Both attributes are reset so nothing from an earlier call survives. As a result, the null
      // check in the first block always creates a new delete attribute.
      this.ReplaceNeedleDataHandler.DrawingAttributeDeleteFormFlags = (IDrawingAttribute.IDrawingAttributeDelete) null;
      this.ReplaceNeedleDataHandler.DrawingAttributeInsertFormFlags = (IDrawingAttribute.IDrawingAttributeFormNeedleData) null;
      // formFlags is shared by both delete blocks, so flags gathered from the front values are
      // still set when the module-region block adds its own.
      var formFlags = (FormFlags) 0;
      if (searchHasFrontForm & replaceHasFrontForm)
      {
        IDrawingAttribute.IDrawingAttributeFormNeedleData deleteFormNeedleData = (IDrawingAttribute.IDrawingAttributeFormNeedleData) null;
        if (this.ReplaceNeedleDataHandler.DrawingAttributeDeleteFormFlags == null)
        {
          deleteFormNeedleData = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeFormNeedleData>();
          deleteFormNeedleData.DoDelete = true;
        }
        else
          deleteFormNeedleData = this.ReplaceNeedleDataHandler.DrawingAttributeDeleteFormFlags as IDrawingAttribute.IDrawingAttributeFormNeedleData;
        // The `as` cast yields null if the stored delete attribute is not a form-needle-data
        // attribute, and then this block is skipped.
        if (deleteFormNeedleData != null)
        {
          // Shape parts of all search modules with a set front value are OR-ed together, so a
          // shape is deleted if any searched module carries it.
          foreach (SearchConstraintNeedleData searchNeedleData in CurrentStatus.SearchConstraintsNeedleData)
          {
            if (NeedleDataKind.FormFlags == searchNeedleData.Kind && -1 != searchNeedleData.ValueFront)
              formFlags |= (FormFlags) (searchNeedleData.ValueFront & ~65024);
          }
          deleteFormNeedleData.CheckAndSetShapeFlags(formFlags);
          this.ReplaceNeedleDataHandler.DrawingAttributeDeleteFormFlags = (IDrawingAttribute.IDrawingAttributeDelete) deleteFormNeedleData;
        }
      }
      // If the front-form block already stored a delete attribute, this block reuses it and adds
      // to it instead of creating a second one.
      if (searchHasModuleRegion & replaceHasModuleRegion)
      {
        IDrawingAttribute.IDrawingAttributeFormNeedleData deleteFormNeedleData = (IDrawingAttribute.IDrawingAttributeFormNeedleData) null;
        if (this.ReplaceNeedleDataHandler.DrawingAttributeDeleteFormFlags == null)
        {
          deleteFormNeedleData = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeFormNeedleData>();
          deleteFormNeedleData.DoDelete = true;
        }
        else
          deleteFormNeedleData = this.ReplaceNeedleDataHandler.DrawingAttributeDeleteFormFlags as IDrawingAttribute.IDrawingAttributeFormNeedleData;
        if (deleteFormNeedleData != null)
        {
          foreach (SearchConstraintNeedleData searchNeedleData in CurrentStatus.SearchConstraintsNeedleData)
          {
            if (NeedleDataKind.FormFlags == searchNeedleData.Kind && 0 != (int) searchNeedleData.ValueRear)
            {
              // Only the bits inside the mask 65024 are taken from the rear value. Its low 16 bits
              // are then matched against module keys.
              formFlags |= (FormFlags) ((long) searchNeedleData.ValueRear & 65024L);
              IModuleRegionHost regionOrCarrierHost = PatternProjectData.ModuleCollection.ModuleRegionHosts.FirstOrDefault(itm => itm.Module.Key.Key == (ushort) searchNeedleData.ValueRear);
              if (regionOrCarrierHost != null)
              {
                // Each matching constraint overwrites ModuleRegionHost, so the last matching
                // search entry decides the host.
                deleteFormNeedleData.ModuleRegionHost = regionOrCarrierHost;
                deleteFormNeedleData.ModuleRegionHost.Module.MetaData.ActiveRegionKind = regionOrCarrierHost.Module.Key.ModuleRegionKind;
                deleteFormNeedleData.CheckAndSetShapeFlags(formFlags, regionOrCarrierHost.Module.ModuleType);
              }
            }
          }
          // A final call without a module type applies the accumulated flags, including any flags
          // gathered on entries that found no region host.
          deleteFormNeedleData.CheckAndSetShapeFlags(formFlags);
          this.ReplaceNeedleDataHandler.DrawingAttributeDeleteFormFlags = (IDrawingAttribute.IDrawingAttributeDelete) deleteFormNeedleData;
        }
      }
      if (replaceHasFrontForm | replaceHasModuleRegion)
      {
        var insertFormFlags = (FormFlags) 0;
        this.ReplaceNeedleDataHandler.DrawingAttributeInsertFormFlags = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeFormNeedleData>();
        // The insert attribute is set up with empty flags first. The flags collected in the loop
        // are applied after it finishes.
        this.ReplaceNeedleDataHandler.DrawingAttributeInsertFormFlags.CheckAndSetShapeFlags(insertFormFlags);
        this.ReplaceNeedleDataHandler.DrawingAttributeInsertFormFlags.DoDelete = false;
        IModuleRegionHost regionOrCarrierHost = null;
        foreach (ReplaceNeedleData replaceNeedle in CurrentStatus.ReplaceListNeedleData)
        {
          if (NeedleDataKind.FormFlags == replaceNeedle.Kind)
          {
            insertFormFlags |= (FormFlags) (replaceNeedle.ValueFront & ~65024);
            if (replaceNeedle.RegionizedModule != null)
            {
              insertFormFlags |= (FormFlags) ((long) replaceNeedle.ValueFront & 65024L);
              var moduleCollection = PatternProjectData.ModuleCollection;
              IModuleData regionizedModuleData = (IModuleData) replaceNeedle.RegionizedModule;
              // The region kind is read before the module may be replaced by its resolved copy, so
              // it comes from the replace entry's own module.
              ModuleRegionKind moduleRegionKind = regionizedModuleData.Key.ModuleRegionKind;
              // A module that is not local and attached is looked up by its Id in the search
              // target state before being localized.
              if (!regionizedModuleData.IsLocalAndAttached)
              {
                var processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
                processUnitSharedMethods.State = SearchTargetStateData;
                IModuleData ke;
                processUnitSharedMethods.GetKeDataFromGuid(regionizedModuleData.Id, out ke);
                regionizedModuleData = ke;
              }
              IModuleData module;
              // The module is localized into the search target's module collection, and its
              // unflagged key then selects the region host in PatternProjectData.
              DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(regionizedModuleData, SearchTargetStateData.PatternProject.ModuleCollection, out module, true);
              regionOrCarrierHost = moduleCollection.GetModuleRegionHost(module.Key.UnFlaggedKey);
              if (regionOrCarrierHost != null)
                regionOrCarrierHost.Module.MetaData.ActiveRegionKind = moduleRegionKind;
            }
          }
        }
        // When several replace entries carry modules, the host found for the last one is kept.
        // Without a host, the flags are set without a module type.
        this.ReplaceNeedleDataHandler.DrawingAttributeInsertFormFlags.ModuleRegionHost = regionOrCarrierHost;
        if (regionOrCarrierHost == null)
          this.ReplaceNeedleDataHandler.DrawingAttributeInsertFormFlags.CheckAndSetShapeFlags(insertFormFlags);
        else
          this.ReplaceNeedleDataHandler.DrawingAttributeInsertFormFlags.CheckAndSetShapeFlags(insertFormFlags, regionOrCarrierHost.Module.ModuleType);
      }
      // A clearing replace discards any delete attribute built above and stores a new one that has
      // no shape flags.
      if (replaceClearsForm)
      {
        IDrawingAttribute.IDrawingAttributeFormNeedleData deleteFormNeedleData = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeFormNeedleData>();
        deleteFormNeedleData.DoDelete = true;
        this.ReplaceNeedleDataHandler.DrawingAttributeDeleteFormFlags = (IDrawingAttribute.IDrawingAttributeDelete) deleteFormNeedleData;
      }
      // Remove-all is checked last, so its plain delete attribute overrides every earlier delete
      // setting.
      if (!replaceRemovesAll)
        return;
      this.ReplaceNeedleDataHandler.DrawingAttributeDeleteFormFlags = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>();
    }
  }
}
