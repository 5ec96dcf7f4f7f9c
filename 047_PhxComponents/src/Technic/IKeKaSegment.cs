using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;



namespace Phx.Components.Technic
{
  /// <summary>
  /// Data for one segment of a KE or KA insertion; the values set per segment are grouped in the
  /// region below.
  /// </summary>
  public interface IKeKaSegment
  {
    int XStart { get; set; }
    int Width { get; set; }

    int Height { get; set; }

    #region fuer jedes Segment

    int XRepeat { get; set; }
    int LenRepeat { get; set; }

    int KnitRowReferenceSegment { get; set; }
    /// <summary>
    /// The Orginal variants keep the values from before adjustment; GetFirstTransferRow and
    /// GetLastKnitCastOffLoopSinkingRow select between the two through their flag.
    /// </summary>
    int FirstTransferRow { get; set; }
    int LastKnitCastOffLoopSinkingRow { get; set; }
    int FirstTransferRowOrginal { get; set; }
    int LastKnitCastOffLoopSinkingRowOrginal { get; set; }

    int VisualRowSegment { get; set; }
    KeKey16 KeKeySegment { get; set; }
    Key16 SearchColor { get; set; }
    NeedleActionId NaNaFront { get; set; }
    NeedleActionId NaNaRear { get; set; }
    AttribSide? AttributeSideSegment { get; set; }
    int CoverWidthSegment { get; set; }
    bool IsNotMoveTransfer { get; set; }
    bool HasJustIncludeRangeMarks1 { get; set; }
    bool HasJustIncludeRangeMarks2 { get; set; }
    bool HasJustAllRangeMarks { get; set; }

    /// <summary>
    /// ModulAreaTyp, AConnect, ARackingRelation and AVJAV are used as parallel per-row lists, so
    /// keep their lengths in step.
    /// </summary>
    int CountConnectionNrs { get; set; }
    bool IsConnectionSegment { get; set; }
    IList<int> ModulAreaTyp { get; set; }
    IList<byte> AConnect { get; set; }
    IList<RackingRelation> ARackingRelation { get; set; }
    IList<bool> AVJAV { get; set; }





    bool IsSingleCastOffLoopSinkingRow { get; set; }
    bool IsSingleTransferRow { get; set; }

    bool IsSegmentWithColor { get; } // Das Segment enthaelt anzulegende verschiedene Farben.
    bool IsSegmentWithModulAndColor { get; } // Das Segment enthaelt anzulegende verschiedene Farben.
    bool IsSegmentWithModulNoColor { get; } // Das Segment enthaelt anzulegende verschiedene Farben.

    bool IsSegmentWithNaAndColor { get; }
    bool IsSegmentWithNaNoColor { get; }

    #endregion

    void Init();
    /// <summary>
    /// Callers should check this before reading the derived values; InValidateSegmentData forces
    /// them to be recomputed.
    /// </summary>
    bool IsSegmentDataValid();
    void InValidateSegmentData();

    /// <summary>
    /// Liefert die Plattier- oder Musterreihenindizes der ersten Farbabschnitte für ein gestaffeltes Muster.
    /// Die Reihenfolge im Segment hat keine Bedeutung!
    /// Somit werden alle Farbabschnitte in eine Liste hinzugefügt.
    /// Falls hintereinander anzulegende Farben (wie z.B. 5,5; 5-7; 7) in einem Segment sind, zählt die erste (im Bsp. 5) hierbei
    /// ZB:
    ///	segment 5	5,5; 5-7; 7				->	1. Farabschnitt: 5
    ///	segment 6			 7+8; 8+1;	->  kein 1.Farabschnitt
    ///	segment 7     7+8; 8+1; 7	->	1.Farbabschnitt: 0
    /// Ist die verwendete Farbe nicht in diesem Segment enthalten, so liefert die Routine 0 als Rückgabe.
    /// Sind verwendete Farben in Zeile 0 links vom Entwurfsanfang GetFirstColorRowIndex
    /// Die Liste im Output enthält ValueTuples. Diese bestehen aus <Farbe, Musterreihenindex>
    /// </summary>
    /// <returns>Ausgabe Liste der Farben und Reihenindizes. Falls Farbe leer ist keinen Eintrag hinzufügen</returns>
    List<System.Tuple<Key16, int>> GetFirstColorRows();

    int GetFirstTransferRow(bool bOrginal);
    int GetLastKnitCastOffLoopSinkingRow(bool bOrginal);

    /// <summary>
    /// Returns 0 when the segment does not contain the colour, which cannot be told apart from a
    /// first colour row at index 0.
    /// </summary>
    int GetFirstColorRowIndex(Key16 color);
    int GetFirstColorRowIndex();

    /// <summary>
    /// Gives an enable flag per position in a jagged array, in the same layout as PBEnablePosition
    /// on the insert data.
    /// </summary>
    bool[][] GetEnableVector();

    MaSegmentRange GetTheMaskRangeMark(MaSegmentRange eSegmentRange, bool isCollective, bool isFirstEntry);
    bool IsConnected(int nKRow);
    bool IsConnectedFirstRow(int nKRow);

    /// <summary>
    /// Ermittelt die Reihenfolge und Höhe der Farben im aktuellen Segment.
    /// Falls:
    /// ZB -1,x,-2,x,x,x,x,x,x,x,x,x,x,w,w,w,y,y,y,y,y,y,z,z,z,z,z
    ///		      |       |      |    |         |          |
    /// 		  -1      -2     W   Y  Y     Z       left
    ///				  -3				
    /// 
    ///	Bsp -1: ColorsHeightHeightList{-1}, Zeileninhalte gehören somit zur dontCare Farbe (-1)
    ///
    ///	Hinweis: in 5120 Plattierungen der MCR13 gibt es 2 spezielle Reihen in Plattierungen denen eine new99 Farbe zugeordnet wird.
    /// Diese zählen zur MC Farbe und werden bei der Hoehenberechnung mitgezählt.
    /// </summary>
    /// <returns>list aus tupel, Int: 0..n. Falls negativ, dann eine dontCare Farbe. Stellung gibt die Farbe an. 
    ///		      Stellung 0: Dontcare VFarbe, 1: Dontcare Farbe mit Regel Einfuegeanweisung etc usw; 
    ///           Key16: as Farbe, Anzahl: Haeufigkeit der Farbe im Segment
    /// </returns>
    List<System.Tuple<Key16, int>> GetColorsHeightList();
    /// <summary>
    /// Fills the list that GetColorsHeightList returns, so call it first; otherwise that list is
    /// stale or empty.
    /// </summary>
    void CalculateColorsHeightList(Dictionary<Key16, List<System.Tuple<IRowData, uint>>> dictModuleColorRows);

  }
}
