/*
 * Declares raster view option interfaces by inheritance: two design variants share a design base,
 * which, like the expanded, Argyle and Jacquard interfaces, extends the raster base, while the Ca
 * interface extends the knitting element options. Each declares a Changed event with its own
 * properties enum, so a subscriber learns which setting changed from the enum value.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using System;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{

    public interface IVmfDesignViewOptionsViewModel : IVmfDesignViewBaseOptionsViewModel
    {
        /// <summary>
        /// Each design variant declares its own Layout, an Actipro docking layout, so code holding
        /// only the base interface cannot reach it.
        /// </summary>
        ActiproSoftware.Windows.Controls.Docking.Serialization.XmlDockSiteLayout Layout { get; set; }
    }

    public interface IVmfDesignKwViewOptionsViewModel : IVmfDesignViewBaseOptionsViewModel
    {
        ActiproSoftware.Windows.Controls.Docking.Serialization.XmlDockSiteLayout Layout { get; set; }
    }

    public interface IVmfDesignViewBaseOptionsViewModel : IVmfRasterViewBaseOptionsViewModel
    {
        bool IsControlDimensionVisible { get; set; }
        bool IsMoveShapeLinePointsViaCursorKeys { get; set; }
        bool ShowKnittingElementBorder { get; set; }
        bool ShowPendingForm { get; set; }
        bool ShowRasterformBorderColors { get; set; }
        bool ShowRasterformSymbols { get; set; }
        bool IsRasterformSymbolsTableVisible { get; set; }
        bool IsRasterformBorderColorTableVisible { get; set; }


        /// <summary>
        /// Typed with DesignViewOptionProperties and inherited by both design variants, so both
        /// report changes with the same enum.
        /// </summary>
        event EventHandler<EventArgs<DesignViewOptionProperties>> Changed;
    }

    public interface IVmfExpandedViewOptionsViewModel : IVmfRasterViewBaseOptionsViewModel
    {
        bool ShowRasterformSymbols { get; set; }
        bool ShowWarpNeedleBar { get; set; }
        bool ShowCollapsedState { get; set; }

        event EventHandler<EventArgs<ExpandedViewOptionProperties>> Changed;
    }

    /// <summary>
    /// Inherits the knitting element options and adds ShowWarpNeedleBar and a Changed event typed
    /// with CaViewOptionProperties.
    /// </summary>
    public interface IVmfCaViewOptionsViewModel : IVmfKnittingElementViewOptionsViewModel
    {

        bool ShowWarpNeedleBar { get; set; }

        event EventHandler<EventArgs<CaViewOptionProperties>> Changed;
    }

    public interface IVmfArgyleViewOptionsViewModel : IVmfRasterViewBaseOptionsViewModel
    {

        event EventHandler<EventArgs<ArgyleViewOptionsProperties>> Changed;
    }

    public interface IVmfJacquardViewOptionsViewModel : IVmfRasterViewBaseOptionsViewModel
    {

        event EventHandler<EventArgs<JacquardViewOptionProperties>> Changed;
    }

}
