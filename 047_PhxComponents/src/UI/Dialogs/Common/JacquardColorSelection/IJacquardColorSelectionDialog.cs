/*
 * Declares a Jacquard colour selection dialog contract whose Init takes a Jacquard table, one of
 * its items, an isColor flag and an ICreateDesignJacquard business object.
 */
using System.Runtime.InteropServices;

using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.JacquardColorSelection;

[Guid("673CB79B-AA98-45A8-9C8F-A24367B13CB6")]
public interface IJacquardColorSelectionDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(ITableRefJacquard jacTable, ITableItemRefJacquard jacquardItem, bool isColor, ICreateDesignJacquard jacquardBusiness);
}
