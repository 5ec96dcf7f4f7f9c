namespace Cps.Scripting
{
    using System;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

    /// <summary>
    /// A single shape of a line shape as a script sees it (written from ISingleShapeAutomation and
    /// LineShapeAutomation; no file held it): the view model stands in the data pool under Id, and
    /// its name is the name of its fabric piece (the name scripts match patterns by).
    /// </summary>
    class SingleShapeAutomation : ISingleShapeAutomation
    {
        internal SingleShapeAutomation(Guid id)
        {
            this.Id = id;
        }

        internal Guid Id { get; }

        private ISingleShapeDataViewModel SingleShape => Automation.DataPool[this.Id] as ISingleShapeDataViewModel;

        string ISingleShapeAutomation.Name
        {
            get => this.SingleShape?.FabricPieceViewModel.Name;
            set
            {
                if (Automation.IsLog) Console.WriteLine($"ISingleShapeAutomation.Name = {value}");
                this.SingleShape.FabricPieceViewModel.Name = value;
            }
        }

        string IAutomationBase.Help()
        {
            return Automation.HelpByRefelection<ISingleShapeAutomation>();
        }
    }
}
