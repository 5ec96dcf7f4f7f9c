/*
 * Image import dialog contract: Init supplies the project view model and a file name, and
 * GetDialogResult returns the outcome as one ImportImageDialogResult.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Shape.ImportImage;

[Guid("C9D35A72-4AB7-4A3E-9E20-36AFDA2557F1")]
public interface IImportImageDialog : IDialogBase, ICleanup, IHotKeyClient
{
  void Init(IPatternProjectDataViewModel patternProjectDataViewModel, string fileName);

  /// <summary>
  /// The result is fetched by a method call, not read from a property.
  /// </summary>
  ImportImageDialogResult GetDialogResult();
}
