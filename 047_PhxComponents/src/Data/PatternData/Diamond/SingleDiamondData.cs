/*
 * Holds the colour keys, needle action ids and fancy stitch keys of one diamond cell in 60 private
 * fields. Each field has a property whose setter ignores an unchanged value; otherwise it records
 * an undo task, marks the owning DiamondData modified and raises Changed. Bulk methods fill these
 * properties from an IDiamondData, copy them to another ISingleDiamondData or back into an
 * IDiamondData, and merge a source cell by rules that skip or clear slots depending on two special
 * keys. Process replays recorded tasks for undo and redo through the same setters. Save writes
 * every field as an XML attribute for schema version 1, and Load reads them straight back into the
 * fields, so loading raises no events and records no tasks.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using System;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Diamond;

/// <summary>
/// One cell of diamond data. It always needs an owning DiamondData, because every setter and every
/// table-usage callback reports to that owner.
/// </summary>
internal class SingleDiamondData : ISingleDiamondData, IDataContractRef, IDataContract, IModifyEnqueue
{
    #region Fields

    /// <summary>
    /// The value written into every fancy stitch slot that Init, UpdateDiamondData or
    /// UpdateDiamondDataYarnCarrierColors clears. It is readonly and neither constructor assigns
    /// it, so it keeps its type's default and is identical in every instance.
    /// </summary>
    [NotNull]
    private readonly UnionKeKeyOrId emptyKeKeyOrId;

    /// <summary>
    /// The owning diamond. SetModified and all Update...Used calls are forwarded to it, so it must
    /// be set before any property setter runs. That is why both constructors assign it before
    /// calling Init.
    /// </summary>
    [NotNull]
    private readonly DiamondData parentDiamondData;

    /// <summary>
    /// Only the list-based constructor assigns this field; the Info and List properties read it.
    /// </summary>
    [NotNull]
    private readonly KnittingElements.SingleDiamondDataList parentSingleDiamondDataList;

    /// <summary>
    /// The 19 Key16 colour keys. The setters compare them by Key only. The merge methods give
    /// special meaning to (Key16)ushort.MaxValue and Key16.Empty found in them.
    /// </summary>
    private Key16 colorCenter;
    private Key16 colorCenterFirst;
    private Key16 colorCenterLeftFirst;
    private Key16 colorCenterLeftSecond;
    private Key16 colorCenterRightFirst;
    private Key16 colorCenterRightSecond;
    private Key16 colorCenterSecond;
    private Key16 colorLeftDown;
    private Key16 colorLeftLowerFirst;
    private Key16 colorLeftLowerSecond;
    private Key16 colorLeftUp;
    private Key16 colorLeftUpperFirst;
    private Key16 colorLeftUpperSecond;
    private Key16 colorRightDown;
    private Key16 colorRightLowerFirst;
    private Key16 colorRightLowerSecond;
    private Key16 colorRightUp;
    private Key16 colorRightUpperFirst;
    private Key16 colorRightUpperSecond;
    /// <summary>
    /// The ten fancy stitch keys, a first and a second for each of the five sub-diamonds, plus the
    /// break key declared on this line. Load parses all eleven with UnionKeKeyOrId.TryParse.
    /// </summary>
    private UnionKeKeyOrId fancyStitchBreak;
    private UnionKeKeyOrId fancyStitchIdCenterFirst;
    private UnionKeKeyOrId fancyStitchIdCenterSecond;
    private UnionKeKeyOrId fancyStitchIdLeftLowerFirst;
    private UnionKeKeyOrId fancyStitchIdLeftLowerSecond;
    private UnionKeKeyOrId fancyStitchIdLeftUpperFirst;
    private UnionKeKeyOrId fancyStitchIdLeftUpperSecond;
    private UnionKeKeyOrId fancyStitchIdRightLowerFirst;
    private UnionKeKeyOrId fancyStitchIdRightLowerSecond;
    private UnionKeKeyOrId fancyStitchIdRightUpperFirst;
    private UnionKeKeyOrId fancyStitchIdRightUpperSecond;
    /// <summary>
    /// The 30 needle action ids. There is a front and a Rear value for LeftUp, LeftDown, RightUp,
    /// RightDown and Center, and a front and a Rear value for the first and the second fancy stitch
    /// of each of the five sub-diamonds. Init and Set default them to NeedleActionId.Float.
    /// </summary>
    private NeedleActionId naCenter;
    private NeedleActionId naCenterFirst;
    private NeedleActionId naCenterFirstRear;
    private NeedleActionId naCenterRear;
    private NeedleActionId naCenterSecond;
    private NeedleActionId naCenterSecondRear;
    private NeedleActionId naLeftDown;
    private NeedleActionId naLeftDownRear;
    private NeedleActionId naLeftLowerFirst;
    private NeedleActionId naLeftLowerFirstRear;
    private NeedleActionId naLeftLowerSecond;
    private NeedleActionId naLeftLowerSecondRear;
    private NeedleActionId naLeftUp;
    private NeedleActionId naLeftUpperFirst;
    private NeedleActionId naLeftUpperFirstRear;
    private NeedleActionId naLeftUpperSecond;
    private NeedleActionId naLeftUpperSecondRear;
    private NeedleActionId naLeftUpRear;
    private NeedleActionId naRightDown;
    private NeedleActionId naRightDownRear;
    private NeedleActionId naRightLowerFirst;
    private NeedleActionId naRightLowerFirstRear;
    private NeedleActionId naRightLowerSecond;
    private NeedleActionId naRightLowerSecondRear;
    private NeedleActionId naRightUp;
    private NeedleActionId naRightUpperFirst;
    private NeedleActionId naRightUpperFirstRear;
    private NeedleActionId naRightUpperSecond;
    private NeedleActionId naRightUpperSecondRear;
    private NeedleActionId naRightUpRear;

    /// <summary>
    /// Backing store for the Changed event. The add and remove accessors and FireChangedEvent all
    /// go through this WeakEvent instance rather than a plain delegate field.
    /// </summary>
    [NotNull]
    private readonly WeakEvent changedEvent = new();

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="SingleDiamondData"/> class.
    /// </summary>
    /// <param name="parentDiamondData">The parent diamond data.</param>
    public SingleDiamondData([NotNull] DiamondData parentDiamondData)
    {
        // Assigned before Init because Init sets every property through its setter. Each setter
        // calls SetModified, which uses this parent.
        this.parentDiamondData = parentDiamondData;
        // Resets all 60 values through the setters. A field that already matches its target value
        // is skipped by the setter's comparison. Every other field records an undo task, marks the
        // parent modified and raises Changed, although no handler can be attached yet at this
        // point.
        this.Init();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SingleDiamondData"/> class.
    /// </summary>
    /// <param name="singleDiamondDataList">The single diamond data list.</param>
    public SingleDiamondData(KnittingElements.SingleDiamondDataList singleDiamondDataList)
    {
        // The list is kept for Info and List. The owning diamond is taken from the list and cast
        // to the concrete DiamondData, so a list whose DiamondData is not a DiamondData fails here
        // with InvalidCastException.
        this.parentSingleDiamondDataList = singleDiamondDataList;
        this.parentDiamondData = (DiamondData)singleDiamondDataList.DiamondData;

        // Runs only after both references are set, for the same reason as in the other
        // constructor.
        this.Init();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Diagnostic text that is rebuilt on every read by asking the parent list where this cell
    /// sits. It depends on parentSingleDiamondDataList, which only the list-based constructor sets.
    /// </summary>
    public string Info
    {
        get
        {
            // The lookup in the parent list is repeated on each read; nothing is cached.
            Position<int> cellPosition = this.parentSingleDiamondDataList.FindSingleDiamond(this);
            // isEmpty is true only when both coordinates are negative. For example, (-1, -1) gives
            // true, while (-1, 4) gives false.
            bool isEmpty       = cellPosition.X < 0 && cellPosition.Y < 0;

            // The list's own Info text and its GetHashCode both appear in the output, so two lists
            // with the same text can still be told apart.
            return $" isEmpty={isEmpty} | X={cellPosition.X}, Y={cellPosition.Y} | parentList=[\"{this.parentSingleDiamondDataList.Info}\"|{this.parentSingleDiamondDataList.GetHashCode()}]  ";
        }
    }

    [NotNull]
    internal ISingleDiamondDataList List
    {
        // Returns the parent list typed as ISingleDiamondDataList, exactly as stored. It is set
        // only when the cell was built from a list.
        get
        {
            return this.parentSingleDiamondDataList;
        }
    }

    #endregion

    #region ISingleDiamondData Members

    #region IDataContractRef Members

    /// <summary>
    /// Marking is delegated entirely to the owning DiamondData. This cell keeps no modified flag of
    /// its own, so any setter that changes a value marks the whole diamond.
    /// </summary>
    public void SetModified()
    {
        this.parentDiamondData.SetModified();
    }

    #region TableElementUsedUpdate

    /// <summary>
    /// This and the table-usage callbacks below pass every argument through unchanged, including
    /// source. The parent therefore sees the originating contract and the same old/new pair.
    /// </summary>
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue,
        IDataContract source)
    {
        this.parentDiamondData.UpdateModuleUsed(oldValue, newValue, source);
    }

    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue,
        UnionKeyOrId newValue, IDataContract source)
    {
        this.parentDiamondData.UpdateColorArrangementUsed(oldValue, newValue, source);
    }

    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue,
        UnionKeyOrId newValue, IDataContract source)
    {
        this.parentDiamondData.UpdateModuleArrangementUsed(oldValue, newValue, source);
    }

    public void UpdatePatternElementUsed(UnionKeyOrId oldValue,
        UnionKeyOrId newValue, IDataContract source)
    {
        this.parentDiamondData.UpdatePatternElementUsed(oldValue, newValue, source);
    }

    /// <summary>
    /// Table keys are forwarded together with targetTableKind, so the parent receives the Key16
    /// pair and its table kind in one call.
    /// </summary>
    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind,
        IDataContract source)
    {
        this.parentDiamondData.UpdateTableUsed(
            oldKey, newKey, targetTableKind, source);
    }

    /// <summary>
    /// Yarn keys travel as YarnKey rather than Key16, but they are forwarded the same way.
    /// </summary>
    public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue,
        IDataContract source)
    {
        this.parentDiamondData.UpdateYarnElementUsed(oldValue, newValue, source);
    }

    #endregion

    #endregion

    #region DiamondColors

    /// <summary>
    /// Gets or sets the left up color.
    /// </summary>
    /// <value>
    /// The left up color.
    /// </value>
    public Key16 ColorLeftUp
    {
        // Colour key of the LeftUp filling area. Set and SetColor(IDiamondData) take it from
        // LeftUpFillingColorKey, SetColor with DiamondDataArray.DiamondLeftUpper writes it, and
        // SetColorToIDiamondData writes it back. Save stores it as attribute a0, and Load reads it
        // under XmlKind.dataset375.
        get
        {
            return this.colorLeftUp;
        }
        // Every setter in this class follows the same four steps in this order; only the equality
        // test differs by value type.
        set
        {
            // Only the Key values are compared. Assigning a Key16 whose Key equals the current one
            // therefore does nothing: no undo task, no modified flag and no event. The same
            // Key-only rule applies to every colour setter in this class.
            if (this.colorLeftUp.Key != value.Key)
            {
                // The task is recorded before the field is overwritten because it needs the
                // previous value. Process later assigns either that old value, on Undo, or this
                // new one.
                this.AddTransactionTask(this.colorLeftUp, value, SingleDiamondDataProperties.ColorLeftUp);

                this.colorLeftUp = value;

                // The parent is marked only after the field already holds the new value.
                this.SetModified();

                // Raised last, so handlers that read this property or the parent's state see the
                // new value. The event argument names the single property that changed.
                this.FireChangedEvent(SingleDiamondDataProperties.ColorLeftUp);

            }
        }
    }

    /// <summary>
    /// Gets or sets the left down color.
    /// </summary>
    /// <value>
    /// The left down color.
    /// </value>
    public Key16 ColorLeftDown
    {
        // Colour key of the LeftDown filling area, filled from LeftDownFillingColorKey and written
        // back to it. SetColor sets it for DiamondDataArray.DiamondLeftLower. Save writes it as
        // a1, and Load reads it from dataset376. UpdateDiamondData copies it unless the source key
        // is MaxValue, and the yarn carrier update never changes it.
        get
        {
            return this.colorLeftDown;
        }
        set
        {
            if (this.colorLeftDown.Key != value.Key)
            {
                this.AddTransactionTask(this.colorLeftDown, value, SingleDiamondDataProperties.ColorLeftDown);

                this.colorLeftDown = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorLeftDown);
            }
        }
    }

    /// <summary>
    /// Gets or sets the right up color.
    /// </summary>
    /// <value>
    /// The right up color.
    /// </value>
    public Key16 ColorRightUp
    {
        // Colour key of the RightUp filling area, paired with RightUpFillingColorKey in Set,
        // SetColor and SetColorToIDiamondData and with DiamondRightUpper in the enum-based
        // SetColor. It is saved as a2 and loaded from dataset377.
        get
        {
            return this.colorRightUp;
        }
        set
        {
            if (this.colorRightUp.Key != value.Key)
            {
                this.AddTransactionTask(this.colorRightUp, value, SingleDiamondDataProperties.ColorRightUp);

                this.colorRightUp = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorRightUp);
            }
        }
    }

    /// <summary>
    /// Gets or sets the right down color.
    /// </summary>
    /// <value>
    /// The right down color.
    /// </value>
    public Key16 ColorRightDown
    {
        // Colour key of the RightDown filling area, paired with RightDownFillingColorKey and with
        // DiamondRightLower; a3 in Save and dataset378 in Load. Like the other filling colours, no
        // needle action or stitch key is reset together with it.
        get
        {
            return this.colorRightDown;
        }
        set
        {
            if (this.colorRightDown.Key != value.Key)
            {
                this.AddTransactionTask(this.colorRightDown, value, SingleDiamondDataProperties.ColorRightDown);

                this.colorRightDown = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorRightDown);
            }
        }
    }

    /// <summary>
    /// Gets or sets the center color.
    /// </summary>
    /// <value>
    /// The center color.
    /// </value>
    public Key16 ColorCenter
    {
        // Colour key of the centre filling area, from CenterFillingColorKey and DiamondCenter; a4
        // in Save and dataset379 in Load. It is separate from ColorCenterFirst and
        // ColorCenterSecond, which belong to the centre sub-diamond and follow their own merge
        // rules.
        get
        {
            return this.colorCenter;
        }
        set
        {
            if (this.colorCenter.Key != value.Key)
            {
                this.AddTransactionTask(this.colorCenter, value, SingleDiamondDataProperties.ColorCenter);

                this.colorCenter = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorCenter);
            }
        }
    }

    #endregion

    #region DiamondNeedlesActions

    /// <summary>
    /// Gets or sets the na left up.
    /// </summary>
    /// <value>
    /// The na left up.
    /// </value>
    public NeedleActionId NaLeftUp
    {
        // Front needle action of the LeftUp area. Set takes LeftUpNeedleActions.Front, or Float
        // when LeftUpNeedleActions is null. Save writes it as a5, and Load parses it under
        // dataset380 with Enum.TryParse.
        get
        {
            return this.naLeftUp;
        }
        set
        {
            // Needle action ids are compared with the != operator on the whole value, unlike the
            // colour setters, which compare Key only. This rule holds for every NeedleActionId
            // setter below.
            if (this.naLeftUp != value)
            {
                this.AddTransactionTask(this.naLeftUp, value, SingleDiamondDataProperties.NaLeftUp);

                this.naLeftUp = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaLeftUp);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na left up rear.
    /// </summary>
    /// <value>
    /// The na left up rear.
    /// </value>
    public NeedleActionId NaLeftUpRear
    {
        // Rear counterpart of NaLeftUp, taken from LeftUpNeedleActions.Rear with the same Float
        // fallback; a6 in Save and dataset381 in Load. No merge method reads or resets the
        // filling-area needle actions; only Init, Set, CopyTo, Process and Load change them.
        get
        {
            return this.naLeftUpRear;
        }
        set
        {
            if (this.naLeftUpRear != value)
            {
                this.AddTransactionTask(this.naLeftUpRear, value, SingleDiamondDataProperties.NaLeftUpRear);

                this.naLeftUpRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaLeftUpRear);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na left down.
    /// </summary>
    /// <value>
    /// The na left down.
    /// </value>
    public NeedleActionId NaLeftDown
    {
        // Front needle action of the LeftDown area, from LeftDownNeedleActions.Front or Float when
        // that pair is null; a7 in Save and dataset382 in Load.
        get
        {
            return this.naLeftDown;
        }
        set
        {
            if (this.naLeftDown != value)
            {
                this.AddTransactionTask(this.naLeftDown, value, SingleDiamondDataProperties.NaLeftDown);

                this.naLeftDown = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaLeftDown);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na left down rear.
    /// </summary>
    /// <value>
    /// The na left down rear.
    /// </value>
    public NeedleActionId NaLeftDownRear
    {
        // Rear value of the LeftDown pair, from LeftDownNeedleActions.Rear; a8 and dataset383.
        // Front and rear are separate properties, so changing both produces two undo tasks and two
        // Changed events.
        get
        {
            return this.naLeftDownRear;
        }
        set
        {
            if (this.naLeftDownRear != value)
            {
                this.AddTransactionTask(this.naLeftDownRear, value, SingleDiamondDataProperties.NaLeftDownRear);

                this.naLeftDownRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaLeftDownRear);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na right up.
    /// </summary>
    /// <value>
    /// The na right up.
    /// </value>
    public NeedleActionId NaRightUp
    {
        // Front needle action of the RightUp area, from RightUpNeedleActions.Front or Float; a9 in
        // Save and dataset384 in Load.
        get
        {
            return this.naRightUp;
        }
        set
        {
            if (this.naRightUp != value)
            {
                this.AddTransactionTask(this.naRightUp, value, SingleDiamondDataProperties.NaRightUp);

                this.naRightUp = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaRightUp);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na right up rear.
    /// </summary>
    /// <value>
    /// The na right up rear.
    /// </value>
    public NeedleActionId NaRightUpRear
    {
        // Rear value from RightUpNeedleActions.Rear. It is saved as b0, where the attribute
        // letters move on after a9, and loaded from dataset385.
        get
        {
            return this.naRightUpRear;
        }
        set
        {
            if (this.naRightUpRear != value)
            {
                this.AddTransactionTask(this.naRightUpRear, value, SingleDiamondDataProperties.NaRightUpRear);

                this.naRightUpRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaRightUpRear);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na right down.
    /// </summary>
    /// <value>
    /// The na right down.
    /// </value>
    public NeedleActionId NaRightDown
    {
        // Front needle action of the RightDown area, from RightDownNeedleActions.Front or Float;
        // b1 and dataset386.
        get
        {
            return this.naRightDown;
        }
        set
        {
            if (this.naRightDown != value)
            {
                this.AddTransactionTask(this.naRightDown, value, SingleDiamondDataProperties.NaRightDown);

                this.naRightDown = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaRightDown);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na right down rear.
    /// </summary>
    /// <value>
    /// The na right down rear.
    /// </value>
    public NeedleActionId NaRightDownRear
    {
        // Rear value from RightDownNeedleActions.Rear or Float; b2 and dataset387.
        get
        {
            return this.naRightDownRear;
        }
        set
        {
            if (this.naRightDownRear != value)
            {
                this.AddTransactionTask(this.naRightDownRear, value, SingleDiamondDataProperties.NaRightDownRear);

                this.naRightDownRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaRightDownRear);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na center.
    /// </summary>
    /// <value>
    /// The na center.
    /// </value>
    public NeedleActionId NaCenter
    {
        // Front needle action of the centre filling area, from CenterNeedleActions.Front; b3 and
        // dataset388. It is distinct from NaCenterFirst and NaCenterSecond, which belong to the
        // centre fancy stitches.
        get
        {
            return this.naCenter;
        }
        set
        {
            if (this.naCenter != value)
            {
                this.AddTransactionTask(this.naCenter, value, SingleDiamondDataProperties.NaCenter);

                this.naCenter = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaCenter);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na center rear.
    /// </summary>
    /// <value>
    /// The na center rear.
    /// </value>
    public NeedleActionId NaCenterRear
    {
        // Rear value from CenterNeedleActions.Rear or Float; b4 and dataset389.
        get
        {
            return this.naCenterRear;
        }
        set
        {
            if (this.naCenterRear != value)
            {
                this.AddTransactionTask(this.naCenterRear, value, SingleDiamondDataProperties.NaCenterRear);

                this.naCenterRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaCenterRear);
            }
        }
    }

    #endregion

    #region DiamondLeftUpperDiamond

    /// <summary>
    /// Gets or sets the fancy stitch ID left upper first.
    /// </summary>
    /// <value>
    /// The fancy stitch ID left upper first.
    /// </value>
    public UnionKeKeyOrId FancyStitchIdLeftUpperFirst
    {
        // Key of the first fancy stitch in the left upper sub-diamond, from
        // LeftUpFancyStitchFirstElementKeyOrId; b5 in Save and dataset390 in Load. Both merge
        // methods reset it to emptyKeKeyOrId whenever ColorLeftUpperFirst is set to Key16.Empty.
        // Neither merge method ever copies it from the source cell.
        get
        {
            return this.fancyStitchIdLeftUpperFirst;
        }
        set
        {
            // Fancy stitch keys are compared with the UnionKeKeyOrId != operator. The same test
            // guards all ten slot keys and FancyStitchBreak.
            if (this.fancyStitchIdLeftUpperFirst != value)
            {
                this.AddTransactionTask(this.fancyStitchIdLeftUpperFirst, value, SingleDiamondDataProperties.FancyStitchIdLeftUpperFirst);

                this.fancyStitchIdLeftUpperFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.FancyStitchIdLeftUpperFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the fancy stitch ID left upper second.
    /// </summary>
    /// <value>
    /// The fancy stitch ID left upper second.
    /// </value>
    public UnionKeKeyOrId FancyStitchIdLeftUpperSecond
    {
        // Second fancy stitch key of the left upper sub-diamond, from
        // LeftUpFancyStitchSecondElementKeyOrId; b6 and dataset391. It is reset when
        // ColorLeftUpperSecond becomes Empty in either merge.
        get
        {
            return this.fancyStitchIdLeftUpperSecond;
        }
        set
        {
            if (this.fancyStitchIdLeftUpperSecond != value)
            {
                this.AddTransactionTask(this.fancyStitchIdLeftUpperSecond, value, SingleDiamondDataProperties.FancyStitchIdLeftUpperSecond);

                this.fancyStitchIdLeftUpperSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.FancyStitchIdLeftUpperSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color left upper first.
    /// </summary>
    /// <value>
    /// The color left upper first.
    /// </value>
    public Key16 ColorLeftUpperFirst
    {
        // Colour of the left upper first fancy stitch, from LeftUpFancyStitchFirstColorKey and
        // enum FancyLeftUpperFirst; b7 and dataset392. It is the first candidate when
        // UpdateDiamondDataYarnCarrierColors looks for the old left side colour. An Empty value
        // taken from a source clears this slot's stitch key and needle actions.
        get
        {
            return this.colorLeftUpperFirst;
        }
        set
        {
            if (this.colorLeftUpperFirst.Key != value.Key)
            {
                this.AddTransactionTask(this.colorLeftUpperFirst, value, SingleDiamondDataProperties.ColorLeftUpperFirst);

                this.colorLeftUpperFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorLeftUpperFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color left upper second.
    /// </summary>
    /// <value>
    /// The color left upper second.
    /// </value>
    public Key16 ColorLeftUpperSecond
    {
        // Colour of the left upper second fancy stitch, from LeftUpFancyStitchSecondColorKey and
        // enum FancyLeftUpperSecond; b8 and dataset393. It is the second candidate for the old
        // left colour.
        get
        {
            return this.colorLeftUpperSecond;
        }
        set
        {
            if (this.colorLeftUpperSecond.Key != value.Key)
            {
                this.AddTransactionTask(this.colorLeftUpperSecond, value, SingleDiamondDataProperties.ColorLeftUpperSecond);

                this.colorLeftUpperSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorLeftUpperSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na left upper first.
    /// </summary>
    /// <value>
    /// The na left upper first.
    /// </value>
    public NeedleActionId NaLeftUpperFirst
    {
        // Front needle action of the left upper first fancy stitch, from
        // LeftUpFancyStitchFirstNeedleActions.Front or Float; b9 and dataset394. Both merge
        // methods force it to Float when the slot's colour is cleared to Empty.
        get
        {
            return this.naLeftUpperFirst;
        }
        set
        {
            if (this.naLeftUpperFirst != value)
            {
                this.AddTransactionTask(this.naLeftUpperFirst, value, SingleDiamondDataProperties.NaLeftUpperFirst);

                this.naLeftUpperFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaLeftUpperFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na left upper first rear.
    /// </summary>
    /// <value>
    /// The na left upper first rear.
    /// </value>
    public NeedleActionId NaLeftUpperFirstRear
    {
        // Rear value of the left upper first pair; c0 in Save. It is reset together with its front
        // value.
        get
        {
            return this.naLeftUpperFirstRear;
        }
        set
        {
            if (this.naLeftUpperFirstRear != value)
            {
                this.AddTransactionTask(this.naLeftUpperFirstRear, value, SingleDiamondDataProperties.NaLeftUpperFirstRear);

                this.naLeftUpperFirstRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaLeftUpperFirstRear);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na left upper second.
    /// </summary>
    /// <value>
    /// The na left upper second.
    /// </value>
    public NeedleActionId NaLeftUpperSecond
    {
        // Front needle action of the left upper second fancy stitch, from
        // LeftUpFancyStitchSecondNeedleActions.Front or Float; c1. It becomes Float when
        // ColorLeftUpperSecond becomes Empty in either merge.
        get
        {
            return this.naLeftUpperSecond;
        }
        set
        {
            if (this.naLeftUpperSecond != value)
            {
                this.AddTransactionTask(this.naLeftUpperSecond, value, SingleDiamondDataProperties.NaLeftUpperSecond);

                this.naLeftUpperSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaLeftUpperSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na left upper second rear.
    /// </summary>
    /// <value>
    /// The na left upper second rear.
    /// </value>
    public NeedleActionId NaLeftUpperSecondRear
    {
        // Rear value of the left upper second pair; c2. It is cleared along with
        // NaLeftUpperSecond.
        get
        {
            return this.naLeftUpperSecondRear;
        }
        set
        {
            if (this.naLeftUpperSecondRear != value)
            {
                this.AddTransactionTask(this.naLeftUpperSecondRear, value, SingleDiamondDataProperties.NaLeftUpperSecondRear);

                this.naLeftUpperSecondRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaLeftUpperSecondRear);
            }
        }
    }

    #endregion

    #region DiamondLeftLowerDiamond

    /// <summary>
    /// Gets or sets the fancy stitch ID left lower first.
    /// </summary>
    /// <value>
    /// The fancy stitch ID left lower first.
    /// </value>
    public UnionKeKeyOrId FancyStitchIdLeftLowerFirst
    {
        // First fancy stitch key of the left lower sub-diamond, fed by
        // LeftDownFancyStitchFirstElementKeyOrId; this class says Lower where IDiamondData says
        // Down. It is saved as c3 and reset when ColorLeftLowerFirst becomes Empty.
        get
        {
            return this.fancyStitchIdLeftLowerFirst;
        }
        set
        {
            if (this.fancyStitchIdLeftLowerFirst != value)
            {
                this.AddTransactionTask(this.fancyStitchIdLeftLowerFirst, value, SingleDiamondDataProperties.FancyStitchIdLeftLowerFirst);

                this.fancyStitchIdLeftLowerFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.FancyStitchIdLeftLowerFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the fancy stitch ID left lower second.
    /// </summary>
    /// <value>
    /// The fancy stitch ID left lower second.
    /// </value>
    public UnionKeKeyOrId FancyStitchIdLeftLowerSecond
    {
        // Second fancy stitch key of the left lower sub-diamond, from
        // LeftDownFancyStitchSecondElementKeyOrId; c4. It is reset when ColorLeftLowerSecond
        // becomes Empty.
        get
        {
            return this.fancyStitchIdLeftLowerSecond;
        }
        set
        {
            if (this.fancyStitchIdLeftLowerSecond != value)
            {
                this.AddTransactionTask(this.fancyStitchIdLeftLowerSecond, value, SingleDiamondDataProperties.FancyStitchIdLeftLowerSecond);

                this.fancyStitchIdLeftLowerSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.FancyStitchIdLeftLowerSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color left lower first.
    /// </summary>
    /// <value>
    /// The color left lower first.
    /// </value>
    public Key16 ColorLeftLowerFirst
    {
        // Colour from LeftDownFancyStitchFirstColorKey and enum FancyLeftLowerFirst; c5. Set
        // copies the same source into ColorCenterLeftFirst, so the two start equal. This colour is
        // the third candidate for the old left colour.
        get
        {
            return this.colorLeftLowerFirst;
        }
        set
        {
            if (this.colorLeftLowerFirst.Key != value.Key)
            {
                this.AddTransactionTask(this.colorLeftLowerFirst, value, SingleDiamondDataProperties.ColorLeftLowerFirst);

                this.colorLeftLowerFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorLeftLowerFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color left lower second.
    /// </summary>
    /// <value>
    /// The color left lower second.
    /// </value>
    public Key16 ColorLeftLowerSecond
    {
        // Colour from LeftDownFancyStitchSecondColorKey, which is also the source of
        // ColorCenterLeftSecond in Set; c6. As the last candidate for the old left colour, it is
        // used only when the three before it are Empty or MaxValue.
        get
        {
            return this.colorLeftLowerSecond;
        }
        set
        {
            if (this.colorLeftLowerSecond.Key != value.Key)
            {
                this.AddTransactionTask(this.colorLeftLowerSecond, value, SingleDiamondDataProperties.ColorLeftLowerSecond);

                this.colorLeftLowerSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorLeftLowerSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na left lower first.
    /// </summary>
    /// <value>
    /// The na left lower first.
    /// </value>
    public NeedleActionId NaLeftLowerFirst
    {
        // Front needle action of the left lower first fancy stitch, from
        // LeftDownFancyStitchFirstNeedleActions.Front or Float; c7.
        get
        {
            return this.naLeftLowerFirst;
        }
        set
        {
            if (this.naLeftLowerFirst != value)
            {
                this.AddTransactionTask(this.naLeftLowerFirst, value, SingleDiamondDataProperties.NaLeftLowerFirst);

                this.naLeftLowerFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaLeftLowerFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na left lower first rear.
    /// </summary>
    /// <value>
    /// The na left lower first rear.
    /// </value>
    public NeedleActionId NaLeftLowerFirstRear
    {
        // Rear value of the left lower first pair; c8. It is reset with its front value.
        get
        {
            return this.naLeftLowerFirstRear;
        }
        set
        {
            if (this.naLeftLowerFirstRear != value)
            {
                this.AddTransactionTask(this.naLeftLowerFirstRear, value, SingleDiamondDataProperties.NaLeftLowerFirstRear);

                this.naLeftLowerFirstRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaLeftLowerFirstRear);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na left lower second.
    /// </summary>
    /// <value>
    /// The na left lower second.
    /// </value>
    public NeedleActionId NaLeftLowerSecond
    {
        // Front needle action of the left lower second fancy stitch, from
        // LeftDownFancyStitchSecondNeedleActions.Front or Float; c9.
        get
        {
            return this.naLeftLowerSecond;
        }
        set
        {
            if (this.naLeftLowerSecond != value)
            {
                this.AddTransactionTask(this.naLeftLowerSecond, value, SingleDiamondDataProperties.NaLeftLowerSecond);

                this.naLeftLowerSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaLeftLowerSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na left lower second rear.
    /// </summary>
    /// <value>
    /// The na left lower second rear.
    /// </value>
    public NeedleActionId NaLeftLowerSecondRear
    {
        // Rear value of the left lower second pair; d0. Both values of this pair become Float when
        // ColorLeftLowerSecond becomes Empty.
        get
        {
            return this.naLeftLowerSecondRear;
        }
        set
        {
            if (this.naLeftLowerSecondRear != value)
            {
                this.AddTransactionTask(this.naLeftLowerSecondRear, value, SingleDiamondDataProperties.NaLeftLowerSecondRear);

                this.naLeftLowerSecondRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaLeftLowerSecondRear);
            }
        }
    }

    #endregion

    #region Diamond Center diamond

    /// <summary>
    /// Gets or sets the fancy stitch ID center first.
    /// </summary>
    /// <value>
    /// The fancy stitch ID center first.
    /// </value>
    public UnionKeKeyOrId FancyStitchIdCenterFirst
    {
        // First fancy stitch key of the centre sub-diamond, from
        // CenterFancyStitchFirstElementKeyOrId; d1. It is cleared when ColorCenterFirst becomes
        // Empty, but kept when the yarn carrier update adopts a matching side colour.
        get
        {
            return this.fancyStitchIdCenterFirst;
        }
        set
        {
            if (this.fancyStitchIdCenterFirst != value)
            {
                this.AddTransactionTask(this.fancyStitchIdCenterFirst, value, SingleDiamondDataProperties.FancyStitchIdCenterFirst);

                this.fancyStitchIdCenterFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.FancyStitchIdCenterFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the fancy stitch ID center second.
    /// </summary>
    /// <value>
    /// The fancy stitch ID center second.
    /// </value>
    public UnionKeKeyOrId FancyStitchIdCenterSecond
    {
        // Second fancy stitch key of the centre sub-diamond, from
        // CenterFancyStitchSecondElementKeyOrId; d2. It is cleared only together with
        // ColorCenterSecond becoming Empty.
        get
        {
            return this.fancyStitchIdCenterSecond;
        }
        set
        {
            if (this.fancyStitchIdCenterSecond != value)
            {
                this.AddTransactionTask(this.fancyStitchIdCenterSecond, value, SingleDiamondDataProperties.FancyStitchIdCenterSecond);

                this.fancyStitchIdCenterSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.FancyStitchIdCenterSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color center first.
    /// </summary>
    /// <value>
    /// The color center first.
    /// </value>
    public Key16 ColorCenterFirst
    {
        // Colour from CenterFancyStitchFirstColorKey and enum FancyCenterFirst; d3. In the yarn
        // carrier update, a non-empty source value is taken only when it equals the old right or
        // left side colour.
        get
        {
            return this.colorCenterFirst;
        }
        set
        {
            if (this.colorCenterFirst.Key != value.Key)
            {
                this.AddTransactionTask(this.colorCenterFirst, value, SingleDiamondDataProperties.ColorCenterFirst);

                this.colorCenterFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorCenterFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color center second.
    /// </summary>
    /// <value>
    /// The color center second.
    /// </value>
    public Key16 ColorCenterSecond
    {
        // Colour from CenterFancyStitchSecondColorKey and enum FancyCenterSecond; d4. It follows
        // the same adoption rule as ColorCenterFirst.
        get
        {
            return this.colorCenterSecond;
        }
        set
        {
            if (this.colorCenterSecond.Key != value.Key)
            {
                this.AddTransactionTask(this.colorCenterSecond, value, SingleDiamondDataProperties.ColorCenterSecond);

                this.colorCenterSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorCenterSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color center right first.
    /// </summary>
    /// <value>
    /// The color center right first.
    /// </value>
    public Key16 ColorCenterRightFirst
    {
        // Set and SetColor(IDiamondData) fill it from CenterFancyStitchFirstColorKey, the same
        // source as ColorCenterFirst. Only the enum case FancyCenterRightFirst, CopyTo and the
        // merge methods set it on its own, and SetColorToIDiamondData does not write it out. It is
        // saved as d5, and the yarn carrier update compares it only with the old right colour.
        get
        {
            return this.colorCenterRightFirst;
        }
        set
        {
            if (this.colorCenterRightFirst.Key != value.Key)
            {
                this.AddTransactionTask(this.colorCenterRightFirst, value, SingleDiamondDataProperties.ColorCenterRightFirst);

                this.colorCenterRightFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorCenterRightFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color center right second.
    /// </summary>
    /// <value>
    /// The color center right second.
    /// </value>
    public Key16 ColorCenterRightSecond
    {
        // Set duplicates CenterFancyStitchSecondColorKey into it; d6. SetColorToIDiamondData does
        // not write it, and the yarn carrier update compares it only with the old right colour.
        get
        {
            return this.colorCenterRightSecond;
        }
        set
        {
            if (this.colorCenterRightSecond.Key != value.Key)
            {
                this.AddTransactionTask(this.colorCenterRightSecond, value, SingleDiamondDataProperties.ColorCenterRightSecond);

                this.colorCenterRightSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorCenterRightSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color center left first.
    /// </summary>
    /// <value>
    /// The color center left first.
    /// </value>
    public Key16 ColorCenterLeftFirst
    {
        // Set takes it from LeftDownFancyStitchFirstColorKey, so it starts equal to
        // ColorLeftLowerFirst; d7. The yarn carrier update compares it only with the old left
        // colour, and a change never causes a stitch reset.
        get
        {
            return this.colorCenterLeftFirst;
        }
        set
        {
            if (this.colorCenterLeftFirst.Key != value.Key)
            {
                this.AddTransactionTask(this.colorCenterLeftFirst, value, SingleDiamondDataProperties.ColorCenterLeftFirst);

                this.colorCenterLeftFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorCenterLeftFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color center left second.
    /// </summary>
    /// <value>
    /// The color center left second.
    /// </value>
    public Key16 ColorCenterLeftSecond
    {
        // Set takes it from LeftDownFancyStitchSecondColorKey, the source of ColorLeftLowerSecond;
        // d8. It follows the same old-left rule as ColorCenterLeftFirst.
        get
        {
            return this.colorCenterLeftSecond;
        }
        set
        {
            if (this.colorCenterLeftSecond.Key != value.Key)
            {
                this.AddTransactionTask(this.colorCenterLeftSecond, value, SingleDiamondDataProperties.ColorCenterLeftSecond);

                this.colorCenterLeftSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorCenterLeftSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na center first.
    /// </summary>
    /// <value>
    /// The na center first.
    /// </value>
    public NeedleActionId NaCenterFirst
    {
        // Front needle action of the centre first fancy stitch, from
        // CenterFancyStitchFirstNeedleActions.Front or Float; d9. It is distinct from NaCenter of
        // the centre filling area.
        get
        {
            return this.naCenterFirst;
        }
        set
        {
            if (this.naCenterFirst != value)
            {
                this.AddTransactionTask(this.naCenterFirst, value, SingleDiamondDataProperties.NaCenterFirst);

                this.naCenterFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaCenterFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na center first rear.
    /// </summary>
    /// <value>
    /// The na center first rear.
    /// </value>
    public NeedleActionId NaCenterFirstRear
    {
        // Rear value of the centre first pair; e0. It is reset with NaCenterFirst when
        // ColorCenterFirst becomes Empty.
        get
        {
            return this.naCenterFirstRear;
        }
        set
        {
            if (this.naCenterFirstRear != value)
            {
                this.AddTransactionTask(this.naCenterFirstRear, value, SingleDiamondDataProperties.NaCenterFirstRear);

                this.naCenterFirstRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaCenterFirstRear);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na center second.
    /// </summary>
    /// <value>
    /// The na center second.
    /// </value>
    public NeedleActionId NaCenterSecond
    {
        // Front needle action of the centre second fancy stitch, from
        // CenterFancyStitchSecondNeedleActions.Front or Float; e1.
        get
        {
            return this.naCenterSecond;
        }
        set
        {
            if (this.naCenterSecond != value)
            {
                this.AddTransactionTask(this.naCenterSecond, value, SingleDiamondDataProperties.NaCenterSecond);

                this.naCenterSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaCenterSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na center second rear.
    /// </summary>
    /// <value>
    /// The na center second rear.
    /// </value>
    public NeedleActionId NaCenterSecondRear
    {
        // Rear value of the centre second pair; e2. It is reset with NaCenterSecond.
        get
        {
            return this.naCenterSecondRear;
        }
        set
        {
            if (this.naCenterSecondRear != value)
            {
                this.AddTransactionTask(this.naCenterSecondRear, value, SingleDiamondDataProperties.NaCenterSecondRear);

                this.naCenterSecondRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaCenterSecondRear);
            }
        }
    }

    #endregion DiamondCenterDiamond

    #region DiamondRightUpperDiamond

    /// <summary>
    /// Gets or sets the fancy stitch ID right upper first.
    /// </summary>
    /// <value>
    /// The fancy stitch ID right upper first.
    /// </value>
    public UnionKeKeyOrId FancyStitchIdRightUpperFirst
    {
        // First fancy stitch key of the right upper sub-diamond, from
        // RightUpFancyStitchFirstElementKeyOrId; e3. It is reset when ColorRightUpperFirst becomes
        // Empty.
        get
        {
            return this.fancyStitchIdRightUpperFirst;
        }
        set
        {
            if (this.fancyStitchIdRightUpperFirst != value)
            {
                this.AddTransactionTask(this.fancyStitchIdRightUpperFirst, value, SingleDiamondDataProperties.FancyStitchIdRightUpperFirst);

                this.fancyStitchIdRightUpperFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.FancyStitchIdRightUpperFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the fancy stitch ID right upper second.
    /// </summary>
    /// <value>
    /// The fancy stitch ID right upper second.
    /// </value>
    public UnionKeKeyOrId FancyStitchIdRightUpperSecond
    {
        // Second fancy stitch key of the right upper sub-diamond, from
        // RightUpFancyStitchSecondElementKeyOrId; e4. It is reset when ColorRightUpperSecond
        // becomes Empty.
        get
        {
            return this.fancyStitchIdRightUpperSecond;
        }
        set
        {
            if (this.fancyStitchIdRightUpperSecond != value)
            {
                this.AddTransactionTask(this.fancyStitchIdRightUpperSecond, value, SingleDiamondDataProperties.FancyStitchIdRightUpperSecond);

                this.fancyStitchIdRightUpperSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.FancyStitchIdRightUpperSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color right upper first.
    /// </summary>
    /// <value>
    /// The color right upper first.
    /// </value>
    public Key16 ColorRightUpperFirst
    {
        // Colour from RightUpFancyStitchFirstColorKey and enum FancyRightUpperFirst; e5. It is the
        // first candidate for the old right colour in the yarn carrier update.
        get
        {
            return this.colorRightUpperFirst;
        }
        set
        {
            if (this.colorRightUpperFirst.Key != value.Key)
            {
                this.AddTransactionTask(this.colorRightUpperFirst, value, SingleDiamondDataProperties.ColorRightUpperFirst);

                this.colorRightUpperFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorRightUpperFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color right upper second.
    /// </summary>
    /// <value>
    /// The color right upper second.
    /// </value>
    public Key16 ColorRightUpperSecond
    {
        // Colour from RightUpFancyStitchSecondColorKey and enum FancyRightUpperSecond; e6. It is
        // the second candidate for the old right colour.
        get
        {
            return this.colorRightUpperSecond;
        }
        set
        {
            if (this.colorRightUpperSecond.Key != value.Key)
            {
                this.AddTransactionTask(this.colorRightUpperSecond, value, SingleDiamondDataProperties.ColorRightUpperSecond);

                this.colorRightUpperSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorRightUpperSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na right upper first.
    /// </summary>
    /// <value>
    /// The na right upper first.
    /// </value>
    public NeedleActionId NaRightUpperFirst
    {
        // Front needle action of the right upper first fancy stitch, from
        // RightUpFancyStitchFirstNeedleActions.Front or Float; e7.
        get
        {
            return this.naRightUpperFirst;
        }
        set
        {
            if (this.naRightUpperFirst != value)
            {
                this.AddTransactionTask(this.naRightUpperFirst, value, SingleDiamondDataProperties.NaRightUpperFirst);

                this.naRightUpperFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaRightUpperFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na right upper first rear.
    /// </summary>
    /// <value>
    /// The na right upper first rear.
    /// </value>
    public NeedleActionId NaRightUpperFirstRear
    {
        // Rear value of the right upper first pair; e8.
        get
        {
            return this.naRightUpperFirstRear;
        }
        set
        {
            if (this.naRightUpperFirstRear != value)
            {
                this.AddTransactionTask(this.naRightUpperFirstRear, value, SingleDiamondDataProperties.NaRightUpperFirstRear);

                this.naRightUpperFirstRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaRightUpperFirstRear);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na right upper second.
    /// </summary>
    /// <value>
    /// The na right upper second.
    /// </value>
    public NeedleActionId NaRightUpperSecond
    {
        // Front needle action of the right upper second fancy stitch, from
        // RightUpFancyStitchSecondNeedleActions.Front or Float; e9.
        get
        {
            return this.naRightUpperSecond;
        }
        set
        {
            if (this.naRightUpperSecond != value)
            {
                this.AddTransactionTask(this.naRightUpperSecond, value, SingleDiamondDataProperties.NaRightUpperSecond);

                this.naRightUpperSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaRightUpperSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na right upper second rear.
    /// </summary>
    /// <value>
    /// The na right upper second rear.
    /// </value>
    public NeedleActionId NaRightUpperSecondRear
    {
        // Rear value of the right upper second pair. It is saved as m0, where the attribute
        // letters jump from e to m.
        get
        {
            return this.naRightUpperSecondRear;
        }
        set
        {
            if (this.naRightUpperSecondRear != value)
            {
                this.AddTransactionTask(this.naRightUpperSecondRear, value, SingleDiamondDataProperties.NaRightUpperSecondRear);

                this.naRightUpperSecondRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaRightUpperSecondRear);
            }
        }
    }

    #endregion

    #region DiamondRightLowerDiamond

    /// <summary>
    /// Gets or sets the fancy stitch ID right lower first.
    /// </summary>
    /// <value>
    /// The fancy stitch ID right lower first.
    /// </value>
    public UnionKeKeyOrId FancyStitchIdRightLowerFirst
    {
        // First fancy stitch key of the right lower sub-diamond, from
        // RightDownFancyStitchFirstElementKeyOrId; m1. It is reset when ColorRightLowerFirst
        // becomes Empty.
        get
        {
            return this.fancyStitchIdRightLowerFirst;
        }
        set
        {
            if (this.fancyStitchIdRightLowerFirst != value)
            {
                this.AddTransactionTask(this.fancyStitchIdRightLowerFirst, value, SingleDiamondDataProperties.FancyStitchIdRightLowerFirst);

                this.fancyStitchIdRightLowerFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.FancyStitchIdRightLowerFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the fancy stitch ID right lower second.
    /// </summary>
    /// <value>
    /// The fancy stitch ID right lower second.
    /// </value>
    public UnionKeKeyOrId FancyStitchIdRightLowerSecond
    {
        // Second fancy stitch key of the right lower sub-diamond, from
        // RightDownFancyStitchSecondElementKeyOrId; m2.
        get
        {
            return this.fancyStitchIdRightLowerSecond;
        }
        set
        {
            if (this.fancyStitchIdRightLowerSecond != value)
            {
                this.AddTransactionTask(this.fancyStitchIdRightLowerSecond, value, SingleDiamondDataProperties.FancyStitchIdRightLowerSecond);

                this.fancyStitchIdRightLowerSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.FancyStitchIdRightLowerSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color right lower first.
    /// </summary>
    /// <value>
    /// The color right lower first.
    /// </value>
    public Key16 ColorRightLowerFirst
    {
        // Colour from RightDownFancyStitchFirstColorKey and enum FancyRightLowerFirst; m3. It is
        // the third candidate for the old right colour.
        get
        {
            return this.colorRightLowerFirst;
        }
        set
        {
            if (this.colorRightLowerFirst.Key != value.Key)
            {
                this.AddTransactionTask(this.colorRightLowerFirst, value, SingleDiamondDataProperties.ColorRightLowerFirst);

                this.colorRightLowerFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorRightLowerFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the color right lower second.
    /// </summary>
    /// <value>
    /// The color right lower second.
    /// </value>
    public Key16 ColorRightLowerSecond
    {
        // Colour from RightDownFancyStitchSecondColorKey and enum FancyRightLowerSecond; m4. As
        // the last candidate for the old right colour, it is used only when the three before it
        // are Empty or MaxValue.
        get
        {
            return this.colorRightLowerSecond;
        }
        set
        {
            if (this.colorRightLowerSecond.Key != value.Key)
            {
                this.AddTransactionTask(this.colorRightLowerSecond, value, SingleDiamondDataProperties.ColorRightLowerSecond);

                this.colorRightLowerSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.ColorRightLowerSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na right lower first.
    /// </summary>
    /// <value>
    /// The na right lower first.
    /// </value>
    public NeedleActionId NaRightLowerFirst
    {
        // Front needle action of the right lower first fancy stitch, from
        // RightDownFancyStitchFirstNeedleActions.Front or Float; m5.
        get
        {
            return this.naRightLowerFirst;
        }
        set
        {
            if (this.naRightLowerFirst != value)
            {
                this.AddTransactionTask(this.naRightLowerFirst, value, SingleDiamondDataProperties.NaRightLowerFirst);

                this.naRightLowerFirst = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaRightLowerFirst);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na right lower first rear.
    /// </summary>
    /// <value>
    /// The na right lower first rear.
    /// </value>
    public NeedleActionId NaRightLowerFirstRear
    {
        // Rear value of the right lower first pair; m6.
        get
        {
            return this.naRightLowerFirstRear;
        }
        set
        {
            if (this.naRightLowerFirstRear != value)
            {
                this.AddTransactionTask(this.naRightLowerFirstRear, value, SingleDiamondDataProperties.NaRightLowerFirstRear);

                this.naRightLowerFirstRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaRightLowerFirstRear);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na right lower second.
    /// </summary>
    /// <value>
    /// The na right lower second.
    /// </value>
    public NeedleActionId NaRightLowerSecond
    {
        // Front needle action of the right lower second fancy stitch, from
        // RightDownFancyStitchSecondNeedleActions.Front or Float; m7.
        get
        {
            return this.naRightLowerSecond;
        }
        set
        {
            if (this.naRightLowerSecond != value)
            {
                this.AddTransactionTask(this.naRightLowerSecond, value, SingleDiamondDataProperties.NaRightLowerSecond);

                this.naRightLowerSecond = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaRightLowerSecond);
            }
        }
    }

    /// <summary>
    /// Gets or sets the na right lower second rear.
    /// </summary>
    /// <value>
    /// The na right lower second rear.
    /// </value>
    public NeedleActionId NaRightLowerSecondRear
    {
        // Rear value of the right lower second pair; m8. It is reset with its front value when
        // ColorRightLowerSecond becomes Empty.
        get
        {
            return this.naRightLowerSecondRear;
        }
        set
        {
            if (this.naRightLowerSecondRear != value)
            {
                this.AddTransactionTask(this.naRightLowerSecondRear, value, SingleDiamondDataProperties.NaRightLowerSecondRear);

                this.naRightLowerSecondRear = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.NaRightLowerSecondRear);
            }
        }
    }

    #endregion DiamondRightLowerDiamond

    #region DiamondFancyStitchBreak

    /// <summary>
    /// Gets or sets the fancy stitch break.
    /// </summary>
    /// <value>
    /// The fancy stitch break.
    /// </value>
    public UnionKeKeyOrId FancyStitchBreak
    {
        // Break key, from FancyStitchBreakElementKeyOrId. It is saved as m9, the last attribute,
        // and loaded from dataset434. It has no colour or needle action attached, and neither
        // merge method reads or clears it.
        get
        {
            return this.fancyStitchBreak;
        }
        set
        {
            if (this.fancyStitchBreak != value)
            {
                this.AddTransactionTask(this.fancyStitchBreak, value, SingleDiamondDataProperties.FancyStitchBreak);

                this.fancyStitchBreak = value;

                this.SetModified();

                this.FireChangedEvent(SingleDiamondDataProperties.FancyStitchBreak);
            }
        }
    }

    #endregion DiamondFancyStitchBreak

    #region ISingleDiamondData methods

    /// <summary>
    /// Determines whether [is value equal] [the specified other].
    /// </summary>
    /// <param name="other">The other.</param>
    /// <returns>
    /// true, if value of this equals value of other
    /// </returns>
    public bool AreValueEqual(ISingleDiamondData other)
    {
        // The argument is cast to the concrete class to reach its private fields, so other must be
        // a SingleDiamondData. Another implementation throws InvalidCastException, and null throws
        // NullReferenceException on the first field access.
        var otherObject = (SingleDiamondData)other;

        // All 60 fields are compared with Equals, in the order Save writes them, stopping at the
        // first difference. Colours are compared with Key16.Equals rather than the Key-only test
        // used by the setters, and the parents are not compared.
        return   this.colorLeftUp.Equals(otherObject.colorLeftUp) &&
                 this.colorLeftDown.Equals(otherObject.colorLeftDown) &&
                 this.colorRightUp.Equals(otherObject.colorRightUp) &&
                 this.colorRightDown.Equals(otherObject.colorRightDown) &&
                 this.colorCenter.Equals(otherObject.colorCenter) &&
                 this.naLeftUp.Equals(otherObject.naLeftUp) &&
                 this.naLeftUpRear.Equals(otherObject.naLeftUpRear) &&
                 this.naLeftDown.Equals(otherObject.naLeftDown) &&
                 this.naLeftDownRear.Equals(otherObject.naLeftDownRear) &&
                 this.naRightUp.Equals(otherObject.naRightUp) &&
                 this.naRightUpRear.Equals(otherObject.naRightUpRear) &&
                 this.naRightDown.Equals(otherObject.naRightDown) &&
                 this.naRightDownRear.Equals(otherObject.naRightDownRear) &&
                 this.naCenter.Equals(otherObject.naCenter) &&
                 this.naCenterRear.Equals(otherObject.naCenterRear) &&
                 this.fancyStitchIdLeftUpperFirst.Equals(otherObject.fancyStitchIdLeftUpperFirst) &&
                 this.fancyStitchIdLeftUpperSecond.Equals(otherObject.fancyStitchIdLeftUpperSecond) &&
                 this.colorLeftUpperFirst.Equals(otherObject.colorLeftUpperFirst) &&
                 this.colorLeftUpperSecond.Equals(otherObject.colorLeftUpperSecond) &&
                 this.naLeftUpperFirst.Equals(otherObject.naLeftUpperFirst) &&
                 this.naLeftUpperFirstRear.Equals(otherObject.naLeftUpperFirstRear) &&
                 this.naLeftUpperSecond.Equals(otherObject.naLeftUpperSecond) &&
                 this.naLeftUpperSecondRear.Equals(otherObject.naLeftUpperSecondRear) &&
                 this.fancyStitchIdLeftLowerFirst.Equals(otherObject.fancyStitchIdLeftLowerFirst) &&
                 this.fancyStitchIdLeftLowerSecond.Equals(otherObject.fancyStitchIdLeftLowerSecond) &&
                 this.colorLeftLowerFirst.Equals(otherObject.colorLeftLowerFirst) &&
                 this.colorLeftLowerSecond.Equals(otherObject.colorLeftLowerSecond) &&
                 this.naLeftLowerFirst.Equals(otherObject.naLeftLowerFirst) &&
                 this.naLeftLowerFirstRear.Equals(otherObject.naLeftLowerFirstRear) &&
                 this.naLeftLowerSecond.Equals(otherObject.naLeftLowerSecond) &&
                 this.naLeftLowerSecondRear.Equals(otherObject.naLeftLowerSecondRear) &&
                 this.fancyStitchIdCenterFirst.Equals(otherObject.fancyStitchIdCenterFirst) &&
                 this.fancyStitchIdCenterSecond.Equals(otherObject.fancyStitchIdCenterSecond) &&
                 this.colorCenterFirst.Equals(otherObject.colorCenterFirst) &&
                 this.colorCenterSecond.Equals(otherObject.colorCenterSecond) &&
                 this.colorCenterRightFirst.Equals(otherObject.colorCenterRightFirst) &&
                 this.colorCenterRightSecond.Equals(otherObject.colorCenterRightSecond) &&
                 this.colorCenterLeftFirst.Equals(otherObject.colorCenterLeftFirst) &&
                 this.colorCenterLeftSecond.Equals(otherObject.colorCenterLeftSecond) &&
                 this.naCenterFirst.Equals(otherObject.naCenterFirst) &&
                 this.naCenterFirstRear.Equals(otherObject.naCenterFirstRear) &&
                 this.naCenterSecond.Equals(otherObject.naCenterSecond) &&
                 this.naCenterSecondRear.Equals(otherObject.naCenterSecondRear) &&
                 this.fancyStitchIdRightUpperFirst.Equals(otherObject.fancyStitchIdRightUpperFirst) &&
                 this.fancyStitchIdRightUpperSecond.Equals(otherObject.fancyStitchIdRightUpperSecond) &&
                 this.colorRightUpperFirst.Equals(otherObject.colorRightUpperFirst) &&
                 this.colorRightUpperSecond.Equals(otherObject.colorRightUpperSecond) &&
                 this.naRightUpperFirst.Equals(otherObject.naRightUpperFirst) &&
                 this.naRightUpperFirstRear.Equals(otherObject.naRightUpperFirstRear) &&
                 this.naRightUpperSecond.Equals(otherObject.naRightUpperSecond) &&
                 this.naRightUpperSecondRear.Equals(otherObject.naRightUpperSecondRear) &&
                 this.fancyStitchIdRightLowerFirst.Equals(otherObject.fancyStitchIdRightLowerFirst) &&
                 this.fancyStitchIdRightLowerSecond.Equals(otherObject.fancyStitchIdRightLowerSecond) &&
                 this.colorRightLowerFirst.Equals(otherObject.colorRightLowerFirst) &&
                 this.colorRightLowerSecond.Equals(otherObject.colorRightLowerSecond) &&
                 this.naRightLowerFirst.Equals(otherObject.naRightLowerFirst) &&
                 this.naRightLowerFirstRear.Equals(otherObject.naRightLowerFirstRear) &&
                 this.naRightLowerSecond.Equals(otherObject.naRightLowerSecond) &&
                 this.naRightLowerSecondRear.Equals(otherObject.naRightLowerSecondRear) &&
                 this.fancyStitchBreak.Equals(otherObject.fancyStitchBreak);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Copies all 60 values into the target through its setters. On the target, each changed value
    /// records its own undo task and raises its own Changed event, while equal values are skipped.
    /// The target's parents are not touched.
    /// </summary>
    public void CopyTo(ISingleDiamondData target)
    {
        // The order matches Init and Save. No value depends on another, so the order only affects
        // the sequence of the target's events and tasks.
        target.ColorLeftUp                  = this.ColorLeftUp;
        target.ColorLeftDown                = this.ColorLeftDown;
        target.ColorRightUp                 = this.ColorRightUp;
        target.ColorRightDown               = this.ColorRightDown;
        target.ColorCenter                  = this.ColorCenter;
        target.NaLeftUp                     = this.NaLeftUp;
        target.NaLeftUpRear                 = this.NaLeftUpRear;
        target.NaLeftDown                   = this.NaLeftDown;
        target.NaLeftDownRear               = this.NaLeftDownRear;
        target.NaRightUp                    = this.NaRightUp;
        target.NaRightUpRear                = this.NaRightUpRear;
        target.NaRightDown                  = this.NaRightDown;
        target.NaRightDownRear              = this.NaRightDownRear;
        target.NaCenter                     = this.NaCenter;
        target.NaCenterRear                 = this.NaCenterRear;
        target.FancyStitchIdLeftUpperFirst  = this.FancyStitchIdLeftUpperFirst;
        target.FancyStitchIdLeftUpperSecond = this.FancyStitchIdLeftUpperSecond;
        target.ColorLeftUpperFirst          = this.ColorLeftUpperFirst;
        target.ColorLeftUpperSecond         = this.ColorLeftUpperSecond;
        target.NaLeftUpperFirst             = this.NaLeftUpperFirst;
        target.NaLeftUpperFirstRear         = this.NaLeftUpperFirstRear;
        target.NaLeftUpperSecond            = this.NaLeftUpperSecond;
        target.NaLeftUpperSecondRear        = this.NaLeftUpperSecondRear;
        target.FancyStitchIdLeftLowerFirst  = this.FancyStitchIdLeftLowerFirst;
        target.FancyStitchIdLeftLowerSecond = this.FancyStitchIdLeftLowerSecond;
        target.ColorLeftLowerFirst          = this.ColorLeftLowerFirst;
        target.ColorLeftLowerSecond         = this.ColorLeftLowerSecond;
        target.NaLeftLowerFirst             = this.NaLeftLowerFirst;
        target.NaLeftLowerFirstRear         = this.NaLeftLowerFirstRear;
        target.NaLeftLowerSecond            = this.NaLeftLowerSecond;
        target.NaLeftLowerSecondRear        = this.NaLeftLowerSecondRear;
        target.FancyStitchIdCenterFirst     = this.FancyStitchIdCenterFirst;
        target.FancyStitchIdCenterSecond    = this.FancyStitchIdCenterSecond;
        target.ColorCenterFirst             = this.ColorCenterFirst;
        target.ColorCenterSecond            = this.ColorCenterSecond;
        target.ColorCenterRightFirst        = this.ColorCenterRightFirst;
        target.ColorCenterRightSecond       = this.ColorCenterRightSecond;
        target.ColorCenterLeftFirst         = this.ColorCenterLeftFirst;
        target.ColorCenterLeftSecond        = this.ColorCenterLeftSecond;
        target.NaCenterFirst                = this.NaCenterFirst;
        target.NaCenterFirstRear            = this.NaCenterFirstRear;
        target.NaCenterSecond               = this.NaCenterSecond;
        target.NaCenterSecondRear           = this.NaCenterSecondRear;
        target.FancyStitchIdRightUpperFirst = this.FancyStitchIdRightUpperFirst;
        target.FancyStitchIdRightUpperSecond= this.FancyStitchIdRightUpperSecond;
        target.ColorRightUpperFirst         = this.ColorRightUpperFirst;
        target.ColorRightUpperSecond        = this.ColorRightUpperSecond;
        target.NaRightUpperFirst            = this.NaRightUpperFirst;
        target.NaRightUpperFirstRear        = this.NaRightUpperFirstRear;
        target.NaRightUpperSecond           = this.NaRightUpperSecond;
        target.NaRightUpperSecondRear       = this.NaRightUpperSecondRear;
        target.FancyStitchIdRightLowerFirst = this.FancyStitchIdRightLowerFirst;
        target.FancyStitchIdRightLowerSecond= this.FancyStitchIdRightLowerSecond;
        target.ColorRightLowerFirst         = this.ColorRightLowerFirst;
        target.ColorRightLowerSecond        = this.ColorRightLowerSecond;
        target.NaRightLowerFirst            = this.NaRightLowerFirst;
        target.NaRightLowerFirstRear        = this.NaRightLowerFirstRear;
        target.NaRightLowerSecond           = this.NaRightLowerSecond;
        target.NaRightLowerSecondRear       = this.NaRightLowerSecondRear;
        target.FancyStitchBreak             = this.FancyStitchBreak;
    }

    /// <summary>
    /// Resets every value: colours to (Key16)ushort.MaxValue, needle actions to
    /// NeedleActionId.Float and fancy stitch keys to emptyKeKeyOrId. It is public, so calling it on
    /// a live cell goes through the setters and produces undo tasks and events like any other edit.
    /// </summary>
    public void Init()
    {
        // UpdateDiamondData treats this same key as "do not copy" when it finds it in a source. A
        // cell fresh from Init, used as a source, therefore changes none of the target's colours.
        this.ColorLeftUp                    = (Key16)ushort.MaxValue;
        this.ColorLeftDown                  = (Key16)ushort.MaxValue;
        this.ColorRightUp                   = (Key16)ushort.MaxValue;
        this.ColorRightDown                 = (Key16)ushort.MaxValue;
        this.ColorCenter                    = (Key16)ushort.MaxValue;
        // Float is also the fallback that Set uses when a needle action pair is null.
        this.NaLeftUp                       = NeedleActionId.Float;
        this.NaLeftUpRear                   = NeedleActionId.Float;
        this.NaLeftDown                     = NeedleActionId.Float;
        this.NaLeftDownRear                 = NeedleActionId.Float;
        this.NaRightUp                      = NeedleActionId.Float;
        this.NaRightUpRear                  = NeedleActionId.Float;
        this.NaRightDown                    = NeedleActionId.Float;
        this.NaRightDownRear                = NeedleActionId.Float;
        this.NaCenter                       = NeedleActionId.Float;
        this.NaCenterRear                   = NeedleActionId.Float;
        // The merge methods write this same value when a fancy stitch colour becomes Key16.Empty.
        this.FancyStitchIdLeftUpperFirst    = this.emptyKeKeyOrId;
        this.FancyStitchIdLeftUpperSecond   = this.emptyKeKeyOrId;
        this.ColorLeftUpperFirst            = (Key16)ushort.MaxValue;
        this.ColorLeftUpperSecond           = (Key16)ushort.MaxValue;
        this.NaLeftUpperFirst               = NeedleActionId.Float;
        this.NaLeftUpperFirstRear           = NeedleActionId.Float;
        this.NaLeftUpperSecond              = NeedleActionId.Float;
        this.NaLeftUpperSecondRear          = NeedleActionId.Float;
        this.FancyStitchIdLeftLowerFirst    = this.emptyKeKeyOrId;
        this.FancyStitchIdLeftLowerSecond   = this.emptyKeKeyOrId;
        this.ColorLeftLowerFirst            = (Key16)ushort.MaxValue;
        this.ColorLeftLowerSecond           = (Key16)ushort.MaxValue;
        this.NaLeftLowerFirst               = NeedleActionId.Float;
        this.NaLeftLowerFirstRear           = NeedleActionId.Float;
        this.NaLeftLowerSecond              = NeedleActionId.Float;
        this.NaLeftLowerSecondRear          = NeedleActionId.Float;
        this.FancyStitchIdCenterFirst       = this.emptyKeKeyOrId;
        this.FancyStitchIdCenterSecond      = this.emptyKeKeyOrId;
        this.ColorCenterFirst               = (Key16)ushort.MaxValue;
        this.ColorCenterSecond              = (Key16)ushort.MaxValue;
        this.ColorCenterRightFirst          = (Key16)ushort.MaxValue;
        this.ColorCenterRightSecond         = (Key16)ushort.MaxValue;
        this.ColorCenterLeftFirst           = (Key16)ushort.MaxValue;
        this.ColorCenterLeftSecond          = (Key16)ushort.MaxValue;
        this.NaCenterFirst                  = NeedleActionId.Float;
        this.NaCenterFirstRear              = NeedleActionId.Float;
        this.NaCenterSecond                 = NeedleActionId.Float;
        this.NaCenterSecondRear             = NeedleActionId.Float;
        this.FancyStitchIdRightUpperFirst   = this.emptyKeKeyOrId;
        this.FancyStitchIdRightUpperSecond  = this.emptyKeKeyOrId;
        this.ColorRightUpperFirst           = (Key16)ushort.MaxValue;
        this.ColorRightUpperSecond          = (Key16)ushort.MaxValue;
        this.NaRightUpperFirst              = NeedleActionId.Float;
        this.NaRightUpperFirstRear          = NeedleActionId.Float;
        this.NaRightUpperSecond             = NeedleActionId.Float;
        this.NaRightUpperSecondRear         = NeedleActionId.Float;
        this.FancyStitchIdRightLowerFirst   = this.emptyKeKeyOrId;
        this.FancyStitchIdRightLowerSecond  = this.emptyKeKeyOrId;
        this.ColorRightLowerFirst           = (Key16)ushort.MaxValue;
        this.ColorRightLowerSecond          = (Key16)ushort.MaxValue;
        this.NaRightLowerFirst              = NeedleActionId.Float;
        this.NaRightLowerFirstRear          = NeedleActionId.Float;
        this.NaRightLowerSecond             = NeedleActionId.Float;
        this.NaRightLowerSecondRear         = NeedleActionId.Float;
        this.FancyStitchBreak               = this.emptyKeKeyOrId;
    }

    /// <summary>
    /// Loads the whole cell from an IDiamondData property by property through the setters, so one
    /// event is raised per value that actually changes. diamondData must not be null; only its
    /// needle action pairs may be.
    /// </summary>
    public void Set(IDiamondData diamondData)
    {
        this.ColorLeftUp                    = diamondData.LeftUpFillingColorKey;
        this.ColorLeftDown                  = diamondData.LeftDownFillingColorKey;
        this.ColorRightUp                   = diamondData.RightUpFillingColorKey;
        this.ColorRightDown                 = diamondData.RightDownFillingColorKey;
        this.ColorCenter                    = diamondData.CenterFillingColorKey;
        // The ?. and ?? pair turns a null LeftUpNeedleActions into Float for both Front and Rear.
        // The same fallback is used for every needle action pair below.
        this.NaLeftUp                       = diamondData.LeftUpNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaLeftUpRear                   = diamondData.LeftUpNeedleActions?.Rear ?? NeedleActionId.Float;
        this.NaLeftDown                     = diamondData.LeftDownNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaLeftDownRear                 = diamondData.LeftDownNeedleActions?.Rear ?? NeedleActionId.Float;
        this.NaRightUp                      = diamondData.RightUpNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaRightUpRear                  = diamondData.RightUpNeedleActions?.Rear ?? NeedleActionId.Float;
        this.NaRightDown                    = diamondData.RightDownNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaRightDownRear                = diamondData.RightDownNeedleActions?.Rear ?? NeedleActionId.Float;
        this.NaCenter                       = diamondData.CenterNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaCenterRear                   = diamondData.CenterNeedleActions?.Rear ?? NeedleActionId.Float;
        this.FancyStitchIdLeftUpperFirst    = diamondData.LeftUpFancyStitchFirstElementKeyOrId;
        this.FancyStitchIdLeftUpperSecond   = diamondData.LeftUpFancyStitchSecondElementKeyOrId;
        this.ColorLeftUpperFirst            = diamondData.LeftUpFancyStitchFirstColorKey;
        this.ColorLeftUpperSecond           = diamondData.LeftUpFancyStitchSecondColorKey;
        this.NaLeftUpperFirst               = diamondData.LeftUpFancyStitchFirstNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaLeftUpperFirstRear           = diamondData.LeftUpFancyStitchFirstNeedleActions?.Rear ?? NeedleActionId.Float;
        this.NaLeftUpperSecond              = diamondData.LeftUpFancyStitchSecondNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaLeftUpperSecondRear          = diamondData.LeftUpFancyStitchSecondNeedleActions?.Rear ?? NeedleActionId.Float;
        this.FancyStitchIdLeftLowerFirst    = diamondData.LeftDownFancyStitchFirstElementKeyOrId;
        this.FancyStitchIdLeftLowerSecond   = diamondData.LeftDownFancyStitchSecondElementKeyOrId;
        this.ColorLeftLowerFirst            = diamondData.LeftDownFancyStitchFirstColorKey;
        this.ColorLeftLowerSecond           = diamondData.LeftDownFancyStitchSecondColorKey;
        this.NaLeftLowerFirst               = diamondData.LeftDownFancyStitchFirstNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaLeftLowerFirstRear           = diamondData.LeftDownFancyStitchFirstNeedleActions?.Rear ?? NeedleActionId.Float;
        this.NaLeftLowerSecond              = diamondData.LeftDownFancyStitchSecondNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaLeftLowerSecondRear          = diamondData.LeftDownFancyStitchSecondNeedleActions?.Rear ?? NeedleActionId.Float;
        this.FancyStitchIdCenterFirst       = diamondData.CenterFancyStitchFirstElementKeyOrId;
        this.FancyStitchIdCenterSecond      = diamondData.CenterFancyStitchSecondElementKeyOrId;
        this.ColorCenterFirst               = diamondData.CenterFancyStitchFirstColorKey;
        this.ColorCenterSecond              = diamondData.CenterFancyStitchSecondColorKey;
        // The centre right pair is filled from the centre fancy stitch colours assigned just
        // above. After Set, ColorCenterRightFirst equals ColorCenterFirst and
        // ColorCenterRightSecond equals ColorCenterSecond.
        this.ColorCenterRightFirst          = diamondData.CenterFancyStitchFirstColorKey;
        this.ColorCenterRightSecond         = diamondData.CenterFancyStitchSecondColorKey;
        // The centre left pair is filled from the left-down fancy stitch colours, the same sources
        // as ColorLeftLowerFirst and ColorLeftLowerSecond.
        this.ColorCenterLeftFirst           = diamondData.LeftDownFancyStitchFirstColorKey;
        this.ColorCenterLeftSecond          = diamondData.LeftDownFancyStitchSecondColorKey;
        this.NaCenterFirst                  = diamondData.CenterFancyStitchFirstNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaCenterFirstRear              = diamondData.CenterFancyStitchFirstNeedleActions?.Rear ?? NeedleActionId.Float;
        this.NaCenterSecond                 = diamondData.CenterFancyStitchSecondNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaCenterSecondRear             = diamondData.CenterFancyStitchSecondNeedleActions?.Rear ?? NeedleActionId.Float;
        this.FancyStitchIdRightUpperFirst   = diamondData.RightUpFancyStitchFirstElementKeyOrId;
        this.FancyStitchIdRightUpperSecond  = diamondData.RightUpFancyStitchSecondElementKeyOrId;
        this.ColorRightUpperFirst           = diamondData.RightUpFancyStitchFirstColorKey;
        this.ColorRightUpperSecond          = diamondData.RightUpFancyStitchSecondColorKey;
        this.NaRightUpperFirst              = diamondData.RightUpFancyStitchFirstNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaRightUpperFirstRear          = diamondData.RightUpFancyStitchFirstNeedleActions?.Rear ?? NeedleActionId.Float;
        this.NaRightUpperSecond             = diamondData.RightUpFancyStitchSecondNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaRightUpperSecondRear         = diamondData.RightUpFancyStitchSecondNeedleActions?.Rear ?? NeedleActionId.Float;
        this.FancyStitchIdRightLowerFirst   = diamondData.RightDownFancyStitchFirstElementKeyOrId;
        this.FancyStitchIdRightLowerSecond  = diamondData.RightDownFancyStitchSecondElementKeyOrId;
        this.ColorRightLowerFirst           = diamondData.RightDownFancyStitchFirstColorKey;
        this.ColorRightLowerSecond          = diamondData.RightDownFancyStitchSecondColorKey;
        this.NaRightLowerFirst              = diamondData.RightDownFancyStitchFirstNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaRightLowerFirstRear          = diamondData.RightDownFancyStitchFirstNeedleActions?.Rear ?? NeedleActionId.Float;
        this.NaRightLowerSecond             = diamondData.RightDownFancyStitchSecondNeedleActions?.Front ?? NeedleActionId.Float;
        this.NaRightLowerSecondRear         = diamondData.RightDownFancyStitchSecondNeedleActions?.Rear ?? NeedleActionId.Float;
        // No merge method touches the break key. Besides this method, it changes only through
        // Init, CopyTo, Process, Load or a direct assignment.
        this.FancyStitchBreak               = diamondData.FancyStitchBreakElementKeyOrId;
    }

    /// <summary>
    /// Colour-only counterpart of Set. The 19 colour keys come from the same IDiamondData members,
    /// with the same duplication into the centre right and centre left pairs, while needle actions
    /// and fancy stitch keys stay unchanged.
    /// </summary>
    public void SetColor(IDiamondData srcDiamondData)
    {
        this.ColorLeftUp                = srcDiamondData.LeftUpFillingColorKey;
        this.ColorLeftDown              = srcDiamondData.LeftDownFillingColorKey;
        this.ColorRightUp               = srcDiamondData.RightUpFillingColorKey;
        this.ColorRightDown             = srcDiamondData.RightDownFillingColorKey;
        this.ColorCenter                = srcDiamondData.CenterFillingColorKey;
        this.ColorLeftUpperFirst        = srcDiamondData.LeftUpFancyStitchFirstColorKey;
        this.ColorLeftUpperSecond       = srcDiamondData.LeftUpFancyStitchSecondColorKey;
        this.ColorLeftLowerFirst        = srcDiamondData.LeftDownFancyStitchFirstColorKey;
        this.ColorLeftLowerSecond       = srcDiamondData.LeftDownFancyStitchSecondColorKey;
        this.ColorCenterFirst           = srcDiamondData.CenterFancyStitchFirstColorKey;
        this.ColorCenterSecond          = srcDiamondData.CenterFancyStitchSecondColorKey;
        this.ColorCenterRightFirst      = srcDiamondData.CenterFancyStitchFirstColorKey;
        this.ColorCenterRightSecond     = srcDiamondData.CenterFancyStitchSecondColorKey;
        this.ColorCenterLeftFirst       = srcDiamondData.LeftDownFancyStitchFirstColorKey;
        this.ColorCenterLeftSecond      = srcDiamondData.LeftDownFancyStitchSecondColorKey;
        this.ColorRightUpperFirst       = srcDiamondData.RightUpFancyStitchFirstColorKey;
        this.ColorRightUpperSecond      = srcDiamondData.RightUpFancyStitchSecondColorKey;
        this.ColorRightLowerFirst       = srcDiamondData.RightDownFancyStitchFirstColorKey;
        this.ColorRightLowerSecond      = srcDiamondData.RightDownFancyStitchSecondColorKey;
    }

    public void SetColor(DiamondDataArray eDiamondData, Key16 color)
    {
        // Sets one colour chosen by DiamondDataArray through the matching setter. For the filling
        // areas, Lower maps to Down and Upper maps to Up; for example, DiamondLeftLower sets
        // ColorLeftDown.
        switch (eDiamondData)
        {
            case DiamondDataArray.DiamondLeftLower:
                this.ColorLeftDown = color;
                break;

            case DiamondDataArray.DiamondLeftUpper:
                this.ColorLeftUp = color;
                break;

            case DiamondDataArray.DiamondCenter:
                this.ColorCenter = color;
                break;

            case DiamondDataArray.DiamondRightLower:
                this.ColorRightDown = color;
                break;

            case DiamondDataArray.DiamondRightUpper:
                this.ColorRightUp = color;
                break;

            // The fancy cases keep the Lower and Upper naming of the properties, so
            // FancyLeftLowerFirst sets ColorLeftLowerFirst.
            case DiamondDataArray.FancyLeftLowerFirst:
                this.ColorLeftLowerFirst = color;
                break;

            case DiamondDataArray.FancyLeftLowerSecond:
                this.ColorLeftLowerSecond = color;
                break;

            case DiamondDataArray.FancyLeftUpperFirst:
                this.ColorLeftUpperFirst = color;
                break;

            case DiamondDataArray.FancyLeftUpperSecond:
                this.ColorLeftUpperSecond = color;
                break;

            case DiamondDataArray.FancyCenterFirst:
                this.ColorCenterFirst = color;
                break;

            case DiamondDataArray.FancyCenterSecond:
                this.ColorCenterSecond = color;
                break;

            case DiamondDataArray.FancyCenterRightFirst:
                this.ColorCenterRightFirst = color;
                break;

            case DiamondDataArray.FancyCenterRightSecond:
                this.ColorCenterRightSecond = color;
                break;

            case DiamondDataArray.FancyCenterLeftFirst:
                this.ColorCenterLeftFirst = color;
                break;

            case DiamondDataArray.FancyCenterLeftSecond:
                this.ColorCenterLeftSecond = color;
                break;

            case DiamondDataArray.FancyRightLowerFirst:
                this.ColorRightLowerFirst = color;
                break;

            case DiamondDataArray.FancyRightLowerSecond:
                this.ColorRightLowerSecond = color;
                break;

            case DiamondDataArray.FancyRightUpperFirst:
                this.ColorRightUpperFirst = color;
                break;

            case DiamondDataArray.FancyRightUpperSecond:
                this.ColorRightUpperSecond = color;
                break;

            // Undefined is accepted and changes nothing.
            case DiamondDataArray.Undefined:
                break;

            // Any DiamondDataArray value not listed above throws ArgumentOutOfRangeException
            // naming the argument.
            default:
                throw new ArgumentOutOfRangeException(nameof(eDiamondData), eDiamondData, null);
        }
    }

    /// <summary>
    /// Writes colours back into an IDiamondData, mirroring SetColor(IDiamondData) for 15 of the 19
    /// keys. The centre right and centre left pairs are not written. A round trip through this
    /// method and then SetColor(IDiamondData) replaces them with the centre and left-down fancy
    /// stitch colours.
    /// </summary>
    public void SetColorToIDiamondData(IDiamondData targetDiamondData)
    {
        targetDiamondData.LeftUpFillingColorKey             = this.ColorLeftUp;
        targetDiamondData.LeftDownFillingColorKey           = this.ColorLeftDown;
        targetDiamondData.RightUpFillingColorKey            = this.ColorRightUp;
        targetDiamondData.RightDownFillingColorKey          = this.ColorRightDown;
        targetDiamondData.CenterFillingColorKey             = this.ColorCenter;
        targetDiamondData.LeftUpFancyStitchFirstColorKey    = this.ColorLeftUpperFirst;
        targetDiamondData.LeftUpFancyStitchSecondColorKey   = this.ColorLeftUpperSecond;
        targetDiamondData.LeftDownFancyStitchFirstColorKey  = this.ColorLeftLowerFirst;
        targetDiamondData.LeftDownFancyStitchSecondColorKey = this.ColorLeftLowerSecond;
        targetDiamondData.CenterFancyStitchFirstColorKey    = this.ColorCenterFirst;
        targetDiamondData.CenterFancyStitchSecondColorKey   = this.ColorCenterSecond;
        targetDiamondData.RightUpFancyStitchFirstColorKey   = this.ColorRightUpperFirst;
        targetDiamondData.RightUpFancyStitchSecondColorKey  = this.ColorRightUpperSecond;
        targetDiamondData.RightDownFancyStitchFirstColorKey = this.ColorRightLowerFirst;
        targetDiamondData.RightDownFancyStitchSecondColorKey= this.ColorRightLowerSecond;
    }

    /// <summary>
    /// Merges the colours of srcSingleDiamondData into this cell. A source colour whose Key equals
    /// (Key16)ushort.MaxValue is skipped; every other source colour is copied through the setter.
    /// For the ten fancy stitch colours, a copied Key16.Empty also resets that slot's stitch key to
    /// emptyKeKeyOrId and both its needle actions to Float. Needle actions and stitch keys are
    /// never read from the source.
    /// </summary>
    public void UpdateDiamondData(ISingleDiamondData srcSingleDiamondData)
    {
        // Filling colours are copied with no effect beyond their own setter.
        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorLeftUp.Key)
        {
            this.ColorLeftUp = srcSingleDiamondData.ColorLeftUp;
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorLeftDown.Key)
        {
            this.ColorLeftDown = srcSingleDiamondData.ColorLeftDown;
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorRightUp.Key)
        {
            this.ColorRightUp = srcSingleDiamondData.ColorRightUp;
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorRightDown.Key)
        {
            this.ColorRightDown = srcSingleDiamondData.ColorRightDown;
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorCenter.Key)
        {
            this.ColorCenter = srcSingleDiamondData.ColorCenter;
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorLeftUpperFirst.Key)
        {
            this.ColorLeftUpperFirst = srcSingleDiamondData.ColorLeftUpperFirst;

            // The test reads the value just copied. If the source ColorLeftUpperFirst is
            // Key16.Empty, then ColorLeftUpperFirst becomes Empty, FancyStitchIdLeftUpperFirst
            // becomes emptyKeKeyOrId, and both NaLeftUpperFirst values become Float. Any other
            // copied key keeps the slot's stitch key and actions.
            if (this.ColorLeftUpperFirst.Key == Key16.Empty.Key)
            {
                // The resets run after the colour assignment, so listeners see the colour change
                // first and then the stitch key and action changes.
                this.FancyStitchIdLeftUpperFirst    = this.emptyKeKeyOrId;
                this.NaLeftUpperFirst               = NeedleActionId.Float;
                this.NaLeftUpperFirstRear           = NeedleActionId.Float;
            }
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorLeftUpperSecond.Key)
        {
            this.ColorLeftUpperSecond = srcSingleDiamondData.ColorLeftUpperSecond;

            if (this.ColorLeftUpperSecond.Key == Key16.Empty.Key)
            {
                this.FancyStitchIdLeftUpperSecond   = this.emptyKeKeyOrId;
                this.NaLeftUpperSecond              = NeedleActionId.Float;
                this.NaLeftUpperSecondRear          = NeedleActionId.Float;
            }
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorLeftLowerFirst.Key)
        {
            this.ColorLeftLowerFirst = srcSingleDiamondData.ColorLeftLowerFirst;

            if (this.ColorLeftLowerFirst.Key == Key16.Empty.Key)
            {
                this.FancyStitchIdLeftLowerFirst    = this.emptyKeKeyOrId;
                this.NaLeftLowerFirst               = NeedleActionId.Float;
                this.NaLeftLowerFirstRear           = NeedleActionId.Float;
            }
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorLeftLowerSecond.Key)
        {
            this.ColorLeftLowerSecond = srcSingleDiamondData.ColorLeftLowerSecond;

            if (this.ColorLeftLowerSecond.Key == Key16.Empty.Key)
            {
                this.FancyStitchIdLeftLowerSecond   = this.emptyKeKeyOrId;
                this.NaLeftLowerSecond              = NeedleActionId.Float;
                this.NaLeftLowerSecondRear          = NeedleActionId.Float;
            }
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorCenterFirst.Key)
        {
            this.ColorCenterFirst = srcSingleDiamondData.ColorCenterFirst;

            if (this.ColorCenterFirst.Key == Key16.Empty.Key)
            {
                this.FancyStitchIdCenterFirst   = this.emptyKeKeyOrId;
                this.NaCenterFirst              = NeedleActionId.Float;
                this.NaCenterFirstRear          = NeedleActionId.Float;
            }
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorCenterSecond.Key)
        {
            this.ColorCenterSecond = srcSingleDiamondData.ColorCenterSecond;

            if (this.ColorCenterSecond.Key == Key16.Empty.Key)
            {
                this.FancyStitchIdCenterSecond  = this.emptyKeKeyOrId;
                this.NaCenterSecond             = NeedleActionId.Float;
                this.NaCenterSecondRear         = NeedleActionId.Float;
            }
        }

        // The centre right and centre left colours are copied under the same skip rule but never
        // trigger a reset, since this class has no stitch key or needle action for them.
        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorCenterRightFirst.Key)
        {
            this.ColorCenterRightFirst = srcSingleDiamondData.ColorCenterRightFirst;
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorCenterRightSecond.Key)
        {
            this.ColorCenterRightSecond = srcSingleDiamondData.ColorCenterRightSecond;
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorCenterLeftFirst.Key)
        {
            this.ColorCenterLeftFirst = srcSingleDiamondData.ColorCenterLeftFirst;
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorCenterLeftSecond.Key)
        {
            this.ColorCenterLeftSecond = srcSingleDiamondData.ColorCenterLeftSecond;
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorRightUpperFirst.Key)
        {
            this.ColorRightUpperFirst = srcSingleDiamondData.ColorRightUpperFirst;

            if (this.ColorRightUpperFirst.Key == Key16.Empty.Key)
            {
                this.FancyStitchIdRightUpperFirst   = this.emptyKeKeyOrId;
                this.NaRightUpperFirst              = NeedleActionId.Float;
                this.NaRightUpperFirstRear          = NeedleActionId.Float;
            }
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorRightUpperSecond.Key)
        {
            this.ColorRightUpperSecond = srcSingleDiamondData.ColorRightUpperSecond;

            if (this.ColorRightUpperSecond.Key == Key16.Empty.Key)
            {
                this.FancyStitchIdRightUpperSecond  = this.emptyKeKeyOrId;
                this.NaRightUpperSecond             = NeedleActionId.Float;
                this.NaRightUpperSecondRear         = NeedleActionId.Float;
            }
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorRightLowerFirst.Key)
        {
            this.ColorRightLowerFirst = srcSingleDiamondData.ColorRightLowerFirst;

            if (this.ColorRightLowerFirst.Key == Key16.Empty.Key)
            {
                this.FancyStitchIdRightLowerFirst   = this.emptyKeKeyOrId;
                this.NaRightLowerFirst              = NeedleActionId.Float;
                this.NaRightLowerFirstRear          = NeedleActionId.Float;
            }
        }

        if (((Key16)ushort.MaxValue).Key != srcSingleDiamondData.ColorRightLowerSecond.Key)
        {
            this.ColorRightLowerSecond = srcSingleDiamondData.ColorRightLowerSecond;

            if (this.ColorRightLowerSecond.Key == Key16.Empty.Key)
            {
                this.FancyStitchIdRightLowerSecond  = this.emptyKeKeyOrId;
                this.NaRightLowerSecond             = NeedleActionId.Float;
                this.NaRightLowerSecondRear         = NeedleActionId.Float;
            }
        }
    }

    /// <summary>
    /// Applies a source cell with a narrower rule than UpdateDiamondData. It first notes this
    /// cell's current left and right side fancy stitch colours. It then clears every fancy stitch
    /// slot whose source colour is Key16.Empty, and adopts a non-empty centre colour only when it
    /// equals one of the noted side colours. Non-empty side colours, filling colours and stitch
    /// keys are never taken from the source.
    /// </summary>
    public void UpdateDiamondDataYarnCarrierColors(ISingleDiamondData srcSingleDiamondData)
    {
        // MaxValue here means "no side colour found". The centre checks below skip the comparison
        // while the value is still MaxValue, so a cell without a usable side colour adopts no
        // non-empty centre colour.
        var oldRightColor = (Key16)ushort.MaxValue;
        var oldLeftColor  = (Key16)ushort.MaxValue;

        // oldLeftColor becomes the first of LeftUpperFirst, LeftUpperSecond, LeftLowerFirst and
        // LeftLowerSecond that is neither Empty nor MaxValue; for example, Empty, key A, key B,
        // Empty gives A. This search runs before any field changes, because the clearing steps
        // below may overwrite these very colours.
        if (Key16.Empty.Key != this.ColorLeftUpperFirst.Key && ((Key16)ushort.MaxValue).Key != this.ColorLeftUpperFirst.Key)
        {
            oldLeftColor = this.ColorLeftUpperFirst;
        }
        else if (Key16.Empty.Key != this.ColorLeftUpperSecond.Key && ((Key16)ushort.MaxValue).Key != this.ColorLeftUpperSecond.Key)
        {
            oldLeftColor = this.ColorLeftUpperSecond;
        }
        else if (Key16.Empty.Key != this.ColorLeftLowerFirst.Key && ((Key16)ushort.MaxValue).Key != this.ColorLeftLowerFirst.Key)
        {
            oldLeftColor = this.ColorLeftLowerFirst;
        }
        else if (Key16.Empty.Key != this.ColorLeftLowerSecond.Key && ((Key16)ushort.MaxValue).Key != this.ColorLeftLowerSecond.Key)
        {
            oldLeftColor = this.ColorLeftLowerSecond;
        }

        // The same search runs for the right side, in the order RightUpperFirst, RightUpperSecond,
        // RightLowerFirst, RightLowerSecond.
        if (Key16.Empty.Key != this.ColorRightUpperFirst.Key && ((Key16)ushort.MaxValue).Key != this.ColorRightUpperFirst.Key)
        {
            oldRightColor = this.ColorRightUpperFirst;
        }
        else if (Key16.Empty.Key != this.ColorRightUpperSecond.Key && ((Key16)ushort.MaxValue).Key != this.ColorRightUpperSecond.Key)
        {
            oldRightColor = this.ColorRightUpperSecond;
        }
        else if (Key16.Empty.Key != this.ColorRightLowerFirst.Key && ((Key16)ushort.MaxValue).Key != this.ColorRightLowerFirst.Key)
        {
            oldRightColor = this.ColorRightLowerFirst;
        }
        else if (Key16.Empty.Key != this.ColorRightLowerSecond.Key && ((Key16)ushort.MaxValue).Key != this.ColorRightLowerSecond.Key)
        {
            oldRightColor = this.ColorRightLowerSecond;
        }

        // Side slots are only ever cleared here. An Empty source colour is copied and the slot's
        // stitch key and both needle actions are reset; a non-empty source colour leaves the slot
        // untouched.
        if (Key16.Empty.Key == srcSingleDiamondData.ColorLeftUpperFirst.Key)
        {
            this.ColorLeftUpperFirst        = srcSingleDiamondData.ColorLeftUpperFirst;

            this.FancyStitchIdLeftUpperFirst= this.emptyKeKeyOrId;
            this.NaLeftUpperFirst           = NeedleActionId.Float;
            this.NaLeftUpperFirstRear       = NeedleActionId.Float;
        }

        if (Key16.Empty.Key == srcSingleDiamondData.ColorLeftUpperSecond.Key)
        {
            this.ColorLeftUpperSecond        = srcSingleDiamondData.ColorLeftUpperSecond;

            this.FancyStitchIdLeftUpperSecond= this.emptyKeKeyOrId;
            this.NaLeftUpperSecond           = NeedleActionId.Float;
            this.NaLeftUpperSecondRear       = NeedleActionId.Float;
        }

        if (Key16.Empty.Key == srcSingleDiamondData.ColorLeftLowerFirst.Key)
        {
            this.ColorLeftLowerFirst        = srcSingleDiamondData.ColorLeftLowerFirst;

            this.FancyStitchIdLeftLowerFirst= this.emptyKeKeyOrId;
            this.NaLeftLowerFirst           = NeedleActionId.Float;
            this.NaLeftLowerFirstRear       = NeedleActionId.Float;
        }

        if (Key16.Empty.Key == srcSingleDiamondData.ColorLeftLowerSecond.Key)
        {
            this.ColorLeftLowerSecond        = srcSingleDiamondData.ColorLeftLowerSecond;

            this.FancyStitchIdLeftLowerSecond= this.emptyKeKeyOrId;
            this.NaLeftLowerSecond           = NeedleActionId.Float;
            this.NaLeftLowerSecondRear       = NeedleActionId.Float;
        }

        // Centre slots take one of three paths. An Empty source clears the slot as above.
        // Otherwise the source colour is adopted if it equals the old right colour, checked first,
        // or else the old left colour. Example: with old right A and old left B, a source
        // CenterFirst of B is taken, while C leaves ColorCenterFirst as it was.
        if (Key16.Empty.Key == srcSingleDiamondData.ColorCenterFirst.Key)
        {
            this.ColorCenterFirst        = srcSingleDiamondData.ColorCenterFirst;

            this.FancyStitchIdCenterFirst= this.emptyKeKeyOrId;
            this.NaCenterFirst           = NeedleActionId.Float;
            this.NaCenterFirstRear       = NeedleActionId.Float;
        }
        else if (((Key16)ushort.MaxValue).Key != oldRightColor.Key && oldRightColor.Key == srcSingleDiamondData.ColorCenterFirst.Key)
        {
            // On a match only the colour changes; the centre slot's stitch key and needle actions
            // are kept.
            this.ColorCenterFirst = srcSingleDiamondData.ColorCenterFirst;
        }
        else if (((Key16)ushort.MaxValue).Key != oldLeftColor.Key && oldLeftColor.Key == srcSingleDiamondData.ColorCenterFirst.Key)
        {
            this.ColorCenterFirst = srcSingleDiamondData.ColorCenterFirst;
        }

        // ColorCenterSecond follows the same three paths, judged on the source's second centre
        // colour.
        if (Key16.Empty.Key == srcSingleDiamondData.ColorCenterSecond.Key)
        {
            this.ColorCenterSecond        = srcSingleDiamondData.ColorCenterSecond;

            this.FancyStitchIdCenterSecond= this.emptyKeKeyOrId;
            this.NaCenterSecond           = NeedleActionId.Float;
            this.NaCenterSecondRear       = NeedleActionId.Float;
        }
        else if (((Key16)ushort.MaxValue).Key != oldRightColor.Key && oldRightColor.Key == srcSingleDiamondData.ColorCenterSecond.Key)
        {
            this.ColorCenterSecond = srcSingleDiamondData.ColorCenterSecond;
        }
        else if (((Key16)ushort.MaxValue).Key != oldLeftColor.Key && oldLeftColor.Key == srcSingleDiamondData.ColorCenterSecond.Key)
        {
            this.ColorCenterSecond = srcSingleDiamondData.ColorCenterSecond;
        }

        // && binds tighter than ||, so the condition reads: Empty, OR (right colour found AND
        // equal). Centre right colours are compared only with the old right side colour, and
        // unlike the centre slots, an Empty source clears nothing else.
        if (Key16.Empty.Key == srcSingleDiamondData.ColorCenterRightFirst.Key                   ||
            ((Key16)ushort.MaxValue).Key != oldRightColor.Key && oldRightColor.Key == srcSingleDiamondData.ColorCenterRightFirst.Key)
        {
            this.ColorCenterRightFirst = srcSingleDiamondData.ColorCenterRightFirst;
        }

        if (Key16.Empty.Key == srcSingleDiamondData.ColorCenterRightSecond.Key || ((Key16)ushort.MaxValue).Key != oldRightColor.Key && oldRightColor.Key == srcSingleDiamondData.ColorCenterRightSecond.Key)
        {
            this.ColorCenterRightSecond = srcSingleDiamondData.ColorCenterRightSecond;
        }

        // Centre left colours are compared only with the old left side colour, with the same
        // precedence.
        if (Key16.Empty.Key == srcSingleDiamondData.ColorCenterLeftFirst.Key                    ||
            ((Key16)ushort.MaxValue).Key != oldLeftColor.Key && oldLeftColor.Key == srcSingleDiamondData.ColorCenterLeftFirst.Key)
        {
            this.ColorCenterLeftFirst = srcSingleDiamondData.ColorCenterLeftFirst;
        }

        if (Key16.Empty.Key == srcSingleDiamondData.ColorCenterLeftSecond.Key    ||
            ((Key16)ushort.MaxValue).Key != oldLeftColor.Key && oldLeftColor.Key == srcSingleDiamondData.ColorCenterLeftSecond.Key)
        {
            this.ColorCenterLeftSecond = srcSingleDiamondData.ColorCenterLeftSecond;
        }

        // Right side slots follow the same clear-only rule as the left side slots.
        if (Key16.Empty.Key == srcSingleDiamondData.ColorRightUpperFirst.Key)
        {
            this.ColorRightUpperFirst        = srcSingleDiamondData.ColorRightUpperFirst;

            this.FancyStitchIdRightUpperFirst= this.emptyKeKeyOrId;
            this.NaRightUpperFirst           = NeedleActionId.Float;
            this.NaRightUpperFirstRear       = NeedleActionId.Float;
        }

        if (Key16.Empty.Key == srcSingleDiamondData.ColorRightUpperSecond.Key)
        {
            this.ColorRightUpperSecond        = srcSingleDiamondData.ColorRightUpperSecond;

            this.FancyStitchIdRightUpperSecond= this.emptyKeKeyOrId;
            this.NaRightUpperSecond           = NeedleActionId.Float;
            this.NaRightUpperSecondRear       = NeedleActionId.Float;
        }

        if (Key16.Empty.Key == srcSingleDiamondData.ColorRightLowerFirst.Key)
        {
            this.ColorRightLowerFirst         = srcSingleDiamondData.ColorRightLowerFirst;

            this.FancyStitchIdRightLowerFirst = this.emptyKeKeyOrId;
            this.NaRightLowerFirst            = NeedleActionId.Float;
            this.NaRightLowerFirstRear        = NeedleActionId.Float;
        }

        if (Key16.Empty.Key == srcSingleDiamondData.ColorRightLowerSecond.Key)
        {
            this.ColorRightLowerSecond         = srcSingleDiamondData.ColorRightLowerSecond;

            this.FancyStitchIdRightLowerSecond = this.emptyKeKeyOrId;
            this.NaRightLowerSecond            = NeedleActionId.Float;
            this.NaRightLowerSecondRear        = NeedleActionId.Float;
        }
    }

    #endregion

    #endregion

    #region ISetChangedEvent methods

    /// <summary>
    /// Occurs when [changed].
    /// </summary>
    public event EventHandler<EventArgs<SingleDiamondDataProperties>> Changed
    {
        // Subscriptions are kept in the WeakEvent instance rather than a compiler-generated
        // delegate field. Every setter of this class raises this event after a real change.
        add
        {
            this.changedEvent.Add(value);
        }
        remove
        {
            this.changedEvent.Remove(value);
        }
    }

    /// <summary>
    /// Fires the changed event.
    /// </summary>
    /// <param name="property">The property.</param>
    private void FireChangedEvent(SingleDiamondDataProperties property)
    {
        // The sender is this cell, and the argument carries the single property that changed. One
        // event is raised per property, so bulk methods such as Set raise many in a row.
        this.changedEvent.FireEvent(this, new EventArgs<SingleDiamondDataProperties>(property));
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Replays a recorded task on this cell: Undo assigns the task's OldValue, and any other
    /// ProcessType assigns its NewValue. The value goes through the normal setter, so replaying
    /// raises Changed, marks the parent modified and hands a fresh old/new pair to
    /// AddTransactionTask.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        // Tasks whose Property is not a SingleDiamondDataProperties are ignored without error.
        if (dataTaskRef.Property is not SingleDiamondDataProperties property)
        {
            return;
        }

        // Each case casts the task to IDataTaskRef of the field's type: Key16 for colours,
        // NeedleActionId for needle actions, UnionKeKeyOrId for stitch keys. This matches the T
        // that AddTransactionTask receives from that property's setter; a task of another type
        // throws InvalidCastException.
        switch(property)
        {
            case SingleDiamondDataProperties.ColorLeftUp:
                this.ColorLeftUp = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorLeftDown:
                this.ColorLeftDown = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorRightUp:
                this.ColorRightUp = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorRightDown:
                this.ColorRightDown = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorCenter:
                this.ColorCenter = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            // Needle action cases read IDataTaskRef<NeedleActionId>, front and Rear alike.
            case SingleDiamondDataProperties.NaLeftUp:
                this.NaLeftUp = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaLeftUpRear:
                this.NaLeftUpRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaLeftDown:
                this.NaLeftDown = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaLeftDownRear:
                this.NaLeftDownRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaRightUp:
                this.NaRightUp = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaRightUpRear:
                this.NaRightUpRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaRightDown:
                this.NaRightDown = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaRightDownRear:
                this.NaRightDownRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaCenter:
                this.NaCenter = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaCenterRear:
                this.NaCenterRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            // Fancy stitch key cases read IDataTaskRef<UnionKeKeyOrId>.
            case SingleDiamondDataProperties.FancyStitchIdLeftUpperFirst:
                this.FancyStitchIdLeftUpperFirst = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.FancyStitchIdLeftUpperSecond:
                this.FancyStitchIdLeftUpperSecond = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorLeftUpperFirst:
                this.ColorLeftUpperFirst = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorLeftUpperSecond:
                this.ColorLeftUpperSecond = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaLeftUpperFirst:
                this.NaLeftUpperFirst = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaLeftUpperFirstRear:
                this.NaLeftUpperFirstRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaLeftUpperSecond:
                this.NaLeftUpperSecond = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaLeftUpperSecondRear:
                this.NaLeftUpperSecondRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.FancyStitchIdLeftLowerFirst:
                this.FancyStitchIdLeftLowerFirst = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.FancyStitchIdLeftLowerSecond:
                this.FancyStitchIdLeftLowerSecond = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorLeftLowerFirst:
                this.ColorLeftLowerFirst = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorLeftLowerSecond:
                this.ColorLeftLowerSecond = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaLeftLowerFirst:
                this.NaLeftLowerFirst = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaLeftLowerFirstRear:
                this.NaLeftLowerFirstRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaLeftLowerSecond:
                this.NaLeftLowerSecond = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaLeftLowerSecondRear:
                this.NaLeftLowerSecondRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.FancyStitchIdCenterFirst:
                this.FancyStitchIdCenterFirst = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.FancyStitchIdCenterSecond:
                this.FancyStitchIdCenterSecond = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorCenterFirst:
                this.ColorCenterFirst = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorCenterSecond:
                this.ColorCenterSecond = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorCenterRightFirst:
                this.ColorCenterRightFirst = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorCenterRightSecond:
                this.ColorCenterRightSecond = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorCenterLeftFirst:
                this.ColorCenterLeftFirst = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorCenterLeftSecond:
                this.ColorCenterLeftSecond = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaCenterFirst:
                this.NaCenterFirst = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaCenterFirstRear:
                this.NaCenterFirstRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaCenterSecond:
                this.NaCenterSecond = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaCenterSecondRear:
                this.NaCenterSecondRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.FancyStitchIdRightUpperFirst:
                this.FancyStitchIdRightUpperFirst = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.FancyStitchIdRightUpperSecond:
                this.FancyStitchIdRightUpperSecond = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorRightUpperFirst:
                this.ColorRightUpperFirst = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorRightUpperSecond:
                this.ColorRightUpperSecond = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaRightUpperFirst:
                this.NaRightUpperFirst = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaRightUpperFirstRear:
                this.NaRightUpperFirstRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaRightUpperSecond:
                this.NaRightUpperSecond = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaRightUpperSecondRear:
                this.NaRightUpperSecondRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.FancyStitchIdRightLowerFirst:
                this.FancyStitchIdRightLowerFirst = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.FancyStitchIdRightLowerSecond:
                this.FancyStitchIdRightLowerSecond = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorRightLowerFirst:
                this.ColorRightLowerFirst = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.ColorRightLowerSecond:
                this.ColorRightLowerSecond = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaRightLowerFirst:
                this.NaRightLowerFirst = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaRightLowerFirstRear:
                this.NaRightLowerFirstRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaRightLowerSecond:
                this.NaRightLowerSecond = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            case SingleDiamondDataProperties.NaRightLowerSecondRear:
                this.NaRightLowerSecondRear = processType == ProcessType.Undo ? ((IDataTaskRef<NeedleActionId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<NeedleActionId>)dataTaskRef).NewValue;
                break;
            // The break key is replayed like the slot keys, through its own setter.
            case SingleDiamondDataProperties.FancyStitchBreak:
                this.FancyStitchBreak = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                    : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            // A SingleDiamondDataProperties value without a case here throws, so every new
            // property needs a case alongside its setter.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Generic so that the old and new values keep their field type, and the property enum
    /// identifies the field for Process. When TransactionManagerAccess.Instance is null the call
    /// does nothing, so the edit still applies but leaves no task to undo.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(
         this, oldValue,
         newValue, property);
    }

    #endregion Private methods

    #region IDataContract

    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // A schema value of -1 returns null before anything is written or the version switch runs.
        if (-1 == schema[StorageDataIdentifier.dataset375])
        {
            return null;
        }

        switch (schema[StorageDataIdentifier.dataset375])
        {
            // Version 1 writes one attribute per field, named a0–a9, b0–b9, c0–c9, d0–d9, e0–e9
            // and m0–m9, 60 in all.
            case 1:
                // Colour keys are written as int. Load reads them back through the Key16 overload
                // of AttribIteratorValue.
                targetNode.SetAttributeValue( "a0",  (int)this.colorLeftUp.Key);
                targetNode.SetAttributeValue( "a1",  (int)this.colorLeftDown.Key);
                targetNode.SetAttributeValue( "a2",  (int)this.colorRightUp.Key);
                targetNode.SetAttributeValue( "a3",  (int)this.colorRightDown.Key);
                targetNode.SetAttributeValue( "a4",  (int)this.colorCenter.Key);
                // Needle actions are passed as the enum value itself. Load parses them with
                // Enum.TryParse, which accepts a member name or its numeric text.
                targetNode.SetAttributeValue( "a5",  this.naLeftUp);
                targetNode.SetAttributeValue( "a6",  this.naLeftUpRear);
                targetNode.SetAttributeValue( "a7",  this.naLeftDown);
                targetNode.SetAttributeValue( "a8",  this.naLeftDownRear);
                targetNode.SetAttributeValue( "a9",  this.naRightUp);
                targetNode.SetAttributeValue( "b0",  this.naRightUpRear);
                targetNode.SetAttributeValue( "b1",  this.naRightDown);
                targetNode.SetAttributeValue( "b2",  this.naRightDownRear);
                targetNode.SetAttributeValue( "b3",  this.naCenter);
                targetNode.SetAttributeValue( "b4",  this.naCenterRear);
                // Fancy stitch keys are passed as UnionKeKeyOrId values and come back through
                // UnionKeKeyOrId.TryParse in Load.
                targetNode.SetAttributeValue( "b5",  this.fancyStitchIdLeftUpperFirst);
                targetNode.SetAttributeValue( "b6",  this.fancyStitchIdLeftUpperSecond);
                targetNode.SetAttributeValue( "b7",  (int)this.colorLeftUpperFirst.Key);
                targetNode.SetAttributeValue( "b8",  (int)this.colorLeftUpperSecond.Key);
                targetNode.SetAttributeValue( "b9",  this.naLeftUpperFirst);
                targetNode.SetAttributeValue( "c0",  this.naLeftUpperFirstRear);
                targetNode.SetAttributeValue( "c1",  this.naLeftUpperSecond);
                targetNode.SetAttributeValue( "c2",  this.naLeftUpperSecondRear);
                targetNode.SetAttributeValue( "c3",  this.fancyStitchIdLeftLowerFirst);
                targetNode.SetAttributeValue( "c4",  this.fancyStitchIdLeftLowerSecond);
                targetNode.SetAttributeValue( "c5",  (int)this.colorLeftLowerFirst.Key);
                targetNode.SetAttributeValue( "c6",  (int)this.colorLeftLowerSecond.Key);
                targetNode.SetAttributeValue( "c7",  this.naLeftLowerFirst);
                targetNode.SetAttributeValue( "c8",  this.naLeftLowerFirstRear);
                targetNode.SetAttributeValue( "c9",  this.naLeftLowerSecond);
                targetNode.SetAttributeValue( "d0",  this.naLeftLowerSecondRear);
                targetNode.SetAttributeValue( "d1",  this.fancyStitchIdCenterFirst);
                targetNode.SetAttributeValue( "d2",  this.fancyStitchIdCenterSecond);
                targetNode.SetAttributeValue( "d3",  (int)this.colorCenterFirst.Key);
                targetNode.SetAttributeValue( "d4",  (int)this.colorCenterSecond.Key);
                targetNode.SetAttributeValue( "d5",  (int)this.colorCenterRightFirst.Key);
                targetNode.SetAttributeValue( "d6",  (int)this.colorCenterRightSecond.Key);
                targetNode.SetAttributeValue( "d7",  (int)this.colorCenterLeftFirst.Key);
                targetNode.SetAttributeValue( "d8",  (int)this.colorCenterLeftSecond.Key);
                targetNode.SetAttributeValue( "d9",  this.naCenterFirst);
                targetNode.SetAttributeValue( "e0",  this.naCenterFirstRear);
                targetNode.SetAttributeValue( "e1",  this.naCenterSecond);
                targetNode.SetAttributeValue( "e2",  this.naCenterSecondRear);
                targetNode.SetAttributeValue( "e3",  this.fancyStitchIdRightUpperFirst);
                targetNode.SetAttributeValue( "e4",  this.fancyStitchIdRightUpperSecond);
                targetNode.SetAttributeValue( "e5",  (int)this.colorRightUpperFirst.Key);
                targetNode.SetAttributeValue( "e6",  (int)this.colorRightUpperSecond.Key);
                targetNode.SetAttributeValue( "e7",  this.naRightUpperFirst);
                targetNode.SetAttributeValue( "e8",  this.naRightUpperFirstRear);
                targetNode.SetAttributeValue( "e9",  this.naRightUpperSecond);
                targetNode.SetAttributeValue( "m0",  this.naRightUpperSecondRear);
                targetNode.SetAttributeValue( "m1",  this.fancyStitchIdRightLowerFirst);
                targetNode.SetAttributeValue( "m2",  this.fancyStitchIdRightLowerSecond);
                targetNode.SetAttributeValue( "m3",  (int)this.colorRightLowerFirst.Key);
                targetNode.SetAttributeValue( "m4",  (int)this.colorRightLowerSecond.Key);
                targetNode.SetAttributeValue( "m5",  this.naRightLowerFirst);
                targetNode.SetAttributeValue( "m6",  this.naRightLowerFirstRear);
                targetNode.SetAttributeValue( "m7",  this.naRightLowerSecond);
                targetNode.SetAttributeValue( "m8",  this.naRightLowerSecondRear);
                targetNode.SetAttributeValue( "m9",  this.fancyStitchBreak);
                // The version attribute v is added only when the node already carries content, so
                // it is written next to the values rather than on an otherwise empty node.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset375]);
                }

                break;
            default:
                // Any version other than -1 and 1 throws VersionNotFoundException from
                // System.Data, naming this type and the version number.
                throw new VersionNotFoundException(GetType().FullName + @": " + schema[StorageDataIdentifier.dataset375]);
        }

        // A node that ends up with no attributes is returned as null.
        if (!targetNode.HasAttributes)
        {
            return null;
        }

        return targetNode;
    }

    /// <summary>
    /// Reads the fields straight from the node's attributes instead of using the setters. Loading
    /// therefore records no undo tasks, does not mark the parent modified and raises no Changed
    /// events. Attributes absent from the node leave their fields as they were, for example at the
    /// Init values of a new instance.
    /// </summary>
    public bool Load(YElement node)
    {
        switch (node.VersionAttribute())
        {
            // A -1 version is reported as a wrong node, and this is the only case that returns
            // false.
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                // Iterates the attributes by XmlKind. Each known kind writes one field, and an
                // InvalidValue error is reported for a bad value; the loop then continues, so one
                // bad attribute does not stop the rest.
                for (var i = node.AttribIteratorXmlKindFirst(); i != XmlKind.Undefined; i = node.AttribIteratorXmlKindNext())
                {
                    switch (i)
                    {
                        // The version attribute was already handled by the outer switch.
                        case XmlKind.Version:
                            break;
                        case XmlKind.dataset375:
                            // A Key16 is read directly into the field through an out argument,
                            // which a property could not receive; this is why Load works on
                            // fields.
                            if (!node.AttribIteratorValue(out this.colorLeftUp))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset376:
                            if (!node.AttribIteratorValue(out this.colorLeftDown))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset377:
                            if (!node.AttribIteratorValue(out this.colorRightUp))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset378:
                            if (!node.AttribIteratorValue(out this.colorRightDown))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset379:
                            if (!node.AttribIteratorValue(out this.colorCenter))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset380:
                            // The string is read first and parsed second. If the read fails,
                            // TryParse is skipped and the field keeps its previous value. If the
                            // parse fails, Enum.TryParse leaves the field at
                            // default(NeedleActionId), not at Float.
                            if (!node.AttribIteratorValue(out string naLeftUp)
                                || !Enum.TryParse(naLeftUp, out this.naLeftUp))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset381:
                            if (!node.AttribIteratorValue(out string naLeftUpRear)
                                || !Enum.TryParse(naLeftUpRear, out this.naLeftUpRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset382:
                            if (!node.AttribIteratorValue(out string naLeftDown)
                                || !Enum.TryParse(naLeftDown, out this.naLeftDown))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset383:
                            if (!node.AttribIteratorValue(out string naLeftDownRear)
                                || !Enum.TryParse(naLeftDownRear, out this.naLeftDownRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset384:
                            if (!node.AttribIteratorValue(out string naRightUp)
                                || !Enum.TryParse(naRightUp, out this.naRightUp))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset385:
                            if (!node.AttribIteratorValue(out string naRightUpRear)
                                || !Enum.TryParse(naRightUpRear, out this.naRightUpRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset386:
                            if (!node.AttribIteratorValue(out string naRightDown)
                                || !Enum.TryParse(naRightDown, out this.naRightDown))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset387:
                            if (!node.AttribIteratorValue(out string naRightDownRear)
                                || !Enum.TryParse(naRightDownRear, out this.naRightDownRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset388:
                            if (!node.AttribIteratorValue(out string naCenter)
                                || !Enum.TryParse(naCenter, out this.naCenter))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset389:
                            if (!node.AttribIteratorValue(out string naCenterRear)
                                || !Enum.TryParse(naCenterRear, out this.naCenterRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset390:
                            // A failed read keeps the previous key. On a failed parse, whatever
                            // UnionKeKeyOrId.TryParse writes to its out argument replaces the key.
                            // An InvalidValue error is reported in both cases.
                            if (!node.AttribIteratorValue(out string fancyStitchIdLeftUpperFirst)
                                || !UnionKeKeyOrId.TryParse(fancyStitchIdLeftUpperFirst, out this.fancyStitchIdLeftUpperFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset391:
                            if (!node.AttribIteratorValue(out string fancyStitchIdLeftUpperSecond)
                                || !UnionKeKeyOrId.TryParse(fancyStitchIdLeftUpperSecond, out this.fancyStitchIdLeftUpperSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset392:
                            if (!node.AttribIteratorValue(out this.colorLeftUpperFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset393:
                            if (!node.AttribIteratorValue(out this.colorLeftUpperSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset394:
                            if (!node.AttribIteratorValue(out string naLeftUpperFirst)
                                || !Enum.TryParse(naLeftUpperFirst, out this.naLeftUpperFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset395:  // naLeftUpperFirstRear
                            if (!node.AttribIteratorValue(out string naLeftUpperFirstRear)
                                || !Enum.TryParse(naLeftUpperFirstRear, out this.naLeftUpperFirstRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset396: // naLeftUpperSecond
                            if (!node.AttribIteratorValue(out string naLeftUpperSecond)
                                || !Enum.TryParse(naLeftUpperSecond, out this.naLeftUpperSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset397: // naLeftUpperSecondRear
                            if (!node.AttribIteratorValue(out string naLeftUpperSecondRear)
                                || !Enum.TryParse(naLeftUpperSecondRear, out this.naLeftUpperSecondRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset398: // fancyStitchIdLeftLowerFirst
                            if (!node.AttribIteratorValue(out string fancyStitchIdLeftLowerFirst)
                                || !UnionKeKeyOrId.TryParse(fancyStitchIdLeftLowerFirst, out this.fancyStitchIdLeftLowerFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset399: // fancyStitchIdLeftLowerSecond
                            if (!node.AttribIteratorValue(out string fancyStitchIdLeftLowerSecond)
                                || !UnionKeKeyOrId.TryParse(fancyStitchIdLeftLowerSecond, out this.fancyStitchIdLeftLowerSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset400: // colorLeftLowerFirst
                            if (!node.AttribIteratorValue(out this.colorLeftLowerFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset401: // colorLeftLowerSecond
                            if (!node.AttribIteratorValue(out this.colorLeftLowerSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset402: // naLeftLowerFirst
                            if (!node.AttribIteratorValue(out string naLeftLowerFirst)
                                || !Enum.TryParse(naLeftLowerFirst, out this.naLeftLowerFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset403: // naLeftLowerFirstRear
                            if (!node.AttribIteratorValue(out string naLeftLowerFirstRear)
                                || !Enum.TryParse(naLeftLowerFirstRear, out this.naLeftLowerFirstRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset404: // naLeftLowerSecond
                            if (!node.AttribIteratorValue(out string naLeftLowerSecond)
                                || !Enum.TryParse(naLeftLowerSecond, out this.naLeftLowerSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset405: // naLeftLowerSecondRear
                            if (!node.AttribIteratorValue(out string naLeftLowerSecondRear)
                                || !Enum.TryParse(naLeftLowerSecondRear, out this.naLeftLowerSecondRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset406: // fancyStitchIdCenterFirst
                            if (!node.AttribIteratorValue(out string fancyStitchIdCenterFirst)
                                || !UnionKeKeyOrId.TryParse(fancyStitchIdCenterFirst, out this.fancyStitchIdCenterFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset407: // fancyStitchIdCenterSecond
                            if (!node.AttribIteratorValue(out string fancyStitchIdCenterSecond)
                                || !UnionKeKeyOrId.TryParse(fancyStitchIdCenterSecond, out this.fancyStitchIdCenterSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset408: // colorCenterFirst
                            if (!node.AttribIteratorValue(out this.colorCenterFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset409: // colorCenterSecond
                            if (!node.AttribIteratorValue(out this.colorCenterSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset410: // colorCenterRightFirst
                            if (!node.AttribIteratorValue(out this.colorCenterRightFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset411: // colorCenterRightSecond
                            if (!node.AttribIteratorValue(out this.colorCenterRightSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset412: // colorCenterLeftFirst
                            if (!node.AttribIteratorValue(out this.colorCenterLeftFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset413: // colorCenterLeftSecond
                            if (!node.AttribIteratorValue(out this.colorCenterLeftSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset414: // naCenterFirst
                            if (!node.AttribIteratorValue(out string naCenterFirst)
                                || !Enum.TryParse(naCenterFirst, out this.naCenterFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset415: // naCenterFirstRear
                            if (!node.AttribIteratorValue(out string naCenterFirstRear)
                                || !Enum.TryParse(naCenterFirstRear, out this.naCenterFirstRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset416: // naCenterSecond
                            if (!node.AttribIteratorValue(out string naCenterSecond)
                                || !Enum.TryParse(naCenterSecond, out this.naCenterSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset417: // naCenterSecondRear
                            if (!node.AttribIteratorValue(out string naCenterSecondRear)
                                || !Enum.TryParse(naCenterSecondRear, out this.naCenterSecondRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset418: // fancyStitchIdRightUpperFirst
                            if (!node.AttribIteratorValue(out string fancyStitchIdRightUpperFirst)
                                || !UnionKeKeyOrId.TryParse(fancyStitchIdRightUpperFirst, out this.fancyStitchIdRightUpperFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset419: // fancyStitchIdRightUpperSecond
                            if (!node.AttribIteratorValue(out string fancyStitchIdRightUpperSecond)
                                || !UnionKeKeyOrId.TryParse(fancyStitchIdRightUpperSecond, out this.fancyStitchIdRightUpperSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset420: // colorRightUpperFirst
                            if (!node.AttribIteratorValue(out this.colorRightUpperFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset421: // colorRightUpperSecond
                            if (!node.AttribIteratorValue(out this.colorRightUpperSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset422: // naRightUpperFirst
                            if (!node.AttribIteratorValue(out string naRightUpperFirst)
                                || !Enum.TryParse(naRightUpperFirst, out this.naRightUpperFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset423: // naRightUpperFirstRear
                            if (!node.AttribIteratorValue(out string naRightUpperFirstRear)
                                || !Enum.TryParse(naRightUpperFirstRear, out this.naRightUpperFirstRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset424: // naRightUpperSecond
                            if (!node.AttribIteratorValue(out string naRightUpperSecond)
                                || !Enum.TryParse(naRightUpperSecond, out this.naRightUpperSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset425: // naRightUpperSecondRear
                            if (!node.AttribIteratorValue(out string naRightUpperSecondRear)
                                || !Enum.TryParse(naRightUpperSecondRear, out this.naRightUpperSecondRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset426: // fancyStitchIdRightLowerFirst
                            if (!node.AttribIteratorValue(out string fancyStitchIdRightLowerFirst)
                                || !UnionKeKeyOrId.TryParse(fancyStitchIdRightLowerFirst, out this.fancyStitchIdRightLowerFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset427: // fancyStitchIdRightLowerSecond
                            if (!node.AttribIteratorValue(out string fancyStitchIdRightLowerSecond)
                                || !UnionKeKeyOrId.TryParse(fancyStitchIdRightLowerSecond, out this.fancyStitchIdRightLowerSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset428: // colorRightLowerFirst
                            if (!node.AttribIteratorValue(out this.colorRightLowerFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset429: // colorRightLowerSecond
                            if (!node.AttribIteratorValue(out this.colorRightLowerSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset430: // naRightLowerFirst
                            if (!node.AttribIteratorValue(out string naRightLowerFirst)
                                || !Enum.TryParse(naRightLowerFirst, out this.naRightLowerFirst))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset431: // naRightLowerFirstRear
                            if (!node.AttribIteratorValue(out string naRightLowerFirstRear)
                                || !Enum.TryParse(naRightLowerFirstRear, out this.naRightLowerFirstRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset432: // naRightLowerSecond
                            if (!node.AttribIteratorValue(out string naRightLowerSecond)
                                || !Enum.TryParse(naRightLowerSecond, out this.naRightLowerSecond))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset433: // naRightLowerSecondRear
                            if (!node.AttribIteratorValue(out string naRightLowerSecondRear)
                                || !Enum.TryParse(naRightLowerSecondRear, out this.naRightLowerSecondRear))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.dataset434: // fancyStitchBreak
                            if (!node.AttribIteratorValue(out string fancyStitchBreak)
                                || !UnionKeKeyOrId.TryParse(fancyStitchBreak, out this.fancyStitchBreak))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        // Unknown attribute kinds are not fatal; they only add a ValueIgnored
                        // warning.
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, i, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                // Child elements are not read in version 1; each one is reported as ignored.
                for (var i = node.ElementIteratorXmlKindFirst(out var child); XmlKind.Undefined != i; i = node.ElementIteratorXmlKindNext(child))
                {
                    FileReportWriter.AddWarning(node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                }
                break;
            default:
                // An unsupported version is reported as an error, yet the method still returns
                // true below, so callers see the failure only through the file report.
                FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
                break;
        }

        // Reached for version 1 and for unsupported versions alike; bad attribute values do not
        // change the result.
        return true;
    }

    #endregion IDataContract
}
