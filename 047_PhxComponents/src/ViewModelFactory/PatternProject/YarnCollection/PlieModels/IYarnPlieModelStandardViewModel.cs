/*
 * Declares the settings view model for the standard plie model: fibre thickness and rotation, a
 * ushort line count, a minimum and a maximum radius with the maximum also in percent, center
 * distance, randomness and rotation direction. Changed names the changed data property.
 */
using Phx.Components.Data.PatternData.Yarn.Elements.PlieModels;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieModels;

public interface IYarnPlieModelStandardViewModel
    : IRepositoryBindingBase, INotifyPropertyChanged
{
    event EventHandler<EventArgs<YarnPlieModelStandardDataProperties>> Changed;

    IYarnPlieModelStandardData PlieModel { get; }

    float FibreThickness { get; set; }

    int FibreRotationPerTotalTexture { get; set; }

    ushort NumberOfLines { get; set; }

    float RadiusMin { get; set; }

    float RadiusMax { get; set; }

    float RadiusMaxInPercent { get; set; }

    float CenterDistance { get; set; }

    float Randomness { get; set; }

    bool InvertRotationDirection { get; set; }
}
