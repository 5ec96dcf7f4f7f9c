/*
 * Holds one mark of a shape mark table: its place on the shape line, kind, name, content, linked
 * knitting and pattern elements, alignment, offsets, z-order and mirroring. Each setter runs the
 * same steps: skip if unchanged, record an undo task with old and new value, store, mark the
 * parent modified, then raise TableItemChanged. Process replays such tasks through these setters,
 * and CopyTo and the clone go through them as well. Load writes the fields directly, so reading a
 * file records no tasks and raises no events. Save writes format version 7; Load reads versions 7
 * and 6.
 */
namespace Phx.Components.Data.PatternData.Tables
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Xml.Linq;
	using Phx.Components.Data.PatternData;
	using static Phx.Components.Data.PatternData.FileReport;
	using Phx.Components.Data.PatternData.KnittingElements;
	using Phx.Components.Data.PatternData.Shape;
	using Phx.Components.Infrastructure;

	/// <summary>Stellt ein Fadengebermarkierungselement eines Shapepatterns dar.</summary>
	[DebuggerDisplay("{Kind} ShapeMarkKind = {ShapeMarkKind} AbsPosAtShapeLine = {PositionAtShapeLine} OffsetInUnitAtShapeLine{OffsetInUnitAtShapeLine}")]
	internal class TableItemRefShapeMark : TableItemRefPositionInfoMarkBase, ITableItemRefShapeMark
	{
		#region Felder

		/// <summary>
		/// Backs the TableItemChanged event. The name passed in is built from the class and event
		/// names, giving "TableItemRefShapeMark.TableItemChanged".
		/// </summary>
		private readonly WeakEvent tableItemChangedEvent = new WeakEvent(nameof(TableItemRefShapeMark) + '.' + nameof(TableItemChanged));

		/// <summary>
		/// Stored as attribute m0 and always written by Save.
		/// </summary>
		private ShapeMarkLinePos positionAtShapeLine;

		/// <summary>
		/// Starts as Free, which is the kind Load version 6 checks before it converts alignments
		/// and offsets.
		/// </summary>
		private ShapeMarkKind shapeMarkKind = ShapeMarkKind.Free;

		/// <summary>
		/// Starts empty rather than null; Save writes it as p8 only when it is neither null nor
		/// empty.
		/// </summary>
		private string name = string.Empty;

		/// <summary>
		/// Stored as p2. Together with ShapeMarkKind.Free, the value PatternElement decides whether
		/// Load version 6 converts the p5 alignment and recomputes the stitch offset.
		/// </summary>
		private MarkContentKind markContentKind;

		/// <summary>Verweis auf ein Strickelement zur Berechnung des Fadenverbrauchs.</summary>
		private UnionKeKeyOrId knittingElement;

		/// <summary>
		/// Referenced pattern element, stored as p4 and only when not empty; its Key also selects
		/// the file that FindPatternElementDimension reads.
		/// </summary>
		private UnionKeyOrId patternElement;

		/// <summary>
		/// The default LeftBottom is also the value Save leaves out, so a file with no p5 attribute
		/// loads back as LeftBottom in version 7.
		/// </summary>
		private ShapeSideAnchor alignment = ShapeSideAnchor.LeftBottom;

		/// <summary>
		/// Offset in units on the shape line (m4); Save leaves it out when it equals
		/// Position&lt;double&gt;.Empty.
		/// </summary>
		private Position<double> offsetInUnitAtShapeLine;
		/// <summary>
		/// Offset in stitches (m7); Load version 6 can overwrite it after reading the attributes,
		/// using the pattern element size.
		/// </summary>
		private Position<int> offsetInStitchesAtShapeLine;
		/// <summary>
		/// Drawing order; Save writes it as p6 only when it is not 0.
		/// </summary>
		private int zIndex;
		/// <summary>
		/// Stored as p7 only when not the enum default.
		/// </summary>
		private MirrorKind mirrorKind;
		#endregion



		/// <summary>Initialisiert eine neue Instanz der <see cref="TableItemRefShapeMark" />-Klasse.</summary>
		/// <param name="modifyParent">Der Parent für das ändernde Tabellenelement.</param>
		public TableItemRefShapeMark(TableRefBase modifyParent) : base(modifyParent)
		{
		}


		/// <inheritdoc />
		public override ITableItemRefBase PhxCloneIntern()
		{
			// The clone starts without a parent table, so during the copy each
			// modifyParent?.SetModified call in the setters does nothing.
			TableItemRefShapeMark tableItemRefShapeMark = new TableItemRefShapeMark(null);
			// Passing true copies the key handled by the base class as well, so the clone carries
			// the same key as this item.
			this.CopyTo(tableItemRefShapeMark, true);
			return tableItemRefShapeMark;
		}

		/// <summary>
		/// Erzeugt eine neue Instanz des TablieItemRefShapeMark mit dem gleichen Inhalt wie die Instanz, die diese Operation ausführt.
		/// </summary>
		/// <returns>Eine neue Instanz des tablieItemRefShapeMark, die alle Werte enthält, die die Inhalte der Instanz hat, die diese Operation ausführt.</returns>
		public new ITableItemRefShapeMark PhxClone()
		{
			// The cast cannot fail because PhxCloneIntern always creates a TableItemRefShapeMark.
			return (ITableItemRefShapeMark)this.PhxCloneIntern();
		}

	#region Ereignisse

	/// <summary>Tritt ein, wenn es in der Tabelle zu einer Änderung kommt.</summary>
		public event EventHandler<EventArgs<TableItemRefShapeMarkProperties>> TableItemChanged
		{
			// Subscribers go into the WeakEvent instance, not into a compiler-made delegate field,
			// and are invoked by FireTableItemChangedEvent.
			add => this.tableItemChangedEvent.Add(value);
			remove => this.tableItemChangedEvent.Remove(value);
		}

#endregion

#region Eigenschaften

		
		/// <summary>Ruft die Art der Tabelle ab.</summary>
		public override TableKind Kind => TableKind.ShapeMark;
		/// <summary>
		/// Explicit interface view of the same parent as Table; a null parent yields null, and a
		/// parent of another table type makes the cast throw.
		/// </summary>
		ITableRefShapeMark ITableItemRefShapeMark.Table => (TableRefShapeMark)this.modifyParent;

		/// <summary>Ruft den Verweis auf das ändernde Parent ab.</summary>
		internal TableRefShapeMark Table => (TableRefShapeMark)this.modifyParent;

		/// <summary>Ruft die Art der Markierung ab oder legt diese fest.</summary>
		public ShapeMarkKind ShapeMarkKind
		{
			get => this.shapeMarkKind;

			set
			{
				// The equality check keeps repeated assignments of the same value from adding undo
				// tasks, setting the modified flag or firing events.
				if (this.shapeMarkKind != value)
				{
					// The task is recorded while the field still holds the old value, so it
					// carries both sides of the change for Process.
					this.AddTransactionTask(this.shapeMarkKind, value, TableItemRefShapeMarkProperties.ShapeMarkKind);
					this.shapeMarkKind = value;
					// The null-conditional call lets the setter work on items that have no parent
					// yet, such as a fresh clone.
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefShapeMarkProperties.ShapeMarkKind);
				}
			}
		}

		/// <summary>Ruft den Namen der Markierung ab oder legt diesen fest.</summary>
		public string Name
		{
			get => this.name;

			set
			{
				// Compares with ordinal string equality, so a change in case alone counts as a
				// change and is recorded.
				if (this.name != value)
				{
					this.AddTransactionTask(this.name, value, TableItemRefShapeMarkProperties.Name);
					this.name = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefShapeMarkProperties.Name);
				}
			}
		}


		/// <summary>Ruft die Position auf dem Umfang der Formenknitterei ab oder legt diese fest.</summary>
		public ShapeMarkLinePos PositionAtShapeLine
		{
			get => this.positionAtShapeLine;

			set
			{
				// ShapeMarkLinePos is an enum, so the comparison is a plain value comparison.
				if (this.positionAtShapeLine != value)
				{
					this.AddTransactionTask(this.positionAtShapeLine, value, TableItemRefShapeMarkProperties.PositionAtShapeLine);
					this.positionAtShapeLine = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefShapeMarkProperties.PositionAtShapeLine);
				}
			}
		}

		/// <summary>Ruft die Art des Markierungsinhalts ab oder legt diese fest.</summary>
		public MarkContentKind MarkContentKind
		{
			get => this.markContentKind;

			set
			{
				if (this.markContentKind != value)
				{
					this.AddTransactionTask(this.markContentKind, value, TableItemRefShapeMarkProperties.MarkContentKind);
					this.markContentKind = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefShapeMarkProperties.MarkContentKind);
				}
			}
		}

		/// <summary>Ruft den Verweis auf ein Strickelement zur Berechnung des Fadenverbrauchs ab.</summary>
		public UnionKeKeyOrId KnittingElement
		{
			get => this.knittingElement;

			set
			{
				// A change in the knitting element reference also updates the module usage,
				// besides the usual undo, modified and event steps.
				if (this.knittingElement != value)
				{
					this.AddTransactionTask(this.knittingElement, value, TableItemRefShapeMarkProperties.KnittingElement);
					// Called before the field is replaced, with old and new reference, so the
					// usage moves from the previous element to the new one.
					this.UpdateModuleUsed(this.knittingElement, value, this);
					this.knittingElement = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefShapeMarkProperties.KnittingElement);
				}
			}
		}


		/// <summary>Ruft die Art der Spiegelung der Musteransicht ab.</summary>
		public MirrorKind MirrorKind
		{
			get => this.mirrorKind;

			set
			{
				if (this.mirrorKind != value)
				{
					this.AddTransactionTask(this.mirrorKind, value, TableItemRefShapeMarkProperties.MirrorKind);
					this.mirrorKind = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefShapeMarkProperties.MirrorKind);
				}
			}
		}

		/// <summary>Ruft den dargestellten Musterelement ab oder legt diese fest.</summary>
		public UnionKeyOrId PatternElement
		{
			get => this.patternElement;

			set
			{
				if (this.patternElement != value)
				{
					this.AddTransactionTask(this.patternElement, value, TableItemRefShapeMarkProperties.PatternElement);
					// Only the keys of the old and new references are passed to the usage update,
					// so the Id part of UnionKeyOrId plays no role in it.
					this.UpdatePatternElementUsed(this.patternElement.Key, value.Key, this);
					this.patternElement = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefShapeMarkProperties.PatternElement);
				}
			}
		}

		/// <summary>
		/// Corner or side of the pattern element that sits on the mark position; Load version 7
		/// reads it from p5 as is, while version 6 maps the older center values to a side anchor
		/// plus a stitch offset.
		/// </summary>
		public ShapeSideAnchor Alignment
		{
			get => alignment;
			set
			{
				if (alignment != value)
				{
					AddTransactionTask(alignment, value, TableItemRefShapeMarkProperties.Alignment);
					alignment = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefShapeMarkProperties.Alignment);
				}
			}
		}
	
		/// <summary>Ruft den Versatz in Einheiten an der Generatorlinie ab oder legt diesen fest.</summary>
		public Position<double> OffsetInUnitAtShapeLine
		{
			get => this.offsetInUnitAtShapeLine;

			set
			{
				// Uses Equals instead of the inequality operator, unlike the other setters; the
				// effect is the same for a change check.
				if (!this.offsetInUnitAtShapeLine.Equals(value))
				{
					this.AddTransactionTask(this.offsetInUnitAtShapeLine, value, TableItemRefShapeMarkProperties.OffsetInUnitAtShapeLine);
					this.offsetInUnitAtShapeLine = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefShapeMarkProperties.OffsetInUnitAtShapeLine);
				}
			}
		}

		/// <summary>Ruft den Versatz in X-Stitches und Z-Rows an der Generatorlinie ab.</summary>
		public Position<int> OffsetInStitchesAtShapeLine
		{
			get => this.offsetInStitchesAtShapeLine;
			set
			{
				if (this.offsetInStitchesAtShapeLine != value)
				{
					this.AddTransactionTask(this.offsetInStitchesAtShapeLine, value, TableItemRefShapeMarkProperties.OffsetInStitchesAtShapeLine);
					this.offsetInStitchesAtShapeLine = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefShapeMarkProperties.OffsetInStitchesAtShapeLine);
				}
			}
		}

		/// <summary>
		/// Order of overlapping marks; 0 is the default and is not written by Save.
		/// </summary>
		public int ZIndex
		{
			get => zIndex;
			set
			{
				if (zIndex != value)
				{
					AddTransactionTask(zIndex, value, TableItemRefShapeMarkProperties.ZIndex);
					zIndex = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefShapeMarkProperties.ZIndex);
				}
			}
		}
