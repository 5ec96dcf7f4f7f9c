/*
 * Lets a context menu entry stand for a knitting element and show that element's state data in a
 * preview tooltip. The element is passed to the base as its repository and also kept under its own
 * interface type. The tooltip reads the state data back through GetPreviewStateData.
 */
using System.Windows.Controls;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.RasterViews.Common.Resources.ToolTipControl;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base 
{
  internal class ContextMenuItemKnittingElementViewModelBase : ContextMenuRepositoryItemViewModel, IStateDataPreviewPresenter
  {

    #region Constructors

    /// <summary>
    /// The element must also implement IRepositoryBindingBase; the cast throws otherwise.
    /// </summary>
    public ContextMenuItemKnittingElementViewModelBase(ControlDataKind controlDataKind, IKnittingElementViewModelBase knittingElementBaseItemViewModelBase) : base(controlDataKind, (IRepositoryBindingBase)knittingElementBaseItemViewModelBase)
    {
      this.KnittingElementBaseItemViewModelBase = knittingElementBaseItemViewModelBase;
    }
    #endregion // Constructors

    #region Properties

    public IKnittingElementViewModelBase KnittingElementBaseItemViewModelBase
    {
      get; protected set;
    }

    #endregion // Properties

    #region IStateDataPreviewPresenter Memebers

    public IStateDataBase GetPreviewStateData()
    {
      return this.KnittingElementBaseItemViewModelBase.StateData;
    }

    #endregion // IStateDataPreviewPresenter Memebers

    #region Properties

    /// <summary>
    /// A new tooltip is built on each read, with this item as its presenter.
    /// </summary>
    public ToolTip ExtTooltip
    {
      get
      {
        return new StateDataPreviewToolTip {StateDataPreviewPresenter = this};
      }
    }

    #endregion // Properties


  }
}
