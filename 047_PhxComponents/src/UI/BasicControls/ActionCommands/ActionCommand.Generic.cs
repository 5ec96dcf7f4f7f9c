namespace Phx.Components.UI.BasicControls.ActionCommands
{
	using System;
	using System.Windows.Input;

	/// <summary>
	/// This action command, containing a delegate executed on command invoke.
	/// </summary>
	/// <typeparam name="T">The type of the argument</typeparam>
	public class ActionCommand<T> : ICommand
	{
		#region Private Fields

		/// <summary>
		/// Indicates whether this command has been registered to <see cref="CommandManager.RequerySuggested"/>.
		/// </summary>
		private bool registeredToCommandManager;

		/// <summary>
		/// Indicates whether this command is simple, <see cref="Init"/>.
		/// </summary>
		private bool isSimpleCommand;

		#endregion Private Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionCommand{T}"/> class.
		/// </summary>
		/// <param name="actionHandler">The action handler.</param>
		/// <param name="canExecuteHandler">The can execute handler.</param>
		/// <param name="registerToCommandManager">if set to <c>true</c> [register to command manager].</param>
		public ActionCommand(Action<T> actionHandler, Predicate<T> canExecuteHandler = null, bool registerToCommandManager = true)
		{
			// Without a predicate the command is always executable, so registration is turned off
			// and CanExecuteChanged subscribers are never notified.
			this.registeredToCommandManager = registerToCommandManager;
			this.ActionHandler = actionHandler;
			this.CanExecuteHandler = canExecuteHandler;

			//In this case, there is no condition defined. 

			if (this.CanExecuteHandler == null)
			{
				//There is no condition handler.
				//This means the command can always be executed.
				//Disable CommandManager registration.
				this.registeredToCommandManager = false;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionCommand{T}"/> class without a can execute handler.
		/// </summary>
		/// <param name="actionHandler">The action handler.</param>
		public ActionCommand(Action<T> actionHandler)
		{
			this.ActionHandler = actionHandler;
			this.registeredToCommandManager = false;
			this.CanExecuteHandler = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionCommand{T}"/> class for derived commands.
		/// </summary>
		protected ActionCommand()
		{

		}

		#endregion Constructors

		#region Event handlers

		/// <summary>
		/// Occurs when [can execute changed].
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add
			{
				// Subscriptions reach CommandManager.RequerySuggested only when registered;
				// otherwise they are dropped.
				if (this.registeredToCommandManager)
				{
					CommandManager.RequerySuggested += value;
				}
			}
			remove
			{
				// Uses the same flag as add, which only the constructors and Init set, so each
				// removal matches its earlier add.
				if (this.registeredToCommandManager)
				{
					CommandManager.RequerySuggested -= value;
				}
			}
		}

		#endregion Event handlers

		#region Properties

		/// <summary>
		/// Gets the action handler.
		/// </summary>
		public Action<T> ActionHandler { get; private set; }

		/// <summary>
		/// Gets the can execute handler.
		/// </summary>
		public Predicate<T> CanExecuteHandler { get; private set; }

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Triggers the <see cref="ActionCommand{T}.ActionHandler"/> with parameter of type T.
		/// </summary>
		/// <param name="parameter">
		/// Data used by the command. If the command does not require data to be passed,
		/// this object can be set to a null reference.
		/// </param>
		public void Execute(object parameter)
		{
			// A parameter that is not a T, including null, runs the action with default(T); e.g.
			// an ActionCommand<int> executed with "5" receives 0.
			if (parameter is T)
			{
				var obj = (T)parameter;
				ActionHandler?.Invoke(obj);
				return;
			}
			ActionHandler?.Invoke(default);
		}

		/// <summary>
		/// Invokes <see cref="ActionCommand{T}.CanExecuteHandler"/> with parameter of type T.
		/// </summary>
		/// <param name="parameter">
		/// Data used by the command. If the command does not require data to be passed,
		/// this object can be set to a null reference.
		/// </param>
		/// <returns>
		/// <c>true</c> if this command can be executed; otherwise, <c>false</c>.
		/// </returns>
		public bool CanExecute(object parameter)
		{
			if (this.isSimpleCommand)
			{
				// With no predicate this evaluates to true. Otherwise the parameter is cast
				// unchecked, so null reaches the predicate as is and a non-null parameter of
				// another type throws InvalidCastException.
				return this.CanExecuteHandler == null ? this.CanExecuteHandler == null : this.CanExecuteHandler((T)parameter);
			}

			if (this.CanExecuteHandler != null)
			{
				// Here a mismatched or null parameter means not executable; e.g. CanExecute(null)
				// on an ActionCommand<string> with a predicate returns false without calling it.
				if (parameter is T)
				{
					var obj = (T)parameter;
					return this.CanExecuteHandler(obj);
				}
				return false;
			}

			// No predicate: always executable.
			return true;
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// Initializes this ActionCommand with specified execute and canExecute methods.
		/// Used for cases when you want to use parameterless delegates.
		/// </summary>
		/// <param name="action">Delegate to execute when Execute is called on the command.</param>
		/// <param name="canExecuteHandler">Delegate that evaluates whether the command can be executed.
		/// Can be null, if the command can always be executed.</param>
		/// <param name="registerToCommandManager">if set to <c>true</c> [register to command manager].</param>
		protected void Init(Action<T> action, Predicate<T> canExecuteHandler, bool registerToCommandManager)
		{
			this.registeredToCommandManager = registerToCommandManager;
			this.ActionHandler = action;
			this.CanExecuteHandler = canExecuteHandler;

			// Switches CanExecute to the unchecked path above, which the parameterless wrappers
			// rely on to pass null.
			this.isSimpleCommand = true;

			//In this case, there is no condition defined.
			if (this.CanExecuteHandler == null)
			{
				//There is no condition handler.
				//This means the command can always be executed.
				//Disable CommandManager registration.
				this.registeredToCommandManager = false;
			}
		}

		#endregion Protected Methods
	}
}
