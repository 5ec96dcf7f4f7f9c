/*
 * Keeps one set of curve settings (step widths and limits, minimum step heights, bind-off, rib,
 * height calculation and the FairIsle counts) for a single TableItemRefShapeLine, with undo
 * support, change notification and XML persistence. Every setter follows one path: ignore an equal
 * value, hand the old and new value to the transaction manager, store the field, mark the owning
 * line modified, then raise Changed. Process replays a recorded old or new value back through
 * those same setters. Save writes only values that differ from the field initializers, and Load
 * assigns fields directly, so the initializers also serve as the defaults for anything absent from
 * the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Each instance belongs to the one shape line passed to the constructor. That line decides through
/// IsBare whether edits are recorded, and it is marked modified on every setter change.
/// </summary>
internal class CurveParameterRef : ICurveParameterRef, IDataContractRef, IDataContract
{
    /// <summary>
    /// Value that the attribute and element iterators in Load return once they run out; both loops
    /// there stop on it.
    /// </summary>
    private const XmlKind IteratorEnd = (XmlKind)(-1);

    [NotNull]
    private readonly TableItemRefShapeLine tableItemShapeLine;

    /// <summary>
    /// Holds the subscribers of Changed; FireChangedEvent raises the event through it with this
    /// instance as sender.
    /// </summary>
    private readonly WeakEvent changedEvent = new();

    /// <summary>
    /// Starts at 0, the value for which Save omits f2.
    /// </summary>
    private byte heightOffset;

    /// <summary>
    /// Save omits f0 while the value equals this initializer, and Load leaves the field untouched
    /// when f0 is absent.
    /// </summary>
    private HeightCalculationKind heightCalculationKind = HeightCalculationKind.LineEndRowToHeightFactor;

    /// <summary>
    /// Starts at 2. Save skips f1 while the value is 2, and Load keeps the initializer when f1 is
    /// missing, so this initializer and the check in Save must stay equal.
    /// </summary>
    private byte heightFactor = 2;

    /// <summary>
    /// Starts at the enum's zero value, which Save does not write as e5.
    /// </summary>
    private ShapeMultiStepCountType countTypeFairIsle;

    /// <summary>
    /// Starts at 2, matching the value Save omits for e1.
    /// </summary>
    private int countStepMarksFairIsle = 2;

    /// <summary>
    /// Starts at 1, but Save writes d9 unconditionally, so this default only shows through for
    /// nodes that lack d9.
    /// </summary>
    private int countStepsFairIsle = 1;

    /// <summary>
    /// False is the default; Save writes d7 only when true.
    /// </summary>
    private bool isBindOffAndNarrowingInOneRow;

    /// <summary>
    /// False is the default; Save writes c9 only when true.
    /// </summary>
    private bool isCurveBindOffAllowed;

    private int minStepHeightAtEnd;

    private int minStepHeightNarrowing;

    private int minStepHeightWidening;

    /// <summary>
    /// 0.0 is the default; Save writes d5 only for other values.
    /// </summary>
    private double percentualBindOffWidth;

    /// <summary>
    /// Starts at 2. Save omits d6 at 2, and Load also falls back to 2 when d6 cannot be read.
    /// </summary>
    private int bindOffWidthInStitches = 2;

    private bool isFixedBindOffWidthInStitches;

    /// <summary>
    /// Null until set or loaded. Save writes one d8 child per entry, and Load replaces the field
    /// only when it finds at least one d8 child.
    /// </summary>
    private Position<int>[] predefinedStepsBasePoints;

    /// <summary>
    /// The enum's zero value is the default; Save writes d3 only for other values, and RibWidth
    /// derives from this field.
    /// </summary>
    private RibType ribType;

    private int stepWidthNarrowing;

    /// <summary>
    /// Starts at 3, matching the c3 check in Save.
    /// </summary>
    private int stepWidthNarrowingMax = 3;

    private int stepWidthNarrowingUpperLimit;

    private int stepWidthWidening;

    /// <summary>
    /// Starts at 2, matching the c6 check in Save.
    /// </summary>
    private int stepWidthWideningMax = 2;

    private int stepWidthWideningUpperLimit;

    /// <summary>
    /// Save omits e9 while the value equals this initializer.
    /// </summary>
    private SteppingHeight steppingHeightOption = SteppingHeight.OnEvenNumberedRows;

    /// <summary>
    /// The line is stored as is. Every setter and AddTransactionTask dereference it, so it must not
    /// be null, as the annotation states.
    /// </summary>
    public CurveParameterRef([NotNull] TableItemRefShapeLine tableItemShapeLine)
    {
        this.tableItemShapeLine = tableItemShapeLine;
    }

    /// <summary>
    /// Callers holding the interface get the line as its interface type, while the internal
    /// property below gives this assembly the concrete type.
    /// </summary>
    ITableItemRefShapeLine ICurveParameterRef.TableItemShapeLine => this.tableItemShapeLine;

    [NotNull]
    internal TableItemRefShapeLine TableItemShapeLine => this.tableItemShapeLine;

    /// <summary>
    /// Copies every stored setting through the target's public setters, so the target applies its
    /// own change tracking to each value that differs. RibWidth is left out because it is computed
    /// from RibType. The base points array is handed over as a reference, with no copy made here.
    /// </summary>
    public void CopyTo(ICurveParameterRef target)
    {
        target.HeightCalculationKind = heightCalculationKind;
        target.HeightFactor = heightFactor;
        target.HeightOffset = heightOffset;
        target.CountStepMarksFairIsle = countStepMarksFairIsle;
        target.CountStepsFairIsle = countStepsFairIsle;
        target.CountTypeFairIsle = countTypeFairIsle;
        target.IsBindOffAndNarrowingInOneRow = isBindOffAndNarrowingInOneRow;
        target.IsCurveBindOffAllowed = isCurveBindOffAllowed;
        target.MinStepHeightAtEnd = minStepHeightAtEnd;
        target.MinStepHeightNarrowing = minStepHeightNarrowing;
        target.MinStepHeightWidening = minStepHeightWidening;
        target.PercentualBindOffWidth = percentualBindOffWidth;
        target.BindOffWidthInStitches = bindOffWidthInStitches;
        target.IsFixedBindOffWidthInStitches = isFixedBindOffWidthInStitches;
        target.PredefinedStepsBasePoints = predefinedStepsBasePoints;
        target.RibType = ribType;
        target.StepWidthNarrowing = stepWidthNarrowing;
        target.StepWidthNarrowingMax = stepWidthNarrowingMax;
        target.StepWidthNarrowingUpperLimit = stepWidthNarrowingUpperLimit;
        target.StepWidthWidening = stepWidthWidening;
        target.StepWidthWideningMax = stepWidthWideningMax;
        target.StepWidthWideningUpperLimit = stepWidthWideningUpperLimit;
        target.SteppingHeightOption = steppingHeightOption;
    }

    /// <summary>
    /// The argument names the property that changed. A RibType change raises the event twice, once
    /// for RibType and once for RibWidth.
    /// </summary>
    public event EventHandler<EventArgs<CurveParameterRefProperties>> Changed
    {
        add => this.changedEvent.Add(value);
        remove => this.changedEvent.Remove(value);
    }

    public HeightCalculationKind HeightCalculationKind
    {
        get
        {
            return this.heightCalculationKind;
        }

        set
        {
            // The equality guard means that assigning the current value records no undo step,
            // marks nothing modified and raises no event. Every other setter below repeats this
            // pattern.
            if (this.heightCalculationKind != value)
            {
                // Recorded before Changed is raised, so any edits that a handler makes in response
                // are recorded after this one.
                this.AddTransactionTask(this.heightCalculationKind, value, CurveParameterRefProperties.HeightCalculationKind);
                this.heightCalculationKind = value;
                // Marks the owning line modified. Load does not reach this step because it writes
                // the fields directly.
                this.tableItemShapeLine.SetModified();
                this.FireChangedEvent(CurveParameterRefProperties.HeightCalculationKind);
            }
        }
    }

    public byte HeightFactor
    {
      get
      {
        return this.heightFactor;
      }

      set
      {
        if (this.heightFactor != value)
        {
            // The generic type here is byte, which Process must cast back to when replaying
            // HeightFactor.
            this.AddTransactionTask(this.heightFactor, value, CurveParameterRefProperties.HeightFactor);
            this.heightFactor = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.HeightFactor);
        }
      }
    }

    public byte HeightOffset
    {
      get
      {
        return this.heightOffset;
      }

      set
      {
        if (this.heightOffset != value)
        {
          this.AddTransactionTask(this.heightOffset, value, CurveParameterRefProperties.HeightOffset);
          this.heightOffset = value;
          this.tableItemShapeLine.SetModified();
          this.FireChangedEvent(CurveParameterRefProperties.HeightOffset);
        }
      }
    }

    public int CountStepMarksFairIsle
    {
      get
      {
        return this.countStepMarksFairIsle;
      }

      set
      {
        if (this.countStepMarksFairIsle != value)
        {
          this.AddTransactionTask(this.countStepMarksFairIsle, value, CurveParameterRefProperties.CountStepMarksFairIsle);
          this.countStepMarksFairIsle = value;
          this.tableItemShapeLine.SetModified();
          this.FireChangedEvent(CurveParameterRefProperties.CountStepMarksFairIsle);
        }
      }
    }

    public int CountStepsFairIsle
    {
      get
      {
        return this.countStepsFairIsle;
      }

      set
      {
        if (this.countStepsFairIsle != value)
        {
          this.AddTransactionTask(this.countStepsFairIsle, value, CurveParameterRefProperties.CountStepsFairIsle);
          this.countStepsFairIsle = value;
          this.tableItemShapeLine.SetModified();
          this.FireChangedEvent(CurveParameterRefProperties.CountStepsFairIsle);
        }
      }
    }

    public ShapeMultiStepCountType CountTypeFairIsle
    {
      get
      {
        return this.countTypeFairIsle;
      }

      set
      {
        if (this.countTypeFairIsle != value)
        {
            this.AddTransactionTask(this.countTypeFairIsle, value, CurveParameterRefProperties.CountTypeFairIsle);
            this.countTypeFairIsle = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.CountTypeFairIsle);
        }
      }
    }

    public bool IsBindOffAndNarrowingInOneRow
    {
      get
      {
        return this.isBindOffAndNarrowingInOneRow;
      }

      set
      {
        if (this.isBindOffAndNarrowingInOneRow != value)
        {
                    this.AddTransactionTask(this.isBindOffAndNarrowingInOneRow, value, CurveParameterRefProperties.IsBindOffAndNarrowingInOneRow);
            this.isBindOffAndNarrowingInOneRow = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.IsBindOffAndNarrowingInOneRow);
        }
      }
    }

    public bool IsCurveBindOffAllowed
    {
      get
      {
        return this.isCurveBindOffAllowed;
      }

      set
      {
        if (this.isCurveBindOffAllowed != value)
        {
            this.AddTransactionTask(this.isCurveBindOffAllowed, value, CurveParameterRefProperties.IsCurveBindOffAllowed);
            this.isCurveBindOffAllowed = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.IsCurveBindOffAllowed);
        }
      }
    }

    public int MinStepHeightAtEnd
    {
      get
      {
        return this.minStepHeightAtEnd;
      }

      set
      {
        if (this.minStepHeightAtEnd != value)
        {
            this.AddTransactionTask(this.minStepHeightAtEnd, value, CurveParameterRefProperties.MinStepHeightAtEnd);
            this.minStepHeightAtEnd = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.MinStepHeightAtEnd);
        }
      }
    }

    public int MinStepHeightNarrowing
    {
      get
      {
        return this.minStepHeightNarrowing;
      }

      set
      {
        if (this.minStepHeightNarrowing != value)
        {
            this.AddTransactionTask(this.minStepHeightNarrowing, value, CurveParameterRefProperties.MinStepHeightNarrowing);
            this.minStepHeightNarrowing = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.MinStepHeightNarrowing);
        }
      }
    }

    public int MinStepHeightWidening
    {
      get
      {
        return this.minStepHeightWidening;
      }

      set
      {
        if (this.minStepHeightWidening != value)
        {
            this.AddTransactionTask(this.minStepHeightWidening, value, CurveParameterRefProperties.MinStepHeightWidening);
            this.minStepHeightWidening = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.MinStepHeightWidening);
        }
      }
    }

    public double PercentualBindOffWidth
    {
      get
      {
        return this.percentualBindOffWidth;
      }

      set
      {
        // Uses double.Equals rather than !=, so assigning NaN when the field already holds NaN
        // counts as no change, and switching between 0.0 and -0.0 is also ignored.
        if (!this.percentualBindOffWidth.Equals(value))
        {
            this.AddTransactionTask(this.percentualBindOffWidth, value, CurveParameterRefProperties.PercentualBindOffWidth);
            this.percentualBindOffWidth = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.PercentualBindOffWidth);
        }
      }
    }

    public int BindOffWidthInStitches
    {
      get
      {
        return this.bindOffWidthInStitches;
      }

      set
      {
        if (this.bindOffWidthInStitches != value)
        {
            this.AddTransactionTask(this.bindOffWidthInStitches, value, CurveParameterRefProperties.BindOffWidthInStitches);
            this.bindOffWidthInStitches = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.BindOffWidthInStitches);
        }
      }
    }

    public bool IsFixedBindOffWidthInStitches
    {
      get
      {
        return this.isFixedBindOffWidthInStitches;
      }

      set
      {
        if (this.isFixedBindOffWidthInStitches != value)
        {
            this.AddTransactionTask(this.isFixedBindOffWidthInStitches, value, CurveParameterRefProperties.IsFixedBindOffWidthInStitches);
            this.isFixedBindOffWidthInStitches = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.IsFixedBindOffWidthInStitches);
        }
      }
    }

    public Position<int>[] PredefinedStepsBasePoints
    {
      get
      {
        return this.predefinedStepsBasePoints;
      }

      set
      {
        // Compared by reference: a different array holding the same points counts as a change and
        // is recorded. Editing elements of the current array in place bypasses this setter and
        // triggers nothing.
        if (this.predefinedStepsBasePoints != value)
        {
            this.AddTransactionTask(this.predefinedStepsBasePoints, value, CurveParameterRefProperties.PredefinedStepsBasePoints);
            this.predefinedStepsBasePoints = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.PredefinedStepsBasePoints);
        }
      }
    }

    public RibType RibType
    {
      get
      {
        return this.ribType;
      }

      set
      {
        if (this.ribType != value)
        {
            this.AddTransactionTask(this.ribType, value, CurveParameterRefProperties.RibType);
            this.ribType = value;
            this.tableItemShapeLine.SetModified();
            // RibWidth has no field of its own, so its listeners are notified here whenever its
            // source, RibType, changes.
            this.FireChangedEvent(CurveParameterRefProperties.RibType);
            this.FireChangedEvent(CurveParameterRefProperties.RibWidth);
        }
      }
    }

    /// <summary>
    /// The returned value equals the sum of the two numbers in each member name; for example,
    /// Rib2x3 returns 2 + 3 = 5. RibNone and any value outside the listed members return 0.
    /// </summary>
    public int RibWidth
    {
      get
      {
        switch (this.ribType)
        {
          case RibType.Rib1x2:
            return 3;
          case RibType.Rib1x3:
            return 4;
          case RibType.Rib2x1:
            return 3;
          case RibType.Rib2x2:
            return 4;
          case RibType.Rib2x3:
            return 5;
          case RibType.Rib3x1:
            return 4;
          case RibType.Rib3x2:
            return 5;
          case RibType.Rib3x3:
            return 6;
          case RibType.RibNone:
            return 0;
          default:
            return 0;
        }
      }
    }

    public int StepWidthNarrowing
    {
      get
      {
        return this.stepWidthNarrowing;
      }

      set
      {
        if (this.stepWidthNarrowing != value)
        {
            this.AddTransactionTask(this.stepWidthNarrowing, value, CurveParameterRefProperties.StepWidthNarrowing);
            this.stepWidthNarrowing = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.StepWidthNarrowing);
        }
      }
    }

    public int StepWidthNarrowingMax
    {
      get
      {
        return this.stepWidthNarrowingMax;
      }

      set
      {
        if (this.stepWidthNarrowingMax != value)
        {
            this.AddTransactionTask(this.stepWidthNarrowingMax, value, CurveParameterRefProperties.StepWidthNarrowingMax);
            this.stepWidthNarrowingMax = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.StepWidthNarrowingMax);
        }
      }
    }

    public int StepWidthNarrowingUpperLimit
    {
      get
      {
        return this.stepWidthNarrowingUpperLimit;
      }

      set
      {
        if (this.stepWidthNarrowingUpperLimit != value)
        {
            this.AddTransactionTask(this.stepWidthNarrowingUpperLimit, value, CurveParameterRefProperties.StepWidthNarrowingUpperLimit);
            this.stepWidthNarrowingUpperLimit = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.StepWidthNarrowingUpperLimit);
        }
      }
    }

    public int StepWidthWidening
    {
      get
      {
        return this.stepWidthWidening;
      }

      set
      {
        if (this.stepWidthWidening != value)
        {
            this.AddTransactionTask(this.stepWidthWidening, value, CurveParameterRefProperties.StepWidthWidening);
            this.stepWidthWidening = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.StepWidthWidening);
        }
      }
    }

    public int StepWidthWideningMax
    {
      get
      {
        return this.stepWidthWideningMax;
      }

      set
      {
        if (this.stepWidthWideningMax != value)
        {
            this.AddTransactionTask(this.stepWidthWideningMax, value, CurveParameterRefProperties.StepWidthWideningMax);
            this.stepWidthWideningMax = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.StepWidthWideningMax);
        }
      }
    }

    public int StepWidthWideningUpperLimit
    {
      get
      {
        return this.stepWidthWideningUpperLimit;
      }

      set
      {
        if (this.stepWidthWideningUpperLimit != value)
        {
            this.AddTransactionTask(this.stepWidthWideningUpperLimit, value, CurveParameterRefProperties.StepWidthWideningUpperLimit);
            this.stepWidthWideningUpperLimit = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.StepWidthWideningUpperLimit);
        }
      }
    }

    public SteppingHeight SteppingHeightOption
    {
      get
      {
        return this.steppingHeightOption;
      }

      set
      {
        if (this.steppingHeightOption != value)
        {
            this.AddTransactionTask(this.steppingHeightOption, value, CurveParameterRefProperties.SteppingHeightOption);
            this.steppingHeightOption = value;
            this.tableItemShapeLine.SetModified();
            this.FireChangedEvent(CurveParameterRefProperties.SteppingHeightOption);
        }
      }
    }

    /// <summary>
    /// Raised only after the field has been stored, so handlers that read properties see the new
    /// value.
    /// </summary>
    private void FireChangedEvent(CurveParameterRefProperties property)
    {
      this.changedEvent.FireEvent(this, new EventArgs<CurveParameterRefProperties>(property));
    }

    /// <summary>
    /// Skips recording for a bare line. Otherwise it passes the old value, the new value and the
    /// property key to the transaction manager. When its static Instance is null, nothing is
    /// recorded. Process later reads this key back from the task's Property to pick the field.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
      if (!this.tableItemShapeLine.IsBare)
      {
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
      }
    }

    /// <summary>
    /// Replays one recorded change. Undo takes the task's OldValue and any other ProcessType takes
    /// NewValue. The value goes through the public setter, so AddTransactionTask, SetModified and
    /// Changed run as they would for a normal edit.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      // A key of another enum type yields null and the task is ignored. A
      // CurveParameterRefProperties key with no case here throws.
      switch (dataTaskRef.Property as CurveParameterRefProperties?)
      {
        case null:
          break;
        case CurveParameterRefProperties.BindOffWidthInStitches:
          // Each cast must use the same type the setter passed to AddTransactionTask, for example
          // int here and byte for HeightFactor below. Changing a property's type therefore means
          // changing both places.
          this.BindOffWidthInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.HeightCalculationKind:
          this.HeightCalculationKind = processType == ProcessType.Undo ? ((IDataTaskRef<HeightCalculationKind>) dataTaskRef).OldValue : ((IDataTaskRef<HeightCalculationKind>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.HeightFactor:
          this.HeightFactor = processType == ProcessType.Undo ? ((IDataTaskRef<byte>) dataTaskRef).OldValue : ((IDataTaskRef<byte>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.HeightOffset:
          this.HeightOffset = processType == ProcessType.Undo ? ((IDataTaskRef<byte>) dataTaskRef).OldValue : ((IDataTaskRef<byte>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.CountStepMarksFairIsle:
          this.CountStepMarksFairIsle = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.CountStepsFairIsle:
          this.CountStepsFairIsle = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.IsBindOffAndNarrowingInOneRow:
          this.IsBindOffAndNarrowingInOneRow = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.IsCurveBindOffAllowed:
          this.IsCurveBindOffAllowed = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.MinStepHeightAtEnd:
          this.MinStepHeightAtEnd = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.MinStepHeightNarrowing:
          this.MinStepHeightNarrowing = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.MinStepHeightWidening:
          this.MinStepHeightWidening = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.PercentualBindOffWidth:
          this.PercentualBindOffWidth = processType == ProcessType.Undo ? ((IDataTaskRef<double>) dataTaskRef).OldValue : ((IDataTaskRef<double>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.IsFixedBindOffWidthInStitches:
          this.IsFixedBindOffWidthInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.PredefinedStepsBasePoints:
          // The recorded array instance itself is restored, matching the reference comparison in
          // the setter.
          this.PredefinedStepsBasePoints = processType == ProcessType.Undo ? ((IDataTaskRef<Position<int>[]>) dataTaskRef).OldValue : ((IDataTaskRef<Position<int>[]>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.RibType:
          this.RibType = processType == ProcessType.Undo ? ((IDataTaskRef<RibType>) dataTaskRef).OldValue : ((IDataTaskRef<RibType>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.StepWidthNarrowing:
          this.StepWidthNarrowing = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.StepWidthNarrowingMax:
          this.StepWidthNarrowingMax = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.StepWidthNarrowingUpperLimit:
          this.StepWidthNarrowingUpperLimit = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.StepWidthWidening:
          this.StepWidthWidening = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.StepWidthWideningMax:
          this.StepWidthWideningMax = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.StepWidthWideningUpperLimit:
          this.StepWidthWideningUpperLimit = processType == ProcessType.Undo ? ((IDataTaskRef<int>) dataTaskRef).OldValue : ((IDataTaskRef<int>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.SteppingHeightOption:
          this.SteppingHeightOption = processType == ProcessType.Undo ? ((IDataTaskRef<SteppingHeight>) dataTaskRef).OldValue : ((IDataTaskRef<SteppingHeight>) dataTaskRef).NewValue;
          break;
        case CurveParameterRefProperties.CountTypeFairIsle:
          this.CountTypeFairIsle = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeMultiStepCountType>) dataTaskRef).OldValue : ((IDataTaskRef<ShapeMultiStepCountType>) dataTaskRef).NewValue;
          break;
        default:
          // Reached for keys such as RibWidth, which no setter in this class records.
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Writes the settings into targetNode as attributes, in the layout selected by the schema
    /// entry dataset007. Returns the node, or null when the schema gives -1 or no attribute was
    /// set.
    /// </summary>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // A value of -1 means nothing is saved. 2 is the only layout handled here, and any other
        // value throws.
        int saveVersion = schema[StorageDataIdentifier.dataset007];
        switch (saveVersion)
        {
            case -1:
                return null;
            case 2:
            {
                // Each attribute is written only when its field differs from the initializer; for
                // example, stepWidthNarrowingMax becomes c3 only when it is not 3. Load leaves
                // absent attributes untouched, so a round trip restores the same values only into
                // an instance whose fields still hold their initializers.
                if (this.stepWidthNarrowing != 0)
                {
                    targetNode.SetAttributeValue("c1", this.stepWidthNarrowing);
                }

                if (this.StepWidthNarrowingUpperLimit != 0)
                {
                    targetNode.SetAttributeValue("c2", this.stepWidthNarrowingUpperLimit);
                }

                if (this.stepWidthNarrowingMax != 3)
                {
                    targetNode.SetAttributeValue("c3", this.stepWidthNarrowingMax);
                }

                if (this.stepWidthWidening != 0)
                {
                    targetNode.SetAttributeValue("c4", this.stepWidthWidening);
                }

                if (this.stepWidthWideningUpperLimit != 0)
                {
                    targetNode.SetAttributeValue("c5", this.stepWidthWideningUpperLimit);
                }

                if (this.stepWidthWideningMax != 2)
                {
                    targetNode.SetAttributeValue("c6", this.stepWidthWideningMax);
                }

                if (this.isCurveBindOffAllowed)
                {
                    targetNode.SetAttributeValue("c9", this.isCurveBindOffAllowed);
                }
                if (this.minStepHeightNarrowing != 0)
                {
                    targetNode.SetAttributeValue("d1", this.minStepHeightNarrowing);
                }

                if (this.minStepHeightWidening != 0)
                {
                    targetNode.SetAttributeValue("d2", this.minStepHeightWidening);
                }

                // Passed as object; the check skips the enum's zero value.
                if (this.ribType != default(RibType))
                {
                    targetNode.SetAttributeValue("d3", (object) this.ribType);
                }

                if (this.minStepHeightAtEnd != 0)
                {
                    targetNode.SetAttributeValue("d4", this.minStepHeightAtEnd);
                }

                // Equals treats -0.0 as equal to 0.0, so both are omitted.
                if (!this.percentualBindOffWidth.Equals(0.0d))
                {
                    targetNode.SetAttributeValue("d5", this.percentualBindOffWidth);
                }

                if (this.bindOffWidthInStitches != 2)
                {
                    targetNode.SetAttributeValue("d6", this.bindOffWidthInStitches);
                }

                if (this.isBindOffAndNarrowingInOneRow)
                {
                    targetNode.SetAttributeValue("d7", this.isBindOffAndNarrowingInOneRow);
                }

                // Writes one d8 child per point, in array order, with X in d8X and Y in d8Y. A
                // null array and an empty array both produce no children.
                if (this.predefinedStepsBasePoints != null)
                {
                    foreach (Position<int> position in this.predefinedStepsBasePoints)
                    {
                        var node = new YElement("d8");
                        node.SetAttributeValue("d8X", position.X);
                        node.SetAttributeValue("d8Y", position.Y);
                        targetNode.Add(node);
                    }
                }

                // Written unconditionally, so the node carries at least this attribute after the
                // block.
                targetNode.SetAttributeValue("d9", this.countStepsFairIsle);

                if (this.countStepMarksFairIsle != 2)
                {
                    targetNode.SetAttributeValue("e1", this.countStepMarksFairIsle);
                }

                if (this.countTypeFairIsle != default(ShapeMultiStepCountType))
                {
                    targetNode.SetAttributeValue("e5", this.countTypeFairIsle);
                }

                if (this.isFixedBindOffWidthInStitches)
                {
                    targetNode.SetAttributeValue("e7", this.isFixedBindOffWidthInStitches);
                }

                if (this.steppingHeightOption != SteppingHeight.OnEvenNumberedRows)
                {
                    targetNode.SetAttributeValue("e9", this.steppingHeightOption);
                }

                if (this.heightCalculationKind != HeightCalculationKind.LineEndRowToHeightFactor)
                {
                    targetNode.SetAttributeValue("f0", this.heightCalculationKind);
                }

                if (this.heightFactor != 2)
                {
                    // Cast to int so that the byte is written as a plain number; Load reads f1
                    // back into the byte field.
                    targetNode.SetAttributeValue("f1", (int) this.heightFactor);
                }

                if (this.heightOffset != 0)
                {
                    targetNode.SetAttributeValue("f2", (int)this.heightOffset);
                }

                // v holds the layout that Load dispatches on. Since d9 is always set above, v is
                // written as well.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", saveVersion);
                }

                break;
            }
            default:
                // The message names this type and the unknown schema value.
                throw new VersionNotFoundException($"{GetType().FullName}: {saveVersion.ToString()}");
        }

        // Because d9 is always written in layout 2, this returns the node in that case.
        return targetNode.HasAttributes ? targetNode : null;
    }

    /// <summary>
    /// Reads settings written by Save back into the fields, assigning them directly, so no undo
    /// step, SetModified call or Changed event results. Returns false only when VersionAttribute
    /// yields -1, after logging a WrongNode error.
    /// </summary>
    public bool Load(YElement node)
    {
        switch (node.VersionAttribute())
        {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 2:
            {
                // Walks the attributes one by one. A value that fails to parse is logged as
                // InvalidValue and loading continues, while an unrecognized attribute only
                // produces a ValueIgnored warning.
                for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != IteratorEnd; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        // The version was already read by VersionAttribute, so v is skipped here.
                        case XmlKind.v:
                            break;
                        case XmlKind.c1:
                            if (!node.AttribIteratorValue(out this.stepWidthNarrowing))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        case XmlKind.c2:
                            if (!node.AttribIteratorValue(out this.stepWidthNarrowingUpperLimit))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        case XmlKind.c3:
                            if (!node.AttribIteratorValue(out this.stepWidthNarrowingMax))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        case XmlKind.c4:
                            if (!node.AttribIteratorValue(out this.stepWidthWidening))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        case XmlKind.c5:
                            if (!node.AttribIteratorValue(out this.stepWidthWideningUpperLimit))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        case XmlKind.c6:
                            if (!node.AttribIteratorValue(out this.stepWidthWideningMax))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        case XmlKind.c9:
                            if (!node.AttribIteratorValue(out this.isCurveBindOffAllowed))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        case XmlKind.d1:
                            if (!node.AttribIteratorValue(out this.minStepHeightNarrowing))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        case XmlKind.d2:
                            if (!node.AttribIteratorValue(out this.minStepHeightWidening))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        case XmlKind.d3:
                        {
                            // If the text cannot be read, the field stays untouched. If
                            // Enum.TryParse fails, it sets ribType to the enum's zero value before
                            // the error is logged. Enum.TryParse also accepts numeric text.
                            if (!node.AttribIteratorValue(out string s) ||
                                !Enum.TryParse<RibType>(s, out this.ribType))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                            }

                            break;
                        }
                        case XmlKind.d4:
                            if (!node.AttribIteratorValue(out this.minStepHeightAtEnd))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        case XmlKind.d5:
                            if (!node.AttribIteratorValue(out this.percentualBindOffWidth))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        case XmlKind.d6:
                            if (!node.AttribIteratorValue(out this.bindOffWidthInStitches))
                            {
                                // Unlike the other attributes, an unreadable d6 is not reported;
                                // the width simply falls back to its default of 2.
                                this.bindOffWidthInStitches = 2;
                            }
                            break;
                        case XmlKind.d7:
                            if (!node.AttribIteratorValue(out this.isBindOffAndNarrowingInOneRow))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        case XmlKind.d9:
                            if (!node.AttribIteratorValue(out this.countStepsFairIsle))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        case XmlKind.e1:
                            if (!node.AttribIteratorValue(out this.countStepMarksFairIsle))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        case XmlKind.e5:
                        {
                            if (!node.AttribIteratorValue(out string s) ||
                                !Enum.TryParse<ShapeMultiStepCountType>(s, out this.countTypeFairIsle))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        }
                        case XmlKind.e7:
                            if (!node.AttribIteratorValue(out this.isFixedBindOffWidthInStitches))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        case XmlKind.e9:
                        {
                            string stringValue;
                            // Any SteppingHeight member name parses directly. Otherwise the
                            // literal "EvenNumbered" is also mapped to OnEvenNumberedRows. A
                            // failed TryParse has already reset the field to the enum's zero
                            // value, and that value stays when the error is logged.
                            if (node.AttribIteratorValue(out stringValue) &&
                                Enum.TryParse<SteppingHeight>(stringValue, out this.steppingHeightOption))
                            {
                                break;
                            }

                            if (stringValue == "EvenNumbered")
                            {
                                this.steppingHeightOption = SteppingHeight.OnEvenNumberedRows;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        }
                        case XmlKind.f0:
                        {
                            // Same handling as d3: unreadable text leaves the field as is, while a
                            // failed parse resets it to the enum's zero value.
                            if (!node.AttribIteratorValue(out string s) ||
                                !Enum.TryParse<HeightCalculationKind>(s, out this.heightCalculationKind))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        }
                        case XmlKind.f1:
                            // Uses the byte overload of AttribIteratorValue, matching the field's
                            // type.
                            if (!node.AttribIteratorValue(out this.heightFactor))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        case XmlKind.f2:
                            if (!node.AttribIteratorValue(out this.heightOffset))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue,
                                    false);
                            }

                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                // Second pass, over the child elements: each d8 child becomes one point in order,
                // and any other child is reported as ignored.
                var position = new List<Position<int>>();
                XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement node1);
                while (elementKind != IteratorEnd)
                {
                    if (elementKind != XmlKind.d8)
                    {
                        FileReportWriter.AddWarning(node.Name.LocalName, node1.Name.LocalName,
                            FileReport.WarningType.ValueIgnored);
                    }
                    else
                    {
                        // Starts from a point made by the parameterless constructor. A d8 child
                        // that lacks d8X or d8Y, or holds an unreadable one, keeps that coordinate
                        // as the constructor set it.
                        var value = new Position<int>();
                        for (XmlKind xmlKind2 = node1.AttribIteratorXmlKindFirst(); xmlKind2 != IteratorEnd; xmlKind2 = node1.AttribIteratorXmlKindNext())
                        {
                            int num;
                            // d8X is handled inside its case and then continues the loop. d8Y
                            // breaks out of the switch into the shared code after it. Any other
                            // attribute is skipped without a warning.
                            switch (xmlKind2)
                            {
                                case XmlKind.d8X:
                                    if (!node1.AttribIteratorValue(out num))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind2,
                                            FileReport.ErrorType.InvalidValue, false);
                                    }
                                    else
                                    {
                                        value.X = num;
                                    }
                                    // continue moves on to the next attribute and skips the d8Y
                                    // code below.
                                    continue;
                                case XmlKind.d8Y:
                                    break;
                                default:
                                    continue;
                            }

                            // Reached only for d8Y.
                            if (!node1.AttribIteratorValue(out num))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind2, FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                value.Y = num;
                            }
                        }
                        // The point is added even when neither coordinate could be read.
                        position.Add(value);
                    }

                    // Advances from the current child to the next one.
                    elementKind = node.ElementIteratorXmlKindNext(node1);
                }
                // Only a non-empty list replaces the field, so a node without d8 children keeps
                // the previous array, which is null in a fresh instance.
                if (position.Count > 0)
                {
                    this.predefinedStepsBasePoints = position.ToArray();
                }
                break;
            }
            default:
                // Versions other than -1 and 2 are logged as unsupported, and the fields keep
                // their current values; the method still returns true.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                break;
        }
        return true;
    }
}
