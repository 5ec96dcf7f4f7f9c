using System.Collections.Generic;
using System.Runtime.InteropServices;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Shape.CurveProposals;

/// <summary> An interface for the dialog to select one of several curve proposals </summary>
[Guid("C23A505E-EAB7-475A-86AA-6D8E8C77A4B6")]
public interface ICurveProposalsDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary> Gets the selected curve </summary>
  KeyValuePair<IList<ILineObject>, IList<Position<int>>> SelectedCurve { get; }

  /// <summary>
  /// Each proposal pairs line objects with integer positions; SelectedCurve returns one of these
  /// pairs.
  /// </summary>
  void Init(IList<KeyValuePair<IList<ILineObject>, IList<Position<int>>>> curveProposals, LineLocation lineLocation, bool isHandKnittingMode);
}
