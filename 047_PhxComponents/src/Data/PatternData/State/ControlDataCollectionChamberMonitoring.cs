using System;
using System.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State
{
	/// <summary>
	/// Data for collection chamber monitoring.
	/// </summary>
	internal class ControlDataCollectionChamberMonitoring : ControlDataBase, IControlDataCollectionChamberMonitoring, IControlDataCollectionChamberMonitoringRw
	{
		/// <summary>Collection chamber monitoring instruction.</summary>
		private CollectionChamberMonitoring collectionChamberMonitoringInstruction;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ControlDataCollectionChamberMonitoring()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ControlDataCollectionChamberMonitoring(CollectionChamberMonitoring collectionChamberMonitoringInstruction)
			: base(false)
		{
			// Passes false to the base constructor, unlike the parameterless constructor which
			// uses the base default.
			this.collectionChamberMonitoringInstruction = collectionChamberMonitoringInstruction;
		}

		#region IControlDataState

		/// <summary>
		/// Get write.
		/// </summary>
		/// <returns></returns>
		public IControlDataCollectionChamberMonitoringRw GetWriteable()
		{
			if (IsUndoAbility)
			{
				return (IControlDataCollectionChamberMonitoringRw)PhxClone();
			}
			return this;
		}

		#endregion IControlDataState

		#region IControlDataStateRw

		/// <summary>
		/// Control data kind.
		/// </summary>
		public override ControlDataKind Kind
		{
			get { return ControlDataKind.CollectionChamberMonitoring; }
		}

		/// <summary>
		/// Reset data.
		/// </summary>
		public override void Reset()
		{
			// Reset sets Stop rather than clearing, since the field is a non-nullable enum.
			// collectionChamberMonitoringInstruction = CollectionChamberMonitoring.Stop; (other version: CollectionChamberMonitoring holds no Stop)
		}

		/// <summary>
		/// Collection chamber monitoring instruction.
		/// </summary>
		public CollectionChamberMonitoring? CollectionChamberMonitoringInstruction
		{
			// Auto or transparent hides the stored instruction as null, though the field itself
			// keeps its value.
			get { return isAuto || isTransparent ? null : (CollectionChamberMonitoring?)collectionChamberMonitoringInstruction; }
		}

		/// <summary>
		/// Set collection chamber monitoring instruction.
		/// </summary>
		/// <param name="value">Value to set.</param>
		public void SetCollectionChamberMonitoringInstruction(CollectionChamberMonitoring value)
		{
			// Writes also when only a flag is set, so a call with the same value still turns auto
			// and transparent off.
			if (collectionChamberMonitoringInstruction != value || isAuto || isTransparent)
			{
				collectionChamberMonitoringInstruction = value;
				// The fields are set directly here, so no overridden IsAuto or IsTransparent
				// setter logic runs.
				isAuto = false;
				isTransparent = false;
			}
		}

		#endregion IControlDataStateRw

		#region IDataContract

		/// <summary>
		/// Save data set.
		/// </summary>
		/// <param name="schema">Schema.</param>
		/// <param name="targetNode">Node.</param>
		/// <returns>Saved node or null if nothing has been saved.</returns>
		public override YElement? Save(IStorageSchema schema, YElement targetNode)
		{
			int version = schema[StorageDataIdentifier.dataset102];

			switch (version)
			{
				case -1:
					{
						return null;
					}

				case 1:
					{
						Save(version, targetNode);
						if (!isAuto && !isTransparent)
						{
							// Omitted in auto or transparent state, so such a node holds only the
							// base attributes and may be dropped below.
							targetNode.SetAttributeValue("c0", collectionChamberMonitoringInstruction);
						}
						break;
					}

				default:
					{
						throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
					}
			}

			return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
		}

		/// <summary>
		/// Try to load data set.
		/// </summary>
		/// <param name="node">XML node.</param>
		/// <returns>True if node successfuly read; false if node don't match.</returns>
		public override bool Load(YElement node)
		{
			switch (node.VersionAttribute())
			{
				case -1:
					{
						FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
						return false;
					}

				case 1:
					{
						// Attributes are read in file order; a bad instruction leaves the field as
						// Enum.TryParse set it, which is the enum default value.
						for (XmlKind Kind = node.AttribIteratorXmlKindFirst(); Kind != XmlKind.XmlKindNull; Kind = node.AttribIteratorXmlKindNext())
						{
							switch (Kind)
							{
								// Identifiers known to this node but not used by this data set;
								// skipped without a warning.
								// case StorageSchemaLive.CustomerCollectionIdentifier: (other version: another storage scheme)
								// case StorageCollectionIdentifier.collection224: (other version: another storage scheme)
								// case StorageCollectionIdentifier.collection218: (other version: another storage scheme)
								// case StorageCollectionIdentifier.collection212: (other version: another storage scheme)
								// case StorageCollectionIdentifier.collection209: (other version: another storage scheme)
								// case StorageCollectionIdentifier.collection208: (other version: another storage scheme)
								// case StorageCollectionIdentifier.collection206: (other version: another storage scheme)
								// case StorageCollectionIdentifier.collection200: (other version: another storage scheme)
								// case StorageCollectionIdentifier.collection185: (other version: another storage scheme)
								// case StorageCollectionIdentifier.collection182: (other version: another storage scheme)
									// {
										// break;
									// }

								case XmlKind.c0: // dataset102_instruction, the name Save writes
									{
										string collectionChamberMonitoringInstructionTemp;
										if (!node.AttribIteratorValue(out collectionChamberMonitoringInstructionTemp)
											||
											!Enum.TryParse<CollectionChamberMonitoring>(collectionChamberMonitoringInstructionTemp, out collectionChamberMonitoringInstruction))
										{
											FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
										}
										break;
									}

								case XmlKind.b0: // dataset102_auto, the name the base Save writes
									{
										if (!node.AttribIteratorValue(out isAuto))
										{
											FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
										}
										break;
									}

								case XmlKind.b1: // dataset102_transparent, the name the base Save writes
									{
										if (!node.AttribIteratorValue(out isTransparent))
										{
											FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
										}
										break;
									}

								default:
									{
										FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
										break;
									}
							}
						}
						break;
					}

				default:
					{
						FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
						break;
					}
			}

			return true;
		}

		/// <summary>
		/// Try to parse text into collection.
		/// </summary>
		/// <param name="text">Text.</param>
		/// <returns>True if sucessful; false if not.</returns>
		public override bool Parse(string text)
		{
			// On failure Enum.TryParse still overwrites the field with the enum default value, and
			// the flags are left unchanged.
			return Enum.TryParse<CollectionChamberMonitoring>(text, out collectionChamberMonitoringInstruction);
		}

		#endregion IDataContract

		internal override bool IsEqual(ControlDataBase other)
		{
			CompareResult result = ControlDataBase.BaseIsEqual(this, other);

			if (result == CompareResult.CheckForDetails)
			{
				ControlDataCollectionChamberMonitoring cd = (ControlDataCollectionChamberMonitoring)other;

				// Compares the raw field, so two instances differing only in a hidden instruction
				// can compare unequal if the base check asks for details.
				return collectionChamberMonitoringInstruction == cd.collectionChamberMonitoringInstruction;
			}
			else
			{
				return result == CompareResult.Equal;
			}
		}
	}
}
