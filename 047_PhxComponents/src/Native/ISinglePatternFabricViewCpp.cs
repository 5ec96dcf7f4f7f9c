using System.Runtime.InteropServices;

namespace Phx.Components.Native
{
    /// <summary>
    /// The native fabric view of a single pattern's state (declared nowhere; the main fabric view
    /// and the scripting API's image export ask for it). Its members are those of the single
    /// pattern base. The id is chosen here (no file gives one); DIFactoryConfig.xml binds it to the
    /// fabric view renderer's stand-in.
    /// </summary>
    [Guid("883A2BCC-E209-45DD-9366-00125803730B")]
    public interface ISinglePatternFabricViewCpp : ISinglePatternFabricViewCppBase
    {
    }
}
