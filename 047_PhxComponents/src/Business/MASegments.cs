/*
 * Builds a list of column segments from a module arrangement and uses it to find, remove and
 * insert modules. Init must run first. It clears the list and stores the arrangement in a field
 * the other methods share. It then adds a one-column leading segment at column 0 and one segment
 * per span the knitting-array helper returns. Removal methods delete needles from the stored
 * arrangement and call Init again, so the list follows every change. Insert methods re-run Init,
 * ask before replacing a module already present, work out a start column from the segment at the
 * given position and pass insertion to the create utility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;

namespace Phx.Components.Business
{
  internal class MASegments : IMASegments
  {
    /// <summary>
    /// Shared create utility: it supplies the knitting-array object and does module detection and
    /// insertion. Knit rows and source state are set on it before the insert methods use it.
    /// </summary>
    private readonly IKACreateUtil iKaCU = DependencyInjectionFactory.GetInstance<IKACreateUtil>();
    /// <summary>
    /// Filled by GetSearchDatas, then read for cover widths, side, below flags and module type.
    /// </summary>
    private readonly IKASearchData iKaSearchData = DependencyInjectionFactory.GetInstance<IKASearchData>();

    /// <summary>
    /// Entry 0 is the leading first-column segment; the rest follow in the order the knitting-array
    /// object yields them.
    /// </summary>
    private readonly List<MASegment> segments = new List<MASegment>();

    /// <summary>
    /// Set by Init and later used by the removal methods, row cleanup and the position lookups;
    /// null until Init has run.
    /// </summary>
    private IModuleArrangementData moduleArrangement;

    public IReadOnlyList<IMASegment> Segments { get { return segments; } }

    /// <summary>
    /// Returns false with an empty list when there are no needles, though the field is already set
    /// by then. With exactly one needle only the leading segment exists.
    /// </summary>
    public bool Init(IModuleArrangementData ma)
    {
      segments.Clear();
      moduleArrangement = null;


      // The arrangement is attached to the utility's knitting-array object so that its GetSegments
      // can split the columns.
      var ka = iKaCU.GetKARRObject();
      ka.KA = ma;
      moduleArrangement = ma;

      int nrOfNeedles = ka.KA.StateData.NrOfNeedles;
      int nrOfRows = ka.KA.StateData.NrOfRows;

      if ( nrOfNeedles < 1 )
      {
        return false;
      }

      int number = 0;
      // With at least one needle, column 0 gets a one-column segment with an empty key, so lookups
      // there find a non-module segment.
      var maSegment = new MASegment
      {
        KaSegmentKind = KaSegmentKind.UndefinedFirstColumn,
        Number = number,
        StartPosition = 0,
        Count = 1,
        KeKey = KeKey16.Empty
      };
      segments.Add( maSegment );

      if ( 1 == nrOfNeedles )
      {
        return true;
      }

      // Each span becomes a KeSegment numbered 1, 2, 3… in yield order, carrying its key and row
      // references.
      foreach ( var keKaSegment in ka.GetSegments() )
      {
        number++;
        maSegment = new MASegment
        {
          KaSegmentKind = KaSegmentKind.KeSegment,
          Number = number,
          StartPosition = keKaSegment.XStart,
          Count = keKaSegment.Width,
          KeKey = keKaSegment.KeKeySegment,
          VisualRow = keKaSegment.VisualRowSegment,
          KnitRowReferenceSegment = keKaSegment.KnitRowReferenceSegment
        };
        segments.Add( maSegment );
      }

      return true;
    }

    /// <summary>
    /// Finds the segment whose half-open range [StartPosition, StartPosition + Count) contains X;
    /// start 4, count 3 covers 4 to 6. Returns null on an empty list or when nothing covers X.
    /// </summary>
    public IMASegment GetSegment( Position<int> position )
    {
      if ( !segments.Any() )
        return null;

      return segments.FirstOrDefault( a => position.X >= a.StartPosition && position.X < a.StartPosition + a.Count );
    }

    /// <summary>
    /// Clamps to the first or last entry when X lies left of the first start or right of the last
    /// end. Otherwise it returns the first entry in list order whose start lies right of X, or null
    /// if there is none.
    /// </summary>
    public IMASegment GetNextSegment( Position<int> position )
    {
      if ( !segments.Any() )
        return null;

      if ( position.X < segments[0].StartPosition )
        return segments[0];

      if ( position.X > segments[segments.Count - 1].EndPosition )
        return segments[segments.Count - 1];

      return segments.FirstOrDefault( a => position.X < a.StartPosition );
    }

    /// <summary>
    /// Returns every segment that shares the key of the segment under X, so a module split over
    /// several spans comes back whole; null when nothing covers X.
    /// </summary>
    public IReadOnlyList<IMASegment> GetSegments( Position<int> position )
    {
      if ( !segments.Any() )
        return null;

      var segmentUnderCursor = segments.FirstOrDefault( a => position.X >= a.StartPosition && position.X < a.StartPosition + a.Count );
      IReadOnlyList<IMASegment> returnList = null;

      // in case of empty area left from ma
      if ( segmentUnderCursor != null )
        returnList = segments.Where( s => s.KeKey.Key == segmentUnderCursor.KeKey.Key ).ToList();

      return returnList;
    }

    /// <summary>
    /// Deletes the needle columns of the one segment under X from the stored arrangement, then
    /// rebuilds the list with Init, so segments returned earlier are no longer in the list.
    /// </summary>
    public bool RemoveSegment( Position<int> position )
    {
      if ( !segments.Any() )
        return false;

      var segmentUnderCursor = segments.FirstOrDefault( a => position.X >= a.StartPosition && position.X < a.StartPosition + a.Count );
      if ( segmentUnderCursor == null ) // in case of empty area left from ma
        return false;

      moduleArrangement.StateData.RemoveNeedles( segmentUnderCursor.StartPosition, segmentUnderCursor.Count /* suppressEvent: false - other version: no event option here */ );
      Init( moduleArrangement );

      return true;
    }

    /// <summary>
    /// Removes all spans with the given key and shifts offsetPosition.X left by the widths of
    /// removed spans ending before it. For X 20 with spans 5..7 and 10..13 removed, X becomes 20 -
    /// 3 - 4 = 13.
    /// </summary>
    public bool RemoveSegments( KeKey16 keKey, ref Position<int> offsetPosition )
    {
      if ( !segments.Any() )
        return false;

      int x0 = offsetPosition.X;
      var listList = segments.Where( s => s.KeKey.Key == keKey.Key ).ToList();
      var list = listList.ToList().ToList();
      // Working from the back removes each span right of those still pending, so their recorded
      // start columns keep pointing at the same needles.
      list.Reverse();

      // remove segments from back to front
      int offset = 0;
      foreach ( var segment in list )
      {
        moduleArrangement.StateData.RemoveNeedles( segment.StartPosition, segment.Count /* suppressEvent: false - other version: no event option here */ );

        // Only spans wholly left of the original X move it.
        if ( segment.EndPosition < x0 )
        {
          offset -= segment.Count;
        }
      }

      offsetPosition.X += offset;
      // The list is rebuilt once after all removals, since the loop used the start columns of the
      // old list.
      Init( moduleArrangement );

      return true;
    }

    /// <summary>
    /// Inserts a regionized module, one design row per inserter call, at the segment under or after
    /// position. It first offers to replace a copy already in the arrangement.
    /// </summary>
    public bool InsertKeElementIntoMa(
      [NotNull] IModuleArrangementData ma,
      [NotNull] IRegionizedModuleData ke,
      Position<int> position,
      bool insertBehind )
    {
      // check for deleting existing modules
      int startCol = 0;
      // -1 goes to the inserter when inserting behind with no segment found, and is then never
      // advanced.
      int startColumn = -1;

      if ( !Init( ma ) )
      {
        return false;
      }

      // The create utility needs the arrangement's knit rows and source state before detection and
      // insertion below.
      iKaCU.SetKnitRowArr( ma );
      iKaCU.SrcState = ma.StateData;

      // check if modul already in ka
      for ( int i = 0; i < ke.StateData.NrOfDesignRows; i++ )
      {
        // The first design row found in the arrangement triggers one replacement prompt and ends
        // the loop; No cancels the whole insertion.
        if ( iKaCU.IsModulInKnittingArr( ma, ke.Id, ke.Key, 0, i, out _, out _, ref startCol, out _, out _, out _, out _ ) )
        {
          MessageBoxResult result = PhxMessageBox.Show(
            TranslationManager.Translation["MASegments_MsxBox_QueryReplaceModul"].ToString(),
            TranslationManager.Translation["MaCreation_MessageBoxTitle_InsertModul"].ToString(),
            MessageBoxButton.YesNo, MessageBoxImage.Question );
          if ( result == MessageBoxResult.No )
          {
            return false;
          }

          var offsetPos = position;
          // All spans of this module go, and the target X moves left by the widths removed before
          // it, so it still points at the same place.
          if ( !RemoveSegments( ke.Key, ref offsetPos ) )
          {
            break;
          }

          position.X = offsetPos.X;

          // remove empty rows
          RemoveEmptyRows();
          break;
        }
      }

      // When inserting behind, the next segment to the right is the anchor; otherwise it is the
      // segment under X.
      var segment = insertBehind
        ? GetNextSegment( position )
        : GetSegment( position );

      if ( segment == null )
      {
        startColumn = insertBehind
          ? -1
          : 1;
      }
      else
      {
        // A module segment supplies its own start column; the leading non-module segment maps to
        // column 1.
        startColumn = ( KaSegmentKind.KeSegment == segment.KaSegmentKind )
          ? segment.StartPosition
          : 1;
      }

      for ( int designRowIndex = 0; designRowIndex < ke.StateData.NrOfDesignRows; designRowIndex++ )
      {
        iKaCU.InsertStructureModulToArr( ke.Key.Key, ke, designRowIndex, startColumn, true, true ); // colour alignment, as segment: as KACreate inserts into a module arrangement

        // With a real start column each design row goes right of the previous one: start 10 with 8
        // needles gives 10, 18, 26. With -1 every row gets -1.
        if ( -1 < startColumn )
        {
          startColumn += ke.StateData.NrOfNeedles;
        }
      }

      return true;
    }

    /// <summary>
    /// Form-module variant. It fills the search data and gets the tiles, then finds every segment
    /// already holding the module and prompts once. It removes those segments right to left and
    /// inserts at a start column that depends on the side.
    /// </summary>
    public bool InsertFormKeElementIntoMa( IModuleArrangementData ma, IRegionizedModuleData keElementData, Position<int> position, bool insertBehind, FormFlags formFlags )
    {
      if ( !iKaSearchData.GetSearchDatas( keElementData, formFlags, iKaSearchData ) )
      {
        return false;
      }


      // Without tiles the method stops before touching the arrangement or the segment list.
      var keTiles = iKaCU.GetKeTiles( keElementData, iKaSearchData, null );

      if ( !keTiles.Any() )
      {
        return false;
      }

      if ( !Init( ma ) )
      {
        return false;
      }

      iKaCU.SetKnitRowArr( ma );
      iKaCU.SrcState = ma.StateData;

      var startColList = new List<int>();
      foreach ( KeTile tile in keTiles )
      {
        int nSide = tile.AttribValues.Side.HasValue ? (int)tile.AttribValues.Side.Value : -1;

        for ( int nVRow = 0; nVRow < tile.VisualRowCount; nVRow++ )
        {
          // Detection is limited to each segment's column span, so startColList collects the start
          // of every span holding the module for any tile side and visual row.
          segments.ForEach( s =>
              {
                int startCol = 0;
                if ( iKaCU.IsModulInKnittingArr( ma, keElementData.Id, keElementData.Key, 0, nVRow, out _, out _, ref startCol, out _, out _, out _, out _, nSide,
                        iKaSearchData.CoverWidth ?? 0, iKaSearchData.CoverWidth2 ?? 0,
                         iKaSearchData.IsBelow
                     ? ShapeNarrowingLook.Underlying
                     : ShapeNarrowingLook.Overlying,
                  iKaSearchData.IsBelow2
                     ? ShapeNarrowingLook.Underlying
                     : ShapeNarrowingLook.Overlying,
                  0, default( CompareAttribut ), 0, null, (int)iKaSearchData.ModuleType, null, null, null, new PhxSpan<int>( start: s.StartPosition, count: s.Count ) ) )
                {
                  startColList.Add( s.StartPosition );
                }
              } );
        }
      }

      if ( startColList.Any() )
      {
        MessageBoxResult result = PhxMessageBox.Show(
         TranslationManager.Translation["MASegments_MsxBox_QueryReplaceModul"].ToString(),
         TranslationManager.Translation["MaCreation_MessageBoxTitle_InsertModul"].ToString(),
         MessageBoxButton.YesNo, MessageBoxImage.Question );
        if ( result == MessageBoxResult.No )
        {
          return false;
        }

        // Duplicates from several tiles or rows are dropped and starts are sorted descending, so
        // each removal lies right of the starts still pending; each RemoveSegment rebuilds the
        // list through Init.
        startColList = startColList.ToHashSet().ToList();
        startColList.Sort();
        startColList.Reverse();
        var offsetPos = position;
        foreach ( int i in startColList )
        {
          offsetPos.X = i;
          if ( RemoveSegment( offsetPos ) )
          {
            // position.X ends as the last removed start, which after the descending loop is the
            // leftmost one.
            position.X = offsetPos.X;
          }
        }

        // remove empty rows
        RemoveEmptyRows();
      }

      int startColumn = -1;
      // A start column is computed only for zero, right or undefined side; any other side passes
      // -1 to InsertFormModulsToArr.
      if ( 0 == iKaSearchData.Side || AttribSide.RightSide == iKaSearchData.Side || AttribSide.Undefined == iKaSearchData.Side )
      {
        var segment = insertBehind
          ? GetNextSegment( position )
          : GetSegment( position );

        if ( segment == null )
        {
          // Inserting behind with no segment uses the needle count read now, after any removals.
          startColumn = insertBehind
            ? ma.StateData.NrOfNeedles
            : 1;
        }
        else
        {
          startColumn = ( KaSegmentKind.KeSegment == segment.KaSegmentKind )
            ? segment.StartPosition
            : 1;
        }
      }

      iKaCU.InsertFormModulsToArr( keElementData, formFlags, ma, startColumn );

      return true;
    }

    public bool InsertNaColorsIntoMa( IModuleArrangementData ma )
    {
      if ( !Init( ma ) )
      {
        return false;
      }

      // Collects single patterns with a design row whose non-default MA control data names this
      // arrangement; only the Key part is compared, so technology and mirror play no part. None
      // found, or no collection, shows a message and returns false.
      var allPatterns = ma.PatternProject.PatternCollection?.Orders
          .SelectMany( s => s.SinglePatterns )
          .Where( i =>
                  i.DesignState.Rows.Any( a =>
                      a?.GetOrDefault<IControlDataMa>( ControlDataKind.MA )
                       .Key is { } key
                      && new KeKey16(
                              key,
                              technology: default,
                              mirror: default ) is var keKey
                      && !a.IsDefault( ControlDataKind.MA )
                      && ma.Key.Key == keKey.Key ) )
          .ToList();

      if ( allPatterns == null || !allPatterns.Any() )
      {
        PhxMessageBox.Show(
          TranslationManager.Translation["Ma_MessageBoxText_CompleteMissingNaColors"].ToString(),
          TranslationManager.Translation["Ma_MessageBoxTitle_CompleteMissingNaColors"].ToString(),
          MessageBoxButton.OK );

        return false;
      }

      DependencyInjectionFactory.GetInstance<IKAFromSelection>().CompleteMissingNaColors( ma, allPatterns );

      return true;
    }

    /// <summary>
    /// Maps a module-local offset using the first span of that key on visual row keOffsetY. X is
    /// clamped inside the span (start 12, count 4, offset 9 gives 15); Y is the span's knit-row
    /// reference.
    /// </summary>
    public Position<int> GetKePositionByVisualRow( KeKey16 keKey, ushort keOffsetX, ushort keOffsetY )
    {
      // Empty when Init has never stored an arrangement.
      if ( moduleArrangement == null )
      {
        return Position<int>.Empty;
      }

      // With only the leading segment there is no module to map to.
      if ( segments.All( i => i.KaSegmentKind != KaSegmentKind.KeSegment ) )
        return Position<int>.Empty;

      var segment = segments.FirstOrDefault( s => s.KeKey.Key == keKey.Key && s.VisualRow == keOffsetY );

      if ( segment == null )
        return Position<int>.Empty;

      int xOffset = Math.Min( keOffsetX, segment.Count - 1 );

      return new Position<int>( segment.StartPosition + xOffset, segment.KnitRowReferenceSegment );
    }

    /// <summary>
    /// Scans the per-needle key and offset buffers row by row and returns the first column and row
    /// index where key, X offset and Y offset all match. The segment list only confirms that the
    /// key exists.
    /// </summary>
    public Position<int> GetKePositionByTechnicRow( KeKey16 keKey, ushort keOffsetX, ushort keOffsetY )
    {
      if ( moduleArrangement == null )
      {
        return Position<int>.Empty;
      }

      if ( segments.All( i => i.KaSegmentKind != KaSegmentKind.KeSegment ) )
        return Position<int>.Empty;

      var segmentsForKe = segments.Where( s => s.KeKey.Key == keKey.Key ).ToList();
      if ( !segmentsForKe.Any() )
      {
        return Position<int>.Empty;
      }

      // Rows with RowIndex 2 or less are skipped, and the column scan starts at 1.
      var rows = moduleArrangement.StateData.Rows.Where( i => 2 < i.RowIndex );
      foreach ( var row in rows )
      {
        row.GetOrDefault<INeedleDataKeOffsetX>( NeedleDataKind.KeOffsetX ).TryGetInternalBuffer( out var keOffsetXs );
        row.GetOrDefault<INeedleDataKeOffsetY>( NeedleDataKind.KeOffsetY ).TryGetInternalBuffer( out var keOffsetYs );
        row.GetOrDefault<INeedleDataKeKey>( NeedleDataKind.KeKey ).TryGetInternalBuffer( out var keKeys );
        for ( int col = 1; col < moduleArrangement.StateData.NrOfNeedles; col++ )
        {
          if ( keKeys[col].Key == keKey.Key && keOffsetXs[col] == keOffsetX && keOffsetYs[col] == keOffsetY )
          {
            return new Position<int>( col, row.RowIndex );
          }
        }
      }

      return Position<int>.Empty;
    }

    /// <summary>
    /// Deletes rows after the index from GetKaFirstExcRowIndex whose front and rear needle actions
    /// are all don't-care, judged by list position n rather than RowIndex.
    /// </summary>
    private void RemoveEmptyRows()
    {
      if ( moduleArrangement == null )
      {
        return;
      }

      // remove empty rows
      var ka = iKaCU.GetKARRObject();
      ka.KA = moduleArrangement;
      int FirstExcRowIndex = ka.GetKaFirstExcRowIndex();
      var rowList = ka.KA.StateData.Rows.Where( ( i, n ) => FirstExcRowIndex < n
                                                            && i.GetOrDefault<INeedleDataNeedleActionFront>( NeedleDataKind.NeedleActionFront )
                                                                .GetWriteable()
                                                                .All( ActionId =>
                                                                          ExtensionClassNeedleActionId.IsDontCare( ActionId ) )
                                                            && i.GetOrDefault<INeedleDataNeedleActionRear>( NeedleDataKind.NeedleActionRear )
                                                                .GetWriteable()
                                                                .All( ActionId =>
                                                                          ExtensionClassNeedleActionId.IsDontCare( ActionId ) ) ).ToList();

      // Rows are gathered first and removed in one call, so removal cannot disturb the
      // position-based filter.
      ka.KA.StateData.RemoveRows( rowList );
    }
  }
}