#endregion

		/// <summary>Kopiert die Eigenschaftswerte in das angegebene Element.</summary>
		/// <param name="item">Das Zielelement.</param>
		/// <param name="withKey">
		///   <see langword="true" />, wenn der Schlüssel kopiert werden soll, andernfalls <see langword="false" />.</param>
		public override void CopyTo(ITableItemRefBase item, bool withKey)
		{
			// The cast throws InvalidCastException when the target is another kind of table item;
			// the typed overload then does the work.
			this.CopyTo((TableItemRefShapeMark)item, withKey);
		}

		/// <summary>Kopiert die Eigenschaftswerte in das angegebene Element.</summary>
		/// <param name="item">Das Zielelement.</param>
		/// <param name="withKey">
		///   <see langword="true" />, wenn der Schlüssel kopiert werden soll, andernfalls <see langword="false" />.</param>
		public void CopyTo(TableItemRefShapeMark item, bool withKey = false)
		{
			// The base class copies its own position data (and the key when withKey is true)
			// before the mark's own properties are set.
			base.CopyTo(item, withKey);
			// Every value goes through the target's setters, so the target records an undo task,
			// is marked modified and raises an event for each property that really changes.
			item.PositionAtShapeLine = this.positionAtShapeLine;
			item.ShapeMarkKind = this.shapeMarkKind;
			item.Name = this.name;
			item.KnittingElement = this.knittingElement;
			item.OffsetInUnitAtShapeLine = this.offsetInUnitAtShapeLine;
			item.OffsetInStitchesAtShapeLine = this.offsetInStitchesAtShapeLine;
			item.MarkContentKind = this.markContentKind;
			item.PatternElement = this.patternElement;
			item.Alignment = this.alignment;
			item.MirrorKind = this.mirrorKind;
			item.ZIndex = zIndex;
		}

		/// <summary>
		/// Copies the content-related settings plus the base class OriginPointAllSizes and the
		/// jacquard flag to another mark. The target keeps its own PositionAtShapeLine,
		/// ShapeMarkKind, Name and OffsetInUnitAtShapeLine, so a mark can take another mark's look
		/// without moving.
		/// </summary>
		public void CopyAttributesTo(ITableItemRefShapeMark targetItem)
		{
			targetItem.KnittingElement = knittingElement;
			targetItem.MarkContentKind = markContentKind;
			targetItem.PatternElement = patternElement;
			targetItem.Alignment = alignment;
			targetItem.MirrorKind = mirrorKind;
			targetItem.ZIndex = zIndex;

			targetItem.OriginPointAllSizes = OriginPointAllSizes;
			targetItem.IsPatternElementJacquardForYarnCalculation =
				IsPatternElementJacquardForYarnCalculation;
			targetItem.OffsetInStitchesAtShapeLine = offsetInStitchesAtShapeLine;
		}

