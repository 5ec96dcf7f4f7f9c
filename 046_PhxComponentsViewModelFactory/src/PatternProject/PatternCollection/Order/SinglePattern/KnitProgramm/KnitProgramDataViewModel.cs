using System;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.KnitProgramm
{
	/// <summary>
	/// KnitProgramData ViewModel
	/// </summary>
	public class KnitProgramDataViewModel : RepositoryBindingBase, IKnitProgramDataViewModel
	{
		/// <summary>
		/// Subscribers to Changed are held through this weak event, so a listener that is never
		/// unsubscribed can still be collected.
		/// </summary>
		private readonly UiWeakEvent knitProgramChangeWeakEvent = new UiWeakEvent("KnitProgram Change Event");

		/// <summary>
		/// Initializes a new instance of the <see cref="KnitProgramDataViewModel"/> class.
		/// </summary>
		/// <param name="parentViewModel">The SinglePattern View Model</param>
		/// <param name="knitProgram">The KnitProgram Model</param>
		public KnitProgramDataViewModel(SinglePatternDataViewModel parentViewModel, IKnitProgramData knitProgram)
		{
			ParentViewModel = parentViewModel;
			KnitProgram = knitProgram;
			// Detached in Cleanup, together with clearing the weak event's subscribers.
			KnitProgram.Changed += OnDataChanged;
		}

		public bool IsJacquardFileExist => KnitProgram.IsJacquardFileExist;

		/// <summary>
		/// Gets or sets a value indicating whether the knit program is out of date.
		/// </summary>
		public bool IsKnitProgramOutOfDate
		{
			get
			{
				return KnitProgram.IsKnitProgramOutOfDate;
			}

			set
			{
				// Equal values are skipped, so no empty transaction is recorded on the undo stack.
				if (this.IsKnitProgramOutOfDate != value)
				{
					// The assignment runs inside a transaction so it can be undone; the model's
					// Changed event then raises PropertyChanged through OnDataChanged, not this
					// setter.
					TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => KnitProgram.IsKnitProgramOutOfDate = value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the Sintral check of the knit program is out of date.
		/// </summary>
		public bool IsKnitProgramSintralCheckOutOfDate
		{
			get
			{
				return KnitProgram.IsKnitProgramSintralCheckOutOfDate;
			}

			set
			{
				if (this.IsKnitProgramSintralCheckOutOfDate != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => KnitProgram.IsKnitProgramSintralCheckOutOfDate = value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the knit program is Modified.
		/// </summary>
		public bool IsKnitProgramModified
		{
			get
			{
				return KnitProgram.IsKnitProgramModified;
			}

			set
			{
				if (this.IsKnitProgramModified != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => KnitProgram.IsKnitProgramModified = value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the knit program is checked with Sintral.
		/// </summary>
		public bool IsKnitProgramSintralChecked
		{
			get
			{
				return KnitProgram.IsKnitProgramSintralChecked;
			}

			set
			{
				if (this.IsKnitProgramSintralChecked != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => KnitProgram.IsKnitProgramSintralChecked = value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the knit program has no error or warnings in Sintral Check.
		/// </summary>
		public bool IsKnitProgramSintralCheckErrorFree
		{
			get
			{
				return KnitProgram.IsKnitProgramSintralCheckErrorFree;
			}

			set
			{
				if (this.IsKnitProgramSintralCheckErrorFree != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => KnitProgram.IsKnitProgramSintralCheckErrorFree = value);
				}
			}
		}


		public bool IsSetupFileExist => KnitProgram.IsSetupFileExist;

		public bool IsSintralFileExist => KnitProgram.IsSintralFileExist;

		public bool IsWktFileExist => KnitProgram.IsWktFileExist;

		public string JacquardFileName => KnitProgram.JacquardFileName;

		/// <summary>
		/// Gets the KnitProgram Model
		/// </summary>
		public IKnitProgramData KnitProgram { get; }

		/// <inheritdoc />
		public SinglePatternDataViewModel ParentViewModel { get; }

		public string SetupFileName => KnitProgram.SetupFileName;

		public ISinglePatternDataViewModel SinglePatternDataViewModel => ParentViewModel;

		public string SintralFileName => KnitProgram.SintralFileName;

		public string WktFileName => KnitProgram.WktFileName;

		/// <inheritdoc />
		public override void Cleanup()
		{
			KnitProgram.Changed -= OnDataChanged;
			knitProgramChangeWeakEvent.Clear();
		}

		/// <summary>
		/// Occurs when the knit program changed
		/// </summary>
		public event EventHandler<EventArgs<KnitProgramProperties>> Changed
		{
			// Handlers are stored only in the weak event, not in a normal delegate field.
			add { this.knitProgramChangeWeakEvent.Add(value); }
			remove { this.knitProgramChangeWeakEvent.Remove(value); }
		}

		/// <inheritdoc />
		public override void ChangeLanguage()
		{
			this.OnPropertyChanged(() => Translation);
		}

		private void OnDataChanged(object sender, EventArgs<KnitProgramProperties> e)
		{
			switch (e.Argument)
			{
				case KnitProgramProperties.IsKnitProgramOutOfDate:
					this.OnPropertyChanged(() => IsKnitProgramOutOfDate);
					break;

				case KnitProgramProperties.IsKnitProgramSintralCheckOutOfDate:
					this.OnPropertyChanged(() => IsKnitProgramSintralCheckOutOfDate);
					break;

				// Both extras cases refresh all four file-exists flags, because either one can
				// affect any of the files.
				// case KnitProgramProperties.ExtrasExist: (other version)
				// 	this.OnPropertyChanged(() => IsJacquardFileExist);
				// 	this.OnPropertyChanged(() => IsSetupFileExist);
				// 	this.OnPropertyChanged(() => IsSintralFileExist);
				// 	this.OnPropertyChanged(() => IsWktFileExist);
				// 	break;

				// case KnitProgramProperties.ExtrasChanged: (other version)
				// 	this.OnPropertyChanged(() => IsJacquardFileExist);
				// 	this.OnPropertyChanged(() => IsSetupFileExist);
				// 	this.OnPropertyChanged(() => IsSintralFileExist);
				// 	this.OnPropertyChanged(() => IsWktFileExist);
				// 	break;

				case KnitProgramProperties.IsKnitProgramModified:
					this.OnPropertyChanged(() => IsKnitProgramModified);
					break;
				
				case KnitProgramProperties.IsKnitProgramSintralCheckErrorFree:
					this.OnPropertyChanged(() => IsKnitProgramSintralCheckErrorFree);
					break;
				
				case KnitProgramProperties.IsKnitProgramSintralChecked:
					this.OnPropertyChanged(() => IsKnitProgramSintralChecked);
					break;
			}

			// Forwarded for every argument, including values that no case above handles, and only
			// after the matching property notifications have been raised.
			knitProgramChangeWeakEvent.FireEvent(this, new EventArgs<KnitProgramProperties>(e.Argument));
		}
	}
}
