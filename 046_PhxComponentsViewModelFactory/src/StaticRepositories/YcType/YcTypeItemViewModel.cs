using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YcType;

/// <summary>
/// One list entry per yarn carrier type, with a translated label and an indicator icon.
/// </summary>
public class YcTypeItemViewModel : StaticRepositoryItem<Data.PatternData.Machine.YcType>, IYcTypeItemViewModel
{
    /// <summary>
    /// The value is stored first, because both setters switch on it.
    /// </summary>
    public YcTypeItemViewModel(Data.PatternData.Machine.YcType shapeInputUnit)
    {
        Value = shapeInputUnit;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    /// <summary>
    /// Maps each carrier type to its translation key. Some types share a key or use a key whose
    /// name differs from the enum member: NPlusMinus uses the "Normal2" key, Adn the inlay-thread
    /// key, SIT3000 the "InlayThreadQw" key, and AdnPlusMinus the same key as UPlusMinus, so those
    /// two show the same label.
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
        string languageTag;

        switch (Value)
        {
            case Data.PatternData.Machine.YcType.A:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeAutomatic";
                break;
            case Data.PatternData.Machine.YcType.N:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeNormal";
                break;
            case Data.PatternData.Machine.YcType.I1:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeIntarsia1";
                break;
            case Data.PatternData.Machine.YcType.I2:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeIntarsia2";
                break;
            case Data.PatternData.Machine.YcType.B:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypePlatingDoubleArms";
                break;
            case Data.PatternData.Machine.YcType.P:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypePlatingDoubleEylet";
                break;
            case Data.PatternData.Machine.YcType.UPlusMinus:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeUPlusMinus";
                break;
            case Data.PatternData.Machine.YcType.NPlusMinus:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeNormal2";
                break;
            case Data.PatternData.Machine.YcType.Autarkic:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeAutarkic";
                break;
            case Data.PatternData.Machine.YcType.Adn:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeInlayThread";
                break;
            case Data.PatternData.Machine.YcType.PlatingRadialLarge:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypePlatingRadialLarge";
                break;
            case Data.PatternData.Machine.YcType.IntarsiaRadial:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeIntarsiaRadial";
                break;
            case Data.PatternData.Machine.YcType.NormalRadial:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeNormalRadial";
                break;
            case Data.PatternData.Machine.YcType.NormalRadialWithRIFX:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeNormalRadialWithRIFX";
                break;
            case Data.PatternData.Machine.YcType.PlatingRadialSmall:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypePlatingRadialSmall";
                break;
            case Data.PatternData.Machine.YcType.PlatingRadialWithRIFX:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypePlatingRadialWithRIFX";
                break;
            case Data.PatternData.Machine.YcType.AutarcTypT:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeAutarcTypT";
                break;
            case Data.PatternData.Machine.YcType.SIT3000:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeInlayThreadQw";
                break;
            // The Qt keys have no dialog prefix, unlike the other carrier keys.
            case Data.PatternData.Machine.YcType.Qt1:
                languageTag = "InlayThreadQt1";
                break;
            case Data.PatternData.Machine.YcType.Qt2:
                languageTag = "InlayThreadQt2";
                break;
            case Data.PatternData.Machine.YcType.Qt3:
                languageTag = "InlayThreadQt3";
                break;
            case Data.PatternData.Machine.YcType.AdnPlusMinus:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeUPlusMinus";
                break;
            // A type not listed above uses its enum name as the translation key, so a new enum
            // member still gets a lookup without editing this switch.
            default:
                languageTag = Value.ToString();
                break;
        }

        // The null-forgiving operator only silences the compiler's nullable warning; it performs
        // no check at run time.
        DisplayText = Translation[languageTag].ToString()!;
    }

    /// <summary>
    /// Chooses the indicator icon per carrier type. Several types share an icon: I1, I2 and
    /// IntarsiaRadial use the intarsia icon, N and NormalRadial the normal icon, UPlusMinus and
    /// AdnPlusMinus the U-type icon, and the plating radial, RIFX and AutarcTypT types the
    /// placeholder icon.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
        switch (Value)
        {
            case Data.PatternData.Machine.YcType.A:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierAutomatic16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.N:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierNormal16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.I1:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierIntarsia16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.I2:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierIntarsia16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.B:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierDoubleBow16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.P:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierDoubleEyed16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.UPlusMinus:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierTypeU16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.NPlusMinus:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierNormal2PlusMinus16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.Autarkic:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierAutarc16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.NormalRadial:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierNormal16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.IntarsiaRadial:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierIntarsia16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.PlatingRadialLarge:
                IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.NormalRadialWithRIFX:
                IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.PlatingRadialSmall:
                IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.PlatingRadialWithRIFX:
                IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.AutarcTypT:
                IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.Adn:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierInlay16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.SIT3000:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierQw16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.AdnPlusMinus:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierTypeU16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            // The Qt icons are named by literal keys rather than through the resource provider;
            // the white variant is built from them the same way as for the other types.
            case Data.PatternData.Machine.YcType.Qt1:
                IndicatorIconResource = "YcQt1";
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.Qt2:
                IndicatorIconResource = "YcQt2";
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.Qt3:
                IndicatorIconResource = "YcQt3";
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            // Types without an icon get the placeholder icon only; IndicatorWhiteIconResource is
            // not set on this path.
            default:
                IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
                break;
        }
    }
}
