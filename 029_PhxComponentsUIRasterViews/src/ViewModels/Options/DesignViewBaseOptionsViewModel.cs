using JetBrains.Annotations;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Dalranix.Cps.ShapeShared.Commands.Drawings.DrawingTools.DrawingToolModes.NdFormAreas;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    /// <summary>
    /// View model for Design View options settings.
    /// </summary>
    public class DesignViewBaseOptionsViewModel : RasterViewOptionsViewModel<IVmfDesignViewBaseOptionsViewModel>
    {
        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DesignViewBaseOptionsViewModel"/> class.
        /// </summary>
        /// <param name="designViewViewModel">The design view view model.</param>
        /// <param name="vmfDesignViewBaseOptionViewModel">The vmf design view options view model.</param>
        public DesignViewBaseOptionsViewModel([NotNull] DesignViewViewModel designViewViewModel, 
            IVmfDesignViewBaseOptionsViewModel vmfDesignViewBaseOptionViewModel)
            : base(designViewViewModel, vmfDesignViewBaseOptionViewModel)
        {
        }

        #endregion constructors
    }
}
