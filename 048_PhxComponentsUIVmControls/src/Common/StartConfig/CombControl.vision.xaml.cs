/*
 * Code-behind for a user control whose content and behaviour come entirely from its XAML; the
 * constructor only loads that markup, and no properties or handlers are added here.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.DataTypes;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.ViewModelFactory.DefaultItems;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.StartConfig;

public partial class CombControl : UserControlBase
{
    #region CONSTRUCTORS

    public CombControl()
    {
        InitializeComponent();
    }

    #endregion
}
