/*
 * Holds one machine's auxiliary take-down settings in two parts: a machine-side part read from the
 * JSON machine database at construction (type id and pressure option) and a client-side enabled
 * flag the user can change. Changes to the client flag go through property setters that record old
 * and new values with the transaction manager and raise DataChanged, and Process replays those
 * recorded values for undo or redo. Save and Load move only the client flag to and from a
 * versioned XML node, and Save writes it only once client data has been set.
 */
using System;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Machine
{
    #region using

    using Infrastructure;

    #endregion
    

    internal class McAttribAuxTakeDown : IMcAttribAuxTakeDown
    {
        #region Nested Classes
        

       /// <summary>
       /// Client-side part of the state; its one flag is the only value Save and Load persist.
       /// </summary>
       internal class ClientMcData
           {
               public bool isEnabled = false;

               public void CopyTo(ClientMcData target)
               {
                   target.isEnabled = this.isEnabled;
               }
           }

           /// <summary>
           /// Machine-side part, filled by the JSON constructor; no property setter in this class
           /// changes it, and only CopyTo carries it to another instance.
           /// </summary>
           internal class DalranixMcData
           {
               public AuxTakeDownType typeId = AuxTakeDownType.id0;
               public bool hasTakeDownPressureOption = false;
               

               public void CopyTo(DalranixMcData target)
               {
                   target.typeId = this.typeId;
                   target.hasTakeDownPressureOption = hasTakeDownPressureOption;                 
               }
           }
        #endregion

        #region Members

        /// <summary>
        /// Set to true by the first accepted IsEnabled change or by a valid a0 attribute in Load;
        /// Save writes nothing while it is false.
        /// </summary>
        private bool hasClientData = false;
        readonly DalranixMcData dalranixData = new DalranixMcData();
        readonly ClientMcData clientData = new ClientMcData();
        /// <summary>
        /// Backs DataChanged; each recorded change fires it after the field is written, passing the
        /// property that changed.
        /// </summary>
        readonly WeakEvent dataChangedEvent = new WeakEvent();

        public event EventHandler<EventArgs<AuxTakeDownProperties>> DataChanged
        {
            add { this.dataChangedEvent.Add(value); }
            remove { this.dataChangedEvent.Remove(value); }
        }

        #endregion

        #region Constructors


        public McAttribAuxTakeDown()
        {
            
        }

        public McAttribAuxTakeDown(JsonMcDbReader jsonMcDb)
        {
            JsonAuxTakeDown auxTakeDown = jsonMcDb.Stollmachine.TakeDown.AuxTakeDown;
            // A missing auxiliary take-down entry gives type id0, no pressure option and a
            // disabled client flag.
            if (auxTakeDown == null)
            {
                this.dalranixData.typeId = AuxTakeDownType.id0;
                this.dalranixData.hasTakeDownPressureOption = false;
                this.clientData.isEnabled = false;
                return;
            }
            this.dalranixData.typeId = (AuxTakeDownType)auxTakeDown.ID;
            this.dalranixData.hasTakeDownPressureOption = auxTakeDown.PressureOption;
            // The client flag starts disabled for type id0 and enabled for any other type.
            this.clientData.isEnabled = this.dalranixData.typeId != AuxTakeDownType.id0;
        }


        #endregion

        #region Properties


        public AuxTakeDownType TypeId
        {
            get { return this.dalranixData.typeId; }
        }


        public bool IsEnabled
        {
            get { return this.clientData.isEnabled; }
            set
            {
                // Type id0 accepts no change: the assignment is dropped with no transaction task
                // and no event.
                if (this.dalranixData.typeId == AuxTakeDownType.id0)
                    return;

                // Equal values are skipped only once client data exists, so the first assignment
                // is recorded even if it repeats the current value. On a fresh disabled instance,
                // setting false still sets HasClientData and records a false-to-false task.
                if (this.HasClientData && this.clientData.isEnabled == value)
                    return;

                // HasClientData is set first, so its own transaction task and event come before
                // the IsEnabled ones.
                this.HasClientData = true;
                this.AddTransactionTask(this.clientData.isEnabled, value, AuxTakeDownProperties.IsEnabled);
                this.clientData.isEnabled = value;
                this.dataChangedEvent.FireEvent(this, new EventArgs<AuxTakeDownProperties>(AuxTakeDownProperties.IsEnabled));
            }
        }

        /// <summary>
        /// Private marker whose setter records and announces its change like IsEnabled does, so
        /// Process can undo it the same way.
        /// </summary>
        private bool HasClientData
        {
            get { return this.hasClientData; }
            set
            {
                if (this.hasClientData == value)
                    return;

                this.AddTransactionTask(this.hasClientData, value, AuxTakeDownProperties.HasClientData);
                this.hasClientData = value;
                this.dataChangedEvent.FireEvent(this, new EventArgs<AuxTakeDownProperties>(AuxTakeDownProperties.HasClientData));
            }
        }

        #endregion

        #region Public Interface

        public bool HasTakeDownPressureOption
        {
            get { return this.dalranixData.hasTakeDownPressureOption; }
        }

        #region Transaction Management

        /// <summary>
        /// Applies a recorded task through the normal setters: Undo assigns the old value and any
        /// other process type assigns the new one. Tasks for other property enums are ignored, both
        /// handled properties expect a bool task, and an unlisted member throws.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            Enum property = (Enum)dataTaskRef.Property;
            if (property is AuxTakeDownProperties)
            {
                switch ((AuxTakeDownProperties)property)
                {
                    case AuxTakeDownProperties.HasClientData:
                        this.HasClientData = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case AuxTakeDownProperties.IsEnabled:
                        this.IsEnabled = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// With no transaction manager instance nothing is recorded, but the caller's change still
        /// takes effect.
        /// </summary>
        protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #endregion

        #endregion

        /// <summary>
        /// Writes both parts and hasClientData straight into the target's fields, so the target
        /// raises no events and records no tasks; a null destination is ignored.
        /// </summary>
        public void CopyTo(IMcAttribAuxTakeDown destination)
        {
            if (destination == null)
                return;

            // The destination must be this concrete class; otherwise the cast throws
            // InvalidCastException.
            McAttribAuxTakeDown target = (McAttribAuxTakeDown)destination;
            target.hasClientData = this.hasClientData;
            dalranixData.CopyTo(target.dalranixData);
            clientData.CopyTo(target.clientData);
        }

        /// <summary>
        /// Returns false only when a non-id0 type is present but the client flag is disabled; type
        /// id0 or an enabled flag both give true.
        /// </summary>
        public bool CompareClientDalranix()
        {
            if (this.dalranixData.typeId == AuxTakeDownType.id0)
                return true;

            return this.clientData.isEnabled;
        }

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {            
            int nbrVersion = schema[StorageDataIdentifier.dataset199];
            // A version of -1 means the schema does not store this dataset, so nothing is written.
            if (nbrVersion == -1)
                return null;

            switch (nbrVersion)
            {
                case 1:
                    if (this.HasClientData)
                    {                        
                        targetNode.SetAttributeValue("v", nbrVersion);
                        targetNode.SetAttributeValue("a0", this.clientData.isEnabled);
                    }
                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + nbrVersion);
            }
            
            // If the node ends up with no attributes and no child elements, for example before any
            // client data exists, null is returned instead of an empty node.
            if (targetNode.HasAttributes == false && targetNode.HasElements == false)
                return null;

            return targetNode;
        }

        /// <summary>
        /// Reads the client flag back from a node written by Save. It returns false only for a node
        /// without a version, and true both when the node was read and when it was skipped.
        /// </summary>
        public bool Load(YElement node)
        {
            
            switch (node.VersionAttribute())
            {
                case 1:
                    break;
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName,  node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // An unknown version is reported but returns true, so the node is skipped and the
                // current values stay.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    return true;
            }
            
            // Walks the attributes until the iterator yields -1; v was already handled above, and
            // unknown kinds only produce a warning.
            for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
            {
                switch (kind)
                {
                    case XmlKind.v:
                        break;

                    case XmlKind.a0:
                        // An a0 value that cannot be parsed is reported and left out, and the loop
                        // goes on to the next attribute.
                        if (node.AttribIteratorValue(out bool isEnabledValue) == false)
                        {
                            FileReportWriter.AddError(node.Name.LocalName,  kind, FileReport.ErrorType.InvalidValue, false);
                            break;
                        }
                        // Goes through the IsEnabled setter, which ignores the value for type id0.
                        // HasClientData is still set afterwards, so a later Save writes a0 with
                        // the unchanged flag.
                        this.IsEnabled = isEnabledValue;
                        this.HasClientData = true;
                        break;

                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }
            return true;
        }
    }
}
