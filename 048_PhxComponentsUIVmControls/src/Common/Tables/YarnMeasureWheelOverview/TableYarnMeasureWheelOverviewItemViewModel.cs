/*
 * Wraps one single pattern as a row of the yarn measure wheel table. WorkingMode and Comment hold
 * no state of their own: they read and write the yarn length control fields of the pattern's
 * configuration view model, while IsCorrection and IsMasterpiece read flags of its knit program.
 * The constructor subscribes to the configuration's ConfigurationChanged event so that edits made
 * elsewhere refresh the matching cell, and Cleanup removes that subscription. The owning table
 * view model calls Cleanup whenever it drops a row.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Phx.Components.Data.PatternData.Config;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

#endregion

namespace Phx.Components.UI.VmControls.Common.Tables.YarnMeasureWheelOverview
{
    /// <summary>
    /// The yarn measure wheel overview item view model.
    /// </summary>
    public class TableYarnMeasureWheelOverviewItemViewModel : ViewModelBase, ICleanup
    {
        #region Constructors and Destructors
        /// <summary>
        /// ConfigurationDataViewModel is reached through SinglePatternDataViewModel, so that
        /// property must be set before subscribing; a null pattern view model makes the
        /// subscription throw.
        /// </summary>
        public TableYarnMeasureWheelOverviewItemViewModel(TableYarnMeasureWheelOverviewViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            this.ParentViewModel = parentViewModel;
            this.SinglePatternDataViewModel = singlePatternDataViewModel;
            this.ConfigurationDataViewModel.ConfigurationChanged += this.ConfigurationDataViewModelOnConfigurationChanged;
        }
        #endregion

        #region Public Properties

        public TableYarnMeasureWheelOverviewViewModel ParentViewModel { get; }
        
        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

        public string Comment
        {
            get => ConfigurationDataViewModel.YarnLengthControlWorkingModeDescription;
            set
            {
                // Writes and notifies only on a real change, so setting the same text again from a
                // binding does nothing.
                if (Comment != value)
                {
                    ConfigurationDataViewModel.YarnLengthControlWorkingModeDescription = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public YarnLengthControlWorkingMode WorkingMode
        {
            get => ConfigurationDataViewModel.YarnLengthControlWorkingMode;
            set
            {
                if (WorkingMode != value)
                {
                    ConfigurationDataViewModel.YarnLengthControlWorkingMode = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// No change notification for this flag is raised in this class; a table refresh, which
        /// rebuilds every row, creates a fresh row that reads it again.
        /// </summary>
        public bool IsCorrection =>SinglePatternDataViewModel.SinglePattern.KnitProgram.IsAsconCorrectionFileExist;

        public bool IsMasterpiece => SinglePatternDataViewModel.SinglePattern.KnitProgram.IsAsconMasterPieceFileExist;

        /// <summary>
        /// Each read builds a new list of the three modes, each paired with a resource key.
        /// OnLanguageChanged raises a change for this property so that bound combo boxes fetch a
        /// fresh list.
        /// </summary>
        public List<SectionViewModelBase.ComboItem<YarnLengthControlWorkingMode>> PossibleWorkingModes => new()
        {
            new SectionViewModelBase.ComboItem<YarnLengthControlWorkingMode>
            {
                Value = YarnLengthControlWorkingMode.None, Resource = "ConfigurationControl_ComboBoxItem_YclTabWorkingModeNone",
            },
            new SectionViewModelBase.ComboItem<YarnLengthControlWorkingMode>
            {
                Value = YarnLengthControlWorkingMode.WorkingInMm, Resource = "ConfigurationControl_ComboBoxItem_YclTabWorkingModeWorkingInMm",
            },
            new SectionViewModelBase.ComboItem<YarnLengthControlWorkingMode>
            {
                Value = YarnLengthControlWorkingMode.WorkingWithOriginal, Resource = "ConfigurationControl_ComboBoxItem_YclTabWorkingModeWorkingWithOriginal",
            },
        };

        #endregion
        
        /// <summary>
        /// Gets the configuration data view model.
        /// </summary>
        public IConfigurationDataViewModel ConfigurationDataViewModel => this.SinglePatternDataViewModel.ConfigurationDataViewModel;


        #region Public Methods and Protected Override

        public override void OnLanguageChanged()
        {
            this.OnPropertyChanged(() => this.Translation);
            this.OnPropertyChanged(() => this.PossibleWorkingModes);
            base.OnLanguageChanged();
        }

        public override void Cleanup()
        {
            // Must mirror the subscription in the constructor; without it the configuration view
            // model's event keeps this row alive and keeps raising notifications for a row that is
            // no longer shown.
            this.ConfigurationDataViewModel.ConfigurationChanged -= this.ConfigurationDataViewModelOnConfigurationChanged;
            base.Cleanup();
        }

        #endregion

        private void ConfigurationDataViewModelOnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
        {
            // Only the working mode and its description are relayed; any other configuration
            // property is ignored.
            switch (e.Argument)
            {
                case ConfigurationProperties.YlcWm:
                    OnPropertyChanged(() => WorkingMode);
                    break;
                case ConfigurationProperties.YlcWmD:
                    OnPropertyChanged(() => Comment);
                    break;
            }
        }
    }
}
