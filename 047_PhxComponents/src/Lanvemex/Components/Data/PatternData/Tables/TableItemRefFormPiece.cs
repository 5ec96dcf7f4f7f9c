using System;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// This is a section that defines machine parameter for the following section in machine order.
  /// There are two kind of sections - the standard section and the green pieces.
  /// 
  /// On the basis of version 2 this object has no stroke pattern or pattern id or pattern or
  /// flat yarn parameter.
  /// t0: Color of section stripe
  /// t1: Name
  /// t2: CA Form Piece (new in version 2)
  /// </summary>
  internal class TableItemRefFormPiece : TableItemRefBase, ITableItemRefFormPiece
  {
    /// <summary>
    /// Handlers attach through TableItemChanged. Each raised event carries the
    /// TableItemRefFormPieceProperties value of the property that changed.
    /// </summary>
    private readonly WeakEvent tableItemChangedEvent     = new WeakEvent (nameof (TableItemRefFormPiece) + "." + nameof (TableItemChanged));

    #region Field

    private          DataColor          itemColor     = DataColor.Random;
    private          String             name          = String.Empty;
    /// <summary>
    /// 0 is the default and is never written to XML. Version 1 files have no t2, so their pieces
    /// keep 0.
    /// </summary>
    private          Byte               caFormPiece   = 0;

    #endregion

    #region Constructor

    public TableItemRefFormPiece (TableRefFormPiece? modifyParent) : base (modifyParent)
    {
    }

    #endregion

    #region IPhxCloneable

    /// <summary>
    /// This clones the instance to a new instance and returns the new instance. The returned
    /// instance is the perfect copy of the current instance.
    /// </summary>
    /// <returns>Copy of this instance.</returns>
    /// <remarks>
    /// <see cref="TableItemBase.ModifyParent" /> may not be set. 
    /// </remarks>
    public override ITableItemRefBase PhxCloneIntern()
    {
      // The clone starts with a null parent. The setters reach the parent only through
      // modifyParent?., so copying marks no table modified.
      TableItemRefFormPiece? result = new (null);

      this.CopyTo (result, true);
      return result;
    }

    /// <summary>
    /// This clones the instance to a new instance and returns the new instance. The returned
    /// instance is the perfect copy of the current instance.
    /// </summary>
    /// <returns>Copy of this instance.</returns>
    /// <remarks>
    /// <see cref="TableItemBase.ModifyParent" /> may not be set. 
    /// </remarks>
    public new ITableItemRefFormPiece PhxClone() => (ITableItemRefFormPiece) this.PhxCloneIntern ();

    #endregion

    #region Event

    /// <summary>
    /// Raised each time a property of the object changes.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefFormPieceProperties>>? TableItemChanged
    {
      add => this.tableItemChangedEvent.Add (value);
      remove => this.tableItemChangedEvent.Remove (value);
    }

    #endregion

    #region Property

    public override TableKind          Kind               => TableKind.FormPiece;
    ITableRefFormPiece ITableItemRefFormPiece.Table => (TableRefFormPiece) this.modifyParent!;
    internal TableRefFormPiece? Table                        => (TableRefFormPiece) this.modifyParent;

    /// <summary>
    /// CA Color.
    /// </summary>
    public          DataColor ItemColor
    {
      get => this.itemColor;
      set
      {
        if (this.itemColor != value)
        {
          // The old value is passed before the field is overwritten, so Process can restore it on
          // undo.
          this.AddTransactionTask (this.itemColor, value, TableItemRefFormPieceProperties.ItemColor);
          this.itemColor = value;
          this.modifyParent?.SetModified ();
          this.FireTableItemChangedEvent (TableItemRefFormPieceProperties.ItemColor);
        }
      }
    }

    /// <summary> 
    ///   Name
    /// </summary>
    public          String Name
    {
      get => this.name;
      set
      {
        if (this.name != value)
        {
          this.AddTransactionTask (this.name, value, TableItemRefFormPieceProperties.Name);
          this.name = value;
          this.modifyParent?.SetModified ();
          this.FireTableItemChangedEvent (TableItemRefFormPieceProperties.Name);
        }
      }
    }

    /// <summary>
    /// CA Formpiece - new in version 2.
    /// </summary>
    public          Byte CaFormPiece
    {
      get => this.caFormPiece;
      set
      {
        if (this.caFormPiece != value)
        {
          this.AddTransactionTask (this.caFormPiece, value, TableItemRefFormPieceProperties.CaFormPiece);
          this.caFormPiece = value;
          this.modifyParent?.SetModified ();
          this.FireTableItemChangedEvent (TableItemRefFormPieceProperties.CaFormPiece);
        }
      }
    }

    #endregion

    #region Method

    /// <summary>
    /// Copies this instance to <paramref name="item" />.
    /// </summary>
    /// <param name="item">Base item.</param>
    /// <param name="withKey">true, when copy operation also contains id.</param>
    public override void CopyTo (ITableItemRefBase item, bool withKey)
    {
      // The cast throws InvalidCastException when item is not a TableItemRefFormPiece.
      this.CopyTo ((TableItemRefFormPiece) item, withKey);
    }


    /// <summary>
    /// Copies this instance to <paramref name="target" />.
    /// </summary>
    /// <param name="target">Output parameter: Contains the copy.</param>
    /// <param name="withKey">true, when copy operation copies also id.</param>
    public void CopyTo (TableItemRefFormPiece target, bool withKey = false)
    {
      // This class has no id of its own. withKey matters only for the key copied by the base.
      base.CopyTo (target, withKey);

      // Assignment goes through the target's setters, so each change records a transaction task
      // and raises an event on the target.
      target.ItemColor = this.itemColor;
      target.Name = this.name;
      target.CaFormPiece = this.caFormPiece;
    }

    /// <summary>
    /// Checks object contents for equality.
    /// </summary>
    /// <param name="other">object to compare to.</param>
    /// <returns>True, if objects are equal.</returns>
    public override bool IsEqual (ITableItemRefBase other)
    {
      if (!(other is ITableItemRefFormPiece tableItemRef))
      {
        return false;
      }

      // Colour, name and CaFormPiece are compared; the key is not, as equality is by value.
      return tableItemRef.ItemColor == this.itemColor &&
             tableItemRef.Name == Name &&
             tableItemRef.CaFormPiece == this.caFormPiece;
    }

    /// <summary>
    /// Base property values are mapped to this class's enum by name. Enum.Parse throws
    /// ArgumentException when no member of that name exists.
    /// </summary>
    protected override void FireTableItemChangedEvent (TableItemRefBaseProperties property) =>
      this.FireTableItemChangedEvent ((TableItemRefFormPieceProperties) Enum.Parse (typeof (TableItemRefFormPieceProperties), property.ToString ()));

    private void FireTableItemChangedEvent (TableItemRefFormPieceProperties property)
    {
      this.tableItemChangedEvent.FireEvent (this, new EventArgs<TableItemRefFormPieceProperties> (property));
    }

    /// <summary>
    /// Processes the actions that can redo and undo actions for this object (i.e. reading from Xml file
    /// or dialog changing).
    /// </summary>
    /// <param name="dataTaskRef">Action reference.</param>
    /// <param name="processType">Type of process (redo or undo).</param>
    /// <exception cref="ArgumentOutOfRangeException">Throws when property is unknown.</exception>
    public override void Process (IDataTaskRef dataTaskRef, ProcessType processType)
    {
      // The base handles its own properties first. Tasks without a TableItemRefFormPieceProperties
      // value leave through the early return.
      base.Process (dataTaskRef, processType);
      if (!(dataTaskRef.Property is TableItemRefFormPieceProperties property))
      {
        return;
      }

      switch (property)
      {
        case TableItemRefFormPieceProperties.ItemColor:
          this.ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>) dataTaskRef).OldValue : ((IDataTaskRef<DataColor>) dataTaskRef).NewValue;
          break;

        case TableItemRefFormPieceProperties.Name:
          // Undo applies OldValue and redo applies NewValue. The property setter records a task
          // and raises the change event as a user edit would.
          this.Name = processType == ProcessType.Undo ? ((IDataTaskRef<string>) dataTaskRef).OldValue : ((IDataTaskRef<string>) dataTaskRef).NewValue;
          break;

        case TableItemRefFormPieceProperties.CaFormPiece:
          this.CaFormPiece = processType == ProcessType.Undo ? ((IDataTaskRef<byte>) dataTaskRef).OldValue : ((IDataTaskRef<byte>) dataTaskRef).NewValue;
          break;

        default:
          // Reached only for an enum member that has no case here.
          throw new ArgumentOutOfRangeException ();
      }
    }

    public override YElement? Save (IStorageSchema schema, YElement targetNode)
    {
      // Only version 2 is written. Version 1 exists here only to read older files.
      switch (schema[StorageDataIdentifier.dataset359])
      {
        case -1:
          return null;

        case 2:
          if (this.itemColor != DataColor.Empty)
          {
            // Defaults are left out. An empty or null name writes no t1, and CaFormPiece 0 writes
            // no t2.
            targetNode.SetAttributeValue ("t0", this.itemColor.ToHex ());
          }

          if (!String.IsNullOrEmpty (this.name))
          {
            targetNode.SetAttributeValue ("t1", this.name);
          }

          if (this.caFormPiece != 0)
          {
            targetNode.SetAttributeValue ("t2", this.caFormPiece);
          }

          // Base data is nested as a child element named "pb", which Load reads back through the
          // DefinitionBase element case.
          targetNode.Add (base.Save (schema, new ("pb")));

          // not empty?
          if (targetNode.HasAttributes || targetNode.HasElements)
          {
            // The version attribute is added only when something was written, so an all-default
            // piece adds no "v".
            targetNode.SetAttributeValue ("v", 2);
          }
          break;

        default:
          throw new VersionNotFoundException (this.GetType ().FullName + ": " +
                                              schema[StorageDataIdentifier.dataset359].ToString ());
      }

      // Returning null tells the caller nothing was stored. Once any content exists, "v"
      // guarantees an attribute and the node is returned.
      if (targetNode.HasAttributes)
      {
        return targetNode;
      }

      return null;
    }

    #endregion

    #region Serialize and Deserialize

    /// <summary>
    /// Reads the content of this instance from the given Xml node.
    /// </summary>
    public override Boolean Load (YElement node)
    {
      switch (node.VersionAttribute ())
      {
        // Version 1 has no t2. A t2 attribute in a version 1 node falls to the default case and is
        // ignored with a warning.
        case 1:
          for (XmlKind item = node.AttribIteratorXmlKindFirst (); (int) item != -1; item = node.AttribIteratorXmlKindNext ())
          {
            switch (item)
            {
              case XmlKind.QualifiedVersion:
                continue;
              case XmlKind.t0:
                if (!node.AttribIteratorValue (out String colAttr))
                {
                  FileReportWriter.AddError (node.Name.LocalName, item,
                    FileReport.ErrorType.InvalidValue);
                  continue;
                }
                try
                {
                  // The DataColor constructor may throw on a malformed value. The error is
                  // reported and the colour stays at its previous value.
                  this.itemColor = new DataColor (colAttr);
                }
                catch (Exception)
                {
                  FileReportWriter.AddError (node.Name.LocalName, item,
                    FileReport.ErrorType.InvalidValue);
                }
                continue;
              case XmlKind.t1:
                // The name is written straight into the field, so loading records no undo task and
                // raises no event.
                if (!node.AttribIteratorValue (out this.name))
                {
                  FileReportWriter.AddWarning (node.Name.LocalName, item,
                    FileReport.WarningType.ValueIgnored);
                  continue;
                }
                continue;
              default:
                FileReportWriter.AddWarning (node.Name.LocalName, item,
                  FileReport.WarningType.ValueIgnored);
                continue;
            }
          }
          for (XmlKind item = node.ElementIteratorXmlKindFirst (out YElement? element); (int) item != -1; item = node.ElementIteratorXmlKindNext (element))
          {
            switch (item)
            {
              case XmlKind.DefinitionBase:
                // A failing base load aborts the whole load with false.
                if (!base.Load (element))
                {
                  return false;
                }
                break;
              default:
                FileReportWriter.AddWarning (node.Name.LocalName, element.Name.LocalName,
                  FileReport.WarningType.ValueIgnored);
                break;
            }
          }
          break;
        // Version 2 reads the same attributes as version 1, plus t2 for the CA form piece.
        case 2:
          for (XmlKind item = node.AttribIteratorXmlKindFirst (); (int) item != -1; item = node.AttribIteratorXmlKindNext ())
          {
            switch (item)
            {
              case XmlKind.QualifiedVersion:
                continue;
              case XmlKind.t0:
                if (!node.AttribIteratorValue (out String colAttr))
                {
                  FileReportWriter.AddError (node.Name.LocalName, item,
                    FileReport.ErrorType.InvalidValue);
                  continue;
                }
                try
                {
                  this.itemColor = new DataColor (colAttr);
                }
                catch (Exception)
                {
                  FileReportWriter.AddError (node.Name.LocalName, item,
                    FileReport.ErrorType.InvalidValue);
                }
                continue;
              case XmlKind.t1:
                if (!node.AttribIteratorValue (out this.name))
                {
                  FileReportWriter.AddWarning (node.Name.LocalName, item,
                    FileReport.WarningType.ValueIgnored);
                  continue;
                }
                continue;
              case XmlKind.t2:
                // The byte is parsed straight into the field. A failure is reported as ignored.
                if (!node.AttribIteratorValue (out this.caFormPiece))
                {
                  FileReportWriter.AddWarning (node.Name.LocalName, item,
                    FileReport.WarningType.ValueIgnored);
                  continue;
                }
                continue;
              default:
                FileReportWriter.AddWarning (node.Name.LocalName, item,
                  FileReport.WarningType.ValueIgnored);
                continue;
            }
          }
          for (XmlKind item = node.ElementIteratorXmlKindFirst (out YElement? element); (int) item != -1; item = node.ElementIteratorXmlKindNext (element))
          {
            switch (item)
            {
              case XmlKind.DefinitionBase:
                if (!base.Load (element))
                {
                  return false;
                }
                break;
              default:
                FileReportWriter.AddWarning (node.Name.LocalName, element.Name.LocalName,
                  FileReport.WarningType.ValueIgnored);
                break;
            }
          }
          break;
        case -1:
          // -1 means the node has no usable version attribute. It is reported as a wrong node and
          // loading fails.
          FileReportWriter.AddError (node.Name.LocalName, node.Name.ToString (),
            FileReport.ErrorType.WrongNode, true);
          return false;

        default:
          // An unknown version is reported, but the method still returns true with all fields left
          // at their current values.
          FileReportWriter.AddError (node.Name.LocalName, "VersionAttribute",
            FileReport.ErrorType.VersionUnsupported);
          break;
      }
      return true;
    }
    #endregion
  }
}
