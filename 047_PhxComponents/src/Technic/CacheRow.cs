using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
  #region Class CacheRow

  /// <summary>
  /// This stores all changes that are made in one row in expandca.
  /// </summary>
  public class CacheRow 
  {
    #region Fields

    public CacheNeedleData NeedleDataCache { get; }

    public CacheControlData ControlDataCache { get; }

    public int VisualRowNumber { get; set; }


    internal MyMetaData MetaData { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CacheRow"/> class.
    /// </summary>
    /// <param name="srcRow">IRow to copy information from.</param>
    /// <param name="nrOfNeedles">Number of needles that should</param>
    public CacheRow(IRowData srcRow, int nrOfNeedles, HashSet<ControlDataKind> availableControlData)
    {
      this.NeedleDataCache = new CacheNeedleData(srcRow, nrOfNeedles);
      this.ControlDataCache = new CacheControlData(srcRow, availableControlData);
      this.VisualRowNumber = 0;

      this.MetaData = new MyMetaData(srcRow, nrOfNeedles);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Copies the data from the caches to the specified row.
    /// </summary>
    /// <param name="destRow">The row to copy the data to.</param>
    /// <param name="doCopyNeedleData">Flag if needledata should be copied.</param>
    /// <param name="doCopyControlData">Flag if controldata should be copied.</param>
    /// <param name="doSetOnlyModifiedData">
    /// If data that has been copied must be set on modified-state (in the target row datastructure).
    /// (true = do not copy modified-state from source; false = do copy modified-state from source)
    /// </param>
    public void CopyCachesToRow(IRowData destRow, bool doCopyNeedleData, bool doCopyControlData, bool doSetOnlyModifiedData = false, bool doSetFormPieceSeparationFlags = false)
    {
      if (doCopyNeedleData)
      {
        this.NeedleDataCache.CopyChangedCachesToRow(destRow, doSetOnlyModifiedData, doSetFormPieceSeparationFlags);
      }

      if (doCopyControlData)
      {
        this.ControlDataCache.CopyChangedCachesToRow(destRow);
      }
    }

    #endregion
    internal class MyMetaData
    {
      public bool                       DoSuppressKnitIn;
      public ExpandCaData.CaFormInfo    CaInternalInformation;
      public bool                       [][] StitchLengthFromControlColumn;
      public ushort[] CaConditionalData;


      public MyMetaData(IRowData srcRow, int nrOfNeedles)
      {
        if (srcRow == null)
        {
          // Without a source row each needle gets a conditional number of 0.
          this.CaConditionalData = new ushort[nrOfNeedles];
          return;
        }
        // The row must carry metadata under this key holding a ushort array, otherwise the cast
        // throws.
        this.CaConditionalData = (ushort[])srcRow.MetaData.GetCustomMetaData("CaConditionalNumbers").Value;
      }
    }
  }
  #endregion
}
