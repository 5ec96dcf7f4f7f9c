using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData
{
  /// <summary>
  /// Comb and clamp data implementation.
  /// </summary>
  internal class CombAndClampData : ICombAndClampData
  {
    /// <summary>
    /// The change event.
    /// </summary>
    private readonly WeakEvent changedEvent = new WeakEvent();

    /// <summary>
    /// The modification interface
    /// </summary>
    private readonly IModifyEnqueue modifyParent;

    /// <summary>
    /// Value.
    /// </summary>
    private bool isCombthreadModule;

    /// <summary>
    /// Value.
    /// </summary>
    private bool isClampingAtCastOff;

    /// <summary>
    /// Value.
    /// </summary>
    private UnionKeKeyOrId pickupAfterPressOffModule;

    /// <summary>
    /// Value.
    /// </summary>
    private bool useClamp;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CombAndClampData"/> class.
    /// </summary>
    /// <param name="modifyParent">The modification interface.</param>
    public CombAndClampData(IModifyEnqueue modifyParent)
    {
      this.modifyParent = modifyParent;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CombAndClampData"/> class.
    /// </summary>
    public CombAndClampData()
    {
    }

    #endregion Constructors

    #region Events

    /// <summary>
    /// Raised when value of a properties has changed.
    /// </summary>
    public event EventHandler<EventArgs<CombAndClampDataProperties>> Changed
    {
      add
      {
        this.changedEvent.Add(value);
      }

      remove
      {
        this.changedEvent.Remove(value);
      }
    }

    #endregion Events

    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether this instance is combthread module.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is combthread module; otherwise, <c>false</c>.
    /// </value>
    public bool IsCombthreadModule
    {
      get
      {
        return this.isCombthreadModule;
      }

      set
      {
        if (this.isCombthreadModule != value)
        {
          // The undo task is recorded before the field changes, so it captures the old value. The
          // same order is used in every setter below.
          this.AddTransactionTask(this.isCombthreadModule, value, CombAndClampDataProperties.IsCombthreadModule);
          this.isCombthreadModule = value;
          // modifyParent is null when the parameterless constructor was used. In that case changes
          // are not reported upward, but events still fire.
          this.modifyParent?.SetModified();
          this.FireChangedEvent(CombAndClampDataProperties.IsCombthreadModule);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is clamping at cast off.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is clamping at cast off; otherwise, <c>false</c>.
    /// </value>
    public bool IsClampingAtCastOff
    {
      get
      {
        return this.isClampingAtCastOff;
      }

      set
      {
        if (this.isClampingAtCastOff != value)
        {
          this.AddTransactionTask(this.isClampingAtCastOff, value, CombAndClampDataProperties.IsClampingAtCastOff);
          this.isClampingAtCastOff = value;
          this.modifyParent?.SetModified();
          this.FireChangedEvent(CombAndClampDataProperties.IsClampingAtCastOff);
        }
      }
    }

    /// <summary>
    /// Gets or sets the pickup across module.
    /// </summary>
    /// <value>
    /// The pickup across module.
    /// </value>
    public UnionKeKeyOrId PickupAfterPressOffModule
    {
      get
      {
        return this.pickupAfterPressOffModule;
      }

      set
      {
        if (this.pickupAfterPressOffModule != value)
        {
          this.AddTransactionTask(this.pickupAfterPressOffModule, value, CombAndClampDataProperties.PickupAfterPressOffModule);
          // Tells the parent which module reference was released and which is now taken, passing
          // both the old and the new value. This must run before the field is overwritten.
          this.modifyParent?.UpdateModuleUsed(this.pickupAfterPressOffModule, value, this);
          this.pickupAfterPressOffModule = value;
          this.modifyParent?.SetModified();
          this.FireChangedEvent(CombAndClampDataProperties.PickupAfterPressOffModule);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether use clamp.
    /// </summary>
    /// <value>
    /// <c>true</c> if use clamp; otherwise, <c>false</c>.
    /// </value>
    public bool UseClamp
    {
      get
      {
        return this.useClamp;
      }

      set
      {
        if (this.useClamp != value)
        {
          this.AddTransactionTask(this.useClamp, value, CombAndClampDataProperties.UseClamp);
          this.useClamp = value;
          this.modifyParent?.SetModified();
          this.FireChangedEvent(CombAndClampDataProperties.UseClamp);
        }
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Copies to.
    /// </summary>
    /// <param name="target">The copy.</param>
    void ICombAndClampData.CopyTo(ICombAndClampData target)
    {
      // The cast throws InvalidCastException if target is any other ICombAndClampData
      // implementation.
      this.CopyTo((CombAndClampData)target);
    }

    /// <summary>
    /// copy to as clone.
    /// </summary>
    /// <param name="target">The target.</param>
    internal void CopyTo(CombAndClampData target)
    {
      // Copies go through the public setters rather than the fields, so on the target each
      // differing value adds an undo task, marks it modified and raises Changed.
      target.IsCombthreadModule = this.isCombthreadModule;
      target.IsClampingAtCastOff = this.isClampingAtCastOff;
      target.PickupAfterPressOffModule = this.pickupAfterPressOffModule;
      target.UseClamp = this.useClamp;
    }

    /// <summary>
    /// Raises the changed event.
    /// </summary>
    /// <param name="property">The property.</param>
    private void FireChangedEvent(CombAndClampDataProperties property)
    {
      this.changedEvent.FireEvent(this, new EventArgs<CombAndClampDataProperties>(property));
    }

    /// <summary>
    /// Called when [property changed].
    /// </summary>
    /// <param name="dataTaskRef">The data task reference.</param>
    /// <param name="processType">Type of the process.</param>
    /// <exception cref="System.ArgumentOutOfRangeException"></exception>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      // Replays one recorded change. Undo applies OldValue and redo applies NewValue. Each
      // assignment goes through the setter, which records a new task only if a transaction is
      // open.
      if (dataTaskRef.Property is CombAndClampDataProperties property)
      {
        switch (property)
        {
          case CombAndClampDataProperties.IsCombthreadModule:
            this.IsCombthreadModule = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;
          case CombAndClampDataProperties.IsClampingAtCastOff:
            this.IsClampingAtCastOff = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;
          case CombAndClampDataProperties.PickupAfterPressOffModule:
            this.PickupAfterPressOffModule = (processType == ProcessType.Undo) ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
            break;
          case CombAndClampDataProperties.UseClamp:
            this.UseClamp = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;
          default:
            // Only reached for a CombAndClampDataProperties value that has no case here.
            // Properties of any other enum type are ignored silently.
            throw new ArgumentOutOfRangeException ();
        }
      }
    }

    /// <summary>
    /// Adds the transaction task.
    /// </summary>
    /// <typeparam name="T">The type type of the property values.</typeparam>
    /// <param name="oldValue">The old value.</param>
    /// <param name="newValue">The new value.</param>
    /// <param name="property">The property.</param>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
      // Outside an open transaction, or with no manager instance, nothing is recorded and the
      // change cannot be undone.
      TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen<T>(this, oldValue, newValue, property);
    }

    /// <summary>
    /// Saves.
    /// </summary>
    /// <param name="schema">The schema.</param>
    /// <param name="targetNode">The target node.</param>
    /// <returns><c>Node</c> or null in the failure event.</returns>
    /// <exception cref="VersionNotFoundException">
    /// </exception>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
      // -1 means this dataset is not part of the schema, and Save then writes nothing and returns
      // null. Only version 2 can be written; any other version throws.
      int version = schema[StorageDataIdentifier.dataset162];
      if (version != -1)
      {
        switch (version)
        {
          case 2:
            // False booleans and an empty module are left out. Load keeps the field default for
            // anything absent, so these defaults must stay in line with the field initial values.
            if (this.isCombthreadModule)
            {
              targetNode.SetAttributeValue(XmlKind.CombAndClampDataIsCombthreadModuleAttribute, this.isCombthreadModule);
            }

            if (this.isClampingAtCastOff)
            {
              targetNode.SetAttributeValue(XmlKind.CombAndClampDataIsClampingAtCastOffAttribute, this.isClampingAtCastOff);
            }

            if (this.useClamp)
            {
              targetNode.SetAttributeValue(XmlKind.CombAndClampDataUseClampAttribute, this.useClamp);
            }

            if (!this.pickupAfterPressOffModule.IsEmpty)
            {
              targetNode.SetAttributeValue(XmlKind.CombAndClampDataPickupModuleAttribute, this.pickupAfterPressOffModule);
            }

            // The version attribute is added only when there is other content. A node left with
            // all default values therefore gets no attributes and the method returns null.
            if (targetNode.HasAttributes || targetNode.HasElements)
            {
              targetNode.SetAttributeValue(XmlKind.VersionAttribute, version);
            }

            break;

          default:
            throw new VersionNotFoundException (this.GetType().FullName + ": " + version);
        }

        if (!(targetNode.HasAttributes))
        {
          return null;
        }

        return targetNode;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Loads from the specified node.
    /// </summary>
    /// <param name="node">The node to load from.</param>
    /// <returns><c>True</c> to continue reading after error. Otherwise <c>false</c> immediately abort reading.</returns>
    public bool Load(YElement node)
    {
      // -1 means the node has no version attribute. This is treated as a fatal wrong-node error,
      // and reading stops.
      int schemaVersion = node.VersionAttribute();
      switch (schemaVersion)
      {
        case -1:
          FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
          return false;
        case 1:
          // Version 1 files carry a separate use-pickup flag. It is parsed here only to decide
          // whether the stored module should be discarded.
          bool? ignored = null;
          for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext())
          {
            switch (xmlKind)
            {
              case XmlKind.VersionAttribute:
                break;

              case XmlKind.CombAndClampDataIsCombthreadModuleAttribute:
                // Reading goes straight into the field, bypassing the setter, so loading records
                // no undo task, raises no event and does not mark the document modified.
                if (!node.AttribIteratorValue(out isCombthreadModule))
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              case XmlKind.CombAndClampDataIsClampingAtCastOffAttribute:
                if (!node.AttribIteratorValue(out isClampingAtCastOff))
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              case XmlKind.CombAndClampDataUseClampAttribute:
                if (!node.AttribIteratorValue(out useClamp))
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              case XmlKind.CombAndClampDataUsePickupAttribute:
                bool value;
                if (!node.AttribIteratorValue(out value))
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                  break;
                }
                ignored = value;
                break;

              case XmlKind.CombAndClampDataPickupModuleAttribute:
                // When parsing fails, the error is reported but reading continues. The value left
                // in the field comes from TryParse.
                if (!(node.AttribIteratorValue(out string stringUsePickup) && UnionKeKeyOrId.TryParse(stringUsePickup, out pickupAfterPressOffModule)))
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              default:
                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          // is only a temporary value next load insert module at cast off.
          if (ignored == false)
          {
            // Assigned directly to the field, so UpdateModuleUsed is not called for the dropped
            // module.
            this.pickupAfterPressOffModule = KeKey16.Empty;
          }
          break;
        case 2:
          for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext())
          {
            switch (xmlKind)
            {
              case XmlKind.VersionAttribute:
                break;

              case XmlKind.CombAndClampDataIsCombthreadModuleAttribute:
                if (!node.AttribIteratorValue(out isCombthreadModule))
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              case XmlKind.CombAndClampDataIsClampingAtCastOffAttribute:
                if (!node.AttribIteratorValue(out isClampingAtCastOff))
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              case XmlKind.CombAndClampDataUseClampAttribute:
                if (!node.AttribIteratorValue(out useClamp))
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              case XmlKind.CombAndClampDataPickupModuleAttribute:
                if (!(node.AttribIteratorValue(out string stringUsePickup) && UnionKeKeyOrId.TryParse(stringUsePickup, out pickupAfterPressOffModule)))
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              default:
                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          break;
        default:
          // An unknown version is reported as non-fatal and skipped. The method still returns
          // true, so the caller goes on reading other nodes, and this object keeps its current
          // values.
          FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
          break;
      }
      return true;
    }
    #endregion Methods
  }
}
