/*
 * Checks the KnitLan telegram classes. It tests the byte layout of TelegramBuffer, and that
 * TelegramBase.Parse, given a buffer's text, returns the same telegram type with the same field
 * values. Receive is the shared round trip: it uses a buffer's length prefix to cut out the text,
 * parses it and asserts the type matches. The last tests feed Parse hand-written text to cover
 * unknown names and fields that don't parse.
 */
using System;
using System.Text;
using Phx.Components.Business.KnitLan;
using Xunit;

namespace Phx.Tests.SendToMachineApp
{
  /// <summary>
  /// The knitLAN telegram rules KnitLan rests on: a block is a 4-byte little-endian length counting
  /// itself, then the UTF-16LE text ending in '\0'; Parse picks the telegram by its name; each
  /// field is read up to the next ';' except the last one, which runs to the end.
  /// </summary>
  public class TelegramTests
  {
    [Fact]
    public void Buffer_IsLengthPrefixThenUtf16TextWithItsNul()
    {
      byte[] buffer = new OpenTelegram().TelegramBuffer;

      // "OPEN;\0" is 6 UTF-16 characters, or 12 bytes. Adding the 4-byte prefix gives 16, which is
      // also the value the prefix holds.
      Assert.Equal(16, buffer.Length);
      Assert.Equal(16, BitConverter.ToInt32(buffer, 0));
      Assert.Equal("OPEN;\0", Encoding.Unicode.GetString(buffer, 4, buffer.Length - 4));
    }

    [Fact]
    public void Parse_OfASentBlock_GivesTheTelegramAndItsFields()
    {
      var ok = (OpenOkTelegram)Receive(new OpenOkTelegram(7));
      Assert.Equal(7, ok.GetOnlineId());
      // Only the id is given to the constructor. The version read back is
      // TelegramBase.KnitTPServerVersion.
      Assert.Equal(TelegramBase.KnitTPServerVersion, ok.GetKnitTPServerVersion());

      var ready = (ActionReadyTelegram)Receive(new ActionReadyTelegram(FileType.ecFileTyp_Sin, OnlineError.ecOnlineError_SinNotLoaded));
      Assert.Equal(FileType.ecFileTyp_Sin, ready.GetFileType());
      Assert.Equal(OnlineError.ecOnlineError_SinNotLoaded, ready.GetError());

      var binary = (TransferBinaryTelegram)Receive(new TransferBinaryTelegram(BinaryOperation.UploadPattern, "pattern.zip"));
      Assert.Equal(BinaryOperation.UploadPattern, binary.GetOperation());
      Assert.Equal("pattern.zip", binary.GetFileName());
    }

    [Fact]
    public void LastField_KeepsItsSemicolonsAndTheOthersStopAtTheNext()
    {
      // The command parameter is the last field, so "EALL;EAY" keeps its ';' whole.
      var request = (RequestTelegram)Receive(new RequestTelegram(RequestType.ecReqTyp_Cmd, "EALL;EAY"));
      Assert.Equal(RequestType.ecReqTyp_Cmd, request.GetRequestType());
      Assert.Equal("EALL;EAY", request.GetParam());

      // The content is the last field and keeps "START;\nEND;" intact, while the name, type and
      // error fields each stop at the next ';'.
      var file = (TransferFileTelegram)Receive(new TransferFileTelegram("a.sin", FileType.ecFileTyp_Sin, OnlineError.ecOnlineError_None, "START;\nEND;"));
      Assert.Equal("a.sin", file.GetFileName());
      Assert.Equal(FileType.ecFileTyp_Sin, file.GetFileType());
      Assert.Equal(OnlineError.ecOnlineError_None, file.GetError());
      Assert.Equal("START;\nEND;", file.GetContent());
    }

    [Fact]
    public void Parse_OfAnUnknownName_GivesAnUnknownTelegram()
    {
      // A name Parse does not know gives UnknownTelegram. The reply reporting such a name carries
      // that name in its Name field.
      Assert.IsType<UnknownTelegram>(TelegramBase.Parse("NEWTELEGRAM;X=1\0"));
      var reply = Assert.IsType<UnknownReplyTelegram>(TelegramBase.Parse("UNKNOWNREPLYTELEGRAM;Name=NEWTELEGRAM\0"));
      Assert.Equal("NEWTELEGRAM", reply.GetUnknownTelegramName());
    }

    [Fact]
    public void FieldsThatDoNotParse_FallBackToTheirDefaults()
    {
      // A Type and Error that don't parse give ecFileTyp_All and ecOnlineError_None, and a
      // non-numeric Id gives 0.
      var ready = (ActionReadyTelegram)TelegramBase.Parse("READY;Type=x;Error=y\0");
      Assert.Equal(FileType.ecFileTyp_All, ready.GetFileType());
      Assert.Equal(OnlineError.ecOnlineError_None, ready.GetError());
      Assert.Equal(0, ((OpenOkTelegram)TelegramBase.Parse("OPENOK;Id=v\0")).GetOnlineId());
    }

    private static TelegramBase Receive(TelegramBase sent)
    {
      byte[] buffer = sent.TelegramBuffer;
      // Skips the 4-byte prefix and takes the prefix length minus 4 bytes, so the parsed text is
      // exactly what the prefix counts, including its '\0'.
      TelegramBase received = TelegramBase.Parse(Encoding.Unicode.GetString(buffer, 4, BitConverter.ToInt32(buffer, 0) - 4));
      Assert.IsType(sent.GetType(), received);
      return received;
    }
  }
}
