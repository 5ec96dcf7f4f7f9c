/*
 * Keeps export options as properties on a BindingBase subclass: selection bounds, file format with
 * its PNG and JPEG options, the front and back map flags, U3M flags, size values and file names.
 * Each setter first compares with the stored value and returns without doing anything when they
 * match; otherwise it stores the value and calls OnAutoPropertyChanged. Some size-related setters
 * also raise Changed with a SizeAdjustmentCpp value chosen by that setter, and FileFormat raises
 * FileFormatChanged. This class computes no sizes itself, and a reentrancy flag stops Changed from
 * being raised again while its handlers write sizes back.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types
{
	public class ExportSettings : BindingBase
	{
		/// <summary>
		/// Selection bounds are stored as given; no check ties each Min value to its Max, so a
		/// caller can set Min above Max and must keep them ordered itself.
		/// </summary>
		public int SelectionMinNeedle
		{
			get { return selectionMinNeedle; }
			set
			{
				if (SelectionMinNeedle != value)
				{
					selectionMinNeedle = value;
					OnAutoPropertyChanged();
				}
			}
		}
		public int SelectionMaxNeedle
		{
			get { return selectionMaxNeedle; }
			set
			{
				if (SelectionMaxNeedle != value)
				{
					selectionMaxNeedle = value;
					OnAutoPropertyChanged();
				}
			}
		}
		public int SelectionMinRow
		{
			get { return selectionMinRow; }
			set
			{
				if (SelectionMinRow != value)
				{
					selectionMinRow = value;
					OnAutoPropertyChanged();
				}
			}
		}
		public int SelectionMaxRow
		{
			get { return selectionMaxRow; }
			set
			{
				if (SelectionMaxRow != value)
				{
					selectionMaxRow = value;
					OnAutoPropertyChanged();
				}
			}
		}


		#region exportFileFormat

		/// <summary>
		/// Handlers are kept in the changeEvent UiWeakEvent rather than a delegate field; it is
		/// raised only through FireChangeEvent, whose EventArgs carries the SizeAdjustmentCpp
		/// picked by the setter that changed.
		/// </summary>
		public event EventHandler<EventArgs<SizeAdjustmentCpp>> Changed
		{
			add
			{
				changeEvent.Add(value);
			}
			remove
			{
				changeEvent.Remove(value);
			}
		}
		/// <summary>
		/// Raised with EventArgs.Empty, and only from the FileFormat setter, so subscribers read
		/// the new format from FileFormat itself.
		/// </summary>
		public event EventHandler<EventArgs> FileFormatChanged
		{
			add
			{
				changeEventFileFormat.Add(value);
			}
			remove
			{
				changeEventFileFormat.Remove(value);
			}
		}

		public ExportFileFormatCpp FileFormat
		{
			get { return fileFormat; }
			set
			{
				// FileFormatChanged is raised after the field is stored and before
				// OnAutoPropertyChanged, so its handlers already read the new format while
				// property-change listeners have not yet been told.
				if (FileFormat != value)
				{
					fileFormat = value;
					FireFileFormatChangeEvent();
					OnAutoPropertyChanged();
				}
			}
		}


		public bool PngOptionWithAlpha
		{
			get { return pngOptionWithAlpha; }
			set
			{
				if (PngOptionWithAlpha != value)
				{
					pngOptionWithAlpha = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool PngOptionCompress
		{
			get { return pngOptionCompress; }
			set
			{
				if (PngOptionCompress != value)
				{
					pngOptionCompress = value;
					OnAutoPropertyChanged();
				}
			}
		}
		/// <summary>
		/// Stored without a range check; any int is accepted.
		/// </summary>
		public int JpegOptionQuality
		{
			get { return jpegOptionQuality; }
			set
			{
				if (JpegOptionQuality != value)
				{
					jpegOptionQuality = value;
					OnAutoPropertyChanged();
				}
			}
		}

		#endregion

		#region frontside

		public bool ExportFrontsideBaseMap
		{
			get { return exportFrontsideBaseMap; }
			set
			{
				if (ExportFrontsideBaseMap != value)
				{
					exportFrontsideBaseMap = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool ExportBacksideBaseMap
		{
			get { return exportBacksideBaseMap; }
			set
			{
				if (ExportBacksideBaseMap != value)
				{
					exportBacksideBaseMap = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool ExportFrontsideAlphaMap
		{
			get { return exportFrontsideAlphaMap; }
			set
			{
				if (ExportFrontsideAlphaMap != value)
				{
					exportFrontsideAlphaMap = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool ExportFrontsideNormalMap
		{
			get { return exportFrontsideNormalMap; }
			set
			{
				if (ExportFrontsideNormalMap != value)
				{
					exportFrontsideNormalMap = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool ExportFrontsideDisplacementMap
		{
			get { return exportFrontsideDisplacementMap; }
			set
			{
				if (ExportFrontsideDisplacementMap != value)
				{
					exportFrontsideDisplacementMap = value;
					OnAutoPropertyChanged();
				}
			}
		}

		#endregion
		#region backside

		public bool ExportBacksideAlphaMap
		{
			get { return exportBacksideAlphaMap; }
			set
			{
				if (ExportBacksideAlphaMap != value)
				{
					exportBacksideAlphaMap = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool ExportBacksideNormalMap
		{
			get { return exportBacksideNormalMap; }
			set
			{
				if (ExportBacksideNormalMap != value)
				{
					exportBacksideNormalMap = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool ExportBacksideDisplacementMap
		{
			get { return exportBacksideDisplacementMap; }
			set
			{
				if (ExportBacksideDisplacementMap != value)
				{
					exportBacksideDisplacementMap = value;
					OnAutoPropertyChanged();
				}
			}
		}
		#endregion

		#region zip

		public bool ExportAsZipArchive
		{
			get { return exportAsZipArchive; }
			set
			{
				if (ExportAsZipArchive != value)
				{
					exportAsZipArchive = value;
					OnAutoPropertyChanged();
				}
			}
		}
		#endregion

		/// <summary>
		/// ExportU3M and ExportU3MA are kept consistent: turning ExportU3M off also turns
		/// ExportU3MA off, and turning ExportU3MA on also turns ExportU3M on, so while both are set
		/// through these properties ExportU3MA true implies ExportU3M true.
		/// </summary>
		public bool ExportU3M
		{
			get { return exportU3M; }
			set
			{
				if (ExportU3M != value)
				{
					exportU3M = value;
					OnAutoPropertyChanged();
					// Tested after the notification, so listeners see ExportU3M change first.
					// Example: with both true, setting ExportU3M false stores false, notifies,
					// then sets ExportU3MA false, whose own branch does nothing because its value
					// is now false; the mutual calls end because each setter returns early on an
					// equal value.
					if (!ExportU3M)
					{
						ExportU3MA = false; 
					}
				}
			}
		}

		public bool ExportU3MA
		{
			get { return exportU3MA; }
			set
			{
				if (ExportU3MA != value)
				{
					exportU3MA = value;
					OnAutoPropertyChanged();
					// Example: with both false, setting ExportU3MA true stores it, notifies, then
					// sets ExportU3M true; that setter skips its clearing branch because ExportU3M
					// is now true, so nothing loops back.
					if (ExportU3MA)
					{
						ExportU3M = true;
					}
				}
			}
		}

		public string U3MFormat
		{
			get { return u3MFormat; }
			set
			{
				if (U3MFormat != value)
				{
					u3MFormat = value;
					OnAutoPropertyChanged();
				}
			}
		}



		public ExportSizeOptionCpp SizeOption
		{
			get { return sizeOption; }
			set
			{
				if (SizeOption != value)
				{
					sizeOption = value;
					// Only Dpi and Pixel raise Changed: Dpi passes HeightAndWidthFromDpi and Pixel
					// passes WidthFromHeight. Any other ExportSizeOptionCpp value is stored and
					// notified with no Changed event.
					switch (value)
					{
						case ExportSizeOptionCpp.Dpi:
							FireChangeEvent(SizeAdjustmentCpp.HeightAndWidthFromDpi);
							break;
						case ExportSizeOptionCpp.Pixel:
							FireChangeEvent(SizeAdjustmentCpp.WidthFromHeight);
							break;
					}
					OnAutoPropertyChanged();
				}
			}
		}

		public float Dpi
		{
			get { return dpi; }
			set
			{
				// float.Equals is used instead of !=, so NaN counts as equal to NaN and assigning
				// NaN a second time raises nothing. 0.0f and -0.0f also compare equal, so a sign
				// flip on zero is ignored.
				if (!Dpi.Equals(value))
				{
					dpi = value;
					// Changed runs before OnAutoPropertyChanged, so subscribers can rewrite
					// heights and widths before listeners hear of the Dpi change.
					FireChangeEvent(SizeAdjustmentCpp.HeightAndWidthFromDpi);
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// HeightInCm, WidthInCm, the stitch density values and the row and needle counts raise no
		/// Changed event, only the property notification.
		/// </summary>
		public float HeightInCm
		{
			get { return heightInCm; }
			set
			{
				if (!HeightInCm.Equals(value))
				{
					heightInCm = value;
					OnAutoPropertyChanged();
				}
			}
		}


		public float StitchDensityWidth
		{
			get { return stitchDensityWidth; }
			set
			{
				if (!StitchDensityWidth.Equals(value))
				{
					stitchDensityWidth = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public float StitchDensityHeight
		{
			get { return stitchDensityHeight; }
			set
			{
				if (!StitchDensityHeight.Equals(value))
				{
					stitchDensityHeight = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public float StitchDensityReference
		{
			get { return stitchDensityReference; }
			set
			{
				if (!StitchDensityReference.Equals(value))
				{
					stitchDensityReference = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public float NumberOfRows
		{
			get { return numberOfRows; }
			set
			{
				if (!NumberOfRows.Equals(value))
				{
					numberOfRows = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public float NumberOfNeedles
		{
			get { return numberOfNeedles; }
			set
			{
				if (!NumberOfNeedles.Equals(value))
				{
					numberOfNeedles = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public float WidthInCm
		{
			get { return widthInCm; }
			set
			{
				if (!WidthInCm.Equals(value))
				{
					widthInCm = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Raises Changed with WidthFromHeight. If a Changed handler writes WidthInPixel in return,
		/// that nested FireChangeEvent is skipped because isChangeInProgress is set, so no
		/// HeightFromWidth event echoes back.
		/// </summary>
		public float HeightInPixel
		{
			get { return heightInPixel; }
			set
			{
				if (!HeightInPixel.Equals(value))
				{
					heightInPixel = value;
					FireChangeEvent(SizeAdjustmentCpp.WidthFromHeight);
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Mirrors HeightInPixel with HeightFromWidth. A handler's write back to HeightInPixel
		/// during this event is stored and notified but raises no WidthFromHeight.
		/// </summary>
		public float WidthInPixel
		{
			get { return widthInPixel; }
			set
			{
				if (!WidthInPixel.Equals(value))
				{
					widthInPixel = value;
					FireChangeEvent(SizeAdjustmentCpp.HeightFromWidth);
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsImageToLarge
		{
			get { return isImageToLarge; }
			set
			{
				if (!IsImageToLarge.Equals(value))
				{
					isImageToLarge= value;
					OnAutoPropertyChanged();
				}
			}
		}
		/// <summary>
		/// Only stored and notified; the pixel setters here do not read it, so no ratio is applied
		/// in this class.
		/// </summary>
		public bool KeepAspectRatio
		{
			get { return keepAspectRatio; }
			set
			{
				if (!KeepAspectRatio.Equals(value))
				{
					keepAspectRatio = value;
					OnAutoPropertyChanged();
				}
			}
		}

		#region Source

		/// <summary>
		/// Compared with Equals rather than !=; a changed source raises Changed with SourceChange
		/// before the property notification.
		/// </summary>
		public ExportSourceCpp Source
		{
			get { return source; }
			set
			{
				if (!Source.Equals(value))
				{
					source = value;
					FireChangeEvent(SizeAdjustmentCpp.SourceChange);
					OnAutoPropertyChanged();
				}
			}
		}


		#endregion
		#region export dialog

		/// <summary>
		/// String setters compare by value with !=, so assigning an equal string notifies nothing,
		/// while null and an empty string count as different.
		/// </summary>
		public string FileName
		{
			get { return fileName; }
			set
			{
				if (FileName != value)
				{
					fileName = value;
					OnAutoPropertyChanged();
				}
			}
		}


		public string TargetDirectory
		{
			get { return targetDirectory; }
			set
			{
				if (TargetDirectory != value)
				{
					targetDirectory = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public string FrontsideImageFileName
		{
			get { return frontsideImageFileName; }
			set
			{
				if (FrontsideImageFileName != value)
				{
					frontsideImageFileName = value;
					OnAutoPropertyChanged();
				}
			}
		}
		/// <summary>
		/// Compares the backing field instead of the property; the getter returns that same field,
		/// so the outcome matches the setters above.
		/// </summary>
		public string FrontsideNormalMapFileName
		{
			get { return frontsideNormalMapFileName; }
			set
			{
				if (frontsideNormalMapFileName != value)
				{
					frontsideNormalMapFileName = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public string FrontsideAlphaMapFileName
		{
			get { return frontsideAlphaMapFileName; }
			set
			{
				if (frontsideAlphaMapFileName != value)
				{
					frontsideAlphaMapFileName = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public string FrontsideDisplacementMapFileName
		{
			get { return frontsideDisplacementMapFileName; }
			set
			{
				if (frontsideDisplacementMapFileName != value)
				{
					frontsideDisplacementMapFileName = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public string BacksideImageFileName
		{
			get { return backsideImageFileName; }
			set
			{
				if (backsideImageFileName != value)
				{
					backsideImageFileName = value;
					OnAutoPropertyChanged();
				}
			}
		}
		public string BacksideNormalMapFileName
		{
			get { return backsideNormalMapFileName; }
			set
			{
				if (backsideNormalMapFileName != value)
				{
					backsideNormalMapFileName = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public string BacksideAlphaMapFileName
		{
			get { return backsideAlphaMapFileName; }
			set
			{
				if (backsideAlphaMapFileName != value)
				{
					backsideAlphaMapFileName = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public string BacksideDisplacementMapFileName
		{
			get { return backsideDisplacementMapFileName; }
			set
			{
				if (backsideDisplacementMapFileName != value)
				{
					backsideDisplacementMapFileName = value;
					OnAutoPropertyChanged();
				}
			}
		}
		#endregion

		/// <summary>
		/// Two separate UiWeakEvent instances back Changed and FileFormatChanged, each constructed
		/// with its own label string.
		/// </summary>
		private readonly UiWeakEvent changeEvent = new UiWeakEvent("ExportSettings");
		private readonly UiWeakEvent changeEventFileFormat = new UiWeakEvent("ExportSettings File Format");
		/// <summary>
		/// True only while FireChangeEvent is calling Changed handlers; any setter that calls
		/// FireChangeEvent during that time still stores its value and notifies, but raises no
		/// further Changed event.
		/// </summary>
		private bool isChangeInProgress;
		/// <summary>
		/// No field has an initializer and no constructor is declared, so numbers start at 0, flags
		/// at false and strings at null until set.
		/// </summary>
		private float numberOfRows;
		private float numberOfNeedles;
		private float dpi;
		private float heightInCm;
		private float widthInCm;
		private float heightInPixel;
		private float widthInPixel;
		private bool keepAspectRatio;
		private float stitchDensityWidth;
		private float stitchDensityHeight;
		private float stitchDensityReference;
		private bool isImageToLarge;
		private string fileName;
		private string targetDirectory;
		private string frontsideImageFileName;
		private string frontsideNormalMapFileName;
		private string frontsideAlphaMapFileName;
		private string frontsideDisplacementMapFileName;
		private string backsideImageFileName;
		private string backsideNormalMapFileName;
		private string backsideAlphaMapFileName;
		private string backsideDisplacementMapFileName;
		private bool exportFrontsideBaseMap;
		private bool exportFrontsideAlphaMap;
		private bool exportFrontsideNormalMap;
		private bool exportFrontsideDisplacementMap;
		private bool exportBacksideBaseMap;
		private bool exportBacksideAlphaMap;
		private bool exportBacksideNormalMap;
		private bool exportBacksideDisplacementMap;
		private bool exportAsZipArchive;
		private bool exportU3M;
		private bool exportU3MA;
		private string u3MFormat;
		private bool pngOptionWithAlpha;
		private bool pngOptionCompress;
		private int jpegOptionQuality;
		private ExportFileFormatCpp fileFormat;
		private ExportSizeOptionCpp sizeOption;
		private ExportSourceCpp source;
		/// <summary>
		/// Raises Changed unless one is already being raised, so size adjustments made by handlers
		/// do not cascade into further Changed events.
		/// </summary>
		private void FireChangeEvent(SizeAdjustmentCpp sizeAdjustment)
		{
			if (isChangeInProgress)
				return;
			isChangeInProgress = true;

			changeEvent.FireEvent(this, new EventArgs<SizeAdjustmentCpp>(sizeAdjustment));
			// Cleared once the handlers return, so the next setter call can raise Changed again.
			isChangeInProgress = false;
		}

		/// <summary>
		/// Has no reentrancy guard, unlike FireChangeEvent, so every actual FileFormat change
		/// raises FileFormatChanged.
		/// </summary>
		private void FireFileFormatChangeEvent()
		{
			changeEventFileFormat.FireEvent(this, EventArgs.Empty);
		}



		private int selectionMinNeedle;
		private int selectionMaxNeedle;
		private int selectionMinRow;
		private int selectionMaxRow;
	}
}
