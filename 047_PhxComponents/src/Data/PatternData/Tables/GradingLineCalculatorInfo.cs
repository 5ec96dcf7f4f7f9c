/*
 * Holds the working state of one grading line during a grading calculation and persists it to and
 * from XML attributes. A pass is bracketed by two calls. PreResetForUpdateCalculation unfixes both
 * axes, records the current position as the before-update position and clears raster, deviation
 * and error results. PostResetForUpdateCalculation clears the moved flags, and Init zeros every
 * field except the two keys. Positions change through the SetAndMove methods, which raise per-axis
 * moved flags, or through the WithoutMovedFlag and SetInitial methods, which leave those flags
 * alone. For a rotated pattern, positions and distances are measured in the pattern's own axes by
 * rotating points by the negative pattern angle around the origin, editing one coordinate and
 * rotating back; Save and Load support only format version 1.
 */
using System;
using System.Data;
using System.Windows;
using System.Xml.Linq;

using Phx.Components.Data.PatternData;

#nullable enable

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Positions are stored as plain world-frame doubles and the pattern angle is not kept here, so
/// every rotation-aware method takes it from the caller as whole degrees and results depend on
/// passing the same angle throughout a pass.
/// </summary>
internal class GradingLineCalculatorInfo : IGradingLineCalculatorInfo, IDataContract
{
    #region xml definitions

    /// <summary>
    /// Attribute names for Save and Load. Load matches attribute local names against these members
    /// with the case-sensitive Enum.TryParse overload, so v and V are distinct entries and renaming
    /// a member changes which file attributes are recognised.
    /// </summary>
    private enum XTagNames
    {
        Xa,

        Ya,

        Xr,

        Yr,

        Xm,

        Ym,

        Xb,

        Yb,

        Xf,

        Yf,

        Tx,

        Ty,

        OD,

        DX,

        DY,

        ES,

        CL,

        v,  // used in new pattern files

        V   // used in older pattern files
    };

    #endregion xml definitions

    #region private attributes

    /// <summary>
    /// Current position read by every distance and rotation method; the SetAndMove methods compare
    /// against it with double.Equals to decide whether a call counts as a move.
    /// </summary>
    private double absPosX = 0; //absolute X-displacement addiert zum ref.ref
    private double absPosY = 0; //absolute Y-displacement addiert zum ref.ref

    private double absPosAfterRasterizeX = 0; //absolute X-displacement zum Raster gesnappt
    private double absPosAfterRasterizeY = 0; //absolute Y-displacement zum Raster gesnappt

    /// <summary>
    /// Raised by the SetAndMove methods whenever a value changes or a move is requested, and
    /// cleared only by Init, PostResetForUpdateCalculation, Copy, CopyTo on its target, or Load;
    /// the WithoutMovedFlag and SetInitial setters never touch it.
    /// </summary>
    private bool isAbsPosMovedX = false; //X-Achse hat sich bei der Berechnung des letzten Stapels bewegt
    private bool isAbsPosMovedY = false; //Y-Achse hat sich bei der Berechnung des letzten Stapels bewegt

    /// <summary>
    /// Snapshot taken by PreResetForUpdateCalculation and by SetInitialAbsolutX/Y, so AbsPosX minus
    /// this value is the displacement produced since then, e.g. 12.5 minus 10 gives 2.5.
    /// </summary>
    private double absPosBeforeUpdateX = 0; //absolute X-displacement addiert zum ref.ref vor der Bewegung durch anhängende Figuren
    private double absPosBeforeUpdateY = 0; //absolute Y-displacement addiert zum ref.ref vor der Bewegung durch anhängende Figuren

    /// <summary>
    /// Raised through the fix arguments or the public setters and cleared by Init and
    /// PreResetForUpdateCalculation; the SetAndMove methods never consult it, so a fixed axis can
    /// still be moved through them and honouring it is left to the caller.
    /// </summary>
    private bool isAbsPosFixedX = false; //X-Achse ist nicht bewegbar
    private bool isAbsPosFixedY = false; //Y-Achse ist nicht bewegbar

    private int targetStitchesX = 0; // Ziel Stichabstand
    private int targetStitchesY = 0; // Ziel Stichabstand

    private bool isIsMonitoringDistanceExceed = false; // Ziel Stichabstand konnte nicht eingehalten werden
    private int deviationStitchesX = 0; // Abweichung
    private int deviationStitchesY = 0; // Abweichung
    private ShapeLineErrorState shapelineErrorState = ShapeLineErrorState.None; // beim Shapeline Berechnung in die Formlines passiert etwas ungewöhnliches
    private double effectiveCurveLengthInCm = 0; // Effektive Kurvenlänge der durch dieses GL begrenzten Kurve(n) - wird vom Line-Calculator gesetzt
    /// <summary>
    /// Neither key is reset by Init, copied by Copy or CopyTo, written by Save or read by Load;
    /// each keeps whatever its setter last assigned.
    /// </summary>
    private Key16 shapeLineOrMarkKey;
    private Key16 gpKey;

    #endregion private attributes

    #region public properties

    public bool IsAbsPosFixedX
    {
        get { return isAbsPosFixedX; }
        set { isAbsPosFixedX = value; }
    }

    public bool IsAbsPosFixedY
    {
        get { return isAbsPosFixedY; }
        set { isAbsPosFixedY = value; }
    }

    public bool IsAbsPosMovedX => isAbsPosMovedX;

    public bool IsAbsPosMovedY => isAbsPosMovedY;

