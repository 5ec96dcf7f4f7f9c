using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.Option.ViewOption;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;

/// <summary>
/// Option view model for the <see cref="SymbolViewToolTipOptionView"/> class.
/// </summary>
public class SymbolViewToolTipOptionViewModel : BindingBase, ISymbolViewToolTipOptionViewModel
{
    /// <summary>
    /// The configuration type setting, that shows the currently used tool tip.
    /// </summary>
    private ToolTipConfigurationType currentToolTipConfigurationType;

    /// <summary>
    /// Flag that shows if the presentation mode of the SymbolView is active.
    /// </summary>
    private bool isKnittingElementPreviewActive;

    /// <summary>
    /// Flag that shows if the tooltip of the SymbolView is active.
    /// </summary>
    private bool isSymbolViewToolTipActive;

    /// <summary>
    /// Flag that shows if the tooltip for desl controldataview is active.
    /// </summary>
    private bool isControlDataKnittingElementPreviewActive;

    /// <summary>
    /// Flag that shows if the tooltip of symbolview is active for controldata data
    /// </summary>
    private bool isSymbolViewControlDataToolTipActive;

    /// <summary>
    /// The design change event.
    /// </summary>
    private readonly UiWeakEvent propertyChangeWeakEvent = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="SymbolViewToolTipOptionViewModel" /> class.
    /// </summary>
    /// <param name="parentViewModel">The parent view model.</param>
    public SymbolViewToolTipOptionViewModel(GeneralOptionViewModel parentViewModel)
    {
        // Each saved value is read from the shared settings into its field, so setters do not run
        // and nothing is written back during construction.
        this.ParentViewModel = parentViewModel;

        this.isKnittingElementPreviewActive = this.ParentViewModel.InterProcessData.GetLastSymbolViewKnittingElementPreviewStatus();
        this.isSymbolViewToolTipActive = this.ParentViewModel.InterProcessData.GetLastSymbolViewToolTipStatus();
        this.isControlDataKnittingElementPreviewActive = this.ParentViewModel.InterProcessData.GetLastSymbolViewControlDataKnittingElementPreviewStatus();
        this.isSymbolViewControlDataToolTipActive = this.ParentViewModel.InterProcessData.GetLastSymbolViewControlDataToolTipStatus();

        var xmlDotConfig = this.ParentViewModel.InterProcessData.GetDotToolTipConfiguration();
        var dotConfigData = new ToolTipConfigurationData();
        // If the shared settings are empty or not parseable, the built-in default for that type is
        // used; GetDefaultConfig throws when the embedded resource is missing.
        var xElementDotConfig = XmlHelper.TryParseXElement(xmlDotConfig, out var dotConfigElement) ? dotConfigElement : GetDefaultConfig(ToolTipConfigurationType.Dot);
        // The result of Load is ignored; it always returns true and throws on bad content.
        _ = dotConfigData.Load(xElementDotConfig);
        this.DotConfigurationViewModel = new ToolTipConfigurationViewModel(this, dotConfigData, ToolTipConfigurationType.Dot);

        var xmlCommaConfig = this.ParentViewModel.InterProcessData.GetCommaToolTipConfiguration();
        var commaConfigData = new ToolTipConfigurationData();
        var xElementCommaConfig = XmlHelper.TryParseXElement(xmlCommaConfig, out var commaConfigElement) ? commaConfigElement : GetDefaultConfig(ToolTipConfigurationType.Comma);
        _ = commaConfigData.Load(xElementCommaConfig);
        this.CommaConfigurationViewModel = new ToolTipConfigurationViewModel(this, commaConfigData, ToolTipConfigurationType.Comma);

        var xmlMinusConfig = this.ParentViewModel.InterProcessData.GetMinusToolTipConfiguration();
        var minusConfigData = new ToolTipConfigurationData();
        var xElementMinusConfig = XmlHelper.TryParseXElement(xmlMinusConfig, out var minusConfigElement) ? minusConfigElement : GetDefaultConfig(ToolTipConfigurationType.Minus);
        _ = minusConfigData.Load(xElementMinusConfig);
        this.MinusConfigurationViewModel = new ToolTipConfigurationViewModel(this, minusConfigData, ToolTipConfigurationType.Minus);

        // Retrieve last selected config type type.
        if (Enum.TryParse<ToolTipConfigurationType>(this.ParentViewModel.InterProcessData.GetCurrentToolTipConfigurationType(), out var type))
        {
            // If the saved type cannot be parsed, the field keeps its default enum value.
            this.currentToolTipConfigurationType = type;
        }
    }

    /// <summary>
    /// Gets the comma configuration view model.
    /// </summary>
    /// <value>
    /// The comma configuration view model.
    /// </value>
    public IToolTipConfigurationViewModel CommaConfigurationViewModel { get; }

