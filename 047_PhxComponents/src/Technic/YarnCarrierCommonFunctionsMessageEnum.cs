namespace Phx.Components.Technic
{
	/// <summary>
	/// Message codes for the yarn carrier functions. Zero means no error, and KeNotInDb is 100.
	/// </summary>
	public enum YarnCarrierCommonFunctionsMessageEnum
	{
		YCF_NoError   = 0,
		YCF_KeNotInDb = 100,
	}
}