    public double AbsPosBeforeUpdateX
    {
        get => absPosBeforeUpdateX;
        private set => absPosBeforeUpdateX = value;
    }

    public double AbsPosBeforeUpdateY
    {
        get => absPosBeforeUpdateY;
        private set => absPosBeforeUpdateY = value;
    }

    public Point AbsPosBeforeUpdate => new(absPosBeforeUpdateX, absPosBeforeUpdateY);

    public double AbsPosX
    {
        get { return absPosX; }
        private set { absPosX = value; }
    }

    public double AbsPosY
    {
        get { return absPosY; }
        private set { absPosY = value; }
    }

    /// <summary>
    /// Backup slot filled only by BackupPositionBeforeRasterize and read back by
    /// RestorePositionAfterRasterize; Copy and CopyTo carry it, but Save does not write it and Load
    /// does not read it.
    /// </summary>
    private double absPosBeforeRasterizeX;
	public double AbsPosBeforeRasterizeX => absPosBeforeRasterizeX;

	private double absPosBeforeRasterizeY;
	public double AbsPosBeforeRasterizeY => absPosBeforeRasterizeY;

	/// <summary>
	/// Builds a new Point value on each read, so changing the returned point does not alter this
	/// object; the rotation helpers take their world-frame input from here.
	/// </summary>
	public Point AbsPosPoint => new(absPosX, absPosY);


    /// <summary>
    /// Target and deviation stitch counts are only stored and persisted in this class and no method
    /// here computes them; PreResetForUpdateCalculation zeros the deviations and the exceed flag
    /// but keeps the targets.
    /// </summary>
    public int TargetStitchesX
    {
        get { return targetStitchesX; }
        set { targetStitchesX = value; }
    }
    public int TargetStitchesY
    {
        get { return targetStitchesY; }
        set { targetStitchesY = value; }
    }

    /// <summary>
    /// Grid-snapped result, zeroed by PreResetForUpdateCalculation at the start of each pass, so a
    /// zero here cannot be told apart from a snapped position that really is zero.
    /// </summary>
    public double AbsPosAfterRasterizeX
    {
        get { return absPosAfterRasterizeX; }
        set { absPosAfterRasterizeX = value; }
    }

    public double AbsPosAfterRasterizeY
    {
        get { return absPosAfterRasterizeY; }
        set { absPosAfterRasterizeY = value; }
    }

    public Point AbsPosAfterRasterize => new(absPosAfterRasterizeX, absPosAfterRasterizeY);

    public bool IsMonitoringDistanceExceed
    {
        get { return isIsMonitoringDistanceExceed; }
        set  {isIsMonitoringDistanceExceed = value; }
    }

    public int DeviationStitchesX
    {
        get { return deviationStitchesX; }
        set { deviationStitchesX = value; }
    }

    public int DeviationStitchesY
    {
        get { return deviationStitchesY; }
        set { deviationStitchesY = value; }
    }

    public ShapeLineErrorState ShapelineErrorState
    {
        get { return shapelineErrorState; }
        set { shapelineErrorState = value; }
    }

    /// <summary>
    /// Has to run before RestorePositionAfterRasterize in the same pass; restoring without a fresh
    /// backup writes back whatever was last backed up, or zero after Init.
    /// </summary>
    public void BackupPositionBeforeRasterize()
    {
        this.absPosBeforeRasterizeX = absPosX;
        this.absPosBeforeRasterizeY = absPosY;
    }

    /// <summary>
    /// Restores only AbsPosX and AbsPosY; the moved and fixed flags and the after-rasterize values
    /// keep whatever the rasterizing step left in them.
    /// </summary>
    public void RestorePositionAfterRasterize()
    {
        absPosX = absPosBeforeRasterizeX;
        absPosY = absPosBeforeRasterizeY;
    }

    #endregion public properties

    #region public methods

    /// <summary>
    /// Full reset of every calculation field, including the target stitches, effective curve length
    /// and rasterize backup that PreResetForUpdateCalculation keeps; the two keys are left
    /// untouched.
    /// </summary>
    public void Init()
    {
        IsAbsPosFixedX = false;
        IsAbsPosFixedY = false;
        isAbsPosMovedX = false;
        isAbsPosMovedY = false;
        AbsPosBeforeUpdateX = 0;      //absolute X-displacement addiert zum ref.ref vor der Bewegung durch anhängende Figuren
        AbsPosBeforeUpdateY = 0;      //absolute Y-displacement addiert zum ref.ref vor der Bewegung durch anhängende Figuren
        absPosX = 0;
        absPosY = 0;
        absPosAfterRasterizeX = 0;
        absPosAfterRasterizeY = 0;
        targetStitchesX = 0;
        targetStitchesY = 0;
        isIsMonitoringDistanceExceed = false;
        deviationStitchesX = 0;
        deviationStitchesY = 0;
        shapelineErrorState = ShapeLineErrorState.None;
        effectiveCurveLengthInCm = 0;
        absPosBeforeRasterizeX = 0;
        absPosBeforeRasterizeY = 0;
    }

    /// <summary>
    /// Start-of-pass reset: it keeps AbsPos, the moved flags, target stitches, effective curve
    /// length and the rasterize backup. Example: with AbsPosX at 12.5 it sets AbsPosBeforeUpdateX
    /// to 12.5 and AbsPosAfterRasterizeX to 0.
    /// </summary>
    public void PreResetForUpdateCalculation()
    {
        IsAbsPosFixedX = false;
        IsAbsPosFixedY = false;
        AbsPosBeforeUpdateX = absPosX;
        AbsPosBeforeUpdateY = absPosY;
        absPosAfterRasterizeX = 0;
        absPosAfterRasterizeY = 0;
        isIsMonitoringDistanceExceed = false;
        deviationStitchesX = 0;
        deviationStitchesY = 0;
        shapelineErrorState = ShapeLineErrorState.None;
    }


