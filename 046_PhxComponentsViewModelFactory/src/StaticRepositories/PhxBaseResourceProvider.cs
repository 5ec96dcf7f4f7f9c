namespace Phx.Components.ViewModelFactory.StaticRepositories.Application;

/// <summary>
/// The icon resource keys of the static repository items (yarn carrier types, yarn feeding
/// directions, weft yarn flags, Ypi instruction kinds); each constant is its own key (the items add
/// "_White" for the white variant).
/// </summary>
public static class PhxBaseResourceProvider
{
    public const string DeleteFlag8 = "DeleteFlag8";

    public const string Dummy16 = "Dummy16";

    public const string KnitOutToLeft16 = "KnitOutToLeft16";

    public const string KnitOutToRight16 = "KnitOutToRight16";

    public const string YarnCarrierAutarc16 = "YarnCarrierAutarc16";

    public const string YarnCarrierAutomatic16 = "YarnCarrierAutomatic16";

    public const string YarnCarrierDoubleBow16 = "YarnCarrierDoubleBow16";

    public const string YarnCarrierDoubleEyed16 = "YarnCarrierDoubleEyed16";

    public const string YarnCarrierInlay16 = "YarnCarrierInlay16";

    public const string YarnCarrierIntarsia16 = "YarnCarrierIntarsia16";

    public const string YarnCarrierNormal16 = "YarnCarrierNormal16";

    public const string YarnCarrierNormal2PlusMinus16 = "YarnCarrierNormal2PlusMinus16";

    public const string YarnCarrierQw16 = "YarnCarrierQw16";

    public const string YarnCarrierTypeU16 = "YarnCarrierTypeU16";
}
