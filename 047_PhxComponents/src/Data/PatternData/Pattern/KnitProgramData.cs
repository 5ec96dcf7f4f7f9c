/*
 * Tracks the generated knit program of one single pattern: seven files named SinglePattern plus
 * the pattern key, each with its own extension (.sin, .jac, .setx, .wkt, .cfgx, .stxc, .stx), kept
 * in the project's working directory, together with status flags about them. Each path is formed
 * by appending a file name to WorkingDirectory. The Read methods return the text or an empty
 * string, and the Copy methods report whether a source file existed. DeleteKnitProgram and CopyTo
 * act on all seven files at once. Flag setters fire Changed only on a real change, Load writes
 * backing fields silently, and table changes received through the EventAggregator subscription can
 * mark the program out of date.
 */
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using static Phx.Components.Data.PatternData.Pattern.KnitProgramProperties;
using static Phx.Components.Data.PatternData.FileReport;

namespace Phx.Components.Data.PatternData.Pattern
{
    /// <summary>
    /// One instance belongs to one SinglePatternData and holds no file contents itself. Every file
    /// member derives its path from singlePattern.Key and the project's WorkingDirectory at call
    /// time, so a changed key or directory is picked up without any refresh.
    /// </summary>
    [DebuggerDisplay("KnitProgramData of {singlePattern}")]
    internal class KnitProgramData : IKnitProgramData, IDataContract, IEventAggregatorConsumer<ParameterTableChangedMessage>
    {
        #region public properties

        /// <summary>
        /// The name is built from the string form of singlePattern.Key; if the key formats as 12,
        /// the file is SinglePattern12.cfgx. All seven file names share this prefix and differ only
        /// in extension, which is what lets CopyTo pair each source file with the target's file of
        /// the same kind.
        /// </summary>
        public string ConfigExchangeFileName => $"SinglePattern{singlePattern.Key}.cfgx";
        /// <summary>
        /// Paths are plain string concatenation with no separator added, so WorkingDirectory must
        /// already end with one. Every read of this property queries the disk again.
        /// </summary>
        public bool IsConfigExchangeFileExist => File.Exists(patternProjectData.WorkingDirectory + ConfigExchangeFileName);

        /// <summary>
        /// Returns the whole file as text, or an empty string when it is absent. An empty file and
        /// a missing one therefore look the same here; use IsConfigExchangeFileExist to tell them
        /// apart.
        /// </summary>
        public string ReadConfigExchangeFile()
        {
            string sourceFilePath = patternProjectData.WorkingDirectory + ConfigExchangeFileName;

            if (File.Exists(sourceFilePath))
            {
                return File.ReadAllText(sourceFilePath);
            }

            return string.Empty;
        }

