/*
 * Holds the yarn-carrier swing setting of one color-parameter item, where null means unset. The
 * Swing setter records an undo task unless the owner is bare, marks the owner modified, flags
 * every single pattern of every order in the project as out of date, and raises Changed. GetSwing
 * resolves the effective value: the item's own swing, else its main item's for a sub item, else
 * the table default's, else default(SwingYc). Process replays recorded tasks for undo and redo.
 */
using System;
using System.Diagnostics;
using System.Xml.Linq;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
	internal partial class YarnCarrierParameterRef : IYarnCarrierParameterRef
	{
		#region Members

		[NotNull]
		private readonly TableItemRefColorParameter tableItemColorParameter;

		/// <summary>
		/// Null means unset, so GetSwing falls back to the main item or the table default.
		/// </summary>
		private SwingYc? swing;

		#endregion

		//#**********************************************************************
		//# Constructors
		//#**********************************************************************

		public YarnCarrierParameterRef(TableItemRefColorParameter tableItemColorParameter)
		{
			this.tableItemColorParameter = tableItemColorParameter;
		}

		//#**********************************************************************
		//# ICopyable
		//#**********************************************************************

		public void CopyTo(IYarnCarrierParameterRef target)
		{
			// Uses the target's setter, so copying, including copying null, is recorded and raises
			// the target's Changed event.
			target.Swing = this.swing;
		}

		//#**********************************************************************
		//# Events
		//#**********************************************************************

		#region Events

		#region Changed

		[NotNull]
		private readonly WeakEvent changedEvent = new WeakEvent();

		public event EventHandler<EventArgs<YarnCarrierParameterRefProperties>> Changed
		{
			add
			{
				this.changedEvent.Add(value);
			}
			remove
			{
				this.changedEvent.Remove(value);
			}
		}

		#endregion

		#endregion

		//#**********************************************************************
		//# Properties
		//#**********************************************************************

		#region Publics

		#region IsEmpty

		internal bool IsEmpty
		{
			get
			{
				// Swing is the only setting here, so the object is empty exactly when swing is
				// null.
				bool set = this.swing != null;
				return !set;
			}
		}

		#endregion

		#region Swing

		public SwingYc? Swing
		{
			get
			{
				return this.swing;
			}
			set
			{
				// Nullable comparison: null to null is no change, null to a value is a change.
				if (this.swing != value)
				{
					// Old value is recorded before assignment so undo can restore it.
					this.AddTransactionTask(this.swing, value, YarnCarrierParameterRefProperties.Swing);
					this.swing = value;
					this.tableItemColorParameter.SetModified();
					this.FireChangedEvent(YarnCarrierParameterRefProperties.Swing);
				}
			}
		}

		#endregion

		#region GetSwing

		public SwingYc GetSwing()
		{
			// Example: sub item (3, 2) without a swing and main item (3, 0) with a swing returns
			// the main item's swing. Only the main item's own value counts, not its fallback.
			if (this.swing != null)
			{
				return this.swing.Value;
			}

			if (this.tableItemColorParameter.IsSubItem)
			{
				TableItemRefColorParameter colorMain = this.tableItemColorParameter.MainItem;
				if ((colorMain != null) && (colorMain.YarnCarrier.Swing != null))
				{
					return colorMain.YarnCarrier.Swing.Value;
				}
			}

			// A null table, or an unset swing in the table default, gives default(SwingYc).
			return this.tableItemColorParameter.Table?.Default.YarnCarrier.Swing ?? default;
		}
		#endregion

		#endregion

		//#**********************************************************************
		//# Internals
		//#**********************************************************************

		#region FireChangedEvent

		private void FireChangedEvent(YarnCarrierParameterRefProperties property)
		{
			// Set OrderData IsOutOfDate to true, if data in this context was changed.
			if (this.tableItemColorParameter.Table != null)
			{
				// Any swing change marks every order's single patterns out of date, not just those
				// using this color.
				foreach (OrderData order in this.tableItemColorParameter.Table.PatternProject.PatternCollection.Orders)
				{
					foreach (SinglePatternData singlePattern in order.SinglePatterns)
					{
						if (singlePattern.TechnicState != null)
						{
							singlePattern.TechnicState.IsOutOfDate = true;
						}
						singlePattern.KnitProgram.IsKnitProgramOutOfDate = true;
					}
				}
			}

			// Listeners run after the out-of-date flags are set.
			this.changedEvent.FireEvent(this, new EventArgs<YarnCarrierParameterRefProperties>(property));
		}

		#endregion

		#region AddTransactionTask<T>

		private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			// Bare owners record no undo task.
			if (!this.tableItemColorParameter.IsBare)
			{
				// With no transaction manager instance nothing is recorded.
				TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
			}
		}

		#endregion

		//#**********************************************************************
		//# IDataContract
		//#**********************************************************************

		#region Process

		public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			if (dataTaskRef.Property is YarnCarrierParameterRefProperties property)
			{
				switch (property)
				{
					case YarnCarrierParameterRefProperties.Swing:
						// Undo restores OldValue, other process types apply NewValue, both through
						// the setter so flags and events follow again.
						this.Swing = processType == ProcessType.Undo ? ((IDataTaskRef<SwingYc?>)dataTaskRef).OldValue : ((IDataTaskRef<SwingYc?>)dataTaskRef).NewValue;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		#endregion
	}
}
