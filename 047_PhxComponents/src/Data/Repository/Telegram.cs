/*
 * Holds one protocol message as two string dictionaries and converts it to and from a byte form
 * and an XML form. Header parameters use underscore-prefixed keys, and data sets hold the freely
 * keyed payload. A telegram is made as a command or a response by the matching constructor and
 * carries a label Guid. Typed properties parse the stored strings on every read.
 */
using System.Collections;
using JetBrains.Annotations;
using System.Text;
using System.Xml.Linq;
using Phx.Extensions;

namespace Phx.Components.Data.Repository;

public class Telegram : IEnumerable<KeyValuePair<string, string>>
{
    // Telegram parameter as local classified information
    private const string TelegramLabel              = "_TelegramLabel";
    private const string TelegramCommandTag         = "_TelegramCommand";
    private const string TelegramResponseTag        = "_TelegramResponse";
    private const string TelegramNotLast            = "_TelegramNotLast";
    private const string TelegramTransactionNumber  = "_TransactionNumber";
    private const string TelegramExecutorId         = "_TelegramExecutorId";

    // Telegram parameter for external treatment
    private readonly Dictionary<string, string> telegramParameter = new();
    /// <summary>
    /// Payload entries are kept apart from the header so that both serialised forms can write them
    /// in their own section.
    /// </summary>
    private readonly Dictionary<string, string> dataSets = new();

    /// <summary>
    /// Command telegrams get no transaction number entry, so TransactionNumber cannot be read on
    /// them until it has been set.
    /// </summary>
    public Telegram(TelegramCommand command, Guid id)
    {
        telegramParameter[TelegramCommandTag]   = command.ToString();
        telegramParameter[TelegramLabel]        = id.ToString();
    }

    public Telegram(TelegramResponse response, Guid id)
    {
        telegramParameter[TelegramResponseTag]          = response.ToString();
        telegramParameter[TelegramLabel]                = id.ToString();
        telegramParameter[TelegramTransactionNumber]    = "0";
    }

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="Telegram"/>-Klasse. Diese Klasse wird für das Nachrichtenprotokoll im Netzwerk verwendet und definiert das Format der Nachrichten.
    /// </summary>
    public Telegram() { }