#region Andere Ereignisse auslösen
		/// <summary>Löst für die eingegebene Eigenschaft das jeweilige Änderungsereignis der Tabelle aus.</summary>
		/// <param name="property">
		///   <see cref="TableItemRefBaseProperties" />.</param>
		protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
		{
			// Maps a base class property to the member of the mark enum with the same name;
			// Enum.Parse throws ArgumentException if no member of that name exists, so any new
			// base property also needs a matching member here.
			this.FireTableItemChangedEvent((TableItemRefShapeMarkProperties)Enum.Parse(typeof(TableItemRefShapeMarkProperties), property.ToString()));
		}

		/// <summary>Löst für die eingegebene Eigenschaft das jeweilige Änderungsereignis der Tabelle aus.</summary>
		/// <param name="property">
		///   <see cref="TableItemRefPositionInfoBaseProperties" />.</param>
		protected override void FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties property)
		{
			// Same name-based mapping for properties of the position-info base class.
			this.FireTableItemChangedEvent((TableItemRefShapeMarkProperties)Enum.Parse(typeof(TableItemRefShapeMarkProperties), property.ToString()));
		}

		/// <summary>Löst für die eingegebene Eigenschaft das jeweilige Änderungsereignis der Tabelle aus.</summary>
		/// <param name="property">
		///   <see cref="TableItemRefPositionInfoBaseProperties" />.</param>
		protected override void FireTableItemChangedEvent(TableItemRefPositionInfoMarkBaseProperties property)
		{
			// Same name-based mapping for properties of the mark base class.
			this.FireTableItemChangedEvent((TableItemRefShapeMarkProperties)Enum.Parse(typeof(TableItemRefShapeMarkProperties), property.ToString()));
		}

		/// <summary>Löst für die eingegebene Eigenschaft das jeweilige Änderungsereignis der Tabelle aus.</summary>
		/// <param name="property">
		///   <see cref="TableItemRefShapeMarkProperties" />.</param>
		private void FireTableItemChangedEvent(TableItemRefShapeMarkProperties property)
		{
			// Every change event of this item, whatever level of the hierarchy raised it, leaves
			// through this single call with a TableItemRefShapeMarkProperties value.
			this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefShapeMarkProperties>(property));
		}

