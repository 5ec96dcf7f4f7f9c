/*
 * Carries a flat set of export values as properties on a BindingBase subclass: needle and row
 * counts, Dpi, Cm and pixel sizes, selection bounds, map flags, format, size option, source,
 * stitch density settings and file names. Unlike ExportSettings, every setter stores its value and
 * calls OnAutoPropertyChanged with no equality check, raises no other event and changes no other
 * property. Setting a property to its current value therefore still notifies, and no two
 * properties are kept consistent with each other. The class declares no methods, so callers fill
 * it one property at a time.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types
{
	/// <summary>
	/// Has no event and no reentrancy flag, so writing several size properties in a row gives one
	/// notification per write and nothing recomputes the others.
	/// </summary>
	public class ExportValuesCpp : BindingBase
	{

		/// <summary>
		/// The counts are floats, matching ExportSettings.NumberOfNeedles and NumberOfRows, while
		/// the selection bounds below are ints.
		/// </summary>
		public float NumOfNeedles
		{
			get { return numOfNeedles; }
			set
			{
				numOfNeedles = value;
				OnAutoPropertyChanged();
			}
		}

		public float NumOfRows
		{
			get { return numOfRows; }
			set
			{
				numOfRows = value;
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// Stored as given; zero or a negative Dpi is accepted, and no pixel or Cm value is
		/// recomputed from it.
		/// </summary>
		public float Dpi
		{
			get{ return dpi; }
			set
			{
				dpi = value;
				OnAutoPropertyChanged();
			}
		}

		public float HeightInCm
		{
			get { return heightInCm; }
			set
			{
				heightInCm = value;
				OnAutoPropertyChanged();
			}
		}


		public float WidthInCm
		{
			get { return widthInCm; }
			set
			{
				widthInCm = value;
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// Pixel height and width are independent here: changing one never touches the other,
		/// whatever KeepAspectRatio holds.
		/// </summary>
		public float HeightInPixel
		{
			get { return heightInPixel; }
			set
			{
				heightInPixel = value;
				OnAutoPropertyChanged();
			}
		}

		public float WidthInPixel
		{
			get { return widthInPixel; }
			set
			{
				widthInPixel = value;
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// Accepted without a range check.
		/// </summary>
		public int JpegOptionQuality
		{
			get { return jpegOptionQuality; }
			set
			{
				jpegOptionQuality = value;
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// Selection bounds are not ordered against each other, so Min may exceed Max.
		/// </summary>
		public int SelectionMinNeedle
		{
			get { return selectionMinNeedle; }
			set
			{
				selectionMinNeedle = value;
				OnAutoPropertyChanged();
			}
		}

		public int SelectionMaxNeedle
		{
			get { return selectionMaxNeedle; }
			set
			{
				selectionMaxNeedle = value;
				OnAutoPropertyChanged();
			}
		}

		public int SelectionMinRow
		{
			get { return selectionMinRow; }
			set
			{
				selectionMinRow = value; 
				OnAutoPropertyChanged();
			}
		}

		public int SelectionMaxRow
		{
			get { return selectionMaxRow; }
			set
			{
				selectionMaxRow = value;
				OnAutoPropertyChanged();
			}
		}

		public bool KeepAspectRatio
		{
			get { return keepAspectRatio; }
			set
			{
				keepAspectRatio = value;
				OnAutoPropertyChanged();
			}
		}
		/// <summary>
		/// A plain stored flag; nothing in this class sets it from the size values.
		/// </summary>
		public bool IsImageToLarge
		{
			get { return isImageToLarge; }
			set
			{
				isImageToLarge = value;
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// Eight map flags follow, four per side; each is independent, and setting one never
		/// changes another.
		/// </summary>
		public bool ExportFrontsideBaseMap
		{
			get { return exportFrontsideBaseMap; }
			set
			{
				exportFrontsideBaseMap = value;
				OnAutoPropertyChanged();
			}
		}
		public bool ExportFrontsideAlphaMap
		{
			get { return exportFrontsideAlphaMap; }
			set
			{
				exportFrontsideAlphaMap = value;
				OnAutoPropertyChanged();
			}
		}

		public bool ExportFrontsideNormalMap
		{
			get { return exportFrontsideNormalMap; }
			set
			{
				exportFrontsideNormalMap = value;
				OnAutoPropertyChanged();
			}
		}

		public bool ExportFrontsideDisplacementMap
		{
			get { return exportFrontsideDisplacementMap; }
			set
			{
				exportFrontsideDisplacementMap = value;
				OnAutoPropertyChanged();
			}
		}

		public bool ExportBacksideBaseMap
		{
			get { return exportBacksideBaseMap; }
			set
			{
				exportBacksideBaseMap = value;
				OnAutoPropertyChanged();
			}
		}

		public bool ExportBacksideAlphaMap
		{
			get { return exportBacksideAlphaMap; }
			set
			{
				exportBacksideAlphaMap = value;
				OnAutoPropertyChanged();
			}
		}

		public bool ExportBacksideNormalMap
		{
			get { return exportBacksideNormalMap; }
			set
			{
				exportBacksideNormalMap = value;
				OnAutoPropertyChanged();
			}
		}

		public bool ExportBacksideDisplacementMap
		{
			get { return exportBacksideDisplacementMap; }
			set
			{
				exportBacksideDisplacementMap = value;
				OnAutoPropertyChanged();
			}
		}
		/// <summary>
		/// The only PNG option this class holds.
		/// </summary>
		public bool PngOptionWithAlpha
		{
			get { return pngOptionWithAlpha; }
			set
			{
				pngOptionWithAlpha = value;
				OnAutoPropertyChanged();
			}
		}


		/// <summary>
		/// Notification comes only when this setter runs, so changes made inside the held
		/// StitchDensitySettingsCpp value are not reported by ExportValuesCpp.
		/// </summary>
		public StitchDensitySettingsCpp StitchDensitySettings
		{
			get { return stitchDensitySettings; }
			set
			{
				stitchDensitySettings = value;
				OnAutoPropertyChanged();
			}
		}
		


		/// <summary>
		/// Stored as given; no event like ExportSettings.FileFormatChanged is raised.
		/// </summary>
		public ExportFileFormatCpp FileFormat
		{
			get { return fileFormat; }
			set
			{
				fileFormat = value;
				OnAutoPropertyChanged();
			}
		}
		


		public ExportSizeOptionCpp SizeOption
		{
			get { return sizeOption; }
			set
			{
				sizeOption = value;
				OnAutoPropertyChanged();
			}
		}
		


		/// <summary>
		/// Setting Source gives only the property notification, unlike ExportSettings.Source, which
		/// also raises Changed with SourceChange.
		/// </summary>
		public ExportSourceCpp Source
		{
			get { return source; }
			set
			{
				source = value;
				OnAutoPropertyChanged();
			}
		}



		/// <summary>
		/// File-name properties accept null or any string and notify on every assignment, even an
		/// equal one.
		/// </summary>
		public string FrontsideImageFileName
		{
			get { return frontsideImageFileName; }
			set
			{
				frontsideImageFileName = value;
				OnAutoPropertyChanged();
			}
		}
		public string FrontsideNormalMapFileName
		{
			get { return frontsideNormalMapFileName; }
			set
			{
				frontsideNormalMapFileName = value;
				OnAutoPropertyChanged();
			}
		}

		public string FrontsideAlphaMapFileName
		{
			get { return frontsideAlphaMapFileName; }
			set
			{
				frontsideAlphaMapFileName = value;
				OnAutoPropertyChanged();
			}
		}

		public string FrontsideDisplacementMapFileName
		{
			get { return frontsideDisplacementMapFileName; }
			set
			{
				frontsideDisplacementMapFileName = value;
				OnAutoPropertyChanged();
			}
		}

		public string BacksideImageFileName
		{
			get { return backsideImageFileName; }
			set
			{
				backsideImageFileName = value;
				OnAutoPropertyChanged();
			}
		}
		public string BacksideNormalMapFileName
		{
			get { return backsideNormalMapFileName; }
			set
			{
				backsideNormalMapFileName = value;
				OnAutoPropertyChanged();
			}
		}

		public string BacksideAlphaMapFileName
		{
			get { return backsideAlphaMapFileName; }
			set
			{
				backsideAlphaMapFileName = value;
				OnAutoPropertyChanged();
			}
		}

		public string BacksideDisplacementMapFileName
		{
			get { return backsideDisplacementMapFileName; }
			set
			{
				backsideDisplacementMapFileName = value;
				OnAutoPropertyChanged();
			}
		}

		#region fields
		private float numOfNeedles;
		private float numOfRows;
		private float dpi;
		private float heightInCm;
		private float widthInCm;
		private float heightInPixel;
		private float widthInPixel;
		private int jpegOptionQuality;
		private int selectionMinNeedle;
		private int selectionMaxNeedle;
		private int selectionMinRow;
		private int selectionMaxRow;


		private bool keepAspectRatio;
		private bool isImageToLarge;
		private bool exportFrontsideBaseMap;
		private bool exportFrontsideAlphaMap;
		private bool exportFrontsideNormalMap;
		private bool exportFrontsideDisplacementMap;
		private bool exportBacksideBaseMap;
		private bool exportBacksideAlphaMap;
		private bool exportBacksideNormalMap;
		private bool exportBacksideDisplacementMap;
		private bool pngOptionWithAlpha;
		private StitchDensitySettingsCpp stitchDensitySettings;
		private ExportFileFormatCpp fileFormat;
		private ExportSizeOptionCpp sizeOption;
		private ExportSourceCpp source;

		private string frontsideImageFileName;
		private string frontsideNormalMapFileName;
		private string frontsideAlphaMapFileName;
		private string frontsideDisplacementMapFileName;
		private string backsideImageFileName;
		private string backsideNormalMapFileName;
		private string backsideAlphaMapFileName;
		private string backsideDisplacementMapFileName;
		#endregion
	}
}
