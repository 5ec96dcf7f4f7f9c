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
    /// Maps each carrier type to its translation key (the cases name the other version's short
    /// type names by the member whose key they show; its radial and AdnPlusMinus types are not
    /// here).
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
        string languageTag;

        switch (Value)
        {
            case Data.PatternData.Machine.YcType.Automatic:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeAutomatic";
                break;
            case Data.PatternData.Machine.YcType.Normal:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeNormal";
                break;
            case Data.PatternData.Machine.YcType.Intarsia1:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeIntarsia1";
                break;
            case Data.PatternData.Machine.YcType.Intarsia2:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeIntarsia2";
                break;
            case Data.PatternData.Machine.YcType.PlatingDoubleArms:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypePlatingDoubleArms";
                break;
            case Data.PatternData.Machine.YcType.PlatingDoubleEylet:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypePlatingDoubleEylet";
                break;
            case Data.PatternData.Machine.YcType.UPlusMinus:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeUPlusMinus";
                break;
            case Data.PatternData.Machine.YcType.Normal2:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeNormal2";
                break;
            case Data.PatternData.Machine.YcType.Autarkic:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeAutarkic";
                break;
            case Data.PatternData.Machine.YcType.InlayThread:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeInlayThread";
                break;
            // case Data.PatternData.Machine.YcType.PlatingRadialLarge: (other version)
            //     languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypePlatingRadialLarge";
            //     break;
            // case Data.PatternData.Machine.YcType.IntarsiaRadial: (other version)
            //     languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeIntarsiaRadial";
            //     break;
            // case Data.PatternData.Machine.YcType.NormalRadial: (other version)
            //     languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeNormalRadial";
            //     break;
            // case Data.PatternData.Machine.YcType.NormalRadialWithRIFX: (other version)
            //     languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeNormalRadialWithRIFX";
            //     break;
            // case Data.PatternData.Machine.YcType.PlatingRadialSmall: (other version)
            //     languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypePlatingRadialSmall";
            //     break;
            // case Data.PatternData.Machine.YcType.PlatingRadialWithRIFX: (other version)
            //     languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypePlatingRadialWithRIFX";
            //     break;
            case Data.PatternData.Machine.YcType.AutarcTypT:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeAutarcTypT";
                break;
            case Data.PatternData.Machine.YcType.InlayThreadQw:
                languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeInlayThreadQw";
                break;
            // The Qt keys have no dialog prefix, unlike the other carrier keys.
            case Data.PatternData.Machine.YcType.InlayThreadQt1:
                languageTag = "InlayThreadQt1";
                break;
            case Data.PatternData.Machine.YcType.InlayThreadQt2:
                languageTag = "InlayThreadQt2";
                break;
            case Data.PatternData.Machine.YcType.InlayThreadQt3:
                languageTag = "InlayThreadQt3";
                break;
            // case Data.PatternData.Machine.YcType.AdnPlusMinus: (other version)
            //     languageTag = "YarnCarrierDialog_ComboBox_YarnCarrierTypeUPlusMinus";
            //     break;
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
    /// Chooses the indicator icon per carrier type. Several types share an icon: Intarsia1 and
    /// Intarsia2 use the intarsia icon, and AutarcTypT the placeholder icon.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
        switch (Value)
        {
            case Data.PatternData.Machine.YcType.Automatic:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierAutomatic16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.Normal:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierNormal16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.Intarsia1:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierIntarsia16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.Intarsia2:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierIntarsia16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.PlatingDoubleArms:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierDoubleBow16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.PlatingDoubleEylet:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierDoubleEyed16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.UPlusMinus:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierTypeU16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.Normal2:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierNormal2PlusMinus16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.Autarkic:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierAutarc16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            // case Data.PatternData.Machine.YcType.NormalRadial: (other version)
            //     IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierNormal16;
            //     IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
            //     break;
            // case Data.PatternData.Machine.YcType.IntarsiaRadial: (other version)
            //     IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierIntarsia16;
            //     IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
            //     break;
            // case Data.PatternData.Machine.YcType.PlatingRadialLarge: (other version)
            //     IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
            //     IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
            //     break;
            // case Data.PatternData.Machine.YcType.NormalRadialWithRIFX: (other version)
            //     IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
            //     IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
            //     break;
            // case Data.PatternData.Machine.YcType.PlatingRadialSmall: (other version)
            //     IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
            //     IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
            //     break;
            // case Data.PatternData.Machine.YcType.PlatingRadialWithRIFX: (other version)
            //     IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
            //     IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
            //     break;
            case Data.PatternData.Machine.YcType.AutarcTypT:
                IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.InlayThread:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierInlay16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.InlayThreadQw:
                IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierQw16;
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            // case Data.PatternData.Machine.YcType.AdnPlusMinus: (other version)
            //     IndicatorIconResource = Application.PhxBaseResourceProvider.YarnCarrierTypeU16;
            //     IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
            //     break;
            // The Qt icons are named by literal keys rather than through the resource provider;
            // the white variant is built from them the same way as for the other types.
            case Data.PatternData.Machine.YcType.InlayThreadQt1:
                IndicatorIconResource = "YcQt1";
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.InlayThreadQt2:
                IndicatorIconResource = "YcQt2";
                IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
                break;
            case Data.PatternData.Machine.YcType.InlayThreadQt3:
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
