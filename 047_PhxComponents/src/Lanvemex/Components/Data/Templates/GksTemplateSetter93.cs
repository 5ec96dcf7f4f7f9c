using System.Security.Cryptography;
using Lanvemex.CIM.Branding;
using Phx.Components.Data.Document.Abstraction;
using Phx.Components.Data.Document.Blocks.Element.Shape;
using Phx.Components.Data.Document.Blocks.Element.Shape.Components;
using Phx.Components.Data.Document.Blocks.Element.Shape.Components.Data;
using Phx.Components.Data.Document.Blocks.Element.Shape.Components.Drawing;
using Phx.Components.Data.Document.Blocks.Element.Shape.Components.Linear;
using Phx.Components.Data.Document.Blocks.Element.Transform;
using Phx.Components.Data.Document.Entities;
using Phx.Components.Data.Document.Structures;
using Phx.Components.Data.Document.Structures.Base;
using Phx.Components.Data.Templates.Abstraction;
using Lanvemex.Data.Extensions;
using ScriptEngine.Abstraction.Interfaces;

namespace Phx.Components.Data.Templates
{
    public sealed partial class GksTemplateSetter93 : IGksTemplateSetter
    {
    }
}
