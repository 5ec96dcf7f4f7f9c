namespace Phx.Components.UI.VmControls.Common.JacquardColorSequence;

/// <summary>
/// Defines in which mode you can draw in the <see cref="JacquardColorSequenceControl"/>
/// </summary>
public enum JacquardColorSequenceControlMode
{
    /// <summary>
    /// Draw with the pencil in the first <see cref="ColorSequenceControl"/> when in mode <see cref="JacquardColorSequenceControlMode.DrawWithJaquard"/> or <see cref="JacquardColorSequenceControlMode.DrawWithJaquardColor"/>
    /// </summary>
    FirstColorSequence,

    /// <summary>
    /// Draw with the pencil in the second <see cref="ColorSequenceControl"/> when in mode <see cref="JacquardColorSequenceControlMode.DrawWithJaquard"/> or <see cref="JacquardColorSequenceControlMode.DrawWithJaquardColor"/>
    /// </summary>
    SecondColorSequence,

    /// <summary>
    /// Draw an area in the first color sequence with pencil
    /// and draw an area in the second color sequence with mouseclick
    /// </summary>
    DrawWithJaquard,

    /// <summary>
    /// Draw an area in the first color sequence with pencil
    /// and draw an area in the second color sequence with mouseclick
    /// </summary>
    DrawWithJaquardColor
}
