/*
 * Dialog contract for shape creation options, initialised with one single pattern view model.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Shape.CreateShapeFromPattern;

/// <summary> Dialog contract to provide shape create options </summary>
[Guid("00447F8E-D1C9-4C02-88C3-F2BD4BAE1573")]
public interface ICreateShapeFromPatternDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// Here the parameter is named singlePatternViewModel, unlike the other single pattern Init
  /// methods.
  /// </summary>
  void Init(ISinglePatternDataViewModel singlePatternViewModel);
}