    /// <summary>
    /// Gets the currently selected configuration view model.
    /// </summary>
    /// <value>
    /// The currently selected configuration view model.
    /// </value>
    public IToolTipConfigurationViewModel CurrentConfiguration =>
        this.CurrentConfigurationType switch
        {
            ToolTipConfigurationType.Dot => this.DotConfigurationViewModel,
            ToolTipConfigurationType.Comma => this.CommaConfigurationViewModel,
            ToolTipConfigurationType.Minus => this.MinusConfigurationViewModel,
            _ => null
        };

    /// <summary>
    /// Gets the configuration type setting, that shows the currently used tool tip.
    /// </summary>
    /// <value>
    /// The configuration type setting, that shows the currently used tool tip.
    /// </value>
    public ToolTipConfigurationType CurrentConfigurationType
    {
        get => this.currentToolTipConfigurationType;
        set
        {
            if (this.CurrentConfigurationType != value)
            {
                this.currentToolTipConfigurationType = value;
                // The new type is written to the shared settings before notification, so handlers
                // and other processes read the same value.
                this.ParentViewModel.InterProcessData.SetCurrentToolTipConfigurationType(value.ToString());
                this.OnAutoPropertyChanged();
                this.propertyChangeWeakEvent.FireEvent(this, SymbolViewToolTipOptionProperties.CurrentToolTipConfiguration);
            }
        }
    }

