/*
 * Builds and reads the LOADNAMEREADY text telegram: the command name, ";Type=" with the file type
 * as an integer, ";Name=" with the file name, then a null character. The getters search the buffer
 * text for each key and parse what follows it, and fall back to defaults when a key is missing.
 */
namespace Phx.Components.Business.KnitLan
{
	public class LoadNameReadyTelegram : TelegramBase
	{
		public LoadNameReadyTelegram(FileType fileType, string fileName)
		{
			var commandLine = $"LOADNAMEREADY;Type={(int) fileType};Name={fileName}{(char) char.MinValue}";
			CreateBuffer(commandLine);
		}

		public static LoadNameReadyTelegram CreateBySerialize()
		{
			var telegram = new LoadNameReadyTelegram(FileType.ecFileTyp_All, string.Empty);
			// Clearing the buffer drops the text that the placeholder arguments produced, so this
			// instance holds no telegram text of its own.
			telegram.telegramBuffer = null;
			return telegram;
		}

		public FileType GetFileType()
		{
			string paramName = "Type=";
			string content = this.GetTextFromBuffer();
			int index = content.IndexOf(paramName);

			// The command name always comes first, so a key built by the constructor never starts
			// at position 0.
			if (index > 0)
			{
				content = content.Substring(index);
				content = content.Substring(paramName.Length);

				// The type value ends at the next ';', which is the one before "Name="; if no ';'
				// follows, Substring throws.
				if (int.TryParse(content.Substring(0, content.IndexOf(';')), out var paramValue))
				{
					return (FileType)paramValue;
				}
			}

			return FileType.ecFileTyp_All;
		}

		public string GetFileName()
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
