/*
 * Builds the TRANSFERFILE telegram with four keys in a fixed order, FileName, Type, Error and
 * Content, each after a ';', and ends it with a null character. Every getter finds its key's first
 * occurrence in the buffer text; the first three cut the value at the next ';', and Content, the
 * last key, takes the rest of the text. Missing keys give empty strings, ecFileTyp_All or
 * ecOnlineError_None.
 */
using System;

namespace Phx.Components.Business.KnitLan
{
	public class TransferFileTelegram : TelegramBase
	{
		public TransferFileTelegram (string fileName, FileType fileType, OnlineError onlineError, string content)
		{
			// For name "a.txt", type 3, error 0 and content "abc", the text is
			// "TRANSFERFILE;FileName=a.txt;Type=3;Error=0;Content=abc" plus the null character.
			var commandLine = $"TRANSFERFILE;FileName={fileName};Type={(int) fileType};Error={(int) onlineError};Content={content}{(char) Char.MinValue}";
			CreateBuffer(commandLine);
		}

		public static TransferFileTelegram CreateBySerialize()
		{
			var telegram = new TransferFileTelegram(string.Empty, FileType.ecFileTyp_All, OnlineError.ecOnlineError_None, string.Empty);
			telegram.telegramBuffer = null;
			return telegram;
		}

		public string GetFileName()
		{
			string paramName = "FileName=";
			string content = this.GetTextFromBuffer();
			int index = content.IndexOf(paramName);

			if (index > 0)
			{
				content = content.Substring(index);
				content = content.Substring(paramName.Length);
				// The name ends at the ';' before "Type="; because of this cut, a ';' inside the
				// file name would shorten what is returned.
				content = content.Substring(0, content.IndexOf(';'));
				return content;
			}

			return string.Empty;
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
				// Type is followed by ";Error=", so the number ends at that ';'.
				content = content.Substring(0, content.IndexOf(';'));

				if (int.TryParse(content, out var paramValue))
				{
					return (FileType)paramValue;
				}
			}

			return FileType.ecFileTyp_All;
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
				// Error is followed by ";Content=", which supplies the ';' this cut depends on.
				content = content.Substring(0, content.IndexOf(';'));

				if (int.TryParse(content, out var paramValue))
				{
					return (OnlineError)paramValue;
				}
			}

			return OnlineError.ecOnlineError_None;
		}

		public string GetContent()
		{
			string paramName = "Content=";
			string content = this.GetTextFromBuffer();
			int index = content.IndexOf(paramName);

			if (index > 0)
			{
				content = content.Substring(index);
				content = content.Substring(paramName.Length);
				// Content is last and is not cut, so any ';' or "Key=" text inside it comes back
				// unchanged.
				return content;
			}

			return String.Empty;
		}
	}
}