    /// <summary>
    /// Gets the dot configuration view model.
    /// </summary>
    /// <value>
    /// The dot configuration view model.
    /// </value>
    public IToolTipConfigurationViewModel DotConfigurationViewModel { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the presentation mode of the SymbolView is active.
    /// </summary>
    /// <value>
    /// A value indicating whether the presentation mode of the SymbolView is active.
    /// </value>
    public bool IsKnittingElementPreviewActive
    {
        get => this.isKnittingElementPreviewActive;
        set
        {
            if (this.IsKnittingElementPreviewActive != value)
            {
                this.isKnittingElementPreviewActive = value;
                this.OnAutoPropertyChanged();
                this.propertyChangeWeakEvent.FireEvent(this, SymbolViewToolTipOptionProperties.IsKnittingElementPreviewActive);
                // Each flag change is persisted straight away to the shared settings, unlike the
                // tooltip configurations, which are only written by SaveToInterProcessData.
                this.ParentViewModel.InterProcessData.SetLastSymbolViewKnittingElementPreviewStatus(value);
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the tooltip of the SymbolView is active.
    /// </summary>
    /// <value>
    /// A value indicating whether the tooltip of the SymbolView is active.
    /// </value>
    public bool IsSymbolViewToolTipActive
    {
        get => this.isSymbolViewToolTipActive;
        set
        {
            if (this.IsSymbolViewToolTipActive != value)
            {
                this.isSymbolViewToolTipActive = value;
                this.OnAutoPropertyChanged();
                this.propertyChangeWeakEvent.FireEvent(this, SymbolViewToolTipOptionProperties.IsSymbolViewToolTipActive);
                this.ParentViewModel.InterProcessData.SetLastSymbolViewToolTipStatus(value);
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the tooltip of symbolview is active for controldata data
    /// </summary>
    public bool IsSymbolViewControlDataToolTipActive
    {
        get => this.isSymbolViewControlDataToolTipActive;
        set
        {
            if (this.isSymbolViewControlDataToolTipActive != value)
            {
                this.isSymbolViewControlDataToolTipActive = value;
                this.OnAutoPropertyChanged();
                this.propertyChangeWeakEvent.FireEvent(this, SymbolViewToolTipOptionProperties.IsSymbolViewControlDataToolTipActive);
                this.ParentViewModel.InterProcessData.SetLastSymbolViewControlDataToolTipStatus(value);
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the tooltip for desl controldataview is active.
    /// </summary>
    public bool IsControlDataKnittingElementPreviewActive
    {
        get => this.isControlDataKnittingElementPreviewActive;
        set
        {
            if (this.isControlDataKnittingElementPreviewActive != value)
            {
                this.isControlDataKnittingElementPreviewActive = value;
                this.OnAutoPropertyChanged();
                this.propertyChangeWeakEvent.FireEvent(this, SymbolViewToolTipOptionProperties.IsControlDataKnittingElementPreviewActive);
                this.ParentViewModel.InterProcessData.SetLastSymbolViewControlDataKnittingElementPreviewStatus(value);
            }
        }
    }

    /// <summary>
    /// Gets the minus configuration view model.
    /// </summary>
    /// <value>
    /// The minus configuration view model.
    /// </value>
    public IToolTipConfigurationViewModel MinusConfigurationViewModel { get; }

    /// <summary>
    /// Gets the parent view model.
    /// </summary>
    /// <value>
    /// The parent view model.
    /// </value>
    public GeneralOptionViewModel ParentViewModel { get; }

    /// <summary>
    /// The design event of this design options viewmodel.
    /// </summary>
    public event EventHandler<SymbolViewToolTipOptionProperties> PropertyChangedEvent
    {
        add
        {
            this.propertyChangeWeakEvent.Add(value);
        }

        remove
        {
            this.propertyChangeWeakEvent.Remove(value);
        }
    }

    /// <summary>
    /// Saves the shown configuration instance to InterProcessData.
    /// </summary>
    public void SaveToInterProcessData()
    {
        // The casts assume the three view models were created in the constructor as
        // ToolTipConfigurationViewModel; each configuration is saved under its own key.
        var dotConfigurationXml = ((ToolTipConfigurationViewModel)this.DotConfigurationViewModel).ToolTipConfigurationData.Save();
        this.ParentViewModel.InterProcessData.SetDotToolTipConfiguration(dotConfigurationXml.ToString());

        var commaConfigurationXml = ((ToolTipConfigurationViewModel)this.CommaConfigurationViewModel).ToolTipConfigurationData.Save();
        this.ParentViewModel.InterProcessData.SetCommaToolTipConfiguration(commaConfigurationXml.ToString());

        var minusConfigurationXml = ((ToolTipConfigurationViewModel)this.MinusConfigurationViewModel).ToolTipConfigurationData.Save();
        this.ParentViewModel.InterProcessData.SetMinusToolTipConfiguration(minusConfigurationXml.ToString());
    }

    /// <summary>
    /// Loads the default configuration.
    /// </summary>
    /// <param name="toolTipConfigurationType">Type of the tool tip configuration.</param>
    public void LoadDefaultConfiguration(ToolTipConfigurationType toolTipConfigurationType)
    {
        // Only the first view model whose Type matches is reset, and a type that matches none
        // changes nothing.
        if (this.CommaConfigurationViewModel.Type == toolTipConfigurationType)
        {
            ((ToolTipConfigurationViewModel)this.CommaConfigurationViewModel).Reload(GetDefaultConfig(ToolTipConfigurationType.Comma));
        }
        else if (this.DotConfigurationViewModel.Type == toolTipConfigurationType)
        {
            ((ToolTipConfigurationViewModel)this.DotConfigurationViewModel).Reload(GetDefaultConfig(ToolTipConfigurationType.Dot));
        }
        else if (this.MinusConfigurationViewModel.Type == toolTipConfigurationType)
        {
            ((ToolTipConfigurationViewModel)this.MinusConfigurationViewModel).Reload(GetDefaultConfig(ToolTipConfigurationType.Minus));
        }
    }

    /// <summary>
    /// Loads the from IPD.
    /// </summary>
    public void LoadFromInterProcessData()
    {
        // Dot
        if (XmlHelper.TryParseXElement(this.ParentViewModel.InterProcessData.GetDotToolTipConfiguration(), out var xmlDot))
        {
            ((ToolTipConfigurationViewModel)this.DotConfigurationViewModel).Reload(xmlDot);
        }

        // Comma
        if (XmlHelper.TryParseXElement(this.ParentViewModel.InterProcessData.GetCommaToolTipConfiguration(), out var xmlComma))
        {
            ((ToolTipConfigurationViewModel)this.CommaConfigurationViewModel).Reload(xmlComma);
        }

        // Minus
        if (XmlHelper.TryParseXElement(this.ParentViewModel.InterProcessData.GetMinusToolTipConfiguration(), out var xmlMinus))
        {
            ((ToolTipConfigurationViewModel)this.MinusConfigurationViewModel).Reload(xmlMinus);
        }
    }

    /// <summary>
    /// Loads the embedded default XML for a tooltip type; it throws InvalidOperationException when
    /// no resource name contains the file name.
    /// </summary>
    private static XElement GetDefaultConfig(ToolTipConfigurationType type)
    {
        var xmlFileName = string.Empty;
        switch (type)
        {
            case ToolTipConfigurationType.Dot:
                xmlFileName = "DotConfig.xml";
                break;

            case ToolTipConfigurationType.Comma:
                xmlFileName = "CommaConfig.xml";
                break;

            case ToolTipConfigurationType.Minus:
                xmlFileName = "MinusConfig.xml";
                break;
        }

        // A resource is matched by substring, so the first name containing the file name is used;
        // a type with no case leaves the name empty, which matches the first resource.
        var resourceName = Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(name => name.Contains(xmlFileName));
        var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);

        if (stream is not null)
        {
            return XDocument.Load(stream).Root;
        }

        throw new InvalidOperationException("Required resource missing");
    }

    public void ChangeLanguage()
    {
        ((ToolTipConfigurationViewModel)this.CommaConfigurationViewModel).ChangeLanguage();
        ((ToolTipConfigurationViewModel)this.DotConfigurationViewModel).ChangeLanguage();
        ((ToolTipConfigurationViewModel)this.MinusConfigurationViewModel).ChangeLanguage();

        // Translation is raised after every child view model has switched language, so bindings
        // read the updated texts.
        this.OnPropertyChanged(() => this.Translation);
    }
}
