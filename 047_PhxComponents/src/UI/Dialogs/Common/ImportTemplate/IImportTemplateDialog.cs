/*
 * Declares an import template dialog contract: Init takes the pattern project view model and a
 * list of setup template items named usedTemplateItems, and GetSetupTemplateItemsToImport returns
 * a list of items.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Phx.Components.Business;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.ImportTemplate;

[Guid("D30987E8-78CF-4935-88B5-2C7C41823B7F")]
public interface IImportTemplateDialog : IDialogBase, ICleanup, IHotKeyClient
{
    List<SetupTemplateItem> GetSetupTemplateItemsToImport();

    void Init(IPatternProjectDataViewModel patternProjectDataViewModel, List<SetupTemplateItem> usedTemplateItems);
}
