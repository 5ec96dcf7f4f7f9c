using System;
using System.Configuration;
using System.Net;
using Newtonsoft.Json;

namespace Phx.Components.Business.KnitLan;

/// <summary>
/// The knitLAN settings: the TCP port of the telegram connection, the address a server listens on,
/// and the FTP account and place where a zip is put before its TRANSFERBINARY telegram. KnitLan
/// serializes it as JSON (ConfigurationSerializeText). A new block takes its values from the
/// program's configuration file (appSettings "KnitLan.ServerPort", ...), else the defaults here.
/// </summary>
public class ConfigurationBlock
{
	public int ServerPort { get; set; } = int.Parse(Setting(nameof(ServerPort), "4711"));

	[JsonConverter(typeof(IPAddressConverter))]
	public IPAddress ServerBindingAddress { get; set; } = IPAddress.Parse(Setting(nameof(ServerBindingAddress), "0.0.0.0"));

	public string FtpUserName { get; set; } = Setting(nameof(FtpUserName), "knitlan");

	public string FtpPassword { get; set; } = Setting(nameof(FtpPassword), "knitlan");

	public string TempFtpDirectory { get; set; } = Setting(nameof(TempFtpDirectory), "/");

	public string TempBinFilename { get; set; } = Setting(nameof(TempBinFilename), "knitlan.bin");

	private static string Setting(string name, string defaultValue)
	{
		return ConfigurationManager.AppSettings["KnitLan." + name] ?? defaultValue;
	}

	/// <summary>
	/// Writes an address as its text, e.g. "0.0.0.0", and reads it back.
	/// </summary>
	private sealed class IPAddressConverter : JsonConverter
	{
		public override bool CanConvert(System.Type objectType) => objectType == typeof(IPAddress);

		public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
		{
			writer.WriteValue(value?.ToString());
		}

		public override object? ReadJson(JsonReader reader, System.Type objectType, object? existingValue, JsonSerializer serializer)
		{
			return reader.Value is string text ? IPAddress.Parse(text) : null;
		}
	}
}
