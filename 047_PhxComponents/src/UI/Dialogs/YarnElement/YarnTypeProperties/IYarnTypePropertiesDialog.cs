/*
 * Describes a yarn type properties dialog whose Init has the same form as the texture dialog's: an
 * IYarnTypeViewModel, the isOkCanclePossible and isReadOnly flags, and an IRepositoryItemBase.
 */
using System.Runtime.InteropServices;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;

[Guid("C2980298-E90C-487D-A73C-4404339B062F")]
public interface IYarnTypePropertiesDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init (IYarnTypeViewModel yarnTypeViewModel, bool isOkCanclePossible, bool isReadOnly, IRepositoryItemBase repositoryItemBase);
}
