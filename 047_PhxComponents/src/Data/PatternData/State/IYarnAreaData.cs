/*
 * Keeps one yarn area's editable state: a design color key, row and design-row ranges, a start
 * needle position, a set of keys and two polygon lists. Each change to a tracked property, to the
 * main polygon list or to the key set follows one order: record an undo task through
 * AddTransactionTask, apply the change, then raise the matching weak event. Process plays those
 * tasks back for undo and redo by calling the same setters and add/remove methods, so playback
 * takes the same guarded, event-raising path as a normal edit. Design polygons bypass recording
 * and events entirely, and Save/Load always throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data.PatternData;
using YElement = System.Xml.Linq.YElement;

namespace Phx.Components.Data.PatternData.State
{
  /// <summary>
  /// Passed as the owner of every recorded task in AddTransactionTask; Process is the entry point
  /// that applies such a task back onto this instance.
  /// </summary>
  internal class YarnAreaData : IYarnAreaData, IDataContractRef, IDataContract
  {
    #region Properties

    /// <summary>
    /// Backing fields start at zero and are meant to change only through their setters, which is
    /// what gets each change recorded and announced.
    /// </summary>
    private uint firstRowIndex;
    private uint lastRowIndex;
    private Key16 designColorKey;
    private int firstNeedlePosInStartRow;
    private uint firstDesignRow;
    private uint lastDesignRow;

    #endregion Properties

    #region Fields

    /// <summary>
    /// Handlers are stored in these Infrastructure.WeakEvent instances by the custom add/remove
    /// accessors below, and raised only by the Fire* helpers.
    /// </summary>
    private readonly Infrastructure.WeakEvent changedEvent = new Infrastructure.WeakEvent();
    private readonly Infrastructure.WeakEvent yarnAreaPolygonCollectionChangedEvent = new Infrastructure.WeakEvent();
    private readonly Infrastructure.WeakEvent ycOrMagazinKeyCollectionChangedEvent = new Infrastructure.WeakEvent();

    /// <summary>
    /// Ordered list with no duplicate check, so the same polygon instance can appear more than
    /// once.
    /// </summary>
    private readonly List<IYarnAreaPolygon> yarnAreaPolygons = new List<IYarnAreaPolygon>();
    /// <summary>
    /// A HashSet, so a duplicate key is ignored; AddYcOrMagazinKey relies on Add returning false in
    /// that case to skip the task and event.
    /// </summary>
    private readonly HashSet<Key16> ycOrMagazinKeys = new HashSet<Key16>();
    private readonly List<IYarnAreaPolygon> yarnAreaDesignPolygons = new List<IYarnAreaPolygon>();

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Both ids are set once here and have no setters, so they are never part of undo or redo.
    /// </summary>
    public YarnAreaData(uint yarnAreaId, uint yarnAreaIdForEdit)
    {
      YarnAreaIdForDisplay = yarnAreaId;
      YarnAreaIdForEdit = yarnAreaIdForEdit;
    }

    #endregion Constructors

    #region Events

    public event EventHandler<EventArgs<YarnAreaDataProperties>> Changed
    {
      add { changedEvent.Add(value); }
      remove { changedEvent.Remove(value); }
    }

    public event EventHandler<EventArgs<YarnAreaPolygonCollectionChangeType, IYarnAreaPolygon>> YarnAreaPolygonCollectionChanged
    {
      add { yarnAreaPolygonCollectionChangedEvent.Add(value); }
      remove { yarnAreaPolygonCollectionChangedEvent.Remove(value); }
    }

    public event EventHandler<EventArgs<YcOrMagazinKeyCollectionChangeType, Key16>> YcOrMagazinKeyCollectionChanged
    {
      add { ycOrMagazinKeyCollectionChangedEvent.Add(value); }
      remove { ycOrMagazinKeyCollectionChangedEvent.Remove(value); }
    }

    #endregion Events

    #region IYarnAreaData implementation

    public uint YarnAreaIdForDisplay { get; }
    public uint YarnAreaIdForEdit { get; }

    /// <summary>
    /// Equality is judged by the Key member alone: assigning a value whose Key matches the current
    /// one records and fires nothing. The old value is captured before assignment, and the event
    /// fires after it, so handlers read the new value.
    /// </summary>
    public Key16 DesignColorKey
    {
      get { return designColorKey; }
      set
      {
        if (designColorKey.Key != value.Key)
        {
          AddTransactionTask(designColorKey, value, YarnAreaDataProperties.DesignColorKey);
          designColorKey = value;
          FireChangedEvent(YarnAreaDataProperties.DesignColorKey);
        }
      }
    }

    /// <summary>
    /// YarnAreaPolygon keeps the given array reference as its Points, so later edits to that array
    /// show through the polygon.
    /// </summary>
    public IYarnAreaPolygon AddYarnAreaPolygon(Point[] points)
    {
      var yarnAreaPolygon = new YarnAreaPolygon(this, points);
      AddYarnAreaPolygon(yarnAreaPolygon);
      return yarnAreaPolygon;
    }

    /// <summary>
    /// Records an Added task with a null old value; Process also calls this when redoing an Added
    /// task or undoing a Removed one.
    /// </summary>
    private void AddYarnAreaPolygon(IYarnAreaPolygon yarnAreaPolygon)
    {
      yarnAreaPolygons.Add(yarnAreaPolygon);
      AddTransactionTask(null, yarnAreaPolygon, YarnAreaPolygonCollectionChangeType.Added);
      FireYarnAreaPolygonCollectionChangedEvent(YarnAreaPolygonCollectionChangeType.Added, yarnAreaPolygon);
    }

    /// <summary>
    /// A polygon not in the list is ignored: no task and no event. The task is recorded before the
    /// removal so it still refers to the live polygon.
    /// </summary>
    private void RemoveYarnAreaPolygon(IYarnAreaPolygon yarnAreaPolygon)
    {
      if (yarnAreaPolygons.Contains(yarnAreaPolygon))
      {
        AddTransactionTask(yarnAreaPolygon, null, YarnAreaPolygonCollectionChangeType.Removed);
        yarnAreaPolygons.Remove(yarnAreaPolygon);
        FireYarnAreaPolygonCollectionChangedEvent(YarnAreaPolygonCollectionChangeType.Removed, yarnAreaPolygon);
      }
    }

    /// <summary>
    /// Returns a fresh array on each call, so changing the array does not change this object's
    /// list.
    /// </summary>
    public IYarnAreaPolygon[] YarnAreaPolygons
    {
      get { return yarnAreaPolygons.ToArray(); }
    }

    /// <summary>
    /// Iterates over a copy because RemoveYarnAreaPolygon shrinks the list; each removal records
    /// its own task and event, so clearing three polygons yields three Removed tasks.
    /// </summary>
    public void ClearYarnAreaPolygons()
    {
      foreach (var yarnAreaPolygon in yarnAreaPolygons.ToList())
      {
        RemoveYarnAreaPolygon(yarnAreaPolygon);
      }
    }

    /// <summary>
    /// Unlike main polygons, design polygons record no task and raise no event, so Process can
    /// never undo or redo them.
    /// </summary>
    public IYarnAreaPolygon AddYarnAreaDesignPolygon(Point[] points)
    {
      var yarnAreaPolygon = new YarnAreaPolygon(this, points);
      AddYarnAreaDesignPolygon(yarnAreaPolygon);
      return yarnAreaPolygon;
    }

    private void AddYarnAreaDesignPolygon(IYarnAreaPolygon yarnAreaPolygon)
    {
      yarnAreaDesignPolygons.Add(yarnAreaPolygon);
    }

    private void RemoveYarnAreaDesignPolygon(IYarnAreaPolygon yarnAreaPolygon)
    {
      if (yarnAreaDesignPolygons.Contains(yarnAreaPolygon))
      {
        yarnAreaDesignPolygons.Remove(yarnAreaPolygon);
      }
    }

    public IYarnAreaPolygon[] YarnAreaDesignPolygons
    {
      get { return yarnAreaDesignPolygons.ToArray(); }
    }

    /// <summary>
    /// Same copy-then-remove pattern as ClearYarnAreaPolygons.
    /// </summary>
    public void ClearYarnAreaDesignPolygons()
    {
      foreach (var yarnAreaPolygon in yarnAreaDesignPolygons.ToList())
      {
        RemoveYarnAreaDesignPolygon(yarnAreaPolygon);
      }
    }

    /// <summary>
    /// No ordering against LastRowIndex is enforced here; setting first to 10 while last is 5 is
    /// accepted as is.
    /// </summary>
    public uint FirstRowIndex
    {
      get { return firstRowIndex; }
      set
      {
        if ((firstRowIndex != value))
        {
          AddTransactionTask(firstRowIndex, value, YarnAreaDataProperties.FirstRowIndex);
          firstRowIndex = value;
          FireChangedEvent(YarnAreaDataProperties.FirstRowIndex);
        }
      }
    }

    public uint LastRowIndex
    {
      get { return lastRowIndex; }
      set
      {
        if ((lastRowIndex != value))
        {
          AddTransactionTask(lastRowIndex, value, YarnAreaDataProperties.LastRowIndex);
          lastRowIndex = value;
          FireChangedEvent(YarnAreaDataProperties.LastRowIndex);
        }
      }
    }

    /// <summary>
    /// Signed, unlike the row indexes, so negative positions are accepted.
    /// </summary>
    public int FirstNeedlePosInStartRow
    {
      get { return firstNeedlePosInStartRow; }
      set
      {
        if ((firstNeedlePosInStartRow != value))
        {
          AddTransactionTask(firstNeedlePosInStartRow, value, YarnAreaDataProperties.FirstNeedlePosInStartRow);
          firstNeedlePosInStartRow = value;
          FireChangedEvent(YarnAreaDataProperties.FirstNeedlePosInStartRow);
        }
      }
    }

    public uint FirstDesignRow
    {
      get { return firstDesignRow; }
      set
      {
        if (firstDesignRow != value)
        {
          AddTransactionTask(firstDesignRow, value, YarnAreaDataProperties.FirstDesignRow);
          firstDesignRow = value;
          FireChangedEvent(YarnAreaDataProperties.FirstDesignRow);
        }
      }
    }

    public uint LastDesignRow
    {
      get { return lastDesignRow; }
      set
      {
        if (lastDesignRow != value)
        {
          AddTransactionTask(lastDesignRow, value, YarnAreaDataProperties.LastDesignRow);
          lastDesignRow = value;
          FireChangedEvent(YarnAreaDataProperties.LastDesignRow);
        }
      }
    }

    /// <summary>
    /// Key16.Empty is recorded as the old value; Process treats Empty as "no key" and skips it.
    /// </summary>
    public void AddYcOrMagazinKey(Key16 ycOrMagazinKey)
    {
      if (ycOrMagazinKeys.Add(ycOrMagazinKey))
      {
        AddTransactionTask(Key16.Empty, ycOrMagazinKey, YcOrMagazinKeyCollectionChangeType.Added);
        FireYcOrMagazinKeyCollectionChangedEvent(YcOrMagazinKeyCollectionChangeType.Added, ycOrMagazinKey);
      }
    }

    /// <summary>
    /// Mirrors the add path, with Key16.Empty recorded as the new value.
    /// </summary>
    public void RemoveYcOrMagazinKey(Key16 ycOrMagazinKey)
    {
      if (ycOrMagazinKeys.Contains(ycOrMagazinKey))
      {
        AddTransactionTask(ycOrMagazinKey, Key16.Empty, YcOrMagazinKeyCollectionChangeType.Removed);
        ycOrMagazinKeys.Remove(ycOrMagazinKey);
        FireYcOrMagazinKeyCollectionChangedEvent(YcOrMagazinKeyCollectionChangeType.Removed, ycOrMagazinKey);
      }
    }

    /// <summary>
    /// Hands out the live set typed as read-only, so the caller sees later additions and removals.
    /// </summary>
    public IReadOnlyCollection<Key16> YcOrMagazinKeys
    {
      get { return ycOrMagazinKeys; }
    }

    private void FireChangedEvent(YarnAreaDataProperties property)
    {
      changedEvent.FireEvent(this, new EventArgs<YarnAreaDataProperties>(property));
    }

    private void FireYarnAreaPolygonCollectionChangedEvent(YarnAreaPolygonCollectionChangeType changeType, IYarnAreaPolygon item)
    {
      yarnAreaPolygonCollectionChangedEvent.FireEvent(this, new EventArgs<YarnAreaPolygonCollectionChangeType, IYarnAreaPolygon>(changeType, item));
    }

    private void FireYcOrMagazinKeyCollectionChangedEvent(YcOrMagazinKeyCollectionChangeType changeType, Key16 item)
    {
      ycOrMagazinKeyCollectionChangedEvent.FireEvent(this, new EventArgs<YcOrMagazinKeyCollectionChangeType, Key16>(changeType, item));
    }

    #endregion IYarnAreaData implementation

    /// <summary>
    /// Branches on the enum type of dataTaskRef.Property, then on its member; Undo applies OldValue
    /// and anything else applies NewValue. Example: FirstRowIndex changed 3 to 7, then undo sets 3
    /// and redo sets 7. A Property of any other type falls through doing nothing, while an unknown
    /// member of a handled enum throws.
    /// </summary>
    public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      switch (dataTaskRef.Property)
      {
        case YarnAreaDataProperties property:
          switch (property)
          {
            case YarnAreaDataProperties.DesignColorKey:
              // Each cast must match the type recorded by AddTransactionTask: Key16 for
              // DesignColorKey, int for FirstNeedlePosInStartRow, uint for the row properties.
              DesignColorKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
              break;
            case YarnAreaDataProperties.FirstRowIndex:
              FirstRowIndex = processType == ProcessType.Undo ? ((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
              break;
            case YarnAreaDataProperties.LastRowIndex:
              LastRowIndex = processType == ProcessType.Undo ? ((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
              break;
            case YarnAreaDataProperties.FirstNeedlePosInStartRow:
              FirstNeedlePosInStartRow = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
              break;
            case YarnAreaDataProperties.FirstDesignRow:
              FirstDesignRow = processType == ProcessType.Undo ? ((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
              break;
            case YarnAreaDataProperties.LastDesignRow:
              LastDesignRow = processType == ProcessType.Undo ? ((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
              break;
            default:
              throw new ArgumentOutOfRangeException();
          }
          break;
        case YarnAreaPolygonCollectionChangeType property:
          switch (property)
          {
            case YarnAreaPolygonCollectionChangeType.Added:
              // An Added task's polygon is in NewValue: undo removes that same instance and redo
              // adds it again; a null value is skipped.
              if (((IDataTaskRef<IYarnAreaPolygon>)dataTaskRef).NewValue != null)
              {
                if (processType == ProcessType.Undo)
                {
                  RemoveYarnAreaPolygon(((IDataTaskRef<IYarnAreaPolygon>)dataTaskRef).NewValue);
                }
                else
                {
                  AddYarnAreaPolygon(((IDataTaskRef<IYarnAreaPolygon>)dataTaskRef).NewValue);
                }
              }
              break;
            // A Removed task's polygon is in OldValue: undo re-adds it and redo removes it again.
            case YarnAreaPolygonCollectionChangeType.Removed:
              if (((IDataTaskRef<IYarnAreaPolygon>)dataTaskRef).OldValue != null)
              {
                if (processType == ProcessType.Undo)
                {
                  AddYarnAreaPolygon(((IDataTaskRef<IYarnAreaPolygon>)dataTaskRef).OldValue);
                }
                else
                {
                  RemoveYarnAreaPolygon(((IDataTaskRef<IYarnAreaPolygon>)dataTaskRef).OldValue);
                }
              }
              break;
            default:
              throw new ArgumentOutOfRangeException();
          }
          break;
        case YcOrMagazinKeyCollectionChangeType property:
          switch (property)
          {
            case YcOrMagazinKeyCollectionChangeType.Added:
              // Compares by Key against Key16.Empty, matching the placeholder written by
              // AddYcOrMagazinKey and RemoveYcOrMagazinKey.
              if (((IDataTaskRef<Key16>)dataTaskRef).NewValue.Key != Key16.Empty.Key)
              {
                if (processType == ProcessType.Undo)
                {
                  RemoveYcOrMagazinKey(((IDataTaskRef<Key16>)dataTaskRef).NewValue);
                }
                else
                {
                  AddYcOrMagazinKey(((IDataTaskRef<Key16>)dataTaskRef).NewValue);
                }
              }
              break;
            case YcOrMagazinKeyCollectionChangeType.Removed:
              if (((IDataTaskRef<Key16>)dataTaskRef).OldValue.Key != Key16.Empty.Key)
              {
                if (processType == ProcessType.Undo)
                {
                  AddYcOrMagazinKey(((IDataTaskRef<Key16>)dataTaskRef).OldValue);
                }
                else
                {
                  RemoveYcOrMagazinKey(((IDataTaskRef<Key16>)dataTaskRef).OldValue);
                }
              }
              break;
            default:
              throw new ArgumentOutOfRangeException();
          }
          break;
      }
    }

    /// <summary>
    /// Records only when RecolorSlimStateData is set and TransactionManagerAccess.Instance exists.
    /// The property enum picks the branch in Process, and T fixes the IDataTaskRef cast used there.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
      if (RecolorSlimStateData != null)
      {
        Data.PatternData.TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(
          this, oldValue, newValue, property);
      }
    }

    /// <summary>
    /// Both Save and Load throw NotSupportedException on every call.
    /// </summary>
    [Obsolete("Not supported")]
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
      throw new NotSupportedException("Not supported");
    }

    [Obsolete("Not supported")]
    public bool Load(YElement node)
    {
      throw new NotSupportedException("Not supported");
    }

    /// <summary>
    /// Used in this class only as the null check that turns task recording on or off.
    /// </summary>
    public IRecolorSlimStateData RecolorSlimStateData { get; set; }
  }

  /// <summary>
  /// Holds a point array and a back reference to the owning yarn area; both are set once in the
  /// constructor.
  /// </summary>
  public class YarnAreaPolygon : IYarnAreaPolygon
  {
    public YarnAreaPolygon(IYarnAreaData yarnAreaData, Point[] points)
    {
      Points = points;
      YarnAreaData = yarnAreaData;
    }

    public Point[] Points { get; }
    public IYarnAreaData YarnAreaData { get; }
  }
}
