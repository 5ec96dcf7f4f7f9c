/*
 * Builds the LOADNAME telegram, "LOADNAME;Type=" with the file type's integer value and a null
 * character, and reads the type back. GetFileType returns ecFileTyp_All when "Type=" is missing or
 * its value does not parse.
 */
using System;

namespace Phx.Components.Business.KnitLan
{
	public class LoadNameTelegram : TelegramBase
	{
		public LoadNameTelegram(FileType fileType)
		{
			var commandLine = $"LOADNAME;Type={(int) fileType}{(char) Char.MinValue}";
			CreateBuffer(commandLine);
		}

		public static LoadNameTelegram CreateBySerialize()
		{
			var telegram = new LoadNameTelegram(FileType.ecFileTyp_All);
			telegram.telegramBuffer = null;
			return telegram;
		}

		public FileType GetFileType()
		{
			string paramName = "Type=";
			string content = this.GetTextFromBuffer();
			int index = content.IndexOf(paramName);

			if (index > 0)
			{
				content = content.Substring(index);
				content = content.Substring(paramName.Length);

				// Type is the only key, so the whole rest of the text is parsed and no ';' is
				// looked for.
				if (int.TryParse(content, out var paramValue))
				{
					return (FileType)paramValue;
				}
			}

			return FileType.ecFileTyp_All;
		}
	}
}
