/*
 * Builds the TRANSFERBINARYREADY telegram, "TRANSFERBINARYREADY;Error=" with the error code as an
 * integer and a null character, and reads the code back. GetError gives ecOnlineError_None both
 * when the key is missing and when the value does not parse, so those cases look the same as a
 * reply with no error.
 */
using System;

namespace Phx.Components.Business.KnitLan
{
	public class TransferBinaryReadyTelegram : TelegramBase
	{
		public TransferBinaryReadyTelegram(OnlineError onlineError)
		{
			var commandLine = $"TRANSFERBINARYREADY;Error={(int) onlineError}{(char) Char.MinValue}";
			CreateBuffer(commandLine);
		}

		public static TransferBinaryReadyTelegram CreateBySerialize()
		{
			var telegram = new TransferBinaryReadyTelegram(OnlineError.ecOnlineError_None);
			telegram.telegramBuffer = null;
			return telegram;
		}

		public OnlineError GetError()
		{
			string paramName = "Error=";
			string content = this.GetTextFromBuffer();
			int index = content.IndexOf(paramName);

			if (index > 0)
			{
				content = content.Substring(index);
				content = content.Substring(paramName.Length);

				if (int.TryParse(content, out var paramValue))
				{
					return (OnlineError)paramValue;
				}
			}

			return OnlineError.ecOnlineError_None;
		}
	}
}
