/*
 * Bundles the values of an attribute search into one mutable object behind IKASearchAttributs. It
 * holds three row-data references, a column, needle-data accessors, a module key, and front and
 * rear needle actions and colours. The members ending in Out hold results such as side, cover
 * widths, column spans, comparison, distance, neck, docking and group. Nothing here checks or
 * derives a value, so callers decide the order in which inputs are set and results are read.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

/// <summary>
/// Every property below is a plain get/set over one private field, with no validation or copying,
/// so null references and any numeric value are stored exactly as assigned.
/// </summary>
public class KASearchAttributs : IKASearchAttributs {
	/// <summary>
	/// The three row references and the column start as null and 0; KASetAttributs has fields of
	/// the same names and types.
	/// </summary>
	private IRowData kaSearchRowData;
	private IRowData kaRepeatRowData;
	private IRowData kaAttributRowData;
	private int column;

	/// <summary>
	/// Unlike most fields, these five have initializers: the key and both colours start as their
	/// Empty values and both needle actions start as Stitch, so reading them before any assignment
	/// returns those values rather than the type defaults.
	/// </summary>
	private KeKey16 modKey = KeKey16.Empty;
	private NeedleActionId naFront = NeedleActionId.Stitch;
	private NeedleActionId naRear = NeedleActionId.Stitch;
	private Key16 colorFront = Key16.Empty;
	private Key16 colorRear = Key16.Empty;
	/// <summary>
	/// Public field with no wrapping property; it stays null until a caller assigns an array.
	/// </summary>
	public SymbolId[] aAllocSymbolIdOut;

	/// <summary>
	/// These accessors, and the ones down to aRowLayerRw, are reference fields that stay null until
	/// set through their properties.
	/// </summary>
	private INeedleDataKeKey keKey;
	private INeedleDataSourceRow srcRow;

	private INeedleDataShapeLineKeyBottomRw lineKeyBottomLength;
	private INeedleDataNeedleActionFrontRw aFrontRw;
	private INeedleDataNeedleActionRearRw aRearRw;
	private INeedleDataColorIndexFrontRw aColorFrontRw;
	private INeedleDataColorIndexRearRw aColorRearRw;
	private INeedleDataRowLayerRw aRowLayerRw;

	private KwLayer layerInOut; // = KwLayer.Null; (other version: KwLayer holds no "nothing" value)
	/// <summary>
	/// Result fields without initializers start at zero, or at the zero value of their enum type,
	/// until a caller writes them.
	/// </summary>
	private int lengthNarrowingWidening;
	private ShapeNarrowingLook shapeLyingOut;
	private ShapeNarrowingLook shapeLyingOut2;
	private AttribSide sideOut;
	private byte coverWidthOut;
	private byte coverWidthOut2;
	/// <summary>
	/// Search and repeat results are stored as column and length pairs, with a second repeat pair
	/// next to the first.
	/// </summary>
	private int colSearchOut;
	private int lenSearchOut;
	private int colRepeatOut;
	private int lenRepeatOut;
	private int colRepeatOut2;
	private int lenRepeatOut2;
	private CompareAttribut comparisonOut;
	private ushort distanceAttributeValueOut;
	private byte attribNeck;
	/// <summary>
	/// Starts at -1 rather than 0, so VisualRow reads -1 until it is assigned.
	/// </summary>
	private int visualRow = -1;
	/// <summary>
	/// Also starts at -1; KASetAttributs fills its field of the same name from the integer value of
	/// a form module key kind.
	/// </summary>
	private int knittingElementTypes = -1;
	private KwMasterAndDocking kwMasterDockingOut;
	private AttribGroup groupOut;
	public IRowData KaSearchRowData {
		get {
			return this.kaSearchRowData;
		}
		set {
			this.kaSearchRowData = value;
		}
	}
	public IRowData KaRepeatRowData {
		get {
			return this.kaRepeatRowData;
		}
		set {
			this.kaRepeatRowData = value;
		}
	}
	public IRowData KaAttributRowData {
		get {
			return this.kaAttributRowData;
		}
		set {
			this.kaAttributRowData = value;
		}
	}
	public int Column {
		get {
			return this.column;
		}
		set {
			this.column = value;
		}
	}
	public INeedleDataKeKey KeKey {
		get {
			return this.keKey;
		}
		set {
			this.keKey = value;
		}
	}
	public INeedleDataSourceRow SrcRow {
		get {
			return this.srcRow;
		}
		set {
			this.srcRow = value;
		}
	}
	public INeedleDataShapeLineKeyBottomRw LineKeyBottomLength {
		get {
			return this.lineKeyBottomLength;
		}
		set {
			this.lineKeyBottomLength = value;
		}
	}
	public INeedleDataNeedleActionFrontRw AFrontRw {
		get {
			return this.aFrontRw;
		}
		set {
			this.aFrontRw = value;
		}
	}
	public INeedleDataNeedleActionRearRw ARearRw {
		get {
			return this.aRearRw;
		}
		set {
			this.aRearRw = value;
		}
	}
	public INeedleDataColorIndexFrontRw AColorFrontRw {
		get {
			return this.aColorFrontRw;
		}
		set {
			this.aColorFrontRw = value;
		}
	}
	public INeedleDataColorIndexRearRw AColorRearRw {
		get {
			return this.aColorRearRw;
		}
		set {
			this.aColorRearRw = value;
		}
	}
	public INeedleDataRowLayerRw ARowLayerRw {
		get {
			return this.aRowLayerRw;
		}
		set {
			this.aRowLayerRw = value;
		}
	}
	public KeKey16 ModKey {
		get {
			return this.modKey;
		}
		set {
			this.modKey = value;
		}
	}
	public NeedleActionId NaFront {
		get {
			return this.naFront;
		}
		set {
			this.naFront = value;
		}
	}
	public NeedleActionId NaRear {
		get {
			return this.naRear;
		}
		set {
			this.naRear = value;
		}
	}
	public Key16 ColorFront {
		get {
			return this.colorFront;
		}
		set {
			this.colorFront = value;
		}
	}
	public Key16 ColorRear {
		get {
			return this.colorRear;
		}
		set {
			this.colorRear = value;
		}
	}

	/// <summary>
	/// With no initializer on layerInOut, this returns the default KwLayer until a caller sets it.
	/// </summary>
	public KwLayer LayerInOut {
		get {
			return this.layerInOut;
		}
		set {
			this.layerInOut = value;
		}
	}
	public int VisualRow {
		get {
			return this.visualRow;
		}
		set {
			this.visualRow = value;
		}
	}
	public int LengthNarrowingWidening {
		get {
			return this.lengthNarrowingWidening;
		}
		set {
			this.lengthNarrowingWidening = value;
		}
	}
	public ShapeNarrowingLook ShapeLyingOut {
		get {
			return this.shapeLyingOut;
		}
		set {
			this.shapeLyingOut = value;
		}
	}
	public ShapeNarrowingLook ShapeLyingOut2 {
		get {
			return this.shapeLyingOut2;
		}
		set {
			this.shapeLyingOut2 = value;
		}
	}
	public AttribSide SideOut {
		get {
			return this.sideOut;
		}
		set {
			this.sideOut = value;
		}
	}
	public byte CoverWidthOut {
		get {
			return this.coverWidthOut;
		}
		set {
			this.coverWidthOut = value;
		}
	}
	public byte CoverWidthOut2 {
		get {
			return this.coverWidthOut2;
		}
		set {
			this.coverWidthOut2 = value;
		}
	}
	/// <summary>
	/// This property and the five after it expose the column spans without checking that a length
	/// is positive or that column plus length stays in range.
	/// </summary>
	public int ColSearchOut {
		get {
			return this.colSearchOut;
		}
		set {
			this.colSearchOut = value;
		}
	}
	public int LenSearchOut {
		get {
			return this.lenSearchOut;
		}
		set {
			this.lenSearchOut = value;
		}
	}
	public int ColRepeatOut {
		get {
			return this.colRepeatOut;
		}
		set {
			this.colRepeatOut = value;
		}
	}
	public int LenRepeatOut {
		get {
			return this.lenRepeatOut;
		}
		set {
			this.lenRepeatOut = value;
		}
	}
	public int ColRepeatOut2 {
		get {
			return this.colRepeatOut2;
		}
		set {
			this.colRepeatOut2 = value;
		}
	}
	public int LenRepeatOut2 {
		get {
			return this.lenRepeatOut2;
		}
		set {
			this.lenRepeatOut2 = value;
		}
	}
	public CompareAttribut ComparisonOut {
		get {
			return this.comparisonOut;
		}
		set {
			this.comparisonOut = value;
		}
	}
	public ushort DistanceAttributeValueOut {
		get {
			return this.distanceAttributeValueOut;
		}
		set {
			this.distanceAttributeValueOut = value;
		}
	}
	public byte AttribNeck {
		get {
			return this.attribNeck;
		}
		set {
			this.attribNeck = value;
		}
	}
	public int KnittingElementTypes {
		get {
			return this.knittingElementTypes;
		}
		set {
			this.knittingElementTypes = value;
		}
	}
	public KwMasterAndDocking KwMasterDockingOut {
		get {
			return this.kwMasterDockingOut;
		}
		set {
			this.kwMasterDockingOut = value;
		}
	}
	public AttribGroup GroupOut {
		get {
			return this.groupOut;
		}
		set {
			this.groupOut = value;
		}
	}
}
