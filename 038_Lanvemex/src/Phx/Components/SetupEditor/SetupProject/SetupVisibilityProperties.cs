namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Names the property of <see cref="SetupVisibility"/> that a Changed event reports.
    /// </summary>
    public enum SetupVisibilityProperties
    {
        ShowTakeDownAux,

        ShowTakeDownBelt,

        HasComb,

        ShowStitchLengthSecond,

        ShowReclaiming,

        ShowStitchLengthInMm,

        ShowAscon,

        ShowAsconLeftSide,

        ShowAsconRightSide,

        ShowYPI,

        ShowFournisseur,

        IsTandemMode,

        IsAdfMachine,

        ShowPresserFootCorrection
    }
}
