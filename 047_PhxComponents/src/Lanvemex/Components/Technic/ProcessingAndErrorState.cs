/*
 * Records the outcome of processing a row: a status, row ids, an optional column, and an error
 * number with two text parameters.
 */
using Phx.Components.Technic.Messages;
using System.Collections.Generic;

namespace Phx.Components.Technic
{
  public class ProcessingAndErrorState
  {
    /// <summary>
    /// Starts with no value until a status is assigned.
    /// </summary>
    public System.Nullable<ProcessingAndErrorState.ProcessingStatus> Status = new System.Nullable<ProcessingAndErrorState.ProcessingStatus>();
    public uint RowId = 0;
    public IList<uint> RowIds = new List<uint>();
    public int? ColumnIndex = new int?();
    public ProcessUnitStrokeGenerationMessageKind ErrorNumber = default(ProcessUnitStrokeGenerationMessageKind);
    public string ErrorParam = string.Empty;
    public string ErrorParam2 = string.Empty;

    /// <summary>
    /// Copies every field; RowIds is cleared and refilled element by element, so the target keeps
    /// its own list instance instead of sharing this one.
    /// </summary>
    public void CopyTo(ProcessingAndErrorState target)
    {
      target.Status = Status;
      target.RowId = RowId;
      target.ErrorNumber = ErrorNumber;
      target.ErrorParam = ErrorParam;
      target.ErrorParam2 = ErrorParam2;
      target.ColumnIndex = ColumnIndex;
      target.RowIds.Clear();
      foreach (uint num in RowIds)
        target.RowIds.Add(num);
    }

    public enum ProcessingStatus : byte
    {
      Ok,
      NotPossible,
      Failed,
    }
  }
}
