using Phx.Components.Data.PatternData.Shape;
using Point = System.Windows.Point;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Position state of one grading line point, with the values before update and before rasterizing
/// kept so that a change can be undone.
/// </summary>
public interface IGradingLineCalculatorInfo : IDataContract
{
    #region properties sourced as these info are needed for an undo operation
    /// <summary>
    /// A fixed axis marks a position that was set on purpose.
    /// </summary>
    bool IsAbsPosFixedX { get; set; }
    bool IsAbsPosFixedY { get; set; }

    /// <summary>
    /// Read-only; the SetAndMove methods set it, and the WithoutMovedFlag setters leave it alone.
    /// </summary>
    bool IsAbsPosMovedX { get; }
    bool IsAbsPosMovedY { get; }

    /// <summary> liefert den Wert ddie UCalculationInfo.AbsolutePosition_.X vor dem letzten EachUpdate,wenn sich seither an der UCalculationInfo.AbsolutePosition_
    ///           etwas verändert hat (UCalculationInfo.IsAbsPosMoved_X == true).
    ///           Ist UCalculationInfo.AbsolutePosition_.X unverändert, dann wird UCalculationInfo.AbsolutePosition_.X geliefert.
    ///           Das führt dazu, daß im Einstellungspalted die INDY-Werte nicht mehr mitlaufen, wenn sich ab einem bestimmten VerteilungWert die Positionwe nicht mehr verschieben kann
    /// </summary>

    double AbsPosBeforeUpdateX { get; }
    /// <summary>
    /// Same rule as AbsPosBeforeUpdateX: the earlier value while the position has moved, else the
    /// current one.
    /// </summary>
    double AbsPosBeforeUpdateY { get; }

    /// <summary>
    /// Both before-update coordinates as one point.
    /// </summary>
    Point AbsPosBeforeUpdate { get; }

    double AbsPosX { get; }
    double AbsPosY { get; }

    /// <summary> liefert den Wert ddie UCalculationInfo.AbsolutePosition_.X vor der letzten Anwendung von Rasterisieren,wenn sich seither an der
    ///           UCalculationInfo.AbsolutePosition_ etwas verändert hat (UCalculationInfo.IsAbsPosMoved_X == true).
    ///           Ist UCalculationInfo.AbsolutePosition_.X unverändert, dann wird UCalculationInfo.AbsolutePosition_.X geliefert.
    /// </summary>
    double AbsPosBeforeRasterizeX { get; }
    /// <summary>
    /// Same rule as AbsPosBeforeRasterizeX, for the Y axis.
    /// </summary>
    double AbsPosBeforeRasterizeY { get; }
    Point AbsPosPoint { get; }



    int TargetStitchesX { get; set; }
    int TargetStitchesY { get; set; }

    /// <summary>
    /// The position the rasterize step produced, next to the before-rasterize value, so that either
    /// can be used.
    /// </summary>
    double AbsPosAfterRasterizeX { get; set; }
    double AbsPosAfterRasterizeY { get; set; }
    Point AbsPosAfterRasterize { get; }
    #endregion

    /// <summary> Der Wert kennzeichnet, ob das Benutzervorgabe Maximaler_Abstand überrschritten ist.
    /// Die Markierung muss auch vor dem ersten Ausführen von Maschen richten gesetzt werden </summary>
    bool IsMonitoringDistanceExceed { get; set; }

    int DeviationStitchesX { get; set; }
    int DeviationStitchesY { get; set; }

    ShapeLineErrorState ShapelineErrorState { get; set; }

    /// <summary>
    /// Sets the info to its starting state.
    /// </summary>
    void Init();

    /// <summary>
    /// Pre and Post enclose an update calculation; call them as a pair and in this order.
    /// </summary>
    void PreResetForUpdateCalculation();
    void PostResetForUpdateCalculation();

    /// <summary> Sichert die Positionen vor der Rasterisierung </summary>
    void BackupPositionBeforeRasterize();
    /// <summary> Stellt die Positionen nach der Rasterisierung wieder her </summary>
    void RestorePositionAfterRasterize();

    /// <summary>
    /// Copy pulls values from sourceItem into this info, while CopyTo pushes this info's values
    /// into item.
    /// </summary>
    void Copy(IGradingLineCalculatorInfo sourceItem);

    void CopyTo(IGradingLineCalculatorInfo item);


