/*
 * Builds the PATTERNTYPEREADY telegram, "PATTERNTYPEREADY;Type=" with the pattern type as an
 * integer and a null character, and reads the type back. CreateBySerialize returns an instance
 * whose buffer is cleared, and GetPatternType returns ecNoPatternLoaded when the key is missing or
 * the value does not parse.
 */
using System;

namespace Phx.Components.Business.KnitLan
{
	public class PatternTypeReadyTelegram : TelegramBase
	{
		public PatternTypeReadyTelegram(PatternType patternType)
		{
			var commandLine = $"PATTERNTYPEREADY;Type={(int) patternType}{(char) Char.MinValue}";
			CreateBuffer(commandLine);
		}

		public static PatternTypeReadyTelegram CreateBySerialize()
		{
			var telegram = new PatternTypeReadyTelegram(PatternType.ecNoPatternLoaded);
			telegram.telegramBuffer = null;
			return telegram;
		}

		public PatternType GetPatternType()
		{
			string paramName = "Type=";
			string content = this.GetTextFromBuffer();
			int index = content.IndexOf(paramName);

			if (index > 0)
			{
				content = content.Substring(index);
				content = content.Substring(paramName.Length);

				// Type is the last and only key, so the rest of the text is parsed whole.
				if (int.TryParse(content, out var paramValue))
				{
					return (PatternType)paramValue;
				}
			}

			return PatternType.ecNoPatternLoaded;
		}
	}
}
