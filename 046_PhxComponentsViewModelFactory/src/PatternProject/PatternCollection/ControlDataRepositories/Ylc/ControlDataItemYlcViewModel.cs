using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc
{
    /// <summary>
    /// Pickable item for yarn length control; its text and indicator are fixed and do not depend on
    /// IsOff.
    /// </summary>
    public class ControlDataItemYlcViewModel
        : ControlDataRepositoryItem<IControlDataYlcRw>, IControlDataItemYlcViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDataItemYlcViewModel"/> class.
        /// </summary>
        /// <param name="controlData">The control data.</param>
        public ControlDataItemYlcViewModel(IControlDataYlcRw controlData)
            : base(controlData)
        {
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IControlDataYlcRw"/> is off.
        /// </summary>
        /// <value>
        ///   <c>true</c> if off; otherwise, <c>false</c>.
        /// </value>
        public bool? IsOff
        {
            get => ControlData.IsOff;
            set
            {
                // Null is ignored, so IsOff cannot be reset to unknown through binding.
                if (value.HasValue && ControlData.IsOff != value)
                {
                    ControlData.SetIsOff(value.Value);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Sets the language dependent properties.
        /// </summary>
        protected override sealed void SetLanguageDependentProperties()
        {
            // The label always reads as the Off entry, whatever IsOff holds.
            DisplayText = Translation["SymbolView_MenuItem_CdYlc_Off"].ToString();
        }

        /// <summary>
        /// Sets the fixed properties.
        /// </summary>
        protected override sealed void SetFixedProperties()
        {
            IndicatorText = "YLC-";
            IndicatorColor = ApplicationSettings.DefaultColors.ColorCdYlcControlOff;
        }
    }
}
