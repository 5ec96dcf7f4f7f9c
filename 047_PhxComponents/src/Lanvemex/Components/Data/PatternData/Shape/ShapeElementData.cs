/*
 * Holds the editable settings of one shape element inside a single shape: stepping widths and
 * heights, mirroring, z-order, visibility, locking, a name, the keys of the shape lines that draw
 * it, and four sub-objects for anchors, fill options, stepping text positions and stepping preset.
 * The property setters share one path: skip if the value is unchanged, record the old and new
 * value with the transaction manager, store it, in most cases publish a
 * ShapeElementChangedMessage, mark the owning single shape modified and raise Changed. Process
 * replays those records for undo and redo through the same setters. CopyTo, CopyForDuplicate and
 * PasteForDuplicate clone an element together with its shape lines and marks into the owning
 * tables, renumbering lines when keys collide. Save and Load map the fields to short attributes
 * and child elements, and Load writes the fields directly, so it neither records transactions nor
 * raises events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// In the debugger the element shows the numeric part of its key and its type, read from the
/// backing field.
/// </summary>
[DebuggerDisplay("ShapeElement Key = {Key.Key}, Type = {shapeElementType}")]
internal class ShapeElementData : IShapeElementData, IDataContractRef, IDataContract, IModifyEnqueue
{
	#region Konstruktoren

	/// <param name="mySingleShape">Das Bekleidungsteil</param>
		public ShapeElementData([JetBrains.Annotations.NotNull] SingleShapeData mySingleShape)
		{
			// The owning single shape is the route for SetModified, usage updates, the line and
			// mark tables and grading lookups. Many members dereference it without a null check,
			// while the property setters use ?. and so still store the value and raise Changed
			// when it is null.
			this.singleShape = mySingleShape;

			// Each sub-object gets this element as its owner. They are created once here and the
			// fields are readonly, which lets CopyTo copy into the target's existing instances
			// instead of replacing them.
			this.fillOptionsRef = new ShapeElementFillOptionsRef(this);
			this.anchorRef = new ShapeElementAnchorRef(this);
			this.steppingPresetRef = new SteppingPresetRef(this);
			this.steppingTextPositionsRef = new SteppingTextPositionsRef(this);
		}

	#endregion

	#region Daten

	/// <summary>
	/// Save writes the four sub-objects as children n0 to n3, and Load fills them in place.
	/// </summary>
	private readonly SteppingPresetRef steppingPresetRef;

	private readonly ShapeElementAnchorRef anchorRef;
	private readonly ShapeElementFillOptionsRef fillOptionsRef;
	private readonly SteppingTextPositionsRef steppingTextPositionsRef;

	/// <summary>
	/// Holds the Changed subscribers. The event accessors forward to it, and FireChangedEvent
	/// raises it with the property that changed.
	/// </summary>
	private readonly WeakEvent changedEvent = new WeakEvent();

	/// <summary>
	/// Not readonly, because the internal SingleShape setter can point the element at another
	/// single shape.
	/// </summary>
	private SingleShapeData singleShape;

	/// <summary>
	/// CreateShapeElementKey searches for a value that no other element of the single shape uses.
	/// CopyTo gives a clone this same key.
	/// </summary>
	private Key16 key;
	/// <summary>
	/// Unlike most fields, this is written on every version-3 save, not only when it differs from
	/// its initial value.
	/// </summary>
	private ShapeElementType shapeElementType;

	/// <summary>
	/// Saved as p2 and p3 only when true. When the attribute is absent, Load leaves these at their
	/// current value.
	/// </summary>
	private bool isClockwiseTurningForLeftLines;
	private bool isClockwiseTurningForRightLines;

	/// <summary>
	/// Saved as k6 and k7 only when non-zero.
	/// </summary>
	private int stepWidthNarrowing;
	private int stepWidthWidening;

	private bool isStepHeightEvenNarrowing;
	private bool isStepHeightEvenWidening;

	private bool isCurveBindOffAllowed;

	private int minStepHeightNarrowing;
	private int minStepHeightWidening;

	private int ribWidth;

	/// <summary>
	/// Saved as m6 and m8 only when non-zero.
	/// </summary>
	private int zIndex;
	private int zIndexFadeOut;

	private bool isLocked;

	/// <summary>
	/// Written as m7 on every version-3 save.
	/// </summary>
	private ShapeElementReferencePosition startHeightSteppingCalculation;

	/// <summary>
	/// The initial value 2 has to match the "!= 2" test in Save, which leaves out p0 at this value.
	/// Load relies on the field still holding 2 when that attribute is absent.
	/// </summary>
	private ushort startRowHeightFactor = 2;
	/// <summary>
	/// The factor setter keeps this below StartRowHeightFactor by lowering it to the factor minus
	/// one when needed.
	/// </summary>
	private ushort startRowHeightFactorOffset;

	private Key16 originGradingPointKey;

	/// <summary>
	/// Starts empty rather than null. Save writes p8 only for a non-empty name.
	/// </summary>
	private string name = string.Empty;

	/// <summary>
	/// These initial values are the ones Save skips, so an element saved with them reloads to the
	/// same state.
	/// </summary>
	private MirrorKind geometryMirrorType = MirrorKind.NotMirrored;
	private MirrorKind attributesMirrorType = MirrorKind.NotMirrored;
	private ShapeSteppingDirection lineMirrorDirection = ShapeSteppingDirection.ToRight;

	/// <summary>
	/// Initial value true, so Save writes m9 and p6 only when these are false.
	/// </summary>
	private bool isRasteringEnabled = true;

	private bool isVisible = true;

	/// <summary>
	/// Order matters: ShapeLinesRef yields lines in this order, and PasteForDuplicate appends
	/// renumbered keys after the ones it keeps. The ShapeLineKeys setter replaces the whole list,
	/// while Load version 2 appends to it.
	/// </summary>
	private List<Key16> shapeLineKeys = new List<Key16>();

	#endregion

	/// <summary>
	/// Builds a detached duplicate of this element and its shape lines for PasteForDuplicate. The
	/// element copy comes from CopyTo, so it has the same key and the same line keys. Each line
	/// found in the line table is copied into a table-less TableItemRefShapeLine; keys with no line
	/// in the table are skipped but stay in the copy's key list. Marks are handled differently:
	/// every mark found in the mark table is cloned under a fresh key and added to that table at
	/// once, so the table grows even if the duplicate is never pasted.
	/// </summary>
	public (IShapeElementData, ITableItemRefShapeLine[]) CopyForDuplicate()
	{
		// The copy shares the owning single shape but is not registered with it here;
		// PasteForDuplicate does that.
		var shapeElement = new ShapeElementData(this.singleShape);
		this.CopyTo(shapeElement);
		var shapeMarkTable = this.singleShape.TableShapeMark;
		var shapeLineTable = this.singleShape.TableShapeLine;
		var shapeLines = new List<ITableItemRefShapeLine>();
		foreach (var shapeLineKey in shapeElement.ShapeLineKeys)
		{
			if (!shapeLineTable.TryGetValue(shapeLineKey, out var shapeLine))
			{
				continue;
			}
			// Created with a null owner, so the line copy belongs to no table until
			// PasteForDuplicate adds it.
			var tmpShapeLine = new TableItemRefShapeLine(null);
			shapeLine.CopyTo(tmpShapeLine, true);

			// The test runs on the copy, but the loop reads the original line's mark keys. The
			// copy's list is then replaced by the new keys.
			if (tmpShapeLine.ShapeMarkKeys.Length != 0)
			{
				var tmpShapeMarkKeys = new List<Key16>();
				foreach (var shapeMarkKey in shapeLine.ShapeMarkKeys)
				{
					if (!shapeMarkTable.TryGetValue(shapeMarkKey, out var tmpShapeMark))
					{
						// A mark key with no entry in the mark table is dropped from the
						// duplicate's list.
						continue;
					}
					var shapeMark = new TableItemRefShapeMark(null);
					// Copied with false and then given the table's next free key, so the
					// duplicated line points at its own marks instead of sharing them. Each mark
					// is added before the next GetNextFreeKey call, so that call sees the key as
					// already taken.
					tmpShapeMark.CopyTo(shapeMark, false);
					shapeMark.Key = shapeMarkTable.GetNextFreeKey();
					tmpShapeMarkKeys.Add(shapeMark.Key);
					shapeMarkTable.Add(shapeMark);
				}
				tmpShapeLine.ShapeMarkKeys = tmpShapeMarkKeys.ToArray();
			}
			shapeLines.Add(tmpShapeLine);
		}
		return (shapeElement, shapeLines.ToArray());
	}

	/// <define name="Changed">Die Elementdaten wurden geändert.</define>
	public event EventHandler<EventArgs<ShapeElementProperties>> Changed
	{
		add => this.changedEvent.Add(value);
		remove => this.changedEvent.Remove(value);
	}

	/// <summary>
	/// The interface view and the internal property return the same single shape.
	/// </summary>
	ISingleShapeData IShapeElementData.SingleShape => this.singleShape;

	/// <value>Das Hüllenschnitt.</value>
	[JetBrains.Annotations.NotNull]
	internal SingleShapeData SingleShape
	{
		// The setter changes only this reference. It neither updates any table nor registers the
		// element with the new single shape.
		get => this.singleShape;
		set => this.singleShape = value;
	}

	PatternProject.IPatternProjectData IShapeElementData.PatternProject => this.singleShape.PatternProject;

	/// <value>Das Schnittteil.</value>
	[JetBrains.Annotations.NotNull]
	internal PatternProject.PatternProjectData PatternProject => this.singleShape.PatternProject;

	/// <summary>
	/// Forwards straight to the owning single shape, which must be set here, unlike in the property
	/// setters.
	/// </summary>
	public void SetModified()
	{
		this.singleShape.SetModified();
	}

	/// <summary>
	/// The Update*Used methods keep no usage data on the element. Each one passes the old value,
	/// the new value and the source unchanged to the single shape.
	/// </summary>
	public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
	{
		this.singleShape.UpdateModuleUsed(oldValue, newValue, source);
	}

	public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
	{
		this.singleShape.UpdateColorArrangementUsed(oldValue, newValue, source);
	}

	public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
	{
		this.singleShape.UpdateModuleArrangementUsed(oldValue, newValue, source);
	}

	public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
	{
		this.singleShape.UpdatePatternElementUsed(oldValue, newValue, source);
	}

	public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
	{
		this.singleShape.UpdateYarnElementUsed(oldValue, newValue, source);
	}

	public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
	{
		this.singleShape.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
	}

	/// <value>Der Schlüssel des Hüllenelements.</value>
	public Key16 Key
	{
		get => this.key;
		set
		{
			// Compares with Equals on the whole Key16, unlike OriginGradingPointKey, which
			// compares only the numeric part. An unchanged value returns before anything is
			// recorded, so setting the same value twice gives one transaction task and one event.
			if (this.key.Equals(value))
				return;

			// The task has to be recorded before the field changes, because it captures the old
			// value that Process restores on undo.
			this.AddTransactionTask(this.key, value, ShapeElementProperties.Key);
			this.key = value;

			// Not every setter publishes a message: Name, the two turning flags,
			// AttributesMirrorType, IsVisible, IsLocked, OriginGradingPointKey and ShapeLineKeys
			// only mark the shape modified and raise Changed.
			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.Key);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.Key);
		}
	}

	/// <value>Der Name des Hüllenelements.</value>
	public string Name
	{
		get => this.name;
		set
		{
			// Uses ordinal string equality, so null and an empty string count as different values.
			if (this.name == value)
				return;

			this.AddTransactionTask(this.name, value, ShapeElementProperties.Name);
			this.name = value;

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.Name);
		}
	}

	/// <value>Die Art des Hüllenelements.</value>
	public ShapeElementType ShapeElementType
	{
		get => this.shapeElementType;
		set
		{
			if (this.shapeElementType == value)
				return;
			// The single shape's base element keeps its type: any change requested on it returns
			// here with no transaction, message or event. For the same reason, CopyTo and undo
			// leave the base element's type untouched.
			if (this.singleShape.BaseShapeElement == this && true /* value != ShapeElementType.NotDefined: other version */ && true /* ApplicationSettings.ApplicationKind != ApplicationKind.PatternEdit: other version, no such member here */)
				return;

			this.AddTransactionTask(this.shapeElementType, value, ShapeElementProperties.ShapeElementType);
			this.shapeElementType = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.ShapeElementType);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.ShapeElementType);
		}
	}

	/// <value>Gibt an, ob sich die einlaufende Kante bzw. die Fadeout-Kante erweitert.</value>
	public bool IsIncreasing => !(false /* this.ShapeElementType == ShapeElementType.NarrowingLines: other version */
		|| false /* this.ShapeElementType == ShapeElementType.NarrowingLinesFadeOut: other version */
		|| false /* this.ShapeElementType == ShapeElementType.YarnUsageMirrorLines: other version */
		|| false /* this.ShapeElementType == ShapeElementType.YarnUsageMirrorLinesFadeOut: other version */);

	/// <value>Gibt an, ob sich die einlaufende Kante bzw. die Fadeout-Kante rechts herum dreht.</value>
	public bool IsClockwiseTurningForLeftLines
	{
		get => this.isClockwiseTurningForLeftLines;
		set
		{
			if (this.isClockwiseTurningForLeftLines == value)
				return;

			this.AddTransactionTask(this.isClockwiseTurningForLeftLines, value, ShapeElementProperties.IsClockwiseTurningForLeftLines);
			this.isClockwiseTurningForLeftLines = value;

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.IsClockwiseTurningForLeftLines);
		}
	}

	/// <value>Gibt an, ob sich die einlaufende Kante bzw. die Fadeout-Kante rechts herum dreht.</value>
	public bool IsClockwiseTurningForRightLines
	{
		get => this.isClockwiseTurningForRightLines;
		set
		{
			if (this.isClockwiseTurningForRightLines == value)
				return;

			this.AddTransactionTask(this.isClockwiseTurningForRightLines, value, ShapeElementProperties.IsClockwiseTurningForRightLines);
			this.isClockwiseTurningForRightLines = value;

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.IsClockwiseTurningForRightLines);
		}
	}

	/// <value>Gibt an, ob die Geometrie des Hüllenelements gespiegelt wird.</value>
	public MirrorKind GeometryMirrorType
	{
		get => this.geometryMirrorType;
		set
		{
			if (this.geometryMirrorType == value)
				return;

			this.AddTransactionTask(this.geometryMirrorType, value, ShapeElementProperties.GeometryMirrorType);
			this.geometryMirrorType = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.MirrorType);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.GeometryMirrorType);
		}
	}

	/// <value>Gibt an, ob die Attribute (Halb/Voll, Nadelkreise, Attribut...) des Hüllenelements gespiegelt werden.</value>
	public MirrorKind AttributesMirrorType
	{
		get => this.attributesMirrorType;
		set
		{
			if (this.attributesMirrorType == value)
				return;

			this.AddTransactionTask(this.attributesMirrorType, value, ShapeElementProperties.AttributesMirrorType);
			this.attributesMirrorType = value;

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.AttributesMirrorType);
		}
	}

	/// <value>Die Richtung in die die Linien des Hüllenelements gespiegelt werden.</value>
	public ShapeSteppingDirection LineMirrorDirection
	{
		get => this.lineMirrorDirection;
		set
		{
			if (this.lineMirrorDirection == value)
				return;

			this.AddTransactionTask(this.lineMirrorDirection, value, ShapeElementProperties.LineMirrorDirection);
			this.lineMirrorDirection = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.LineMirrorDirection);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.LineMirrorDirection);
		}
	}

	/// <value>Die Referenz auf die Stecken-Vorlage welche Elemente erstellt werden.</value>
    public ISteppingPresetRef SteppingPreset => this.steppingPresetRef;

	/// <value>Der Wert um den die Steppung breiter wird.</value>
	public int StepWidthNarrowing
	{
		get => this.stepWidthNarrowing;
		set
		{
			if (this.stepWidthNarrowing == value)
				return;

			this.AddTransactionTask(this.stepWidthNarrowing, value, ShapeElementProperties.StepWidthNarrowing);
			this.stepWidthNarrowing = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.StepWidthNarrowing);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.StepWidthNarrowing);
		}
	}

	/// <value>Der Wert um den die Steppung schmaler wird.</value>
	public int StepWidthWidening
	{
		get => this.stepWidthWidening;
		set
		{
			if (this.stepWidthWidening == value)
				return;

			this.AddTransactionTask(this.stepWidthWidening, value, ShapeElementProperties.StepWidthWidening);
			this.stepWidthWidening = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.StepWidthWidening);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.StepWidthWidening);
		}
	}

	/// <value>Gibt an, ob die Steppungshöhe beim erweiterten gleich bleibt.</value>
	public bool IsStepHeightEvenNarrowing
	{
		get => this.isStepHeightEvenNarrowing;
		set
		{
			if (this.isStepHeightEvenNarrowing == value)
				return;

			this.AddTransactionTask(this.isStepHeightEvenNarrowing, value, ShapeElementProperties.IsStepHeightEvenNarrowing);
			this.isStepHeightEvenNarrowing = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.IsStepHeightEvenNarrowing);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.IsStepHeightEvenNarrowing);
		}
	}

	/// <value>Gibt an, ob die Steppungshöhe beim verjüngten gleich bleibt.</value>
	public bool IsStepHeightEvenWidening
	{
		get => this.isStepHeightEvenWidening;
		set
		{
			if (this.isStepHeightEvenWidening == value)
				return;

			this.AddTransactionTask(this.isStepHeightEvenWidening, value, ShapeElementProperties.IsStepHeightEvenWidening);
			this.isStepHeightEvenWidening = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.IsStepHeightEvenWidening);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.IsStepHeightEvenWidening);
		}
	}

	/// <value>Gibt an, ob ein Bogenabketteln erlaubt ist.</value>
	public bool IsCurveBindOffAllowed
	{
		get => this.isCurveBindOffAllowed;
		set
		{
			if (this.isCurveBindOffAllowed == value)
				return;

			this.AddTransactionTask(this.isCurveBindOffAllowed, value, ShapeElementProperties.IsCurveBindOffAllowed);
			this.isCurveBindOffAllowed = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.IsCurveBindOffAllowed);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.IsCurveBindOffAllowed);
		}
	}

	/// <value>Der Wert um den die Steppung mindestens breiter werden muss.</value>
	public int MinStepHeightNarrowing
	{
		get => this.minStepHeightNarrowing;
		set
		{
			if (this.minStepHeightNarrowing == value)
				return;

			this.AddTransactionTask(this.minStepHeightNarrowing, value, ShapeElementProperties.MinStepHeightNarrowing);
			this.minStepHeightNarrowing = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.MinStepHeightNarrowing);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.MinStepHeightNarrowing);
		}
	}

	/// <value>Der Wert um den die Steppung mindestens schmaler werden muss.</value>
	public int MinStepHeightWidening
	{
		get => this.minStepHeightWidening;
		set
		{
			if (this.minStepHeightWidening == value)
				return;

			this.AddTransactionTask(this.minStepHeightWidening, value, ShapeElementProperties.MinStepHeightWidening);
			this.minStepHeightWidening = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.MinStepHeightWidening);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.MinStepHeightWidening);
		}
	}

	/// <value>Die Random-Breite vom Hüllenelement.</value>
	public int RibWidth
	{
		get => this.ribWidth;
		set
		{
			if (this.ribWidth == value)
				return;

			this.AddTransactionTask(this.ribWidth, value, ShapeElementProperties.RibWidth);
			this.ribWidth = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.RibWidth);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.RibWidth);
		}
	}

	/// <value>Der ZIndex des Hüllenelements.</value>
	public int ZIndex
	{
		get => this.zIndex;
		set
		{
			if (this.zIndex == value)
				return;

			this.AddTransactionTask(this.zIndex, value, ShapeElementProperties.ZIndex);
			this.zIndex = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.ZIndex);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.ZIndex);
		}
	}

	/// <value>Der Fadeout Z-Index vom Hüllenelement.</value>
	public int ZIndexFadeOut
	{
		get => this.zIndexFadeOut;
		set
		{
			if (this.zIndexFadeOut == value)
				return;

			this.AddTransactionTask(this.zIndexFadeOut, value, ShapeElementProperties.ZIndexFadeOut);
			this.zIndexFadeOut = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.ZIndexFadeOut);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.ZIndexFadeOut);
		}
	}

	/// <value>Gibt an, ob bei dem Hüllenelemente ein Rasterausgleich unterstützt wird.</value>
	public bool IsRasteringEnabled
	{
		get => this.isRasteringEnabled;
		set
		{
			if (this.isRasteringEnabled == value)
				return;

			this.AddTransactionTask(this.isRasteringEnabled, value, ShapeElementProperties.IsRasteringEnabled);
			this.isRasteringEnabled = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.IsRasteringEnabled);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.IsRasteringEnabled);
		}
	}

	public bool IsVisible
	{
		get => this.isVisible;
		set
		{
			if (this.isVisible == value)
				return;

			this.AddTransactionTask(this.isVisible, value, ShapeElementProperties.IsVisible);
			this.isVisible = value;

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.IsVisible);
		}
	}
	
	public bool IsLocked
	{
		get => this.isLocked;
		set
		{
			if (this.isLocked== value)
				return;

			this.AddTransactionTask(this.isLocked, value, ShapeElementProperties.IsLocked);
			this.isLocked = value;

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.IsLocked);
		}
	}

	/// <value>Gibt an in welchem Bereich die Steppung eingezeichnet wird.</value>
	public ShapeElementReferencePosition StartHeightSteppingCalculation
	{
		get => this.startHeightSteppingCalculation;
		set
		{
			if (this.startHeightSteppingCalculation == value)
				return;

			this.AddTransactionTask(this.startHeightSteppingCalculation, value, ShapeElementProperties.StartHeightSteppingCalculation);
			this.startHeightSteppingCalculation = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.StartHeightSteppingCalculation);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.StartHeightSteppingCalculation);
		}
	}

	/// <value>Der Schlüssel des Abstufungspunktes für die Abfuhlung der Linienabstände in der Steppung.</value>
	public Key16 OriginGradingPointKey
	{
		get => this.originGradingPointKey;
		set
		{
			// Compares only the numeric Key of the two values, not the whole Key16 as the Key
			// setter does.
			if (this.originGradingPointKey.Key == value.Key)
				return;

			this.AddTransactionTask(this.originGradingPointKey, value, ShapeElementProperties.OriginGradingPointKey);
			this.originGradingPointKey = value;

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.OriginGradingPointKey);
		}
	}

	/// <value>Der Abstufungspunkt für die Abfuhlung der Linienabstände in der Steppung.</value>
	public ITableItemRefGradingPoint OriginGradingPoint => this.singleShape.ShapeCollection.Grading.TableGradingPoint[this.originGradingPointKey];

	/// <value>Der Zeilenhöhenfaktor der Anfangszeile der Steppung.</value>
	public ushort StartRowHeightFactor
	{
		get => this.startRowHeightFactor;
		set
		{
			if (this.startRowHeightFactor == value)
				return;

			this.AddTransactionTask(this.startRowHeightFactor, value, ShapeElementProperties.StartRowHeightFactor);
			this.startRowHeightFactor = value;

			// Keeps the offset below the factor. When the new factor is not greater than the
			// current offset, the offset's own setter lowers it to the factor minus one, which
			// records a second transaction task and raises a second event. Example: with factor 5
			// and offset 4, setting the factor to 3 makes the offset 2; setting it to 6 instead
			// leaves the offset at 4.
			if (value <= this.StartRowHeightFactorOffset)
			{
				this.StartRowHeightFactorOffset = (ushort) (value - 1);
			}

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.StartRowHeightFactor);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.StartRowHeightFactor);
		}
	}

	/// <value>Gibt die Anzahl der Schritte nach denen die Zeilenhöhe das erste Mal verändert wird.</value>
	public ushort StartRowHeightFactorOffset
	{
		get => this.startRowHeightFactorOffset;
		set
		{
			// There is no check against the factor here, so an offset equal to or above the factor
			// stays until the factor next changes.
			if (this.startRowHeightFactorOffset == value)
				return;

			this.AddTransactionTask(this.startRowHeightFactorOffset, value, ShapeElementProperties.StartRowHeightFactorOffset);
			this.startRowHeightFactorOffset = value;

			this.PublishMessage(ShapeElementChangedMessage.ChangeKind.ShapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind.StartRowHeightFactorOffset);

			this.singleShape?.SetModified();
			this.FireChangedEvent(ShapeElementProperties.StartRowHeightFactorOffset);
		}
	}

	/// <summary>
	/// The interface and concrete accessors return the same sub-object instances.
	/// </summary>
	IShapeElementAnchorRef IShapeElementData.ElementAnchorRef => this.anchorRef;

	/// <value>Die Elementverankerung zu relevanten Punkten am Hüllenelement.</value>
	public ShapeElementAnchorRef ElementAnchorRef => this.anchorRef;

	ISteppingTextPositionsRef IShapeElementData.SteppingTextPositionsRef => this.steppingTextPositionsRef;

	/// <value>Die Einstellungen für die Positionierung des Schrittmaßtextes.</value>
	public SteppingTextPositionsRef SteppingTextPositionsRef => this.steppingTextPositionsRef;

	IShapeElementFillOptionsRef IShapeElementData.FillOptionsRef => this.fillOptionsRef;

	/// <value>Die Flächenfüllung die am Element verwendet wird.</value>
	public ShapeElementFillOptionsRef FillOptionsRef => this.fillOptionsRef;

	/// <summary>
	/// Throws InvalidCastException when the target is a different IShapeElementData implementation.
	/// </summary>
	void IShapeElementData.CopyTo(IShapeElementData targetShapeElement) => this.CopyTo((ShapeElementData)targetShapeElement);

	/// <param name="targetShapeElement">Die Zielinstanz. Die Daten werden geklont, d.h. Listen- und Objektinhalte werden kopiert und nicht referenziert.</param>
	internal void CopyTo(ShapeElementData targetShapeElement)
	{
		// Every value goes through the target's setters. The target therefore records a
		// transaction task, publishes a message and raises Changed for each field that differs,
		// and the base-element type guard applies. The key is copied unchanged, so the target
		// shares this element's key until a caller assigns another.
		targetShapeElement.Key = this.key;
		targetShapeElement.ShapeElementType = this.shapeElementType;

		targetShapeElement.IsClockwiseTurningForLeftLines = this.isClockwiseTurningForLeftLines;
		targetShapeElement.IsClockwiseTurningForRightLines = this.isClockwiseTurningForRightLines;

		targetShapeElement.GeometryMirrorType = this.geometryMirrorType;
		targetShapeElement.AttributesMirrorType = this.attributesMirrorType;
		targetShapeElement.LineMirrorDirection = this.lineMirrorDirection;

		targetShapeElement.StepWidthNarrowing = this.stepWidthNarrowing;
		targetShapeElement.StepWidthWidening = this.stepWidthWidening;

		targetShapeElement.IsStepHeightEvenNarrowing = this.isStepHeightEvenNarrowing;
		targetShapeElement.IsStepHeightEvenWidening = this.isStepHeightEvenWidening;

		targetShapeElement.IsCurveBindOffAllowed = this.isCurveBindOffAllowed;

		targetShapeElement.MinStepHeightNarrowing = this.minStepHeightNarrowing;
		targetShapeElement.MinStepHeightWidening = this.minStepHeightWidening;

		targetShapeElement.RibWidth = this.ribWidth;

		targetShapeElement.ZIndex = this.zIndex;
		targetShapeElement.ZIndexFadeOut = this.zIndexFadeOut;

		targetShapeElement.IsRasteringEnabled = this.isRasteringEnabled;

		targetShapeElement.StartHeightSteppingCalculation = this.startHeightSteppingCalculation;

		// Setting the factor before the offset makes the target end with the source's exact
		// offset. Example: for a source with factor 2 and offset 3, setting factor 2 may clamp the
		// target's offset, and the next line then sets it to 3. In the reverse order, the factor
		// setter would have cut the offset to 1.
		targetShapeElement.StartRowHeightFactor = this.startRowHeightFactor;
		targetShapeElement.StartRowHeightFactorOffset = this.startRowHeightFactorOffset;

		targetShapeElement.OriginGradingPointKey = this.originGradingPointKey;
		
		targetShapeElement.IsVisible = this.isVisible;
		targetShapeElement.IsLocked = this.isLocked;
		targetShapeElement.Name = this.name;

		// The sub-objects are copied into the target's own instances rather than shared.
		this.anchorRef.CopyTo(targetShapeElement.ElementAnchorRef);
		this.fillOptionsRef.CopyTo(targetShapeElement.FillOptionsRef);
		this.steppingTextPositionsRef.CopyTo(targetShapeElement.SteppingTextPositionsRef);
		this.steppingPresetRef.CopyTo(targetShapeElement.steppingPresetRef);

		// Only the keys are copied, so both elements then refer to the same shape lines in the
		// table.
		targetShapeElement.ShapeLineKeys = shapeLineKeys.ToArray();
	}

	/// <value>Gibt eine neue, noch nicht vergebene, Schlüssel zurück.</value>
	internal Key16 CreateShapeElementKey()
	{
		// Searches linearly from 1 upward for the smallest number that no other element of the
		// single shape uses. The base element is ignored, so its key can be handed out again.
		// Example: other elements with keys 1, 2 and 4 give 3. If every number up to 65534 is
		// taken, the loop stops at ushort.MaxValue and returns that value without checking it.
		ushort nextFreeKey;
		for (nextFreeKey = 1; nextFreeKey < ushort.MaxValue; nextFreeKey++)
		{
			var isFree = true;
			// The explicitly typed foreach casts each element and throws InvalidCastException if
			// one is not a ShapeElementData.
			foreach (ShapeElementData shapeElement in this.singleShape.AllShapeElements)
			{
				if (shapeElement == this.singleShape.BaseShapeElement)
					continue;

				if (shapeElement.Key.Key == nextFreeKey)
				{
					isFree = false;
					break;
				}
			}
			if (isFree) break;
		}
		return (Key16) nextFreeKey;
	}
	
	/// <summary>
	/// Adds a tuple from CopyForDuplicate to this element's single shape. When none of the pasted
	/// element's line keys is already in the line table, the lines go in unchanged. Otherwise every
	/// pasted line is cloned and renumbered, the element's key list is rebuilt, and mirror links
	/// that pointed at old pasted keys are redirected to the new ones. The element itself is
	/// registered last as an additional shape element; its own key is not changed here.
	/// </summary>
	internal void PasteForDuplicate((IShapeElementData, ITableItemRefShapeLine[]) shapeElementTuple)
	{
		var pasteShapeElement = (ShapeElementData) shapeElementTuple.Item1;
		var pasteShapeLines = shapeElementTuple.Item2;

		var targetShapeLineTable = this.singleShape.TableShapeLine;

		// A single collision is enough to renumber the whole pasted set.
		if (!pasteShapeElement.ShapeLineKeys.Any(targetShapeLineTable.ContainsKey))
		{
			pasteShapeLines.ForEach(shapeLine => { targetShapeLineTable.Add(shapeLine); });
		}
		else
		{
			var newShapeLineKeys = new List<Key16>();
			// The old keys of the pasted lines, removed from the element's key list after
			// renumbering.
			var keysToDelete = pasteShapeLines.Select(shapeLine => shapeLine.Key).ToList();
			// Maps each pasted line's old key to its new key. Add throws ArgumentException if two
			// pasted lines share a key.
			var pasteShapeLineKeyMirroredKeyTuple = new Dictionary<Key16, Key16>();
			// Lines that share a MainIndex stay together under one new main number.
			foreach (var pasteShapeLineGroup in pasteShapeLines.GroupBy(s => s.MainIndex))
			{
				var isFirst = true;
				ushort pasteShapeLineMainKey = 0;
				foreach (var shapeLine in pasteShapeLineGroup.Select(shapeLine => shapeLine.PhxClone() ).Cast<ITableItemRefShapeLine>())
				{
					// Takes a snapshot of the old key before it is overwritten, for the old-to-new
					// map.
					var shapeLineKey = new Key16(shapeLine.Key.Key);
					if (isFirst)
					{
						// The first line of each group asks the table for a free main key and
						// always gets sub index 0; later lines keep their own sub index under that
						// main number. Each line is added to the table before the next group, so
						// the next GetFreeMainKey call already sees it. Example: lines with main
						// indexes 5, 5 and 6 and sub indexes 0, 1, 0, with the table handing out 9
						// then 10, become (9,0), (9,1) and (10,0).
						pasteShapeLineMainKey = targetShapeLineTable.GetFreeMainKey().GetShapeLineMainNumber();
						shapeLine.Key = shapeLine.Key.CreateShapeLineKey(pasteShapeLineMainKey, 0);
						isFirst = false;
					}
					else
					{
						shapeLine.Key.GetShapeLineMainAndSubNumber(out _, out var pasteShapeLineMainSubIndex);
						shapeLine.Key = shapeLine.Key.CreateShapeLineKey(pasteShapeLineMainKey, pasteShapeLineMainSubIndex);
					}
					pasteShapeLineKeyMirroredKeyTuple.Add(shapeLineKey, shapeLine.Key);
					targetShapeLineTable.Add(shapeLine);
					newShapeLineKeys.Add(shapeLine.Key);
				}
			}

			var tmpShapeLineKeys = pasteShapeElement.ShapeLineKeys.ToList();

			// List.Remove drops only the first match for each key. Kept keys therefore stay in
			// their old order, and the new keys follow them at the end. Example: keys A, B, C with
			// B pasted and renumbered to B2 become A, C, B2.
			keysToDelete.ForEach(item => tmpShapeLineKeys.Remove(item));
			newShapeLineKeys.ForEach(item => tmpShapeLineKeys.Add(item));

			// Assigned through the setter, so this records a transaction task and raises Changed
			// on the pasted element.
			pasteShapeElement.ShapeLineKeys = tmpShapeLineKeys.ToArray();

			// Walks the list the setter just built. Any line of the element whose mirrored key is
			// an old pasted key is relinked to that line's new key, so mirror pairs inside the
			// pasted set point at each other again. Other mirror links stay as they are.
			foreach (var shapeLineKey in pasteShapeElement.shapeLineKeys)
			{
				// Linear lookup on the numeric part of the key; the result is null when no line
				// matches.
				var shapeLine = targetShapeLineTable.FirstOrDefault(sl => sl.Key.Key == shapeLineKey.Key);
				
				if (shapeLine != null && pasteShapeLineKeyMirroredKeyTuple.TryGetValue(shapeLine.ShapeLineMirroredKey, out var mirroredKey))
				{
					shapeLine.ShapeLineMirroredKey = mirroredKey;
				}
			}
		}
		this.singleShape.AddAdditionalShapeElement(pasteShapeElement);
	}

	private void FireChangedEvent(ShapeElementProperties property)
	{
		this.changedEvent.FireEvent(this, new EventArgs<ShapeElementProperties>(property));
	}

	private void PublishMessage(ShapeElementChangedMessage.ChangeKind shapeElementPropertyChanged, ShapeElementChangedMessage.PropertyKind propertyKind)
	{
		// Only the aggregator message depends on this setting; FireChangedEvent raises Changed
		// regardless.
		if (!ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
		{
			return;
		}
		EventAggregator.Publish(new ShapeElementChangedMessage(
			this,
			shapeElementPropertyChanged,
			propertyKind));
	}

	/// <summary>
	/// Replays one recorded task for undo or redo. The property enum stored by AddTransactionTask
	/// selects the setter; Undo applies OldValue and any other ProcessType applies NewValue. Tasks
	/// whose property is not a ShapeElementProperties value are ignored, and a
	/// ShapeElementProperties value without a branch, such as ShapeLinesRef, throws
	/// ArgumentOutOfRangeException. Each generic cast must match the type the setter recorded, for
	/// example ushort for StartRowHeightFactor, or it throws InvalidCastException. The base-element
	/// type guard and the factor–offset clamp also apply during replay.
	/// </summary>
	public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
	{
		if (dataTaskRef.Property is not ShapeElementProperties)
			return;

		if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.ShapeLineKeys)
		this.ShapeLineKeys = processType == ProcessType.Undo ? ((IDataTaskRef<Key16[]>) dataTaskRef).OldValue : ((IDataTaskRef<Key16[]>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.Key)
		this.Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>) dataTaskRef).OldValue : ((IDataTaskRef<Key16>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.ShapeElementType)
		this.ShapeElementType = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeElementType>) dataTaskRef).OldValue : ((IDataTaskRef<ShapeElementType>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.IsClockwiseTurningForLeftLines)
		this.IsClockwiseTurningForLeftLines = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.IsClockwiseTurningForRightLines)
		this.IsClockwiseTurningForRightLines = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.GeometryMirrorType)
		this.GeometryMirrorType = processType == ProcessType.Undo ? ((IDataTaskRef<MirrorKind>) dataTaskRef).OldValue : ((IDataTaskRef<MirrorKind>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.AttributesMirrorType)
		this.AttributesMirrorType = processType == ProcessType.Undo ? ((IDataTaskRef<MirrorKind>) dataTaskRef).OldValue : ((IDataTaskRef<MirrorKind>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.IsVisible)
		this.IsVisible = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.IsLocked)
		this.IsLocked = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.LineMirrorDirection)
		this.LineMirrorDirection = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeSteppingDirection>) dataTaskRef).OldValue : ((IDataTaskRef<ShapeSteppingDirection>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.StepWidthNarrowing)
		this.StepWidthNarrowing = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.StepWidthWidening)
		this.StepWidthWidening = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.IsStepHeightEvenNarrowing)
		this.IsStepHeightEvenNarrowing = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.IsStepHeightEvenWidening)
		this.IsStepHeightEvenWidening = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.IsCurveBindOffAllowed)
		this.IsCurveBindOffAllowed = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.MinStepHeightNarrowing)
		this.MinStepHeightNarrowing = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.MinStepHeightWidening)
		this.MinStepHeightWidening = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.RibWidth)
		this.RibWidth = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.ZIndex)
		this.ZIndex = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.ZIndexFadeOut)
		this.ZIndexFadeOut = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.IsRasteringEnabled)
		this.IsRasteringEnabled = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.StartHeightSteppingCalculation)
		this.StartHeightSteppingCalculation = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeElementReferencePosition>) dataTaskRef).OldValue : ((IDataTaskRef<ShapeElementReferencePosition>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.StartRowHeightFactor)
		this.StartRowHeightFactor = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>) dataTaskRef).OldValue : ((IDataTaskRef<ushort>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.StartRowHeightFactorOffset)
		this.StartRowHeightFactorOffset = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>) dataTaskRef).OldValue : ((IDataTaskRef<ushort>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.OriginGradingPointKey)
		this.OriginGradingPointKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>) dataTaskRef).OldValue : ((IDataTaskRef<Key16>) dataTaskRef).NewValue;
		else if ((ShapeElementProperties) dataTaskRef.Property == ShapeElementProperties.Name)
		this.Name = processType == ProcessType.Undo ? ((IDataTaskRef<string>) dataTaskRef).OldValue : ((IDataTaskRef<string>) dataTaskRef).NewValue;
		else
			throw new ArgumentOutOfRangeException();
	}
	/// <summary>
	/// Does nothing when TransactionManagerAccess.Instance is null. Otherwise it hands this
	/// element, both values and the property enum to the manager, and that enum is what Process
	/// switches on.
	/// </summary>
	private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) => TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);

	/// <summary>
	/// Writes this element on its own into a document whose root holds one ShapeElement node, using
	/// the latest storage schema.
	/// </summary>
	public void SaveFile(string filename)
	{
		var storageSchema = new StorageSchema();
		storageSchema.LoadLatestSchema();
		var tmpYDocument = new YDocument();
		tmpYDocument.WriteHeader();
		tmpYDocument.Root!.Add(this.Save(storageSchema, new YElement("ShapeElement")));
		tmpYDocument.Save(filename);
	}

	public bool LoadFile(string fileName)
	{
		// A missing file counts as success and leaves the element unchanged.
		if (!File.Exists(fileName))
			return true;
		return this.Load(YDocument.Load(fileName).Root);
	}

	/// <summary>
	/// If the schema gives version -1 for dataset005, nothing is written. Version 3 writes the
	/// fields as short attributes and the four sub-objects as children n0 to n3, and any other
	/// version throws VersionNotFoundException. Apart from k0, k1 and m7, each attribute is written
	/// only when its field differs from its initial value, and Load keeps that value when the
	/// attribute is absent.
	/// </summary>
	public YElement? Save(IStorageSchema schema, YElement targetNode)
	{
		var actSchemaVersion = schema[StorageDataIdentifier.dataset005];
		switch (actSchemaVersion)
		{
			case -1: 
				return null;
			case 3: 
				// The key is written as an int of its numeric part.
				targetNode.SetAttributeValue("k0", (int) this.key.Key);
				if (true /* this.shapeElementType != ShapeElementType.NotDefined: other version */)
					targetNode.SetAttributeValue("k1", this.shapeElementType);
				if (this.geometryMirrorType != MirrorKind.NotMirrored)
					targetNode.SetAttributeValue("k2", this.geometryMirrorType);
				if (this.lineMirrorDirection != ShapeSteppingDirection.ToRight)
					targetNode.SetAttributeValue("k3", this.lineMirrorDirection);
				if (this.originGradingPointKey.Key != 0)
					targetNode.SetAttributeValue("k5", (int) this.originGradingPointKey.Key);
				if (this.stepWidthNarrowing != 0)
					targetNode.SetAttributeValue("k6", this.stepWidthNarrowing);
				if (this.stepWidthWidening != 0)
					targetNode.SetAttributeValue("k7", this.stepWidthWidening);
				if (this.isStepHeightEvenNarrowing)
					targetNode.SetAttributeValue("k8", this.isStepHeightEvenNarrowing);
				if (this.isCurveBindOffAllowed)
					targetNode.SetAttributeValue("k9", this.isCurveBindOffAllowed);
				if (this.minStepHeightNarrowing != 0)
					targetNode.SetAttributeValue("m0", this.minStepHeightNarrowing);
				if (this.ribWidth != 0)
					targetNode.SetAttributeValue("m1", this.ribWidth);
				if (this.isStepHeightEvenWidening)
					targetNode.SetAttributeValue("m2", this.isStepHeightEvenWidening);
				if (this.minStepHeightWidening != 0)
					targetNode.SetAttributeValue("m3", this.minStepHeightWidening);
				if (this.zIndex != 0)
					targetNode.SetAttributeValue("m6", this.zIndex);
				if (true /* this.startHeightSteppingCalculation != ShapeElementReferencePosition.EntryPoint: other version, no such member here */)
					targetNode.SetAttributeValue("m7", this.startHeightSteppingCalculation);
				if (this.zIndexFadeOut != 0)
					targetNode.SetAttributeValue("m8", this.zIndexFadeOut);
				if (!this.isRasteringEnabled)
					targetNode.SetAttributeValue("m9", this.isRasteringEnabled);
				// Compared with 2, the field's initial value.
				if (this.startRowHeightFactor != 2)
					targetNode.SetAttributeValue("p0", (int) this.startRowHeightFactor);
				if (this.StartRowHeightFactorOffset != 0)
					targetNode.SetAttributeValue("p1", (int) this.startRowHeightFactorOffset);
				if (this.isClockwiseTurningForLeftLines)
					targetNode.SetAttributeValue("p2", this.isClockwiseTurningForLeftLines);
				if (this.isClockwiseTurningForRightLines)
					targetNode.SetAttributeValue("p3", this.isClockwiseTurningForRightLines);
				// The keys are joined with commas, and Load version 3 splits them on the same
				// separator.
				if (this.shapeLineKeys.Count > 0)
					targetNode.SetAttributeValue("p4", this.shapeLineKeys.ToArray().ToString(','));
				if (this.attributesMirrorType != MirrorKind.NotMirrored)
					targetNode.SetAttributeValue("p5", this.attributesMirrorType);
				if (!this.isVisible)
					targetNode.SetAttributeValue("p6", this.isVisible);
				if (this.isLocked )
					targetNode.SetAttributeValue("p7", this.isLocked );
				if (!string.IsNullOrEmpty(this.name))
					targetNode.SetAttributeValue("p8", this.name);
				targetNode.Add(this.steppingTextPositionsRef.Save(schema, new YElement("n0")));
				targetNode.Add(this.anchorRef.Save(schema, new YElement("n1")));
				targetNode.Add(this.steppingPresetRef.Save(schema, new YElement("n2")));
				targetNode.Add(this.fillOptionsRef.Save(schema, new YElement("n3")));
				// The schema version goes into v only when something else has been written.
				if (targetNode.HasAttributes || targetNode.HasElements)
					targetNode.SetAttributeValue("v", actSchemaVersion);
				if (!targetNode.HasAttributes)
					return null;

				return targetNode;
			default: 
				throw new VersionNotFoundException(this.GetType().FullName + ": " + actSchemaVersion.ToString());
		}
	}

	/// <summary>
	/// Reads a node written by Save, choosing the format from the node's version attribute. Version
	/// -1 reports a wrong node and returns false; 2 reads an older naming of attributes and
	/// children; 3 reads the current layout; any other version reports VersionUnsupported but still
	/// returns true. Values go straight into the fields, bypassing the setters, and fields without
	/// an attribute keep their current values. A bad attribute value is reported and reading
	/// continues, while a failing sub-object load returns false at once and leaves the fields read
	/// so far in place.
	/// </summary>
	public bool Load(YElement node)
	{
		switch (node.VersionAttribute())
		{
			case -1: 
				FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
				return false;
			case 2: 
				// Version 2: each known attribute fills one field, and unknown attribute names are
				// skipped without a report.
				for (var hasAttribute = node.AttribIteratorFirst(); hasAttribute; hasAttribute = node.AttribIteratorNext())
				{
					switch (node.AttribIteratorName)
					{
						case "e1":
							if (!node.AttribIteratorValue(out this.key))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "e2":
							// Enum.TryParse writes the field directly, so a text that fails to
							// parse also sets the field to the enum's default before the error is
							// reported.
							if (node.AttribIteratorValue(out string typeText) && Enum.TryParse(typeText, out this.shapeElementType))
								continue;
							FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						// On a successful parse, only the geometry mirror type is set. The three
						// listed texts are accepted and reset both geometry and attribute
						// mirroring to NotMirrored; any other text is reported.
						case "e5":
							if (!node.AttribIteratorValue(out string mirrorText) || !Enum.TryParse(mirrorText, out MirrorKind mirrorKind))
							{
								if (mirrorText == "LinesMirrored" || mirrorText == "ElementMirrored" || mirrorText == "LinesAndElementMirrored")
								{
									this.geometryMirrorType = MirrorKind.NotMirrored;
									this.attributesMirrorType = MirrorKind.NotMirrored;
									continue;
								}
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
								continue;
							}
							this.geometryMirrorType = mirrorKind;
							continue;
						case "e6":
							if (node.AttribIteratorValue(out string directionText) && Enum.TryParse(directionText, out this.lineMirrorDirection))
								continue;
							FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "f3":
							if (!node.AttribIteratorValue(out this.stepWidthNarrowing))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "f4":
							if (!node.AttribIteratorValue(out this.stepWidthWidening))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "f5":
							if (!node.AttribIteratorValue(out this.isStepHeightEvenNarrowing))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "f6":
							if (!node.AttribIteratorValue(out this.isCurveBindOffAllowed))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "f7":
							if (!node.AttribIteratorValue(out this.minStepHeightNarrowing))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "f8":
							if (!node.AttribIteratorValue(out this.ribWidth))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "f9":
							if (!node.AttribIteratorValue(out this.isStepHeightEvenWidening))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "g1":
							if (!node.AttribIteratorValue(out this.minStepHeightWidening))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "g7":
							if (!node.AttribIteratorValue(out this.zIndex))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "g8":
							if (node.AttribIteratorValue(out string positionText) && Enum.TryParse(positionText, out this.startHeightSteppingCalculation))
								continue;
							FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "h1":
							if (!node.AttribIteratorValue(out this.isRasteringEnabled))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "h2":
							if (!node.AttribIteratorValue(out this.startRowHeightFactor))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "h3":
							if (!node.AttribIteratorValue(out this.startRowHeightFactorOffset))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "h4":
							if (!node.AttribIteratorValue(out this.zIndexFadeOut))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "h6":
							if (!node.AttribIteratorValue(out this.isClockwiseTurningForLeftLines))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "h7":
							if (!node.AttribIteratorValue(out this.isClockwiseTurningForRightLines))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "h8":
							if (!node.AttribIteratorValue(out this.isVisible))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "h9":
							if (!node.AttribIteratorValue(out this.isLocked))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						case "i1":
							if (!node.AttribIteratorValue(out this.name))
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
							continue;
						default:
							continue;
					}
				}
				// Version 2 children: f1 holds anchors; each e8 holds one line key, appended to
				// the current list; f2 holds the grading's default shape line values; g2 holds the
				// stepping preset; g6 wraps the text positions in its first n0 child; n0 holds
				// them directly; g9 holds fill options. Unknown children are skipped silently.
				foreach (var element in node.Elements())
				{
					switch (element.Name.LocalName)
					{
						case "f1":
							if (!this.anchorRef.Load(element))
								return false;
							continue;
						case "e8":
							var shapeLineKey = new Key16();
							// An unparsable e8 is reported and skipped, and the other keys are
							// still added.
							if (Key16.TryParse(element.Value, out shapeLineKey))
								this.shapeLineKeys.Add(shapeLineKey);
							else
								FileReportWriter.AddError(node.Name.LocalName, element.Name.LocalName, FileReport.ErrorType.InvalidValue);
							continue;
						case "f2":
							// This child is loaded into the grading's shared
							// DefaultShapeLineValues, not into this element.
							if ((!this.singleShape.ShapeCollection.Grading.TableFabricPiece.ContainsKey(this.singleShape.FabricPieceKey) || true /* this.singleShape.ShapeCollection.Grading.TableFabricPiece[this.singleShape.FabricPieceKey].ShapeKind != SingleShapeKind.Mirror: other version */) && !this.SingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues.Load(element))
								return false;
							continue;
						case "g2":
							if (!this.steppingPresetRef.Load(element))
								return false;
							continue;
						case "g6":
							var steppingTextElement = element.Elements("n0").FirstOrDefault();
							// A g6 without an n0 child is accepted and changes nothing.
							if (steppingTextElement != null && !this.steppingTextPositionsRef.Load(steppingTextElement))
								return false;
							continue;
						case "n0":
							if (!this.steppingTextPositionsRef.Load(element))
								return false;
							continue;
						case "g9":
							if (!this.fillOptionsRef.Load(element))
								return false;
							continue;
					}
				}
				return true;
			case 3: 
				// Version 3: the iterator reports each attribute as an XmlKind value, and each
				// case below fills one field. ReadNodeStarted and ReadNodeFailed are passed over,
				// and any other kind is reported as an ignored value.
				for (var attribute = node.AttribIteratorXmlKindFirst(); attribute != XmlKind.None; attribute = node.AttribIteratorXmlKindNext())
				{
					switch (attribute)
					{
						case XmlKind.ReadNodeStarted:
						case XmlKind.ReadNodeFailed: 
							continue;
						case XmlKind.ReadMoreNodes:
							if (!node.AttribIteratorValue(out this.key))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.ReadNodeFinished:
							// Parsed into a local, so an invalid text keeps the current type
							// instead of the default that Enum.TryParse writes on failure.
							if (node.AttribIteratorValue(out string typeText) && Enum.TryParse(typeText, out ShapeElementType parsedShapeElementType))
							{
								this.shapeElementType = parsedShapeElementType;
                                continue;
                            }
                            FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                            continue;
						case XmlKind.ReadNodeSkipped:
                            if (node.AttribIteratorValue(out string mirrorText) && Enum.TryParse(mirrorText, out geometryMirrorType))
                                continue;
                            FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                            continue;
						case XmlKind.ReadMoreContent:
                            if (node.AttribIteratorValue(out string directionText) && Enum.TryParse(directionText, out lineMirrorDirection))
                                continue;
                            FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                            continue;
						case XmlKind.ReadContentFragment:
                            if (node.AttribIteratorValue(out this.originGradingPointKey))
                                continue;
                            FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                            continue;
						case XmlKind.SkipEmptyNode:
							if (!node.AttribIteratorValue(out this.stepWidthNarrowing))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.ReadContent:
							if (!node.AttribIteratorValue(out this.stepWidthWidening))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.EndContent:
							if (!node.AttribIteratorValue(out this.isStepHeightEvenNarrowing))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.SkipNodeProcessing:
							if (!node.AttribIteratorValue(out this.isCurveBindOffAllowed))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.SkipDocument:
							if (!node.AttribIteratorValue(out this.minStepHeightNarrowing))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.SkipNode:
							if (!node.AttribIteratorValue(out this.ribWidth))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.ReadNode:
							if (!node.AttribIteratorValue(out this.isStepHeightEvenWidening))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.ReadEndOfNode:
                            if (!node.AttribIteratorValue(out this.minStepHeightWidening))
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                            continue;
						case XmlKind.ReadStartOfNode:
							if (!node.AttribIteratorValue(out this.zIndex))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.ReadEndOfFragment:
							if (node.AttribIteratorValue(out string positionText) && Enum.TryParse(positionText, out this.startHeightSteppingCalculation))
								continue;
							FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.EndNode:
							if (!node.AttribIteratorValue(out this.zIndexFadeOut))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.StartNode:
							if (!node.AttribIteratorValue(out this.isRasteringEnabled))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.EndRootNode:
							if (!node.AttribIteratorValue(out this.startRowHeightFactor))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.ReadHeaderFinished:
							if (!node.AttribIteratorValue(out this.startRowHeightFactorOffset))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.ReadHeaderFailed:
							if (!node.AttribIteratorValue(out this.isClockwiseTurningForLeftLines))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.ReadRootNodeFinished:
							if (!node.AttribIteratorValue(out this.isClockwiseTurningForRightLines))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.Exception:
							if (node.AttribIteratorValue(out string keyListText) && ArrayExtension.TryParse(keyListText, ',', out Key16[] keys))
							{
								// Replaces the whole key list, where version 2 appends to it.
								this.shapeLineKeys = keys.ToList();
								continue;
							}
							FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.ApplicationFinished:
							if (node.AttribIteratorValue(out string attributesMirrorText) && Enum.TryParse(attributesMirrorText, out attributesMirrorType))
								continue;
							FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.ReadRootNodeFailed:
							if (!node.AttribIteratorValue(out this.isVisible))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.ReadApplicationFailed:
							if (!node.AttribIteratorValue(out this.isLocked))
								FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
                        case XmlKind.ReadApplicationFinished:
                            if (!node.AttribIteratorValue(out name))
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                            continue;
                        default:
							FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
							continue;
					}
				}
				// Child elements come through the same XmlKind scheme. Four kinds load the text
				// positions, anchors, stepping preset and fill options, and any other child is
				// reported as ignored.
				for (var xmlKind = node.ElementIteratorXmlKindFirst(out YElement pElement); xmlKind != XmlKind.None; xmlKind = node.ElementIteratorXmlKindNext(pElement))
				{
					switch (xmlKind)
					{
						case XmlKind.ElementStarted:
							if (!steppingTextPositionsRef.Load(pElement))
								return false;
							continue;
						case XmlKind.ElementSkipped:
							if (!this.anchorRef.Load(pElement))
								return false;
							continue;
						case XmlKind.ElementFinished:
							if (!this.steppingPresetRef.Load(pElement))
								return false;
							continue;
						case XmlKind.AttributeFinished:
							if (!this.fillOptionsRef.Load(pElement))
								return false;
							continue;
						default:
							FileReportWriter.AddWarning(node.Name.LocalName, pElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
							continue;
					}
				}
				break;
			default: 
				FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
				break;
		}
		return true;
	}

	/// <value>Die Referenzen der darstellenden Linien.</value>
	public Key16[] ShapeLineKeys
	{
		// Returns a fresh array, so callers cannot change the stored list through it.
		get => shapeLineKeys.ToArray();
		set
		{
			// SequenceEqual compares in order, so the same keys in another order count as a
			// change. A null value makes SequenceEqual throw ArgumentNullException.
			if( shapeLineKeys.SequenceEqual(value))
				return;

			// The old value is captured as an array because the list is about to be replaced.
			this.AddTransactionTask( shapeLineKeys.ToArray(), value, ShapeElementProperties.ShapeLineKeys );
			// Copies the value into a new list, so later changes to the caller's array do not
			// reach the element.
			shapeLineKeys = new List<Key16>(value);

			singleShape?.SetModified();
			this.FireChangedEvent( ShapeElementProperties.ShapeLineKeys );
			// Changed fires twice, once for the keys and once for ShapeLinesRef, because the
			// resolved lines depend on the keys.
			this.FireChangedEvent( ShapeElementProperties.ShapeLinesRef );
		}
	}

	/// <value>Die Referenzen der Linien.</value>
	public IEnumerable<ITableItemRefShapeLine> ShapeLinesRef
	{
		get
		{
			// Lines are resolved lazily through the line table's indexer, in key-list order. The
			// table and the list are read when enumeration starts, not when the property is read.
			var lineTable = this.singleShape.TableShapeLine;
			foreach (var shapeLineKey in shapeLineKeys)
				yield return lineTable[shapeLineKey];
		}
	}

}
