/*
 * Keeps one machine's belt take-down settings as a machine-side part read from the JSON machine
 * database (type id and availability) plus a client-side enabled flag. The flag starts equal to
 * availability and can change through IsEnabled only while the belt take-down is available.
 * Setters record old and new values with the transaction manager and raise DataChanged, and
 * Process replays those values for undo or redo. Save and Load carry only the client flag through
 * a versioned XML node, and Save writes it only once client data exists.
 */
using System;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Machine
{
    #region using

    using Infrastructure;

    #endregion
    
    internal class McAttribBandTakeDown: IMcAttribBandTakeDown
    {
        #region Nested Classes

           /// <summary>
           /// Client-side part; its flag is the only value persisted by Save and Load.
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
           /// Machine-side part, set only by the JSON constructor or by CopyTo.
           /// </summary>
           internal class DalranixMcData
           {
               public int typeId = 0;
               public bool isAvailable = false;

               public void CopyTo(DalranixMcData target)
               {
                   target.typeId = this.typeId;
                   target.isAvailable = this.isAvailable;
               }
           }
        #endregion

        #region Members

        /// <summary>
        /// Becomes true on the first accepted IsEnabled change or on a valid a0 attribute in Load;
        /// until then Save writes nothing.
        /// </summary>
        private bool hasClientData = false;
        readonly DalranixMcData dalranixData = new DalranixMcData();
        readonly ClientMcData clientData = new ClientMcData();
        readonly WeakEvent dataChangedEvent = new WeakEvent();

        public event EventHandler<EventArgs<BandTakeDownProperties>> DataChanged
        {
            add { this.dataChangedEvent.Add(value); }
            remove { this.dataChangedEvent.Remove(value); }
        }

        #endregion

        #region Constructors

        public McAttribBandTakeDown()
        {
            
        }

        public McAttribBandTakeDown(JsonMcDbReader jsonMcDb)
        {
            JsonBeltTakeDown beltTakeDown = jsonMcDb.Stollmachine.TakeDown.BeltTakeDown;
            
            // A missing belt take-down entry gives type 0 and not available.
            if (beltTakeDown == null)
            {
                dalranixData.typeId = 0;
                dalranixData.isAvailable = false;
            }
            else
            {
                dalranixData.typeId = beltTakeDown.ID;
                dalranixData.isAvailable = beltTakeDown.Option;
            }

            // The client flag defaults to availability, so an available belt take-down starts
            // enabled and a missing entry starts disabled.
            this.clientData.isEnabled = this.dalranixData.isAvailable;
        }



        #endregion

        #region Properties


        public int TypeId
        {
            get { return this.dalranixData.typeId; }
        }

        public bool IsAvailable
        {
            get { return this.dalranixData.isAvailable; }
        }

        public bool IsEnabled
        {
            get { return this.clientData.isEnabled; }
            set
            {
                // While the belt take-down is unavailable, assignments are dropped with no task
                // and no event, including those replayed by Process.
                if (this.dalranixData.isAvailable == false)
                    return;

                // Before any client data exists an equal value still passes, so the first
                // assignment always marks HasClientData and records a task.
                if (this.hasClientData && this.clientData.isEnabled == value)
                    return;

                // HasClientData is set first, so its task and event come before the IsEnabled
                // ones.
                this.HasClientData = true;
                this.AddTransactionTask(this.clientData.isEnabled, value, BandTakeDownProperties.IsEnabled);
                // The event fires before the field is written, so a handler that reads IsEnabled
                // still sees the previous value.
                this.dataChangedEvent.FireEvent(this, new EventArgs<BandTakeDownProperties>(BandTakeDownProperties.IsEnabled));
                this.clientData.isEnabled = value;
            }
        }

        private bool HasClientData
        {
            get { return this.hasClientData; }
            set
            {
                if (this.hasClientData == value)
                    return;

                this.AddTransactionTask(this.hasClientData, value, BandTakeDownProperties.HasClientData);
                // As in IsEnabled, handlers run before the field changes and read the old value.
                this.dataChangedEvent.FireEvent(this, new EventArgs<BandTakeDownProperties>(BandTakeDownProperties.HasClientData));
                this.hasClientData = value;
            }
        }

        #endregion

        #region Public Interface



        #region Transaction Management

        /// <summary>
        /// Undo assigns the task's old value and other process types assign the new one, through
        /// the setters. Tasks for other property enums are ignored, bool tasks are expected, and an
        /// unlisted member throws.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            Enum property = (Enum)dataTaskRef.Property;
            if (property is BandTakeDownProperties)
            {
                switch ((BandTakeDownProperties)property)
                {
                    case BandTakeDownProperties.HasClientData:
                        this.HasClientData = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case BandTakeDownProperties.IsEnabled:
                        this.IsEnabled = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // With no transaction manager instance, nothing is recorded and the change still
            // applies.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #endregion

        #endregion

        /// <summary>
        /// Copies fields directly, so the target fires no events and records no tasks; a null
        /// destination is ignored.
        /// </summary>
        public void CopyTo(IMcAttribBandTakeDown destination)
        {
            if (destination == null)
                return;

            // Any other implementation of the interface makes this cast throw
            // InvalidCastException.
            McAttribBandTakeDown target = (McAttribBandTakeDown)destination;
            target.hasClientData = this.hasClientData;
            dalranixData.CopyTo(target.dalranixData);
            clientData.CopyTo(target.clientData);
        }


        public YElement Save(IStorageSchema schema, YElement targetNode)
        {            
            int nbrVersion = schema[StorageDataIdentifier.dataset200];
            // A version of -1 means the schema does not store dataset200, so nothing is written.
            if (nbrVersion == -1)
                return null;

            switch (nbrVersion)
            {
                case 1:
                    if (this.hasClientData)
                    {                        
                        targetNode.SetAttributeValue("v", nbrVersion);
                        targetNode.SetAttributeValue("a0", this.clientData.isEnabled);
                    }
                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + nbrVersion);
            }
            
            // A node with no attributes and no child elements, as when no client data exists,
            // gives null.
            if (targetNode.HasAttributes == false && targetNode.HasElements == false)
                return null;

            return targetNode;
        }

        public bool Load(YElement node)
        {
            // Version 1 is read. A missing version (-1) is reported as a wrong node and returns
            // false, and any other version is reported but returns true, leaving the current
            // values unchanged.
            switch (node.VersionAttribute())
            {
                case 1:
                    break;
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName,  node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    return true;
            }
            
            // Iterates attributes until the kind is -1; v is skipped and unknown kinds only warn.
            for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
            {
                switch (kind)
                {
                    case XmlKind.v:
                        break;

                    case XmlKind.a0:
                        // An a0 value that cannot be parsed is reported, and the loop continues.
                        if (node.AttribIteratorValue(out bool isEnabledValue) == false)
                        {
                            FileReportWriter.AddError(node.Name.LocalName,  kind, FileReport.ErrorType.InvalidValue, false);
                            break;
                        }
                        // Writes the field directly instead of going through IsEnabled, so the
                        // loaded value is kept even when the belt take-down is unavailable, and no
                        // IsEnabled task or event is produced; only the HasClientData change is
                        // recorded.
                        this.clientData.isEnabled = isEnabledValue;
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
