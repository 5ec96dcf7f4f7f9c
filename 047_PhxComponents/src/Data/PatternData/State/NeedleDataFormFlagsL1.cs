/*
 * Holds one FormFlags value per position and edits single flags in place through FormFlagsEncoder.
 * Each Add or Remove method changes one element by ref, updates or discards the base occurrences
 * cache, and sets IsModifiedNeedleData. IsDefault reads that cache and rebuilds it through
 * UpdateOccurances when it is null. GetWriteable returns a clone instead of this instance when
 * undo is enabled or the buffer is the default one, so edits made through its result leave the
 * original untouched.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State;

/// <summary>The <see cref="INeedleDataFormFlagsL1"/> implementation.</summary>
internal sealed class NeedleDataFormFlagsL1 : NeedleDataBase<FormFlags>, INeedleDataFormFlagsL1, INeedleDataFormFlagsL1Rw
{
    #region - - - - - - Constructor(s) - - - - - -

    public NeedleDataFormFlagsL1(int count, FormFlags value, FormFlags defaultValue)
        : base(count, value, defaultValue)
    {
    }

    public NeedleDataFormFlagsL1(FormFlags[] data, FormFlags defaultValue) : base(data, defaultValue)
    {
    }

    /// <summary>
    /// Decodes the byte buffer with the base FromStream using the given CompressionKind, then wraps
    /// the resulting array together with the given default value.
    /// </summary>
    public static new NeedleDataFormFlagsL1 Create(byte[] dataBuffer, CompressionKind compress, FormFlags defaultValue)
    {
        var array = FromStream(dataBuffer, compress);

        return new NeedleDataFormFlagsL1(array, defaultValue);
    }

    #endregion - - - - - - Constructor(s) - - - - - -

    #region - - - - - - State(s) - - - - - -

    #region - - Kind - -

    internal override NeedleDataKind Kind => NeedleDataKind.FormFlagsL1;

    #endregion - - Kind - -

    #region - - IsDefault - -

    /// <summary>*Thread-Safe*</summary>
    public override bool IsDefault
    {
        get
        {
            // Remove methods set the cache to null, and UpdateOccurances refills it here before
            // any read.
            if (occurrences == null)
            {
                UpdateOccurances();
            }

            // With exactly one cached entry, the result is whether that entry equals defaultValue;
            // zero or several entries give false. For example, {defaultValue} yields true and
            // {defaultValue, other} yields false.
            if (occurrences!.Count == 1)
            {
                return occurrences!.First().Equals(defaultValue);
            }

            return false;
        }
    }

    #endregion - - IsDefault - -

    #region - - IsEmptyAt - -

    /// <summary>*Thread-Safe*</summary>
    public override bool IsEmptyAt(int position)
    {
        // The whole FormFlags value is compared, so any difference from defaultValue makes the
        // position non-empty.
        return this[position] == defaultValue;
    }

    #endregion - - IsEmptyAt - -

    #region - - NeedleDataType - -

    public override Type NeedleDataType => typeof(FormFlags);

    #endregion - - NeedleDataType - -

    #endregion - - - - - - State(s) - - - - - -

    #region - - - - - - Method(s) - - - - - -

    #region - - GetWriteable - -

    /// <summary>
    /// *Thread-Safe*
    /// <para>Returns a clone of the type T if the base data is unsuitable (writeable), otherwise returns the instance of the NeedleDataBase.</para>
    /// </summary>
    /// <returns> An instance of the base NeedleDataBase that can be written to. </returns>
    public INeedleDataFormFlagsL1Rw GetWriteable()
    {
        // An undo-enabled instance is not handed out for editing; the caller gets a PhxClone
        // instead. The cast throws if the clone does not implement the writeable interface.
        if (IsUndoAbility)
        {
            return (INeedleDataFormFlagsL1Rw)PhxClone();
        }

        // A default buffer is cloned in the same way, so edits never land in it.
        if (IsDefaultBuffer)
        {
            return (INeedleDataFormFlagsL1Rw)PhxClone();
        }

        // In every other case the caller edits this instance directly.
        return this;
    }

    #endregion - - GetWriteable - -

    #region - - FormFlagsEncoder - -

    /// <summary>
    /// Every Add method follows the same pattern: the encoder rewrites data[index] through ref, the
    /// resulting value joins the occurrences cache only if the cache exists, and the instance is
    /// marked modified. index must lie within the buffer.
    /// </summary>
    public void AddGore(int index)
    {
        FormFlagsEncoder.AddGore(ref this.data[index]);

        // data[index] is read after the encoder call, so the cache receives the updated value, not
        // the old one. A null cache stays null and is rebuilt on the next IsDefault read.
        occurrences?.Add(data[index]);
        IsModifiedNeedleData = true;
    }

    /// <summary>
    /// Every Remove method drops the whole occurrences cache instead of updating it, which forces
    /// UpdateOccurances on the next IsDefault read.
    /// </summary>
    public void RemoveGore(int index)
    {
        FormFlagsEncoder.RemoveGore(ref this.data[index]);

        occurrences = null;
        IsModifiedNeedleData = true;
    }


    public void AddDockingLeft(int index)
    {
        FormFlagsEncoder.AddDockingLeft(ref this.data[index]);

        occurrences?.Add(data[index]);
        IsModifiedNeedleData = true;
    }

    public void RemoveDockingLeft(int index)
    {
        FormFlagsEncoder.RemoveDockingLeft(ref this.data[index]);

        occurrences = null;
        IsModifiedNeedleData = true;
    }


    public void AddDockingRight(int index)
    {
        FormFlagsEncoder.AddDockingRight(ref this.data[index]);

        occurrences?.Add(data[index]);
        IsModifiedNeedleData = true;
    }

    public void RemoveDockingRight(int index)
    {
        FormFlagsEncoder.RemoveDockingRight(ref this.data[index]);

        occurrences = null;
        IsModifiedNeedleData = true;
    }

    /// <summary>
    /// Uses the encoder's combined RemoveDockings on the element and, like the single Remove
    /// methods, resets the cache.
    /// </summary>
    public void RemoveDockings(int index)
    {
        FormFlagsEncoder.RemoveDockings(ref this.data[index]);

        occurrences = null;
        IsModifiedNeedleData = true;
    }


    public void AddSuspendUp(int index)
    {
        FormFlagsEncoder.AddSuspendUp(ref this.data[index]);

        occurrences?.Add(data[index]);
        IsModifiedNeedleData = true;
    }

    public void RemoveSuspendUp(int index)
    {
        FormFlagsEncoder.RemoveSuspendUp(ref this.data[index]);

        occurrences = null;
        IsModifiedNeedleData = true;
    }


    public void AddSuspendDown(int index)
    {
        FormFlagsEncoder.AddSuspendDown(ref this.data[index]);

        occurrences?.Add(data[index]);
        IsModifiedNeedleData = true;
    }

    public void RemoveSuspendDown(int index)
    {
        FormFlagsEncoder.RemoveSuspendDown(ref this.data[index]);

        occurrences = null;
        IsModifiedNeedleData = true;
    }

    /// <summary>
    /// Combined removal through FormFlagsEncoder.RemoveSuspends, followed by the same cache reset
    /// and modified flag.
    /// </summary>
    public void RemoveSuspends(int index)
    {
        FormFlagsEncoder.RemoveSuspends(ref this.data[index]);

        occurrences = null;
        IsModifiedNeedleData = true;
    }


    public void AddSeparation(int index)
    {
        FormFlagsEncoder.AddSeparation(ref this.data[index]);

        occurrences?.Add(data[index]);
        IsModifiedNeedleData = true;
    }

    public void RemoveSeparation(int index)
    {
        FormFlagsEncoder.RemoveSeparation(ref this.data[index]);

        occurrences = null;
        IsModifiedNeedleData = true;
    }


    public void AddKnitThroughNeckLeft(int index)
    {
        FormFlagsEncoder.AddKnitThroughNeckLeft(ref this.data[index]);

        occurrences?.Add(data[index]);
        IsModifiedNeedleData = true;
    }

    public void RemoveKnitThroughNeckLeft(int index)
    {
        FormFlagsEncoder.RemoveKnitThroughNeckLeft(ref this.data[index]);

        occurrences = null;
        IsModifiedNeedleData = true;
    }

    public void AddKnitThroughNeckRight(int index)
    {
        FormFlagsEncoder.AddKnitThroughNeckRight(ref this.data[index]);

        occurrences?.Add(data[index]);
        IsModifiedNeedleData = true;
    }

    public void RemoveKnitThroughNeckRight(int index)
    {
        FormFlagsEncoder.RemoveKnitThroughNeckRight(ref this.data[index]);

        occurrences = null;
        IsModifiedNeedleData = true;
    }

    /// <summary>
    /// Combined removal through FormFlagsEncoder.RemoveKnitThroughNecks, followed by the same cache
    /// reset and modified flag.
    /// </summary>
    public void RemoveKnitThroughNecks(int index)
    {
        FormFlagsEncoder.RemoveKnitThroughNecks(ref this.data[index]);

        occurrences = null;
        IsModifiedNeedleData = true;
    }

    #endregion - - FormFlagsEncoder - -

    #endregion - - - - - - Method(s) - - - - - -
}
