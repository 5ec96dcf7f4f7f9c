using System.Collections.Generic;
using System.Reflection;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Business
{
  // The statistics tool counts, row by row, how often each setting occurs (DataCollector): racking
  // values are counted per value and racking type, with the rows they span; a row whose racking type
  // is not set counts as half-pitch racking; presser foot data is counted per foot type.
  public class StatisticsDataCollectorTests
  {
    // A row answering the control data it is asked for, and its row number.
    public class Row : DispatchProxy
    {
      public readonly Dictionary<ControlDataKind, object> ControlData = new Dictionary<ControlDataKind, object>();
      public int RowNumber;

      protected override object Invoke(MethodInfo targetMethod, object[] args)
      {
        return targetMethod.Name == "GetOrDefault" ? ControlData[(ControlDataKind)args[0]] : RowNumber;
      }
    }

    private static IRowData CreateRow(int rowNumber, sbyte racking, RackingTypeKind? type)
    {
      var row = DispatchProxy.Create<IRowData, Row>();
      var answers = (Row)(object)row;
      answers.RowNumber = rowNumber;
      var rackingType = new ControlDataRackingRearType();
      if (type.HasValue)
      {
        rackingType.SetRackingType(type.Value);
      }
      answers.ControlData[ControlDataKind.RackingRearType] = rackingType;
      answers.ControlData[ControlDataKind.RackingRearValue] = new ControlDataRackingRearValue(racking);
      return row;
    }

    [Fact]
    public void RackingValues_CountedPerValueAndType_UnsetTypeIsHalfPitch()
    {
      var items = new Dictionary<int, IStatisticRackingValueItem>();

      DataCollector.CollectRackingValues(CreateRow(5, 3, RackingTypeKind.Half), items);
      DataCollector.CollectRackingValues(CreateRow(6, 3, null), items);
      DataCollector.CollectRackingValues(CreateRow(7, -1, RackingTypeKind.Normal), items);

      Assert.Equal(new[] { 32, -10 }, items.Keys);
      Assert.Equal((RackingTypeKind.Half, (sbyte)3, 2, 5, 6), (items[32].RackingType, items[32].RelativeValue, items[32].SumCount, items[32].RowRangeInfo.From, items[32].RowRangeInfo.To));
      Assert.Equal((RackingTypeKind.Normal, (sbyte)-1, 1, 7, 7), (items[-10].RackingType, items[-10].RelativeValue, items[-10].SumCount, items[-10].RowRangeInfo.From, items[-10].RowRangeInfo.To));
    }

    // A row whose presser foot is left on auto has no foot type: it is counted as Undefined (0),
    // and the cleanup drops that entry, so only rows with a foot type are listed.
    [Fact]
    public void PresserFoot_RowWithoutType_CountedAsUndefinedAndCleanedUp()
    {
      var row = DispatchProxy.Create<IRowData, Row>();
      ((Row)(object)row).ControlData[ControlDataKind.PresserFootW] = new ControlDataPresserFootW();
      var items = new Dictionary<int, IStatisticPresserFootData>();

      DataCollector.CollectPresserFootWData(row, items);
      Assert.Equal(new[] { (int)PresserFootTypeKind.Undefined }, items.Keys);

      DataCleaner.CleanupPresserFootData(items);
      Assert.Empty(items);
    }

    // A row naming a racking correction that the table does not list is left out of the count,
    // and the collection goes on.
    [Fact]
    public void RackingCorrection_KeyNotInTheTable_IsNotCounted()
    {
      var row = DispatchProxy.Create<IRowData, Row>();
      ((Row)(object)row).ControlData[ControlDataKind.RackingCorrection] = new ControlDataRackingCorrection(new Key16(4));
      var items = new Dictionary<Key16, IStatisticTableBaseItem>();

      DataCollector.CollectRackingCorrections(row, items);
      Assert.Empty(items);
    }
  }
}
