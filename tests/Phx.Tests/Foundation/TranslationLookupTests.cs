/*
 * Checks TranslationManager's lookups against the loaded resource text, and the fallback text each
 * lookup returns when its key or id is not found.
 */
using System;
using Phx.Translation;
using Xunit;

namespace Phx.Tests.Foundation
{
  /// <summary>
  /// The translation lookups the programs show their texts with (032), and their fallbacks for keys
  /// the resource lacks.
  /// </summary>
  public class TranslationLookupTests
  {
    [Fact]
    public void Translation_KnownKeyGivesTheResourceText_UnknownKeyTheMarkedName()
    {
      // The resource text is returned as stored, with its {0} placeholder unformatted. An unknown
      // key returns its own name marked with "#KM ".
      Assert.Equal("No connection to the machine at {0}.", TranslationManager.Translation["SendToMachine_ConnectFailed"].ToString());
      Assert.Equal("#KM NoSuchKey_InAnyResource", TranslationManager.Translation["NoSuchKey_InAnyResource"].ToString());
    }

    [Fact]
    public void MissingDatabaseTexts_FallBackEachInItsOwnWay()
    {
      var id = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");

      // For an unknown guid, the KDB lookup returns KDB_ followed by the guid in upper case. The
      // YDB lookup returns an empty string, and the SI lookup returns SI_ID plus the number,
      // marked with #KM.
      Assert.Equal("KDB_0F8FAD5B-D9CB-469F-A165-70867728950E", TranslationManager.GetTextByKDB(id));
      Assert.Equal(string.Empty, TranslationManager.GetTextByYDB(id));
      Assert.Equal("#KM SI_ID4711", TranslationManager.GetTextForSI(4711));
    }

    [Fact]
    public void GidText_InlineTextFollowsTheId_EnglishPartUnderEnglish_PlainTextUnchanged()
    {
      // After the braced id and ':' comes the inline text. With a '|', the part after it is
      // returned here; text without an id is returned unchanged.
      Assert.Equal("English", TranslationManager.GetTextByGIDStandard("gid:{0F8FAD5B-D9CB-469F-A165-70867728950E}:Lokal|English"));
      Assert.Equal("Only", TranslationManager.GetTextByGIDStandard("gid:{0F8FAD5B-D9CB-469F-A165-70867728950E}:Only"));
      Assert.Equal("no id here", TranslationManager.GetTextByGIDStandard("no id here"));
    }
  }
}
