using System;

namespace Phx.Components.Data.PatternData.State
{
  internal partial class RowData
  {
    /// <summary>
    /// Copy of the values of <paramref name="count"/> needles of one kind, starting at needle
    /// <paramref name="start"/>. A kind the row does not use reads the state's default data.
    /// </summary>
    private T[] Get<T>(NeedleDataKind kind, int start, int count)
    {
      var data = GetOrDefault(kind);
      var all = new T[data.Length];
      data.CopyTo(all, 0);
      var values = new T[count];
      Array.Copy(all, start, values, 0, count);
      return values;
    }

    /// <summary>
    /// Writes <paramref name="count"/> of the given values, from <paramref name="sourceIndex"/> on,
    /// into this row's needle data of the kind at needle <paramref name="targetIndex"/>; the other
    /// needles keep their values. The changed copy is stored with <see cref="Set(NeedleDataKind, INeedleDataBaseRw)"/>,
    /// so undo and change report work as for any other change.
    /// </summary>
    public void Set<T>(NeedleDataKind kind, T[] values, int targetIndex, int sourceIndex, int count)
    {
      var writeable = GetOrDefault(kind).GetWriteable();
      var all = new T[writeable.Length];
      writeable.CopyTo(all, 0);
      Array.Copy(values, sourceIndex, all, targetIndex, count);
      writeable.Set(all);
      Set(kind, writeable);
    }
  }
}
