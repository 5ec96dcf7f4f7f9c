/*
 * Holds one mark of a form-marks table: a color, references to a knitting element and a pattern
 * element, an anchor side with signed X/Y offsets, a z-level and a Guid. Each property setter
 * except Id records an undo/redo task, marks the owning table modified and raises a weak change
 * event. Process replays those tasks by assigning through the same setters. Save writes only
 * non-default values as attributes t0–t7 plus a nested "pb" element for the base part. Load reads
 * them back into the fields directly, bypassing the setters.
 */
using System;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{

  /// <summary>
  /// Marks for a second or a lower form piece.
  /// t0: Color
  /// t1: Knitting Element (known by the previous sxPiece-reference table)
  /// t2: Pattern Element (known by the previous renPiece-reference table)
  /// t3: Anchor: Offset is related to this side. Enumeration <see cref="ShapeSideAnchor" />.
  /// t4: Horizontal Offset into pattern
  /// t5: Vertical Offset into pattern
  /// t6: ZIndex: Level of the mark.
  /// t7: ID
  /// </summary>
  internal class TableItemRefFormMarks : TableItemRefBase,
                                           ITableItemRefFormMarks
  {
    /// <summary>
    /// Handlers are held by a WeakEvent whose name is the class name and event name joined by a
    /// dot, giving "TableItemRefFormMarks.TableItemChanged".
    /// </summary>
    private readonly WeakEvent tableItemChangedEvent = new WeakEvent (nameof (TableItemRefFormMarks) + "." + nameof (TableItemChanged));

    #region Field

    /// <summary>
    /// The field defaults below match the values Save leaves out, so an omitted attribute reloads
    /// as that default; Save omits t0 only when the color equals DataColor.Empty.
    /// </summary>
    private          DataColor                  itemColor         = DataColor.Random;
    /// <summary>
    /// Knitting and pattern references use two different types, UnionKeKeyOrId and UnionKeyOrId;
    /// Save skips each when its IsEmpty is true.
    /// </summary>
    private          UnionKeKeyOrId             knittingElement;
    private          UnionKeyOrId               patternElement;
    private          ShapeSideAnchor            anchor         = ShapeSideAnchor.LeftBottom;
    private          short             offsetX        = 0;
    private          short            offsetY        = 0;
    private          ushort            zIndex         = 0;
    /// <summary>
    /// Every new instance gets its own Guid; Save writes t7 for any id except Guid.Empty.
    /// </summary>
    private          Guid                       id             = Guid.NewGuid ();

    #endregion

    #region Constructor

    /// <summary>
    /// modifyParent may be null, as it is for clones; setters then skip SetModified through the
    /// null-conditional call, and Table returns null.
    /// </summary>
    public TableItemRefFormMarks (TableRefFormMarks? modifyParent) : base (modifyParent)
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
      // The clone is created with no parent, so changes to it never mark any table modified.
      TableItemRefFormMarks? result = new (null);

      // withKey is true so the clone also receives this Id; CopyTo assigns through the clone's
      // setters.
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
    public new ITableItemRefFormMarks PhxClone() => (ITableItemRefFormMarks) this.PhxCloneIntern ();

    #endregion

    #region Event

    /// <summary>
    /// Raised each time a property of the object changes.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefFormMarksProperties>>? TableItemChanged
    {
      // Subscriptions go to the WeakEvent rather than a normal delegate field.
      add    => this.tableItemChangedEvent.Add (value);
      remove => this.tableItemChangedEvent.Remove (value);
    }

    #endregion

    #region Property

    public override TableKind         Kind               => TableKind.FormMarks;

    /// <summary>
    /// Both accessors cast modifyParent; casting null gives null, so the interface version also
    /// returns null for a parentless item, the ! only silences the nullable warning.
    /// </summary>
    ITableRefFormMarks ITableItemRefFormMarks.Table => (TableRefFormMarks) this.modifyParent!;
    internal TableRefFormMarks? Table                        => (TableRefFormMarks) this.modifyParent;

    public          Guid                       Id
    {
      get => this.id;
      set
      {
        // Unlike the other properties, Id records no transaction task and fires no event, and
        // Process has no case for it, so an Id change is only flagged as a modification.
        if (this.id != value)
        {
          this.id = value;
          this.modifyParent?.SetModified ();
        }
      }
    }

    /// <summary>
    ///   Color of column.
    /// </summary>
    public          DataColor ItemColor
    {
      get => this.itemColor;
      set
      {
        if (this.itemColor != value)
        {
          // The task is recorded with the old value before the field is overwritten, and the event
          // fires last so handlers read the new value.
          this.AddTransactionTask (this.itemColor, value, TableItemRefFormMarksProperties.ItemColor);
          this.itemColor = value;
          this.modifyParent?.SetModified ();
          this.FireTableItemChangedEvent (TableItemRefFormMarksProperties.ItemColor);
        }
      }
    }

    /// <summary>
    ///   Knitting element with vertical offset of column.
    /// </summary>
    public          UnionKeKeyOrId KnittingElement
    {
      get => this.knittingElement;
      set
      {
        if (this.knittingElement != value)
        {
          this.AddTransactionTask (this.knittingElement, value, TableItemRefFormMarksProperties.KnittingElement);
          // Usage bookkeeping receives old and new references before the field changes.
          UpdateModuleUsed (this.knittingElement, value, this);
          this.knittingElement = value;
          this.modifyParent?.SetModified ();
          this.FireTableItemChangedEvent (TableItemRefFormMarksProperties.KnittingElement);
        }
      }
    }

    /// <summary>
    ///   Pattern Element.
    /// </summary>
    public          UnionKeyOrId PatternElement
    {
      get => this.patternElement;
      set
      {
        if (this.patternElement != value)
        {
          this.AddTransactionTask (this.patternElement, value, TableItemRefFormMarksProperties.PatternElement);
          // Only the Key parts of the old and new pattern references are passed, each cast to
          // UnionKeyOrId.
          UpdatePatternElementUsed ((UnionKeyOrId) this.patternElement.Key, (UnionKeyOrId) value.Key, this);
          this.patternElement = value;
          this.modifyParent?.SetModified ();
          this.FireTableItemChangedEvent (TableItemRefFormMarksProperties.PatternElement);
        }
      }
    }

    /// <summary>
    ///   Anchor mark 
    /// </summary>
    public          ShapeSideAnchor Anchor
    {
      get => this.anchor;
      set
      {
        if (this.anchor != value)
        {
          this.AddTransactionTask (this.anchor, value, TableItemRefFormMarksProperties.Anchor);
          this.anchor = value;
          this.modifyParent?.SetModified ();
          this.FireTableItemChangedEvent (TableItemRefFormMarksProperties.Anchor);
        }
      }
    }

    /// <summary>
    ///   Horizontal offset of column. 
    /// </summary>
    public          short OffsetX
    {
      get => this.offsetX;
      set
      {
        if (this.offsetX != value)
        {
          this.AddTransactionTask (this.offsetX, value, TableItemRefFormMarksProperties.OffsetX);
          this.offsetX = value;
          this.modifyParent?.SetModified ();
          this.FireTableItemChangedEvent (TableItemRefFormMarksProperties.OffsetX);
        }
      }
    }

    /// <summary>
    ///   Vertical offset of column.
    /// </summary>
    public          short OffsetY
    {
      get => this.offsetY;
      set
      {
        if (this.offsetY != value)
        {
          this.AddTransactionTask (this.offsetY, value, TableItemRefFormMarksProperties.OffsetY);
          this.offsetY = value;
          this.modifyParent?.SetModified ();
          this.FireTableItemChangedEvent (TableItemRefFormMarksProperties.OffsetY);
        }
      }
    }

    /// <summary>
    ///   Level of markers.
    /// </summary>
    public          ushort ZIndex
    {
      get => this.zIndex;
      set
      {
        if (this.zIndex != value)
        {
          this.AddTransactionTask (this.zIndex, value, TableItemRefFormMarksProperties.ZIndex);
          this.zIndex = value;
          this.modifyParent?.SetModified ();
          this.FireTableItemChangedEvent (TableItemRefFormMarksProperties.ZIndex);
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
      // The cast throws InvalidCastException when item is not a TableItemRefFormMarks.
      this.CopyTo ((TableItemRefFormMarks) item, withKey);
    }


    /// <summary>
    /// Copies this instance to <paramref name="target" />.
    /// </summary>
    /// <param name="target">Output parameter: Contains the copy.</param>
    /// <param name="withKey">true, when copy operation copies also id.</param>
    public void CopyTo (TableItemRefFormMarks target, bool withKey = false)
    {
      // Base state is copied first; without withKey the target keeps its own Id.
      base.CopyTo (target, withKey);
      if (withKey)
      {
        target.Id = this.id;
      }

      // Assignments go through the target's setters, so each value that differs records a task,
      // marks the target's parent modified and fires its event; equal values do nothing.
      target.ItemColor     = this.itemColor;
      target.Anchor        = this.anchor;
      target.KnittingElement = this.knittingElement;
      target.PatternElement = this.patternElement;
      target.OffsetX        = this.offsetX;
      target.OffsetY        = this.offsetY;
      target.ZIndex         = this.zIndex;
    }

    /// <summary>
    /// Checks object contents for equality.
    /// </summary>
    /// <param name="other">object to compare to.</param>
    /// <returns>True, if objects are equal.</returns>
    public override bool IsEqual (ITableItemRefBase other)
    {
      // Any ITableItemRefFormMarks implementation is compared, not only this class.
      if (!(other is ITableItemRefFormMarks tableItemRef))
      {
        return false;
      }

      // Id and base state are not compared: two marks with different ids but the same seven values
      // are equal.
      return tableItemRef.ItemColor == this.itemColor &&
             tableItemRef.Anchor == this.anchor &&
             tableItemRef.KnittingElement == this.knittingElement &&
             tableItemRef.PatternElement == this.patternElement &&
             tableItemRef.OffsetX == this.offsetX &&
             tableItemRef.OffsetY == this.offsetY &&
             tableItemRef.ZIndex == this.zIndex;

    }


    /// <summary>
    /// Converts the base enum to this class's enum by member name, e.g. a base value named
    /// "ItemColor" becomes TableItemRefFormMarksProperties.ItemColor; Enum.Parse throws
    /// ArgumentException when no member has that name.
    /// </summary>
    protected override void FireTableItemChangedEvent (TableItemRefBaseProperties property) =>
      this.FireTableItemChangedEvent ((TableItemRefFormMarksProperties) Enum.Parse (typeof (TableItemRefFormMarksProperties), property.ToString ()));

    private void FireTableItemChangedEvent (TableItemRefFormMarksProperties property)
    {
      this.tableItemChangedEvent.FireEvent (this, new EventArgs<TableItemRefFormMarksProperties> (property));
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
      // The base class handles its own tasks first; tasks whose Property is not this class's enum
      // end here.
      base.Process (dataTaskRef, processType);
      if (!(dataTaskRef.Property is TableItemRefFormMarksProperties property))
      {
        return;
      }

      switch (property)
      {
        case TableItemRefFormMarksProperties.ItemColor:
          // Undo applies OldValue and any other ProcessType applies NewValue; the cast to the
          // generic task type must match the property's type, or an InvalidCastException follows.
          this.ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>) dataTaskRef).OldValue : ((IDataTaskRef<DataColor>) dataTaskRef).NewValue;
          break;

        case TableItemRefFormMarksProperties.KnittingElement:
          this.KnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>) dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>) dataTaskRef).NewValue;
          break;

        case TableItemRefFormMarksProperties.PatternElement:
          this.PatternElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeyOrId>) dataTaskRef).OldValue : ((IDataTaskRef<UnionKeyOrId>) dataTaskRef).NewValue;
          break;

        case TableItemRefFormMarksProperties.Anchor:
          this.Anchor = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeSideAnchor>) dataTaskRef).OldValue : ((IDataTaskRef<ShapeSideAnchor>) dataTaskRef).NewValue;
          break;

        case TableItemRefFormMarksProperties.OffsetX:
          this.OffsetX = processType == ProcessType.Undo ? ((IDataTaskRef<short>) dataTaskRef).OldValue : ((IDataTaskRef<short>) dataTaskRef).NewValue;
          break;

        case TableItemRefFormMarksProperties.OffsetY:
          this.OffsetY = processType == ProcessType.Undo ? ((IDataTaskRef<short>) dataTaskRef).OldValue : ((IDataTaskRef<short>) dataTaskRef).NewValue;
          break;

        case TableItemRefFormMarksProperties.ZIndex:
          this.ZIndex = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>) dataTaskRef).OldValue : ((IDataTaskRef<ushort>) dataTaskRef).NewValue;
          break;

        default:
          // Reached for a TableItemRefFormMarksProperties value not handled above.
          throw new ArgumentOutOfRangeException ();
      }
    }

    public override YElement? Save (IStorageSchema schema, YElement targetNode)
    {
      // The schema entry selects the format: -1 means this item is not stored and null is
      // returned, 1 is the only written format, and any other value throws
      // VersionNotFoundException naming the type and value.
      switch (schema[StorageDataIdentifier.dataset335])
      {
        case -1:
          return null;

        case 1:
          if (this.itemColor != DataColor.Empty)
          {
            // The color is stored as its hex string, which Load passes back to the DataColor
            // constructor.
            targetNode.SetAttributeValue ("t0", this.itemColor.ToHex ());
          }

          if (!this.knittingElement.IsEmpty)
          {
            targetNode.SetAttributeValue ("t1", this.knittingElement);
          }

          if (!this.patternElement.IsEmpty)
          {
            targetNode.SetAttributeValue ("t2", this.patternElement);
          }

          // Default values are skipped to keep the node small; LeftBottom, zero offsets and zero
          // ZIndex reload from the field defaults.
          if (this.anchor != ShapeSideAnchor.LeftBottom)
          {
            targetNode.SetAttributeValue ("t3", this.anchor);
          }

          if (this.offsetX != 0)
          {
            targetNode.SetAttributeValue ("t4", this.offsetX);
          }

          if (this.offsetY != 0)
          {
            targetNode.SetAttributeValue ("t5", this.offsetY);
          }

          if (this.zIndex != 0)
          {
            targetNode.SetAttributeValue ("t6", this.zIndex);
          }

          if (this.id != Guid.Empty)
          {
            targetNode.SetAttributeValue ("t7", this.id);
          }

          // The base part is saved into a fresh "pb" element appended as a child.
          targetNode.Add (base.Save (schema, new ("pb")));

          // not empty?
          if (targetNode.HasAttributes || targetNode.HasElements)
          {
            // The version attribute is added only when something was written, so a node with only
            // a child element still ends up with an attribute.
            targetNode.SetAttributeValue ("v", 1);
          }
          break;

        default:
          throw new VersionNotFoundException (this.GetType ().FullName + ": " +
                                              schema[StorageDataIdentifier.dataset335].ToString ());
      }

      // Because "v" is set whenever anything was written, null comes back only when no attribute
      // was set and the base wrote nothing.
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
      // Version 1 reads attributes, then child elements. -1 is reported as a wrong node and fails
      // the load. Any other version is reported as unsupported but still returns true, leaving the
      // defaults.
      switch (node.VersionAttribute ())
      {
        case 1:
          // The attribute iterator signals its end by returning -1 cast to XmlKind.
          for (XmlKind item = node.AttribIteratorXmlKindFirst (); (int) item != -1; item = node.AttribIteratorXmlKindNext ())
          {
            switch (item)
            {
              // The version attribute was already consumed by VersionAttribute.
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
                  // A malformed color string makes the constructor throw; the exception is
                  // reported as an invalid value and itemColor keeps its current value.
                  this.itemColor = new DataColor (colAttr);
                }
                catch (Exception)
                {
                  FileReportWriter.AddError (node.Name.LocalName, item,
                    FileReport.ErrorType.InvalidValue);
                }
                continue;
              case XmlKind.t1:
                // Thanks to short-circuiting, a missing value and an unparsable one both land in
                // the same error branch, leaving the field unchanged.
                if (!node.AttribIteratorValue (out String knittingElementAttr) ||
                    !UnionKeKeyOrId.TryParse (knittingElementAttr, out UnionKeKeyOrId knittingElement))
                {
                  FileReportWriter.AddError (node.Name.LocalName, item,
                    FileReport.ErrorType.InvalidValue);
                  continue;
                }
                this.knittingElement = knittingElement;
                continue;
              case XmlKind.t2:
                if (!node.AttribIteratorValue (out String patternElementAttr) ||
                    !UnionKeyOrId.TryParse (patternElementAttr, out UnionKeyOrId patternElement))
                {
                  FileReportWriter.AddError (node.Name.LocalName, item,
                    FileReport.ErrorType.InvalidValue);
                  continue;
                }
                this.patternElement = patternElement;
                continue;
              case XmlKind.t3:
                // Anchor, offsets and z-level are parsed straight into their fields, and failures
                // are reported as warnings rather than errors.
                if (node.AttribIteratorValue (out String anchorAttr) && Enum.TryParse (anchorAttr, out this.anchor))
                {
                  continue;
                }
                FileReportWriter.AddWarning (node.Name.LocalName, item,
                    FileReport.WarningType.ValueIgnored);
                continue;
              case XmlKind.t4:
                // The short overload of AttribIteratorValue writes the parsed value into offsetX
                // directly.
                if (node.AttribIteratorValue (out this.offsetX))
                {
                  continue;
                }
                FileReportWriter.AddWarning (node.Name.LocalName, item,
                    FileReport.WarningType.ValueIgnored);
                continue;
              case XmlKind.t5:
                if (node.AttribIteratorValue (out this.offsetY))
                {
                  continue;
                }

                FileReportWriter.AddWarning (node.Name.LocalName, item,
                    FileReport.WarningType.ValueIgnored);
                continue;
              case XmlKind.t6:
                if (node.AttribIteratorValue (out this.zIndex))
                {
                  continue;
                }
                FileReportWriter.AddWarning (node.Name.LocalName, item,
                    FileReport.WarningType.ValueIgnored);
                continue;
              case XmlKind.t7:
                // Only a value that parses as a Guid replaces the id; otherwise an invalid-value
                // error is reported.
                if (!node.AttribIteratorValue (out String idAttr) || !Guid.TryParse (idAttr, out Guid id))
                {
                  FileReportWriter.AddError (node.Name.LocalName, item,
                    FileReport.ErrorType.InvalidValue);
                  continue;
                }
                this.id = id;
                continue;
              default:
                // Unknown attributes are reported and skipped, so loading continues.
                FileReportWriter.AddWarning (node.Name.LocalName, item,
                    FileReport.WarningType.ValueIgnored);
                continue;
            }
          }
          // Child elements are walked after all attributes; a DefinitionBase child goes to the
          // base loader, and others are warned about.
          for (XmlKind item = node.ElementIteratorXmlKindFirst (out YElement? element); (int) item != -1; item = node.ElementIteratorXmlKindNext (element))
          {
            switch (item)
            {
              case XmlKind.DefinitionBase:
                if (!base.Load (element))
                {
                  // A failed base load aborts the whole load with false.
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
          FileReportWriter.AddError (node.Name.LocalName, node.Name.ToString (),
            FileReport.ErrorType.WrongNode, true);
          return false;

        default:
          FileReportWriter.AddError (node.Name.LocalName, "VersionAttribute",
            FileReport.ErrorType.VersionUnsupported);
          break;
      }
      // Attribute errors and warnings do not fail the load; only a wrong node or a failed base
      // load returns false.
      return true;
    }
    #endregion
  }
}
