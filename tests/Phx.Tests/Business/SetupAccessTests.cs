/*
 * Writes setup XML to a new temp file and loads it into a Setup built with a track count and a
 * number of carriers per track. Entries are then read back through the group-specific getters. One
 * rich file, File2, covers lookups, units, skipped entries and carrier names. A theory of small
 * files covers every input that makes Load return false, and a failed load is shown to clear an
 * earlier successful one. GetFdf is tested on its own for naming a carrier from its index.
 */
using System.IO;
using SetupAccess;
using Xunit;

namespace Phx.Tests.Business
{
  public class SetupAccessTests
  {
    private static string WriteSetup(string content)
    {
      // Each call gets its own temp subdirectory, so tests never read one another's files.
      string path = Path.Combine(Directory.CreateTempSubdirectory("setup").FullName, "machine.setup");
      File.WriteAllText(path, content);
      return path;
    }

    /// <summary>
    /// A FileVersion 2 file. NPR and SFOI4 are malformed entries Load must skip, and
    /// _SOMETHING-NEW-DATA_ is an empty group it must tolerate.
    /// </summary>
    private const string File2 = @"<Setup FileVersion=""2"">
  <_MSEC-DATA_><MS1 Value=""1.5"" Comment=""a"" /></_MSEC-DATA_>
  <_MSECIND-DATA_><MS1 Value=""9"" Comment=""b"" /><MS7 Value=""7.25"" Comment=""c"" /></_MSECIND-DATA_>
  <_NP-DATA_><NP1 Value=""12.5mm"" Comment="""" /><NP2 Value=""10.5"" Comment="""" /></_NP-DATA_>
  <_NPR-DATA_><NPR Value=""1,2,3"" Comment=""short"" /></_NPR-DATA_>
  <_SFOI-DATA_><SFOI3-2 Value="",2.5,,"" Comment="""" BackCorr="""" /><SFOI4 Value=""1,2,3,4"" Comment=""no group"" /></_SFOI-DATA_>
  <_MSECK-DATA_><MSECK Value=""1.5,3"" Comment="""" /></_MSECK-DATA_>
  <_YLCRIGHTYC-DATA_><Wheel2 Value=""1"" Comment=""right"" /></_YLCRIGHTYC-DATA_>
  <_YLCLEFT-DATA_><Wheel9 Value=""1"" Comment=""old left"" /></_YLCLEFT-DATA_>
  <_YCI-DATA_><YCI1-Y2B Value=""1"" Comment=""yc"" /></_YCI-DATA_>
  <_YU-DATA_><Y-8B Value=""1"" Comment=""yu"" /></_YU-DATA_>
  <_WpF-DATA_><WpF1 Value="",3,5,1"" Comment=""aux"" /></_WpF-DATA_>
  <_COMMENT-DATA_ />
  <_SOMETHING-NEW-DATA_ />
</Setup>";

    [Fact]
    public void Load_ReadsTheGroupsAndResolvesEntriesByGroupAndName()
    {
      var setup = new Setup(8, 2);

      // Load still returns true although some entries are skipped.
      Assert.True(setup.Load(WriteSetup(File2)));

      // _MSEC-DATA_ first, _MSECIND-DATA_ only when the name is not there.
      Assert.Equal(1.5, setup.GetMSECElement("MS1").Value);
      // MS7 exists only in _MSECIND-DATA_, so the fallback finds it; MS1 is in both groups, and
      // 1.5 from _MSEC-DATA_ wins over 9.
      Assert.Equal(7.25, setup.GetMSECElement("MS7").Value);
      // MS8 is in neither group.
      Assert.Null(setup.GetMSECElement("MS8"));
      var mseck = setup.GetMSECKElement();
      // "1.5,3" splits into the value 1.5 and a row count of 3.
      Assert.Equal((1.5, 3), (mseck.Value, mseck.Rows));

      // A trailing "mm" marks millimetres.
      Assert.Equal((12.5, true), (setup.GetNPElement(1).Value, setup.GetNPElement(1).IsMM));
      Assert.Equal((10.5, false), (setup.GetNPElement(2).Value, setup.GetNPElement(2).IsMM));

      // Entries with the wrong number of fields are skipped, the rest of the file still loads.
      Assert.Null(setup.GetNPRElement());
      // Unlike SFOI3-2, the only SFOI4 entry has no "-group" part in its name, so nothing is
      // found.
      Assert.Null(setup.GetSFOIElement(4, 0));

      // Empty tensions stay unset, an empty feed wheel tension means 1.
      var sfoi = setup.GetSFOIElement(3, 2);
      Assert.Null(sfoi.WorkTension);
      Assert.Equal(2.5, sfoi.LowerTension);
      Assert.Equal(1, sfoi.FeedWheelTension);
      Assert.Null(sfoi.TensionReturnCorrection);

      // Carrier names: the YCI group always uses the four-per-track names (index 5 is 2B), the
      // YU group the names of this machine (8 tracks, 2 per track: index 15 is 8B).
      Assert.Equal("yc", setup.GetYCElement(1, 5).Comment);
      // Eight tracks of four names give indices 0 to 31, so 32 finds nothing.
      Assert.Null(setup.GetYCElement(1, 32));
      Assert.Equal("yu", setup.GetYUElement(15).Comment);
      // Eight tracks of two carriers give indices 0 to 15.
      Assert.Null(setup.GetYUElement(16));

      Assert.Equal("aux", setup.GetWpFElement(1).Comment);
    }

    [Fact]
    public void Load_YarnMeasureWheels_OneToEightAreRight_OthersAndTheOldLayoutLeft()
    {
      var setup = new Setup(8, 4);

      Assert.True(setup.Load(WriteSetup(File2)));

      // Wheel2 comes from _YLCRIGHTYC-DATA_.
      Assert.Equal("right", setup.GetYLCElement(2).Comment);
      // Wheel9 is beyond 8 and comes from the old _YLCLEFT-DATA_ group.
      Assert.Equal("old left", setup.GetYLCElement(9).Comment);
      // Neither group has a Wheel1 entry.
      Assert.Null(setup.GetYLCElement(1));
    }

    [Theory]
    [InlineData(@"<Setup><_RS-DATA_ /></Setup>")]
    [InlineData(@"<Setup FileVersion=""4"" />")]
    [InlineData(@"<Setup FileVersion=""x"" />")]
    [InlineData(@"<Setup FileVersion=""2""><_RS-DATA_><RS1 Value=""1.5"" Comment="""" /></_RS-DATA_></Setup>")]
    [InlineData(@"<Setup FileVersion=""2""><_MSEC-DATA_><MS1 Value=""1"" /></_MSEC-DATA_></Setup>")]
    [InlineData(@"<Setup FileVersion=""2"">")]
    public void Load_BadVersionOrEntry_ReturnsFalse(string content)
    {
      // The cases in order are: no FileVersion, version 4, a non-numeric version, an _RS-DATA_
      // entry in a version 2 file, an entry without Comment, and XML cut off before its end tag.
      Assert.False(new Setup(8, 2).Load(WriteSetup(content)));
    }

    [Fact]
    public void Load_MissingFile_ReturnsFalseAndDropsTheEarlierFile()
    {
      var setup = new Setup(8, 2);
      Assert.True(setup.Load(WriteSetup(File2)));

      // The directory does not exist, so the file cannot be read.
      Assert.False(setup.Load(Path.Combine(Path.GetTempPath(), "no-such-dir", "none.setup")));

      // MS1, loaded by the earlier call, is gone after the failed load.
      Assert.Null(setup.GetMSECElement("MS1"));
    }

    [Theory]
    [InlineData(2, false, 17, "9B")]
    [InlineData(4, false, 17, "5B")]
    [InlineData(4, true, 17, "")]
    [InlineData(4, false, 32, "")]
    public void GetFdf_NamesTheCarrierByTheCarriersPerTrack(int perTrack, bool tandem, int index, string expected)
    {
      // The track is index / perTrack + 1, and the letter follows index % perTrack. With 2 per
      // track, 17 gives track 8 + 1 = 9 and remainder 1, so 9B; with 4 per track it gives 4 + 1 =
      // 5, so 5B. Tandem, and index 32 (past 8 × 4), give an empty name.
      Assert.Equal(expected, new Setup(8, perTrack).GetFdf(index, tandem, 8, perTrack));
    }
  }
}
