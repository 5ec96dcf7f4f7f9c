/*
 * Keeps two sets of cam functions, each keyed by a value built from knitting system, needle bed
 * and carriage direction. One set is read from the machine JSON database; the other is a client
 * set that users edit. The JSON constructor fills the database set, and then InitCamFunctions
 * derives the client set from it by cloning and stripping some functions. Set, Remove and reload
 * edits record a task through AddTransactionTask and fire DataChanged, and Process replays those
 * tasks for undo and redo. The hasClientData flag decides whether Save writes the client set, and
 * Load restores that set from the same node layout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Machine;

internal class McAttribCamFunction : IMcAttribCamFunction, IDataContractRef, IDataContract
{
    /// <summary>
    /// Owning attribute object. Its BaseData drives InitCamFunctions, and its own parent's pattern
    /// collection is marked modified on edits. Edits reach it through null-conditional calls, but
    /// InitCamFunctions dereferences it directly.
    /// </summary>
    private readonly McAttrib parent;
    /// <summary>
    /// Cam functions as read from the machine database, keyed by McAttribCamFunctionItem.CreateKey.
    /// ValidCamFunction and ValidCamFunctions read this set.
    /// </summary>
    private readonly DalranixMcData dalranixData  = new();
    /// <summary>
    /// Editable cam functions, keyed the same way as the database set. Most Has*, Set* and Remove*
    /// methods act on this set.
    /// </summary>
    private readonly ClientMcData clientData = new();
    /// <summary>
    /// Set true after a client edit or a loaded item, and false on reload. Save writes the client
    /// set only while it is true.
    /// </summary>
    private          bool         hasClientData;

    /// <summary>
    /// Subscriptions are stored in dataChangedEvent. The event argument names which kind of change
    /// happened: add, remove, reload or a flag change.
    /// </summary>
    public event EventHandler<EventArgs<CamFunctionProperties>> DataChanged
    {
        add => dataChangedEvent.Add(value);
        remove => dataChangedEvent.Remove(value);
    }

    /// <summary>
    /// Leaves both sets empty and does not call InitCamFunctions, so the client set stays empty
    /// until something fills it.
    /// </summary>
    public McAttribCamFunction(McAttrib mcAttrib)
    {
        parent = mcAttrib;
    }

    /// <summary>
    /// Builds the database set from each JSON cam function entry. The needle bed and side tokens
    /// form the key, and each function token is added to that key's item, which is created on first
    /// use. Unknown tokens throw ArgumentOutOfRangeException or ArgumentException, which aborts
    /// construction.
    /// </summary>
    public McAttribCamFunction(JsonMcDbReader jsonMcDb, McAttrib parent)
    {
        this.parent = parent;

        foreach (var jsonCamFunctionItem in jsonMcDb.Stollmachine.CamFunctions.CamFunctions)
        {
            // The JSON system number is cast directly to the enum, so its integer value must match
            // the enum's.
            var system = (IControlDataEnums.KnittingSystem)jsonCamFunctionItem.System;
            IControlDataEnums.NeedleBed needleBed;
            switch (jsonCamFunctionItem.NeedleBed)
            {
                case "Front":
                    {
                        needleBed = IControlDataEnums.NeedleBed.Front;

                        break;
                    }
                case "Rear":
                    {
                        needleBed = IControlDataEnums.NeedleBed.Rear;

                        break;
                    }
                case "AddFront":
                    {
                        needleBed = IControlDataEnums.NeedleBed.AuxFront;

                        break;
                    }
                case "AddRear":
                    {
                        needleBed = IControlDataEnums.NeedleBed.AuxRear;

                        break;
                    }

                default:
                    {
                        throw new ArgumentOutOfRangeException("Wrong token for needlebed: " + jsonCamFunctionItem.NeedleBed);
                    }
            }

            int itemId;
            // The "Left" token maps to RightToLeft and "Right" maps to LeftToRight. For example,
            // system S1 with bed "Front" and side "Left" gives CreateKey(S1, Front, RightToLeft).
            switch (jsonCamFunctionItem.Side)
            {
                case "Left":
                    {
                        itemId = McAttribCamFunctionItem.CreateKey(system, needleBed, CarriageDirection.RightToLeft);

                        break;
                    }
                case "Right":
                    {
                        itemId = McAttribCamFunctionItem.CreateKey(system, needleBed, CarriageDirection.LeftToRight);

                        break;
                    }

                default:
                    {
                        throw new ArgumentOutOfRangeException("Wrong token for needlebed: " + jsonCamFunctionItem.NeedleBed);
                    }
            }

            foreach (var camFunction in jsonCamFunctionItem.Function)
            {
                var id = GetCamFunctionID(camFunction);
                // A key of -1 is treated as no valid slot, so that entry's functions are skipped.
                if (itemId == -1 || false /* id == SysFunction.None: other version, no such member here */)
                {
                    continue;
                }

                // Several JSON entries can map to the same key; their functions merge into one
                // item.
                if (!dalranixData.camFunctions.TryGetValue(itemId, out var mc))
                {
                    mc                                 = new McAttribCamFunctionItem { Key = itemId };
                    dalranixData.camFunctions[itemId] = mc;
                }

                mc.AddCamFunction(id);
            }
        }

        // Runs after the whole database set is built, so the client set starts as a filtered copy
        // of it.
        InitCamFunctions();
    }

    /// <summary>
    /// Rebuilds the client set from the database set through ReloadCamFunctions. The change is
    /// recorded as one reload task, and earlier client edits are replaced. GiveSplitt and
    /// DividedCam are always removed from the copy. NonLoopSunkenTuck is removed unless the
    /// parent's needle selection is WithPreSelection.
    /// </summary>
    public void InitCamFunctions()
    {
        var newCamFunctionValues = new Dictionary<int, McAttribCamFunctionItem>();
        var hasNonLoopSunkenTuck = parent.BaseData.NeedleSelection == NeedleSelectionType.WithPreSelection;
        foreach (var camFunction in dalranixData.camFunctions)
        {
            // Items are cloned so that the removals below alter only the copy, and the database
            // set keeps all its functions.
            newCamFunctionValues.Add(camFunction.Key, camFunction.Value.PhxClone());

            if (camFunction.Value.HasCamFunction(SysFunction.GiveSplitt))
            {
                newCamFunctionValues[camFunction.Key].RemoveCamFunction(SysFunction.GiveSplitt);
            }

            if (camFunction.Value.HasCamFunction(SysFunction.DividedCam))
            {
                newCamFunctionValues[camFunction.Key].RemoveCamFunction(SysFunction.DividedCam);
            }

            if ((!hasNonLoopSunkenTuck) && camFunction.Value.HasCamFunction(SysFunction.NonLoopSunkenTuck))
            {
                newCamFunctionValues[camFunction.Key].RemoveCamFunction(SysFunction.NonLoopSunkenTuck);
            }
        }

        // ToArray turns the dictionary into the array of key/item pairs that ReloadCamFunctions
        // expects.
        ReloadCamFunctions(newCamFunctionValues.ToArray());
    }

    /// <summary>
    /// Clears only the client dictionary. hasClientData and the transaction record are not touched.
    /// </summary>
    public void ClearClientData()
    {
        clientData.Clear();
    }

    /// <summary>
    /// Copies only the client set and the flag; the target receives cloned items. Targets of any
    /// other IMcAttribCamFunction type are ignored without notice.
    /// </summary>
    public void CopyToCamFunctions(IMcAttribCamFunction camFunctions)
    {
        if (camFunctions is McAttribCamFunction cf)
        {
            clientData.CopyTo(cf.clientData);
            cf.hasClientData = hasClientData;
        }
    }

    /// <summary>
    /// Reads the client set, and returns null rather than an empty list when no item exists for the
    /// key.
    /// </summary>
    public IReadOnlyList<SysFunction> PossibleCamFunctions(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
                                                           CarriageDirection               carriageDirection)
    {
        var key = McAttribCamFunctionItem.CreateKey(systemNumber, needleBed, carriageDirection);
        if (clientData.camFunctions.TryGetValue(key, out var mcAttribCamFunction))
        {
            return mcAttribCamFunction.CamFunctions;
        }

        return null;
    }

    /// <summary>
    /// True when any database item, over all keys, holds the function, whatever the client set
    /// contains.
    /// </summary>
    public bool ValidCamFunction(SysFunction camFunction)
    {
        foreach (var itemKey in dalranixData.camFunctions.Keys)
        {
            if (dalranixData.camFunctions.TryGetValue(itemKey, out var mcAttribCamFunction))
            {
                if (mcAttribCamFunction.HasCamFunction(camFunction))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same lookup as PossibleCamFunctions, but against the database set; returns null when the key
    /// has no item.
    /// </summary>
    public IReadOnlyList<SysFunction> ValidCamFunctions(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
                                                        CarriageDirection               carriageDirection)
    {
        var key = McAttribCamFunctionItem.CreateKey(systemNumber, needleBed, carriageDirection);
        if (dalranixData.camFunctions.TryGetValue(key, out var mcAttribCamFunction))
        {
            return mcAttribCamFunction.CamFunctions;
        }

        return null;
    }

    /// <summary>
    /// Scans all client items and matches on each item's own NeedleBed, so any system and direction
    /// count.
    /// </summary>
    public bool HasCamFunction(IControlDataEnums.NeedleBed needleBed, SysFunction camFunction)
    {
        foreach (var itemKey in clientData.camFunctions)
        {
            if (itemKey.Value.NeedleBed == needleBed && itemKey.Value.HasCamFunction(camFunction))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when the client set has an item for the key, even if that item's function list is
    /// empty.
    /// </summary>
    public bool HasCamFunctions(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed, CarriageDirection carriageDirection)
    {
        var key = McAttribCamFunctionItem.CreateKey(systemNumber, needleBed, carriageDirection);
        return clientData.camFunctions.ContainsKey(key);
    }

    public bool HasCamFunctions(IControlDataEnums.KnittingSystem systemNumber)
    {
        foreach (var itemKey in clientData.camFunctions)
        {
            if (itemKey.Value.SystemNumber == systemNumber)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasCamFunction(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed, CarriageDirection carriageDirection,
                               SysFunction                      camFunction)
    {
        var key = McAttribCamFunctionItem.CreateKey(systemNumber, needleBed, carriageDirection);
        if (!clientData.camFunctions.TryGetValue(key, out var mcAttribCamFunction))
        {
            return false;
        }

        return mcAttribCamFunction.HasCamFunction(camFunction);
    }

    /// <summary>
    /// Only keys present in the database set are checked, so a client item whose key is absent
    /// there is never seen by this method.
    /// </summary>
    public bool HasCamFunction(SysFunction camFunction)
    {
        foreach (var itemKey in dalranixData.camFunctions.Keys)
        {
            if (clientData.camFunctions.TryGetValue(itemKey, out var mcAttribCamFunction))
            {
                if (mcAttribCamFunction.HasCamFunction(camFunction))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Records the add before changing the item so that undo can remove it again. It then sets the
    /// flag, marks the pattern modified and fires one AddCamFunction event. A key of -1 returns at
    /// once without doing any of these.
    /// </summary>
    public void SetCamFunction(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed, CarriageDirection carriageDirection,
                               SysFunction                      camFunction)
    {
        var key = McAttribCamFunctionItem.CreateKey(systemNumber, needleBed, carriageDirection);
        if (key == -1)
        {
            return;
        }

        // Creating the empty item is not itself recorded as a task, so undo removes the function
        // but leaves the item in place.
        if (!clientData.camFunctions.TryGetValue(key, out var mc))
        {
            mc                           = new McAttribCamFunctionItem { Key = key };
            clientData.camFunctions[key] = mc;
        }

        AddTransactionTask(new KeyValuePair<int, SysFunction>(key, camFunction), new KeyValuePair<int, SysFunction>(), CamFunctionProperties.AddCamFunction);

        mc.AddCamFunction(camFunction);
        HasClientData = true;
        parent?.parent?.PatternCollection?.SetModified();
        dataChangedEvent.FireEvent(this, new EventArgs<CamFunctionProperties>(CamFunctionProperties.AddCamFunction));
    }

    /// <summary>
    /// Works like the single-function overload but records one task and fires one event per
    /// function. The flag and the modified mark are set once at the end, even when the list is
    /// empty.
    /// </summary>
    public void SetCamFunction(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed, CarriageDirection carriageDirection,
                               IReadOnlyList<SysFunction>       camFunctions)
    {
        var key = McAttribCamFunctionItem.CreateKey(systemNumber, needleBed, carriageDirection);
        if (key == -1)
        {
            return;
        }

        if (!clientData.camFunctions.TryGetValue(key, out var mc))
        {
            mc                           = new McAttribCamFunctionItem { Key = key };
            clientData.camFunctions[key] = mc;
        }

        foreach (var camFunction in camFunctions)
        {
            AddTransactionTask(new KeyValuePair<int, SysFunction>(key, camFunction), new KeyValuePair<int, SysFunction>(), CamFunctionProperties.AddCamFunction);

            mc.AddCamFunction(camFunction);
            dataChangedEvent.FireEvent(this, new EventArgs<CamFunctionProperties>(CamFunctionProperties.AddCamFunction));
        }

        HasClientData = true;
        parent?.parent?.PatternCollection?.SetModified();
    }

    /// <summary>
    /// Removes the function from every client item reachable through systems S1 to S6, the front
    /// and rear beds and both directions, which is 24 keys. Items on auxiliary beds are not
    /// visited. Each successful removal records its own task and fires its own event.
    /// </summary>
    public void RemoveCamFunction(SysFunction camFunction)
    {
        var systemNumbers = new[]
                            {
                                IControlDataEnums.KnittingSystem.S1, IControlDataEnums.KnittingSystem.S2, IControlDataEnums.KnittingSystem.S3,
                                IControlDataEnums.KnittingSystem.S4, IControlDataEnums.KnittingSystem.S5, IControlDataEnums.KnittingSystem.S6
                            };

        var needleBeds = new[]
                         {
                             IControlDataEnums.NeedleBed.Front, IControlDataEnums.NeedleBed.Rear
                         };
        var directions = new[] { CarriageDirection.LeftToRight, CarriageDirection.RightToLeft };

        foreach (var system in systemNumbers)
        {
            foreach (var bed in needleBeds)
            {
                foreach (var dir in directions)
                {
                    var key = McAttribCamFunctionItem.CreateKey(system, bed, dir);

                    if (clientData.camFunctions.TryGetValue(key, out var mc) && mc.RemoveCamFunction(camFunction))
                    {
                        AddTransactionTask(new KeyValuePair<int, SysFunction>(key, camFunction), new KeyValuePair<int, SysFunction>(),
                                           CamFunctionProperties.RemoveCamFunction);
                        dataChangedEvent.FireEvent(this, new EventArgs<CamFunctionProperties>(CamFunctionProperties.RemoveCamFunction));
                        parent?.parent?.PatternCollection?.SetModified();
                        // Writes the field, not the property, so no HasClientData task or event is
                        // produced here.
                        hasClientData = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when the key has no item or the item did not hold the function; in that case
    /// nothing is recorded or fired.
    /// </summary>
    public void RemoveCamFunction(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed, CarriageDirection carriageDirection,
                                  SysFunction                      camFunction)
    {
        var key = McAttribCamFunctionItem.CreateKey(systemNumber, needleBed, carriageDirection);
        if (clientData.camFunctions.TryGetValue(key, out var mc))
        {
            if (mc.RemoveCamFunction(camFunction))
            {
                AddTransactionTask(new KeyValuePair<int, SysFunction>(key, camFunction), new KeyValuePair<int, SysFunction>(), CamFunctionProperties.RemoveCamFunction);
                dataChangedEvent.FireEvent(this, new EventArgs<CamFunctionProperties>(CamFunctionProperties.RemoveCamFunction));
                parent?.parent?.PatternCollection?.SetModified();
                hasClientData = true;
            }
        }
    }

    public void RemoveCamFunction(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed, CarriageDirection carriageDirection,
                                  IEnumerable<SysFunction>         camFunctions)
    {
        var key = McAttribCamFunctionItem.CreateKey(systemNumber, needleBed, carriageDirection);
        if (clientData.camFunctions.TryGetValue(key, out var mc))
        {
            // Tracks whether at least one removal happened, so that the modified mark and the flag
            // are set once and only in that case.
            var dataChanged = false;
            foreach (var camFunction in camFunctions)
            {
                // The undo entry and the event are recorded only for functions that were actually
                // removed.
                if (mc.RemoveCamFunction(camFunction))
                {
                    AddTransactionTask(new KeyValuePair<int, SysFunction>(key, camFunction), new KeyValuePair<int, SysFunction>(),
                                       CamFunctionProperties.RemoveCamFunction);
                    dataChangedEvent.FireEvent(this, new EventArgs<CamFunctionProperties>(CamFunctionProperties.RemoveCamFunction));
                    dataChanged = true;
                }
            }

            if (dataChanged)
            {
                parent?.parent?.PatternCollection?.SetModified();
                hasClientData = true;
            }
        }
    }

    /// <summary>
    /// Replaces the whole client set with clones of the given pairs and records the old and new
    /// contents as one ReloadCamFunction task. Setting HasClientData to false may first record its
    /// own task and fire its own event.
    /// </summary>
    private void ReloadCamFunctions(KeyValuePair<int, McAttribCamFunctionItem>[] camFunctions)
    {
        // This snapshot is taken before Clear and holds the items that were live; undo passes it
        // back in.
        var oldCopy = clientData.camFunctions.ToArray();

        clientData.camFunctions.Clear();
        HasClientData = false;

        foreach (var camFunction in camFunctions)
        {
            // Cloning keeps the caller's array items, such as an undo snapshot, out of the live
            // dictionary. Add throws ArgumentException if the array repeats a key.
            clientData.camFunctions.Add(camFunction.Key, camFunction.Value.PhxClone());
        }

        var newCopy = clientData.camFunctions.ToArray();
        AddTransactionTask(oldCopy, newCopy, CamFunctionProperties.ReloadCamFunction);
        dataChangedEvent.FireEvent(this, new EventArgs<CamFunctionProperties>(CamFunctionProperties.ReloadCamFunction));
    }

    /// <summary>
    /// Replays a recorded task; tasks whose property is not a CamFunctionProperties value are
    /// ignored. Undo applies the inverse of the recorded change, and redo applies the change again.
    /// </summary>
    public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        if (dataTaskRef.Property is not CamFunctionProperties property)
        {
            return;
        }

        if (processType == ProcessType.Undo)
        {
            switch (property)
            {
                case CamFunctionProperties.HasClientData:
                    {
                        HasClientData = ((IDataTaskRef<bool>)dataTaskRef).OldValue;

                        break;
                    }
                case CamFunctionProperties.AddCamFunction:
                case CamFunctionProperties.RemoveCamFunction:
                    {
                        // Add and remove tasks store the key and function in the old-value slot,
                        // with a default new value, so both undo and redo read OldValue.
                        var oldValue = ((IDataTaskRef<KeyValuePair<int, SysFunction>>)dataTaskRef).OldValue;

                        // A throwaway item with only Key set is used to split the key back into
                        // system, bed and direction.
                        var key         = new McAttribCamFunctionItem { Key = oldValue.Key };
                        var camFunction = oldValue.Value;

                        if (property == CamFunctionProperties.AddCamFunction)
                        {
                            RemoveCamFunction(key.SystemNumber, key.NeedleBed, key.CarriageDirection, camFunction);
                        }
                        else
                        {
                            SetCamFunction(key.SystemNumber, key.NeedleBed, key.CarriageDirection, camFunction);
                        }

                        break;
                    }
                case CamFunctionProperties.ReloadCamFunction:
                    {
                        // Reload tasks carry whole snapshots, and a null snapshot skips the
                        // reload.
                        if (dataTaskRef is IDataTaskRef<KeyValuePair<int, McAttribCamFunctionItem>[]> { OldValue: not null } reloadDataTaskRef)
                        {
                            ReloadCamFunctions(reloadDataTaskRef.OldValue);
                        }

                        break;
                    }
            }
        }

        if (processType == ProcessType.Redo)
        {
            switch (property)
            {
                case CamFunctionProperties.HasClientData:
                    {
                        HasClientData = ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                        break;
                    }
                case CamFunctionProperties.AddCamFunction:
                case CamFunctionProperties.RemoveCamFunction:
                    {
                        // As in undo, the pair sits in OldValue; redo calls the same public
                        // methods that a user edit does.
                        var oldValue = ((IDataTaskRef<KeyValuePair<int, SysFunction>>)dataTaskRef).OldValue;

                        var key         = new McAttribCamFunctionItem { Key = oldValue.Key };
                        var camFunction = oldValue.Value;

                        if (property == CamFunctionProperties.AddCamFunction)
                        {
                            SetCamFunction(key.SystemNumber, key.NeedleBed, key.CarriageDirection, camFunction);
                        }
                        else
                        {
                            RemoveCamFunction(key.SystemNumber, key.NeedleBed, key.CarriageDirection, camFunction);
                        }

                        break;
                    }
                case CamFunctionProperties.ReloadCamFunction:
                    {
                        if (dataTaskRef is IDataTaskRef<KeyValuePair<int, McAttribCamFunctionItem>[]> { NewValue: not null } reloadDataTaskRef)
                        {
                            ReloadCamFunctions(reloadDataTaskRef.NewValue);
                        }

                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Does nothing when no transaction manager instance exists. The called method's name says the
    /// task is added only while a transaction is open.
    /// </summary>
    protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    /// <summary>
    /// Copies the flag and both sets. A destination of another IMcAttribCamFunction type makes the
    /// cast throw InvalidCastException.
    /// </summary>
    public void CopyTo(IMcAttribCamFunction destination)
    {
        if (destination == null)
        {
            return;
        }

        var destinationClass = (McAttribCamFunction)destination;

        destinationClass.hasClientData = hasClientData;
        // DalranixMcData.CopyTo adds into the target dictionary, so the target must not already
        // hold any of these keys.
        dalranixData.CopyTo(destinationClass.dalranixData);
        clientData.CopyTo(destinationClass.clientData);
    }

    /// <summary>
    /// True when every client item has a database item under the same key that Equals it. Database
    /// keys missing from the client set do not change the result, so an empty client set gives
    /// true.
    /// </summary>
    public bool CompareClientDalranix()
    {
        foreach (var camFunction in clientData.camFunctions)
        {
            if (!dalranixData.camFunctions.ContainsKey(camFunction.Key) || !dalranixData.camFunctions[camFunction.Key].Equals(camFunction.Value))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Maps a JSON function token to its SysFunction. Any unlisted token throws ArgumentException,
    /// which aborts the JSON constructor.
    /// </summary>
    private SysFunction GetCamFunctionID(string camFunction)
    {
        SysFunction retval;
        switch (camFunction)
        {
            case "Tuck":
                {
                    retval = SysFunction.Tuck;

                    break;
                }
            case "GiveToFront":
                {
                    retval = SysFunction.GiveToFrontNeedleBed;

                    break;
                }
            case "GiveToRear":
                {
                    retval = SysFunction.GiveToBackNeedleBed;

                    break;
                }
            case "GiveToAdditionalFront":
                {
                    retval = SysFunction.GiveToAdditionalFrontNeedleBed;

                    break;
                }
            case "GiveToAdditionalRear":
                {
                    retval = SysFunction.GiveToAdditionalBackNeedleBed;

                    break;
                }
            case "ShortStich":
                {
                    retval = SysFunction.ShortStich;

                    break;
                }
            case "Stitch":
                {
                    retval = SysFunction.Stitch;

                    break;
                }
            case "ReceiveFromFront":
                {
                    retval = SysFunction.Obsolete1;

                    break;
                }
            case "ReceiveFromRear":
                {
                    retval = SysFunction.Obsolete2;

                    break;
                }
            case "GiveFromAdditionalFront":
                {
                    retval = SysFunction.GiveFromAdditionalFrontNeedleBed;

                    break;
                }
            case "GiveFromAdditionalBack":
                {
                    retval = SysFunction.GiveFromAdditionalBackNeedleBed;

                    break;
                }
            case "GiveSplit":
                {
                    retval = SysFunction.GiveSplitt;

                    break;
                }
            case "LoopSinking":
                {
                    retval = SysFunction.LoopSinking;

                    break;
                }
            case "ShortTuck":
                {
                    retval = SysFunction.ShortTuck;

                    break;
                }
            case "NonLoopSunkenTuck":
                {
                    retval = SysFunction.NonLoopSunkenTuck;

                    break;
                }
            case "DividedCam":
                {
                    retval = SysFunction.DividedCam;

                    break;
                }
            case "InlayThreadSlaving":
                {
                    retval = SysFunction.InlayThreadSlaving;

                    break;
                }
            case "NonLoopSunkenStitch":
                {
                    retval = SysFunction.NonLoopSunkenStitch;

                    break;
                }

            default:
                {
                    throw new ArgumentException("Needleaction " + camFunction + " not valid!");
                }
        }

        return retval;
    }

    /// <summary>
    /// Writes nothing and returns null when the schema has no version (-1) for this dataset. For
    /// version 1, and only while hasClientData is set, it writes the version attribute and one n0
    /// node per client item, with the key in attribute a0 and the item saved under child s0. Any
    /// other version throws VersionNotFoundException.
    /// </summary>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        var ver = schema[StorageDataIdentifier.dataset202];
        if (ver == -1)
        {
            return null;
        }

        switch (ver)
        {
            case 1:
                {
                    if (hasClientData)
                    {
                        targetNode.SetAttributeValue(XmlKind.dataset202, ver);
                        foreach (var item in clientData.camFunctions)
                        {
                            var node = new YElement("n0");
                            node.SetAttributeValue("a0", item.Key);

                            var itemNode = new YElement("s0");
                            item.Value.Save(schema, itemNode);
                            node.Add(itemNode);

                            targetNode.Add(node);
                        }
                    }

                    break;
                }

            default:
                {
                    throw new VersionNotFoundException(GetType().FullName + ": " + ver);
                }
        }

        //when anything was added, return the node
        return !targetNode.HasAttributes && !targetNode.HasElements ? null : targetNode;
    }

    /// <summary>
    /// Version 1 clears the client set and loads each n0 child. A missing version (-1) reports a
    /// wrong node and returns false. Any other version is reported as unsupported and returns true
    /// without changing the data.
    /// </summary>
    public bool Load(YElement node)
    {
        switch (node.VersionAttribute())
        {
            case 1:
                {
                    break;
                }
            case -1:
                {
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);

                    return false;
                }

            default:
                {
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);

                    return true;
                }
        }

        ClearClientData();

        // The iterator yields each child's kind and passes the element through the out variable; a
        // kind that casts to -1 ends the loop.
        for (var elementIt = node.ElementIteratorXmlKindFirst(out var element);
             (int)elementIt != -1;
             elementIt = node.ElementIteratorXmlKindNext(element))
        {
            switch (elementIt)
            {
                case XmlKind.n0:
                    {
                        McAttribCamFunctionItem item = new ();
                        // A missing s0 child or a failed item load returns false at once, leaving
                        // the items loaded so far in the client set.
                        if (element.Elements("s0").FirstOrDefault() is not { } itemElement || !item.Load(itemElement))
                        {
                            return false;
                        }

                        // The flag is set before the key is checked. An n0 node with a loadable
                        // item but a missing or non-numeric a0 therefore still marks client data,
                        // while its item is dropped.
                        hasClientData = true;
                        var itemKeyAttr = element.Attribute(XmlKind.a0.ToString());
                        if (itemKeyAttr != null && int.TryParse(itemKeyAttr.Value, out var itemKey))
                        {
                            clientData.camFunctions[itemKey] = item;
                        }

                        break;
                    }
                default:
                    {
                        // Children other than n0 are reported as ignored, and loading continues.
                        FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);

                        break;
                    }
            }
        }

        return true;
    }
    
    /// <summary>
    /// Holds the database set so it can be copied as a unit.
    /// </summary>
    internal class DalranixMcData
    {
        public Dictionary<int, McAttribCamFunctionItem> camFunctions = new ();


        public void CopyTo(DalranixMcData target)
        {
            foreach (var camFunction in camFunctions)
            {
                // Each item is copied into a new instance, so the target gets its own item objects
                // rather than the source's.
                var newCamFunction = new McAttribCamFunctionItem();
                camFunctions[camFunction.Key].CopyTo(newCamFunction);
                target.camFunctions.Add(camFunction.Key, newCamFunction);
            }
        }
    }

    internal class ClientMcData
    {
        public Dictionary<int, McAttribCamFunctionItem> camFunctions = new ();

        public void CopyTo(ClientMcData target)
        {
            // Creates a new dictionary with cloned items, so source and target do not share items.
            target.camFunctions = camFunctions.ToDictionary(c => c.Key, c => c.Value.PhxClone());
        }

        public void Clear()
        {
            camFunctions.Clear();
        }
    }

    /// <summary>
    /// Setting the same value does nothing. A real change records the old and new value for undo
    /// and fires a HasClientData event. Some methods write the field directly and bypass this.
    /// </summary>
    private bool HasClientData
    {
        get => hasClientData;
        set
        {
            if (hasClientData == value)
            {
                return;
            }

            AddTransactionTask(hasClientData, value, CamFunctionProperties.HasClientData);

            hasClientData = value;
            dataChangedEvent.FireEvent(this, new EventArgs<CamFunctionProperties>(CamFunctionProperties.HasClientData));
        }
    }

    /// <summary>
    /// Backing store for DataChanged subscriptions; events are fired through FireEvent.
    /// </summary>
    private readonly WeakEvent dataChangedEvent = new ();
}
