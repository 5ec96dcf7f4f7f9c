namespace Phx.Components.Business
{
    /// <summary>
    /// The contract ObjectTransfer names (declared nowhere); it asks for no members.
    /// </summary>
    internal interface IObjectTransfer
    {
    }
}
