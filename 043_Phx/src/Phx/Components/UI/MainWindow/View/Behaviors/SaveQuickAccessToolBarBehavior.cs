/*
 * Restores and saves the items of a ribbon's quick access toolbar. IInterProcessData keeps one
 * stored configuration string for each main window type. Init runs once the behavior is both
 * attached and given a RibbonViewModel, whichever happens last. It subscribes to the view model's
 * RequestQuickAccessToolBarConfiguration event and loads any stored string into the ribbon. When
 * the view model raises that event, the ribbon's current toolbar items are serialized and written
 * back under the same window type. GetConfig and SetConfig use the same null checks and the same
 * mapping from window type to storage slot.
 */
using System.Windows;
using System.Windows.Controls;

using ActiproSoftware.Windows.Controls.Bars;

using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.Xaml.Behaviors;

using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services.TransactionManager;
using Phx.Components.UI.BasicControls.View.Behaviors;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon;

namespace Phx.Components.UI.MainWindow.View.Behaviors
{
    internal class SaveQuickAccessToolBarBehavior : Behavior<ActiproSoftware.Windows.Controls.Bars.Ribbon>
    {
        /// <summary>
        /// Changing the bound view model triggers Init, so the toolbar is still restored when the
        /// binding resolves after attachment.
        /// </summary>
        public static readonly DependencyProperty RibbonViewModelProperty =
            DependencyProperty.Register(
                nameof(RibbonViewModel),
                typeof(RibbonViewModelBase),
                typeof(SaveQuickAccessToolBarBehavior),
                new PropertyMetadata(null, OnRibbonViewModelChangedCallback));

        public RibbonViewModelBase RibbonViewModel
        {
            get => (RibbonViewModelBase)GetValue(RibbonViewModelProperty);
            set => SetValue(RibbonViewModelProperty, value);
        }

        /// <summary>
        /// The instance is resolved from the dependency injection factory on every access and is
        /// not kept in a field.
        /// </summary>
        internal IInterProcessData InterProcessData => Phx.DependencyInjectionFactory.GetInstance<IInterProcessData>();

        private static void OnRibbonViewModelChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the behavior instance is taken from the dependency object
            // passed in.
            if (d is SaveQuickAccessToolBarBehavior behavior)
            {
                behavior.Init();
            }
        }

        /// <summary>
        /// Returns null when any link of the view model chain down to GeneralOptionViewModel is
        /// missing, or when the window type has no slot here. The caller then leaves the ribbon
        /// unchanged.
        /// </summary>
        private string? GetConfig()
        {
            if (this.RibbonViewModel?.ParentViewModel?.OptionManagementViewModel?.GeneralOptionViewModel == null)
                return null;

            return RibbonViewModel.ParentViewModel.MainWindowType switch
            {
                BasicControls.Enums.MainWindowType.Pattern => InterProcessData.GetQuickAccessToolBarConfigurationPattern2(),
                BasicControls.Enums.MainWindowType.KwPattern => InterProcessData.GetQuickAccessToolBarConfigurationKwPattern2(),
                BasicControls.Enums.MainWindowType.PatternElement => InterProcessData.GetQuickAccessToolBarConfigurationPatternElement2(),
                BasicControls.Enums.MainWindowType.McJacquard => InterProcessData.GetQuickAccessToolBarConfigurationMcJacquard2(),
                BasicControls.Enums.MainWindowType.ColorArrangeElement => InterProcessData.GetQuickAccessToolBarConfigurationColorArrangeElement2(),
                BasicControls.Enums.MainWindowType.KnittingArrangeElement => InterProcessData.GetQuickAccessToolBarConfigurationKnittingArrangeElement2(),
                BasicControls.Enums.MainWindowType.KnittingElement => InterProcessData.GetQuickAccessToolBarConfigurationKnittingElement2(),
                BasicControls.Enums.MainWindowType.LineShape => InterProcessData.GetQuickAccessToolBarConfigurationLineShape2(),
                BasicControls.Enums.MainWindowType.LineShapeKw => InterProcessData.GetQuickAccessToolBarConfigurationLineShapeKw2(),
                BasicControls.Enums.MainWindowType.GradingShape => InterProcessData.GetQuickAccessToolBarConfigurationGradingShape2(),
                BasicControls.Enums.MainWindowType.DesignPattern => InterProcessData.GetQuickAccessToolBarConfigurationDesignPattern2(),
                _ => null
            };
        }

