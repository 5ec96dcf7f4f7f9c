using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Phx.Components.Data.PatternData;

using System.Xml.Linq;


namespace Phx.Components.Data.PatternData.State
{
	/// <summary>
	/// State.
	/// </summary>
	internal class ControlDataCheckAreaYcOffset : ControlDataBase, IControlDataCheckAreaYcOffset, IControlDataCheckAreaYcOffsetRw
	{
		/// <summary>
		/// Copy this.
		/// </summary>
		/// <returns>Copy.</returns>
		public override IControlDataBaseRw PhxClone()
		{
			// MemberwiseClone shares the dictionary with this instance, so the clone gets its own
			// copy below; otherwise edits to the clone would leak into the undo original.
			ControlDataCheckAreaYcOffset copy = (ControlDataCheckAreaYcOffset)MemberwiseClone();
			copy.IsDefaultBuffer = false;

			// The copy is shallow: the dictionary is new but the CheckAreaYcOffsetData entries are
			// the same instances as in the source.
			copy.checkAreaYcOffsets = new Dictionary<IControlDataEnums.CheckAreaYcOffsetKind, CheckAreaYcOffsetData>(this.checkAreaYcOffsets);

			return copy;
		}

		#region IControlDataState

		/// <summary>
		/// Auto.
		/// </summary>
		public override bool IsAuto
		{
			get
			{
				return base.IsAuto;
			}
			set
			{
				if (base.IsAuto != value)
				{
					base.IsAuto = value;

					// Switching to auto discards any explicit offsets, so turning auto off later
					// starts from an empty set rather than restoring old values.
					if (base.IsAuto)
					{
						checkAreaYcOffsets.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Transparent.
		/// </summary>
		public override bool IsTransparent
		{
			get
			{
				return base.IsTransparent;
			}
			set
			{
				if (base.IsTransparent != value)
				{
					base.IsTransparent = value;

					// Same rule as auto: a transparent setting holds no offsets of its own.
					if (base.IsTransparent)
					{
						checkAreaYcOffsets.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Get write.
		/// </summary>
		/// <returns></returns>
		public IControlDataCheckAreaYcOffsetRw GetWriteable()
		{
			// With undo enabled, callers edit a clone so the current instance stays untouched as
			// the undo state; without it they edit this instance directly.
			if (IsUndoAbility)
			{
				return (IControlDataCheckAreaYcOffsetRw)PhxClone();
			}
			else
			{
				return this;
			}
		}

		#endregion

		#region IControlDataStateRw

		/// <summary>
		/// Draw kind.
		/// </summary>
		public override ControlDataKind Kind
		{
			get { return ControlDataKind.CheckAreaYcOffset; }
		}

		/// <summary>
		/// Reset data.
		/// </summary>
		public override void Reset()
		{
			// Reset replaces the dictionary instead of clearing it, so a clone that still shares
			// the old dictionary is not affected.
			checkAreaYcOffsets = new();
		}

		/// <summary>
		/// Add offset data.
		/// </summary>
		/// <param name="checkAreaYcOffsetData">Offset data.</param>
		public void Add(CheckAreaYcOffsetData checkAreaYcOffsetData)
		{
			// Default and specific kinds are mutually exclusive: adding Default drops every
			// specific kind, and adding any specific kind drops Default.
			if (false /* checkAreaYcOffsetData.CheckAreaYcOffsetKind == IControlDataEnums.CheckAreaYcOffsetKind.Default: other version, no such member here */)
			{
				checkAreaYcOffsets.Clear();
			}
			else if (true /* checkAreaYcOffsetData.CheckAreaYcOffsetKind != IControlDataEnums.CheckAreaYcOffsetKind.Default: other version, no such member here */)
			{
				checkAreaYcOffsets.Remove((IControlDataEnums.CheckAreaYcOffsetKind)0 /* CheckAreaYcOffsetKind.Default: other version; no member holds 0 */);
			}

			// A second entry of the same kind overwrites the first rather than adding a duplicate.
			checkAreaYcOffsets[checkAreaYcOffsetData.CheckAreaYcOffsetKind] = checkAreaYcOffsetData;

			// Adding explicit data always leaves both flags false; the flag setters only clear the
			// dictionary when a flag turns on, so the entry just added survives.
			IsAuto = false;
			IsTransparent = false;
		}

		/// <summary>
		/// Remove offset data.
		/// </summary>
		/// <param name="checkAreaYcOffsetData">Offset data.</param>
		/// <returns>True if removed; false if not found.</returns>
		public bool Remove(CheckAreaYcOffsetData checkAreaYcOffsetData)
		{
			// Only the kind is used as the key; the offset value of the argument is ignored.
			return checkAreaYcOffsets.Remove(checkAreaYcOffsetData.CheckAreaYcOffsetKind);
		}

		/// <summary>
		/// Values.
		/// </summary>
		public IReadOnlyCollection<CheckAreaYcOffsetData> Values
		{
			get { return checkAreaYcOffsets.Values; }
		}

		#endregion

		#region IDataContract

		/// <summary>
		/// Save data set.
		/// </summary>
		/// <param name="schema">Schema.</param>
		/// <param name="targetNode">Node.</param>
		/// <returns>Saved node or null if nothing has been saved.</returns>
		public override YElement? Save(IStorageSchema schema, YElement targetNode)
		{
			// A version of -1 means the schema does not store this data set at all.
			int version = schema[StorageDataIdentifier.dataset178];

			switch (version)
			{
				case -1:
					{
						return null;
					}

				case 2:
					{
						Save(version, targetNode);

						// In auto or transparent state no offset elements are written, matching
						// the setters that clear the offsets.
						if (!isAuto && !isTransparent)
						{
							foreach (CheckAreaYcOffsetData checkAreaYcOffsetData in checkAreaYcOffsets.Values)
							{
								YElement node = new YElement("n0");

								node.SetAttributeValue("c1", checkAreaYcOffsetData.CheckAreaYcOffsetKind);
								// The byte offset is written as an int so it is stored as a plain
								// number.
								node.SetAttributeValue("c2", (int)checkAreaYcOffsetData.OffsetNeedles);

								targetNode.Add(node);
							}
						}

						break;
					}

				default:
					{
						throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
					}
			}

			// A node holding only its version attribute carries no information and is dropped.
			if (!targetNode.HasElementsOrAttributesExceptV)
			{
				// Don't save it if all are default values
				return null;
			}

			return targetNode;
		}

		/// <summary>
		/// Try to load data set.
		/// </summary>
		/// <param name="node">YXml node.</param>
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

				// Version 1 files use a different child element identifier than version 2; the
				// per-element attribute parsing is otherwise the same.
				case 1:
					{
						for (XmlKind Kind = node.AttribIteratorXmlKindFirst();
							Kind != XmlKind.XmlKindNull;
							Kind = node.AttribIteratorXmlKindNext())
						{
							switch (Kind)
							{
								case XmlKind.b0:
									{
										if (!node.AttribIteratorValue(out isAuto))
										{
											FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
										}
										break;
									}

								case XmlKind.b1:
									{
										if (!node.AttribIteratorValue(out isTransparent))
										{
											FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
										}
										break;
									}
							}
						}

						// Each child element becomes one entry only if both its kind and its
						// offset parse; a partial element is reported and skipped.
						for (XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement root);
							xmlKind != XmlKind.XmlKindNull;
							xmlKind = node.ElementIteratorXmlKindNext(root))
						{
							switch (xmlKind)
							{
								// Version 1 names its offset elements by a name of another version (no such kind here).
								// other version: case StorageAttributeIdentifier.attribute178_0:
								// other version: 	{
								// other version: 		IControlDataEnums.CheckAreaYcOffsetKind checkAreaYcOffsetKindTemp = (IControlDataEnums.CheckAreaYcOffsetKind)0 /* CheckAreaYcOffsetKind.Default: other version; no member holds 0 */;
								// other version: 		byte offsetNeedlesTemp = 0;
								// other version: 		int valueCount = 0;

								// other version: 		for (XmlKind Kind = root.AttribIteratorXmlKindFirst();
								// other version: 			Kind != XmlKind.XmlKindNull;
								// other version: 			Kind = root.AttribIteratorXmlKindNext())
								// other version: 		{
								// other version: 			switch (Kind)
								// other version: 			{
								// other version: 				case XmlKind.c1:
								// other version: 					{
								// other version: 						string checkAreaYcOffsetKind;

								// other version: 						if (!root.AttribIteratorValue(out checkAreaYcOffsetKind)
								// other version: 							||
								// other version: 							!Enum.TryParse(
								// other version: 								checkAreaYcOffsetKind,
								// other version: 								out checkAreaYcOffsetKindTemp)
								// other version: 						)
								// other version: 						{
								// other version: 							FileReportWriter.AddError(node.Name.LocalName, root.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
								// other version: 							// valueCount is not increased, so this element is
								// other version: 							// not added.
								// other version: 							break;
								// other version: 						}

								// other version: 						++valueCount;

								// other version: 						break;
								// other version: 					}

								// other version: 				case XmlKind.c2:
								// other version: 					{
								// other version: 						if (!root.AttribIteratorValue(out offsetNeedlesTemp))
								// other version: 						{
								// other version: 							FileReportWriter.AddError(node.Name.LocalName, root.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
								// other version: 						}
								// other version: 						else
								// other version: 						{
								// other version: 							++valueCount;
								// other version: 						}
								// other version: 						break;
								// other version: 					}
								// other version: 			}
								// other version: 		}

								// other version: 		// Check number of values and add if data is correct!
								// other version: 		if (valueCount == 2)
								// other version: 		{
								// other version: 			// Going through Add keeps the Default/specific
								// other version: 			// exclusion and sets auto and transparent back to
								// other version: 			// false even if the attributes above set them true.
								// other version: 			Add(
								// other version: 				new CheckAreaYcOffsetData(
								// other version: 					checkAreaYcOffsetKindTemp,
								// other version: 					offsetNeedlesTemp
								// other version: 				)
								// other version: 			);
								// other version: 		}
								// other version: 		break;
								// other version: 	}
							}
						}

						break;
					}

				case 2:
					{
						for (XmlKind Kind = node.AttribIteratorXmlKindFirst();
							Kind != XmlKind.XmlKindNull;
							Kind = node.AttribIteratorXmlKindNext())
						{
							switch (Kind)
							{
								// These attributes are known in this node and carry nothing for
								// this data set, so they are skipped without a warning.
								// other version: case StorageDataIdentifier.dataset178_none: (no such kind here)
								// other version: case StorageCollectionIdentifier.collection182: (no such kind here)
								// other version: case StorageCollectionIdentifier.collection187: (no such kind here)
								// other version: case StorageCollectionIdentifier.collection206: (no such kind here)
								// other version: case StorageCollectionIdentifier.collection224: (no such kind here)
								// other version: case StorageCollectionIdentifier.collection216: (no such kind here)
								// other version: case StorageCollectionIdentifier.collection214: (no such kind here)
								// other version: case StorageCollectionIdentifier.collection213: (no such kind here)
								// other version: case StorageCollectionIdentifier.collection210: (no such kind here)
								// other version: case StorageCollectionIdentifier.collection209: (no such kind here)
								// other version: 	{
								// other version: 		break;
								// other version: 	}

								case XmlKind.b0:
									{
										if (!node.AttribIteratorValue(out isAuto))
										{
											FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
										}
										break;
									}

								case XmlKind.b1:
									{
										if (!node.AttribIteratorValue(out isTransparent))
										{
											FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
										}
										break;
									}

								default:
									{
										FileReportWriter.AddWarning(node.Name.LocalName, Kind, FileReport.WarningType.ValueIgnored);
										break;
									}
							}
						}

						for (XmlKind Kind = node.ElementIteratorXmlKindFirst(out YElement root);
							Kind != XmlKind.XmlKindNull;
							Kind = node.ElementIteratorXmlKindNext(root))
						{
							switch (Kind)
							{
								case XmlKind.n0:
									{
										IControlDataEnums.CheckAreaYcOffsetKind checkAreaYcOffsetKindTemp = (IControlDataEnums.CheckAreaYcOffsetKind)0 /* CheckAreaYcOffsetKind.Default: other version; no member holds 0 */;
										byte offsetNeedlesTemp = 0;
										int valueCount = 0;

										for (XmlKind xmlKind = root.AttribIteratorXmlKindFirst();
											xmlKind != XmlKind.XmlKindNull;
											xmlKind = root.AttribIteratorXmlKindNext())
										{
											switch (xmlKind)
											{
												case XmlKind.c1:
													{
														string checkAreaYcOffsetKind;

														if (!root.AttribIteratorValue(out checkAreaYcOffsetKind)
															||
															!Enum.TryParse(
																checkAreaYcOffsetKind,
																out checkAreaYcOffsetKindTemp)
														)
														{
															FileReportWriter.AddError(node.Name.LocalName, root.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
															break;
														}

														++valueCount;

														break;
													}

												case XmlKind.c2:
													{
														if (!root.AttribIteratorValue(out offsetNeedlesTemp))
														{
															FileReportWriter.AddError(node.Name.LocalName, root.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
														}
														else
														{
															++valueCount;
														}
														break;
													}
											}
										}

										// Check number of values and add if data is correct!
										if (valueCount == 2)
										{
											Add(
												new CheckAreaYcOffsetData(
													checkAreaYcOffsetKindTemp,
													offsetNeedlesTemp
												)
											);
										}
										break;
									}

								default:
									{
										FileReportWriter.AddWarning(node.Name.LocalName, Kind, FileReport.WarningType.ValueIgnored);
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

			// Version errors and bad values are only reported; true is returned unless the version
			// attribute is missing entirely.
			return true;
		}

		#endregion

		#region internal

		/// <summary>
		/// The offsets per kind have no one-line text form, so nothing can be parsed into them.
		/// </summary>
		public override bool Parse(string text) => false;

		internal override bool IsEqual(ControlDataBase other)
		{
			CompareResult result = ControlDataBase.BaseIsEqual(this, other);

			if (result == CompareResult.CheckForDetails)
			{
				ControlDataCheckAreaYcOffset cd = (ControlDataCheckAreaYcOffset)other;

				// Entries are compared by kind and offset only; dictionary order does not matter.
				return checkAreaYcOffsets.Count == cd.checkAreaYcOffsets.Count &&
					checkAreaYcOffsets.All(valuePair =>
					cd.checkAreaYcOffsets.ContainsKey(valuePair.Key) &&
					(cd.checkAreaYcOffsets[valuePair.Key].OffsetNeedles == valuePair.Value.OffsetNeedles));
			}

			return result == CompareResult.Equal;
		}

		#endregion internal

		/// <summary>Check area Yc offset values.</summary>
		private Dictionary<IControlDataEnums.CheckAreaYcOffsetKind, CheckAreaYcOffsetData> checkAreaYcOffsets = new();
	}
}
