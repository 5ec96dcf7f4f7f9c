/*
 * Builds the set of yarn carrier types a machine supports and keeps user overrides next to it. The
 * constructor copies each type named by the machine from the database table into a list of items,
 * then picks an intarsia drive type from that list. Reads go through PossibleYcTypes: a client
 * list, once set, wins; otherwise the database list is filtered by the current intarsia drive
 * type. Every client setter records old and new values with the transaction manager and raises
 * DataChanged. Process replays those records for undo and redo through the same setters.
 */
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Machine
{
	internal class McAttribSupportedYc
		: IMcAttribSupportedYc
	{
		#region Event

		/// <summary>
		/// Handlers are held in dataChangedEvent. FireEvent raises them with the key of the
		/// property that changed.
		/// </summary>
		public event EventHandler<EventArgs<SupportedYcProperties>> DataChanged
		{
			add
			{
				dataChangedEvent.Add(value);
			}
			remove
			{
				dataChangedEvent.Remove(value);
			}
		}

		#endregion Event

		#region Data

		/// <summary>
		/// Database-derived items, filled only by the constructor or by CopyTo. It is never changed
		/// by the client setters.
		/// </summary>
		private readonly DalranixMcData dalranixData = new DalranixMcData();
		/// <summary>
		/// Client overrides. A null possibleYcTypes means no client list, so the filtered database
		/// list is used.
		/// </summary>
		private readonly ClientMcData clientData = new ClientMcData();
		private readonly WeakEvent dataChangedEvent = new WeakEvent();
		/// <summary>
		/// Backing field for HasClientData. Load and CopyTo write it directly, which bypasses the
		/// transaction record and the event.
		/// </summary>
		private bool hasClientData;

		#endregion Data

		#region public methods

		/// <summary>
		/// Default ctor for deserialization.
		/// </summary>
		public McAttribSupportedYc()
		{
		}

		public McAttribSupportedYc(JsonMcDbReader jsonMcDb)
		{
			#region Dalranix

			var possibleYarnCarrierTypes = jsonMcDb.Stollmachine.YcTypes;
			var ycTypeTable = jsonMcDb.DalranixTables.TableYcType;

			// A type name that is missing from the table aborts construction with an exception
			// that carries the name.
			foreach(var item in possibleYarnCarrierTypes.YcTypes)
			{
				var ycTypeItem = ycTypeTable.FindYcType(item);
				if (ycTypeItem == null)
					throw new NullReferenceException("YcType " + item + " not found.");

				McAttribSupportedYcItem supportedTem = new McAttribSupportedYcItem();
				supportedTem.YcType = (YcType)McAttribUtil.GetYcTypeID(ycTypeItem.Type);
				supportedTem.Width = ycTypeItem.Width;
				supportedTem.MinWidth = ycTypeItem.MinWidth;
				supportedTem.MaxWidth = ycTypeItem.MaxWidth;
				supportedTem.OverRunPathStraight = ycTypeItem.OverRunPathStraight;
				supportedTem.OverRunPathSwivel = ycTypeItem.OverRunPathSwivel;
				supportedTem.WidthOffset = ycTypeItem.WidthOffset;
				supportedTem.WidthOffsetNegativ = ycTypeItem.WidthOffsetNegativ;
				supportedTem.WidthOffsetLR = ycTypeItem.WidthOffsetLR;
				supportedTem.EngagingWidth = ycTypeItem.EngagingWidth;
				supportedTem.EngagingWidthMin = ycTypeItem.EngagingWidthMin;
				supportedTem.EngagingWidthMax = ycTypeItem.EngagingWidthMax;
				supportedTem.BoltDropWidth = ycTypeItem.BoltDropWidth;
				supportedTem.RequiredYcDrive = ycTypeItem.RequiredYcDrive;
				supportedTem.AutarkicMovementsPossible = ycTypeItem.AutarkicMovementsPossible;
				supportedTem.SwivelArea = ycTypeItem.SwivelArea;
				supportedTem.SwivelAreaOffsetKnit = ycTypeItem.SwivelAreaOffsetKnit;
				supportedTem.SwivelAreaOffsetSplit = ycTypeItem.SwivelAreaOffsetSplit;
				supportedTem.Comment = ycTypeItem.Comment;
				// The rails are copied into a new list, so the item does not share the table
				// entry's list.
				supportedTem.AvailableOnRails = new List<int>(ycTypeItem.AvailableOnRails);
				//YcType AutarcTypT is not taken into the list
				if (supportedTem.YcType != YcType.AutarcTypT)
				{
					dalranixData.possibleYcTypes.Add(supportedTem);
				}
			}

			// No client list exists yet, so PossibleYcTypes falls through to GetPossbibleYcTypes.
			// Intarsia1 takes precedence: if both intarsia types are listed, the drive becomes
			// type 1.
			if (this.PossibleYcTypes.Any(x => x.YcType == YcType.Intarsia1))
				clientData.intarsiaYarnCarrierDriveType = IntarsiaYarnCarrierDriveType.IntarsiaYarnCarrierDriveType1;
			else if (this.PossibleYcTypes.Any(x => x.YcType == YcType.Intarsia2))
				IntarsiaYarnCarrierDriveType = IntarsiaYarnCarrierDriveType.IntarsiaYarnCarrierDriveType2;
			else
				IntarsiaYarnCarrierDriveType = IntarsiaYarnCarrierDriveType.NoIntarsiaYarnCarrierDrive;

			#endregion Dalranix
		}

		/// <summary>
		/// Returns the full database list, without the intarsia filter and ignoring any client
		/// list. The items are the live objects, not copies.
		/// </summary>
		public IEnumerable<IMcAttribSupportedYcItem> AllSupportedYcTypes
		{
			get
			{
				return dalranixData.possibleYcTypes.AsEnumerable();
			}
		}

		public ICollection<IMcAttribSupportedYcItem> PossibleYcTypes
		{
			get
			{
                // Once a client list is assigned, it fully replaces the database-derived list,
                // including the intarsia filtering.
                if (clientData.possibleYcTypes != null)
                {
					return clientData.possibleYcTypes;
                }

				// Builds a fresh list on every call, so changing the returned collection does not
				// alter the stored data.
				return GetPossbibleYcTypes();
			}
			set
			{
				// The comparison is by reference. Assigning a different collection with equal
				// contents still counts as a change.
				if (HasClientData && clientData.possibleYcTypes == value)
					return;

				HasClientData = true;
				// The previous value is recorded before it is overwritten, so an undo can restore
				// it.
				AddTransactionTask(
					clientData.possibleYcTypes,
					value,
					SupportedYcProperties.PossibleYarnCarrierTypes);

				clientData.possibleYcTypes = value;

				dataChangedEvent.FireEvent(this, new EventArgs<SupportedYcProperties>(SupportedYcProperties.PossibleYarnCarrierTypes));
			}
		}

		/// <summary>
		/// Copies the database list and drops the intarsia type that the chosen drive cannot serve.
		/// With drive type 1, Intarsia2 is removed; with drive type 2, Intarsia1 is removed; with
		/// any other drive value, the list is returned unchanged.
		/// </summary>
		private ICollection<IMcAttribSupportedYcItem> GetPossbibleYcTypes()
		{
			var ycTypes = this.dalranixData.possibleYcTypes.ToList();

			//Es muss ausgewertet werden, ob die IYC Drive angebaut ist und eine mögliche
			//Intarsia Definition entsprechend modifiziert werden.
			YcType? unsupportedType = null;
			if (this.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.IntarsiaYarnCarrierDriveType1)
				unsupportedType = YcType.Intarsia2;
			else if (this.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.IntarsiaYarnCarrierDriveType2)
				unsupportedType = YcType.Intarsia1;

			if (unsupportedType != null)
			{
				// Only the first item of the unsupported type is removed.
				var removeItem = ycTypes.FirstOrDefault(itm => itm.YcType == unsupportedType);
				if (removeItem != null)
					ycTypes.Remove(removeItem);
			}

			ICollection<IMcAttribSupportedYcItem> result = new List<IMcAttribSupportedYcItem>();

			foreach (var item in ycTypes)
			{
				result.Add(item);
			}

			return result;
		}

		public IntarsiaYarnCarrierDriveType IntarsiaYarnCarrierDriveType
		{
			get
			{
				// There is no database fallback here. The constructor seeds this value from the
				// listed intarsia types.
				return clientData.intarsiaYarnCarrierDriveType;
			}
			set
			{
				if (HasClientData && clientData.intarsiaYarnCarrierDriveType == value)
					return;

				HasClientData = true;
				AddTransactionTask(
					clientData.intarsiaYarnCarrierDriveType,
					value,
					SupportedYcProperties.IntarsiaYarnCarrierDriveType);

				clientData.intarsiaYarnCarrierDriveType = value;

				dataChangedEvent.FireEvent(this, new EventArgs<SupportedYcProperties>(SupportedYcProperties.IntarsiaYarnCarrierDriveType));
			}
		}

		/// <summary>
		/// Returns a value indication whether client data was set
		/// or the system data should be taken.
		/// </summary>
		private bool HasClientData
		{
			get
			{
				return hasClientData;
			}
			set
			{
				// Setting the same value again records nothing and raises no event.
				if (hasClientData == value)
					return;

				AddTransactionTask(
					hasClientData,
					value,
					SupportedYcProperties.HasClientData);

				dataChangedEvent.FireEvent(this, new EventArgs<SupportedYcProperties>(SupportedYcProperties.HasClientData));

				hasClientData = value;
			}
		}

		/// <summary>
		/// Returns a value indication whether autarc yarn carriers are allowed
		/// </summary>
		public bool IsYcTypeAutarc
		{
			get
			{
				// True if the effective list holds any of the four autarkic types.
				return this.PossibleYcTypes.Any(x => x.YcType == YcType.Autarkic ||
												x.YcType == YcType.AutarcWarp1Inch ||
												x.YcType == YcType.AutarcWarp2Inch ||
												x.YcType == YcType.AutarcWarpHole);
			}
		}

		/// <summary>
		/// Returns whether the given yarn carrier type is possible.
		/// </summary>
		public bool YcTypeOption(YcType ycType)
		{
			return this.PossibleYcTypes.Any(x => x.YcType == ycType);
		}

		/// <summary>
		/// Applies OldValue on Undo and NewValue otherwise. It goes through the public setters, so
		/// the change raises DataChanged again.
		/// </summary>
		public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			var prop = dataTaskRef.Property;

			// Properties of other enum types are ignored silently. An unknown
			// SupportedYcProperties value throws.
			if (prop is SupportedYcProperties)
			{
				switch ((SupportedYcProperties)prop)
				{
					case SupportedYcProperties.HasClientData:
						{
							if (processType == ProcessType.Undo)
								HasClientData = ((IDataTaskRef<bool>)dataTaskRef).OldValue;
							else
								HasClientData = ((IDataTaskRef<bool>)dataTaskRef).NewValue;
							break;
						}
					case SupportedYcProperties.IntarsiaYarnCarrierDriveType:
						{
							if (processType == ProcessType.Undo)
								IntarsiaYarnCarrierDriveType = ((IDataTaskRef<IntarsiaYarnCarrierDriveType>)dataTaskRef).OldValue;
							else
								IntarsiaYarnCarrierDriveType = ((IDataTaskRef<IntarsiaYarnCarrierDriveType>)dataTaskRef).NewValue;
							break;
						}
					case SupportedYcProperties.PossibleYarnCarrierTypes:
						{
							if (processType == ProcessType.Undo)
								PossibleYcTypes = ((IDataTaskRef<ICollection<IMcAttribSupportedYcItem>>)dataTaskRef).OldValue;
							else
								PossibleYcTypes = ((IDataTaskRef<ICollection<IMcAttribSupportedYcItem>>)dataTaskRef).NewValue;
							break;
						}
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Does nothing when no transaction manager instance exists. The property key passed here
		/// is the one Process switches on.
		/// </summary>
		protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			var transactionManagerAccess = TransactionManagerAccess.Instance;

			if (transactionManagerAccess == null)
				return;

			transactionManagerAccess.AddDataTaskElementIfTransactionIsOpen(
					this,
					oldValue,
					newValue,
					property);
		}
		#endregion public methods

		#region IDataContract

		/// <summary>
		/// A null destination is ignored. The destination must be a McAttribSupportedYc, or the
		/// cast throws.
		/// </summary>
		public void CopyTo(IMcAttribSupportedYc destination)
		{
			if (destination == null)
				return;

			var supportedYc = (McAttribSupportedYc)destination;
			supportedYc.hasClientData = hasClientData;

			dalranixData.CopyTo(supportedYc.dalranixData);
			// The database items are deep-copied, but the client list reference ends up shared by
			// source and destination.
			clientData.CopyTo(supportedYc.clientData);
		}

		/// <summary>
		/// Returns false if some type in the filtered database list is absent from the client list.
		/// For example, a database list of Standard and Intarsia1 against a client list of Standard
		/// gives false. Without a client list it returns true; extra client types do not affect the
		/// result.
		/// </summary>
		public bool CompareClientDalranix()
		{
			if (clientData.possibleYcTypes != null)
			{
				foreach (var dalranixDataYcItem in GetPossbibleYcTypes())
				{
					if(this.clientData.possibleYcTypes.FirstOrDefault(x=> x.YcType == dalranixDataYcItem.YcType) == null)
					{
						return false;
					}
				}
			}

			return true;
		}

		#endregion IDataContract

		#region Serialization

		public YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// A version of -1 in the schema means nothing is saved, so the method returns null.
			// Any version other than 1 throws.
			int version = schema[StorageDataIdentifier.dataset209];

			if (version == -1)
			{
				return null;
			}
			else if (version != 1)
			{
				throw new VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
			}


			// Only the intarsia drive type is written, and only when client data exists.
			if (hasClientData)
			{
				targetNode.SetAttributeValue("v", version);
				targetNode.SetAttributeValue("a0", clientData.intarsiaYarnCarrierDriveType);
			}

			// Returns null when the node got no content, so the caller can leave it out.
			return (targetNode.HasAttributes || targetNode.HasElements) ? targetNode : null;
		}

		public bool Load(YElement node)
		{
			int version = node.VersionAttribute();

			if (version == -1)
			{
				// A node without a version attribute is reported as the wrong node and fails the
				// load.
				FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
				return false;
			}

			if (version != 1)
			{
				// An unsupported version is reported, but the load still counts as successful and
				// no attributes are read.
				FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
				return true;
			}
			#region ReadingAttributes

			for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst();
							xmlKind != XmlKind.NOTHING;
							xmlKind = node.AttribIteratorXmlKindNext())
			{
				switch (xmlKind)
				{
					case XmlKind.VersionAttribute:
						continue;
					case XmlKind.a0:
					// The short name a0, which Save writes, and the long attribute name are both
					// accepted.
					case XmlKind.AttribIntarsiaYarnCarrierDriveType:
						{
							var valueString = string.Empty;
							IntarsiaYarnCarrierDriveType value;

							// A valid drive type is taken as client data; an invalid one is reported.
							if (node.AttribIteratorValue(out valueString) == false || !Enum.TryParse(valueString, out value))
								FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
							else
							{
								clientData.intarsiaYarnCarrierDriveType = value;
								hasClientData = true;
							}

							break;
						}
					default:
						// Unknown attributes are ignored with a warning, not an error.
						FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
						break;
				}
			}

			#endregion ReadingAttributes

			return true;
		}

		#endregion Serialization

		#region ClientSpecific

		/// <summary>
		/// Holds user-chosen values that the transaction-aware setters manage.
		/// </summary>
		internal class ClientMcData
		{
			public IntarsiaYarnCarrierDriveType intarsiaYarnCarrierDriveType;
			public ICollection<IMcAttribSupportedYcItem> possibleYcTypes;

			public void CopyTo(ClientMcData target)
			{
				target.intarsiaYarnCarrierDriveType = this.intarsiaYarnCarrierDriveType;
				// The collection is shared, not duplicated.
				target.possibleYcTypes = possibleYcTypes;
			}
		}

		#endregion ClientSpecific

		internal class DalranixMcData
		{
			/// <summary>
			/// Starts empty and is filled by the constructor or CopyTo.
			/// </summary>
			public List<McAttribSupportedYcItem> possibleYcTypes = new List<McAttribSupportedYcItem>();

			public void CopyTo(DalranixMcData target)
			{
				// Replaces the target's list instead of appending to it, then adds an independent
				// copy of each item.
				target.possibleYcTypes = new List<McAttribSupportedYcItem>();
				foreach (var item in this.possibleYcTypes)
				{
					var copyItem = new McAttribSupportedYcItem();
					item.CopyTo(copyItem);
					target.possibleYcTypes.Add(copyItem);
				}
			}
		}
	}
}
