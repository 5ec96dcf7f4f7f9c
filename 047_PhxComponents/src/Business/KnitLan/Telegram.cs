namespace Phx.Components.Business.KnitLan;

using System;


/// <summary>
/// A class for the transmited telegram in the KnitLAN protocol.
/// A telegram is a receive block which is written or read at once.
/// </summary>
public abstract class TelegramBase
{
	/// <summary>
	/// Version of the KnitLAN protocol
	/// </summary>
	public const string KnitTPServerVersion = "{2AFDDA43-ED1F-0001-0000-47CB80B741B5}";

	/// <summary>
	/// Buffer text is seperated by ';'
	/// </summary>
	protected byte[]? telegramBuffer;

	/// <summary>
	/// Constructor
	/// </summary>
	protected TelegramBase()
	{
		this.telegramBuffer = null;
	}

	/// <summary>
	/// Creates the binary buffer from a text.
	/// </summary>
	/// <param name="bufferAsText">The text which has to be encoded to a binary format.</param>
	internal void CreateBuffer(string bufferAsText)
	{
		// create the text buffer here.
		var size = 4 + (bufferAsText.Length * 2);

		// Layout is a 4-byte length that counts itself, then UTF-16LE text. For "OPEN;" plus '\0'
		// (6 chars) the size is 4 + 12 = 16 bytes.
		this.telegramBuffer = new byte[size];
		// BitConverter uses the machine's byte order, which is little-endian on the usual .NET
		// platforms.
		var sizeArray = BitConverter.GetBytes(size);
		Array.Copy(sizeArray, this.telegramBuffer, sizeArray.Length);

		var buffer = System.Text.Encoding.Unicode.GetBytes(bufferAsText);
		// The length in chars times two equals the UTF-16 byte count, including surrogate pairs.
		var len = bufferAsText.Length * 2;
		Array.Copy(buffer, 0, this.telegramBuffer, 4, len);
	}

	internal string GetTextFromBuffer()
	{
		// The 4-byte length prefix and the 2-byte trailing '\0' are stripped. A buffer shorter
		// than 6 bytes throws.
		var buffer = new byte[this.telegramBuffer!.Length - 4 - 2];
		Array.Copy(this.telegramBuffer!, 4, buffer, 0, buffer.Length);

		return System.Text.Encoding.Unicode.GetString(buffer);
	}

	protected static string GetTextFromBuffer(byte[] buffer)
	{
		var newBuffer = new byte[buffer.Length - 4 - 2];
		Array.Copy(buffer, 4, newBuffer, 0, newBuffer.Length);

		return System.Text.Encoding.Unicode.GetString(newBuffer);
	}

	/// <summary>
	/// Gets the buffer which can be directly sent.
	/// </summary>
	public byte[]? TelegramBuffer => this.telegramBuffer;

	public static TelegramBase Parse(string telegramAsText)
	{
		// Text with no ';' makes IndexOf return -1, and the range then throws.
		var mainElement = telegramAsText[..telegramAsText.IndexOf(';')];

		// choose the telegram
		TelegramBase? telegram = null;
		switch (mainElement)
		{
			case "OPEN":
				telegram = OpenTelegram.CreateBySerialize();
				break;
			case "OPENOK":
				telegram = OpenOkTelegram.CreateBySerialize();
				break;
			case "OPENFAILED":
				telegram = OpenFailedTelegram.CreateBySerialize();
				break;
			case "REQUEST":
				telegram = RequestTelegram.CreateBySerialize();
				break;
			case "READY":
				telegram = ActionReadyTelegram.CreateBySerialize();
				break;
			case "TRANSFERFILE":
				telegram = TransferFileTelegram.CreateBySerialize();
				break;
			case "TRANSFERPATTERN":
				telegram = TransferPatternTelegram.CreateBySerialize();
				break;
			case "TRANSFERPATTERNPROGRESS":
				telegram = TransferPatternProgressTelegram.CreateBySerialize();
				break;
			case "TRANSFERBINARY":
				telegram = TransferBinaryTelegram.CreateBySerialize();
				break;
			case "TRANSFERBINARYREADY":
				telegram = TransferBinaryReadyTelegram.CreateBySerialize();
				break;
			case "LOADNAME":
				telegram = LoadNameTelegram.CreateBySerialize();
				break;
			case "LOADNAMEREADY":
				telegram = LoadNameReadyTelegram.CreateBySerialize();
				break;
			case "PATTERNTYPE":
				telegram = PatternTypeTelegram.CreateBySerialize();
				break;
			case "PATTERNTYPEREADY":
				telegram = PatternTypeReadyTelegram.CreateBySerialize();
				break;
			// Error Telegram
			case "UNKNOWNREPLYTELEGRAM":
				telegram = UnknownReplyTelegram.CreateBySerialize();
				break;
			default:
				telegram = UnknownTelegram.CreateBySerialize();
				break;
		}

		// The received text must already end with '\0', because GetTextFromBuffer drops the last
		// character.
		telegram.CreateBuffer(telegramAsText);

		return telegram;
	}
}

