using System.Runtime.InteropServices;

using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Shape.ImportSHPShape;

/// <summary> The interface for Dialog to select a stitch density for import of an SHP file. </summary>
[Guid("EE234B62-7E04-433B-8DCE-9E1D51471858")]
public interface IImportSHPShapeDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary> Gets the selected stitch density key </summary>
  Key16 SelectedStitchDensityKey { get; }

  /// <summary>Initializes the specified pattern project data view model.</summary>
  /// <param name="patternProjectDataViewModel">The pattern project data view model.</param>
  /// <param name="defaultStitchDensityNeedles">The default stitch density needles.</param>
  /// <param name="defaultStitchDensityRows">The default stitch density rows.</param>
  void Init(IPatternProjectDataViewModel patternProjectDataViewModel, double defaultStitchDensityNeedles, double defaultStitchDensityRows);
}
