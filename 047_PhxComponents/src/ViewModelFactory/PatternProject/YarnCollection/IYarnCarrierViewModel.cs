/*
 * Declares the yarn carrier view model, a yarn element that adds its carrier data plus two events:
 * one when its bitmap changes and one naming the changed carrier data property.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.ViewModelFactory.Base;
using System;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

public interface IYarnCarrierViewModel
    : IYarnElementViewModel
{
    IYarnCarrierData YarnCarrier { get; }
    public event EventHandler<System.EventArgs> BitmapChanged;
    public event EventHandler<EventArgs<YarnCarrierDataProperties>> Changed;
}