/// <summary>
/// A simple Open telegram.
/// </summary>
public class OpenTelegram : TelegramBase
{
	/// <summary>
	/// Creates the buffer for the OPEN telegram.
	/// </summary>
	public OpenTelegram()
	{
		var text = "OPEN;" + '\0';
		this.CreateBuffer(text);
	}

	/// <summary>
	/// Use this method only if the telegram should be deserialized from the received byte-block.
	/// It creates an empty telegram. Afterwards the CreateBuffer must be called to create the specific form of the telegram.
	/// </summary>
	/// <returns>An empty Open telegram</returns>
	public static OpenTelegram CreateBySerialize()
	{
		var tel = new OpenTelegram
		{
			telegramBuffer = null,
		};
		return tel;
	}
}

/// <summary>
/// An answer for a valid open request.
/// </summary>
public class OpenOkTelegram : TelegramBase
{
	/// <summary>
	/// Creates the telegram for an Open-Ok answer.
	/// </summary>
	/// <param name="onlineId">The knitLAN online id</param>
	public OpenOkTelegram(long onlineId)
	{
		// Example: id 7 gives "OPENOK;OnlineID=7;Id={...}" followed by '\0'.
		var text = $"OPENOK;OnlineID=" + onlineId
				 + $";Id=" + TelegramBase.KnitTPServerVersion + '\0';
		this.CreateBuffer(text);
	}

	/// <summary>
	/// Use this method only if the telegram should be deserialized from the received byte-block.
	/// It creates an empty telegram. Afterwards the CreateBuffer must be called to create the specific form of the telegram.
	/// </summary>
	/// <returns>An empty Open-Ok telegram</returns>
	public static OpenOkTelegram CreateBySerialize()
	{
		// The constructor builds a throwaway buffer. It is cleared, and Parse then fills it with
		// the received text.
		var tel = new OpenOkTelegram(0)
		{
			telegramBuffer = null,
		};
		return tel;
	}

	/// <summary>
	/// Gets the knitLAN server Id
	/// </summary>
	/// <returns>The id of the server which has been sent.</returns>
	public int GetOnlineId()
	{
		var search1 = "OnlineID=";
		var text = this.GetTextFromBuffer();
		var index1 = text.IndexOf(search1);
		// The check uses "> 0" because the key never sits at position 0. The telegram name comes
		// first.
		if (index1 > 0)
		{
			text = text[index1..];
			text = text[search1.Length..];

			// With no ';' after the id, IndexOf returns -1 and the slice throws.
			if (int.TryParse(text[..text.IndexOf(';')], out var id1))
			{
				return id1;
			}
		}

		return 0;
	}

	/// <summary>
	/// Gets the knitLAN server version
	/// </summary>
	/// <returns>Version of the server.</returns>
	public string GetKnitTPServerVersion()
	{
		// "Id=" is searched before "OnlineID=" would match. The first "Id=" is the one after
		// "OnlineID=", because the earlier key ends in uppercase "ID=".
		var search1 = "Id=";
		var text = this.GetTextFromBuffer();
		var index1 = text.IndexOf(search1);
		if (index1 > 0)
		{
			text = text[index1..];
			text = text[search1.Length..];

			// "Id=" is the last field, so everything after it is the version string.
			return text;
		}

		return string.Empty;
	}
}

/// <summary>
/// A telegram which indicates a fail on a open request
/// </summary>
public class OpenFailedTelegram : TelegramBase
{
	/// <summary>
	/// Creates the telegram for an Open-Failed answer.
	/// </summary>
	/// <param name="connectedToIp">IP-Adresse of the connection-partner.</param>
	public OpenFailedTelegram(string connectedToIp)
	{
		var text = "OPENFAILED;ConnectedTo=" + connectedToIp + '\0';
		this.CreateBuffer(text);
	}

	/// <summary>
	/// Use this method only if the telegram should be deserialized from the received byte-block.
	/// It creates an empty telegram. Afterwards the CreateBuffer must be called to create the specific form of the telegram.
	/// </summary>
	/// <returns>An empty Open-Failed telegram</returns>
	public static OpenFailedTelegram CreateBySerialize()
	{
		var tel = new OpenFailedTelegram(string.Empty)
		{
			telegramBuffer = null,
		};
		return tel;
	}

	/// <summary>
	/// Gets the ip (can be empty) of the other connection-partner. If a connection is
	/// already established.
	/// </summary>
	/// <returns>The ip of the connection-partner.</returns>
	public string GetConnectedIp()
	{
		var search1 = "ConnectedTo=";
		var text = this.GetTextFromBuffer();
		var index1 = text.IndexOf(search1);
		if (index1 > 0)
		{
			text = text[index1..];
			text = text[search1.Length..];

			return text;
		}

		return string.Empty;
	}
}

