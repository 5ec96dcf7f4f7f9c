using System.Security.Cryptography;
using Lanvemex.CIM.Branding;
using Lanvemex.Components.Data.Document.Abstraction;
using Lanvemex.Components.Data.Document.Blocks.Element.Shape;
using Lanvemex.Components.Data.Document.Blocks.Element.Shape.Components;
using Lanvemex.Components.Data.Document.Blocks.Element.Shape.Components.Data;
using Lanvemex.Components.Data.Document.Blocks.Element.Shape.Components.Drawing;
using Lanvemex.Components.Data.Document.Blocks.Element.Shape.Components.Linear;
using Lanvemex.Components.Data.Document.Blocks.Element.Transform;
using Lanvemex.Components.Data.Document.Entities;
using Lanvemex.Components.Data.Document.Structures;
using Lanvemex.Components.Data.Document.Structures.Base;
using Lanvemex.Components.Data.Templates.Abstraction;
using Lanvemex.Data.Extensions;
using ScriptEngine.Abstraction.Interfaces;

namespace Lanvemex.Components.Data.Templates
{
    public sealed partial class GksTemplateSetter93 : IGksTemplateSetter
    {
    }
}
