/*
 * Holds one yarn entry of a pattern table, covering its color, descriptive texts, quality and
 * unit, thread count, image key and two setup bytes, and ties it into undo/redo, change
 * notification and XML storage. Every property setter follows the same path: record the old and
 * new value as a transaction task, mark the owning table modified, then raise TableItemChanged
 * naming the property. Process replays those recorded tasks through the same setters. CopyTo and
 * PhxClone duplicate an entry through the setters as well. Save writes only non-default values,
 * and Load reads storage versions 4 to 7 straight into the fields.
 */
namespace Phx.Components.Data.PatternData.Tables;

using System;
using System.Xml.Linq;

using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

internal class TableItemRefYarn : TableItemRefBase, ITableItemRefYarn
{
	/// <summary>
	/// Backs the TableItemChanged event, whose add and remove accessors forward here; the name
	/// string combines the class and event names.
	/// </summary>
	private readonly WeakEvent tableItemChangedEvent = new WeakEvent(nameof( TableItemRefYarn ) + "." + nameof( TableItemChanged ));

	/// <summary>
	/// These three fields rely on their type defaults (a zero Key and zero bytes), which Save
	/// treats as "not set" and leaves unwritten.
	/// </summary>
	private Key16 imageKey;
	private byte yarnMeasureWheelForSetup;
	private byte threadCountForSetup;

	#region Ctor + IPhxCloneable

	/// <summary>
	/// modifyParent may be null, as PhxCloneIntern passes; every setter then skips SetModified
	/// through the null-conditional call.
	/// </summary>
	public TableItemRefYarn( TableRefBase modifyParent )
		: base( modifyParent )
	{
	}

	/// <summary>
	/// Builds a parent-less copy and passes withKey true, so the base part copies the key as well;
	/// the typed CopyTo below does the field work.
	/// </summary>
	public override ITableItemRefBase PhxCloneIntern()
	{
		TableItemRefYarn retVal = new TableItemRefYarn( null );
		this.CopyTo( retVal, true );
		return retVal;
	}

	/// <summary>
	/// Typed wrapper over PhxCloneIntern; the cast cannot fail because PhxCloneIntern always
	/// creates a TableItemRefYarn.
	/// </summary>
	public ITableItemRefYarn PhxClone()
	{
		return (ITableItemRefYarn)this.PhxCloneIntern();
	}

	#endregion

	#region Event

	/// <summary>
	/// Event is send if every change occured.
	/// </summary>
	public event EventHandler<EventArgs<TableItemRefYarnProperties>> TableItemChanged
	{
		// Subscriptions are kept in tableItemChangedEvent rather than in a compiler-generated
		// delegate field.
		add
		{
			this.tableItemChangedEvent.Add( value );
		}
		remove
		{
			this.tableItemChangedEvent.Remove( value );
		}
	}

	#endregion

	public override TableKind Kind { get { return TableKind.Yarn; } }

	#region Color

	private DataColor itemColor = DataColor.Empty; // correct default initialization is InitItemColorPerKey()

	/// <summary>
	/// ARGB=FFFFFFFF
	/// </summary>
	public DataColor ItemColor
	{
		get { return this.itemColor; }
		set
		{
			// The same order is used by every setter in this class: equal values return without
			// any side effect, the transaction task is recorded before the field is overwritten so
			// it still sees the old value, and the event fires last so handlers read the new
			// value.
			if ( this.itemColor != value )
			{
				this.AddTransactionTask( this.itemColor, value, TableItemRefYarnProperties.ItemColor );
				this.itemColor = value;
				this.modifyParent?.SetModified();
				this.FireTableItemChangedEvent( TableItemRefYarnProperties.ItemColor );
			}
		}
	}

	#endregion

	#region Description

	private string description = string.Empty;

	public string Description
	{
		get { return this.description; }
		set
		{
			if ( this.description != value )
			{
				this.AddTransactionTask( this.description, value, TableItemRefYarnProperties.Description );
				this.description = value;
				this.modifyParent?.SetModified();
				this.FireTableItemChangedEvent( TableItemRefYarnProperties.Description );
			}
		}
	}

	#endregion

	#region YarnNumber

	private string yarnNumber = string.Empty;

