/*
 * Extends a pattern element with a jacquard start line, an ending line, a use-ending-line flag and
 * a step width; as ushort values, the lines and the width range from 0 to 65535.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.KnittingElements.MCJacquard;

[Guid("889D54E1-44E3-44E6-8475-F7122FC896F7")]
public interface IMcJacquardPatternElementData : IPatternElementData, IPhxCloneable<IMcJacquardPatternElementData>

{
    ushort JacquardStartLine { get; set; }

    ushort JacquardEndingLine { get; set; }

    bool JacquardUseEndingLine { get; set; }

    ushort JacquardStepWidth { get; set; }
}
