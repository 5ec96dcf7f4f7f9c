/*
 * Lets an object keep and later return one associated tree node, typed as object.
 */
namespace Phx.Components.UI.Views.GA_Processor
{
    public interface IGA_CanStoreTreeNode
    {
        object GetTreeNode();

        void SetTreeNode(object node);
    }
}
