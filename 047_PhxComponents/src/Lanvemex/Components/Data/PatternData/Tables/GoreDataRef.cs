/*
 * GoreDataRef holds four gore settings for a table shape line: the bind-off flag, row alignment,
 * rows in the gore and additional rows. Each setter records an undo task, marks the owning shape
 * line modified and raises Changed. Process replays a recorded task for undo or redo by assigning
 * through those same setters. Save writes only the non-default values as version 1 attributes, and
 * Load reads them back straight into the fields. An instance made without a shape line is bare and
 * records no transaction tasks.
 */
using System;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
  #region Interface
  #endregion

  /// <summary>
  /// The shape line passed to the constructor decides whether edits take part in transactions; see
  /// IsBare and AddTransactionTask.
  /// </summary>
  class GoreDataRef : IGoreDataRef, IDataContractRef
  {
    #region Contructors
    /// <summary>
    /// With this constructor tableItemShapeLine stays null, so the instance is bare: setters still
    /// store values and raise Changed, but they record no undo task and mark nothing modified.
    /// </summary>
    public GoreDataRef()
    {
    }

    /// <summary>
    /// The shape line is fixed here for the object's lifetime because the field is readonly.
    /// </summary>
    public GoreDataRef([NotNull] TableItemRefShapeLine tableItemShapeLine)
    {
      this.tableItemShapeLine = tableItemShapeLine;
    }
    #endregion---------------------------

    #region IGoreDataRef-Explicit---------
    ITableItemRefShapeLine IGoreDataRef.TableItemShapeLine => tableItemShapeLine;
    #endregion----------------------------

    #region Function----------------------
    [CanBeNull]
    internal TableItemRefShapeLine TableItemShapeLine => tableItemShapeLine;
    #endregion------------------------
    #region Properties--------------------
    /// <summary>
    /// True only when no shape line was given, which is the case for the parameterless constructor.
    /// </summary>
    public bool IsBare => tableItemShapeLine == null;
    #endregion----------------------------

    #region Methods-----------------------
    /// <summary>
    /// Copies the four values through the target's property setters. The owning shape line and the
    /// Changed subscribers are not copied.
    /// </summary>
    public void CopyTo(IGoreDataRef target)
    {
      target.IsBindOff = isBindOff;
      target.IsAlignNumberOfRows = isAlignNumberOfRows;
      target.NumberOfRowsInGore = numberOfRowsInGore;
      target.NumberOfRowsAdditional = numberOfRowsAdditional;
    }
    #endregion-----------------------

    #region Event-------------------------
    /// <summary>
    /// Subscriptions are held in changedEvent rather than in a plain delegate field, and the event
    /// args name the property that changed.
    /// </summary>
    public event EventHandler<EventArgs<GoreDataRefProperties>> Changed
    {
      add { changedEvent.Add(value); }
      remove { changedEvent.Remove(value); }
    }
    #endregion--------------------------

    #region Values------------------------
    /// <summary>
    /// All four setters follow the same order and do nothing when the value is unchanged. The old
    /// value is recorded before the field is overwritten. Only then is the shape line marked
    /// modified and Changed fired, so handlers read the new value.
    /// </summary>
    public bool IsBindOff
    {
      get { return isBindOff; }
      set
      {
        if (isBindOff != value)
        {
          AddTransactionTask(isBindOff, value, GoreDataRefProperties.IsBindOff);
          isBindOff = value;
          tableItemShapeLine?.SetModified();
          FireChangedEvent(GoreDataRefProperties.IsBindOff);
        }
      }
    }

    public bool IsAlignNumberOfRows
    {
      get { return isAlignNumberOfRows; }
      set
      {
        if (isAlignNumberOfRows != value)
        {
          AddTransactionTask(isAlignNumberOfRows, value, GoreDataRefProperties.IsAlignNumberOfRows);
          isAlignNumberOfRows = value;
          tableItemShapeLine?.SetModified();
          FireChangedEvent(GoreDataRefProperties.IsAlignNumberOfRows);
        }
      }
    }

    public short NumberOfRowsInGore
    {
      get { return numberOfRowsInGore; }
      set
      {
        if (numberOfRowsInGore != value)
        {
          AddTransactionTask(numberOfRowsInGore, value, GoreDataRefProperties.NumberOfRowsInGore);
          numberOfRowsInGore = value;
          tableItemShapeLine?.SetModified();
          FireChangedEvent(GoreDataRefProperties.NumberOfRowsInGore);
        }
      }
    }

    public short NumberOfRowsAdditional
    {
      get { return numberOfRowsAdditional; }
      set
      {
        if (numberOfRowsAdditional != value)
        {
          AddTransactionTask(numberOfRowsAdditional, value, GoreDataRefProperties.NumberOfRowsAdditional);
          numberOfRowsAdditional = value;
          tableItemShapeLine?.SetModified();
          FireChangedEvent(GoreDataRefProperties.NumberOfRowsAdditional);
        }
      }
    }
    #endregion----------------------------

    #region Methods-----------------------
    /// <summary>
    /// Raised by every setter after the field holds its new value.
    /// </summary>
    void FireChangedEvent(GoreDataRefProperties property)
    {
      changedEvent.FireEvent(this, new EventArgs<GoreDataRefProperties>(property));
    }
    #endregion-------------------------

    #region Events------------------------
    /// <summary>
    /// Records the change with the transaction manager only when the instance has a shape line and
    /// that shape line is not itself bare. When TransactionManagerAccess.Instance is null, nothing
    /// is recorded.
    /// </summary>
    void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
      if (IsBare)
        return;

      if (tableItemShapeLine != null && tableItemShapeLine.IsBare)
        return;

      TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }



    // IDataContractRef
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      // When the task's Property is not a GoreDataRefProperties value, the as-cast gives null and
      // the task is ignored. Each case casts to the typed task that matches the property, bool or
      // short. A task of another value type would throw InvalidCastException.
      switch (dataTaskRef.Property as GoreDataRefProperties?)
      {
        case null:
          break;
        case GoreDataRefProperties.IsBindOff:
          // Undo restores OldValue and any other process type applies NewValue. Going through the
          // setter raises Changed and marks the shape line modified again.
          IsBindOff = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
          break;
        case GoreDataRefProperties.IsAlignNumberOfRows:
          IsAlignNumberOfRows = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
          break;
        case GoreDataRefProperties.NumberOfRowsInGore:
          NumberOfRowsInGore = processType == ProcessType.Undo ? ((IDataTaskRef<short>)dataTaskRef).OldValue : ((IDataTaskRef<short>)dataTaskRef).NewValue;
          break;
        case GoreDataRefProperties.NumberOfRowsAdditional:
          NumberOfRowsAdditional = processType == ProcessType.Undo ? ((IDataTaskRef<short>)dataTaskRef).OldValue : ((IDataTaskRef<short>)dataTaskRef).NewValue;
          break;

        default:
          throw new ArgumentOutOfRangeException();
      }
    }


    // File Storeage
    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
      // A version of -1 means the schema does not store this dataset, and Save returns null
      // without touching the node.
      int version = schema[StorageDataIdentifier.dataset072];
      if (version != -1)
      {
        switch (version)
        {
          case 1:
            // Only non-default values are written. For example, isBindOff true with both counts 0
            // writes just s0 plus v=1, and if every value is default nothing is written.
            if (isBindOff)
              targetNode.SetAttributeValue("s0", isBindOff);

            if (isAlignNumberOfRows)
              targetNode.SetAttributeValue("s2", isAlignNumberOfRows);

            if (numberOfRowsInGore != 0)
              targetNode.SetAttributeValue("s3", numberOfRowsInGore);

            if (numberOfRowsAdditional != 0)
              targetNode.SetAttributeValue("s4", numberOfRowsAdditional);

            // The version attribute is added only if some value was written, so an all-default
            // object leaves the node empty.
            if (targetNode.HasAttributes)
              targetNode.SetAttributeValue("v", version);

            break;
          default:
            throw new VersionNotFoundException(GetType().FullName + ": " + version);
        }
        // Returning null for an empty node tells the caller there is nothing to store.
        return targetNode.HasAttributes ? targetNode : null;
      }
      return null;
    }


    public bool Load(YElement node)
    {
      // Only version 1 is understood. Any other version is reported and makes Load return false
      // before any field changes.
      int version = node.VersionAttribute();
      if (version == 1)
      {
        // Walks the node's attributes one at a time. Each recognised kind is read directly into
        // its field, bypassing the setters, so loading records no undo task and raises no Changed
        // event.
        for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
        {
          switch (xmlKind)
          {
            case XmlKind.Version:
              continue;

            case XmlKind.IsBindOff:
              // On a value that cannot be read, an error is reported and reading goes on with the
              // next attribute. Load still returns true.
              if (node.AttribIteratorValue(out isBindOff)) continue;
              FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
              continue;

            case XmlKind.IsAlignNumberOfRows:
              if (node.AttribIteratorValue(out isAlignNumberOfRows)) continue;
              FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
              continue;

            case XmlKind.NumberOfRowsInGore:
              if (node.AttribIteratorValue(out numberOfRowsInGore)) continue;
              FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
              continue;

            case XmlKind.NumberOfRowsAdditional:
              if (node.AttribIteratorValue(out numberOfRowsAdditional)) continue;
              FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
              continue;
          }
          // Reached only for attribute kinds that no case handles; such attributes are reported as
          // ignored.
          FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
        }
      }
      else
      {
        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
        return false;
      }
      return true;
    }
    #endregion----------------------------

    #region Member------------------------

    readonly TableItemRefShapeLine tableItemShapeLine;
    readonly WeakEvent changedEvent = new WeakEvent();

    bool isBindOff;
    bool isAlignNumberOfRows; // set true, if full rows alignment is wanted.
    short numberOfRowsInGore; // after 0 => so many rows in gore - not align
    short numberOfRowsAdditional; // after 0 => some additional rows +/-
    #endregion----------------------------

  }
}
