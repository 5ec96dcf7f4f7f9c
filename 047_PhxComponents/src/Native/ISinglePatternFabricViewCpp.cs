namespace Phx.Components.Native
{
    /// <summary>
    /// The native fabric view of a single pattern's state (declared nowhere; the scripting API's
    /// image export asks for it). Its members are those of the single pattern base. The native
    /// view is not here and the contract carries no Guid, so the factory gives none and the export
    /// reports false.
    /// </summary>
    public interface ISinglePatternFabricViewCpp : ISinglePatternFabricViewCppBase
    {
    }
}
