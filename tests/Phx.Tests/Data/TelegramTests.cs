using System;
using System.Linq;
using Phx.Components.Data.Repository;
using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// The repositories talk in telegrams: a command or response with a label and data sets, sent
  /// between program instances as bytes (a telegram cut short is refused) or kept as XML (the
  /// outgoing queue of a share).
  /// </summary>
  public class TelegramTests
  {
    [Fact]
    public void Telegram_SurvivesBytesAndXml_AndACutTelegramIsRefused()
    {
      var label = Guid.NewGuid();
      var command = new Telegram(TelegramCommand.GetElementContent, label)
      {
        [CommandParameter.ItemId] = "4711",
        ["_hidden"] = "x",
      };

      byte[] bytes = command.GetBytes();
      Telegram read = Telegram.LoadTelegram(bytes);
      Assert.Equal(TelegramCommand.GetElementContent, read.Command);
      Assert.Null(read.Response);
      Assert.Equal(label, read.Label);
      Assert.Equal("4711", read[CommandParameter.ItemId]);
      // Data sets named like control parameters are not listed.
      Assert.Equal(new[] { CommandParameter.ItemId.ToString() }, read.DataSetEntries().Select(e => e.Key));

      Assert.Null(Telegram.LoadTelegram(bytes.Take(bytes.Length - 2).ToArray()));

      Telegram fromXml = Telegram.LoadTelegram(command.GetXml());
      Assert.Equal(TelegramCommand.GetElementContent, fromXml.Command);
      Assert.Equal(label, fromXml.Label);
      Assert.Equal("4711", fromXml[CommandParameter.ItemId]);
    }

    [Fact]
    public void Response_IsLastUnlessMarked_AndCountsTransactionsFromZero()
    {
      var response = new Telegram(TelegramResponse.Ok, Guid.Empty);
      Assert.True(response.IsLast);
      Assert.Equal(0UL, response.TransactionNumber);

      response.IsLast = false;
      response.TransactionNumber = 12;
      Telegram read = Telegram.LoadTelegram(response.GetBytes());
      Assert.False(read.IsLast);
      Assert.Equal(12UL, read.TransactionNumber);
      Assert.Equal(TelegramResponse.Ok, read.Response);

      read.IsLast = true;
      Assert.True(Telegram.LoadTelegram(read.GetBytes()).IsLast);
    }
  }
}
