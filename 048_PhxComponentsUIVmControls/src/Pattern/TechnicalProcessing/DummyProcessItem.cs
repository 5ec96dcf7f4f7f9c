using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.TechnicalProcessing
{
    /// <summary>
    /// A placeholder process step. Every member returns a fixed value or an auto-property, and none
    /// runs any processing.
    /// </summary>
    class DummyProcessItem : BindingBase, IProcessUnitItemWrapper
    {
        #region interface IProcessUnitItemWrapper

        public void Start()
        {
            // Implementation is not needed, because it is only a dummy
        }

        /// <summary>
        /// Always reports false, because nothing runs.
        /// </summary>
        public bool StartAndWait()
        {
            // Implementation is not needed, because it is only a dummy
            return false;
        }

        public string InterfaceName => string.Empty;
        public bool IsFirstUnitOfSection => false;

        public void Cancel()
        {
            // Implementation is not needed, because it is only a dummy
        }

        public string UnitName { get; set; }

        public int Index { get; }

        public string BinaryFilename { get; }

        public string UnitTooltip { get; set; }

        public bool IsPauseBeforeRule { get; set; }

        public bool IsExpand { get; set; }

        public bool IsTechnic { get; set; }

        public ProcessUnitStates CurrentState { get; set; }

        public TimeSpan? RunTime { get; set; }

        public bool IsSkipped { get; set; }

        public IEnumerable<EvidenceMessage> Messages { get; set; }

        public bool IsUnitActive { get; set; }

        public bool IsUnitInactive { get; set; }

        public bool IsUnitRun { get; set; }

        public bool IsUnitRunTempData { get; set; }

        #endregion
    }
}
