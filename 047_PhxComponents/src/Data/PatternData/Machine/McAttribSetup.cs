using Phx.Components.Data;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// Data transfer object for machine config attribute setup.
    /// </summary>
    class McAttribSetup : IMcAttribSetup, IDataContractRef, IDataContract
    {
        /// <summary>
        /// Occurs when data changes.
        /// </summary>
        public event EventHandler<EventArgs<SetupProperties>> DataChanged
        {
            add { dataChangedEvent.Add(value); }
            remove { dataChangedEvent.Remove(value); }
        }

        /// <summary>
        /// The Dalranix-machine-related data.
        /// </summary>
        readonly DalranixMcData dalranixData = new DalranixMcData();

        /// <summary>
        /// The client-specific data.
        /// </summary>
        readonly ClientMcData clientData = new ClientMcData();

        /// <summary>
        /// Handles changes to the client-data.
        /// </summary>
        readonly WeakEvent dataChangedEvent = new WeakEvent();

        /// <summary>
        /// Initializes a new instance of the <see cref="McAttribSetup"/> class.
        /// </summary>
        public McAttribSetup()
        {
        }

        /// <summary>
        /// Constructor for json-reader.
        /// </summary>
        /// <param name="jsonMcDb"></param>
        public McAttribSetup(JsonMcDbReader jsonMcDb)
        {
            // Both flags come from the machine database and only decide which setup types are
            // offered; the user never edits them.
            dalranixData.isSetup1 = jsonMcDb.Stollmachine.Setup.Setup1;
            dalranixData.isSetup2 = jsonMcDb.Stollmachine.Setup.Setup2;
            // Setup2 wins when both flags are set; with neither set the type is None.
            // hasClientData stays false, so this default is not saved.
            clientData.type = dalranixData.isSetup2 ? SetupType.Setup2 : dalranixData.isSetup1 ? SetupType.Setup1 : SetupType.None;
        }

        #region IMcAttribSetup properties
        /// <summary>
        /// Gets the type.
        /// </summary>
        public SetupType Type
        {
            get { return clientData.type; }
            set
            {
                // The early exit applies only once client data exists, so setting the current
                // value on a fresh instance still marks it as client data and saves it.
                if (HasClientData && clientData.type == value)
                    return;

                // The old value is recorded before the field changes so that undo can restore it.
                HasClientData = true;
                AddTransactionTask(clientData.type, value, SetupProperties.Type);
                clientData.type = value;
                // Setting HasClientData adds its own undo task and event, so one edit on a fresh
                // instance adds two tasks and fires two events.
                dataChangedEvent.FireEvent(this, new EventArgs<SetupProperties>(SetupProperties.Type));
            }
        }

        /// <summary>
        /// Indicates whether client data is present.
        /// </summary>
        bool hasClientData;

        /// <summary>
        /// Gets or sets whether client data is present.
        /// </summary>
        bool HasClientData
        {
            get { return hasClientData; }
            set
            {
                // Setting the same value does nothing, so repeated calls add no extra undo tasks
                // or events.
                if (hasClientData == value)
                    return;

                AddTransactionTask(hasClientData, value, SetupProperties.HasClientData);
                hasClientData = value;
                dataChangedEvent.FireEvent(this, new EventArgs<SetupProperties>(SetupProperties.HasClientData));
            }
        }

        /// <summary>
        /// Gets the possible setup types.
        /// </summary>
        public SetupType[] PossibleSetupTypes
        {
            get
            {
                List<SetupType> types = new List<SetupType>();
                if (dalranixData.isSetup1)
                    types.Add(SetupType.Setup1);

                if (dalranixData.isSetup2)
                    types.Add(SetupType.Setup2);

                // The order is always Setup1 then Setup2, and the array is empty when the machine
                // offers neither; None is never listed.
                return types.ToArray();
            }
        }
        #endregion

        #region IMcAttribSetup methods
        /// <summary>
        /// Executes a data-task.
        /// </summary>
        /// <param name="dataTaskRef">A data-task representing a change in the object.</param>
        /// <param name="processType">Redo or undo.</param>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            Enum property = dataTaskRef.Property;
            // Tasks whose property is not a SetupProperties value are ignored without error.
            if (property is SetupProperties)
            {
                switch ((SetupProperties)property)
                {
                    case SetupProperties.HasClientData:
                        // Going through the property setters rather than the fields fires
                        // DataChanged and records a new task if a transaction is open.
                        HasClientData = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case SetupProperties.Type:
                        Type = processType == ProcessType.Undo ? ((IDataTaskRef<SetupType>)dataTaskRef).OldValue : ((IDataTaskRef<SetupType>)dataTaskRef).NewValue;
                        break;
                    default:
                        // A SetupProperties value with no case here is a programming error and
                        // throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Adds a data-task to manage the change in the current tansaction if a transaction is open.
        /// </summary>
        /// <typeparam name="T">The property type.</typeparam>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="property">The affected property.</param>
        protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // With no transaction manager, or no open transaction, the change is applied but
            // cannot be undone.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }
        #endregion

        #region IMcAttribSetup methods
        /// <summary>
        /// Copies content to IMcAttribSetup target.
        /// </summary>
        /// <param name="destination"></param>
        public void CopyTo(IMcAttribSetup destination)
        {
            if (destination == null)
                return;

            McAttribSetup target = (McAttribSetup)destination;
            // The backing field is written directly, so copying adds no undo task and fires no
            // event on the target.
            target.hasClientData = hasClientData;
            // Dalranix machine data
            dalranixData.CopyTo(target.dalranixData);
            clientData.CopyTo(target.clientData);
        }

        /// <summary>
        /// Saves Attribute or data-transfer objects to file or sql database.
        /// </summary>
        /// <param name="schema">The target storage schema.</param>
        /// <param Name="targetNode">YElement to write</param>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema says which dataset version to write; -1 means this attribute is left out
            // of the target.
            int version = schema[StorageDataIdentifier.dataset208];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    // write setup-data only if clientdata are present
                    if (hasClientData)
                    {
                        targetNode.SetAttributeValue("v", version);
                        targetNode.SetAttributeValue("a0", clientData.type);
                    }
                    break;
                default:
                    // Only version 1 is supported; any other schema version throws so data is
                    // never written in an unknown format.
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
            // An empty node returns null so no empty element is written to the file.
            if (!targetNode.HasAttributes && !targetNode.HasElements)
                return null;

            return targetNode;
        }

        /// <summary>
        /// Loads Attribute or data-transfer objects from file or sql.
        /// </summary>
        /// <param Name="node">YElement from file or sql</param>
        /// <returns>false if some part was not saved or was not readable</returns>
        public bool Load(YElement node)
        {
            int nodeVersion = node.VersionAttribute();
            switch (nodeVersion)
            {
                case -1:
                    // A node without a version attribute is reported as the wrong node and loading
                    // fails.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    for (XmlKind attribute = node.AttribIteratorXmlKindFirst(); attribute != XmlKind.None; attribute = node.AttribIteratorXmlKindNext())
                    {
                        switch (attribute)
                        {
                            // version attribute already checked
                            case XmlKind.Version:
                                break;
                            case XmlKind.a0:
                                string value;
                                if (node.AttribIteratorValue(out value) && Enum.TryParse<SetupType>(value, out SetupType type))
                                {
                                    // The field is set directly so the load adds no undo task for
                                    // the type; HasClientData still goes through its setter.
                                    clientData.type = type;
                                    HasClientData = true;
                                }
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                break;
                            default:
                                // Unknown attributes are warned about and skipped, so newer files
                                // still load.
                                FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                default:
                    // An unsupported version is reported but Load still returns true, with the
                    // type left unchanged.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            return true;
        }
        #endregion

        #region ClientMcData class
        /// <summary>
        /// The client-side specific properties.
        /// </summary>
        internal class ClientMcData
        {
            public SetupType type;

            public void CopyTo(McAttribSetup.ClientMcData target)
            {
                target.type = type;
            }
        }
        #endregion

        #region DalranixMcData class
        /// <summary>
        /// Dalranix machine data.
        /// </summary>
        internal class DalranixMcData
        {
            public bool isSetup1;
            public bool isSetup2;

            public void CopyTo(McAttribSetup.DalranixMcData target)
            {
                target.isSetup1 = isSetup1;
                target.isSetup2 = isSetup2;
            }
        }
        #endregion
    }
}