#endregion

		/// <inheritdoc />
		public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			// The base class handles its own properties first; this method acts only when the
			// task's Property holds a value of the mark's own enum.
			base.Process(dataTaskRef, processType);
			if (dataTaskRef.Property is TableItemRefShapeMarkProperties property)
			{
				// Each case casts the task to the generic form that matches the property's type
				// (for example int for ZIndex); a task created with another type makes the cast
				// throw InvalidCastException.
				switch (property)
				{
					case TableItemRefShapeMarkProperties.ShapeMarkKind:
						// The value goes through the public setter, so the usual change check,
						// modified flag and event also apply when a task is processed.
						this.ShapeMarkKind = processType == ProcessType.Redo ? ((IDataTaskRef<ShapeMarkKind>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeMarkKind>)dataTaskRef).NewValue;
						break;

					case TableItemRefShapeMarkProperties.Name:
						this.Name = processType == ProcessType.Redo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
						break;

					case TableItemRefShapeMarkProperties.PositionAtShapeLine:
						this.PositionAtShapeLine = processType == ProcessType.Redo ? ((IDataTaskRef<ShapeMarkLinePos>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeMarkLinePos>)dataTaskRef).NewValue;
						break;

					case TableItemRefShapeMarkProperties.MarkContentKind:
						this.MarkContentKind = processType == ProcessType.Redo ? ((IDataTaskRef<MarkContentKind>)dataTaskRef).OldValue : ((IDataTaskRef<MarkContentKind>)dataTaskRef).NewValue;
						break;

					case TableItemRefShapeMarkProperties.KnittingElement:
						// Using the setter here also moves the module usage between the old and
						// the new knitting element.
						this.KnittingElement = processType == ProcessType.Redo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
						break;

					case TableItemRefShapeMarkProperties.PatternElement:
						// Using the setter here also moves the pattern element usage.
						this.PatternElement = processType == ProcessType.Redo ? ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).NewValue;
						break;
					case TableItemRefShapeMarkProperties.Alignment:
						Alignment = processType == ProcessType.Redo ? ((IDataTaskRef<ShapeSideAnchor>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeSideAnchor>)dataTaskRef).NewValue;
						break;
					case TableItemRefShapeMarkProperties.OffsetInUnitAtShapeLine:
						OffsetInUnitAtShapeLine = processType == ProcessType.Redo
							? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue
							: ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue;
						break;
					case TableItemRefShapeMarkProperties.OffsetInStitchesAtShapeLine:
						OffsetInStitchesAtShapeLine = processType == ProcessType.Redo
							? ((IDataTaskRef<Position<int>>)dataTaskRef).OldValue
							: ((IDataTaskRef<Position<int>>)dataTaskRef).NewValue;
						break;
					case TableItemRefShapeMarkProperties.ZIndex:
						ZIndex = processType == ProcessType.Redo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
						break;
					case TableItemRefShapeMarkProperties.MirrorKind:
						this.MirrorKind = processType == ProcessType.Redo ? ((IDataTaskRef<MirrorKind>)dataTaskRef).OldValue : ((IDataTaskRef<MirrorKind>)dataTaskRef).NewValue;
						break;

					default:
						// Reached by any enum value without a case above, so a new mark property
						// needs a case here as well as in the setters.
						throw new ArgumentOutOfRangeException();
				}
			}
		}

