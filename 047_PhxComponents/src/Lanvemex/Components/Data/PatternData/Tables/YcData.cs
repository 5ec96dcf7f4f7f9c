/*
 * Holds the design-color flags, fixed state and yarn type of one yarn-color table item, and keeps
 * them in step with undo, modification tracking and change notification. A setter ignores an
 * unchanged value. Otherwise it records an undo task, stores the value, marks the owning
 * TableItemRefYc modified and raises Changed for that property. Process replays recorded tasks
 * through the same setters for undo or redo. Load writes the backing fields directly, so loaded
 * values record no undo task, set no modified mark and raise no event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using System.Xml.Serialization;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class YcData : IYcData
	{
		public event EventHandler<EventArgs<YcProperties>> Changed
		{
			add => changedEvent.Add(value);
			remove => changedEvent.Remove(value);
		}
		private readonly WeakEvent changedEvent = new WeakEvent();

		public YcData([NotNull] TableItemRefYc tableItemYc)
		{
			this.tableItemYc = tableItemYc;
		}

		/// <summary>
		/// The owning table item; its IsBare state decides whether undo tasks are recorded.
		/// </summary>
		private readonly TableItemRefYc tableItemYc;
		ITableItemRefYc IYcData.TableItemYc => tableItemYc;

		private bool isFromSintralFunction;
		public bool IsFromSintralFunction
		{
			get => isFromSintralFunction;
			set
			{
				// Returning early on an equal value keeps no-op assignments out of the undo
				// history and avoids a Changed event.
				if (isFromSintralFunction == value) 
					return;
				AddTransactionTask(isFromSintralFunction, value, YcProperties.IsFromSintralFunction);
				isFromSintralFunction = value;
				tableItemYc?.SetModified();
				FireChangedEvent(YcProperties.IsFromSintralFunction);
			}
		}

		private bool isUsedByDesignColor;
		public bool IsUsedByDesignColor
		{
			get => isUsedByDesignColor;
			set
			{
				if (isUsedByDesignColor == value) 
					return;
				AddTransactionTask(isUsedByDesignColor, value, YcProperties.IsUsedByDesignColor);
				isUsedByDesignColor = value;
				tableItemYc?.SetModified();
				FireChangedEvent(YcProperties.IsUsedByDesignColor);
			}
		}

		/// <summary>
		/// True when either the Sintral-function flag or the design-color flag is set; YarnType and
		/// the fixed state do not count.
		/// </summary>
		public bool IsUsed => isFromSintralFunction || isUsedByDesignColor;

		private FixedType ycColorStateFixed;
		public FixedType YcColorStateFixed
		{
			get => ycColorStateFixed;
			set
			{
				if (ycColorStateFixed == value) 
					return;
				AddTransactionTask(ycColorStateFixed, value, YcProperties.YcColorStateFixed);
				ycColorStateFixed = value;
				tableItemYc?.SetModified();
				FireChangedEvent(YcProperties.YcColorStateFixed);
			}
		}

		private char? yarnType;
		[XmlIgnore]
		public char? YarnType
		{
			get => yarnType;
			set
			{
				if (yarnType == value)
					return;
				// The task is recorded with type char?, so Process can cast it back to
				// IDataTaskRef<char?>.
				AddTransactionTask(yarnType, value, YcProperties.YarnType);
				yarnType = value;
				tableItemYc?.SetModified();
				FireChangedEvent(YcProperties.YarnType);
			}
		}

		public void CopyTo(IYcData target)
		{
			target.IsFromSintralFunction = isFromSintralFunction;
			target.IsUsedByDesignColor = isUsedByDesignColor;
			target.YcColorStateFixed = YcColorStateFixed;
		}

		/// <summary>
		/// Goes through the setters, so every flag that actually changes is recorded and announced.
		/// </summary>
		public void Reset()
		{
			IsFromSintralFunction = false;
			IsUsedByDesignColor = false;
			YcColorStateFixed = FixedType.NotFixed;
		}

		private void FireChangedEvent(YcProperties property)
		{
			changedEvent.FireEvent(this, new EventArgs<YcProperties>(property));
		}

		private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			// A bare owner records nothing; otherwise a task is added only when a transaction
			// manager instance exists.
			if (!tableItemYc.IsBare) // Nicht checkProtected, da "Loaded" spätestens bei der ersten Änderung durch den Benutzer gesetzt wird.
				TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
		}

		public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			switch (dataTaskRef.Property)
			{
				// Tasks whose property is not a YcProperties value fall through and are ignored;
				// an unknown YcProperties value throws.
				case YcProperties p:
				switch (p)
				{
					case YcProperties.IsFromSintralFunction:
						// Undo applies OldValue and redo applies NewValue; the cast must match the
						// type the setter recorded, here bool.
						IsFromSintralFunction = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
						return;
					case YcProperties.IsUsedByDesignColor:
						IsUsedByDesignColor = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
						return;
					case YcProperties.YcColorStateFixed:
						YcColorStateFixed = processType == ProcessType.Undo ? ((IDataTaskRef<FixedType>)dataTaskRef).OldValue : ((IDataTaskRef<FixedType>)dataTaskRef).NewValue;
						return;
					case YcProperties.YarnType:
						YarnType = processType == ProcessType.Undo ? ((IDataTaskRef<char?>)dataTaskRef).OldValue : ((IDataTaskRef<char?>)dataTaskRef).NewValue;
						return;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public YElement Save(IStorageSchema schema, YElement targetNode)
		{
			int? version = schema[StorageDataIdentifier.dataset268];
			// No schema entry means this data is not saved at all and targetNode is left
			// untouched.
			if (version == null)
				return null;
			switch (version)
			{
				case 1:
					// Only non-default values are written. With both flags false and NotFixed, no
					// attribute is added, so a fresh node gets no version and null is returned.
					if (IsFromSintralFunction)
						targetNode.SetAttributeValue("t0", IsFromSintralFunction);
					if (YcColorStateFixed != FixedType.NotFixed)
						targetNode.SetAttributeValue("t1", YcColorStateFixed);
					if (IsUsedByDesignColor)
						targetNode.SetAttributeValue("t2", IsUsedByDesignColor);
					if (targetNode.HasAttributes)
						targetNode.SetAttributeValue("v", version);
					break;
				default:
					throw new VersionNotFoundException($"{GetType().FullName}: {version}");
			}

			return targetNode.HasAttributes ? targetNode : null;
		}

		public bool Load(YElement node)
		{
			int? version = node.VersionAttribute();
			if (version == null)
			{
				FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
				return false;
			}

			switch (version)
			{
				case 1:
					for (var type = node.AttribIteratorXmlKindFirst(); type != XmlKind.None; type = node.AttribIteratorXmlKindNext())
					{
						switch (type) // Sortierung nach Häufigkeit.
						{
							case XmlKind.VersionAttribute: // Nothing to do.
								continue;
							case XmlKind.t0:
								if (!node.AttribIteratorValue(out isFromSintralFunction))
								{
									FileReportWriter.AddError(node.Name.LocalName, type, FileReport.ErrorType.InvalidValue);
									continue;
								}
								continue;
							case XmlKind.t1:
								// If the string is read but does not parse, Enum.TryParse sets the
								// field to the enum's default value before the error is reported.
								if (!node.AttribIteratorValue(out string ycCsFixed) || !Enum.TryParse(ycCsFixed, out ycColorStateFixed))
								{
									FileReportWriter.AddError(node.Name.LocalName, type, FileReport.ErrorType.InvalidValue);
									continue;
								}
								continue;
							case XmlKind.t2:
								if (!node.AttribIteratorValue(out isUsedByDesignColor))
								{
									FileReportWriter.AddError(node.Name.LocalName, type, FileReport.ErrorType.InvalidValue);
									continue;
								}
								continue;
						}
						// Reached only for attribute kinds that no case handles; they are reported
						// and skipped.
						FileReportWriter.AddWarning(node.Name.LocalName, type, FileReport.WarningType.ValueIgnored);
					}
					break;
				default:
					// Versions other than 1 fail without reading any attribute.
					FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported, false);
					return false;
			}
			return true;
		}
	}
}
