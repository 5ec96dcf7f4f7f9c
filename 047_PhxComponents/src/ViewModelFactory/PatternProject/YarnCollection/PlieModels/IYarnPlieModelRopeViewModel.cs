/*
 * Declares the settings view model for the rope plie model: fibre thickness and rotation, a ushort
 * line count, center distance, radius both absolute and in percent, and rotation direction, with a
 * Changed event naming the changed data property.
 */
using Phx.Components.Data.PatternData.Yarn.Elements.PlieModels;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieModels;

public interface IYarnPlieModelRopeViewModel
    : IRepositoryBindingBase, INotifyPropertyChanged
{
    event EventHandler<EventArgs<YarnPlieModelRopeDataProperties>> Changed;

    IYarnPlieModelRopeData PlieModel { get; }

    float FibreThickness { get; set; }

    int FibreRotationPerTotalTexture { get; set; }

    ushort NumberOfLines { get; set; }

    float CenterDistance { get; set; }

    float Radius { get; set; }

    float RadiusInPercent { get; set; }

    bool InvertRotationDirection { get; set; }
}
