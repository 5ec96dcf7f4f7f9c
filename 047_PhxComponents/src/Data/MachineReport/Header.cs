/*
 * Holds a machine report's identifying fields as nullable strings: version, title, editor, machine
 * name, serial number, date and time. Fill takes them from the technic state and the local clock.
 * WriteXml emits them as children of a header element, and ReadXml reads them back from an
 * XmlReader. DateAndTime joins the stored Date and Time text into one DateTime.
 */
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Data.MachineReport
{
    internal class Header : IHeader
    {
        /// <summary>
        /// Version holds the text of MachineReport.UsedVersion after Fill, for example "1.5";
        /// nothing here parses it back into a Version.
        /// </summary>
        public string? Version { get; set; }
        public string? Title { get; set; }
        public string? Editor { get; set; }
        /// <summary>
        /// Date and Time stay separate strings; DateAndTime is the only place they are combined.
        /// </summary>
        public string? Date { get; set; }
        public string? Time { get; set; }
        public string? McName { get; set; }
        public string? McSerialNo { get; set; }

        public DateTime DateAndTime()
        {
            // Date formats cover US style (month/day/year with slashes), dotted day.month.year
            // and the yyyy-MM-dd layout that Fill writes, each with one- or two-digit hour.
            string[] dateFormats = new []
            {
                "M/d/yyyy H:mm", "M/d/yyyy HH:mm", "MM/dd/yyyy H:mm", "MM/dd/yyyy HH:mm",
                "d.M.yyyy H:mm", "d.M.yyyy HH:mm", "dd.MM.yyyy H:mm", "dd.MM.yyyy HH:mm",
                "yyyy-MM-dd H:mm", "yyyy-MM-dd HH:mm"
            };
            // Date and Time are joined with one space and the formats are tried in order; the
            // first exact match wins. A pair written by Fill, such as a yyyy-MM-dd date with
            // "07:05", matches "yyyy-MM-dd HH:mm".
            foreach(string dateFormat in dateFormats)
                if (DateTime.TryParseExact(Date + " " + Time, dateFormat,
                    CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AllowWhiteSpaces, out DateTime value))
                    return value;
            // When no format matches, including when Date or Time is null, the result is the
            // default DateTime, equal to DateTime.MinValue, rather than an exception.
            return new DateTime();
        }

        /// <summary>
        /// Fill overwrites every field except McSerialNo, which keeps its previous value.
        /// </summary>
        public void Fill([NotNull] Components.Data.PatternData.State.ITechnicStateData state)
        {
            Components.Data.PatternData.Pattern.IPatternCollection singlePatternCollection = state.SinglePattern.Order.PatternCollection;
            Components.Data.PatternData.Pattern.IPatternCollectionMetaData? metaData = singlePatternCollection.PatternProject.PatternCollection.MetaData;
            Components.Data.PatternData.Machine.IMachineData machineData = singlePatternCollection.MachineData;

            Version = MachineReport.UsedVersion.ToString();
            // Date and Time are read from the local clock when Fill runs, in layouts that the last
            // two DateAndTime formats accept.
            Date = DateTime.Now.ToString("yyyy-MM-dd");
            Time = DateTime.Now.ToString("HH:mm");
            Title = state.SinglePattern.SintralName;
            // A null or empty SintralName falls back to a name generated by the pattern.
            if (string.IsNullOrEmpty(state.SinglePattern.SintralName))
                Title = state.SinglePattern.GenerateSintralName();
            McName = machineData.Attrib.BaseData.TypeName;
            // Editor prefers the technician. When that is null or empty, Editor uses the processor
            // of the last modification-history entry. Without metadata, both steps give null.
            Editor = metaData?.Technician;
            if(string.IsNullOrEmpty(Editor))
                Editor = metaData?.ModificationHistory.Last().Processor;
            string mchnTypeNameSintral = singlePatternCollection.MachineData.Attrib.Sintral.TypeNameSintral;
        }

        public void WriteXml(XElement parentNode)
        {
            XElement node = new XElement("header");
            // A null property becomes an empty element, which ReadXml skips, so nulls survive a
            // round trip.
            node.Add(new XElement("version", Version));
            node.Add(new XElement("title", Title));
            node.Add(new XElement("editor", Editor));
            node.Add(new XElement("mcName", McName));
            node.Add(new XElement("mcSerialNo", McSerialNo));
            node.Add(new XElement("date", Date));
            node.Add(new XElement("time", Time));
            // Logo is only written for report version 1.5 and later; ReadXml accepts the element
            // but stores nothing from it.
            if(MachineReport.UsedVersion >= MachineReport.Version_1_5)
                node.Add(new XElement("logo", "logo.png"));
            parentNode.Add(node);
        }

        public void ReadXml(XmlReader reader)
        {
            // Expects the reader on the header start tag and reads forward to the matching end
            // tag, leaving the reader on </header>.
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;
                if (nType == XmlNodeType.EndElement && string.Compare(reader.Name, "header", StringComparison.InvariantCultureIgnoreCase) == 0)
                    break;
                // Child names are matched without regard to case, and unknown elements are passed
                // over.
                if (nType == XmlNodeType.Element)
                {
                    if (string.Compare("version", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // A self-closing child keeps the property's old value. Otherwise Read
                        // steps onto the text and ReadContentAsString consumes it, leaving the
                        // reader on the child's end tag for the outer Read to pass.
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            Version = reader.ReadContentAsString();
                        }
                    }
                    else if (string.Compare("title", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            Title = reader.ReadContentAsString();
                        }
                    }
                    else if (string.Compare("editor", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            Editor = reader.ReadContentAsString();
                        }
                    }
                    else if (string.Compare("mcName", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            McName = reader.ReadContentAsString();
                        }
                    }
                    else if (string.Compare("mcSerialNo", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            McSerialNo = reader.ReadContentAsString();
                        }
                    }
                    else if (string.Compare("date", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            Date = reader.ReadContentAsString();
                        }
                    }
                    else if (string.Compare("time", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            Time = reader.ReadContentAsString();
                        }
                    }
                    //  Not used
                    else if (string.Compare("logo", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                    }
                }
            }
        }
    }
}
