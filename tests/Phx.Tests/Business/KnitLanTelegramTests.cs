/*
 * Builds each knitLAN telegram, turns its wire buffer back into text with TextOf, and passes that
 * text to TelegramBase.Parse. The tests check that the right subclass comes out and that its
 * getters return the values that were written. The buffer layout tested first is a 32-bit length
 * that counts its own four bytes, followed by UTF-16 text ending in a NUL. Hand-written texts then
 * cover an unknown name, a missing separator and the getters' fallbacks.
 */
using System;
using System.Text;
using Phx.Components.Business.KnitLan;
using Xunit;

namespace Phx.Tests.Business
{
  /// <summary>
  /// The knitLAN telegrams that the send to machine job exchanges: their wire layout, and how a
  /// received text is told apart and read back.
  /// </summary>
  public class KnitLanTelegramTests
  {
    /// <summary>
    /// Skips the four length bytes and decodes the rest as UTF-16 (Encoding.Unicode,
    /// little-endian), so the text keeps the trailing '\0' that Parse is handed elsewhere.
    /// </summary>
    private static string TextOf(TelegramBase telegram)
    {
      var buffer = telegram.TelegramBuffer!;
      return Encoding.Unicode.GetString(buffer, 4, buffer.Length - 4);
    }

    [Fact]
    public void Buffer_IsALengthCountingItselfThenTheUtf16Text()
    {
      var buffer = new OpenFailedTelegram("10.0.0.5").TelegramBuffer!;
      var text = "OPENFAILED;ConnectedTo=10.0.0.5\0";

      // The text has 32 characters, which take 64 bytes; with the 4 bytes of the length itself the
      // prefix reads 68.
      Assert.Equal(4 + text.Length * 2, BitConverter.ToInt32(buffer, 0));
      // The prefix equals the whole array length, so nothing follows the text.
      Assert.Equal(buffer.Length, BitConverter.ToInt32(buffer, 0));
      Assert.Equal(text, Encoding.Unicode.GetString(buffer, 4, buffer.Length - 4));
    }

    [Fact]
    public void Parse_ReadsBackWhatEachTelegramWrote()
    {
      var openOk = Assert.IsType<OpenOkTelegram>(TelegramBase.Parse(TextOf(new OpenOkTelegram(7))));
      Assert.Equal(7, openOk.GetOnlineId());
      Assert.Equal(TelegramBase.KnitTPServerVersion, openOk.GetKnitTPServerVersion());

      // The parameter is the last field, so it may hold ';' itself.
      var request = Assert.IsType<RequestTelegram>(TelegramBase.Parse(TextOf(new RequestTelegram(RequestType.ecReqTyp_Sin, "a;b.sin"))));
      // Comparing tuples checks the request type and the parameter in one assertion.
      Assert.Equal((RequestType.ecReqTyp_Sin, "a;b.sin"), (request.GetRequestType(), request.GetParam()));

      var ready = Assert.IsType<ActionReadyTelegram>(TelegramBase.Parse(TextOf(new ActionReadyTelegram(FileType.ecFileTyp_Jac, OnlineError.ecOnlineError_PatNotLoaded))));
      Assert.Equal((FileType.ecFileTyp_Jac, OnlineError.ecOnlineError_PatNotLoaded), (ready.GetFileType(), ready.GetError()));

      var failed = Assert.IsType<OpenFailedTelegram>(TelegramBase.Parse(TextOf(new OpenFailedTelegram("10.0.0.5"))));
      Assert.Equal("10.0.0.5", failed.GetConnectedIp());
    }

    [Fact]
    public void Parse_UnknownNameGivesAnUnknownTelegram_TextWithoutSeparatorThrows()
    {
      // An unrecognised telegram name still parses, as an UnknownTelegram, instead of failing.
      Assert.IsType<UnknownTelegram>(TelegramBase.Parse("SOMETHINGELSE;X=1\0"));
      // Without a ';' the name cannot be split off, and Parse throws; ThrowsAny also accepts a
      // derived exception type.
      Assert.ThrowsAny<ArgumentOutOfRangeException>(() => TelegramBase.Parse("OPEN\0"));
    }

    [Fact]
    public void Getters_FallBackToTheDefaultsForMissingOrBadFields()
    {
      // OnlineID holds no number, so GetOnlineId returns 0 rather than throwing.
      var openOk = (OpenOkTelegram)TelegramBase.Parse("OPENOK;OnlineID=x;Id=\0");
      Assert.Equal(0, openOk.GetOnlineId());

      // "Nothing" is no key=value field, so both getters return their defaults.
      var request = (RequestTelegram)TelegramBase.Parse("REQUEST;Nothing\0");
      Assert.Equal((RequestType.ecReqTyp_None, string.Empty), (request.GetRequestType(), request.GetParam()));

      // Only Error is unreadable here; it falls back to ecOnlineError_None while the file type is
      // still returned.
      var ready = (ActionReadyTelegram)TelegramBase.Parse("READY;Type=3;Error=bad\0");
      Assert.Equal((FileType.ecFileTyp_Jac, OnlineError.ecOnlineError_None), (ready.GetFileType(), ready.GetError()));
    }
  }
}
