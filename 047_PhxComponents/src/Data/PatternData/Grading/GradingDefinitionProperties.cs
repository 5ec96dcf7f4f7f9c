/*
 * Names the IGradingDefinition members its Changed event reports; images appear only through their
 * AsData byte forms.
 */
namespace Phx.Components.Data.PatternData.Grading;

public enum GradingDefinitionProperties
{
    DeliverDate,
    KnittingTechnology,
    GaugeId,
    Season,
    StyleNumber,
    CustomerNumber,
    Customer,
    ArticleDescription,
    Retailer,
    Technician,
    LinkingGauge,
    LinkingMaterial,
    Comment,
    Image1AsData,
    Image2AsData,
    ImageCompanyLogoAsData,
    CustomerFields,
}
