namespace Phx.Components.UI.BasicControls.Helpers.DragDrop
{
    /// <summary>
    /// Class for handling passing parameters to dragdrop target
    /// </summary>
    public class DropParameter
    {
        /// <summary>
        /// constructor for dropparameter
        /// </summary>
        /// <param name="sourceItem">source data</param>
        /// <param name="targetItem">target data</param>
        public DropParameter(object sourceItem, object targetItem)
        {
            // This overload leaves TargetProperty null, so consumers must handle a null target
            // property.
            SourceItem = sourceItem;
            TargetItem = targetItem;
        }

        /// <summary>
        /// constructor for dropparameter
        /// </summary>
        /// <param name="sourceItem">source data</param>
        /// <param name="targetItem">target data</param>
        /// <param name="targetProperty"></param>
        public DropParameter(object sourceItem, object targetItem, object targetProperty)
        {
            SourceItem = sourceItem;
            TargetItem = targetItem;
            TargetProperty = targetProperty;
        }

        public object SourceItem { get; }

        public object TargetItem { get; }

        public object TargetProperty { get; }
    }
}
