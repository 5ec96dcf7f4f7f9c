/*
 * Base for parts drawn on a raster shape. It holds the owning RasterShapeViewModel and a settable
 * Z index, and builds the part's ribbon commands lazily from the overridable CreateActionCommands,
 * which yields nothing by default.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.RasterShape;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.RasterShapeModels
{
  public abstract class RasterShapePartModel
  {
    #region Fields

    private IReadOnlyCollection<ActionRibbonCommand> actionCommands;

    #endregion

    #region Constructors

    protected RasterShapePartModel(RasterShapeViewModel rasterShapeViewModel)
    {
      this.RasterShapeViewModel = rasterShapeViewModel;
    }

    #endregion

    #region Properties

    public IReadOnlyCollection<ActionRibbonCommand> ActionRibbonCommands
    {
      get
      {
        // A non-empty list is cached for the object's lifetime, but a null or empty one is rebuilt
        // on every read. Null separator entries count as items, so a list holding only one null is
        // cached. If an override returns null, the property keeps returning null.
        if (this.actionCommands == null || !this.actionCommands.Any())
        {
          var actionCommands = this.CreateActionCommands();
          if (actionCommands != null)
            this.actionCommands = actionCommands.ToList();
        }

        return this.actionCommands;
      }
    }

    public RasterShapeViewModel RasterShapeViewModel { get; }
    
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
