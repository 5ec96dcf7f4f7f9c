namespace Phx.Components.UI.BasicControls.ActionCommands
{
	using System;

	/// <summary>
	/// Ribbon command wrapping a parameterless action.
	/// </summary>
	public class ActionRibbonCommand : ActionRibbonCommand<object>
	{
		/// <summary>
		/// The original action handler
		/// </summary>
		private readonly Action originalActionHandler;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionRibbonCommand" /> class.
		/// </summary>
		/// <param name="actionHandler">The action handler.</param>
		/// <param name="canExecuteHandler">The can execute handler.</param>
		/// <param name="registerToCommandManager">if set to <c>true</c> [register to command manager].</param>
		public ActionRibbonCommand(Action actionHandler, Predicate<object> canExecuteHandler = null, bool registerToCommandManager = true)
		{
			this.originalActionHandler = actionHandler;
			// Passes the caller's predicate and registration choice to Init; the action is reached
			// only through ActionWrapper.
			this.Init(new Action<object>(this.ActionWrapper), canExecuteHandler, registerToCommandManager);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionRibbonCommand" /> class.
		/// </summary>
		/// <param name="actionHandler">The action handler.</param>
		public ActionRibbonCommand(Action actionHandler)
        {
            this.originalActionHandler = actionHandler;
            // No predicate, and registration to CommandManager is requested as false.
            this.Init(new Action<object>(this.ActionWrapper), null, false);
        }

        /// <summary>
        /// Actions the wrapper.
        /// </summary>
        /// <param name="param">The param.</param>
        private void ActionWrapper(object param)
		{
			// The command parameter is discarded; a null actionHandler only surfaces here, when
			// the command runs.
			this.originalActionHandler.Invoke();
		}

		/// <summary>
		/// Triggers the <see cref="ActionRibbonCommand.ActionHandler"/> with parameter null.
		/// </summary>
		public void Execute()
		{
			// Parameterless overload for calls from code; null is passed as the parameter.
			this.Execute(null);
		}

		/// <summary>
		/// Triggers the <see cref="ActionRibbonCommand.CanExecuteHandler"/> with parameter null.
		/// </summary>
		/// <returns>
		/// The result of the <see cref="ActionRibbonCommand.CanExecuteHandler"/>.
		/// </returns>
		public bool CanExecute()
		{
			// Asks with a null parameter.
			return this.CanExecute(null);
		}
}
}
