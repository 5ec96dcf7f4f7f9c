using System.Runtime.InteropServices;

using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

namespace Phx.Components.UI.Dialogs.PatternElement.PatternElementProperties;

/// <summary>
/// Interface for the Pattern element properties dialog.
/// </summary>
[Guid("7206074E-6F57-4DA3-AB53-D55EDE0C8908")]
public interface IPatternElementPropertiesDialog : ICleanup, IDialogBase, IHotKeyClient
{
  /// <summary>
  /// Initializes the dialog with the specified pattern element view model.
  /// </summary>
  /// <param name="patternElementLocalViewModel"> The pattern element local view model. </param>
  /// <param name="isReadOnly"> if set to <c> true </c> [is read only]. </param>
  /// <param name="repositoryItemBase"> The selected item in the tree. </param>
  void Init(IPatternElementLocalViewModel patternElementLocalViewModel, bool isReadOnly, IRepositoryItemBase repositoryItemBase);

  /// <summary>
  /// Updates the specified pattern element view model based on changes.
  /// </summary>
  /// <param name="patternElementLocalViewModel"> The pattern element local view model. </param>
  void Update(IPatternElementLocalViewModel patternElementLocalViewModel);
}
