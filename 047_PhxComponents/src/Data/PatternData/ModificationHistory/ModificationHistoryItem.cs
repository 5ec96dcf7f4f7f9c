/*
 * Holds one modification-history entry: who made the change (processor), when, a version string,
 * and what kind of change it was. The entry is read and written as attributes of a YElement. An
 * item comes from explicit values, from the current user and time for a new modification, or from
 * CreateFromXml, which runs the empty constructor and then Load. Save writes only for storage
 * version 2, and Load accepts versions 1 and 2. Bad values are reported to FileReportWriter
 * instead of being thrown.
 */
using System;
using System.Data;
using System.Diagnostics;
using JetBrains.Annotations;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.ModificationHistory
{
    [DebuggerDisplay("ModificationHistoryItem: {Processor}, {Timestamp}: {Modification}")]
    internal class ModificationHistoryItem : IModificationHistoryItem, IDataContract
    {
        private string processor = string.Empty;
        private DateTime timestamp;
        private string version = string.Empty;
        private ModificationHistoryClassification modification;

        // Constructor for creation
        public ModificationHistoryItem([NotNull] string processor, DateTime timestamp,
            [NotNull] string version, ModificationHistoryClassification modification)
        {
            this.processor = processor;
            this.timestamp = timestamp;
            this.version = version;
            this.modification = modification;
        }

        // Constructor with empty data for modification
        public ModificationHistoryItem(ModificationHistoryClassification modification)
        {
            // Fetch custom user name. Otherwise the batch worker would use his own machine name
            this.processor = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetCustomUsername();
            // A null or empty custom name falls back to the operating-system user name of the
            // running process.
            if (String.IsNullOrEmpty(this.processor))
                this.processor = System.Environment.UserName;
            // Local time is taken, but Save stores only Ticks, so after Load the DateTimeKind is
            // Unspecified.
            this.timestamp = DateTime.Now;
            // Every newly created item gets this fixed literal as its version string.
            this.version = "2.11.3700.0";
            this.modification = modification;
        }

        // Constructor for CreateFromXml
        private ModificationHistoryItem()
        { }

        [CanBeNull]
        internal static ModificationHistoryItem CreateFromXml([NotNull] YElement node)
        {
            // The fields keep their initializers (empty strings, default timestamp and
            // modification) unless Load finds the matching attributes.
            var item = new ModificationHistoryItem();
            // Load returns false only when the version attribute reads as -1, so that is the only
            // case that yields null. An unsupported version still returns a default-filled item.
            if (item.Load( node))
                return item;
            return null;
        }

        public string Processor
        {
            get { return this.processor; }
        }

        public DateTime Timestamp
        {
            get { return this.timestamp; }
        }

        /// <summary>
        /// The "g" format gives the short date plus short time, in the culture currently selected
        /// for translation.
        /// </summary>
        public string TimestampAsText { get { return this.timestamp.ToString("g", TranslationManager.CurrentCulture); } }

        public string Version
        {
            get { return this.version; }
        }

        public ModificationHistoryClassification Modification
        {
            get { return this.modification; }
        }

        internal ModificationHistoryItem CreateClone()
        {
            // Only immutable strings, a DateTime and an enum are copied, so the clone shares no
            // mutable state with the original.
            return new( this.processor, this.timestamp, this.version, this.modification);
        }

        #region IDataContract implementation

        public YElement Save( IStorageSchema schema, YElement targetNode)
        {
            // A result of -1 means this dataset is not stored under the given schema, so nothing
            // is written.
            int version = schema[StorageDataIdentifier.dataset081];
            switch ( version)
            {
                case -1:
                    return null;

                case 2:
                    // An empty processor or version and zero ticks are left out; Load then keeps
                    // its defaults, so these values still round-trip.
                    if (this.processor.Length > 0)
                        targetNode.SetAttributeValue("p0", processor);

                    if( this.timestamp.Ticks > 0)
                        targetNode.SetAttributeValue("p1", this.timestamp.Ticks);

                    if( this.version.Length > 0)
                        targetNode.SetAttributeValue("p2", this.version);

                    // Load reads this back with Enum.TryParse, which accepts either the member
                    // name or its numeric string.
                    targetNode.SetAttributeValue("p3", this.modification);
                    // The "v" attribute is written unconditionally, so HasAttributes below is
                    // always true for version 2 and this branch always returns targetNode.
                    targetNode.SetAttributeValue("v", version);
                    break;

                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
            return targetNode.HasAttributes ? targetNode : null;
        }

        public bool Load( YElement node)
        {
            switch (node.VersionAttribute())
            {
                case -1:
                    // Returning false here is what makes CreateFromXml return null.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                case 1:
                case 2:
                    for( XmlKind xk = node.AttribIteratorXmlKindFirst(); xk != XmlKind.terminator; xk = node.AttribIteratorXmlKindNext())
                    {
                        switch( xk)
                        {
                            case XmlKind.VersionAttribute:
                                break;

                            case XmlKind.dataset081_attrib0: // Processor
                                // A value that cannot be read is reported, and the loop moves on
                                // to the next attribute rather than stopping.
                                if((node.AttribIteratorValue(out this.processor)))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, xk, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.dataset081_attrib1: // Timestamp
                                if (!(node.AttribIteratorValue(out long longTicks)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xk, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                try
                                {
                                    // The DateTime constructor throws for ticks below zero or
                                    // above DateTime.MaxValue.Ticks; for example, -5 is caught
                                    // below and the timestamp keeps its earlier value.
                                    var dt = new DateTime(longTicks);
                                    this.timestamp = dt;
                                }
                                catch
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xk, FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            case XmlKind.dataset081_attrib2: // Version
                                if (node.AttribIteratorValue(out this.version))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, xk, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.dataset081_attrib3:
                                // Enum.TryParse sets its out value to the default member when it
                                // fails, so an unparsable string still resets the modification
                                // field before the error is reported.
                                if (node.AttribIteratorValue(out string newValue) &&
                                    Enum.TryParse<ModificationHistoryClassification>(newValue, out this.modification))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, xk, FileReport.ErrorType.InvalidValue);
                                break;

                            default:
                                // Unrecognised attributes only raise a warning, so nodes with
                                // extra attributes still load.
                                FileReportWriter.AddWarning(node.Name.LocalName, xk, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    return true;

                default:
                    // After this error the method still falls through to return true, leaving the
                    // item with its initial values.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            return true;
        }

        #endregion
    }
}
