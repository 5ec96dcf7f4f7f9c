using System.Windows.Controls;

namespace Phx.Components.Infrastructure {

  /// <summary>
  /// Is published when the position of the cursor has been changed
  /// </summary>
  public sealed class CursorPositionMessage : IEventAggregatorMessage {

    /// <summary>
    /// Sender of CursorPositionMessage
    /// </summary>
    public ContentControl Sender {
      get;
      set;
    }

    /// <summary>
    /// Cursor position
    /// </summary>
    public object Data {
      // Data is untyped. A consumer must cast it according to Part, since nothing here ties the
      // two together.
      get;
      set;
    }

    /// <summary>
    /// Cursor change part
    /// </summary>
    public CursorPositionMessagePart Part {
      get;
      set;
    }

    /// <summary>
    /// Needle index
    /// </summary>
    public int NeedleIndex {
      get;
      set;
    }

    /// <summary>
    /// RowId
    /// </summary>
    public uint RowId {
      // RowId is unsigned and can never be negative, while NeedleIndex can.
      get;
      set;
    }

  }

}
