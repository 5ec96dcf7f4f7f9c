/*
 * Declares the view model for one start parameter of a plie: its index, start angle and center
 * distance, and a back reference to the owning plie view model.
 */
using Phx.Components.Data.PatternData.Yarn.Elements.PlieModels;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieParameter;
public interface IPlieStartParameterViewModel
    : IRepositoryBindingBase, INotifyPropertyChanged
{
    event EventHandler<EventArgs<PlieStartParameterDataProperties>> Changed;

    IPlieStartParameterData PlieStartParameter { get; }

    int Index { get; }

    float StartAngle { get; set; }

    float CenterDistance { get; set; }

    IYarnPlieViewModel YarnPlieViewModel { get; }

    /// <summary>
    /// Sets both values in one call, distance first and angle second.
    /// </summary>
    void SetCenterDistanceAndStartAngle(float centerDistance, float startAngle);
}
