/*
 * Round-trips a machine report through XML. ReadXml parses the source text, WriteXml writes a
 * second file, and a new instance reads that file, so each assert checks what survived both
 * directions. The source has a header, a pattern section with its tables and one mcData of type
 * requirement. Because no description mcData is given, McDataDescription stays null. A second test
 * writes a KnittingTechniqueTable by itself into a pattern element.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.MachineReport;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// The machine report (the .cfgx beside a knit program) written by the report and read back
  /// keeps its header, pattern tables and machine requirement.
  /// </summary>
  public class MachineReportTests
  {
    /// <summary>
    /// Each table holds exactly one item so the asserts can use Single(). Ids and values differ so
    /// that a swapped field shows up.
    /// </summary>
    private const string Report =
      "<configData><header><version>1.5</version><title>P1</title><mcName>CMS 530</mcName><date>2024-03-05</date><time>09:05</time></header>" +
      "<pattern><width>200</width><knittingTechnique><knittingTechniqueItem>1x1</knittingTechniqueItem><knittingTechniqueItem>Jacquard</knittingTechniqueItem></knittingTechnique><stitchLength><npType>mm</npType><stitchLengthItem id=\"3\"><value>12.50</value></stitchLengthItem></stitchLength>" +
      "<counter><counterItem id=\"3\"><value>4</value><min>1</min><max>9</max></counterItem></counter>" +
      "<mainTakeDown><mainTakeDownItem id=\"2\"><wm>10</wm><wmMax>20</wmMax></mainTakeDownItem></mainTakeDown>" +
      "<carriageSpeed><mseci>60</mseci><carriageSpeedItem id=\"1\"><value>80</value></carriageSpeedItem></carriageSpeed></pattern>" +
      "<mcData type=\"requirement\"><mcName>CMS 530</mcName><mcClass>5</mcClass><comb><type>Top</type></comb>" +
      "<needleBeds><count>2</count><needleBed type=\"front\" splitable=\"false\" racking=\"true\" /></needleBeds>" +
      "<camConfig><system id=\"1\"><bed type=\"front\"><left><needleAction>stitch</needleAction><needleAction>tuck</needleAction></left></bed>" +
      "<camModification>HoldDeepWithTuck</camModification></system></camConfig>" +
      "<yarnfeeder><yarnfeederItem id=\"1\"><yarnItem id=\"2\"><useFeedWheel /><count>3</count></yarnItem></yarnfeederItem></yarnfeeder></mcData></configData>";

    [Fact]
    public void WrittenReport_ReadsBack()
    {
      // The source file receives the constant and the written file receives WriteXml's output.
      // Both are deleted in finally even when an assert fails.
      string source = Path.GetTempFileName();
      string written = Path.GetTempFileName();
      try
      {
        File.WriteAllText(source, Report);
        var report = DependencyInjectionFactory.GetInstance<IMachineReport>();
        report.ReadXml(source);
        report.WriteXml(written);
        // A second instance reads the written file, so it cannot carry values over from the first
        // read.
        var read = DependencyInjectionFactory.GetInstance<IMachineReport>();
        read.ReadXml(written);

        Assert.Equal("P1", read.Header.Title);
        // DateAndTime joins the separate date and time elements into one DateTime with zero
        // seconds.
        Assert.Equal(new DateTime(2024, 3, 5, 9, 5, 0), read.Header.DateAndTime());
        Assert.Equal(200, read.Pattern.Width);
        // Both sides are ordered before comparing, so the order WriteXml emits the techniques in
        // does not matter. The text 1x1 reads as Technique_1x1.
        Assert.Equal(new[] { KnittingTechniquePatternEnum.Jacquard, KnittingTechniquePatternEnum.Technique_1x1 }.OrderBy(e => e), read.Pattern.KnittingTechniquePattern.Items.OrderBy(e => e));
        Assert.Equal(12.5, read.Pattern.StichlengthTable.Single().Value);
        ICounterItem counter = read.Pattern.CounterTable.Single();
        Assert.Equal("3 4 1 9", $"{counter.Id} {counter.Value} {counter.MinValue} {counter.MaxValue}");
        IMainTakeDownItem takeDown = read.Pattern.MainTakeDownTable.Single();
        // WMF comes from the item's id attribute (2), while wm and wmMax give 10 and 20.
        Assert.Equal("2 10 20", $"{takeDown.WMF} {takeDown.WM} {takeDown.WMmax}");
        Assert.Equal("60 80", $"{read.Pattern.CarriageSpeedTable.MSECI} {read.Pattern.CarriageSpeedTable.Single().Value}");

        IMcData mcData = read.McDataRequirement;
        // The comb type Top reads back as CombTopClass.
        Assert.Equal("CMS 530 5 CombTopClass", $"{mcData.McName} {mcData.mcClass} {mcData.Comb.Type}");
        Assert.True(mcData.NeedleBeds[NeedleBedType.Front].Racking);
        // Only a front bed is given, so the indexer returns null for AuxFront instead of throwing.
        Assert.Null(mcData.NeedleBeds[NeedleBedType.AuxFront]);
        ICamConfigItem cams = mcData.CamConfigTable.Single();
        // Cam actions given under left read back with the side RightToLeft.
        Assert.Equal(CarriageDirection.RightToLeft, cams.Side);
        Assert.Equal(new[] { SysFunction.Tuck, SysFunction.Stitch }.OrderBy(e => e), cams.CamFunctions.OrderBy(e => e));
        // The cam modification is kept per system: one system gives one list with one entry.
        Assert.Equal("HoldDeepWithTuck", mcData.CamConfigTable.CamModifictionsForSystem.Values.Single().Single());
        IYarnfeederYarnItem yarn = mcData.YarnfeederTable.Single().Single();
        // The expected text ends in a space because UseFeedWheel formats as empty text, even
        // though the source contains useFeedWheel.
        Assert.Equal("3 ", $"{yarn.YarnCount} {yarn.UseFeedWheel}");
        Assert.Null(read.McDataDescription);
      }
      finally
      {
        File.Delete(source);
        File.Delete(written);
      }
    }

    [Fact]
    public void KnittingTechniqueTable_WritesEveryUsedTechnique()
    {
      // The flags combine two techniques. WriteXml writes one knittingTechniqueItem per set flag,
      // Jacquard before Structure.
      var table = new KnittingTechniqueTable { UsedKnittingTechniquePattern = KnittingTechniquePatternEnum.Jacquard | KnittingTechniquePatternEnum.Structure };
      var pattern = new XElement("pattern");
      table.WriteXml(pattern);
      Assert.Equal(new[] { "Jacquard", "Structure" }, pattern.Element("knittingTechnique").Elements("knittingTechniqueItem").Select(e => e.Value));
    }
  }
}
