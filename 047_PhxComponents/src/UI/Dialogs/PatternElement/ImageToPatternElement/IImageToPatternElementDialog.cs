using System;
using System.Runtime.InteropServices;

using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.PatternElement.ImageToPatternElement;

/// <summary>
/// Interface for ImageToPatternElementDialog.
/// </summary>
[Guid("5F800C26-0208-4CFB-93C5-CBE572688459")]
public interface IImageToPatternElementDialog : ICleanup, IDialogBase, IHotKeyClient
{
  /// <summary>
  /// Initializes the specified image file name.
  /// </summary>
  /// <param name="imagePath"> The image file name. </param>
  /// <param name="patternElementsDataPresenter"> The pattern elements data presenter. </param>
  bool Init(Uri imagePath, IPatternProjectDataViewModel patternElementsDataPresenter);

  /// <summary>
  /// Gets the imported pattern element key.
  /// </summary>
  /// <value> The imported pattern element key. </value>
  Key16? ImportedPatternElementKey { get; }
}
