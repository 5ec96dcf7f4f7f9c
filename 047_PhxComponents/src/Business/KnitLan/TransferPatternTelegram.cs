/*
 * Builds the TRANSFERPATTERN telegram with the keys PatternName, Type, Error and Content in that
 * order, each after a ';', and ends it with a null character. The first three getters cut their
 * value at the following ';', and GetContent returns everything after "Content=". When a key is
 * missing, the getters return an empty string, ecFileTyp_All or ecOnlineError_None.
 */
using System;

namespace Phx.Components.Business.KnitLan
{
	public class TransferPatternTelegram : TelegramBase
	{
		public TransferPatternTelegram(string fileName, FileType fileType, OnlineError onlineError, string content)
		{
			// The fileName argument goes out under the key "PatternName", and GetPatternName reads
			// it back under that key.
			var commandLine = $"TRANSFERPATTERN;PatternName={fileName};Type={(int) fileType};Error={(int) onlineError};Content={content}{(char) Char.MinValue}";
			CreateBuffer(commandLine);
		}

		public static TransferPatternTelegram CreateBySerialize()
		{
			var telegram = new TransferPatternTelegram(string.Empty, FileType.ecFileTyp_All, OnlineError.ecOnlineError_None, string.Empty);
			telegram.telegramBuffer = null;
			return telegram;
		}

		public string GetPatternName()
		{
			string paramName = "PatternName=";
			string content = this.GetTextFromBuffer();
			int index = content.IndexOf(paramName);

			if (index > 0)
			{
				content = content.Substring(index);
				content = content.Substring(paramName.Length);
				// The name ends at the ';' that starts ";Type="; a ';' inside the name would cut
				// it short.
				content = content.Substring(0, content.IndexOf(';'));
				return content;
			}

			return String.Empty;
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
				// For "…;Type=3;Error=0;…" the cut leaves "3", which is then parsed.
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
				// Error is followed by ";Content=", which gives this cut its ';'.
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
				// Content is the last key and is not cut, so it may itself contain ';'.
				return content;
			}

			return String.Empty;
		}
	}
}