	public string YarnNumber
	{
		get { return this.yarnNumber; }
		set
		{
			if ( this.yarnNumber != value )
			{
				this.AddTransactionTask( this.yarnNumber, value, TableItemRefYarnProperties.YarnNumber );
				this.yarnNumber = value;
				this.modifyParent?.SetModified();
				this.FireTableItemChangedEvent( TableItemRefYarnProperties.YarnNumber );
			}
		}
	}

	#endregion

	#region QualityUnit

	/// <summary>
	/// The zero enum value is the default; Save omits t1 when qualityUnit equals it, and Load
	/// leaves it untouched when t1 is absent.
	/// </summary>
	private YarnQualityUnit qualityUnit = (YarnQualityUnit)0;

	[System.Reflection.Obfuscation]
	public YarnQualityUnit QualityUnit
	{
		get { return this.qualityUnit; }
		set
		{
			if ( this.qualityUnit != value )
			{
				this.AddTransactionTask( this.qualityUnit, value, TableItemRefYarnProperties.QualityUnit );
				this.qualityUnit = value;
				this.modifyParent?.SetModified();
				this.FireTableItemChangedEvent( TableItemRefYarnProperties.QualityUnit );
			}
		}
	}

	#endregion

	#region Quality

	/// <summary>
	/// Save skips t2 when quality equals 32.0, so this initializer is what a loaded entry keeps
	/// when t2 is missing.
	/// </summary>
	private double quality = 32.0d;

	[System.Reflection.Obfuscation]
	public double Quality
	{
		get { return this.quality; }
		set
		{
			// double.Equals is used instead of !=: NaN.Equals(NaN) is true, so assigning NaN over
			// NaN is treated as no change, whereas NaN != NaN would record a task and fire an
			// event on every assignment.
			if ( !this.quality.Equals( value ) )
			{
				this.AddTransactionTask( this.quality, value, TableItemRefYarnProperties.Quality );
				this.quality = value;
				this.modifyParent?.SetModified();
				this.FireTableItemChangedEvent( TableItemRefYarnProperties.Quality );
			}
		}
	}

	#endregion

	#region ThreadsInYarn

	/// <summary>
	/// Save skips t3 when threadsInYarn is 2, which matches this initializer.
	/// </summary>
	private int threadsInYarn = 2;

	[System.Reflection.Obfuscation]
	public int ThreadsInYarn
	{
		get { return this.threadsInYarn; }
		set
		{
			if ( this.threadsInYarn != value )
			{
				this.AddTransactionTask( this.threadsInYarn, value, TableItemRefYarnProperties.ThreadsInYarn );
				this.threadsInYarn = value;
				this.modifyParent?.SetModified();
				this.FireTableItemChangedEvent( TableItemRefYarnProperties.ThreadsInYarn );
			}
		}
	}

	#endregion

	#region ImageKey

	public Key16 ImageKey
	{
		get { return this.imageKey; }
		set
		{
			// Only the Key members are compared, so assigning a Key16 whose Key equals the current
			// one changes nothing and records no task.
			if ( this.imageKey.Key != value.Key )
			{
				this.AddTransactionTask( this.imageKey, value, TableItemRefYarnProperties.ImageKey );
				this.imageKey = value;
				this.modifyParent?.SetModified();
				this.FireTableItemChangedEvent( TableItemRefYarnProperties.ImageKey );
			}
		}
	}

	#endregion

	#region Vendor

	private string vendor = string.Empty;

	public string Vendor
	{
		get { return this.vendor; }
		set
		{
			if ( this.vendor != value )
			{
				this.AddTransactionTask( this.vendor, value, TableItemRefYarnProperties.Vendor );
				this.vendor = value;
				this.modifyParent?.SetModified();
				this.FireTableItemChangedEvent( TableItemRefYarnProperties.Vendor );
			}
		}
	}

	#endregion

	#region Producer

	private string producer = string.Empty;

	public string Producer
	{
		get { return this.producer; }
		set
		{
			if ( this.producer != value )
			{
				this.AddTransactionTask( this.producer, value, TableItemRefYarnProperties.Producer );
				this.producer = value;
				this.modifyParent?.SetModified();
				this.FireTableItemChangedEvent( TableItemRefYarnProperties.Producer );
			}
		}
	}

	#endregion

	#region Composition

	private string composition = string.Empty;

