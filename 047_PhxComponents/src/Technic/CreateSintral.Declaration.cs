#nullable enable
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Technic
{
    internal partial class CreateSintral : ICreateSintral
    {
    }
}
