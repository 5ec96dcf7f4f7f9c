#nullable enable
using Phx.Components.Data;
using Phx.Components.Data.DataTable;
using Phx.Components.Data.DataTable.Dose;
using Phx.Components.Data.DataTable.Favorites;
using Phx.Components.Data.DataTable.Favorites.Locking;
using Phx.Components.Data.DataTable.FileReference.Database;
using Phx.Components.Data.DataTable.Fiir;
using Phx.Components.Data.DataTable.InitHandling.FrontseparationList;
using Phx.Components.Data.DataTable.Machine;
using Phx.Components.Data.DataTable.SpecialFeaturesOfAreas;
using Phx.Components.Data.DataTable.SpecialFeaturesOfAreas.Dialog;
using Phx.Components.Data.Dimension;
using Phx.Components.Data.Internal;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Global;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Security;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Sintral;
using Phx.Components.Framework.Logging;
using Phx.Components.Knitlib;
using Phx.Components.Technic.Designer.LocalView;
using ReactiveUI;
using System.Diagnostics.CodeAnalysis;
using Phx.Components.Data.DataTable.Global;
using Phx.Components.Technic.Designer.KnitView;

namespace Phx.Components.Technic
{
    internal partial class CreateSintral : ICreateSintral
    {
    }
}