    /// <summary>
    /// Setzt die Moved-Flags auf false
    /// </summary>
    public void PostResetForUpdateCalculation()
    {
        // Clearing here discards which axes moved during the pass, so anything that reads
        // IsAbsPosMovedX/Y for that pass has to do so before this call.
        isAbsPosMovedX = false;
        isAbsPosMovedY = false;
    }

    /// <summary>
    /// Copies every calculation field, private flags and both backups included, but only when the
    /// source is this concrete class; null or any other implementation of the interface leaves this
    /// object unchanged without an error. The keys are not copied.
    /// </summary>
    public void Copy(IGradingLineCalculatorInfo sourceItem)
    {
        GradingLineCalculatorInfo? gradingLineCalculatorInfo = sourceItem as GradingLineCalculatorInfo;

        if (gradingLineCalculatorInfo == null)
        {
            return;
        }

        IsAbsPosFixedX = gradingLineCalculatorInfo.IsAbsPosFixedX;
        IsAbsPosFixedY = gradingLineCalculatorInfo.IsAbsPosFixedY;
        isAbsPosMovedX = gradingLineCalculatorInfo.isAbsPosMovedX;
        isAbsPosMovedY = gradingLineCalculatorInfo.isAbsPosMovedY;
        absPosBeforeUpdateX = gradingLineCalculatorInfo.absPosBeforeUpdateX;
        absPosBeforeUpdateY = gradingLineCalculatorInfo.absPosBeforeUpdateY;
        absPosX = gradingLineCalculatorInfo.absPosX;
        absPosY = gradingLineCalculatorInfo.absPosY;
        absPosAfterRasterizeX = gradingLineCalculatorInfo.absPosAfterRasterizeX;
        absPosAfterRasterizeY = gradingLineCalculatorInfo.absPosAfterRasterizeY;
        targetStitchesX = gradingLineCalculatorInfo.targetStitchesX;
        targetStitchesY = gradingLineCalculatorInfo.targetStitchesY;
        isIsMonitoringDistanceExceed = gradingLineCalculatorInfo.isIsMonitoringDistanceExceed;
        deviationStitchesX = gradingLineCalculatorInfo.deviationStitchesX;
        deviationStitchesY = gradingLineCalculatorInfo.deviationStitchesY;
        shapelineErrorState = gradingLineCalculatorInfo.shapelineErrorState;
        effectiveCurveLengthInCm = gradingLineCalculatorInfo.effectiveCurveLengthInCm;
        absPosBeforeRasterizeX = gradingLineCalculatorInfo.absPosBeforeRasterizeX;
        absPosBeforeRasterizeY = gradingLineCalculatorInfo.absPosBeforeRasterizeY;
    }

    /// <summary>
    /// Mirror of Copy that writes into the target, with the same silent no-op for null or for other
    /// implementations, and likewise skipping the keys.
    /// </summary>
    public void CopyTo(IGradingLineCalculatorInfo item)
    {
        GradingLineCalculatorInfo? gradingLineCalculatorInfo = item as GradingLineCalculatorInfo;

        if (gradingLineCalculatorInfo == null)
        {
            return;
        }

        gradingLineCalculatorInfo.IsAbsPosFixedX = IsAbsPosFixedX;
        gradingLineCalculatorInfo.IsAbsPosFixedY = IsAbsPosFixedY;
        gradingLineCalculatorInfo.isAbsPosMovedX = isAbsPosMovedX;
        gradingLineCalculatorInfo.isAbsPosMovedY = isAbsPosMovedY;
        gradingLineCalculatorInfo.absPosBeforeUpdateX = absPosBeforeUpdateX;
        gradingLineCalculatorInfo.absPosBeforeUpdateY = absPosBeforeUpdateY;
        gradingLineCalculatorInfo.absPosX = absPosX;
        gradingLineCalculatorInfo.absPosY = absPosY;
        gradingLineCalculatorInfo.absPosAfterRasterizeX = absPosAfterRasterizeX;
        gradingLineCalculatorInfo.absPosAfterRasterizeY = absPosAfterRasterizeY;
        gradingLineCalculatorInfo.targetStitchesX = targetStitchesX;
        gradingLineCalculatorInfo.targetStitchesY = targetStitchesY;
        gradingLineCalculatorInfo.isIsMonitoringDistanceExceed = isIsMonitoringDistanceExceed;
        gradingLineCalculatorInfo.deviationStitchesX = deviationStitchesX;
        gradingLineCalculatorInfo.deviationStitchesY = deviationStitchesY;
        gradingLineCalculatorInfo.shapelineErrorState = shapelineErrorState;
        gradingLineCalculatorInfo.effectiveCurveLengthInCm = effectiveCurveLengthInCm;
        gradingLineCalculatorInfo.absPosBeforeRasterizeX = absPosBeforeRasterizeX;
        gradingLineCalculatorInfo.absPosBeforeRasterizeY = absPosBeforeRasterizeY;
    }

