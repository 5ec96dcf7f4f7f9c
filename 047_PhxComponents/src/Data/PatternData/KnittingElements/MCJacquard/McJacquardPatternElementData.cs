/*
 * Holds the settings of an MC jacquard pattern element: start line, ending line, a flag for using
 * the ending line, and step width. Each setter acts only when the value actually changes. It marks
 * the element modified, and if data-change events are enabled it asks the IMcJacquard service to
 * renumber StateData using all four current values. It then raises a change event for that one
 * property. PhxClone builds a copy either through the project's element collection or through a
 * full save-and-load round trip of the project. It then copies the four settings through the
 * setters.
 */
using System.Diagnostics;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using static Phx.Components.Infrastructure.ApplicationSettings;

namespace Phx.Components.Data.PatternData.KnittingElements.MCJacquard
{
    [DebuggerDisplay("MCJACPE: Key={Key}, Id={Id}")]
    internal class McJacquardPatternElementData : PatternElementData, IMcJacquardPatternElementData
    {
        private ushort jacquardStartLine;
        private ushort jacquardEndingLine;
        private bool jacquardUseEndingLine;
        private ushort jacquardStepWidth;

        /// <summary>
        /// Used by the stand-alone branch of PhxClone to create the new element before its project
        /// is loaded.
        /// </summary>
        public McJacquardPatternElementData()
            : base(true)
        {
        }

        public McJacquardPatternElementData(PatternProjectData patternProject)
            : base(patternProject)
        {
        }

        public override bool IsMcJacquard => true;

        public ushort JacquardStartLine
        {
            get => this.jacquardStartLine;
            set
            {
                // Assigning the current value is a no-op: nothing is marked modified, no
                // renumbering runs and no event fires.
                if (this.jacquardStartLine != value)
                {
                    this.jacquardStartLine = value;
                    this.SetModified();
                    // Renumber runs before the change event, so listeners already see the
                    // renumbered state. It always receives all four settings, so the order in
                    // which callers set them decides which intermediate combinations get
                    // renumbered.
                    if (ApplicationConfiguration.IsDataChangeEventEnabled)
                    {
                        DependencyInjectionFactory.GetInstance<IMcJacquard>()
                            .Renumber(this.StateData, this.JacquardStartLine, this.JacquardEndingLine, this.JacquardStepWidth, this.JacquardUseEndingLine);
                    }

                    this.FireChangeEvent(PatternElementDataProperties.JacquardStartLine);
                }
            }
        }

        public ushort JacquardEndingLine
        {
            get => this.jacquardEndingLine;
            set
            {
                if (this.jacquardEndingLine != value)
                {
                    this.jacquardEndingLine = value;
                    this.SetModified();
                    if (ApplicationConfiguration.IsDataChangeEventEnabled)
                    {
                        DependencyInjectionFactory.GetInstance<IMcJacquard>()
                            .Renumber(this.StateData, this.JacquardStartLine, this.JacquardEndingLine, this.JacquardStepWidth, this.JacquardUseEndingLine);
                    }

                    this.FireChangeEvent(PatternElementDataProperties.JacquardEndingLine);
                }
            }
        }

        public bool JacquardUseEndingLine
        {
            get => this.jacquardUseEndingLine;
            set
            {
                if (this.jacquardUseEndingLine != value)
                {
                    this.jacquardUseEndingLine = value;
                    this.SetModified();
                    if (ApplicationConfiguration.IsDataChangeEventEnabled)
                    {
                        DependencyInjectionFactory.GetInstance<IMcJacquard>()
                            .Renumber(this.StateData, this.JacquardStartLine, this.JacquardEndingLine, this.JacquardStepWidth, this.JacquardUseEndingLine);
                    }

                    this.FireChangeEvent(PatternElementDataProperties.JacquardUseEndingLine);
                }
            }
        }

        public ushort JacquardStepWidth
        {
            get => this.jacquardStepWidth;
            set
            {
                if (this.jacquardStepWidth != value)
                {
                    this.jacquardStepWidth = value;
                    this.SetModified();
                    if (ApplicationConfiguration.IsDataChangeEventEnabled)
                    {
                        DependencyInjectionFactory.GetInstance<IMcJacquard>()
                            .Renumber(this.StateData, this.JacquardStartLine, this.JacquardEndingLine, this.JacquardStepWidth, this.JacquardUseEndingLine);
                    }

                    this.FireChangeEvent(PatternElementDataProperties.JacquardStepWidth);
                }
            }
        }

        public IMcJacquardPatternElementData PhxClone()
        {
            // Stays set across both branches and across the four setter calls below. It is cleared
            // only just before ResetChanges.
            IoStatus.IsLoadingOrCloningActive = true;
            McJacquardPatternElementData elementData;
            if (!this.IsStandAlone)
            {
                // When the element belongs to a project, the clone is created in the same
                // collection with the same needle and row counts, and the base data is copied with
                // CopyTo.
                elementData = this.patternProject.PatternElementCollection.CreateMcJacquardPatternElement();
                elementData.CreatePatternElement(this.stateData.NrOfNeedles, this.stateData.NrOfRows);
                this.CopyTo(elementData);
            }
            else
            {
                // When the element is stand-alone, the whole project is serialized with the latest
                // schema into a temporary YElement and loaded into the new element's own project.
                // The used information is then recomputed from the loaded state.
                elementData = new McJacquardPatternElementData();
                var schema = new StorageSchema();
                schema.LoadLatestSchema();
                var yElement = new YElement("Clone");
                this.patternProject.Save(schema, yElement);
                elementData.PatternProject.Load(yElement);
                elementData.StateData.UpdateUsedInformation();
            }

            // These go through the setters, so on the clone any value that differs can trigger
            // Renumber (when enabled) and a change event.
            elementData.JacquardStartLine = this.jacquardStartLine;
            elementData.JacquardEndingLine = this.jacquardEndingLine;
            elementData.JacquardStepWidth = this.jacquardStepWidth;
            elementData.JacquardUseEndingLine = this.jacquardUseEndingLine;
            IoStatus.IsLoadingOrCloningActive = false;
            // Called last, after every value has been assigned to the clone.
            elementData.StateData.ResetChanges();

            return elementData;
        }
    }
}
