/*
 * Exposes the pattern collection's current single pattern and that pattern's configuration view
 * model to a carriage speed correction view, and keeps bindings to them current. The constructor
 * subscribes to the collection's current-pattern change event, whose handler raises change notices
 * for both derived properties. Cleanup must be called to detach that handler; otherwise the
 * collection keeps this object reachable through the event. DataContract is read once, at
 * construction, from the collection-wide configuration data rather than from the current pattern.
 * A list of pattern keys held as a filter raises the same notices whenever it is replaced by a
 * different list.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Panels.ButtonListPanels;
using Phx.Components.UI.BasicControls.Panels.ButtonListPanels.ItemContent;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.GenericModelBuilders;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.CarriageSpeedConfiguration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.UserSelection;
using Phx.Components.ViewModelFactory.Views;
using Phx.Extensions.Utility;
using SystemInterface.Threading;
using Phx.Extensions.WinApi;
using System;
using System.Collections.Generic;
using Phx.Extensions.IO;
using Phx.Extensions.UI;
using System.Windows;
using System.Windows.Threading;
using Phx.Components.UI.BasicControls.SizeAwareProvider;
using Phx.Components.UI.Controls.ColorPicker;
using Phx.Components.UI.BasicControls.Behavior;
using Phx.Components.UI.BasicControls.Integration;
using Phx.Components.UI.BasicControls.Panels.ButtonListPanelFactory;
using Phx.Components.ViewModelFactory.DocumentViewModel;
using Phx.Extensions.Windows;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.Converters;
using Phx.Components.UI.VmControls.Common.ModificationHistory;
using Phx.Components.UI.BasicControls.Panels.DockPanels;
using Phx.Extensions.Caching;
using Phx.Components.UI.BasicControls.PopUps.Common.Measurements;
using Phx.Extensions.Collections.Generic;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.PatternElementBase.CarriageSpeedConfiguration;
using Phx.Components.UI.UserSelection;
using Phx.Components.ViewModelFactory.PatternProject.DigitalDesign.RenderingControl;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.Data.PatternData.Patterns;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.PatternElementBase.SpacingConfiguration;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.PatternElementBase.SpacingConfiguration.Controls;

namespace Phx.Components.UI.VmControls.Pattern.CarriageSpeedConfiguration
{
    public class CarriageSpeedCorrectionViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Assigns the project view model before subscribing, because both the subscription and the
        /// DataContract lookup go through its PatternCollectionViewModel, which must be non-null
        /// here.
        /// </summary>
        public CarriageSpeedCorrectionViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged += OnCurrentSinglePatternChanged;
            // Captured once; later pattern switches do not change this value, unlike
            // CurrentConfigurationDataViewModel.
            DataContract = PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationData;
        }


        /// <summary>
        /// Replacing this object later does not move the event subscription made in the
        /// constructor, and Cleanup unsubscribes from whatever collection is assigned at that time.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; set; }

        /// <summary>
        /// Null when the collection is null or has no current pattern; the null propagates into
        /// CurrentConfigurationDataViewModel.
        /// </summary>
        public ISinglePatternDataViewModel CurrentSinglePatternDataViewModel => PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel;

        public IConfigurationDataViewModel CurrentConfigurationDataViewModel => CurrentSinglePatternDataViewModel?.ConfigurationDataViewModel;

        public IDataContract DataContract { get; }

        /// <summary>
        /// Starts as an empty list, so readers never see null unless a caller assigns null.
        /// </summary>
        private IList<Key16> activeSinglePatternFilter = new List<Key16>();

        public IList<Key16> ActiveSinglePatternFilter
        {
            get { return activeSinglePatternFilter; }
            set
            {
                // object.Equals compares lists by reference, so assigning a new list with the same
                // keys still counts as a change and raises the notices.
                if (!Equals(ActiveSinglePatternFilter, value))
                {
                    activeSinglePatternFilter = value;
                    // Bindings are told to re-read both derived properties before the filter's own
                    // change notice is raised.
                    OnPropertyChanged(() => CurrentSinglePatternDataViewModel);
                    OnPropertyChanged(() => CurrentConfigurationDataViewModel);
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Must use the same collection instance the constructor subscribed to; calling it twice is
        /// harmless because removing an absent handler does nothing.
        /// </summary>
        public void Cleanup()
        {
            PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged -= OnCurrentSinglePatternChanged;
        }

        /// <summary>
        /// Raising a change for Translation makes every binding to translated text re-read it in
        /// the new language.
        /// </summary>
        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }

        /// <summary>
        /// Only raises notices; the new pattern is read again through the property getters, not
        /// taken from the event argument.
        /// </summary>
        private void OnCurrentSinglePatternChanged(object sender, EventArgs<ISinglePatternDataViewModel> e)
        {
            OnPropertyChanged(() => CurrentSinglePatternDataViewModel);
            OnPropertyChanged(() => CurrentConfigurationDataViewModel);
        }
    }
}