	public string Composition
	{
		get { return this.composition; }
		set
		{
			if ( this.composition != value )
			{
				this.AddTransactionTask( this.composition, value, TableItemRefYarnProperties.Composition );
				this.composition = value;
				this.modifyParent?.SetModified();
				this.FireTableItemChangedEvent( TableItemRefYarnProperties.Composition );
			}
		}
	}

	#endregion

	#region YarnMeasureWheelForSetup

	public byte YarnMeasureWheelForSetup
	{
		get { return this.yarnMeasureWheelForSetup; }
		set
		{
			if ( this.yarnMeasureWheelForSetup != value )
			{
				this.AddTransactionTask( this.yarnMeasureWheelForSetup, value, TableItemRefYarnProperties.YarnMeasureWheelForSetup );
				this.yarnMeasureWheelForSetup = value;
				this.modifyParent?.SetModified();
				this.FireTableItemChangedEvent( TableItemRefYarnProperties.YarnMeasureWheelForSetup );
			}
		}
	}

	#endregion

	#region ThreadCountForSetup

	public byte ThreadCountForSetup
	{
		get { return this.threadCountForSetup; }
		set
		{
			if ( this.threadCountForSetup != value )
			{
				this.AddTransactionTask( this.threadCountForSetup, value, TableItemRefYarnProperties.ThreadCountForSetup );
				this.threadCountForSetup = value;
				this.modifyParent?.SetModified();
				this.FireTableItemChangedEvent( TableItemRefYarnProperties.ThreadCountForSetup );
			}
		}
	}

	#endregion

	#region TableItemRefBase

	/// <summary>
	/// The cast throws InvalidCastException when item is not a TableItemRefYarn, so entries of
	/// other table kinds cannot be copied through this override.
	/// </summary>
	public override void CopyTo( ITableItemRefBase item, bool withKey )
	{
		this.CopyTo( (TableItemRefYarn)item, withKey );
	}

	/// <summary>
	/// Copies the base part first, then each yarn value through the target's setters. Each value
	/// that differs on the target therefore records a task on it, marks its parent modified and
	/// fires its event, while equal values produce nothing.
	/// </summary>
	public void CopyTo( TableItemRefYarn target, bool withKey = false )
	{
		base.CopyTo( target, withKey );

		target.ItemColor = this.itemColor;
		target.Description = this.description;
		target.YarnNumber = this.yarnNumber;
		target.QualityUnit = this.qualityUnit;
		target.Quality = this.quality;
		target.ThreadsInYarn = this.threadsInYarn;
		target.ImageKey = this.imageKey;
		target.Vendor = this.vendor;
		target.Producer = this.producer;
		target.Composition = this.composition;
		target.YarnMeasureWheelForSetup = this.yarnMeasureWheelForSetup;
		target.ThreadCountForSetup = this.threadCountForSetup;
	}

	/// <summary>
	/// Replaces only the Empty color, so an explicitly set or loaded color is kept; for example, a
	/// t7 read by Load survives a later call.
	/// </summary>
	protected override void InitItemColorPerKey()
	{
		if ( this.itemColor == DataColor.Empty )
			this.itemColor = new DataColor( System.Windows.Media.Colors.White );
	}

	/// <summary>
	/// Translates a base property into the yarn enum by its name. Enum.Parse throws
	/// ArgumentException if TableItemRefYarnProperties has no member with the same name, so every
	/// base property that fires here needs a like-named yarn member.
	/// </summary>
	protected override void FireTableItemChangedEvent( TableItemRefBaseProperties property )
	{
		this.FireTableItemChangedEvent( (TableItemRefYarnProperties)Enum.Parse( typeof( TableItemRefYarnProperties ), property.ToString() ) );
	}

	private void FireTableItemChangedEvent( TableItemRefYarnProperties property )
	{
		// Every raised event carries the instance as sender and a single property identifier,
		// never a batch of changes.
		this.tableItemChangedEvent.FireEvent( this, new EventArgs<TableItemRefYarnProperties>( property ) );
	}

	#endregion

	#region DataContract members

