/*
 * Base for parts of a single shape view. It keeps the owning SingleShapeViewModel and a settable Z
 * index, and turns CreateActionCommands into the ActionRibbonCommands list on first read.
 * Subclasses such as ShapeMarkModelBase and MainShapeLinePointModel override that method.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape
{
  public abstract class SingleShapePartModel
  {
    #region Fields

    private IReadOnlyCollection<ActionRibbonCommand> actionCommands;

    #endregion

    #region Constructors

    protected SingleShapePartModel(SingleShapeViewModel singleShapeViewModel)
    {
      this.SingleShapeViewModel = singleShapeViewModel;
    }

    #endregion

    #region Properties

    public IReadOnlyCollection<ActionRibbonCommand> ActionRibbonCommands
    {
      get
      {
        // Overrides yield null as a separator, and those nulls make the list non-empty, so it is
        // cached. An empty result calls CreateActionCommands again on each read, and a null result
        // leaves the property returning null.
        if (this.actionCommands == null || !this.actionCommands.Any())
        {
          var actionCommands = this.CreateActionCommands();
          if (actionCommands != null)
            this.actionCommands = actionCommands.ToList();
        }

        return this.actionCommands;
      }
    }

    public SingleShapeViewModel SingleShapeViewModel { get; }
    
    public virtual int ZIndex { get; set; }
    #endregion

    #region Methods

    protected virtual IEnumerable<ActionRibbonCommand> CreateActionCommands()
    {
      yield break;
    }

    #endregion
  }
}
