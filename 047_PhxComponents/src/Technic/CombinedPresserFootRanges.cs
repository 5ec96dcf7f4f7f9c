namespace Phx.Components.Technic;

/// <summary>
/// Combines a <see cref="PresserFootRanges"/> for parking and for moving.<br/>
/// This determines if a presser foot is disabled or not
/// and whether it is disabled at a needle-mark or in areas between.
/// </summary>
public class CombinedPresserFootRanges
{
    /// <summary>
    /// The range for parking the presser foot
    /// </summary>
    public PresserFootRanges Parking;
    /// <summary>
    /// The range for moving the presser foot
    /// </summary>
    public PresserFootRanges Moving;
    /// <summary>
    /// The range for moving the presser foot when knitting an intarsia
    /// </summary>
    public PresserFootRanges MovingInlay;

    /// <summary>
    /// The current center position of the presser foot
    /// </summary>
    public int LeftPresserFootRefPosNic32;
    /// <summary>
    /// The current center position of the presser foot
    /// </summary>
    public int RightPresserFootRefPosNic32;

    /// <summary>
    /// Whether the left presser foot range is valid
    /// </summary>
    public bool LeftPresserFootRangeValid;
    /// <summary>
    /// Whether the right presser foot range is valid
    /// </summary>
    public bool RightPresserFootRangeValid;

    /// <summary>
    /// Resets all stored values to invalid states
    /// </summary>
    public void ResetValues()
    {
        // int.MinValue marks a position as unset in every range, so an unset value can be told
        // apart from needle 0.
        this.Parking.LeftRangeBeginNic32 = int.MinValue;
        this.Parking.LeftRangeEndNic32 = int.MinValue;
        this.Parking.RightRangeBeginNic32 = int.MinValue;
        this.Parking.RightRangeEndNic32 = int.MinValue;
        this.Moving.LeftRangeBeginNic32 = int.MinValue;
        this.Moving.LeftRangeEndNic32 = int.MinValue;
        this.Moving.RightRangeBeginNic32 = int.MinValue;
        this.Moving.RightRangeEndNic32 = int.MinValue;
        this.MovingInlay.LeftRangeBeginNic32 = int.MinValue;
        this.MovingInlay.LeftRangeEndNic32 = int.MinValue;
        this.MovingInlay.RightRangeBeginNic32 = int.MinValue;
        this.MovingInlay.RightRangeEndNic32 = int.MinValue;

        this.LeftPresserFootRefPosNic32 = int.MinValue;
        this.RightPresserFootRefPosNic32 = int.MinValue;
        // Validity flags start false, so the int.MinValue positions are never meant to be read as
        // real ranges.
        this.LeftPresserFootRangeValid = false;
        this.RightPresserFootRangeValid = false;
    }

    /// <summary>
    /// Creates an instance of <see cref="CombinedPresserFootRanges"/> and initializes its values
    /// </summary>
    public CombinedPresserFootRanges()
    {
        // A new instance starts in the same unset state that ResetValues produces.
        this.ResetValues();
    }

    /// <summary>
    /// Copy constructor - creates an instance of <see cref="CombinedPresserFootRanges"/> based on the values of another instance
    /// </summary>
    /// <param name="src">Source instance</param>
    public CombinedPresserFootRanges(CombinedPresserFootRanges src)
    {
        // This constructor does not call ResetValues. Every field ResetValues touches is taken
        // from src through CopyTo, so a field added to one method must be added to the other.
        src.CopyTo(this);
    }

    /// <summary>
    /// Copies all values to another instance
    /// </summary>
    /// <param name="dst">Destination instance</param>
    public void CopyTo(CombinedPresserFootRanges dst)
    {
        // Only the range bounds are assigned, so the destination keeps its own Parking, Moving and
        // MovingInlay members and only their values change.
        dst.Parking.LeftRangeBeginNic32 = this.Parking.LeftRangeBeginNic32;
        dst.Parking.LeftRangeEndNic32 = this.Parking.LeftRangeEndNic32;
        dst.Parking.RightRangeBeginNic32 = this.Parking.RightRangeBeginNic32;
        dst.Parking.RightRangeEndNic32 = this.Parking.RightRangeEndNic32;
        dst.Moving.LeftRangeBeginNic32 = this.Moving.LeftRangeBeginNic32;
        dst.Moving.LeftRangeEndNic32 = this.Moving.LeftRangeEndNic32;
        dst.Moving.RightRangeBeginNic32 = this.Moving.RightRangeBeginNic32;
        dst.Moving.RightRangeEndNic32 = this.Moving.RightRangeEndNic32;
        dst.MovingInlay.LeftRangeBeginNic32 = this.MovingInlay.LeftRangeBeginNic32;
        dst.MovingInlay.LeftRangeEndNic32 = this.MovingInlay.LeftRangeEndNic32;
        dst.MovingInlay.RightRangeBeginNic32 = this.MovingInlay.RightRangeBeginNic32;
        dst.MovingInlay.RightRangeEndNic32 = this.MovingInlay.RightRangeEndNic32;
        dst.LeftPresserFootRefPosNic32 = this.LeftPresserFootRefPosNic32;
        dst.RightPresserFootRefPosNic32 = this.RightPresserFootRefPosNic32;
        dst.LeftPresserFootRangeValid = this.LeftPresserFootRangeValid;
        dst.RightPresserFootRangeValid = this.RightPresserFootRangeValid;
    }
}