    /// <summary> setzt und verkettet den absoluten Wert der informationen
    ///           der Absolutwert wird auch gemerkt,wenn er zwischenzeitlich geändert wurde.</summary>
    void SetAndMoveAbsX(double val, bool fix = false, bool setFixMoved = false);
    /// <summary> setzt und verkettet den absoluten Wert der informationen
    ///           der Absolutwert wird auch gemerkt,wenn er zwischenzeitlich geändert wurde.</summary>
    void SetAndMoveAbsY(double val, bool fix = false, bool setFixMoved = false);

    /// <summary>
    /// Point form of SetAndMoveAbsX and SetAndMoveAbsY.
    /// </summary>
    void SetAndMoveAbsPoint(Point val, bool fix = false, bool moved = false);

    /// <summary> set absolut positions but dont set a IsAbsPosMovedFlag</summary>
    void SetAbsWithoutMovedFlagX(double val);
    /// <summary> set absolut positions but dont set a IsAbsPosMovedFlag</summary>
    void SetAbsWithoutMovedFlagY(double val);


    /// <summary>
    /// Sets the first position, the base that later moves are measured from.
    /// </summary>
    void SetInitialAbsolutX(double val);
    void SetInitialAbsolutY(double val);


    double EffectiveCurveLengthInCm { get; set; }



    /// <summary>
    /// Sets the position to pt plus distance along the rotated axis; rotationAngle is in whole
    /// degrees.
    /// </summary>
    void SetHorizPosFromPointAndAddingAngledDistance(Point pt, double distance, int rotationAngle, bool fix = false, bool setFixMoved = false);
    void SetVerticalPosFromPointAndAddingAngledDistance(Point pt, double distance, int rotationAngle, bool fix = false, bool setFixMoved = false);

    /// <summary>
    /// Distance to the right-hand neighbour, measured along the axis turned by rotationAngle.
    /// </summary>
    double GetHorizonalDistance(IGradingLineCalculatorInfo gradingLineInfoRight, int rotationAngle);

    double GetVerticalDistance(IGradingLineCalculatorInfo gradingLineInfoTop, int rotationAngle);


    /// <summary>
    /// Setzt die Horizontale Position gegen über der Y Achse.
    /// Berücksichtzigt den Drehwinkel des Bojens
    /// </summary>
    void SetHorizontalPositionAgainstVerticalAxis(double distance, int rotationAngle, bool fix = false, bool setFixMoved = false);

    /// <summary>
    /// Setzt die Vertikale Position gegen über der X Achse.
    /// Berücksichtzigt den Drehwinkel des Bojens
    /// </summary>
    void SetVerticalPositionAgainstHorizontalAxis(double distance, int rotationAngle, bool fix = false, bool setFixMoved = false);

    /// <summary> set absolut positions but dont set a IsAbsPosMovedFlag </summary>
    void SetHorizontalPositionAgainstVerticalAxisWithoutMovedFlag(double distance, int rotationAngle);

    /// <summary> set absolut positions but dont set a IsAbsPosMovedFlag </summary>
    void SetVerticalPositionAgainstHorizontalAxisWithoutMovedFlag(double distance, int rotationAngle);

    /// <summary> setzt die vertikale Koordinate auf 0,
    ///           dreht berücksichtigt die Seite, auf der der Vor.
    ///           big results in the left side of the X-axis and a big results in the positiv part of
    ///           the Y axis </summary>

    void SetOnVerticalAxis(int rotationAngle, bool fix = false, bool setFixMoved = false);

    /// <summary> setzt die horizontale Koordinate auf 0,
    ///           dreht berücksichtigt die Seite, auf der der Vor.
    ///           big results in the left side of the X-axis and a big results in the positiv part of
    ///           the Y axis </summary>
    void SetOnHorizontalAxis(int rotationAngle, bool fix = false, bool setFixMoved = false);

	/// <summary>
	/// Turns pt1 by alpha degrees about the origin; the angled distance helpers use the same angle.
	/// </summary>
	Point RotateShapePointAroundOrigin(Point pt1, int alpha);

    double GetAngledDistanceToVerticalAxis(Point pt1, int alpha);

    double GetAngledDistanceToHorizontalAxis(Point pt1, int alpha);

    /// <summary>
    /// Key of the shape line or mark this info belongs to.
    /// </summary>
    Key16 ShapeLineOrMarkKey { get; set; }

    Key16 GpKey { get; set; }
}