	/// <summary>
	/// ProcessType.Undo restores OldValue (undo) and any other type applies NewValue (redo). Going
	/// through the setters means the replay itself records transaction tasks and raises events like
	/// a user edit.
	/// </summary>
	public override void Process( IDataTaskRef dataTaskRef, ProcessType processType )
	{
		// The base handles its own properties first; this method then acts only when the task's
		// property is a yarn property and otherwise leaves the task to the base.
		base.Process( dataTaskRef, processType );

		var property = dataTaskRef.Property;

		if ( property is TableItemRefYarnProperties )
		{
			// Each case casts the task to IDataTaskRef of the property's own value type, so a task
			// recorded with a different value type throws InvalidCastException here.
			switch ( (TableItemRefYarnProperties)property )
			{
				case TableItemRefYarnProperties.ItemColor:
					this.ItemColor = processType == ProcessType.Undo
						? ( (IDataTaskRef<DataColor>)dataTaskRef ).OldValue
						: ( (IDataTaskRef<DataColor>)dataTaskRef ).NewValue;
					break;

				case TableItemRefYarnProperties.Description:
					this.Description = processType == ProcessType.Undo
						? ( (IDataTaskRef<string>)dataTaskRef ).OldValue
						: ( (IDataTaskRef<string>)dataTaskRef ).NewValue;
					break;

				case TableItemRefYarnProperties.YarnNumber:
					this.YarnNumber = processType == ProcessType.Undo
						? ( (IDataTaskRef<string>)dataTaskRef ).OldValue
						: ( (IDataTaskRef<string>)dataTaskRef ).NewValue;
					break;

				case TableItemRefYarnProperties.QualityUnit:
					this.QualityUnit = processType == ProcessType.Undo
						? ( (IDataTaskRef<YarnQualityUnit>)dataTaskRef ).OldValue
						: ( (IDataTaskRef<YarnQualityUnit>)dataTaskRef ).NewValue;
					break;

				case TableItemRefYarnProperties.Quality:
					this.Quality = processType == ProcessType.Undo
						? ( (IDataTaskRef<double>)dataTaskRef ).OldValue
						: ( (IDataTaskRef<double>)dataTaskRef ).NewValue;
					break;

				case TableItemRefYarnProperties.ThreadsInYarn:
					this.ThreadsInYarn = processType == ProcessType.Undo
						? ( (IDataTaskRef<int>)dataTaskRef ).OldValue
						: ( (IDataTaskRef<int>)dataTaskRef ).NewValue;
					break;

				case TableItemRefYarnProperties.ImageKey:
					this.ImageKey = processType == ProcessType.Undo
						? ( (IDataTaskRef<Key16>)dataTaskRef ).OldValue
						: ( (IDataTaskRef<Key16>)dataTaskRef ).NewValue;
					break;

				case TableItemRefYarnProperties.Vendor:
					this.Vendor = processType == ProcessType.Undo
						? ( (IDataTaskRef<string>)dataTaskRef ).OldValue
						: ( (IDataTaskRef<string>)dataTaskRef ).NewValue;
					break;
				case TableItemRefYarnProperties.Producer:
					this.Producer = processType == ProcessType.Undo
						? ( (IDataTaskRef<string>)dataTaskRef ).OldValue
						: ( (IDataTaskRef<string>)dataTaskRef ).NewValue;
					break;

				case TableItemRefYarnProperties.Composition:
					this.Composition = processType == ProcessType.Undo
						? ( (IDataTaskRef<string>)dataTaskRef ).OldValue
						: ( (IDataTaskRef<string>)dataTaskRef ).NewValue;
					break;

				case TableItemRefYarnProperties.YarnMeasureWheelForSetup:
					this.YarnMeasureWheelForSetup = processType == ProcessType.Undo
						? ( (IDataTaskRef<byte>)dataTaskRef ).OldValue
						: ( (IDataTaskRef<byte>)dataTaskRef ).NewValue;
					break;

				case TableItemRefYarnProperties.ThreadCountForSetup:
					this.ThreadCountForSetup = processType == ProcessType.Undo
						? ( (IDataTaskRef<byte>)dataTaskRef ).OldValue
						: ( (IDataTaskRef<byte>)dataTaskRef ).NewValue;
					break;

				// Reached by a yarn property with no case here, for example one added to the enum
				// without a matching replay branch.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

	}

	public override YElement Save( IStorageSchema schema, YElement targetNode )
	{
		// The schema reports which format version to write for this dataset; -1 means nothing is
		// written and null is returned.
		int version = schema[StorageDataIdentifier.dataset045];

		if ( version != -1 ) // storage for 'YarnData'
		{
			// Version 7 is the only format written, and it corresponds to the newest branch in
			// Load.
			switch ( version )
			{
				case 7:
					// Each attribute is written only when its field differs from its initializer
					// or type default. For example, quality 32.0 and threadsInYarn 2 produce no t2
					// or t3, and Load then keeps the same defaults, so the round trip is
					// unchanged.
					if ( !string.IsNullOrEmpty( this.yarnNumber ) )
						targetNode.SetAttributeValue( "t0", this.yarnNumber );

					if ( this.qualityUnit != (YarnQualityUnit)0 )
						targetNode.SetAttributeValue( "t1", this.qualityUnit );

					if ( !this.quality.Equals( 32.0d ) )
						targetNode.SetAttributeValue( "t2", this.quality );

					if ( this.threadsInYarn != 2 )
						targetNode.SetAttributeValue( "t3", this.threadsInYarn );

					// The key is written as an int; Load reads t4 back through AttribIteratorValue
					// into a Key16.
					if ( this.imageKey.Key != 0 )
						targetNode.SetAttributeValue( "t4", (int)this.imageKey.Key );

					if ( !string.IsNullOrEmpty( this.vendor ) )
						targetNode.SetAttributeValue( "t5", this.vendor );

					if ( !string.IsNullOrEmpty( this.description ) )
						targetNode.SetAttributeValue( "t6", this.description );

					// The color is written in hex form, which Load passes back into the DataColor
					// string constructor.
					if ( this.itemColor != DataColor.Empty )
						targetNode.SetAttributeValue( "t7", this.itemColor.ToHex() );

					if ( !string.IsNullOrEmpty( this.producer ) )
						targetNode.SetAttributeValue( "t8", this.producer );

					if ( !string.IsNullOrEmpty( this.composition ) )
						targetNode.SetAttributeValue( "t9", this.composition );

					if ( this.yarnMeasureWheelForSetup != 0 )
						targetNode.SetAttributeValue( "q1", (int)this.yarnMeasureWheelForSetup );

					if ( this.threadCountForSetup != 0 )
						targetNode.SetAttributeValue( "q2", (int)this.threadCountForSetup );


					// ref data
					targetNode.Add( base.Save( schema, new YElement( "pb" ) ) );

					// The version attribute is added only when something else was written, such as
					// the pb child element added just above. Because of that, an entry with all
					// default values and nothing written gets no attributes.
					if ( targetNode.HasAttributes || targetNode.HasElements )
						targetNode.SetAttributeValue( "v", 7 );
					break;

				default:
					// Any schema version other than 7 throws VersionNotFoundException, with the
					// type name and version in the message.
					throw new System.Data.VersionNotFoundException( this.GetType().FullName + ": " + version.ToString() );
			}
			// Returns null when the node has no attributes. Since v is set whenever any attribute
			// or element exists, null means nothing at all was stored.
			return targetNode.HasAttributes ? targetNode : null;
		}
		// A -1 schema version ends here without touching targetNode.
		return null;
	}

	/// <summary>
	/// Load writes the fields directly instead of going through the setters, so no transaction
	/// tasks are recorded, no events fire and the parent is not marked modified. Any field whose
	/// attribute is absent keeps its current value.
	/// </summary>
	public override bool Load( YElement node )
	{
		int version = node.VersionAttribute();

		switch ( version )
		{
			// A node without a readable version is rejected as a fatal error and nothing is read.
			case -1:
				FileReportWriter.AddError( node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, isFatal: true );
				return false;

			case 4:
				// Version 4 files predate a stored unit. The unit is preset to Irish before the
				// attributes are read, so a t1 attribute in the same node still overrides it.
				// this.qualityUnit = YarnQualityUnit.Irish; // baked in value (other version: YarnQualityUnit holds no Irish)

				for ( XmlKind attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.None; attribKind = node.AttribIteratorXmlKindNext() )
				{
					switch ( attribKind )
					{
						// This switch has no default and no v case, so the version attribute and
						// any unknown attribute are passed over without a warning, unlike versions
						// 5 to 7.
						case XmlKind.t0:
							// Because the field is passed as out, a failed read still replaces it
							// with whatever the call assigned; only an error is reported.
							if ( !node.AttribIteratorValue( out this.yarnNumber ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t1:
							// If the text is missing or not an enum name, Enum.TryParse sets
							// qualityUnit to the enum's zero value, and a warning is logged
							// instead of an error.
							if ( !node.AttribIteratorValue( out string text ) || !Enum.TryParse<YarnQualityUnit>( text, out this.qualityUnit ) )
								FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;

						case XmlKind.t2:
							if ( !node.AttribIteratorValue( out this.quality ) )
								FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;

						case XmlKind.t3:
							if ( !node.AttribIteratorValue( out this.threadsInYarn ) )
								FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;

						case XmlKind.t4:
							if ( !node.AttribIteratorValue( out this.imageKey ) )
								FileReportWriter.AddError( node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t5:
							if ( !node.AttribIteratorValue( out this.vendor ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t6:
							if ( !node.AttribIteratorValue( out this.description ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t7:
							// The color goes through a temporary string so that a DataColor
							// constructor that throws leaves itemColor unchanged; the exception is
							// turned into a non-fatal error.
							if ( !node.AttribIteratorValue( out string temp ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							else
							{
								try
								{
									this.itemColor = new DataColor( temp );
								}
								catch ( Exception )
								{
									FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
								}
							}
							break;
					}
				}
				// Child elements are handled after all attributes. A pb child is the base part,
				// and if the base fails to load, the whole entry fails.
				for ( XmlKind elementKind = node.ElementIteratorXmlKindFirst( out YElement elementNode ); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext( elementNode ) )
				{
					switch ( elementKind )
					{
						case XmlKind.pb: // Base
							if ( !base.Load( elementNode ) )
								return false;
							break;

						default:
							FileReportWriter.AddWarning( node.Name.LocalName, elementNode.Name.LocalName, FileReport.WarningType.ValueIgnored );
							break;
					}
				}
				break;

			// Version 5 reads the same attributes as version 4, but here v is skipped explicitly
			// and unknown attributes raise a ValueIgnored warning.
			case 5:
				for ( XmlKind attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.None; attribKind = node.AttribIteratorXmlKindNext() )
				{
					switch ( attribKind )
					{
						case XmlKind.v: // version
							break; // already read by VersionAttribute()

						case XmlKind.t0:
							if ( !node.AttribIteratorValue( out this.yarnNumber ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						// This works as in version 4: the zero unit replaces the field when
						// parsing fails.
						case XmlKind.t1:
							if ( !node.AttribIteratorValue( out string temp1 ) || !Enum.TryParse<YarnQualityUnit>( temp1, out this.qualityUnit ) )
								FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;

						case XmlKind.t2:
							if ( !node.AttribIteratorValue( out this.quality ) )
								FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;

						case XmlKind.t3:
							if ( !node.AttribIteratorValue( out this.threadsInYarn ) )
								FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;

						case XmlKind.t4:
							if ( !node.AttribIteratorValue( out this.imageKey ) )
								FileReportWriter.AddError( node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t5:
							if ( !node.AttribIteratorValue( out this.vendor ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t6:
							if ( !node.AttribIteratorValue( out this.description ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t7:
							if ( !node.AttribIteratorValue( out string temp1a ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							else
							{
								try
								{
									this.itemColor = new DataColor( temp1a );
								}
								catch ( Exception )
								{
									FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
								}
							}
							break;

						default: // Ignore unknown attributes
							FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;
					}
				}
				for ( XmlKind elementKind = node.ElementIteratorXmlKindFirst( out YElement elementNode ); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext( elementNode ) )
				{
					switch ( elementKind )
					{
						// An unknown child element is only warned about, while a failing pb stops
						// Load with false.
						case XmlKind.pb: // Base
							if ( !base.Load( elementNode ) )
								return false;
							break;

						default:
							FileReportWriter.AddWarning( node.Name.LocalName, elementNode.Name.LocalName, FileReport.WarningType.ValueIgnored );
							break;
					}
				}
				break;

			// Version 6 adds producer (t8) and composition (t9) to the version 5 set.
			case 6:
				for ( XmlKind attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.None; attribKind = node.AttribIteratorXmlKindNext() )
				{
					switch ( attribKind )
					{
						case XmlKind.v: // version
							break; // already read by VersionAttribute()

						case XmlKind.t0:
							if ( !node.AttribIteratorValue( out this.yarnNumber ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t1:
							if ( !node.AttribIteratorValue( out string temp2 ) || !Enum.TryParse<YarnQualityUnit>( temp2, out this.qualityUnit ) )
								FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;

						case XmlKind.t2:
							if ( !node.AttribIteratorValue( out this.quality ) )
								FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;

						case XmlKind.t3:
							if ( !node.AttribIteratorValue( out this.threadsInYarn ) )
								FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;

						case XmlKind.t4:
							if ( !node.AttribIteratorValue( out this.imageKey ) )
								FileReportWriter.AddError( node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t5:
							if ( !node.AttribIteratorValue( out this.vendor ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t6:
							if ( !node.AttribIteratorValue( out this.description ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t7:
							if ( !node.AttribIteratorValue( out string temp2a ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							else
							{
								try
								{
									this.itemColor = new DataColor( temp2a );
								}
								catch ( Exception )
								{
									FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
								}
							}
							break;

						// Producer and composition are read straight into the fields as strings; a
						// failed read is a non-fatal error.
						case XmlKind.t8:
							if ( !node.AttribIteratorValue( out this.producer ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t9:
							if ( !node.AttribIteratorValue( out this.composition ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						default: // Ignore unknown attributes
							FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;
					}
				}
				for ( XmlKind elementKind = node.ElementIteratorXmlKindFirst( out YElement elementNode ); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext( elementNode ) )
				{
					switch ( elementKind )
					{
						case XmlKind.pb: // Base
							if ( !base.Load( elementNode ) )
								return false;
							break;

						default:
							FileReportWriter.AddWarning( node.Name.LocalName, elementNode.Name.LocalName, FileReport.WarningType.ValueIgnored );
							break;
					}
				}
				break;

			// Version 7 is the format Save writes; it adds the two setup bytes q1 and q2 to the
			// version 6 set.
			case 7:
				for ( XmlKind attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.None; attribKind = node.AttribIteratorXmlKindNext() )
				{
					switch ( attribKind )
					{
						case XmlKind.v: // version
							break; // already read by VersionAttribute()

						case XmlKind.t0:
							if ( !node.AttribIteratorValue( out this.yarnNumber ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t1:
							if ( !node.AttribIteratorValue( out string temp3 ) || !Enum.TryParse<YarnQualityUnit>( temp3, out this.qualityUnit ) )
								FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;

						case XmlKind.t2:
							if ( !node.AttribIteratorValue( out this.quality ) )
								FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;

						case XmlKind.t3:
							if ( !node.AttribIteratorValue( out this.threadsInYarn ) )
								FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;

						case XmlKind.t4:
							if ( !node.AttribIteratorValue( out this.imageKey ) )
								FileReportWriter.AddError( node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t5:
							if ( !node.AttribIteratorValue( out this.vendor ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t6:
							if ( !node.AttribIteratorValue( out this.description ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t7:
							if ( !node.AttribIteratorValue( out string temp3a ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							else
							{
								try
								{
									this.itemColor = new DataColor( temp3a );
								}
								catch ( Exception )
								{
									FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
								}
							}
							break;

						case XmlKind.t8:
							if ( !node.AttribIteratorValue( out this.producer ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.t9:
							if ( !node.AttribIteratorValue( out this.composition ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						// The value is read into a byte, while Save wrote it as an int; whether a
						// value outside 0 to 255 fails is up to AttribIteratorValue.
						case XmlKind.q1:
							if ( !node.AttribIteratorValue( out this.yarnMeasureWheelForSetup ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						case XmlKind.q2:
							if ( !node.AttribIteratorValue( out this.threadCountForSetup ) )
								FileReportWriter.AddError( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false );
							break;

						default: // Ignore unknown attributes
							FileReportWriter.AddWarning( node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored );
							break;
					}
				}
				for ( XmlKind elementKind = node.ElementIteratorXmlKindFirst( out YElement elementNode ); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext( elementNode ) )
				{
					switch ( elementKind )
					{
						case XmlKind.pb: // Base
							if ( !base.Load( elementNode ) )
								return false;
							break;

						default:
							FileReportWriter.AddWarning( node.Name.LocalName, elementNode.Name.LocalName, FileReport.WarningType.ValueIgnored );
							break;
					}
				}
				break;

			// An unknown version is reported as a non-fatal error, and Load still returns true
			// with every field left as it was.
			default:
				FileReportWriter.AddError( node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, isFatal: false );
				break;
		}

		// True means only that no fatal problem occurred; non-fatal errors and warnings have been
		// collected by FileReportWriter.
		return true;
	}

	#endregion
}