        /// <summary>
        /// Overwrites targetFilePath if it already exists. When the source is missing it returns
        /// false without touching the target, leaving the caller to decide whether that is an
        /// error.
        /// </summary>
        public bool CopyConfigExchangeFile(string targetFilePath)
        {
            string sourceFilePath = patternProjectData.WorkingDirectory + ConfigExchangeFileName;

            if (File.Exists(sourceFilePath))
            {
                File.Copy(sourceFilePath, targetFilePath, true);
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Handlers are stored in changedEvent rather than in a plain delegate field. The payload
        /// names which property changed, so one subscription covers every flag as well as the
        /// created and removed notifications.
        /// </summary>
        public event EventHandler<EventArgs<KnitProgramProperties>> Changed { add => changedEvent.Add(value); remove => changedEvent.Remove(value); }
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Owning pattern: its Key names every file and filters incoming
        /// ParameterTableChangedMessage instances.
        /// </summary>
        private readonly SinglePatternData singlePattern;
        /// <summary>
        /// Resolved once in the constructor. Used both for WorkingDirectory and to ignore messages
        /// that belong to other projects.
        /// </summary>
        private readonly Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProjectData;

        private bool isKnitProgramOutOfDate = false;
        /// <summary>
        /// Set to true by Handle when a table used by this pattern changes. On a change the setter
        /// fires Changed first. It then publishes KnitProgramChangedMessage, but only when
        /// IsDataChangeEventEnabled is on. Setting the flag back to false leaves the
        /// check-out-of-date flag as it was.
        /// </summary>
        public bool IsKnitProgramOutOfDate
        {
            get => isKnitProgramOutOfDate;
            set
            {
                if (isKnitProgramOutOfDate != value)
                {
                    isKnitProgramOutOfDate = value;
                    FireChangedEvent(KnitProgramProperties.IsKnitProgramOutOfDate);
                    if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
                    {
                        EventAggregator.Publish(new KnitProgramChangedMessage(singlePattern.Key, SintralDataChangeKind.SintralOutOfDate), false, nameof(IsKnitProgramOutOfDate));
                    }
                    #region CPS-179
                    // Only the transition to true propagates. An out-of-date program makes any
                    // earlier check result stale, but clearing this flag does not make the check
                    // current again.
                    if (value)
                    {
                        IsKnitProgramSintralCheckOutOfDate = true;
                    }
                    #endregion CPS-179
                }
            }
        }

        private bool isKnitProgramModified = false;
        /// <summary>
        /// XmlIgnore only affects XmlSerializer; Save and Load still persist this flag as attribute
        /// s1 through their own code.
        /// </summary>
        [XmlIgnore]
        public bool IsKnitProgramModified
        {
            get => isKnitProgramModified;
            set
            {
                if (isKnitProgramModified != value)
                {
                    isKnitProgramModified = value;
                    FireChangedEvent(KnitProgramProperties.IsKnitProgramModified);
                }
            }
        }

        #region CPS-179
        /// <summary>
        /// Changed directly, by CopyTo, by Load, or implicitly when IsKnitProgramOutOfDate turns
        /// true. It is persisted as s4, and its setter fires Changed only when the value differs.
        /// </summary>
        private bool isKnitProgramSintralCheckOutOfDate;
        public bool IsKnitProgramSintralCheckOutOfDate { get => isKnitProgramSintralCheckOutOfDate; set { if (isKnitProgramSintralCheckOutOfDate != value) { isKnitProgramSintralCheckOutOfDate = value; FireChangedEvent(KnitProgramProperties.IsKnitProgramSintralCheckOutOfDate); } } }

        /// <summary>
        /// Persisted as s2. DeleteKnitProgram resets it to false together with the out-of-date and
        /// modified flags.
        /// </summary>
        private bool isKnitProgramSintralChecked = false;
        public bool IsKnitProgramSintralChecked
        {
            get => isKnitProgramSintralChecked;
            set
            {
                if (isKnitProgramSintralChecked != value)
                {
                    isKnitProgramSintralChecked = value;
                    FireChangedEvent(KnitProgramProperties.IsKnitProgramSintralChecked);
                }
            }
        }


        /// <summary>
        /// Persisted as s3 and copied by CopyTo. Like the other flags, its setter fires Changed
        /// only on an actual change.
        /// </summary>
        private bool isKnitProgramSintralCheckErrorFree = false;
        public bool IsKnitProgramSintralCheckErrorFree
        {
            get => isKnitProgramSintralCheckErrorFree;
            set
            {
                if (isKnitProgramSintralCheckErrorFree != value)
                {
                    isKnitProgramSintralCheckErrorFree = value;
                    FireChangedEvent(KnitProgramProperties.IsKnitProgramSintralCheckErrorFree);
                }
            }
        }
        #endregion CPS-179

        /// <summary>
        /// Requires that singlePattern.Order.PatternCollection.PatternProject resolves, because the
        /// project is read here once. After the subscription, Handle receives table change messages
        /// for this instance.
        /// </summary>
        public KnitProgramData(SinglePatternData singlePattern)
        {
            this.singlePattern = singlePattern;
            patternProjectData = this.singlePattern.Order.PatternCollection.PatternProject;

            EventAggregator.Subscribe(this);
        }

        #region IEventConsumer<ParameterTableChangedMessage>
        /// <summary>
        /// Three filters apply in order. The message must come from the same project, compared by
        /// reference, and its node must belong to this pattern by inner key. The changed table must
        /// also be one this pattern uses, according to UsedInformation.IsTableKeyUsed. Only then is
        /// the program marked out of date, and this handler never clears the flag. For example, a
        /// change to a table the pattern does not use leaves every flag untouched.
        /// </summary>
        void IEventAggregatorConsumer<ParameterTableChangedMessage>.Handle(ParameterTableChangedMessage message)
        {
            if (message.PatternProject != patternProjectData) return;

            if (message.Node?.SinglePatternKey.Key == singlePattern.Key.Key)
            {
                if (true /* message.TableItem.Kind != TableKind.UsageMaterial: other version, TableKind holds no UsageMaterial */ && singlePattern.UsedInformation.IsTableKeyUsed(message.TableItem.Kind, message.TableItem.Key))
                {
                    IsKnitProgramOutOfDate = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// This is an explicit interface member, so callers reach it only through IKnitProgramData.
        /// It only notifies listeners and changes no flag.
        /// </summary>
        void IKnitProgramData.KnitProgramCreated()
        {
            FireChangedEvent(KnitProgramProperties.KnitProgramCreated);
        }

        /// <summary>
        /// Deletes each of the seven files that currently exists and skips absent ones, so it can
        /// run on a pattern that has no program. KnitProgramRemoved fires before the flags are
        /// reset. Handlers therefore still see the old flag values, then receive one more Changed
        /// for each flag that actually changes.
        /// </summary>
        public void DeleteKnitProgram()
        {
            if (IsSintralFileExist)
            {
                File.Delete(patternProjectData.WorkingDirectory + SintralFileName);
            }

            if (IsJacquardFileExist)
            {
                File.Delete(patternProjectData.WorkingDirectory + JacquardFileName);
            }

            if (IsSetupFileExist)
            {
                File.Delete(patternProjectData.WorkingDirectory + SetupFileName);
            }

            if (IsWktFileExist)
            {
                File.Delete(patternProjectData.WorkingDirectory + WktFileName);
            }

            if (IsConfigExchangeFileExist)
            {
                File.Delete(patternProjectData.WorkingDirectory + ConfigExchangeFileName);
            }

            if (IsAsconCorrectionFileExist)
            {
                File.Delete(patternProjectData.WorkingDirectory + AsconCorrectionFileName);
            }

            if (IsAsconMasterPieceFileExist)
            {
                File.Delete(patternProjectData.WorkingDirectory + AsconMasterPieceFileName);
            }

            FireChangedEvent(KnitProgramRemoved);

            // The chained assignment sets IsKnitProgramModified first, then
            // IsKnitProgramOutOfDate. Both go through their setters, so each fires its own event
            // if it was true.
            IsKnitProgramOutOfDate = IsKnitProgramModified = false;
            #region CPS-179
            IsKnitProgramSintralChecked = false;
            #endregion CPS-179

            // Resets the owning pattern's Runtime to its default and flags the pattern itself as
            // modified, so the removal is visible beyond this object.
            singlePattern.Runtime = default;
            singlePattern.SetModified();
        }

        /// <summary>
        /// Copies each existing file to the name that targetItem derives from its own key. Both
        /// sides use this object's WorkingDirectory, so the copies stay inside this project's
        /// directory. Existing target files are overwritten.
        /// </summary>
        internal void CopyTo(KnitProgramData targetItem)
        {
            if (IsSintralFileExist)
            {
                File.Copy(patternProjectData.WorkingDirectory + SintralFileName, patternProjectData.WorkingDirectory + targetItem.SintralFileName, true);
            }

            if (IsJacquardFileExist)
            {
                File.Copy(patternProjectData.WorkingDirectory + JacquardFileName, patternProjectData.WorkingDirectory + targetItem.JacquardFileName, true);
            }

            if (IsSetupFileExist)
            {
                File.Copy(patternProjectData.WorkingDirectory + SetupFileName, patternProjectData.WorkingDirectory + targetItem.SetupFileName, true);
            }

            if (IsWktFileExist)
            {
                File.Copy(patternProjectData.WorkingDirectory + WktFileName, patternProjectData.WorkingDirectory + targetItem.WktFileName, true);
            }
            if (IsConfigExchangeFileExist)
            {
                File.Copy(patternProjectData.WorkingDirectory + ConfigExchangeFileName, patternProjectData.WorkingDirectory + targetItem.ConfigExchangeFileName, true);
            }

            if (IsAsconCorrectionFileExist)
            {
                File.Copy(patternProjectData.WorkingDirectory + AsconCorrectionFileName, patternProjectData.WorkingDirectory + targetItem.AsconCorrectionFileName, true);
            }

            if (IsAsconMasterPieceFileExist)
            {
                File.Copy(patternProjectData.WorkingDirectory + AsconMasterPieceFileName, patternProjectData.WorkingDirectory + targetItem.AsconMasterPieceFileName, true);
            }

            // Flags are copied through the target's setters, so its listeners are notified. Order
            // matters here: setting IsKnitProgramOutOfDate to true forces the target's
            // check-out-of-date flag to true. The later assignment of
            // IsKnitProgramSintralCheckOutOfDate then overwrites it with this object's value.
            targetItem.IsKnitProgramOutOfDate = isKnitProgramOutOfDate;
            targetItem.IsKnitProgramModified = isKnitProgramModified;
            #region CPS-179
            targetItem.IsKnitProgramSintralChecked = isKnitProgramSintralChecked;
            targetItem.IsKnitProgramSintralCheckErrorFree = isKnitProgramSintralCheckErrorFree;
            targetItem.IsKnitProgramSintralCheckOutOfDate = isKnitProgramSintralCheckOutOfDate;
            targetItem.DoExtractSetupFile = doExtractSetupFile;
            #endregion CPS-179
        }

        /// <summary>
        /// Every notification passes this object as sender and the single changed
        /// KnitProgramProperties value.
        /// </summary>
        private void FireChangedEvent(KnitProgramProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<KnitProgramProperties>(property));
        }

        #region IJacquardFileData Members

        /// <summary>
        /// Same naming rule as the other files, with extension .jac.
        /// </summary>
        public string JacquardFileName => $"SinglePattern{singlePattern.Key}.jac";
        public bool IsJacquardFileExist => File.Exists(patternProjectData.WorkingDirectory + JacquardFileName);

        /// <summary>
        /// Returns an empty string when the .jac file is absent, like the other Read methods.
        /// </summary>
        public string ReadJacquardFile()
        {
            string sourceFilePath = patternProjectData.WorkingDirectory + JacquardFileName;

            if (File.Exists(sourceFilePath))
            {
                return File.ReadAllText(sourceFilePath);
            }

            return string.Empty;
        }

        public bool CopyJacquardFile(string targetFilePath)
        {
            string sourceFilePath = patternProjectData.WorkingDirectory + JacquardFileName;

            if (File.Exists(sourceFilePath))
            {
                File.Copy(sourceFilePath, targetFilePath, true);
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Only schema version 4 is written. A schema value of -1 means this data is not stored and
        /// returns default, and any other value throws VersionNotFoundException. Each flag is
        /// written only when it differs from its default: false for the five status flags, true for
        /// doExtractSetupFile.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            switch (schema[StorageDataIdentifier.dataset265])
            {
                case 4:
                    {
                        if (isKnitProgramOutOfDate) targetNode.SetAttributeValue("s0", this.isKnitProgramOutOfDate);
                        if (isKnitProgramModified) targetNode.SetAttributeValue("s1", this.isKnitProgramModified);
                        if (isKnitProgramSintralChecked) targetNode.SetAttributeValue("s2", this.isKnitProgramSintralChecked);
                        if (isKnitProgramSintralCheckErrorFree) targetNode.SetAttributeValue("s3", this.isKnitProgramSintralCheckErrorFree);
                        if (isKnitProgramSintralCheckOutOfDate) targetNode.SetAttributeValue("s4", this.isKnitProgramSintralCheckOutOfDate);
                        if (doExtractSetupFile == false) targetNode.SetAttributeValue("s5", doExtractSetupFile);

                        // The version attribute is added only when something was written. Example:
                        // with all five flags false and doExtractSetupFile true, no attribute is
                        // set, no v is added, and the method returns default so the caller can
                        // omit the node.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            targetNode.SetAttributeValue((object)"v", 4);
                        }
                    }
                    break;
                case -1:
                    return default;
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + schema[StorageDataIdentifier.dataset265]);
            }

            // Returns targetNode only when it carries attributes; a node with child elements but
            // no attributes still yields default.
            return targetNode.HasAttributes ? targetNode : default;
        }

        /// <summary>
        /// Dispatches on the node's v attribute. A missing version (-1) reports WrongNode and
        /// returns false; every other path returns true, including unsupported versions, which are
        /// only reported. Values go straight into the backing fields and bypass the setters, so
        /// Load fires no Changed event and publishes no message. Any attribute that is not present
        /// keeps the field's current value.
        /// </summary>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case -1: FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true); return false;
                case 1:
                    {
                        for (XmlKind item = node.AttribIteratorXmlKindFirst(); (int)item != -1; item = node.AttribIteratorXmlKindNext())
                        {
                            switch (item)
                            {
                                // s255 is accepted silently in every version. Unknown kinds
                                // produce a ValueIgnored warning instead of failing the load.
                                case XmlKind.s255:
                                    break;
                                case XmlKind.s0:
                                    // An invalid value is reported as an error, but the loop keeps
                                    // reading the remaining attributes.
                                    if (!node.AttribIteratorValue(out this.isKnitProgramOutOfDate))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s1:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramModified))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                default: FileReportWriter.AddWarning(node.Name.LocalName, item, WarningType.ValueIgnored); break;
                            }
                        }
                        // Version 1 has no s4 attribute, so the check-out-of-date flag is derived
                        // from the out-of-date flag. This matches the setter rule that an
                        // out-of-date program implies a stale check.
                        this.isKnitProgramSintralCheckOutOfDate = this.isKnitProgramOutOfDate;
                    }
                    break;
                // Version 2 adds s2 and s3 to the version 1 layout.
                case 2:
                    {
                        for (XmlKind item = node.AttribIteratorXmlKindFirst(); (int)item != -1; item = node.AttribIteratorXmlKindNext())
                        {
                            switch (item)
                            {
                                case XmlKind.s255:
                                    break;
                                case XmlKind.s0:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramOutOfDate))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s1:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramModified))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s2:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramSintralChecked))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s3:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramSintralCheckErrorFree))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                default: FileReportWriter.AddWarning(node.Name.LocalName, item, WarningType.ValueIgnored); break;
                            }
                        }
                        // Version 2 still lacks s4, so the same derivation as in version 1
                        // applies.
                        this.isKnitProgramSintralCheckOutOfDate = this.isKnitProgramOutOfDate;
                    }
                    break;
                // Version 3 reads s4 directly but has no s5. doExtractSetupFile therefore keeps
                // its current value, which is true on a fresh instance.
                case 3:
                    {
                        for (XmlKind item = node.AttribIteratorXmlKindFirst(); (int)item != -1; item = node.AttribIteratorXmlKindNext())
                        {
                            switch (item)
                            {
                                case XmlKind.s255:
                                    break;
                                case XmlKind.s0:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramOutOfDate))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s1:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramModified))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s2:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramSintralChecked))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s3:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramSintralCheckErrorFree))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s4:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramSintralCheckOutOfDate))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                default: FileReportWriter.AddWarning(node.Name.LocalName, item, WarningType.ValueIgnored); break;
                            }
                        }
                    }
                    break;
                // Version 4 is the layout that Save writes, s0 to s5, matching it attribute for
                // attribute.
                case 4:
                    {
                        for (XmlKind item = node.AttribIteratorXmlKindFirst(); (int)item != -1; item = node.AttribIteratorXmlKindNext())
                        {
                            switch (item)
                            {
                                case XmlKind.s255:
                                    break;
                                case XmlKind.s0:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramOutOfDate))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s1:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramModified))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s2:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramSintralChecked))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s3:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramSintralCheckErrorFree))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s4:
                                    if (!node.AttribIteratorValue(out this.isKnitProgramSintralCheckOutOfDate))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                case XmlKind.s5:
                                    if (!node.AttribIteratorValue(out this.doExtractSetupFile))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, item, ErrorType.InvalidValue, false);
                                    }
                                    break;
                                default: FileReportWriter.AddWarning(node.Name.LocalName, item, WarningType.ValueIgnored); break;
                            }
                        }
                    }
                    break;
                // An unsupported version is reported as an error without stopping; every field
                // keeps its prior value.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Defaults to true and is persisted as s5 only when false. CopyTo copies it, and its
        /// setter fires Changed when the value changes.
        /// </summary>
        private bool doExtractSetupFile = true;
        public bool DoExtractSetupFile { get => doExtractSetupFile; set { if (doExtractSetupFile != value) { doExtractSetupFile = value; FireChangedEvent(KnitProgramProperties.DoExtractSetupFile); } } }
        public string SetupFileName => $"SinglePattern{singlePattern.Key}.setx";
        public bool IsSetupFileExist => File.Exists(patternProjectData.WorkingDirectory + SetupFileName);

        /// <summary>
        /// Returns the setup file as raw text, or an empty string when absent.
        /// </summary>
        public string ReadSetupFile()
        {
            string sourceFilePath = patternProjectData.WorkingDirectory + SetupFileName;

            if (File.Exists(sourceFilePath))
            {
                return File.ReadAllText(sourceFilePath);
            }

            return string.Empty;
        }

        /// <summary>
        /// Parses the setup file with YDocument.Load and returns default when the file is absent,
        /// so callers must handle a default result. A malformed file is not caught here; whatever
        /// YDocument.Load raises reaches the caller.
        /// </summary>
        public YDocument ReadSetupFileAsXml()
        {
            string sourceFilePath = patternProjectData.WorkingDirectory + SetupFileName;

            if (File.Exists(sourceFilePath))
            {
                return YDocument.Load(sourceFilePath);
            }

            return default;
        }

        /// <summary>
        /// Same overwrite and return rules as the other Copy methods, applied to the .setx file.
        /// </summary>
        public bool CopySetupFile(string targetFilePath)
        {
            string sourceFilePath = patternProjectData.WorkingDirectory + SetupFileName;

            if (File.Exists(sourceFilePath))
            {
                File.Copy(sourceFilePath, targetFilePath, true);
                return true;
            }

            return false;
        }

        #region ISintralFileData Members

        /// <summary>
        /// Extension .sin. IsSintralFileExist is the first check in both DeleteKnitProgram and
        /// CopyTo.
        /// </summary>
        public string SintralFileName => $"SinglePattern{singlePattern.Key}.sin";
        public bool IsSintralFileExist => File.Exists(patternProjectData.WorkingDirectory + SintralFileName);

        /// <summary>
        /// Returns an empty string when the .sin file is absent.
        /// </summary>
        public string ReadSintralFile()
        {
            string sourceFilePath = patternProjectData.WorkingDirectory + SintralFileName;

            if (File.Exists(sourceFilePath))
            {
                return File.ReadAllText(sourceFilePath);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns false when the .sin file is missing; otherwise overwrites targetFilePath.
        /// </summary>
        public bool CopySintralFile(string targetFilePath)
        {
            string sourceFilePath = patternProjectData.WorkingDirectory + SintralFileName;

            if (File.Exists(sourceFilePath))
            {
                File.Copy(sourceFilePath, targetFilePath, true);
                return true;
            }

            return false;
        }
        #endregion

        #region IAsconMasterPieceFileData Members

        /// <summary>
        /// Extension .stx. No Read method exists for this file; it can only be checked, copied or
        /// deleted.
        /// </summary>
        public string AsconMasterPieceFileName => $"SinglePattern{singlePattern.Key}.stx";
        public bool IsAsconMasterPieceFileExist => File.Exists(patternProjectData.WorkingDirectory + AsconMasterPieceFileName);

        public bool CopyAsconMasterPieceFile(string targetFilePath)
        {
            string sourceFilePath = patternProjectData.WorkingDirectory + AsconMasterPieceFileName;

            if (File.Exists(sourceFilePath))
            {
                File.Copy(sourceFilePath, targetFilePath, true);
                return true;
            }

            return false;
        }
        #endregion

        #region IAsconCorrectionFileData Members

        /// <summary>
        /// Extension .stxc. Like the .stx file, it can only be checked, copied or deleted here.
        /// </summary>
        public string AsconCorrectionFileName => $"SinglePattern{singlePattern.Key}.stxc";
        public bool IsAsconCorrectionFileExist => File.Exists(patternProjectData.WorkingDirectory + AsconCorrectionFileName);

        public bool CopyAsconCorrectionFile(string targetFilePath)
        {
            string sourceFilePath = patternProjectData.WorkingDirectory + AsconCorrectionFileName;

            if (File.Exists(sourceFilePath))
            {
                File.Copy(sourceFilePath, targetFilePath, true);
                return true;
            }

            return false;
        }
        #endregion

        #region IWktFileData Members

        /// <summary>
        /// Extension .wkt, built by the same naming rule.
        /// </summary>
        public string WktFileName =>$"SinglePattern{singlePattern.Key}.wkt";
        public bool IsWktFileExist => File.Exists(patternProjectData.WorkingDirectory + WktFileName);

        /// <summary>
        /// Reads the wkt file.
        /// </summary>
        public string ReadWktFile()
        {
            // Same empty-on-missing rule as the other Read methods, written as a conditional
            // expression.
            string sourceFilePath = patternProjectData.WorkingDirectory + WktFileName;

            return File.Exists(sourceFilePath) ? File.ReadAllText(sourceFilePath) : string.Empty;
        }

        /// <summary>
        /// Copies the wkt file.
        /// </summary>
        /// <param name="targetFilePath">The target file path.</param>
        public bool CopyWktFile(string targetFilePath)
        {
            // Returns false without touching the target when the .wkt file is missing; otherwise
            // overwrites targetFilePath.
            string sourceFilePath = patternProjectData.WorkingDirectory + WktFileName;

            if (File.Exists(sourceFilePath))
            {
                File.Copy(sourceFilePath, targetFilePath, true);
                return true;
            }

            return false;
        }
        #endregion
    }
}
