using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KwLayer;

using KwLayer = Phx.Components.Data.PatternData.State.KwLayer;

/// <summary>
/// Interface for class "ControlDataItemKwLayerViewModel".
/// </summary>
public partial interface IControlDataItemKwLayerViewModel : IControlDataRepositoryItem<IControlDataKwLayerRw>
{

}

/// <summary>
/// Represents the view model for managing the KwLayer control data items.
/// This class inherits from <see cref="ControlDataRepositoryItem{IControlDataKwLayerRw}"/> 
/// and implements the <see cref="IControlDataItemKwLayerViewModel"/> interface, providing 
/// the necessary properties and methods to handle the knitting layer data for KwLayer configurations.
/// </summary>
public class ControlDataItemKwLayerViewModel : ControlDataRepositoryItem<IControlDataKwLayerRw>, IControlDataItemKwLayerViewModel
{
    #region Constructors

    /// <summary>
    /// Constructor for this class.
    /// </summary>
    /// <param name="controlData">Control data instance as value holder.</param>
    public ControlDataItemKwLayerViewModel(IControlDataKwLayerRw controlData) : base(controlData)
    {
        // The text and the indicator are both derived from the layer held by the control data at
        // construction.
        SetLanguageDependentProperties();

        SetFixedProperties();
    }

    #endregion Constructors

    #region Public Members

    /// <summary>
    /// Null input is ignored, and assigning the layer already stored sends no change notification.
    /// </summary>
    public KwLayer? KnittingLayer
    {
        get => ControlData.KnittingLayer;

        set
        {
            if (value.HasValue && ControlData.KnittingLayer != value)
            {
                ControlData.SetKnittingLayer(value.Value);
                OnAutoPropertyChanged();
            }
        }
    }

    #endregion Public Members

    #region Private Members

    /// <summary>
    /// Sets the language dependent properties of this instance.
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
        // An unset layer, or one without a case, is looked up with this empty key.
        var languageString = string.Empty;
        if (this.KnittingLayer != null)
        {
            switch (this.KnittingLayer)
            {
                case KwLayer.L0:
                    languageString = LanguageStrings.ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL0;
                    break;
                case KwLayer.L1:
                    languageString = LanguageStrings.ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL1;
                    break;
                case KwLayer.L0L1:
                    languageString = LanguageStrings.ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL0L1;
                    break;
            }
        }

        DisplayText = Translation[languageString].ToString();
    }
    
    /// <summary>
    /// Sets the fixed properties of this instance.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
        if (this.KnittingLayer != null)
        {
            switch (this.KnittingLayer)
            {
                case KwLayer.L0:
                    IndicatorText = "L0";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorKwLayerL0;
                    break;
                case KwLayer.L1:
                    IndicatorText = "L1";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorKwLayerL1;
                    break;
                case KwLayer.L0L1:
                    // The combined L0L1 layer is labelled "L#".
                    IndicatorText = "L#";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorKwLayerL0L1;
                    break;
                default:
                    // A layer without a case leaves the indicator text and colour unchanged.
                    return;
            }
        }
    }

    #endregion Private Members
}