    /// <summary>
    /// The moved flag is raised when val differs by double.Equals or when moved is true, and is
    /// never lowered here; fix likewise only raises the fixed flag. Example: AbsPosX 10 with val 10
    /// and moved false changes nothing, while val 10.5 stores it and flags a move. Equals treats
    /// NaN as equal to NaN, so writing NaN over NaN is not a move.
    /// </summary>
    public void SetAndMoveAbsX(double val, bool fix = false, bool moved = false)
    {
        if ( ! absPosX.Equals(val) )
        {
            AbsPosX = val;
            isAbsPosMovedX = true;
        }

        if ( moved )
        {
            isAbsPosMovedX = true;
        }

        if ( fix )
        {
            IsAbsPosFixedX = true;
        }
    }

    /// <summary>
    /// Same rules as SetAndMoveAbsX, applied to the Y axis.
    /// </summary>
    public void SetAndMoveAbsY(double val, bool fix = false, bool moved = false)
    {
        if ( ! absPosY.Equals(val) )
        {
            AbsPosY = val;
            isAbsPosMovedY = true;
        }

        if ( moved )
        {
            isAbsPosMovedY = true;
        }

        if ( fix )
        {
            IsAbsPosFixedY = true;
        }
    }

    /// <summary>
    /// Applies the per-axis rules of SetAndMoveAbsX and SetAndMoveAbsY to each coordinate, so a
    /// point that differs only in Y raises only the Y moved flag unless moved is true, which raises
    /// both; fix fixes both axes.
    /// </summary>
    public void SetAndMoveAbsPoint(Point val, bool fix = false, bool moved = false)
    {
        if ( ! absPosX.Equals(val.X) )
        {
            AbsPosX = val.X;
            isAbsPosMovedX = true;
        }

        if ( moved )
        {
            isAbsPosMovedX = true;
        }
        if ( fix )
        {
            IsAbsPosFixedX = true;
        }


        if ( ! absPosY.Equals(val.Y) )
        {
            AbsPosY = val.Y;
            isAbsPosMovedY = true;
        }

        if ( moved )
        {
            isAbsPosMovedY = true;
        }

        if ( fix )
        {
            IsAbsPosFixedY = true;
        }
    }

    /// <summary>
    /// Stores the coordinate with no flag changes; the WithoutMovedFlag axis methods route their
    /// results through these two setters.
    /// </summary>
    public void SetAbsWithoutMovedFlagX(double val)
    {
        AbsPosX = val;
    }

    public void SetAbsWithoutMovedFlagY(double val)
    {
        AbsPosY = val;
    }

    /// <summary>
    /// beim initialen Setzen nicht den moved-Flag setzen
    /// beim initialen Setzen soll verhindert werden, dass temporäre Spuren beim Rückgang der Position entstehen
    /// </summary>
    /// <param name="val"></param>
    public void SetInitialAbsolutX(double val)
    {
        // Setting the before-update value to the same number makes the displacement measured
        // against it zero, consistent with the moved flag staying as it was.
        AbsPosX = val;
        AbsPosBeforeUpdateX = val;
    }

    /// <summary>
    /// beim initialen Setzen nicht den moved-Flag setzen
    /// beim initialen Setzen soll verhindert werden, dass temporäre Spuren beim Rückgang der Position entstehen
    /// </summary>
    /// <param name="val"></param>
    public void SetInitialAbsolutY(double val)
    {
        AbsPosY = val;
        AbsPosBeforeUpdateY = val;
    }


    /// <summary>
    /// Effektive Kurvenlänge der von diesem GL begrenzten Kurven
    /// </summary>
    public double EffectiveCurveLengthInCm
    {
        get { return effectiveCurveLengthInCm; }
        set { effectiveCurveLengthInCm = value; }
    }

    public Key16 ShapeLineOrMarkKey
    {
        get { return shapeLineOrMarkKey; }
        set { shapeLineOrMarkKey = value; }
    }

    public Key16 GpKey
    {
        get { return gpKey; }
        set { gpKey = value; }
    }
    #endregion public methods

    #region private methods
    /// <summary>
    /// Setzt eine neue absolute X-Position unter Berücksichtigung des Winkels des Musters.
    /// </summary>
    /// <param name="pt">Referenzpunkt von dem die Position festgelegt wird.</param>
    /// <param name="distance">um diesen Abstand wird von der Position des Referenzpunktes aus nach rechts verschoben.</param>
    /// <param name="rotationAngle">Musterdrehung</param>
    /// <param name="fix"></param>
    /// <param name="setFixMoved"></param>
    public void SetHorizPosFromPointAndAddingAngledDistance(Point pt, double distance, int rotationAngle, bool fix = false, bool setFixMoved = false)
    {
        // At zero rotation the new X is simply pt.X plus distance, e.g. pt.X 10 and distance 2.5
        // give 12.5, and Y is not touched.
        if (rotationAngle == 0)
        {
            SetAndMoveAbsX(pt.X + distance, fix , setFixMoved);
            return;
        }

        // Otherwise pt's coordinate along the pattern's horizontal axis is offset by distance, and
        // this line's own point is slid along that axis to the result, which can change both world
        // X and world Y; pt's vertical pattern coordinate plays no part.
        double currentDistance = GetAngledDistanceToVerticalAxis(pt, rotationAngle);
        currentDistance += distance;
        SetHorizontalPositionAgainstVerticalAxis(currentDistance, rotationAngle, fix, setFixMoved);
    }