        /// <summary>
        /// Uses the same checks and mapping as GetConfig, so GetConfig reads back a string saved
        /// here for the same window type. When the view model chain is incomplete or the window
        /// type is unmapped, the configuration is dropped without any error.
        /// </summary>
        private void SetConfig(string config)
        {
            if (this.RibbonViewModel?.ParentViewModel?.OptionManagementViewModel?.GeneralOptionViewModel == null)
                return;

            switch (RibbonViewModel.ParentViewModel.MainWindowType)
            {
                case BasicControls.Enums.MainWindowType.Pattern:
                    InterProcessData.SetQuickAccessToolBarConfigurationPattern2(config);
                    break;

                case BasicControls.Enums.MainWindowType.KwPattern:
                    InterProcessData.SetQuickAccessToolBarConfigurationKwPattern2(config);
                    break;

                case BasicControls.Enums.MainWindowType.PatternElement:
                    InterProcessData.SetQuickAccessToolBarConfigurationPatternElement2(config);
                    break;

                case BasicControls.Enums.MainWindowType.McJacquard:
                    InterProcessData.SetQuickAccessToolBarConfigurationMcJacquard2(config);
                    break;

                case BasicControls.Enums.MainWindowType.ColorArrangeElement:
                    InterProcessData.SetQuickAccessToolBarConfigurationColorArrangeElement2(config);
                    break;

                case BasicControls.Enums.MainWindowType.KnittingArrangeElement:
                    InterProcessData.SetQuickAccessToolBarConfigurationKnittingArrangeElement2(config);
                    break;

                case BasicControls.Enums.MainWindowType.KnittingElement:
                    InterProcessData.SetQuickAccessToolBarConfigurationKnittingElement2(config);
                    break;

                case BasicControls.Enums.MainWindowType.LineShape:
                    InterProcessData.SetQuickAccessToolBarConfigurationLineShape2(config);
                    break;

                case BasicControls.Enums.MainWindowType.LineShapeKw:
                    InterProcessData.SetQuickAccessToolBarConfigurationLineShapeKw2(config);
                    break;

                case BasicControls.Enums.MainWindowType.GradingShape:
                    InterProcessData.SetQuickAccessToolBarConfigurationGradingShape2(config);
                    break;

                case BasicControls.Enums.MainWindowType.DesignPattern:
                    InterProcessData.SetQuickAccessToolBarConfigurationDesignPattern2(config);
                    break;
            }
        }

        /// <summary>
        /// Both the associated ribbon and the view model must be present. OnAttached and the
        /// property callback each call this method, so whichever arrives second does the work.
        /// </summary>
        private void Init()
        {
            if (this.AssociatedObject != null && RibbonViewModel != null)
            {
                RibbonViewModel.RequestQuickAccessToolBarConfiguration += OnRequestQuickAccessToolBarConfiguration;

                string? configuration = GetConfig();
                // A null or empty stored string means nothing has been saved yet, and the ribbon
                // keeps its default toolbar.
                if (!string.IsNullOrEmpty(configuration))
                {
                    RibbonSerializer serializer = new RibbonSerializer();
                    // Limiting the serializer to quick access toolbar items leaves the rest of the
                    // ribbon untouched on restore. Saving uses the same option, so the two formats
                    // match.
                    RibbonSerializerOptions options = RibbonSerializerOptions.QuickAccessToolBarItems;
                    serializer.Deserialize(this.AssociatedObject, configuration, options);
                }
            }
        }

        /// <summary>
        /// Serializes the ribbon at the moment the view model asks, so the stored string includes
        /// any items added or removed since Init.
        /// </summary>
        private void OnRequestQuickAccessToolBarConfiguration(object? sender, System.EventArgs eventArgs)
        {
            RibbonSerializer serializer = new RibbonSerializer();
            RibbonSerializerOptions options = RibbonSerializerOptions.QuickAccessToolBarItems;
            string configuration = serializer.Serialize(this.AssociatedObject, options);
            SetConfig(configuration);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            if (this.AssociatedObject != null)
            {
                Init();
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Unsubscribing here stops a view model that outlives the window from calling back
            // into a detached ribbon.
            if (this.AssociatedObject != null && RibbonViewModel != null)
            {
                RibbonViewModel.RequestQuickAccessToolBarConfiguration -= OnRequestQuickAccessToolBarConfiguration;
            }
        }
    }
}
