/*
 * Declares the descriptive record of a grading: delivery date, knitting technology, a byte gauge
 * id, non-null text fields, three images and a list of named customer fields. Its Changed event is
 * typed by GradingDefinitionProperties, whose members name these properties. CopyTo writes the
 * record onto another instance.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;

#endregion

namespace Phx.Components.Data.PatternData.Grading;

public interface IGradingDefinition : IDataContractRef
{
    event EventHandler<EventArgs<GradingDefinitionProperties>> Changed;


    DateTime DeliverDate { get; set; }
    KnittingTechnology KnittingTechnology { get; set; }

    byte GaugeId { get; set; }

    [NotNull]
    string Season { get; set; }
    [NotNull]
    string StyleNumber { get; set; }
    [NotNull]
    string CustomerNumber { get; set; }
    [NotNull]
    string Customer { get; set; }
    [NotNull]
    string ArticleDescription { get; set; }
    [NotNull]
    string Retailer { get; set; }
    [NotNull]
    string Technician { get; set; }
    [NotNull]
    string LinkingGauge { get; set; }
    [NotNull]
    string LinkingMaterial { get; set; }

    [NotNull]
    string Comment { get; set; }

    /// <summary>
    /// Each image is offered three ways: a settable Bitmap, settable raw bytes and a read-only
    /// BitmapSource. The change enum names only the byte form.
    /// </summary>
    [CanBeNull]
    Bitmap? Image1 { get;  set; }
    [CanBeNull]
    byte[]? Image1AsData { get; set; }
    [CanBeNull]
    BitmapSource? ImageSource1 { get; }

    [CanBeNull]
    Bitmap? Image2 { get;  set; }
    [CanBeNull]
    byte[]? Image2AsData { get; set; }
    [CanBeNull]
    BitmapSource? ImageSource2 { get; }

    /// <summary>Gets or sets the image.</summary>
    [CanBeNull]
    Bitmap? ImageCompanyLogo { get;  set; }

    [CanBeNull]
    byte[]? ImageCompanyLogoAsData { get; set; }
    [CanBeNull]
    BitmapSource? ImageCompanyLogoSource { get; }

    /// <summary>
    /// A read-only array of name and value pairs, changed through the three methods below, each
    /// returning a bool.
    /// </summary>
    [NotNull]
    (string FieldName, string FieldValue)[] CustomerFields { get; }

    bool SetCustomerField([NotNull] string fieldName, [NotNull] string value);
    bool RemoveCustomerField([NotNull] string fieldName);
    bool RenameCustomerField([NotNull] string oldFieldName, [NotNull] string newFieldName);

    void CopyTo(IGradingDefinition targetGradingDefinition);
}
