/*
 * Binds a recolor-design state to the order passed at construction and looks up machine data,
 * configuration and the module, color-arrangement and module-arrangement collections through that
 * order's pattern collection or pattern project. PatternProject is read from the order, so lookups
 * via this.PatternProject and via order.PatternProject reach the same project.
 */
using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.State
{
    using KnittingElements;

    class RecolorDesignStateData : StateDataBase, IRecolorDesignStateData
    {
        /// <summary>
        /// Set once in the constructor, and every lookup below goes through it, so it must not be
        /// null.
        /// </summary>
        private readonly OrderData order;

        public RecolorDesignStateData([NotNull] OrderData order)
        {
            this.order = order;
        }

        IOrderData IRecolorDesignStateData.Order => order;

        [NotNull]
        internal OrderData Order => order;

        protected override string TemporaryFileName => String.Empty;

        public override StateKind StateKind => StateKind.RecolorDesign;

        /// <summary>
        /// The empty override means calls to mark this state modified have no effect.
        /// </summary>
        public override void SetModified() {}

        internal override PatternProjectData PatternProject => Order.PatternProject;

        /// <summary>
        /// PatternCollection is read without a null check, so the order must have one before this
        /// is called.
        /// </summary>
        public override IMachineData FindMachineData()
        {
            return order.PatternCollection.MachineData;
        }

        public override IConfigurationData FindConfigurationData()
        {
            return order.PatternCollection.PatternConfiguration;
        }

        public override IModuleCollection FindModulesDataPresenter()
        {
            return order.PatternProject.ModuleCollection;
        }

        public override IColorArrangementCollection FindColorArrangementDataPresenter()
        {
            return this.PatternProject.ColorArrangementCollection;
        }

        public override IModuleArrangementCollection FindModuleArrangementDataPresenter()
        {
            return this.PatternProject.ModuleArrangementCollection;
        }

        public override bool IsStateKw => false /* this.PatternProject.ProjectKind == PatternProjectKind.Jacquard: other version, no such member here */;
    }
}
