/*
 * Declares a dialog contract initialised with the pattern project view model;
 * GetSetupTemplateItemsToExport then returns a list of setup template items, and
 * SinglePatternDataViewModel can only be read.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Phx.Components.Business;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Common.ExportTemplate;

[Guid("6A3D962F-BA94-4D07-A501-7E2F08BBC783")]
public interface IExportTemplateDialog : IDialogBase, ICleanup, IHotKeyClient
{
    /// <summary>
    /// Returns a List of SetupTemplateItem rather than a read-only view, so a caller receives a
    /// collection it can modify.
    /// </summary>
    List<SetupTemplateItem> GetSetupTemplateItemsToExport();

    ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

    void Init(IPatternProjectDataViewModel patternProjectDataViewModel);
}
