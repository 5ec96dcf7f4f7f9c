/*
 * Declares the view model for a stitch geometry: float settings for the overall shape, flank and
 * head centers and flank-to-head transitions on the outside and inside, a model type, a Uniform
 * flag and a read-only MaxValue.
 */
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.ComponentModel;
using Phx.Components.Data.PatternData.Yarn.Common;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

public interface IStitchGeometryViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    IStitchGeometryData StitchGeometry { get; }
    /// <summary>
    /// Arguments name the stitch geometry data property that changed.
    /// </summary>
    public event EventHandler<EventArgs<StitchGeometryDataProperties>> Changed;
    float StitchGeometryOverall { get; set; }
    float StitchFlankCenterOutside { get; set; }
    float StitchFlankCenterInside { get; set; }
    float StitchHeadCenterOutside { get; set; }
    float StitchHeadCenterInside { get; set; }
    float StitchTransitionFlankToHeadOutside { get; set; }
    float StitchTransitionFlankToHeadInside { get; set; }
    float M1Like_Overall { get; set; }
    bool Uniform { get; set; }
    StitchGeometryType StitchGeometryModel { get; set; }
    float MaxValue { get; }
}