    /// <summary>
    /// Setzt die absolute Y-Position unter Berücksichtigung des Winkels des Musters.
    /// </summary>
    /// <param name="pt">Referenzpunkt von dem die Position festgelegt wird.</param>
    /// <param name="distance">um diesen Abstand wird von der Position des Referenzpunktes aus nach oben verschoben.</param>
    /// <param name="rotationAngle">Musterdrehung</param>
    /// <param name="fix"></param>
    /// <param name="setFixMoved"></param>
    public void SetVerticalPosFromPointAndAddingAngledDistance(Point pt, double distance, int rotationAngle, bool fix = false, bool setFixMoved = false)
    {
        // At zero rotation the new Y is pt.Y plus distance and X is not touched.
        if (rotationAngle == 0)
        {
            SetAndMoveAbsY(pt.Y + distance, fix , setFixMoved);
            return;
        }

        // Otherwise pt's coordinate along the pattern's vertical axis is offset by distance and
        // this line's own point is slid to it, keeping its own horizontal pattern coordinate.
        double currentDistance = GetAngledDistanceToHorizontalAxis(pt, rotationAngle);
        currentDistance += distance;
        SetVerticalPositionAgainstHorizontalAxis(currentDistance, rotationAngle, fix, setFixMoved);
    }

    /// <summary>
    /// Gibts die Horizontale Distanz zwischen zwei Grading Lines zurück.
    /// </summary>
    /// <param name="gradingLineInfoRight"></param>
    /// <param name="rotationAngle"></param>
    /// <returns></returns>
    public double GetHorizonalDistance(IGradingLineCalculatorInfo gradingLineInfoRight, int rotationAngle)
    {
        // The zero-rotation result is signed and is negative when the other line lies to the left,
        // while the rotated branch returns a non-negative magnitude from
        // GetHorizontalAngledDistance, so the sign carries meaning only for an unrotated pattern.
        if (rotationAngle == 0)
        {
            return gradingLineInfoRight.AbsPosX - this.AbsPosX;
        }
        else
        {
            return GetHorizontalAngledDistance(AbsPosPoint, gradingLineInfoRight.AbsPosPoint, rotationAngle); 
        }
    }

    /// <summary>
    /// Gibts die Vertikale Distanz zwischen zwei Grading Lines zurück.
    /// </summary>
    /// <param name="gradingLineInfoTop"></param>
    /// <param name="rotationAngle"></param>
    /// <returns></returns>
    public double GetVerticalDistance(IGradingLineCalculatorInfo gradingLineInfoTop, int rotationAngle)
    {
        // Same split as the horizontal case: signed top minus bottom at zero rotation, a
        // non-negative magnitude otherwise.
        if (rotationAngle == 0)
        {
            return gradingLineInfoTop.AbsPosY - this.AbsPosY;
        }
        else
        {
            return GetVerticalAngledDistance(AbsPosPoint, gradingLineInfoTop.AbsPosPoint, rotationAngle);
        }
    }



    /// <summary>
    /// Ausgehend von der aktuellen Position um einen vorgegebener Abstand nach links/rechts verschieben.
    /// Die Parallelverschiebung richtet sich nach dem Winkel des Musters.
    /// </summary>
    /// <param name="distance">Abstand in cm, nach links/rechts ausgehend von der vertikalen Achse.</param>
    /// <param name="rotationAngle">Musterdrehung</param>
    /// <param name="fix"></param>
    /// <param name="setFixMoved"></param>
    public void SetHorizontalPositionAgainstVerticalAxis(double distance, int rotationAngle, bool fix = false, bool setFixMoved = false)
    {
        Point shapePointAngledOrigin = this.AbsPosPoint;
        // Distance is absolute from the pattern's vertical axis through the origin, not an offset
        // from the current position; the current point supplies only the pattern-frame vertical
        // coordinate that is kept.
        Point newShapePoint = GetCoordinateOfPointWithDistanceToVerticalAxis(shapePointAngledOrigin, rotationAngle, distance);

        // Example at 90 degrees: AbsPos (0,2) with distance 5 yields about (0,5). Because cos 90°
        // is not exactly zero in doubles, X can come back as a tiny nonzero value and then counts
        // as a move.
        this.SetAndMoveAbsX(newShapePoint.X, fix, setFixMoved);

        //if x-Achse bewegt dann auch die y-Achse mit. Wird dieses Verhalten nicht gewünscht, dann muss diese Methode umgeschrieben werden.
        if (rotationAngle != 0)
        {
            // The Y half passes no fix or moved request, but it still raises the Y moved flag
            // whenever the rotated result differs from the stored Y.
            this.SetAndMoveAbsY(newShapePoint.Y, false, false);
        }
    }

    /// <summary>
    /// Same geometry as SetHorizontalPositionAgainstVerticalAxis, but neither the moved nor the
    /// fixed flags change.
    /// </summary>
    public void SetHorizontalPositionAgainstVerticalAxisWithoutMovedFlag(double distance, int rotationAngle)
    {
        Point shapePointAngledOrigin = this.AbsPosPoint;
        Point newShapePoint = GetCoordinateOfPointWithDistanceToVerticalAxis(shapePointAngledOrigin, rotationAngle, distance);

        SetAbsWithoutMovedFlagX(newShapePoint.X);
        if (rotationAngle != 0)
        {
            SetAbsWithoutMovedFlagY(newShapePoint.Y);
        }
    }

