namespace Phx.Components.Business
{
    /// <summary>
    /// The kind of a form piece of a doubled (Kw) fabric: the base form, a piece folded to the left
    /// or right (also its second or single-layer part), an unfolded piece, a collar, a doubled part
    /// or a filling.
    /// </summary>
    public enum KwFormPieceType
    {
        BaseForm,

        Unfolded,

        FoldedLeft,

        FoldedLeftSecond,

        FoldedLeftSingleLayer,

        FoldedRight,

        FoldedRightSecond,

        FoldedRightSingleLayer,

        Collar,

        DoubledPart,

        Filling,
    }
}
