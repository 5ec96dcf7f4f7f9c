/*
 * Holds one evidence message: its kind, numeric code, translation id, error flag, a development
 * text and named string parameters. It also holds four back-reference objects (state selections,
 * table, pins, rectangles) that point to where the message applies. Init sets the identity fields
 * after construction, and AddParameter fills the parameters. GetParametersForUri,
 * DevelopmentMessage and TranslatedMessage turn those parameters into a query string or a display
 * text. The copy constructor and CloneAndClearBackReferences build copies with their own
 * collections. Save writes the format chosen by the storage schema, Load reads formats 1 and 2,
 * and both hand the back-reference child nodes to each object's own Save or Load.
 */
namespace Phx.Components.Data.PatternData
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using System.Xml.Linq.Extensions;

    using JetBrains.Annotations;

    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;

    /// <summary>
    /// The four back-reference objects are created once in a constructor and never replaced, so
    /// Load and the clone paths change their contents rather than swapping the objects.
    /// </summary>
    internal class EvidenceMessageData : IEvidenceMessageDataCreator, IEvidenceMessageData, IDataContract
    {
        #region Fields

        private EvidenceMessageKind shortSign;
        private int messageCode;
        private string messageCodeTranslationId;
        private bool isError;
        private readonly EvidenceMessageDataBackReferenceStateSelections backReferenceStateSelections;
        private readonly EvidenceMessageDataBackReferenceTable backReferenceTable;
        private readonly EvidenceMessageDataBackReferenceRectangles backReferenceRectangles;
        private readonly EvidenceMessageDataBackReferencePins backReferencePins;
        /// <summary>
        /// Maps parameter name to value. The order in which its Values enumerate decides which
        /// value fills {0}, {1} and so on in DevelopmentMessage and TranslatedMessage, and its
        /// entries are also positions for the placeholder check in TranslatedMessage.
        /// </summary>
        private readonly Dictionary<string, string> namedParameters;
        /// <summary>
        /// Starts empty, so a fresh instance returns an empty DevelopmentMessage instead of null,
        /// and Save leaves out the s4 attribute.
        /// </summary>
        private string developmentMessage = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Kind, code, translation id and error flag keep their default values until Init or Load
        /// sets them; only the parameter dictionary and the four back-reference objects are created
        /// here.
        /// </summary>
        public EvidenceMessageData()
        {
            this.namedParameters = new Dictionary<string, string>();
            this.backReferenceStateSelections = new EvidenceMessageDataBackReferenceStateSelections();
            this.backReferenceTable = new EvidenceMessageDataBackReferenceTable();
            this.backReferenceRectangles = new EvidenceMessageDataBackReferenceRectangles();
            this.backReferencePins = new EvidenceMessageDataBackReferencePins();
        }

        /// <summary>
        /// Builds a copy whose parameter dictionary and pin, rectangle and state-selection lists
        /// are new collections filled from the source, so adding to or clearing them on the copy
        /// leaves the source unchanged. StateData is not taken over and stays null on the new
        /// instance.
        /// </summary>
        public EvidenceMessageData([NotNull] EvidenceMessageData source)
        {
            this.shortSign = source.shortSign;
            this.messageCode = source.messageCode;
            this.messageCodeTranslationId = source.messageCodeTranslationId;
            this.isError = source.isError;
            this.developmentMessage = source.developmentMessage;

            this.namedParameters = new Dictionary<string, string>(source.namedParameters);

            this.backReferenceStateSelections = new EvidenceMessageDataBackReferenceStateSelections();
            // Empties the new list before adding the source items, so the copy holds exactly the
            // source's entries whatever the new object starts with. ToArray takes a snapshot of
            // the source list first.
            this.backReferenceStateSelections.SelectionQueries.Clear();
            this.backReferenceStateSelections.SelectionQueries.AddRange(source.backReferenceStateSelections.SelectionQueries.ToArray());

            // The table object is new, but TableKind and Keys are assigned straight from the
            // source rather than rebuilt entry by entry.
            this.backReferenceTable = new EvidenceMessageDataBackReferenceTable
            {
                TableKind = source.backReferenceTable.TableKind,
                Keys = source.backReferenceTable.Keys
            };

            this.backReferenceRectangles = new EvidenceMessageDataBackReferenceRectangles();
            this.backReferenceRectangles.Rectangles.Clear();
            this.backReferenceRectangles.Rectangles.AddRange(source.backReferenceRectangles.Rectangles.ToArray());

            this.backReferencePins = new EvidenceMessageDataBackReferencePins();
            this.backReferencePins.PinPositions.Clear();
            this.backReferencePins.PinPositions.AddRange(source.backReferencePins.PinPositions.ToArray());
            this.backReferencePins.PinOffsets.Clear();
            this.backReferencePins.PinOffsets.AddRange(source.backReferencePins.PinOffsets.ToArray());
        }

        #endregion

        /// <summary>
        /// Erstellt/befüllt eine <see cref="EvidenceMessageData"/> Instanz.
        /// </summary>
        /// <param name="sign">Kürzel, das den Typ ausdrückt.</param>
        /// <param name="code">Nummer, die zum Typ gehört.</param>
        /// <param name="codeTranslationId">Id, mit der in der Translation gesucht wird.</param>
        /// <param name="error">Genau, wenn das eine Error-Meldung ist.</param>
        public void Init(EvidenceMessageKind sign, int code, string codeTranslationId, bool error)
        {
            // Overwrites only the four identity fields. Parameters, development text and
            // back-references stay as they are, so Init can also be used on an instance that Load
            // has already filled.
            this.shortSign = sign;
            this.isError = error;
            this.messageCode = code;
            this.messageCodeTranslationId = codeTranslationId;
        }

        /// <summary>
        /// Neither constructor nor Load assigns this, so it is null until code in this assembly
        /// sets it.
        /// </summary>
        public IStateDataBase StateData { get; internal set; }

        #region Properties
        public EvidenceMessageKind ShortSign
        {
            get { return this.shortSign; }
        }

        /// <summary>
        /// Gibt genau dann true zurück, wenn es sich um eine Fehlermeldung handelt.
        /// </summary>
        public bool IsError
        {
            get { return this.isError; }
        }

        public int MessageCode
        {
            get { return this.messageCode; }
        }

        /// <summary>
        /// Kann null sein
        /// </summary>
        public string MessageCodeTranslationId
        {
            get { return this.messageCodeTranslationId; }
        }

        IEvidenceMessageDataBackReferencePins IEvidenceMessageData.BackReferencePins
        {
            get { return this.backReferencePins; }
        }

        IEvidenceMessageDataBackReferenceStateSelections IEvidenceMessageData.BackReferenceStateSelections
        {
            get { return this.backReferenceStateSelections; }
        }

        /// <summary>
        /// Returns the same object as the explicit interface member but typed concretely, so code
        /// in this assembly can reach SelectionQueries directly.
        /// </summary>
        [NotNull]
        internal EvidenceMessageDataBackReferenceStateSelections BackReferenceStateSelections
        {
            get { return this.backReferenceStateSelections; }
        }

        IEvidenceMessageDataBackReferenceTable IEvidenceMessageData.BackReferenceTable
        {
            get { return this.backReferenceTable; }
        }

        [NotNull]
        internal EvidenceMessageDataBackReferenceTable BackReferenceTable
        {
            get { return this.backReferenceTable; }
        }

        IEvidenceMessageDataBackReferenceRectangles IEvidenceMessageData.BackReferenceRectangles
        {
            get { return this.backReferenceRectangles; }
        }

        [NotNull]
        internal EvidenceMessageDataBackReferenceRectangles BackReferenceRectangles
        {
            get { return this.backReferenceRectangles; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Fügt einen benannten Parameter hinzu oder überschreibt einen vorhandenen gleichen Namens.
        /// </summary>
        /// <param name="name">Name des Parameters.</param>
        /// <param name="value">Wert des Parameters.</param>
        public void AddParameter(string name, string value)
        {
            // An indexer assignment: a new name is added, and an existing name gets the new value.
            // When Load meets duplicate names, only the last value is kept.
            this.namedParameters[name] = value;
        }

        /// <summary>
        /// Gibt den, der Konvention entsprechenden, zum Aufruf der Hilfe nötigen
        /// Querystring für die von der aktuellen Instanz repräsentierten Evidence-Message zurück.
        /// </summary>
        /// <returns>Der Querystring. Auch im Falle, daß keine Parameter zur Verfügung stehen, also als solcher, daß nicht <c>null</c> ist.</returns>
        [Pure]
        public string GetParametersForUri()
        {
            // Joins the parameters as name=value pairs separated by '&', in dictionary order, with
            // names and values appended as they stand. For example, a=1 and b=x give "a=1&b=x"; no
            // parameters give an empty string, never null.
            var sb = new StringBuilder();

            if (this.namedParameters.Count > 0)
            {
                int i = 0;

                foreach (var kv in this.namedParameters)
                {
                    // The separator is written before every pair except the first, so the result
                    // has no leading or trailing '&'.
                    if (i > 0)
                        sb.Append("&");

                    sb.Append(kv.Key);
                    sb.Append("=");
                    sb.Append(kv.Value);
                    ++i;
                }
            }

            return sb.ToString();
        }

        public string DevelopmentMessage
        {
            get
            {
                // With parameters, the stored text is used as a composite format string filled
                // with the values in dictionary order. For example, "Pin {0} at {1}" with values 3
                // and 7 gives "Pin 3 at 7". Without parameters the text is returned unformatted,
                // so braces in it are harmless then.
                if (this.namedParameters.Count > 0)
                {
                    try
                    {
                        return String.Format(this.developmentMessage, this.namedParameters.Values.Cast<object>().ToArray());
                    }
                    catch
                    {
                        // A formatting failure, such as a placeholder index beyond the number of
                        // values or an unbalanced brace, returns the raw text with a marker
                        // appended instead of throwing.
                        return this.developmentMessage + " (invalid parameter format string)";
                    }
                }
                else
                {
                    return this.developmentMessage;
                }
            }
            set { this.developmentMessage = value; }
        }

        #region TranslatedMessage
        public string TranslatedMessage
        {
            get
            {
                if (false /* this.ShortSign == EvidenceMessageKind.TurnAroundMarker: other version, no such member here */)
                    return "------------------";

                if (false /* this.ShortSign == EvidenceMessageKind.UnknownMessageFromKernelLevel: other version, no such member here */)
                    return this.developmentMessage;

                if (false /* this.ShortSign == EvidenceMessageKind.DevelopmentOnlyMessage: other version, no such member here */)
                    return this.developmentMessage;

                // Looks up the resource under the translation id with "Message" appended. A null
                // id yields the key "Message", since string concatenation treats null as empty.
                var translatedMessageResourceString = Translation.TranslationManager.Translation[this.messageCodeTranslationId + "Message"];

                // Line breaks in the resource become spaces, so the message stays on one line.
                var dirtyTranslatedMessage = translatedMessageResourceString.ToString().Replace('\n', ' ');

                // Unless resources are being shown, an empty translation or one containing "#KM"
                // falls back to the formatted DevelopmentMessage, prefixed with "#KM ".
                if (!ResourceString.ShowResource)
                {
                    if (String.IsNullOrEmpty(dirtyTranslatedMessage))
                        return "#KM " + this.DevelopmentMessage;

                    if (dirtyTranslatedMessage.Contains("#KM"))
                        return "#KM " + this.DevelopmentMessage;
                }

                // Parameters are matched to placeholders by position: the parameter at position
                // nth counts as used only if the text contains the exact string "{nth}". A
                // placeholder such as "{0:N2}" is therefore not recognised as using parameter 0.
                if (this.namedParameters.Count > 0)
                {
                    var unusedNamedParameters = new Dictionary<string, string>();

                    for (int nth = 0; nth < this.namedParameters.Count; nth++)
                    {
                        if (!dirtyTranslatedMessage.Contains("{" + nth + "}"))
                            unusedNamedParameters.Add(this.namedParameters.ElementAt(nth).Key, this.namedParameters.ElementAt(nth).Value);
                    }

                    // If no parameter is referenced, the text stays as it is and every parameter
                    // is appended as a list. For example, text "Overflow" with a=5 and b=7 gives
                    // "Overflow (a = 5, b = 7)".
                    if (unusedNamedParameters.Count == this.namedParameters.Count)
                    {
                        var sbUnActualMessage = new StringBuilder(dirtyTranslatedMessage);
                        sbUnActualMessage.Append(" (");

                        foreach (var param in unusedNamedParameters)
                            sbUnActualMessage.Append($"{param.Key} = {param.Value}, ");

                        // Drops the ", " written after the last pair before closing the
                        // parenthesis. The list cannot be empty here, because this branch needs at
                        // least one parameter.
                        sbUnActualMessage.Remove(sbUnActualMessage.Length - 2, 2);
                        sbUnActualMessage.Append(")");

                        return sbUnActualMessage.ToString();
                    }
                    else
                    {
                        string actualMessage = new StringBuilder(dirtyTranslatedMessage).ToString();

                        try
                        {
                            // All values are passed, including unreferenced ones, which
                            // String.Format ignores. If formatting throws, the unformatted text is
                            // kept and the unused parameters are still appended below.
                            dirtyTranslatedMessage = String.Format(actualMessage, this.namedParameters.Values.Cast<object>().ToArray());
                        }
                        catch (Exception)
                        { }

                        // Parameters whose position has no placeholder are listed after the
                        // formatted text. For example, "Value {0}" with a=5 and b=7 gives "Value 5
                        // (b = 7)".
                        if (unusedNamedParameters.Count > 0)
                        {
                            var sb = new StringBuilder(dirtyTranslatedMessage);
                            sb.Append(" (");

                            foreach (var param in unusedNamedParameters)
                                sb.Append($"{param.Key} = {param.Value}, ");

                            sb.Remove(sb.Length - 2, 2);
                            sb.Append(")");

                            return sb.ToString();
                        }
                    }
                }

                // Reached when there are no parameters, or when every parameter position has a
                // placeholder; in that case this is the formatted text.
                return dirtyTranslatedMessage;
            }
        }
        #endregion

        /// <summary>
        /// Copies the message, then empties the rectangle, pin position, pin offset and
        /// state-selection lists of the copy. The back-reference table, the parameters and the
        /// identity fields stay as copied from this instance.
        /// </summary>
        public IEvidenceMessageData CloneAndClearBackReferences()
        {
            EvidenceMessageData clone = new EvidenceMessageData(this);

            clone.backReferenceRectangles.Rectangles.Clear();
            clone.backReferencePins.PinPositions.Clear();
            clone.backReferencePins.PinOffsets.Clear();
            clone.BackReferenceStateSelections.SelectionQueries.Clear();

            return clone;
        }
        #endregion

        #region Storage

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema supplies the format version for this data set. A value of -1 means it is
            // not stored, and null is returned.
            int schemaPro = schema[StorageDataIdentifier.dataset287];

            if (schemaPro == -1)
                return null;

            switch (schemaPro)
            {
                // In format 2 the identity fields are attributes. s2, s3 and s4 are written only
                // for a non-empty translation id, a true error flag and a non-empty development
                // text.
                case 2:
                    targetNode.SetAttributeValue("v", schemaPro); // Version des Speicherformats
                    targetNode.SetAttributeValue("s0", this.shortSign);
                    targetNode.SetAttributeValue("s1", this.MessageCode);

                    if (!string.IsNullOrEmpty(this.messageCodeTranslationId))
                        targetNode.SetAttributeValue("s2", this.messageCodeTranslationId);

                    if (this.isError)
                        targetNode.SetAttributeValue("s3", this.isError);

                    if (!String.IsNullOrEmpty(this.developmentMessage))
                        targetNode.SetAttributeValue("s4", this.developmentMessage);

                    // Each parameter becomes an n0 child that holds the value as content and the
                    // name in its s6 attribute, written in dictionary order.
                    foreach(var nedKV in this.namedParameters)
                    {

                        var nodeKey = new YElement("n0", nedKV.Value);
                        nodeKey.SetAttributeValue("s6", nedKV.Key);
                        targetNode.Add(nodeKey);
                    }

                    // The four back-reference objects save themselves into n1 to n4 with the same
                    // schema, and each reads its own format version from it.
                    targetNode.Add(this.backReferenceStateSelections.Save(schema, new YElement("n1")));

                    targetNode.Add(this.backReferenceTable.Save(schema, new YElement("n2")));

                   targetNode.Add(this.backReferencePins.Save(schema, new YElement("n3")));

                   targetNode.Add(this.backReferenceRectangles.Save(schema, new YElement("n4")));
                   break;

                default:
                    // Any other version throws VersionNotFoundException naming this type and the
                    // version, so no unknown format is written.
                    throw new VersionNotFoundException(GetType().FullName + ": " + schemaPro);
            }

            // Format 2 always sets the v attribute, so whenever this line is reached it returns
            // targetNode.
            return targetNode.HasAttributes
                ? targetNode
                : null;
        }

        /// <summary>
        /// Reads into this instance on top of what it already holds; parameters are added, not
        /// reset. Attribute errors are reported and skipped, a failing back-reference Load returns
        /// false at once and keeps what was read so far, and an unsupported version is reported but
        /// still returns true.
        /// </summary>
        public bool Load(YElement node)
        {
            switch(node.VersionAttribute())
            {
                // The version error value is reported as a wrong node, and loading stops with
                // false.
                case YElement.VersionError:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                // In format 1, at most one pin position and one pin offset come from attributes.
                // Pins and rectangles child nodes are not handled here, so they fall to the
                // warning branch and are ignored.
                case 1:
                {
                    // These are held until all attributes have been read, so the last valid
                    // attribute of each kind wins and the pin lists are changed only if such an
                    // attribute was found.
                    Position<uint>? pinPosition = null;
                    Position<int>? pinOffset = null;

                    foreach (var attr in node.AttribIterator())
                    {
                        switch (attr.XmlKind)
                        {
                        case XmlKind.Version:
                            continue;
                        case XmlKind.Evidence_Short_Sign:
                            EvidenceMessageKind tmpEms;
                            // The short sign goes through a temporary, so a failed conversion
                            // leaves the field unchanged. The fields below are passed as out
                            // arguments directly, and on failure an InvalidValue error is
                            // reported.
                            if (attr.Value(out tmpEms))
                            {
                                this.shortSign = tmpEms;
                                continue;
                            }

                            FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                            continue;

                        case XmlKind.Evidence_Message_Code:
                            if (attr.Value(out this.messageCode))
                                continue;

                            FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                            continue;

                        case XmlKind.Evidence_Message_Code_Translation_Id:
                            if (attr.Value(out this.messageCodeTranslationId))
                                continue;

                            FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                            continue;

                        case XmlKind.Evidence_Is_Error:
                            if (attr.Value(out this.isError))
                                continue;

                            FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                            continue;

                        case XmlKind.Evidence_Development_Message:
                            if (attr.Value(out this.developmentMessage))
                                continue;

                            FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                            continue;

                        case XmlKind.Evidence_Pin_Position:
                            string pinPositionValue;
                            Position<uint> tmpPinPosition;
                            if (!attr.Value(out pinPositionValue) ||
                                !Position<uint>.TryParse(pinPositionValue, out tmpPinPosition))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            pinPosition = tmpPinPosition;
                            continue;

                        case XmlKind.Evidence_Pin_Offset:
                            string pinOffsetValue;
                            Position<int> tmpPinOffset;
                            if (!attr.Value(out pinOffsetValue) ||
                                !Position<int>.TryParse(pinOffsetValue, out tmpPinOffset))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            pinOffset = tmpPinOffset;
                            continue;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attr, FileReport.WarningType.ValueIgnored);
                            continue;
                        }
                    }

                    // A parameter without s6 is named "#" plus its index among the n0 children,
                    // counting from 0 in this format, so the first unnamed one becomes "#0".
                    int nth = 0;
                    foreach (var subNode in node.ElementIterator())
                    {
                        switch (subNode.XmlKind)
                        {
                        case XmlKind.n0:
                            string name = subNode.Attribute("s6")?.Value ?? $"#{nth}";
                            this.AddParameter(name, subNode.Value);
                            ++nth;
                            continue;

                        case XmlKind.Evidence_Back_Reference_State_Selections:
                            if (this.backReferenceStateSelections.Load(subNode))
                                continue;

                            return false;

                        case XmlKind.Evidence_Back_Reference_Table:
                            if (this.backReferenceTable.Load(subNode))
                                continue;

                            return false;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            continue;
                        }
                    }

                    // A pin read from attributes replaces any existing entries, so the list holds
                    // exactly that one pin with no kind. For example, an offset with X=2 and Y=-1
                    // becomes (2, -1, null).
                    if (pinOffset != null)
                    {
                        this.backReferencePins.PinOffsets.Clear();
                        this.backReferencePins.PinOffsets.Add((pinOffset.Value.X, pinOffset.Value.Y, null));
                    }
                    if (pinPosition != null)
                    {
                        this.backReferencePins.PinPositions.Clear();
                        this.backReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
                    } 
                }
                break;

                // Format 2 reads the same identity attributes but no pin attributes. Pins and
                // rectangles are loaded from their own child nodes instead.
                case 2:
                {
                    foreach (var attr in node.AttribIterator())
                    {
                        switch (attr.XmlKind)
                        {
                            case XmlKind.Version:
                                continue;
                            case XmlKind.Evidence_Short_Sign:
                                EvidenceMessageKind tmpEms;
                                if (attr.Value(out tmpEms))
                                {
                                    this.shortSign = tmpEms;
                                    continue;
                                }

                                FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                continue;

                            case XmlKind.Evidence_Message_Code:
                                if (attr.Value(out this.messageCode))
                                    continue;

                                FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                continue;

                            case XmlKind.Evidence_Message_Code_Translation_Id:
                                if (attr.Value(out this.messageCodeTranslationId))
                                    continue;

                                FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                continue;

                            case XmlKind.Evidence_Is_Error:
                                if (attr.Value(out this.isError))
                                    continue;

                                FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                continue;

                            case XmlKind.Evidence_Development_Message:
                                if (attr.Value(out this.developmentMessage))
                                    continue;

                                FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                continue;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attr, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    // Here unnamed parameters are numbered from 1, so the first n0 without s6
                    // becomes "#1".
                    int nth = 1;
                    foreach (var subNode in node.ElementIterator())
                    {
                        switch (subNode.XmlKind)
                        {
                            case XmlKind.n0:
                                string name = subNode.Attribute("s6")?.Value ?? $"#{nth}";
                                this.AddParameter(name, subNode.Value);
                                ++nth;
                                continue;

                            case XmlKind.Evidence_Back_Reference_State_Selections:
                                if (this.backReferenceStateSelections.Load(subNode))
                                    continue;

                                return false;

                            case XmlKind.Evidence_Back_Reference_Table:
                                if (this.backReferenceTable.Load(subNode))
                                    continue;

                                return false;

                            case XmlKind.Evidence_Back_Reference_Pins:
                                if (this.backReferencePins.Load(subNode))
                                    continue;

                                return false;

                            case XmlKind.Evidence_Back_Reference_Rectangles:
                                if (this.backReferenceRectangles.Load(subNode))
                                    continue;

                                return false;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }
                }
                break;

                default:
                    // An unsupported version is reported, and then the method returns true without
                    // having read anything from the node.
                    FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }
        #endregion
    }
}
