/*
 * Builds the TRANSFERBINARY telegram, ";Operation=" with the operation as an integer then
 * ";FileName=" with the file name, ended by a null character, and reads both values back. The
 * operation is cut at the next ';' and the file name runs to the end of the text; UploadInvalid
 * and the empty string are the fallbacks.
 */
using System;

namespace Phx.Components.Business.KnitLan
{
	public class TransferBinaryTelegram : TelegramBase
	{
		public TransferBinaryTelegram(BinaryOperation operation, string fileName)
		{
			// If operation is 2 and fileName is "x.bin", the text is
			// "TRANSFERBINARY;Operation=2;FileName=x.bin" plus the null character.
			var commandLine = $"TRANSFERBINARY;Operation={(int) operation};FileName={fileName}{(char) Char.MinValue}";
			CreateBuffer(commandLine);
		}

		public static TransferBinaryTelegram CreateBySerialize()
		{
			var telegram = new TransferBinaryTelegram(BinaryOperation.UploadInvalid, string.Empty);
			telegram.telegramBuffer = null;
			return telegram;
		}

		public BinaryOperation GetOperation()
		{
			string paramName = "Operation=";
			string content = this.GetTextFromBuffer();
			int index = content.IndexOf(paramName);

			if (index > 0)
			{
				content = content.Substring(index);
				content = content.Substring(paramName.Length);
				// Cutting at the next ';' is needed because FileName follows; without a ';' here,
				// Substring throws.
				content = content.Substring(0, content.IndexOf(';'));

				if (int.TryParse(content, out var paramValue))
				{
					return (BinaryOperation)paramValue;
				}
			}

			return BinaryOperation.UploadInvalid;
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
				// FileName is the last key, so everything after it is returned, including any ';'
				// inside the name.
				return content;
			}

			return String.Empty;
		}
	}
}
