using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Classes;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	/// <summary>
	/// The fixed Guid gives this interface a stable identity for COM interop, so changing it breaks
	/// anything that looks the interface up by this value. Implementations must also raise
	/// PropertyChanged, because the interface inherits INotifyPropertyChanged.
	/// </summary>
	[Guid("D6FCC225-05D7-4B68-A991-207CB39563BF")]
	public interface ITechnicalProcessing : INotifyPropertyChanged
	{
		// ##############################################################################################################
		// M E M B E R   V A R I A B L E S
		// ##############################################################################################################
		#region Member Variables
		/// <summary>
		/// Event is fired if a new ProcessUnit starts its execution (activated by its parent node)
		/// Serves: to navigate the application to the relevant views
		/// </summary>
		event EventHandler<EventArgs<IProcessUnitItemWrapper>> ProcessUnitChanged;
		#endregion

		// ##############################################################################################################
		// P R O P E R T I E S ,   E V E N T S
		// ##############################################################################################################
		#region Properties
		/// <summary>
		/// Gets or sets the underlying pattern project.
		/// </summary>
		/// <seealso cref="IPatternProjectData"/>
		IPatternProjectData PatternData { get; set; }

		/// <summary>
		/// Gets or sets mode how ProcesUnits are executed
		/// </summary>
		/// <seealso cref="ProcessingWorkingMode"/>
		ProcessingWorkingMode WorkingMode { get; set; }

		/// <summary>
		/// Set InstanceTag
		/// Example: Workflows opened from another workflows (PartialExpand). These instances are tagged as auxiliary
		/// instance to avoid opening an application wide modal message let the other secondary instance to be trapped
		/// in the message or let the message to vanish before the user had a chance to read and react.
		/// </summary>
		/// <seealso cref="InstanceIdentification"/>
		InstanceIdentification InstanceId { get; set; }

		/// <summary>
		/// Structured as expandable node to group ProcessUnits
		/// </summary>
		/// <value>The auto expand process.</value>
		/// <seealso cref="IAutoExpandProcess"/>
		IAutoExpandProcess AutoExpandProcess { get; }

		/// <summary>
		/// Read-only, like AutoExpandProcess. WorkflowPartition lists Expand and Technic as the two
		/// non-empty partitions a process unit can be inserted into.
		/// </summary>
		IAutoTechnicProcess AutoTechnicProcess { get; }

		/// <summary>
		/// Represents marker of the current workflow ProcessUnit which should be executed or currently is executed
		/// </summary>
		/// <value>The current process unit.</value>
		/// <seealso cref="IProcessUnitItemWrapper"/>
		IProcessUnitItemWrapper CurrentProcessUnit { get; set; }

		/// <summary>
		/// Provides list of workflow names (e.g. for application menus to load a predefined standard workflow.
		/// </summary>
		/// <value>The default workflows.</value>
		IEnumerable<string> DefaultWorkflows { get; }

		/// <summary>
		/// Pattern model which is used by all workflow ProcessUnits as "source" and "destination".
		/// </summary>
		/// <value>The single pattern.</value>
		/// <seealso cref="ISinglePatternData"/>
		ISinglePatternData SinglePattern { get; set; }
		#endregion

		#region WorkfloMethods
		//--------------------------------------------------------------------------------------------------------------
		// W O R K F L O W   M E T H O D S
		// ------------------------------------------------------------------------------------
		#region Workflow methods
		/// <summary>
		/// Loads sequential list of ProcessUnits which represents technic workflow.
		/// </summary>
		/// <param name="filename">The filename.</param>
		/// <returns>true if xml workflow file could be loaded</returns>		
		bool LoadWorkflow(string filename);

		/// <summary>
		/// Loads the workflow.
		/// </summary>
		/// <param name="xmlWorkflow">The root XmlElement containing the Xml tree description for the workflow.</param>
		/// <returns>true if xml workflow file could be loaded</returns>
		bool LoadWorkflow(XElement xmlWorkflow);

		/// <summary>
		/// Save current workflow to xml file.
		/// </summary>
		/// <param name="filename">The file name specified where to save the workflow xml file.</param>
		/// <returns>true if xml export could successfully be exported to file</returns>
		bool SaveWorkflow(string filename);

		/// <summary>
		/// Gets or sets the filename of the last loaded workflow file.
		/// </summary>
		/// <value>The name of the workflow.</value>
		string WorkflowName { get; set; }

		/// <summary>
		/// Starts workflow from first or last ProcessUnit
		/// </summary>
		/// <seealso cref="ProcessingWorkingMode"/>
		void StartWorkflow();

		/// <summary>
		/// Stops workflow (interrupts processing)
		/// </summary>
		void StopWorkflow();

		/// <summary>
		/// Triggers the continuation of an interrupted workflow.
		/// </summary>
		void ContinueWorkflow();

		/// <summary>
		/// Cancels executed workflow by the user.
		/// </summary>
		void CancelWorkflow();

		/// <summary>
		/// Stops the execution of the specified process unit
		/// </summary>
		void KillCurrentTechnicRulethread();

		/// <summary>
		/// Removes the processUnit represented by the item wrapper from the model tree.
		/// </summary>
		/// <param name="itemWrapper">The item wrapper of process unit to remove.</param>
		void RemoveProcessUnit(IProcessUnitItemWrapper itemWrapper);

		/// <summary>
		/// Inserts a process unit to the specified partition at the specified position into the model tree.
		/// </summary>
		/// <param name="partition">The partition to insert the process unit to.</param>
		/// <param name="index">The index position inside the partition to insert the process unit.</param>
		/// <param name="itemWrapper">The item wrapper of process unit to insert.</param>
		void InsertProcessUnit(WorkflowPartition partition, int index, IProcessUnitItemWrapper itemWrapper);

		/// <summary>
		/// Moves a specified workflow process unit within the workflow list.
		/// </summary>
		/// <param name="sourceItemWrapper">The item wrapper of process unit to move.</param>
		/// <param name="targetItemWrapper">The item wrapper of process unit to move.</param>
		void MoveProcessUnit(IProcessUnitItemWrapper sourceItemWrapper, IProcessUnitItemWrapper targetItemWrapper);

		/// <summary>
		/// Generates string containing all kind of durations of the last execution (all processUnits)
		/// </summary>
		string GetRuntimeReport();
		#endregion
		#endregion

		#region ProcessUnitCalls
		// ------------------------------------------------------------------------------------
		// P R O C E S S   U N I T   C A L L S
		// ------------------------------------------------------------------------------------
		#region Process unit calls
		/// <summary>
		///   Immediately executes the current process unit.
		///   Note: The workflow engine processes (executes) the current process unit.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Thrown when a method is invoked in an invalid state.</exception>
		bool StartCurrentProcessUnit();
		#endregion
		#endregion

		#region PatternStates
		//--------------------------------------------------------------------------------------------------------------
		// P A T T E R N   S T A T E S
		// ------------------------------------------------------------------------------------
		#region Pattern states
		/// <summary>
		/// Represents pattern state container containing full lenght pattern with all colors expanded
		/// Writes in most technical workflows (KE-sequence)
		/// </summary>
		/// <seealso cref="IExpandedStateData"/>
		IExpandedStateData ExpandedState { get; }

		/// <summary>
		/// Represents pattern state container containing partially pattern with all colors expanded
		/// Writes in most technical workflows (KE-sequence)
		/// </summary>
		/// <seealso cref="IExpandedStateData"/>
		void SetPartialExpandedState(IExpandedStateData workingState);

		/// <summary>
		/// Represents pattern state container containing full lenght pattern with reduced number of colors.
		/// Represents last produced technic pattern.
		/// </summary>
		/// <seealso cref="ITechnicStateData"/>
		ITechnicStateData TechnicState { get; }
		#endregion
		#endregion
	}
}
