internal partial class Module1
{
	/// <summary>
	/// Packs four bytes into one int as alpha, red, green and blue from high byte to low, i.e.
	/// a&lt;&lt;24 | r&lt;&lt;16 | g&lt;&lt;8 | b. Under the default unchecked arithmetic, an alpha
	/// above 127 wraps into a negative int, e.g. a=255 with r=g=b=0 gives -16777216.
	/// </summary>
	internal static int PackArgb(byte a, byte r, byte g, byte b)
	{
		return ((a * 256 + r) * 256 + g) * 256 + b;
	}

	/// <summary>
	/// Only the empty string skips the save. FileMode.Create overwrites any existing file, and the
	/// image is written as a single-frame PNG.
	/// </summary>
	internal static void SaveImage(string filename, System.Windows.Media.Imaging.BitmapSource image5)
	{
		if (filename != string.Empty)
		{
			System.IO.FileStream fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Create);
			System.Windows.Media.Imaging.PngBitmapEncoder pngBitmapEncoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
			pngBitmapEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(image5));
			pngBitmapEncoder.Save(fileStream);
			fileStream.Close();
		}
	}

	internal static ElementInsertFlags AndInsertFlags(ElementInsertFlags lhs, ElementInsertFlags rhs)
	{
		return lhs & rhs;
	}

	/// <summary>
	/// Each Get...Items helper reinterprets the start of the native cache struct as a pointer and
	/// returns the array-of-pointers value stored there, so the struct's first field must hold that
	/// pointer.
	/// </summary>
	internal unsafe static int** GetBackgroundColorItems(CBackgroundColorCache* a)
	{
		return *(int***)a;
	}

	internal unsafe static bool** GetFormOutsideItems(CFormOutsideCache* a)
	{
		return *(bool***)a;
	}

	internal unsafe static StructureShadingItem** GetStructureShadingItems(CStructureShadingCache* a)
	{
		return *(StructureShadingItem***)a;
	}

	/// <summary>
	/// The arithmetic shift keeps the sign, so this returns the full upper 32 bits of x as a signed
	/// int.
	/// </summary>
	internal static int HighWord(long x)
	{
		return (int)(x >> 32);
	}

	internal unsafe static long** GetAllocationItems(CAllocationCache* a)
	{
		return *(long***)a;
	}

	internal unsafe static BorderFlags** GetModuleBorderItems(CModuleBorderCache* a)
	{
		return *(BorderFlags***)a;
	}

	internal unsafe static CSMNeedleTransparency** GetTransparencyItems(CTransparencyCache* a)
	{
		return *(CSMNeedleTransparency***)a;
	}

	internal unsafe static long** GetWarpRotationItems(CWarpRotationCache* a)
	{
		return *(long***)a;
	}

	internal static bool IsDarkColor(int a)
	{
		// Weighs the channels as 2R + 5G + B and ignores alpha. The sum ranges from 0 to 2040, so
		// 1024 splits it near the middle. A gray of 128 in every channel gives 1024 and is not
		// dark, while 127 gives 1016 and is dark.
		bool result = ((a >> 16 & 0xFF) * 2 + (a >> 8 & 0xFF) * 5 + (a & 0xFF) < 1024) ? true : false;
		return result;
	}

	/// <summary>
	/// The right shift is arithmetic, but masking with 0xFF keeps only one channel, so negative
	/// ARGB values still give 0..255.
	/// </summary>
	internal static int ArgbRed(int argb)
	{
		return argb >> 16 & 0xFF;
	}

	internal static int ArgbGreen(int argb)
	{
		return argb >> 8 & 0xFF;
	}

	internal static int ArgbBlue(int argb)
	{
		return argb & 0xFF;
	}

	/// <summary>
	/// Reads the first 4 bytes of the native state as an int.
	/// </summary>
	internal unsafe static int GetNativeStateValue(CNativeState* a)
	{
		return *(int*)a;
	}

	internal unsafe static ControlDataValue** GetColumnDataItems(CColumnDataCache* a)
	{
		return *(ControlDataValue***)a;
	}

	internal unsafe static byte** GetGridBorderItems(CGridBorderCache* a)
	{
		return *(byte***)a;
	}

	internal unsafe static int** GetRowDataDependendColorItems(CRowDataDependendColorCache* a)
	{
		return *(int***)a;
	}

	internal unsafe static int** GetSecondStitchLengthItems(CSecondStitchLengthCache* a)
	{
		return *(int***)a;
	}

	internal unsafe static CSMSelectionKindAdvanced** GetSelectionItems(CSelectionCache* a)
	{
		return *(CSMSelectionKindAdvanced***)a;
	}

	internal unsafe static long** GetFormSymbolItems(CFormSymbolCache* a)
	{
		return *(long***)a;
	}

	internal unsafe static long** GetRasterFormSymbolItems(CRasterFormSymbolCache* a)
	{
		return *(long***)a;
	}

	internal static uint RgbToArgb(byte r, byte g, byte b)
	{
		// The uint subtraction of 2^24 wraps around and has the same effect as adding 0xFF000000,
		// which gives an opaque pixel. For example, r=g=b=0 gives 0 - 16777216, which wraps to
		// 0xFF000000.
		return ((uint)r << 16) + ((uint)g << 8) + b - 16777216u;
	}

	internal unsafe static long** GetSymbolItems(CSymbolCache* a)
	{
		return *(long***)a;
	}

	/// <summary>
	/// This keeps only the lowest 16 bits, while HighWord returns 32 bits, so together they do not
	/// cover all of x.
	/// </summary>
	internal static ushort LowWord(long x)
	{
		return (ushort)x;
	}

	/// <summary>
	/// Every int converts to double exactly, so no rounding takes place.
	/// </summary>
	internal static double RoundToDouble(int _Left)
	{
		return (double)_Left;
	}

	internal static TransferLine CombineTransferLines(TransferLine a, TransferLine b)
	{
		// Bitwise OR, so the result carries the flags set in either argument.
		return a | b;
	}

	/// <summary>
	/// This uses the same packing as PackArgb but takes ints, so inputs outside 0..255 carry into
	/// the next channel. For example, g=256 adds 1 to red and leaves green at 0.
	/// </summary>
	internal static int PackArgbValue(int a, int r, int g, int b)
	{
		return ((a * 256 + r) * 256 + g) * 256 + b;
	}
}
