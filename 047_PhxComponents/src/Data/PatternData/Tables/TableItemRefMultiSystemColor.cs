/*
 * Holds one table entry made of a description, a MultiSystem value and six color keys, and keeps
 * it in step with the surrounding pattern data. Each property setter ignores an unchanged value.
 * Otherwise it records an undo task, updates color-table usage for color keys, marks the owning
 * table modified and raises TableItemChanged, and every setter except Description also publishes a
 * TableItemModifyMessage. Process replays recorded tasks back through those same setters for undo
 * and redo. Save writes the dataset035 version 4 layout, while Load reads versions 2, 3 and 4
 * straight into the fields and so bypasses all setter side effects.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class TableItemRefMultiSystemColor : TableItemRefBase, ITableItemRefMultiSystemColor
	{
		#region fields
		/// <summary>
		/// Starts as empty rather than null, and the Description setter turns null into empty, so
		/// code reading this field can rely on a non-null string as long as Load gives it one.
		/// </summary>
		private string description = string.Empty;

		/// <summary>
		/// Six fixed slots addressed by index 0 to 5 in GetColorKey, SetColorKey and Reset. A slot
		/// whose Key is 0 counts as unused in ColorKeys and is not written by Save.
		/// </summary>
		private Key16 color1Key;
		private Key16 color2Key;
		private Key16 color3Key;
		private Key16 color4Key;
		private Key16 color5Key;
		private Key16 color6Key;
		private MultiSystem multiSystemKnitting;

		/// <summary>
		/// Backs the TableItemChanged event, and its add and remove accessors forward straight to
		/// it.
		/// </summary>
		private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
		#endregion

		/// <summary>
		/// modifyParent may be null, as for clones. Every setter guards its SetModified call with
		/// ?. for that reason.
		/// </summary>
		public TableItemRefMultiSystemColor(TableRefBase modifyParent)
			: base(modifyParent)
		{
		}

		/// <inheritdoc />
		public override ITableItemRefBase PhxCloneIntern()
		{
			// The clone gets no parent, so the setters that CopyTo runs on it mark nothing
			// modified.
			var result = new TableItemRefMultiSystemColor(null);
			// withKey is true here, so the base class also copies the key. The clone therefore
			// carries the same identity as the source.
			CopyTo(result, true);
			return result;
		}
		/// <inheritdoc />
		public ITableItemRefMultiSystemColor PhxClone()
		{
			// The cast cannot fail, because PhxCloneIntern always builds a
			// TableItemRefMultiSystemColor.
			return (ITableItemRefMultiSystemColor)PhxCloneIntern();
		}


		#region Event

		/// <inheritdoc/>
		public event EventHandler<EventArgs<TableItemRefMultiSystemColorProperties>> TableItemChanged
		{
			add { tableItemChangedEvent.Add(value); }
			remove { tableItemChangedEvent.Remove(value); }
		}
		#endregion


		/// <inheritdoc />
		public override TableKind Kind => TableKind.MultiSystemColor;


		#region ITableItemRefMultiSystemColor interface methods

		/// <inheritdoc />
		public string Description
		{
			get { return description; }
			set
			{
				// Null is stored as empty. Setting null when the description is already empty is
				// therefore a no-op and records no task.
				if (value == null)
				{
					value = string.Empty;
				}

				if (description != value)
				{
					// The task is recorded with the old value before the field changes, which
					// Process relies on to restore OldValue on undo.
					this.AddTransactionTask(description, value, TableItemRefMultiSystemColorProperties.Description);
					description = value;

					modifyParent?.SetModified();
					// Unlike the other setters, this one does not publish a
					// TableItemModifyMessage, so only TableItemChanged subscribers hear of
					// description edits.
					FireTableItemChangedEvent(TableItemRefMultiSystemColorProperties.Description);
				}
			}
		}
		/// <inheritdoc />
		public int NumberOfColors => 6;
		/// <inheritdoc />
		public MultiSystem MultiSystemKnitting
		{
			get { return multiSystemKnitting; }
			set
			{
				if (multiSystemKnitting != value)
				{
					this.AddTransactionTask(multiSystemKnitting, value, TableItemRefMultiSystemColorProperties.MultiSystemKnitting);
					multiSystemKnitting = value;

					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemColorProperties.MultiSystemKnitting);

					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}
		/// <summary>
		/// The Color setters below differ only in which field and property enum value they use, so
		/// a change to one pattern should be made to all six.
		/// </summary>
		public Key16 Color1Key
		{
			get { return color1Key; }
			set
			{
				// Only the Key part is compared. Assigning a Key16 with the same Key but other
				// differing content stores nothing and fires nothing.
				if (color1Key.Key != value.Key)
				{
					this.AddTransactionTask(color1Key, value, TableItemRefMultiSystemColorProperties.Color1Key);
					// Runs before the field is overwritten, so UpdateTableUsed still sees the old
					// key alongside the new one. This lets it update usage for both the released
					// and the newly used color entry.
					UpdateTableUsed(color1Key, value, TableKind.Color, this);
					TriggerDesignStatesWatermarks();
					color1Key = value;

					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemColorProperties.Color1Key);

					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}
		public Key16 Color2Key
		{
			get { return color2Key; }
			set
			{
				if (color2Key.Key != value.Key)
				{
					this.AddTransactionTask(color2Key, value, TableItemRefMultiSystemColorProperties.Color2Key);
					UpdateTableUsed(color2Key, value, TableKind.Color, this);
					TriggerDesignStatesWatermarks();
					color2Key = value;

					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemColorProperties.Color2Key);

					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}
		public Key16 Color3Key
		{
			get { return color3Key; }
			set
			{
				if (color3Key.Key != value.Key)
				{
					this.AddTransactionTask(color3Key, value, TableItemRefMultiSystemColorProperties.Color3Key);
					UpdateTableUsed(color3Key, value, TableKind.Color, this);
					TriggerDesignStatesWatermarks();
					color3Key = value;

					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemColorProperties.Color3Key);

					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}
		public Key16 Color4Key
		{
			get { return color4Key; }
			set
			{
				if (color4Key.Key != value.Key)
				{
					this.AddTransactionTask(color4Key, value, TableItemRefMultiSystemColorProperties.Color4Key);
					UpdateTableUsed(color4Key, value, TableKind.Color, this);
					TriggerDesignStatesWatermarks();
					color4Key = value;

					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemColorProperties.Color4Key);

					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}
		public Key16 Color5Key
		{
			get { return color5Key; }
			set
			{
				if (color5Key.Key != value.Key)
				{
					this.AddTransactionTask(color5Key, value, TableItemRefMultiSystemColorProperties.Color5Key);
					UpdateTableUsed(color5Key, value, TableKind.Color, this);
					TriggerDesignStatesWatermarks();
					color5Key = value;

					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemColorProperties.Color5Key);

					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}
		public Key16 Color6Key
		{
			get { return color6Key; }
			set
			{
				if (color6Key.Key != value.Key)
				{
					this.AddTransactionTask(color6Key, value, TableItemRefMultiSystemColorProperties.Color6Key);
					UpdateTableUsed(color6Key, value, TableKind.Color, this);
					TriggerDesignStatesWatermarks();
					color6Key = value;

					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemColorProperties.Color6Key);

					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

		/// <summary>
		/// The keys are yielded lazily in slot order, with slots whose Key is 0 skipped. For
		/// example, with slots 1 and 4 set the sequence is Color1Key then Color4Key, and the
		/// positions of the yielded keys no longer match their slot indexes.
		/// </summary>
		public IEnumerable<Key16> ColorKeys
		{
			get
			{
				if (color1Key.Key != 0)
				{
					yield return color1Key;
				}
				if (color2Key.Key != 0)
				{
					yield return color2Key;
				}
				if (color3Key.Key != 0)
				{
					yield return color3Key;
				}
				if (color4Key.Key != 0)
				{
					yield return color4Key;
				}
				if (color5Key.Key != 0)
				{
					yield return color5Key;
				}
				if (color6Key.Key != 0)
				{
					yield return color6Key;
				}
			}
		}
		/// <summary>
		/// The value is read through the properties using a zero-based index. Any index outside 0
		/// to 5, negatives included, returns Key16.Empty instead of throwing.
		/// </summary>
		public Key16 GetColorKey(int index)
		{
			switch (index)
			{
				case 0:
					return Color1Key;
				case 1:
					return Color2Key;
				case 2:
					return Color3Key;
				case 3:
					return Color4Key;
				case 4:
					return Color5Key;
				case 5:
					return Color6Key;
			}

			return Key16.Empty;
		}
		/// <summary>
		/// The value is assigned through the property setters, so undo recording, usage updates and
		/// events all happen. An index outside 0 to 5 is silently ignored.
		/// </summary>
		public void SetColorKey(int index, Key16 colorKey)
		{
			switch (index)
			{
				case 0:
					Color1Key = colorKey;
					break;
				case 1:
					Color2Key = colorKey;
					break;
				case 2:
					Color3Key = colorKey;
					break;
				case 3:
					Color4Key = colorKey;
					break;
				case 4:
					Color5Key = colorKey;
					break;
				case 5:
					Color6Key = colorKey;
					break;
			}
		}


		/// <summary>
		/// Clears one slot by setting it to Key16.Empty through its setter, so the clearing can be
		/// undone. Out-of-range indexes do nothing.
		/// </summary>
		public void Reset(int index)
		{
			switch (index)
			{
				case 0:
					Color1Key = Key16.Empty;
					break;

				case 1:
					Color2Key = Key16.Empty;
					break;

				case 2:
					Color3Key = Key16.Empty;
					break;

				case 3:
					Color4Key = Key16.Empty;
					break;

				case 4:
					Color5Key = Key16.Empty;
					break;

				case 5:
					Color6Key = Key16.Empty;
					break;
			}
		}
		#endregion


		#region ITableRefBase interface methods

		/// <inheritdoc />
		public override void CopyTo(ITableItemRefBase item, bool withKey)
		{
			// The cast throws InvalidCastException if item is any other table item type.
			CopyTo((TableItemRefMultiSystemColor)item, withKey);
		}
		public new void CopyTo(TableItemRefMultiSystemColor target, bool withKey = false)
		{
			// The base part is copied first. The key is copied only when withKey is true, which
			// the default of false leaves out.
			base.CopyTo(target, withKey);

			// Copying goes through the target's setters, so each value that actually differs
			// records a task on the target and raises its events just like a user edit. Values
			// that are already equal are skipped by the setters' own checks.
			target.Description = description;
			target.MultiSystemKnitting = multiSystemKnitting;
			target.Color1Key = color1Key;
			target.Color2Key = color2Key;
			target.Color3Key = color3Key;
			target.Color4Key = color4Key;
			target.Color5Key = color5Key;
			target.Color6Key = color6Key;
		}

		/// <inheritdoc />
		public override bool IsEqual(ITableItemRefBase other)
		{
			// Anything that is not this exact type, null included, compares unequal.
			if (!(other is TableItemRefMultiSystemColor temp))
			{
				return false;
			}

			// Only this class's own fields are compared, and color keys are compared by Key alone.
			// Nothing from the base class takes part, so two entries with different base data can
			// still be equal.
			return
				temp.color1Key.Key == color1Key.Key &&
				temp.color2Key.Key == color2Key.Key &&
				temp.color3Key.Key == color3Key.Key &&
				temp.color4Key.Key == color4Key.Key &&
				temp.color5Key.Key == color5Key.Key &&
				temp.color6Key.Key == color6Key.Key &&
				temp.multiSystemKnitting == multiSystemKnitting &&
				temp.Description.CompareDescriptions(Description);
		}
		#endregion


		#region ITableItemRefBase interface methods
		/// <inheritdoc />
		protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
		{
			// Maps the base property to this class's enum by member name. Enum.Parse throws
			// ArgumentException if no member of TableItemRefMultiSystemColorProperties has the
			// same name as the base property.
			FireTableItemChangedEvent((TableItemRefMultiSystemColorProperties)Enum.Parse(typeof(TableItemRefMultiSystemColorProperties), property.ToString()));
		}

		private void FireTableItemChangedEvent(TableItemRefMultiSystemColorProperties property)
		{
			tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefMultiSystemColorProperties>(property));
		}

		private void TriggerDesignStatesWatermarks()
		{
			if (modifyParent != null)
			{
				if (modifyParent.Presenter is PatternProjectData pd)
				{
					if (false /* pd.ProjectKind is PatternProjectKind.HandKnittingWorkpiece or PatternProjectKind.HandKnittingPattern: other version */)
					{
						if (pd.PatternCollection != null)
						{
							foreach (var order in pd.PatternCollection.Orders)
							{
								foreach (var single in order.SinglePatterns)
								{
									if (single.DesignState.UsedInformation.IsTableKeyUsed(TableKind.Color, Key))
									{
										single.DesignState.SetModified();
									}
								}
							}
						}
					}
				}
			}
		}
		#endregion


		#region ITableRefBase interface methods

		/// <inheritdoc />
		public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			// The base class handles its own properties first. Only tasks whose Property belongs
			// to this class's enum reach the switch below.
			base.Process(dataTaskRef, processType);

			if (dataTaskRef.Property is TableItemRefMultiSystemColorProperties property)
			{
				switch (property)
				{
					case TableItemRefMultiSystemColorProperties.MultiSystemKnitting:
					{
						// Undo takes OldValue and redo takes NewValue. Assigning through the
						// property means the setter's events, modified flag and messages fire
						// again for the restored value.
						MultiSystemKnitting = processType == ProcessType.Undo ? ((IDataTaskRef<MultiSystem>)dataTaskRef).OldValue : ((IDataTaskRef<MultiSystem>)dataTaskRef).NewValue;
						break;
					}
					case TableItemRefMultiSystemColorProperties.Description:
					{
						Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
						break;
					}
					case TableItemRefMultiSystemColorProperties.Color1Key:
					{
						// The cast to IDataTaskRef<Key16> matches the value type that the
						// Color1Key setter passed to AddTransactionTask.
						Color1Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
						break;
					}
					case TableItemRefMultiSystemColorProperties.Color2Key:
					{
						Color2Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
						break;
					}
					case TableItemRefMultiSystemColorProperties.Color3Key:
					{
						Color3Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
						break;
					}
					case TableItemRefMultiSystemColorProperties.Color4Key:
					{
						Color4Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
						break;
					}
					case TableItemRefMultiSystemColorProperties.Color5Key:
					{
						Color5Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
						break;
					}
					case TableItemRefMultiSystemColorProperties.Color6Key:
					{
						Color6Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
						break;
					}
					default:
						// Reached only by a member of this enum that has no case here. A new
						// property added to the enum must also get a case, or undoing it throws.
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public override YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// The schema decides the output version. A value of -1 returns null so that nothing is
			// written, version 4 writes the attributes, and any other version throws.
			switch (schema[StorageDataIdentifier.dataset035])
			{
				case -1:
					return null;

				case 4:// ds035v004
				{
					if (true /* multiSystemKnitting != MultiSystem.NoConnection: other version, no such member here */)
					{
						// t0 is written for every value of multiSystemKnitting. In version 4 the
						// node therefore always ends up with attributes, and the version attribute
						// is always set.
						targetNode.SetAttributeValue("t0", multiSystemKnitting);
					}
					// The description and each color key are written only when they are non-empty
					// or non-zero. On load, a missing attribute leaves the field at its existing
					// value, which is the default for a new instance.
					if (!string.IsNullOrEmpty(description))
					{
						targetNode.SetAttributeValue("t1", description);
					}
					if (color1Key.Key != 0)
					{
						// Keys are stored as int. Colors 1 to 4 use t2 to t5, and colors 5 and 6
						// use q1 and q2.
						targetNode.SetAttributeValue("t2", (int)color1Key.Key);
					}
					if (color2Key.Key != 0)
					{
						targetNode.SetAttributeValue("t3", (int)color2Key.Key);
					}
					if (color3Key.Key != 0)
					{
						targetNode.SetAttributeValue("t4", (int)color3Key.Key);
					}
					if (color4Key.Key != 0)
					{
						targetNode.SetAttributeValue("t5", (int)color4Key.Key);
					}
					if (color5Key.Key != 0)
					{
						targetNode.SetAttributeValue("q1", (int)color5Key.Key);
					}
					if (color6Key.Key != 0)
					{
						targetNode.SetAttributeValue("q2", (int)color6Key.Key);
					}

					// The base class state is nested as a child element named pb. Load reads it
					// back through the element loop under the DesignProcess kind.
					targetNode.Add(base.Save(schema, new YElement("pb")));
					
					if (targetNode.HasAttributes || targetNode.HasElements)
					{
						// The version is stamped only when something was written, and it is the
						// same schema value that chose this branch. Load reads it back through
						// VersionAttribute.
						targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset035]);
					}
					break;
				}
				default:
					throw new System.Data.VersionNotFoundException($"{GetType().FullName}: {schema[StorageDataIdentifier.dataset035]}");
			}

			// Returns null when the node has no attributes, so callers can skip attaching an empty
			// node.
			return targetNode.HasAttributes ? targetNode : null;
		}

		/// <inheritdoc />
		public override bool Load(YElement node)
		{
			// Values are read directly into the fields. Unlike the setters, loading records no
			// undo tasks, raises no events, updates no table usage and marks nothing modified.
			switch (node.VersionAttribute())
			{
				case -1: //version not present
					// A node with no version attribute is reported as the wrong node, and false
					// tells the caller that loading failed.
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
					return false;

				#region old formats
				case 2:// ds035v002
				{
					string temp;

					// Version 2 knows only the Function value and colors 1 to 4, with no
					// description. This switch has no default, so every other attribute, including
					// the version attribute, is skipped without any report.
					for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
					{
						switch (xmlKind)
						{
							case XmlKind.Function:
							{
								// An attribute that is missing or cannot be parsed as a
								// MultiSystem name is reported as an invalid value. Loading then
								// goes on, so one bad attribute does not stop the rest.
								if (!(node.AttribIteratorValue(out temp) && Enum.TryParse(temp, out multiSystemKnitting)))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color1Key:
							{
								if (!node.AttribIteratorValue(out color1Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color2Key:
							{
								if (!node.AttribIteratorValue(out color2Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color3Key:
							{
								if (!node.AttribIteratorValue(out color3Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color4Key:
							{
								if (!node.AttribIteratorValue(out color4Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
						}

					}

					for (var elementKind = node.ElementIteratorXmlKindFirst(out var element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
					{
						switch (elementKind)
						{
							case XmlKind.DesignProcess:
							{
								// A failed base load aborts the whole load at once and returns
								// false, even if other elements remain.
								if (!base.Load(element))
								{
									return false;
								}

								break;
							}
						}
					}
					break;
				}
				#endregion old formats

				case 3: //ds035v003
				{
					for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
					{
						switch (xmlKind)
						{
							// The version attribute was already read by VersionAttribute, so it is
							// skipped here rather than reported.
							case XmlKind.Version:
								break;

							case XmlKind.Function: //ds035v003 v014167
							{
								if (!(node.AttribIteratorValue(out string temp) && Enum.TryParse(temp, out multiSystemKnitting)))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color1Key: //ds035v003 v014167
							{
								if (!node.AttribIteratorValue(out color1Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color2Key: //ds035v003 v014167
							{
								if (!node.AttribIteratorValue(out color2Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color3Key: //ds035v003 v014167
							{
								if (!node.AttribIteratorValue(out color3Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color4Key: //ds035v003 v014167
							{
								if (!node.AttribIteratorValue(out color4Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color5Key: // ds035v003 v014167
							{
								if (!node.AttribIteratorValue(out color5Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color6Key: // ds035v003 v014167
							{
								if (!node.AttribIteratorValue(out color6Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}

							// Unknown attributes are reported as ignored warnings, not errors, so
							// loading continues.
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					for (var elementKind = node.ElementIteratorXmlKindFirst(out var element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
					{
						switch (elementKind)
						{
							case XmlKind.DesignProcess: //ds035v003 v014167
							{
								if (!base.Load(element))
								{
									return false;
								}

								break;
							}
							default:
								// Any child element other than the base design-process element is
								// warned about and ignored.
								FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
								break;
						}
					}
					break;
				}

				case 4://ds035v004
				{
					for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
					{
						switch (xmlKind)
						{
							case XmlKind.Version:
								break;

							case XmlKind.Function: //ds035v004
							{
								if (!(node.AttribIteratorValue(out string temp) && Enum.TryParse(temp, out multiSystemKnitting)))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}

							// Version 4 is the only format that carries a description. Loading an
							// older version leaves the field at its current value.
							case XmlKind.Description: //ds035v004
							{
								if (!node.AttribIteratorValue(out description))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color1Key: //ds035v004
							{
								if (!node.AttribIteratorValue(out color1Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color2Key: //ds035v004
							{
								if (!node.AttribIteratorValue(out color2Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color3Key: //ds035v004
							{
								if (!node.AttribIteratorValue(out color3Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color4Key: //ds035v004
							{
								if (!node.AttribIteratorValue(out color4Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color5Key: // ds035v004
							{
								if (!node.AttribIteratorValue(out color5Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							case XmlKind.Color6Key: // ds035v004
							{
								if (!node.AttribIteratorValue(out color6Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
								}

								break;
							}
							// Matches the set that Save writes for version 4: version, function,
							// description and six color keys.
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					for (var elementKind = node.ElementIteratorXmlKindFirst(out var element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
					{
						switch (elementKind)
						{
							case XmlKind.DesignProcess:
							{
								if (!base.Load(element))
								{
									return false;
								}

								break;
							}
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
								break;
						}
					}
					break;
				}
				default:
					// An unknown version is reported but still returns true, so the caller goes on
					// with whatever field values the entry already held.
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
					break;
			}


			// True is also returned when attribute values were reported invalid. Only a missing
			// version or a failed base load returns false.
			return true;
		}
		#endregion
	}
}
