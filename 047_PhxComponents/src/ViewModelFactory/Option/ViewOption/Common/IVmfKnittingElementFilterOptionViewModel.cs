/*
 * Holds knitting element filter settings: an overall IsFilterActive switch, region and row range
 * mark filters, and design or technic row visibility, each change reported through Changed with a
 * KnittingElementFilterOptionProperties value.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using JetBrains.Annotations;
using Phx.Components.Data;
using System;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Common
{
  public interface IVmfKnittingElementFilterOptionViewModel :
    IOptionBase
  {
    bool IsFilterActive { get; set; }
    bool IsRegionFilterActive { get; set; }
    bool IsRowRangeMarkFilterActive { get; set; }
    [CanBeNull]
    ModuleRegionKind[] SupportedKnittingElementRegionKinds { get; }
    /// <summary>
    /// Fills SupportedKnittingElementRegionKinds from module state; it and RowRangeMarks may be
    /// null, so check before use.
    /// </summary>
    void InitSupportedKnittingElementTypes(IModuleStateData moduleState);
    [CanBeNull]
    Key16[] RowRangeMarks { get; set; }
    bool ShowDesignRows { get; set; }
    bool ShowTechnicRows { get; set; }

    event EventHandler<EventArgs<KnittingElementFilterOptionProperties>> Changed;
  }
}
