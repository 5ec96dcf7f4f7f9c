/*
 * Builds the PATTERNTYPE request, which has no parameters: the command name, a ';' and a null
 * character.
 */
namespace Phx.Components.Business.KnitLan
{
	public class PatternTypeTelegram : TelegramBase
	{
		public PatternTypeTelegram()
		{
			var commandLine = "PATTERNTYPE;" + (char)0;
			CreateBuffer(commandLine);
		}

		public static PatternTypeTelegram CreateBySerialize()
		{
			var telegram = new PatternTypeTelegram();
			telegram.telegramBuffer = null;
			return telegram;
		}
	}
}
