/*
 * Holds four integer stepping values, width and height for narrowing and widening, and keeps them
 * in step with undo, the owning parent and the XML file. A setter that sees a new value records an
 * undo task while a transaction is open, stores the value, marks the parent modified and raises
 * Changed with the property. Process replays such a task through the same setters. Save and Load
 * map the values to versioned attributes, and Relocate swaps the parent.
 */
using System;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
  internal class SteppingPresetRef : ISteppingPresetRef, IDataContractRef, IDataContract
  {
    public SteppingPresetRef(IModifyEnqueue modifyParent)
    {
      this.modifyParent = modifyParent;
    }
    /// <summary>
    /// Reads this object's fields but writes through the target's properties, so whatever the
    /// target's setters do on a change happens there.
    /// </summary>
    public void CopyTo(ISteppingPresetRef target)
    {
      target.StepWidthNarrowing = stepWidthNarrowing;
      target.StepHeightNarrowing = stepHeightNarrowing;
      target.StepWidthWidening = stepWidthWidening;
      target.StepHeightWidening = stepHeightWidening;
    }
    /// <summary>
    /// Handlers are kept in the WeakEvent held by changedEvent rather than in a plain delegate
    /// field.
    /// </summary>
    public event EventHandler<EventArgs<SteppingPresetRefProperties>> Changed
    {
      add
      {
        changedEvent.Add(value);
      }

      remove
      {
        changedEvent.Remove(value);
      }
    }
    public int StepWidthNarrowing
    {
      get
      {
        return stepWidthNarrowing;
      }

      set
      {
        // Equal values return at once: no undo task, no modified mark and no event.
        if (stepWidthNarrowing != value)
        {
          // The task is added before the field is overwritten, so it still captures the previous
          // value for undo.
          AddTransactionTask(stepWidthNarrowing, value, SteppingPresetRefProperties.StepWidthNarrowing);
          stepWidthNarrowing = value;
          modifyParent?.SetModified();
          FireChangedEvent(SteppingPresetRefProperties.StepWidthNarrowing);
        }
      }
    }
    public int StepHeightNarrowing
    {
      get
      {
        return stepHeightNarrowing;
      }

      set
      {
        if (stepHeightNarrowing != value)
        {
          AddTransactionTask(stepHeightNarrowing, value, SteppingPresetRefProperties.StepHeightNarrowing);
          stepHeightNarrowing = value;
          modifyParent?.SetModified();
          FireChangedEvent(SteppingPresetRefProperties.StepHeightNarrowing);
        }
      }
    }
    public int StepWidthWidening
    {
      get
      {
        return stepWidthWidening;
      }

      set
      {
        if (stepWidthWidening != value)
        {
          AddTransactionTask(stepWidthWidening, value, SteppingPresetRefProperties.StepWidthWidening);
          stepWidthWidening = value;
          modifyParent?.SetModified();
          FireChangedEvent(SteppingPresetRefProperties.StepWidthWidening);
        }
      }
    }
    public int StepHeightWidening
    {
      get
      {
        return stepHeightWidening;
      }

      set
      {
        if (stepHeightWidening != value)
        {
          AddTransactionTask(stepHeightWidening, value, SteppingPresetRefProperties.StepHeightWidening);
          stepHeightWidening = value;
          modifyParent?.SetModified();
          FireChangedEvent(SteppingPresetRefProperties.StepHeightWidening);
        }
      }
    }
    /// <summary>
    /// After relocation, modification marks go to the new parent; passing null also stops undo
    /// tasks from being recorded.
    /// </summary>
    internal void Relocate(IModifyEnqueue newParent)
    {
      modifyParent = newParent;
    }
    private void FireChangedEvent(SteppingPresetRefProperties property)
    {
      changedEvent.FireEvent(this, new EventArgs<SteppingPresetRefProperties>(property));
    }
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
      // Without a parent nothing is recorded, and a null transaction manager instance is skipped
      // by the null-conditional call.
      if (modifyParent != null)
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }
    /// <summary>
    /// Tasks for other property enums are ignored. A matching task is cast to its int form; Undo
    /// applies OldValue and any other process type NewValue, so undoing a change from 3 to 5
    /// assigns 3. The assignment goes through the setter, so a differing value marks the parent and
    /// fires Changed.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      if (dataTaskRef.Property is SteppingPresetRefProperties)
      {
        var typedTaskRef = (IDataTaskRef<int>)dataTaskRef;
        switch ((SteppingPresetRefProperties)dataTaskRef.Property)
        {
          case SteppingPresetRefProperties.StepWidthNarrowing:
            StepWidthNarrowing = (processType == ProcessType.Undo) ? typedTaskRef.OldValue : typedTaskRef.NewValue;
            break;
          case SteppingPresetRefProperties.StepHeightNarrowing:
            StepHeightNarrowing = (processType == ProcessType.Undo) ? typedTaskRef.OldValue : typedTaskRef.NewValue;
            break;
          case SteppingPresetRefProperties.StepWidthWidening:
            StepWidthWidening = (processType == ProcessType.Undo) ? typedTaskRef.OldValue : typedTaskRef.NewValue;
            break;
          case SteppingPresetRefProperties.StepHeightWidening:
            StepHeightWidening = (processType == ProcessType.Undo) ? typedTaskRef.OldValue : typedTaskRef.NewValue;
            break;
          default:
            // A SteppingPresetRefProperties value outside the four handled members throws.
            throw new ArgumentOutOfRangeException();
        }
      }
    }
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
      // The schema picks the format: -1 skips saving and returns null, 1 writes attributes, and
      // any other value throws VersionNotFoundException.
      var version = schema[StorageDataIdentifier.dataset193];
      switch (version)
      {
        case -1:
          return null;
        case 1:
          // Zero values are not written; Load leaves the field of an absent attribute untouched,
          // so a fresh instance reads it back as 0.
          if (stepWidthNarrowing != 0)
          {
            targetNode.SetAttributeValue(XmlKind.StepWidthNarrowing, stepWidthNarrowing);
          }
          if (stepHeightNarrowing != 0)
          {
            targetNode.SetAttributeValue(XmlKind.StepHeightNarrowing, stepHeightNarrowing);
          }
          if (stepWidthWidening != 0)
          {
            targetNode.SetAttributeValue(XmlKind.StepWidthWidening, stepWidthWidening);
          }
          if (stepHeightWidening != 0)
          {
            targetNode.SetAttributeValue(XmlKind.StepHeightWidening, stepHeightWidening);
          }
          // The version attribute is added only when the node already carries something, so all
          // four values zero on an empty node leave it bare.
          if ((targetNode.HasAttributes || targetNode.HasElements))
          {
            targetNode.SetAttributeValue("v", version);
          }
          break;
        default:
          throw new VersionNotFoundException(GetType().FullName + ": " + version);
      }
      // Any attribute on the node, including v, makes the node the result.
      return targetNode.HasAttributes ? targetNode : null;
    }
    public bool Load(YElement node)
    {
      // Only version 1 is read; any other version is reported as unsupported and Load returns
      // false without touching the fields.
      var version = node.VersionAttribute();
      switch (version)
      {
        case 1:
          // Walks the node's attributes with its own iterator and writes straight into the fields,
          // bypassing the setters: no undo task, no modified mark, no event.
          for (var key = node.AttribIteratorXmlKindFirst(); key != XmlKind.NoAttribute; key = node.AttribIteratorXmlKindNext())
          {
            switch (key)
            {
              case XmlKind.VersionAttribute:
                continue;
              case XmlKind.StepWidthNarrowing:
                // An unreadable value is reported as an error, but the loop continues and Load
                // still returns true.
                if (!node.AttribIteratorValue(out stepWidthNarrowing))
                {
                  FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue);
                }
                continue;
              case XmlKind.StepHeightNarrowing:
                if (!node.AttribIteratorValue(out stepHeightNarrowing))
                {
                  FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue);
                }
                continue;
              case XmlKind.StepWidthWidening:
                if (!node.AttribIteratorValue(out stepWidthWidening))
                {
                  FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue);
                }
                continue;
              case XmlKind.StepHeightWidening:
                if (!node.AttribIteratorValue(out stepHeightWidening))
                {
                  FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue);
                }
                continue;
              default:
                // Unknown attributes only produce a warning.
                FileReportWriter.AddWarning(node.Name.LocalName, key, FileReport.WarningType.ValueIgnored);
                continue;
            }
          }
          break;
        default:
          FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
          return false;
      }
      return true;
    }
    private readonly WeakEvent changedEvent = new WeakEvent();
    /// <summary>
    /// Null when there is no parent, which turns off undo recording and modification marks.
    /// </summary>
    private IModifyEnqueue modifyParent;
    private int stepWidthNarrowing;
    private int stepHeightNarrowing;
    private int stepWidthWidening;
    private int stepHeightWidening;
  }
}
