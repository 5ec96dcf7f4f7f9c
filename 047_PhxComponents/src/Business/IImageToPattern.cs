namespace Phx.Components.Business;

using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System.Runtime.InteropServices;

/// <summary>
/// Writes an image into a pattern element within a design state. Insert begins at the start and
/// fills toward the left bottom line, while InsertColorToPosition places colour at a given needle
/// number and row number.
/// </summary>
[Guid( "37A57758-D453-43CE-ADC8-917B4EA35F71" )]
public interface IImageToPattern
{
    /// <summary>
    /// Inserts the image into the specified pattern element from the beginning to the left bottom line.
    /// </summary>
    /// <param name="designState">State of the design.</param>
    /// <param name="pe">The pattern element.</param>
    void Insert( IDesignStateData designState, IPatternElementData pe );

    /// <summary>
    /// Inserts the color to the indicated position.
    /// </summary>
    /// <param name="designState">State of the design.</param>
    /// <param name="pe">The pattern element.</param>
    /// <param name="targetNeedleNr">The target needle nr.</param>
    /// <param name="targetRowNr">The target row nr.</param>
    void InsertColorToPosition( IDesignStateData designState, IPatternElementData pe, int targetNeedleNr, int targetRowNr );
}
