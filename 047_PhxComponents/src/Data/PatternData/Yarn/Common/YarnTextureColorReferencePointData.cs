using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Yarn.Common
{
	/// <summary>
	///	This element contains color reference point data of a yarn texture.
	/// </summary>
	/// <remarks>
	///	This class represents the <c>YarnTextureColorReferenceData</c> element of the <i>TEX</i> file.
	/// </remarks>
	public class YarnTextureColorReferencePointData : IYarnTextureColorReferencePointData, IDataContractRef, IDataContract, Phx.IPhxCloneable<IYarnTextureColorReferencePointData>, Phx.IPhxCloneable<YarnTextureColorReferencePointData>
	{
		/// <summary>
		///	Occurs when a property has changed.
		/// </summary>
		public event EventHandler<EventArgs<YarnTextureColorReferencePointDataProperties>> Changed
		{
			// Subscribers are kept in changedEvent rather than in a delegate field; add and remove
			// only forward to it.
			add
			{
				changedEvent.Add(value);
			}
			remove
			{
				changedEvent.Remove(value);
			}
		}
		/// <summary>
		/// Every property setter fires through this instance, once per property that actually
		/// changed.
		/// </summary>
		readonly WeakEvent changedEvent = new WeakEvent();

		/// <summary>
		/// Stays null until Relocate is called, so SetModified and InvalidThumbnail do nothing for
		/// an element that has no parent.
		/// </summary>
		private YarnTextureColorReferenceData modifyParent;

		private uint originalBitmapX = 0;

		/// <summary>
		///	Gets or sets the x-coordinate in the original bitmap.
		/// </summary>
		/// <remarks>
		///	This property represents the <c>OrgBitmapX</c> attribute of the <i>TEX</i> file.
		/// </remarks>
		public uint OriginalBitmapX
		{
			get
			{
				return originalBitmapX;
			}
			set
			{
				// Assigning the current value records no undo step, does not mark the parent
				// modified and fires no event.
				if (originalBitmapX != value)
				{
					// The task is recorded before the field is overwritten so that the old value
					// is still available to it.
					AddTransactionTask(originalBitmapX, value, YarnTextureColorReferencePointDataProperties.OriginalBitmapX);

					originalBitmapX = value;
					// The parent is notified only after the field holds the new value, so handlers
					// and the parent see the updated state.
					SetModified();
					FireChangedEvent(YarnTextureColorReferencePointDataProperties.OriginalBitmapX);
					InvalidThumbnail();
				}
			}
		}

		private uint originalBitmapY = 0;

		/// <summary>
		///	Gets or sets the y-coordinate in the original bitmap.
		/// </summary>
		/// <remarks>
		///	This property represents the <c>OrgBitmapY</c> attribute of the <i>TEX</i> file.
		/// </remarks>
		public uint OriginalBitmapY
		{
			get
			{
				return originalBitmapY;
			}
			set
			{
				if (originalBitmapY != value)
				{
					AddTransactionTask(originalBitmapY, value, YarnTextureColorReferencePointDataProperties.OriginalBitmapY);

					originalBitmapY = value;
					SetModified();
					FireChangedEvent(YarnTextureColorReferencePointDataProperties.OriginalBitmapY);
					InvalidThumbnail();
				}
			}
		}

		private uint modifiedBitmapX = 0;

		/// <summary>
		///	Gets or sets the x-coordinate in the modified bitmap.
		/// </summary>
		/// <remarks>
		///	This property represents the <c>ModBitmapX</c> attribute of the <i>TEX</i> file.
		/// </remarks>
		public uint ModifiedBitmapX
		{
			get
			{
				return modifiedBitmapX;
			}
			set
			{
				if (modifiedBitmapX != value)
				{
					AddTransactionTask(modifiedBitmapX, value, YarnTextureColorReferencePointDataProperties.ModifiedBitmapX);

					modifiedBitmapX = value;
					SetModified();
					FireChangedEvent(YarnTextureColorReferencePointDataProperties.ModifiedBitmapX);
					InvalidThumbnail();
				}
			}
		}

		private uint modifiedBitmapY = 0;

		/// <summary>
		///	Gets or sets the y-coordinate in the modified bitmap.
		/// </summary>
		/// <remarks>
		///	This property represents the <c>ModBitmapY</c> attribute of the <i>TEX</i> file.
		/// </remarks>
		public uint ModifiedBitmapY
		{
			get
			{
				return modifiedBitmapY;
			}
			set
			{
				if (modifiedBitmapY != value)
				{
					AddTransactionTask(modifiedBitmapY, value, YarnTextureColorReferencePointDataProperties.ModifiedBitmapY);

					modifiedBitmapY = value;
					SetModified();
					FireChangedEvent(YarnTextureColorReferencePointDataProperties.ModifiedBitmapY);
					InvalidThumbnail();
				}
			}
		}

		private DataColor pointColor = DataColor.Empty;

		/// <summary>
		///	Gets or sets the yarn texture point color.
		/// </summary>
		/// <remarks>
		///	This property represents the <c>RefColor</c> attribute of the <i>TEX</i> file.
		///	The color value is a HTML color value in #FF0000 format.
		/// </remarks>
		public DataColor PointColor
		{
			get
			{
				return pointColor;
			}
			set
			{
				// DataColor is compared with the != operator, so only a differing colour value
				// counts as a change.
				if (pointColor != value)
				{
					AddTransactionTask(pointColor, value, YarnTextureColorReferencePointDataProperties.PointColor);

					pointColor = value;
					SetModified();
					FireChangedEvent(YarnTextureColorReferencePointDataProperties.PointColor);
					InvalidThumbnail();
				}
			}
		}

		/// <summary>
		///	Initializes a new instance with a parent element.
		/// </summary>
		/// <param name="parent">The parent element.</param>
		public YarnTextureColorReferencePointData(YarnTextureColorReferenceData parent)
		{
		}

		/// <summary>
		///	Initializes a new instance.
		/// </summary>
		public YarnTextureColorReferencePointData()
		{
		}

		/// <summary>
		///	Copies the data of this element into another element.
		/// </summary>
		/// <param name="target">The target element into which the data is copied.</param>
		void IYarnTextureColorReferencePointData.CopyTo(IYarnTextureColorReferencePointData target)
		{
			// The cast throws InvalidCastException when target is another implementation of the
			// interface.
			CopyTo((YarnTextureColorReferencePointData)target);
		}

		/// <summary>
		///	Copies the data of this element into another element.
		/// </summary>
		/// <param name="target">The target element into which the data is copied.</param>
		internal void CopyTo(YarnTextureColorReferencePointData target)
		{
			// Values are copied through the public setters, so the target records undo tasks,
			// marks its own parent modified and fires Changed for every property that differs.
			target.OriginalBitmapX = originalBitmapX;
			target.OriginalBitmapY = originalBitmapY;
			target.ModifiedBitmapX = modifiedBitmapX;
			target.ModifiedBitmapY = modifiedBitmapY;
			target.PointColor = pointColor;
		}

		/// <summary>
		///	Makes a deep copy of this object.
		/// </summary>
		/// <returns>
		///	A copy of this object.
		/// </returns>
		IYarnTextureColorReferencePointData Phx.IPhxCloneable<IYarnTextureColorReferencePointData>.PhxClone()
		{
			// The clone has no parent, so the setters called by CopyTo do not mark any parent
			// modified.
			YarnTextureColorReferencePointData clone = new YarnTextureColorReferencePointData();
			CopyTo(clone);
			return clone;
		}

		/// <summary>
		///	Makes a deep copy of this object.
		/// </summary>
		/// <returns>
		///	A copy of this object.
		/// </returns>
		public YarnTextureColorReferencePointData PhxClone()
		{
			YarnTextureColorReferencePointData clone = new YarnTextureColorReferencePointData();
			CopyTo(clone);
			return clone;
		}

		/// <summary>
		///	Note the change of the property to the transaction manager.
		/// </summary>
		/// <typeparam name="T">The type of the property value.</typeparam>
		/// <param name="oldValue">The property value before the change.</param>
		/// <param name="newValue">The property value after the change.</param>
		/// <param name="property">The property which is modified.</param>
		private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			// When no transaction manager instance exists, the change is simply not recorded for
			// undo.
			TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
		}

		/// <summary>
		///	Fires the changed event for the given property.
		/// </summary>
		/// <param name="property">The property which has changed.</param>
		private void FireChangedEvent(YarnTextureColorReferencePointDataProperties property)
		{
			changedEvent.FireEvent(this, new EventArgs<YarnTextureColorReferencePointDataProperties>(property));
		}

		/// <summary>
		///	Processes the element data transaction tasks.
		/// </summary>
		/// <param name="dataTaskRef">A reference to the element.</param>
		/// <param name="processType">Undo or redo.</param>
		public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			// Tasks whose Property is not of this enum are ignored; an unknown value of this enum
			// throws.
			var value = dataTaskRef.Property;
			if (value is YarnTextureColorReferencePointDataProperties property)
			{
				switch (property)
				{
					case YarnTextureColorReferencePointDataProperties.OriginalBitmapX:
						// Undo and redo go through the setters, so they fire Changed and mark the
						// parent modified like a user edit.
						OriginalBitmapX = (processType == ProcessType.Undo) ? ((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
						break;
					case YarnTextureColorReferencePointDataProperties.OriginalBitmapY:
						OriginalBitmapY = (processType == ProcessType.Undo) ? ((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
						break;
					case YarnTextureColorReferencePointDataProperties.ModifiedBitmapX:
						ModifiedBitmapX = (processType == ProcessType.Undo) ? ((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
						break;
					case YarnTextureColorReferencePointDataProperties.ModifiedBitmapY:
						ModifiedBitmapY = (processType == ProcessType.Undo) ? ((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
						break;
					case YarnTextureColorReferencePointDataProperties.PointColor:
						// The cast must match the type recorded by AddTransactionTask for this
						// property, which is DataColor.
						PointColor = (processType == ProcessType.Undo) ? ((IDataTaskRef<Data.DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<Data.DataColor>)dataTaskRef).NewValue;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		///	Serializes the element data of the TCX file into a XML node.
		/// </summary>
		/// <param name="schema">A reference to a class containing the storage schemas of the file.</param>
		/// <param name="targetNode">The parent node of the written child node.</param>
		/// <returns>The last node written or null if nothing has been written.</returns>
		public YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// A version of -1 means this dataset is not part of the schema, so nothing is written
			// and null is returned.
			int version = schema[StorageDataIdentifier.dataset358];
			if (version == -1)
			{
				return null;
			}

			if (version == 1)
			{
				// The short attribute names must stay in step with the XmlKind cases read in Load;
				// the trailing comments give their long names.
				targetNode.SetAttributeValue("a0", originalBitmapX);		//OrgBitmapX
				targetNode.SetAttributeValue("a1", originalBitmapY);		//OrgBitmapY
				targetNode.SetAttributeValue("a2", modifiedBitmapX);		//ModBitmapX
				targetNode.SetAttributeValue("a3", modifiedBitmapY);		//ModBitmapY
				targetNode.SetAttributeValue("a4", pointColor.ToHex());	//RefColor

				// With five attributes always written above, the version attribute is always added
				// in version 1.
				if (targetNode.HasAttributes || targetNode.HasElements)
				{
					targetNode.SetAttributeValue("v", version);
				}
			}
			else
			{
				throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
			}

			// Null tells the caller that nothing was written into targetNode.
			return targetNode.HasAttributes ? targetNode : null;
		}

		/// <summary>
		///	Serializes the element data of the TCX file from a XML node.
		/// </summary>
		/// <param name="node">The node in which the serialized data is stored in.</param>
		/// <returns><see langword="true" /> if the serialization was succesful; <see langword="false" /> otherwise.</returns>
		public bool Load(YElement node)
		{
			XmlKind childType;
			YElement childNode;

			// A missing version attribute is reported as a wrong node and is the only case in
			// which Load returns false.
			int version = node.VersionAttribute();
			switch (version)
			{
				case -1:
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);

					return false;
				case 1:
					for (XmlKind attributeType = node.AttribIteratorXmlKindFirst(); attributeType != XmlKind.None; attributeType = node.AttribIteratorXmlKindNext())
					{
						switch (attributeType)
						{
							case XmlKind.Version:
								// nothing to do
								break;

							case XmlKind.OrgBitmapX:
								// TryParse writes straight into the field, bypassing the setter,
								// so loading records no undo step and fires no event; a failed
								// parse leaves the field at 0.
								if (!node.AttribIteratorValue(out string originalBitmapXValue) || !(uint.TryParse(originalBitmapXValue, out originalBitmapX)))
								{
									FileReportWriter.AddError(node.Name.LocalName, (Enum)attributeType, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.OrgBitmapY:
								if (!node.AttribIteratorValue(out string originalBitmapYValue) || !(uint.TryParse(originalBitmapYValue, out originalBitmapY)))
								{
									FileReportWriter.AddError(node.Name.LocalName, (Enum)attributeType, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.ModBitmapX:
								if (!node.AttribIteratorValue(out string modifiedBitmapXValue) || !(uint.TryParse(modifiedBitmapXValue, out modifiedBitmapX)))
								{
									FileReportWriter.AddError(node.Name.LocalName, (Enum)attributeType, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.ModBitmapY:
								if (!node.AttribIteratorValue(out string modifiedBitmapYValue) || !(uint.TryParse(modifiedBitmapYValue, out modifiedBitmapY)))
								{
									FileReportWriter.AddError(node.Name.LocalName, (Enum)attributeType, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.RefColor:
								// As with the coordinates, the colour is parsed directly into the
								// field without going through PointColor.
								if (!node.AttribIteratorValue(out string pointColorValue) || !(Data.DataColor.TryParse(pointColorValue, out pointColor)))
								{
									FileReportWriter.AddError(node.Name.LocalName, (Enum)attributeType, FileReport.ErrorType.InvalidValue);
								}
								break;

							// Unknown attributes only produce a warning; loading continues.
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, (Enum)attributeType, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					// This element has no child elements of its own, so every child other than a
					// version entry is reported and skipped.
					for (childType = node.ElementIteratorXmlKindFirst(out childNode); childType != XmlKind.None; childType = node.ElementIteratorXmlKindNext(childNode))
					{
						switch (childType)
						{
							case XmlKind.Version:
								// nothing to do
								break;

							default:
								FileReportWriter.AddWarning(node.Name.LocalName, (Enum)childType, FileReport.WarningType.ValueIgnored);
								break;
						}
					}
					break;
				// An unsupported version is reported but Load still returns true and leaves all
				// fields unchanged.
				default:
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
					break;
			}

			return true;
		}

		/// <summary>
		///	Sets the parent element which is notified about modifications.
		/// </summary>
		/// <param name="yarnTextureColorReferenceData">The parent element.</param>
		internal void Relocate(YarnTextureColorReferenceData yarnTextureColorReferenceData)
		{
			// This is where the parent that receives modification and thumbnail notifications is
			// stored.
			modifyParent = yarnTextureColorReferenceData;
		}

		/// <summary>
		///	Removes the parent element.
		/// </summary>
		internal void ResetParent()
		{
			modifyParent = null;
		}

		/// <summary>
		///	Marks the parent element as modified.
		/// </summary>
		internal void SetModified()
		{
			modifyParent?.SetModified();
		}

		/// <summary>
		///	Invalidates the thumbnail of the parent element.
		/// </summary>
		internal void InvalidThumbnail()
		{
			modifyParent?.InvalidThumbnail();
		}
	}
}
