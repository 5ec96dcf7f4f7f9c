/*
 * Builds the UNKNOWNTELEGRAM telegram, "UNKNOWNTELEGRAM;Name=" with a name and a null character,
 * and reads the name back. Since Name is the only key, the getter returns everything after it, or
 * an empty string if it is missing.
 */
namespace Phx.Components.Business.KnitLan
{
	public class UnknownTelegram : TelegramBase
	{
		public UnknownTelegram(string unknownTelegramName)
		{
			var commandLine = "UNKNOWNTELEGRAM" + ";Name=" + unknownTelegramName + (char)0;
			CreateBuffer(commandLine);
		}

		public static UnknownTelegram CreateBySerialize()
		{
			var telegram = new UnknownTelegram(string.Empty);
			telegram.telegramBuffer = null;
			return telegram;
		}

		public string GetUnknownTelegramName()
		{
			string paramName = "Name=";
			string content = this.GetTextFromBuffer();
			int index = content.IndexOf(paramName);

			if (index > 0)
			{
				content = content.Substring(index);
				content = content.Substring(paramName.Length);
				return content;
			}

			return string.Empty;
		}
	}
}
