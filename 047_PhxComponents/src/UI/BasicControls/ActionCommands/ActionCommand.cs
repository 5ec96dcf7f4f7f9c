namespace Phx.Components.UI.BasicControls.ActionCommands
{
	using System;

	/// <summary>
	/// This action command, containing a delegate executed on command invoke.
	/// </summary>
	public class ActionCommand : ActionCommand<object>
	{
		/// <summary>
		/// The original action handler
		/// </summary>
		private readonly Action originalActionHandler;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionCommand" /> class.
		/// </summary>
		/// <param name="actionHandler">The action handler.</param>
		/// <param name="canExecuteHandler">The can execute handler.</param>
		/// <param name="registerToCommandManager">if set to <c>true</c> [register to command manager].</param>
		public ActionCommand(Action actionHandler, Predicate<object> canExecuteHandler = null, bool registerToCommandManager = true)
		{
			// Init marks this a simple command, so CanExecute passes the parameter to the
			// predicate without a type check; a null predicate turns registration off despite the
			// true default.
			this.originalActionHandler = actionHandler;
			this.Init(new Action<object>(this.ActionWrapper), canExecuteHandler, registerToCommandManager);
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
		/// Triggers the <see cref="ActionCommand.ActionHandler"/> with parameter null.
		/// </summary>
		public void Execute()
		{
			this.Execute(null);
		}

		/// <summary>
		/// Triggers the <see cref="ActionCommand.CanExecuteHandler"/> with parameter null.
		/// </summary>
		/// <returns>
		/// The result of the <see cref="ActionCommand.CanExecuteHandler"/>.
		/// </returns>
		public bool CanExecute()
		{
			// The predicate, when present, receives null.
			return this.CanExecute(null);
		}
	}
}