    [Pure]
    public override string ToString()
    {
        var stringBuilder = new StringBuilder();
        var command = this.Command;

        // A command takes precedence over a response. A telegram with neither gives an empty
        // string, and data sets with underscore keys are listed too.
        if (command != null)
        {
            stringBuilder.AppendLine("Command: " + this.Command);

            // Ignoriert "Authentification" und gibt die restlichen Datensätze aus
            foreach (var dataSet in dataSets)
                if (dataSet.Key != "Authentification")
                    stringBuilder.AppendLine($"  - {dataSet.Key} = {dataSet.Value}");
        }
        else if (this.Response != null)
        {
            stringBuilder.AppendLine("Response: " + this.Response);

            // Gibt die Telegramm-Daten aus, ignoriert jedoch "Authentification"
            foreach (var dataSet in dataSets)
                if (dataSet.Key != "Authentification")
                    stringBuilder.AppendLine($"  - {dataSet.Key} = {dataSet.Value}");
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Keys by the enum value's name, so an enum key and its name given as a string reach the same
    /// entry; an absent key reads as null.
    /// </summary>
    public string this[Enum key]
    {
        [Pure]
        get => dataSets.ContainsKey(key.ToString()) ? dataSets[key.ToString()] : null;
        set => dataSets[key.ToString()] = value;
    }

    public string this[string key]
    {
        [Pure]
        get => dataSets.ContainsKey(key) ? dataSets[key] : null;
        set => dataSets[key] = value;
    }

    /// <summary>
    /// Enumeriert über die Daten im Telegramm.
    /// </summary>
    [Pure]
    public IEnumerable<KeyValuePair<string, string>> DataSetEntries()
    {
        // Underscore-prefixed data set keys are hidden here, so the enumerator skips them even
        // though the indexers can still store and read them.
        return dataSets.Where(valuePair => !valuePair.Key.StartsWith('_'));
    }

    /// <summary>
    /// Sets a data set and returns this telegram, so data sets can be chained
    /// (<c>.Add(key, value).Add(...)</c>) or given in a collection initializer.
    /// </summary>
    public Telegram Add(Enum key, string value)
    {
        this[key] = value;
        return this;
    }

    /// <summary>
    /// The data sets, as <see cref="DataSetEntries"/> gives them.
    /// </summary>
    public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => DataSetEntries().GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public TelegramCommand? Command
    {
        get
        {
            // The enum is stored in its ToString form and parsed back on each read; the result is
            // null when no command entry is present.
            return telegramParameter.ContainsKey(TelegramCommandTag) ? (TelegramCommand?)Enum.Parse(typeof(TelegramCommand), telegramParameter[TelegramCommandTag]) : null;
        }
    }

    public TelegramResponse? Response
    {
        get => telegramParameter.ContainsKey(TelegramResponseTag) ? (TelegramResponse?)Enum.Parse(typeof(TelegramResponse), telegramParameter[TelegramResponseTag]) : null;
    }

    public ulong TransactionNumber
    {
        // Throws KeyNotFoundException when the entry is absent, as on a command telegram or a
        // parameterless one that has not been given a number.
        [Pure]
        get => ulong.Parse(telegramParameter[TelegramTransactionNumber]);

        set => telegramParameter[TelegramTransactionNumber] = value.ToString();
    }

    public Guid Label
    {
        [Pure]
        get => new Guid(telegramParameter[TelegramLabel]);
        set => telegramParameter[TelegramLabel] = value.ToString();
    }

    /// <summary>
    /// Stored by absence: only a not-last marker with the value True is kept, so a telegram counts
    /// as last unless IsLast was set to false.
    /// </summary>
    public bool IsLast
    {
        [Pure]
        get => !telegramParameter.ContainsKey(TelegramNotLast);
        set
        {
            if (value == false) telegramParameter[TelegramNotLast] = true.ToString();
            else telegramParameter.Remove(TelegramNotLast);
        }
    }

    public Guid ExecutorId
    {
        // Gives Guid.Empty when no executor was recorded; FileRepository compares this value with
        // its own instance id.
        [Pure]
        get => telegramParameter.ContainsKey(TelegramExecutorId) ? new Guid(telegramParameter[TelegramExecutorId]) : Guid.Empty;
        set => telegramParameter[TelegramExecutorId] = value.ToString();
    }

    /// <summary>
    /// Writes each entry as key, U+0012, value, U+0011. The data sets follow a single U+0013 only
    /// if there are any, U+0004 ends the message, and the text is encoded as UTF-16 little-endian.
    /// For example, one parameter a=1 and one data set b=2 give a U+0012 1 U+0011 U+0013 b U+0012 2
    /// U+0011 U+0004. Keys and values must not contain these four characters.
    /// </summary>
    [Pure]
    public byte[] GetBytes()
    {
        var stringBuilder = new StringBuilder();
        telegramParameter.ForEach(pair =>
        {
            stringBuilder.Append(pair.Key);
            stringBuilder.Append('\u0012');
            stringBuilder.Append(pair.Value);
            stringBuilder.Append('\u0011');
        });

        if (dataSets.Any())
        {
            stringBuilder.Append('\u0013');
            dataSets.ForEach(pair =>
            {
                stringBuilder.Append(pair.Key);
                stringBuilder.Append('\u0012');
                stringBuilder.Append(pair.Value);
                stringBuilder.Append('\u0011');
            });
        }

        stringBuilder.Append('\u0004');

        return Encoding.Unicode.GetBytes(stringBuilder.ToString());
    }

    public static Telegram LoadTelegram(byte[] bytes)
    {
        string value = Encoding.Unicode.GetString(bytes);

        // weitermachen ist nicht angebracht, wenn das Telegram nicht angekommen ist
        if (string.IsNullOrEmpty(value) || value.Last() != '\u0004') return null;

        // Splitting on U+0013 gives one part when there are no data sets and two when there are.
        // Any more parts rejects the whole telegram.
        string[] telegramParts = value.TrimEnd('\u0004').Split('\u0013');
        if (telegramParts.Length <= 2)
        {
            var telegram = new Telegram();

            // The trailing U+0011 is trimmed first so the split yields no empty final element. A
            // pair that does not split into exactly two pieces is skipped without error.
            foreach (string telegramPart in telegramParts[0].TrimEnd('\u0011').Split('\u0011'))
            {
                string[] result = telegramPart.Split('\u0012');
                if (result.Length == 2) telegram.telegramParameter[result.First()] = result.Last();
            }

            if (telegramParts.Length == 2)
            {
                foreach (string datasetPart in telegramParts[1].TrimEnd('\u0011').Split('\u0011'))
                {
                    string[] result = datasetPart.Split('\u0012');
                    if (result.Length == 2) telegram.dataSets[result.First()] = result.Last();
                }
            }
            return telegram;
        }

        return null;
    }

    /// <summary>
    /// Header entries become attributes of a TelegramParameter child and data sets become
    /// attributes of a DataSet child, which is left out when empty. A null value is written as an
    /// empty string, and keys must be valid XML attribute names.
    /// </summary>
    public XElement GetXml()
    {
        var xTelegram = new XElement("Telegram");

        var xTelegramParameter = new XElement("TelegramParameter");
        xTelegram.Add(xTelegramParameter);
        telegramParameter.ForEach(pair => xTelegramParameter.Add(new XAttribute(pair.Key, pair.Value ?? string.Empty)));

        if (dataSets.Any())
        {
            var xDataSet = new XElement("DataSet");
            xTelegram.Add(xDataSet);
            dataSets.ForEach(pair => xDataSet.Add(new XAttribute(pair.Key, pair.Value ?? string.Empty)));
        }

        return xTelegram;
    }

    [CanBeNull]
    public static Telegram LoadTelegram(XElement xTelegram)
    {
        if (xTelegram.Name.LocalName == "Telegram" && // the target element should be 'Telegram'
            xTelegram.HasElements == false)           // no child elements is an empty telegram
            return null;

        // Starting from a response telegram gives the defaults Response Ok, an empty label and
        // transaction number 0. Each of these is replaced when the XML carries that attribute.
        var resultTelegram = new Telegram(TelegramResponse.Ok, Guid.Empty);

        foreach (XElement xParameters in xTelegram.Elements())
        {
            // Children other than TelegramParameter and DataSet are ignored, and a later element
            // overwrites earlier values stored under the same name.
            switch (xParameters.Name.LocalName)
            {
                case "TelegramParameter":
                    xParameters.Attributes().ForEach(attribute => resultTelegram.telegramParameter[attribute.Name.LocalName] = attribute.Value);
                    break;

                case "DataSet":
                    xParameters.Attributes().ForEach(attribute => resultTelegram.dataSets[attribute.Name.LocalName] = attribute.Value);
                    break;
            }
        }

        return resultTelegram;
    }
}