    /// <summary>
    /// Ausgehend von der aktuellen Position um einen vorgegebener Abstand nach oben/unten verschieben.
    /// Die Parallelverschiebung richtet sich nach dem Winkel des Musters.
    /// </summary>
    /// <param name="distance">Abstand in cm, nach oben/unten ausgehend von der horizontalen Achse</param>
    /// <param name="rotationAngle">Musterdrehung</param>
    /// <param name="fix"></param>
    /// <param name="setFixMoved"></param>
    public void SetVerticalPositionAgainstHorizontalAxis(double distance, int rotationAngle, bool fix = false, bool setFixMoved = false)
    {
        Point shapePoint = this.AbsPosPoint;
        Point newShapePoint = GetCoordinateOfPointWithDistanceToHorizontalAxis(shapePoint, rotationAngle, distance);
        // Only the Y half receives fix and setFixMoved; the X half uses the defaults, so it raises
        // its moved flag only on a real change and never fixes X.
        this.SetAndMoveAbsY(newShapePoint.Y, fix, setFixMoved);

        //if y-Achse bewegt dann auch die x-Achse mit. Wird dieses Verhalten nicht gewünscht, dann muss diese Methode umgeschrieben werden.
        if (rotationAngle != 0)
        {
            this.SetAndMoveAbsX(newShapePoint.X);
        }
    }

    /// <summary>
    /// Same geometry as SetVerticalPositionAgainstHorizontalAxis, but neither the moved nor the
    /// fixed flags change.
    /// </summary>
    public void SetVerticalPositionAgainstHorizontalAxisWithoutMovedFlag(double distance, int rotationAngle)
    {
        Point shapePoint = this.AbsPosPoint;
        Point newShapePoint = GetCoordinateOfPointWithDistanceToHorizontalAxis(shapePoint, rotationAngle, distance);
        SetAbsWithoutMovedFlagY(newShapePoint.Y);
        if (rotationAngle != 0)
        {
            SetAbsWithoutMovedFlagX(newShapePoint.X);
        }
    }

    /// <summary>
    /// Setzt die x-Achse so, dass kein Abstand mehr zur Muster-y-Achse(vertikale Achse) besteht.
    /// </summary>
    /// <param name="rotationAngle">Musterdrehung</param>
    /// <param name="fix"></param>
    /// <param name="setFixMoved"></param>
    public void SetOnVerticalAxis(int rotationAngle, bool fix = false, bool setFixMoved = false)
    {
        // Distance 0 places the point on the pattern's vertical axis through the origin; for
        // example, an unrotated (7,3) becomes (0,3).
        SetHorizontalPositionAgainstVerticalAxis(0, rotationAngle, fix, setFixMoved);
    }


    /// <summary>
    /// Setzt die y-Achse so, dass kein Abstand mehr zur Muster-x-Achse(horizontale Achse) besteht.
    /// </summary>
    /// <param name="rotationAngle">Musterdrehung</param>
    /// <param name="fix"></param>
    /// <param name="setFixMoved"></param>
    public void SetOnHorizontalAxis(int rotationAngle, bool fix = false, bool setFixMoved = false)
    {
        // Distance 0 places the point on the pattern's horizontal axis through the origin; for
        // example, an unrotated (7,3) becomes (7,0).
        SetVerticalPositionAgainstHorizontalAxis(0, rotationAngle, fix, setFixMoved);
    }

    /// <summary>
    /// Standard rotation by alpha whole degrees about (0,0), counterclockwise in a Y-up frame. For
    /// example, (1,0) at 90 gives about (0,1), with a tiny floating-point residue in X. An angle of
    /// zero returns the input without any trigonometry.
    /// </summary>
    public Point RotateShapePointAroundOrigin(Point pt1, int alpha)
    {
        if (alpha == 0)
        {
            return pt1;
        }

        Point pt2 = new Point();
        double radian_deg = System.Math.PI * alpha / 180; //Alpha = Angle in Degree...
        pt2.X = pt1.X * Math.Cos(radian_deg) - pt1.Y * Math.Sin(radian_deg);
        pt2.Y = pt1.Y * Math.Cos(radian_deg) + pt1.X * Math.Sin(radian_deg);

        return pt2;
    }

    /// <summary>
    /// Rotating by the negative angle expresses the point in the pattern's frame, and X there is
    /// its signed distance from the pattern's vertical axis. Example at 90: (0,2) maps to about
    /// (2,0), so the result is 2.
    /// </summary>
    public double GetAngledDistanceToVerticalAxis(Point pt1, int alpha)
    {
        if (alpha == 0)
        {
            return pt1.X;
        }

        Point pt2 = RotateShapePointAroundOrigin(pt1, -1 * alpha);
        return pt2.X;
    }

    /// <summary>
    /// Same transform, returning the pattern-frame Y; at 90 the point (2,0) maps to about (0,-2),
    /// so the result is -2.
    /// </summary>
    public double GetAngledDistanceToHorizontalAxis(Point pt1, int alpha)
    {
        if (alpha == 0)
        {
            return pt1.Y;
        }

        Point pt2 = RotateShapePointAroundOrigin(pt1, -1 * alpha);
        return pt2.Y;
    }

    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        // A schema version of -1 means this dataset is not stored, and the method returns null
        // without touching the node.
        int iVersion = schema[StorageDataIdentifier.dataset016];

