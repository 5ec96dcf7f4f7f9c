using System.Security.Cryptography;

namespace Phx.Components.Data.Templates
{
    public sealed partial class GksTemplateSetter93 : IGksTemplateSetter
    {
    }
}
