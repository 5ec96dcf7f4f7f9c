/*
 * Holds one selectable single pattern for the selection dialog, deriving its Sintral file name
 * from inter-process settings and raising change notification through BindingBase when IsChecked
 * changes.
 */
using System;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Helper
{
    public class SinglePatternInfo : BindingBase
    {
        /// <summary>
        /// SintralName depends on two inter-process flags. Pattern only gives the pattern name, and
        /// both give fileName_patternName (Proj and Front give Proj_Front before sanitizing).
        /// Project only gives the file name, and with neither flag SintralName stays null.
        /// </summary>
        public SinglePatternInfo(
            string singlePatternName,
            int    singlePatternNumber, string fileName)
        {
            SinglePatternName = singlePatternName;
            bool useProjectName = InterProcessData.GetUseProjectNameInSintral();
            bool usePatternName = InterProcessData.GetUsePatternNameInSintral();

            if (usePatternName && !useProjectName)
            {
                SintralName = singlePatternName.MakeMachineCompatibleFilename();
            }
            else if (usePatternName)
            {
                SintralName = (fileName + "_" + singlePatternName).MakeMachineCompatibleFilename();
            }
            else if (useProjectName)
            {
                SintralName = fileName.MakeMachineCompatibleFilename();
            }


            SinglePatternNumber = singlePatternNumber;
        }

        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        internal IInterProcessData InterProcessData => DependencyInjectionFactory.GetInstance<IInterProcessData>();

        /// <summary>
        ///     Gets/sets the single pattern name.
        /// </summary>
        public string SinglePatternName { get; set; }

        public string SintralName { get; set; }

        /// <summary>
        ///     Gets/sets the single pattern number.
        /// </summary>
        public int SinglePatternNumber { get; set; }

        /// <summary>
        /// Set by CheckFileExisting.CheckFile when the archive holds a .sin entry for this
        /// pattern's number.
        /// </summary>
        public bool SintralFileExists { get; set; } = false;

        public bool IsEnable => SintralFileExists;

        private bool isChecked;
        /// <summary>
        ///     Gets/sets the value if the single pattern should be selected or not.
        /// </summary>
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                // Notification is raised only on an actual change, so assigning the same value
                // again does not refresh bindings.
                if (IsChecked != value)
                {
                    isChecked = value;
                    OnAutoPropertyChanged();
                }
            }
        }
    }
}