        if (iVersion != -1)
        {
            targetNode.SetAttributeValue(XTagNames.v, iVersion);

            // Version 1 writes every field except the keys and the before-rasterize backup. Any
            // other version throws VersionNotFoundException, after the v attribute has already
            // been written to the node.
            if (iVersion == 1)
            {
                targetNode.SetAttributeValue(XTagNames.Xa.ToString(), absPosX);
                targetNode.SetAttributeValue(XTagNames.Ya.ToString(), absPosY);

                targetNode.SetAttributeValue(XTagNames.Xr.ToString(), absPosAfterRasterizeX);
                targetNode.SetAttributeValue(XTagNames.Yr.ToString(), absPosAfterRasterizeY);

                targetNode.SetAttributeValue(XTagNames.Xm, isAbsPosMovedX);
                targetNode.SetAttributeValue(XTagNames.Ym, isAbsPosMovedY);

                targetNode.SetAttributeValue(XTagNames.Xb.ToString(), absPosBeforeUpdateX);
                targetNode.SetAttributeValue(XTagNames.Yb.ToString(), absPosBeforeUpdateY);

                targetNode.SetAttributeValue(XTagNames.Xf, isAbsPosFixedX);
                targetNode.SetAttributeValue(XTagNames.Yf, isAbsPosFixedY);

                targetNode.SetAttributeValue(XTagNames.Tx, targetStitchesX);
                targetNode.SetAttributeValue(XTagNames.Ty, targetStitchesY);

                targetNode.SetAttributeValue(XTagNames.OD, isIsMonitoringDistanceExceed);
                targetNode.SetAttributeValue(XTagNames.DX, deviationStitchesX);
                targetNode.SetAttributeValue(XTagNames.DY, deviationStitchesY);

                targetNode.SetAttributeValue(XTagNames.ES, shapelineErrorState);

                targetNode.SetAttributeValue(XTagNames.CL.ToString(), effectiveCurveLengthInCm);
            }
            else
            {
                throw new VersionNotFoundException(GetType().FullName + ": " + iVersion.ToString());
            }
            return targetNode;
        }
        else
        {
            return null;
        }
    }

    public bool Load(YElement node)
    {
        // Reads the standard version attribute first and falls back to the uppercase V attribute
        // of older files.
        int iVersion = node.VersionAttribute();

        if (iVersion == -1)
        {
            iVersion = node.ParseVersionAttribute(XTagNames.V);
        }


        // A node with no version at all is reported as WrongNode and returns false. A version
        // other than 1 is reported as VersionUnsupported but still returns true, with no field
        // read.
        if (iVersion != -1)
        {
            if (iVersion == 1)
            {
                // Fields are not reset before reading, so any attribute missing from the node
                // leaves the current value in place; calling Init beforehand makes missing
                // attributes read as zero.
                foreach (YAttribute attribute in node.Attributes())
                {
                    // Attribute names that match no enum member only add a warning and are
                    // skipped, so unknown attributes never abort the load.
                    if(!Enum.TryParse(attribute.Name.LocalName, out XTagNames parsedName))
                    {
                        FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                    }
                    else
                    {
                        switch (parsedName)
                        {
                            case XTagNames.v:
                                break;
                            case XTagNames.V:
                                break;
                            case XTagNames.Xa:
                                // The invariant culture is tried first and the current culture
                                // second; for example, "-2.5E1" passes the first step as -25.
                                // TryParse writes zero to its out argument on failure, so a text
                                // neither step accepts leaves the field at 0 rather than at its
                                // previous value.
                                if (!(double.TryParse(attribute.Value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowExponent, System.Globalization.NumberFormatInfo.InvariantInfo, out absPosX)
                                    || double.TryParse(attribute.Value, out absPosX))
                                    )
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            case XTagNames.Ya:
                                if (!(double.TryParse(attribute.Value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowExponent, System.Globalization.NumberFormatInfo.InvariantInfo, out absPosY)
                                    || double.TryParse(attribute.Value, out absPosY))
                                    )
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            case XTagNames.Xr:
                                if (!(double.TryParse(attribute.Value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowExponent, System.Globalization.NumberFormatInfo.InvariantInfo, out absPosAfterRasterizeX)
                                    || double.TryParse(attribute.Value, out absPosAfterRasterizeX))
                                    )
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            case XTagNames.Yr:
                                if (!(double.TryParse(attribute.Value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowExponent, System.Globalization.NumberFormatInfo.InvariantInfo, out absPosAfterRasterizeY)
                                    || double.TryParse(attribute.Value, out absPosAfterRasterizeY))
                                    )
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            case XTagNames.Xm:
                                // bool.TryParse accepts True or False in any letter case; on
                                // failure the flag is set to false and a warning is logged.
                                if (!bool.TryParse(attribute.Value, out isAbsPosMovedX))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            case XTagNames.Ym:
                                if (!bool.TryParse(attribute.Value, out isAbsPosMovedY))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            case XTagNames.Xb:
                                if (!(double.TryParse(attribute.Value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowExponent, System.Globalization.NumberFormatInfo.InvariantInfo, out absPosBeforeUpdateX)
                                    || double.TryParse(attribute.Value, out absPosBeforeUpdateX))
                                    )
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            case XTagNames.Yb:
                                if (!(double.TryParse(attribute.Value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowExponent, System.Globalization.NumberFormatInfo.InvariantInfo, out absPosBeforeUpdateY)
                                    || double.TryParse(attribute.Value, out absPosBeforeUpdateY))
                                    )
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            case XTagNames.Xf:
                                if (!bool.TryParse(attribute.Value, out isAbsPosFixedX))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            case XTagNames.Yf:
                                if (!bool.TryParse(attribute.Value, out isAbsPosFixedY))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            case XTagNames.Tx:
                                // Integer fields log an InvalidValue error instead of a warning,
                                // and a failed parse leaves the field at 0.
                                if (!int.TryParse(attribute.Value, out targetStitchesX))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, parsedName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XTagNames.Ty:
                                if (!int.TryParse(attribute.Value, out targetStitchesY))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, parsedName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XTagNames.OD:
                                if (!bool.TryParse(attribute.Value, out isIsMonitoringDistanceExceed))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            case XTagNames.DX:
                                if (!int.TryParse(attribute.Value, out deviationStitchesX))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, parsedName, FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            case XTagNames.DY:
                                if (!int.TryParse(attribute.Value, out deviationStitchesY))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, parsedName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XTagNames.ES:
                                // Enum.TryParse accepts a member name or a numeric string; on
                                // failure the state becomes the enum's default value and a warning
                                // is logged.
                                if (!Enum.TryParse(attribute.Value, out shapelineErrorState))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            case XTagNames.CL:
                                if (!(double.TryParse(attribute.Value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowExponent, System.Globalization.NumberFormatInfo.InvariantInfo, out effectiveCurveLengthInCm)
                                    || double.TryParse(attribute.Value, out effectiveCurveLengthInCm))
                                    )
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, parsedName.ToString(), FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                }
            }
            else
            {
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                return true;
            }
        }
        else
        {
            FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gibts die Horizontale Distanz zwischen zwei Punkten, welche unter Berücksichtigung des Winkels des Musters ermittelt wird.
    /// </summary>
    /// <param name="ptLeft">Erster Punkt, welcher möglicherweise links oder rechts liegt.</param>
    /// <param name="ptRight">Zweiter Punkt, welcher möglicherweise links oder rechts liegt.</param>
    /// <param name="alpha">Musterdrehung</param>
    /// <returns></returns>
    private double GetHorizontalAngledDistance(Point ptLeft, Point ptRight, int alpha)
    {
        // When rotated, both points are taken into the pattern frame and the absolute difference
        // of their X is returned, so argument order does not matter. Example at 90: (0,0) and
        // (0,3) map to X values 0 and 3, giving 3.
        if (alpha == 0)
        {
            return ptRight.X - ptLeft.X;
        }

        Point ptRotatedLeft = RotateShapePointAroundOrigin(ptLeft, -1 * alpha);
        Point ptRotatedRight = RotateShapePointAroundOrigin(ptRight, -1 * alpha);
        return (Math.Abs(ptRotatedRight.X - ptRotatedLeft.X));
    }

    /// <summary>
    /// Gibts die Vertikale Distanz zwischen zwei Punkten, welche unter Berücksichtigung des Winkels des Musters ermittelt wird.
    /// </summary>
    /// <param name="ptBottom">unterer Referenzpunkt.</param>
    /// <param name="ptTop">oberer Referenzpunkt.</param>
    /// <param name="alpha">Musterdrehung</param>
    /// <returns></returns>
    private double GetVerticalAngledDistance(Point ptBottom, Point ptTop, int alpha)
    {
        // Rotated case as in GetHorizontalAngledDistance, using pattern-frame Y; argument order
        // again does not matter.
        if (alpha == 0)
        {
            return ptTop.Y - ptBottom.Y;
        }

        Point ptRotatedBottom = RotateShapePointAroundOrigin(ptBottom, -1 * alpha);
        Point ptRotatedTop = RotateShapePointAroundOrigin(ptTop, -1 * alpha);
        return (Math.Abs(ptRotatedTop.Y - ptRotatedBottom.Y));
    }

    /// <summary>
    /// Gibts einen neuen Referenzpunkt nach links/rechts ausgehend von einem Punkt unter der Berücksichtigung des Musterwinkels.
    /// </summary>
    /// <param name="pt1">Referenzpunkt</param>
    /// <param name="alpha">Musterwinkel</param>
    /// <param name="distance">Abstand ausgehend von der vertikalen Achse nach links/rechts</param>
    /// <returns></returns>
    private Point GetCoordinateOfPointWithDistanceToVerticalAxis(Point pt1, int alpha, double distance)
    {
        // At zero rotation the world X is simply replaced by distance while Y is kept.
        if (alpha == 0)
        {
            return new Point(distance, pt1.Y);
        }

        // Rotate into the pattern frame, overwrite X with distance and rotate back, so the point
        // keeps its pattern-frame Y while its pattern-frame X becomes distance.
        Point pt2 = RotateShapePointAroundOrigin(pt1, -alpha);
        pt2.X = distance;
        return (RotateShapePointAroundOrigin(pt2, alpha));
    }

    /// <summary>
    /// Gibts einen neuen Referenzpunkt nach oben/uunten ausgehend von einem Punkt unter der Berücksichtigung des Musterwinkels.
    /// </summary>
    /// <param name="pt1">Referenzpunkt</param>
    /// <param name="alpha">Musterwinkel</param>
    /// <param name="distance">Abstand ausgehend von der horizontalen Achse nach unten/oben</param>
    /// <returns></returns>
    private Point GetCoordinateOfPointWithDistanceToHorizontalAxis(Point pt1, int alpha, double distance)
    {
        // At zero rotation the world Y is simply replaced by distance while X is kept.
        if (alpha == 0)
        {
            return new Point(pt1.X, distance);
        }

        // Rotate into the pattern frame, overwrite Y with distance and rotate back, so the point
        // keeps its pattern-frame X while its pattern-frame Y becomes distance.
        Point pt2 = RotateShapePointAroundOrigin(pt1, -alpha);
        pt2.Y = distance;
        return RotateShapePointAroundOrigin(pt2, alpha);
    }

    #endregion private methods
}
