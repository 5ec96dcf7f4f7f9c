/*
 * Builds the TRANSFERPATTERNPROGRESS telegram, "TRANSFERPATTERNPROGRESS;State=" with the progress
 * state as an integer and a null character, and reads the state back. GetProgressState returns
 * ecProgress_None when "State=" is missing or its value does not parse as an integer.
 */
using System;

namespace Phx.Components.Business.KnitLan
{
	public class TransferPatternProgressTelegram : TelegramBase
	{
		public TransferPatternProgressTelegram(ProgressState progressState)
		{
			var commandLine = $"TRANSFERPATTERNPROGRESS;State={(int) progressState}{(char) Char.MinValue}";
			CreateBuffer(commandLine);
		}

		public static TransferPatternProgressTelegram CreateBySerialize()
		{
			var telegram = new TransferPatternProgressTelegram(ProgressState.ecProgress_None);
			telegram.telegramBuffer = null;
			return telegram;
		}

		public ProgressState GetProgressState()
		{
			string paramName = "State=";
			string content = this.GetTextFromBuffer();
			int index = content.IndexOf(paramName);

			if (index > 0)
			{
				content = content.Substring(index);
				content = content.Substring(paramName.Length);

				// State is the only key, so the whole remaining text is parsed.
				if (int.TryParse(content, out var paramValue))
				{
					return (ProgressState)paramValue;
				}
			}

			return ProgressState.ecProgress_None;
		}
	}
}
