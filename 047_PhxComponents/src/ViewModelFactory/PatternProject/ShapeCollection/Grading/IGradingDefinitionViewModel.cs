/*
 * Declares the editable header of a grading: article, customer, season, gauge, technology, linking
 * and technician fields, and a delivery date. It also holds two images, a company logo, and
 * customer fields in a read-only observable collection that the add, rename and delete ribbon
 * commands edit. Images are set as Bitmap and read as ImageSource for WPF binding. The logo is
 * also available as bytes and as a BitmapSource, all three annotated CanBeNull.
 */
using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;

public interface IGradingDefinitionViewModel : IRepositoryBindingBase
{
    event EventHandler<EventArgs<GradingDefinitionProperties>> ItemChanged;

    ReadOnlyObservableCollection<ICustomerFieldItemViewModel> CustomerFields { get; }

    IGradingDefinition GradingDefinitionData { get; }

    Validator NameValidation { get; }

    /// <summary>
    /// A settable List, so the caller hands in a list instance rather than a copy made by this
    /// interface.
    /// </summary>
    List<string> AlreadyUsedNames { get; set; }

    Bitmap Image1 { get; set; }

    Bitmap Image2 { get; set; }

    ImageSource ImageSource1 { get; }

    ImageSource ImageSource2 { get; }

    string ArticleDescription { get; set; }

    string Comment { get; set; }

    string Customer { get; set; }

    string CustomerNumber { get; set; }

    DateTime DeliverDate { get; set; }

    byte GaugeId { get; set; }

    KnittingTechnology KnittingTechnology { get; set; }

    string LinkingGauge { get; set; }

    string LinkingMaterial { get; set; }

    string Retailer { get; set; }

    string Season { get; set; }

    string StyleNumber { get; set; }

    string Technician { get; set; }

    /// <summary>
    /// The logo browse and clear commands are plain ActionCommand, unlike the ribbon commands that
    /// follow.
    /// </summary>
    ActionCommand CompanyLogoBrowseCommand { get; }

    ActionCommand CompanyLogoClearCommand { get; }

    ActionRibbonCommand AddItemCommand { get; }

    /// <summary>
    /// Rename and delete take the customer field item as command parameter, while add takes none.
    /// </summary>
    ActionRibbonCommand<ICustomerFieldItemViewModel> RenameItemCommand { get; }

    ActionRibbonCommand<ICustomerFieldItemViewModel> DeleteItemCommand { get; }

    [CanBeNull]
    Bitmap ImageCompanyLogo { get; set; }

    [CanBeNull]
    byte[] ImageCompanyLogoAsData { get; set; }

    [CanBeNull]
    System.Windows.Media.Imaging.BitmapSource ImageCompanyLogoSource { get; }
}
