/*
 * Describes a yarn texture properties dialog whose single Init call supplies everything at once:
 * the IYarnTextureViewModel, whether OK and cancel are offered, read-only mode and an
 * IRepositoryItemBase.
 */
using System.Runtime.InteropServices;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnTextureProperties;

[Guid("C2980298-E90C-487D-A73C-4404339B063F")]
public interface IYarnTexturePropertiesDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init (IYarnTextureViewModel yarnTextureViewModel, bool isOkCanclePossible, bool isReadOnly, IRepositoryItemBase repositoryItemBase);
}