/// <summary>
/// A request for data from knitLAN server
/// </summary>
public class RequestTelegram : TelegramBase
{
	/// <summary>
	/// Creates the buffer for request-telegram.
	/// </summary>
	/// <param name="requestType">Type of the request.</param>
	/// <param name="parameter">Eventual parameters.</param>
	public RequestTelegram(RequestType requestType, string? parameter = null)
	{
		// Param is last, so it can contain ';' and is returned whole by GetParam. Type is parsed
		// up to the next ';'.
		var text = $"REQUEST;Type=" + (int)requestType
				 + $";Param=" + (parameter ?? string.Empty)
				 + '\0';
		this.CreateBuffer(text);
	}

	/// <summary>
	/// Use this method only if the telegram should be deserialized from the received byte-block.
	/// It creates an empty telegram. Afterwards the CreateBuffer must be called to create the specific form of the telegram.
	/// </summary>
	/// <returns>An empty Request telegram</returns>
	public static RequestTelegram CreateBySerialize()
	{
		var tel = new RequestTelegram(RequestType.ecReqTyp_None, string.Empty)
		{
			telegramBuffer = null,
		};
		return tel;
	}

	/// <summary>
	/// Request-Type
	/// </summary>
	/// <returns>Returns the request type.</returns>
	public RequestType GetRequestType()
	{
		var search1 = "Type=";
		var text = this.GetTextFromBuffer();
		var index1 = text.IndexOf(search1);
		if (index1 > 0)
		{
			text = text[index1..];
			text = text[search1.Length..];

			// Any integer is cast to RequestType, including values with no named member.
			// OnTelegramReceived ignores those.
			if (int.TryParse(text[..text.IndexOf(';')], out var reqType))
			{
				return (RequestType)reqType;
			}
		}

		return RequestType.ecReqTyp_None;
	}

	/// <summary>
	/// Gets the parameter of a request.
	/// </summary>
	/// <returns>The parameter.</returns>
	public string GetParam()
	{
		var search1 = "Param=";
		var text = this.GetTextFromBuffer();
		var index1 = text.IndexOf(search1);
		if (index1 > 0)
		{
			text = text[index1..];
			text = text[search1.Length..];

			return text;
		}

		return string.Empty;
	}
}

/// <summary>
/// An answer telegram for request types (by client) or transfered files (by server).
/// </summary>
public class ActionReadyTelegram : TelegramBase
{
	/// <summary>
	/// Creates the telegram for an Action-Ready telegram.
	/// </summary>
	/// <param name="fileType">Type of the file.</param>
	/// <param name="onlineError">The online error.</param>
	public ActionReadyTelegram(FileType fileType, OnlineError onlineError)
	{
		var text = $"READY;Type=" + (int)fileType
				 + $";Error=" + (int)onlineError
				 + '\0';
		this.CreateBuffer(text);
	}

	/// <summary>
	/// Use this method only if the telegram should be deserialized from the received byte-block.
	/// It creates an empty telegram. Afterwards the CreateBuffer must be called to create the specific form of the telegram.
	/// </summary>
	/// <returns>An empty knitLAN Action-Ready telegram</returns>
	public static ActionReadyTelegram CreateBySerialize()
	{
		var tel = new ActionReadyTelegram(FileType.ecFileTyp_All, OnlineError.ecOnlineError_None)
		{
			telegramBuffer = null,
		};
		return tel;
	}

	/// <summary>
	/// Gets the file type of the file which is just transfered.
	/// </summary>
	/// <returns>File-Type</returns>
	public FileType GetFileType()
	{
		var search1 = "Type=";
		var text = this.GetTextFromBuffer();
		var index1 = text.IndexOf(search1);
		if (index1 > 0)
		{
			text = text[index1..];
			text = text[search1.Length..];

			if (int.TryParse(text[..text.IndexOf(';')], out var fileType))
			{
				return (FileType)fileType;
			}
		}

		return FileType.ecFileTyp_All;
	}

	/// <summary>
	/// Gets the online error of the file which is sent or has caused the transfer.
	/// </summary>
	/// <returns>The standard online error</returns>
	public OnlineError GetError()
	{
		var search1 = "Error=";
		var text = this.GetTextFromBuffer();
		var index1 = text.IndexOf(search1);
		if (index1 > 0)
		{
			text = text[index1..];
			text = text[search1.Length..];

			// Error is the last field, so the whole rest is parsed. A value that does not parse
			// counts as no error.
			if (int.TryParse(text, out var error))
			{
				return (OnlineError)error;
			}
		}

		return OnlineError.ecOnlineError_None;
	}
}