#region Laden und Speichern / Load and Save
		/// <summary>Speichert alle notwendigen Datensegmente in das eingegebene XML-Element und gibt dieses zurück.</summary>
		/// <param name="schema">
		///   <see cref="StorageSchema" />.
		/// </param>
		/// <param name="targetNode">Der Objektknoten, dem die Elementdaten hinzugefügt werden.</param>
		/// <returns>Das von der Instanz zuvor gesetzte Element <see cref="!:targetNode" />.</returns>
		public override YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// The schema gives the version to write for this dataset; -1 means the dataset is not
			// written at all.
			int version = schema[StorageDataIdentifier.dataset018];
			if (version == -1)
			{
				return null; // ignore complete dataset
			}

			switch (version)
			{
				case 7:
					// m0, m1 and p2 are always written; the attributes after them are written only
					// when they differ from their default, and Load then keeps the field's
					// starting value for any that are missing.
					targetNode.SetAttributeValue("m0", this.positionAtShapeLine);
					targetNode.SetAttributeValue("m1", this.shapeMarkKind);
					targetNode.SetAttributeValue("p2", this.markContentKind);
					// Skipping the empty offset keeps files small; a missing m4 loads back as the
					// field's default value.
					if (this.offsetInUnitAtShapeLine != Position<double>.Empty)
					{
						targetNode.SetAttributeValue("m4", this.offsetInUnitAtShapeLine);
					}
					if (this.offsetInStitchesAtShapeLine != Position<int>.Empty)
					{
						targetNode.SetAttributeValue("m7", this.offsetInStitchesAtShapeLine);
					}
					if (!this.patternElement.IsEmpty)
					{
						targetNode.SetAttributeValue("p4", this.patternElement);
					}
					// LeftBottom is left out because it is the field's starting value, so Load
					// version 7 gets the same alignment back without the attribute.
					if (this.alignment != ShapeSideAnchor.LeftBottom)
					{
						targetNode.SetAttributeValue("p5", this.alignment);
					}
					if (this.zIndex != default)
					{
						targetNode.SetAttributeValue("p6", this.zIndex);
					}
					if (this.mirrorKind != default)
					{
						targetNode.SetAttributeValue("p7", this.mirrorKind);
					}
					if (!string.IsNullOrEmpty(this.name))
					{
						targetNode.SetAttributeValue("p8", this.name);
					}
					if (!this.knittingElement.IsEmpty)
					{
						targetNode.SetAttributeValue("m9", this.knittingElement);
					}
					// The base class data goes into a child element named pim, which Load hands
					// back to base.Load.
					targetNode.Add(base.Save(schema, new YElement("pim")));
					// The version attribute is what Load reads through VersionAttribute to choose
					// how to parse.
					targetNode.SetAttributeValue("v", version);
					break;

				default:
					// Only version 7 can be written; any other value from the schema stops the
					// save with an exception.
					throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
			}

			// Returns null when neither attributes nor child elements were written, so the caller
			// can leave out an empty node.
			return !targetNode.HasAttributes && (!targetNode.HasElements) ? null : targetNode;
		}

		/// <summary>Lädt die entsprechenden Datensegmente aus dem eingegebenen XML-Element.</summary>
		/// <param name="node">Der Objektknoten, von dem die Elementdaten geladen werden.</param>
		/// <returns>true im Erfolgsfall, false im Fehlerfall.</returns>
		public override bool Load(YElement node)
		{
			// Version 7 is the current layout; version 6 is converted while it is read, and any
			// other version is reported as unsupported.
			int version = node.VersionAttribute();
			switch (version)
			{
				case 6:
					// Version 6 files start from LeftTop instead of the field's LeftBottom
					// default, so a version 6 mark without a usable p5 attribute ends up anchored
					// LeftTop.
					alignment = ShapeSideAnchor.LeftTop;

					// Record whether the old p5 value centered the element horizontally or
					// vertically; after all attributes are read they turn into a negative stitch
					// offset of half the pattern element size.
					bool centerXConverted = false;
					bool centerZConverted = false;
					foreach (XmlKind xmlKindAttrib in node.AttribIteratorXmlKindFirstToLast())
					{
						switch (xmlKindAttrib)
						{
							case XmlKind.m0:
								string attributeValueAtShapeLine;
								// When reading fails before parsing, the field keeps its value;
								// when Enum.TryParse fails, it sets the field to the enum default.
								// In both cases an error is added to the file report and loading
								// goes on.
								if (!node.AttribIteratorValue(out attributeValueAtShapeLine)
									|| !Enum.TryParse(attributeValueAtShapeLine, out this.positionAtShapeLine))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}

								break;
							case XmlKind.m1:
								string attributeValueShapeMarkKind;
								if (!node.AttribIteratorValue(out attributeValueShapeMarkKind)
									|| !Enum.TryParse(attributeValueShapeMarkKind, out this.shapeMarkKind))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}

								break;
							case XmlKind.m2:
								if (shapeMarkKind == ShapeMarkKind.Free && false /* markContentKind == MarkContentKind.Character: other version, MarkContentKind holds no Character */)
								{
									string attributeValueAlignment;
									if (!node.AttribIteratorValue(out attributeValueAlignment)
									    || !Enum.TryParse(attributeValueAlignment, out ShapeSide shapeSide))
									{
										FileReportWriter.AddError(
											node.Name.LocalName,
											xmlKindAttrib,
											FileReport.ErrorType.InvalidValue,
											false);
									}
									else
									{
										Alignment = ShapeSideAnchor.LeftBottom;
									}
								}
								break;
							case XmlKind.m4:
								string attributeOffsetInUnit;
								if (!node.AttribIteratorValue(out attributeOffsetInUnit)
									|| !Position<double>.TryParse(attributeOffsetInUnit, out this.offsetInUnitAtShapeLine))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.m7:
								string attributeOffsetInStitches;
								if (!node.AttribIteratorValue(out attributeOffsetInStitches)
								    || !Position<int>.TryParse(attributeOffsetInStitches, out this.offsetInStitchesAtShapeLine))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.p2:
								string attributeMarkContentKind;
								if (!node.AttribIteratorValue(out attributeMarkContentKind)
									|| !Enum.TryParse(attributeMarkContentKind, out this.markContentKind))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.p4:
								string attributeValuePatternElementId;
								if (!node.AttribIteratorValue(out attributeValuePatternElementId)
									|| !UnionKeyOrId.TryParse(attributeValuePatternElementId, out this.patternElement))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.p5:
								// The conversion depends on the m1 and p2 values already read at
								// this point in the attribute loop; for other kinds of mark, p5 is
								// ignored in version 6.
								if (shapeMarkKind == ShapeMarkKind.Free
									&& markContentKind == MarkContentKind.PatternElement)
								{
									if (node.AttribIteratorValue(out string attributeAlignment))
									{
										switch (attributeAlignment)
										{
											// Center values are split into a side anchor plus a
											// flag. For example, CenterCenter sets both flags and
											// anchors LeftBottom; with a 10 × 7 element it later
											// gives the offset (-5, -3).
											case "CenterBottom":
												centerXConverted = true;
												alignment = ShapeSideAnchor.LeftBottom;
												break;
											case "CenterCenter":
												centerXConverted = true;
												centerZConverted = true;
												alignment = ShapeSideAnchor.LeftBottom;
												break;
											// Top center becomes LeftTop with a horizontal shift
											// only, keeping the top edge on the mark.
											case "CenterTop":
												centerXConverted = true;
												alignment = ShapeSideAnchor.LeftTop;
												break;
											case "LeftCenter":
												centerZConverted = true;
												alignment = ShapeSideAnchor.LeftBottom;
												break;
											// Right center becomes RightBottom with a vertical
											// shift only.
											case "RightCenter":
												centerZConverted = true;
												alignment = ShapeSideAnchor.RightBottom;
												break;
											default:
												// Any other text must name a ShapeSideAnchor member
												// directly; if it does not, an error is added and
												// Enum.TryParse leaves the alignment at its enum
												// default.
												if (!Enum.TryParse(attributeAlignment, out alignment))
												{
													FileReportWriter.AddError(
														node.Name.LocalName,
														xmlKindAttrib,
														FileReport.ErrorType.InvalidValue,
														false);
												}
												break;
										}
									}
								}
								break;
							case XmlKind.p6:
								if (!node.AttribIteratorValue(out zIndex))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.p9:
								// In version 6 the name is read from p9; version 7 reads it from
								// p8.
								if (!node.AttribIteratorValue(out name))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										node.AttribIteratorName,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.m9:
								string attributeValueKnittingElement;
								if (!node.AttribIteratorValue(out attributeValueKnittingElement)
									|| !UnionKeKeyOrId.TryParse(attributeValueKnittingElement, out this.knittingElement))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
						}
					}

					// Child elements are read after all attributes; the pim element carries the
					// base class data.
					foreach ((XmlKind elementKind, YElement element) in node.ElementIteratorXmlKindFirstToLast())
					{
						switch (elementKind)
						{
							case XmlKind.pim:
								// A failing base load stops this load at once and returns false,
								// so the attributes already read stay in place while the rest is
								// skipped.
								if (!base.Load(element))
								{
									return false;
								}

								break;

							default:
								// Unknown child elements are only reported as ignored and do not
								// fail the load.
								FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					// Only free marks that show a pattern element get their stitch offset
					// recomputed; this overwrites any m7 value read above.
					if ((shapeMarkKind == ShapeMarkKind.Free)
						&& (markContentKind == MarkContentKind.PatternElement))
					{
						// With no pattern element, or when p5 was not one of the center values,
						// the converted offset is empty.
						if (patternElement.IsEmpty || ((!centerXConverted) && (!centerZConverted)))
						{
							offsetInStitchesAtShapeLine = Position<int>.Empty;
						}
						else if (patternElement.Key.Key != 0)
						{
							Dimension<int> size = this.FindPatternElementDimension(patternElement.Key);
							// Integer division rounds toward zero, so an odd width of 7 gives -3,
							// not -3.5.
							int offsetInStitchesAtShapeLineX = centerXConverted ? -( size.Width / 2) : 0;
							int offsetInStitchesAtShapeLineZ = centerZConverted ? -(size.Height / 2) : 0;

							offsetInStitchesAtShapeLine = new Position<int>(offsetInStitchesAtShapeLineX, offsetInStitchesAtShapeLineZ);
						}
						else
						{
							offsetInStitchesAtShapeLine = Position<int>.Empty;
						}
					}

					if (shapeMarkKind == ShapeMarkKind.Free && false /* markContentKind == MarkContentKind.Character: other version, MarkContentKind holds no Character */)
					{
						if (knittingElement.IsEmpty)
						{
							offsetInStitchesAtShapeLine = Position<int>.Empty;
						}
						else
						{
							const int xOffsetNonSpiegel = -1;
							const int xOffsetSpiegel = 1;
							if (!node.Attributes().Any(n => n.Name.LocalName == "m2"))
							{
								Alignment = ShapeSideAnchor.RightBottom; //force  right aligmednet
							}
							int offsetX = 0;
							if ((AbsolutePositionInStitches.X < -1) && Alignment == ShapeSideAnchor.RightBottom)
							{
								offsetX = xOffsetSpiegel;
							}
							if ((AbsolutePositionInStitches.X >= -1) && Alignment == ShapeSideAnchor.LeftBottom)
							{
								offsetX = xOffsetNonSpiegel;
							}
							offsetInStitchesAtShapeLine = new Position<int>(offsetX, -1);
						}
					}
					break;
				case 7:
					// Version 7 stores every value directly, so no conversion step follows the
					// attribute loop.
					foreach (XmlKind xmlKindAttrib in node.AttribIteratorXmlKindFirstToLast())
					{
						switch (xmlKindAttrib)
						{
							// These attributes are passed over without a warning: v is the version
							// already read, and m2, m3 and p1 are not loaded in version 7.
							case XmlKind.v:
							case XmlKind.m2:
							case XmlKind.m3:
							case XmlKind.p1:
								continue;

							case XmlKind.m0:

								string attributeValueAtShapeLine;
								if (!node.AttribIteratorValue(out attributeValueAtShapeLine)
									|| !Enum.TryParse(attributeValueAtShapeLine, out this.positionAtShapeLine))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}

								break;
							case XmlKind.m1:
								string attributeValueShapeMarkKind;
								if (!node.AttribIteratorValue(out attributeValueShapeMarkKind)
									|| !Enum.TryParse(attributeValueShapeMarkKind, out this.shapeMarkKind))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;

							case XmlKind.m4:
								string attributeOffsetInUnit;
								if (!node.AttribIteratorValue(out attributeOffsetInUnit)
									|| !Position<double>.TryParse(attributeOffsetInUnit, out this.offsetInUnitAtShapeLine))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.m7:
								string attributeOffsetInStitches;
								if (!node.AttribIteratorValue(out attributeOffsetInStitches)
								    || !Position<int>.TryParse(attributeOffsetInStitches, out this.offsetInStitchesAtShapeLine))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.p2:
								string attributeMarkContentKind;
								if (!node.AttribIteratorValue(out attributeMarkContentKind)
									|| !Enum.TryParse(attributeMarkContentKind, out this.markContentKind))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.p4:
								string attributeValuePatternElementId;
								if (!node.AttribIteratorValue(out attributeValuePatternElementId)
									|| !UnionKeyOrId.TryParse(attributeValuePatternElementId, out this.patternElement))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							// Unlike version 6, p5 is parsed as a ShapeSideAnchor name for every
							// kind of mark, without any center conversion.
							case XmlKind.p5:
								string attributeAlignment;
								if (!node.AttribIteratorValue(out attributeAlignment)
									|| !Enum.TryParse(attributeAlignment, out this.alignment))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.p6:
								if (!node.AttribIteratorValue(out zIndex))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.p7:
								string attributeSpiegelungAusfuehren;
								if (!node.AttribIteratorValue(out attributeSpiegelungAusfuehren)
									|| !Enum.TryParse(attributeSpiegelungAusfuehren, out this.mirrorKind))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.p8:
								if (!node.AttribIteratorValue(out name))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										node.AttribIteratorName,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;
							case XmlKind.m9:
								string attributeValueKnittingElement;
								if (!node.AttribIteratorValue(out attributeValueKnittingElement)
									|| !UnionKeKeyOrId.TryParse(attributeValueKnittingElement, out this.knittingElement))
								{
									FileReportWriter.AddError(
										node.Name.LocalName,
										xmlKindAttrib,
										FileReport.ErrorType.InvalidValue,
										false);
								}
								break;

							default:
								// Attributes not listed above are reported as ignored, so unknown
								// data does not stop the load.
								FileReportWriter.AddWarning(node.Name.LocalName, xmlKindAttrib, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					foreach ((XmlKind elementKind, YElement element) in node.ElementIteratorXmlKindFirstToLast())
					{
						switch (elementKind)
						{
							case XmlKind.pim:
								if (!base.Load(element))
								{
									return false;
								}

								break;

							default:
								FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
								break;
						}
					}
					break;

				default:
					// An unsupported version is reported to the file report and none of the node's
					// data is read.
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
					break;
			}

			// Reached after every version case, including the unsupported one; only a failing
			// base.Load returns false.
			return true;
		}

		/// <summary>
		/// Reads a pattern element's width in needles and height in rows from its own data file.
		/// The file is expected in the directory of the path the file report holds for the current
		/// load, named PatternElementData_ followed by the key; with no path, or when loading the
		/// element fails, Dimension&lt;int&gt;.Empty is returned.
		/// </summary>
		private Dimension<int> FindPatternElementDimension(Key16 patternElementKey)
		{
			string path = FileReportWriter.CurrentLoadingWorkingDirForGKS2_3;
			if (!string.IsNullOrEmpty(path))
			{
				string dirPath = Path.GetDirectoryName(path);
				PatternElementData pe = new PatternElementData();
				// The path is built with a backslash separator and the key's string form, so the
				// file has to follow exactly this naming.
				YDocument doc = YDocument.Load($"{dirPath}\\PatternElementData_{patternElementKey}.xml");
				if (pe.Load(doc.Root))
				{
					// Width is the number of needles and height the number of rows, matching the
					// X-stitch and Z-row axes of the stitch offset.
					return new Dimension<int>(pe.StateData.NrOfNeedles, pe.StateData.NrOfRows);
				}
			}
			return Dimension<int>.Empty;
		}


#endregion
	}
}
