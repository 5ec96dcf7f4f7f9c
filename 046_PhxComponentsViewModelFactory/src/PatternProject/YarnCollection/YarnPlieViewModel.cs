/*
 * View model for one plie of a yarn type, kept in step with its IYarnPlieData. The constructor
 * subscribes to the data's Changed and StartsCollectionChanged events, wraps every existing start
 * parameter in a view model, and creates the standard and rope model view models. Edits such as
 * changing the model or the plie count run inside an EditYarns transaction and through the parent
 * YarnTypeViewModel's UpdateYarn, and end with the parent applying the plie layout. Data events,
 * start and model changes are all passed up to the parent. Cleanup reverses the subscriptions and
 * cleans up every child view model.
 */
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Data.PatternData.Yarn.Elements.PlieModels;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieModels;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieParameter;
using Phx.Components.ViewModelFactory.StaticRepositories.PlieModelKind;
using static Phx.Components.ViewModelFactory.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection
{
	public class YarnPlieViewModel : BindingBase, IYarnPlieViewModel, ICleanup
	{
		/// <summary>
		/// Backing field for Index, which only this assembly may set.
		/// </summary>
		private int index;

		private readonly UiWeakEvent changedUiWeakEvent = new UiWeakEvent();

		public ObservableCollection<IPlieStartParameterViewModel> PlieStartItems { get; }
		[NotNull]
		public IYarnTypeViewModel YarnTypeViewModel => ParentViewModel;

		/// <summary>
		/// Keeps PlieStartItems matched to the data's Starts. An added start gets a new view model;
		/// a removed start is found by comparing PlieStartParameter with the removed data, then
		/// cleaned up and dropped, and nothing happens if none matches. The parent is told about
		/// every change type.
		/// </summary>
		private void OnPlieStartCollectionChanged(object sender, EventArgs<YarnPlieDataStartsCollectionChangeType, IPlieStartParameterData> e)
		{
			switch (e.FirstArgument)
			{
				case YarnPlieDataStartsCollectionChangeType.Added:
				{
					this.PlieStartItems.Add(new PlieStartParameterViewModel(this, e.SecondArgument));

					break;
				}
				case YarnPlieDataStartsCollectionChangeType.Removed:
				{
					var plieStartParameterViewModel = this.PlieStartItems.FirstOrDefault(itm => itm.PlieStartParameter == e.SecondArgument);
					if (plieStartParameterViewModel != null)
					{
						((PlieStartParameterViewModel)plieStartParameterViewModel).Cleanup();
						this.PlieStartItems.Remove(plieStartParameterViewModel);
					}
					break;
				}
			}

			this.ParentViewModel.PlieChanged(this, e.FirstArgument);
		}

		[NotNull]
		[UsedImplicitly]
		public YarnTypeViewModel ParentViewModel { get; }

		public void AddOrRemovePlie(int oldValue, int newValue)
		{
			// The whole resize forms one EditYarns transaction, so all starts added or removed and
			// the layout update are recorded together.
			TransactionManagerHelper.UseTransaction(TransactionId.EditYarns, delegate
			{
				this.UpdateYarn(delegate
				{
					if (newValue < oldValue)
					{
						// Removes from the end: oldValue 3 and newValue 1 run for i = 3 and 2,
						// taking off the last start twice.
						for (var i = oldValue; i > newValue; i--)
						{
							this.Plie.RemovePlieStartParameter(this.Plie.Starts.LastOrDefault());
						}

						this.ParentViewModel.ApplyPlieLayout();
					}
					else
					{
						// Appends starts numbered by i: oldValue 1 and newValue 3 add starts with
						// Index 1 and 2. Equal values add nothing but still reapply the layout.
						for (var i = oldValue; i < newValue; i++)
						{
							var plieStartParameterData = this.Plie.CreateNewPlieStartParameter();
							plieStartParameterData.Index = i;
							this.Plie.AddPlieStartParameter(plieStartParameterData);
						}

						this.ParentViewModel.ApplyPlieLayout();
					}
				});
			});
		}

		public event EventHandler<EventArgs<YarnPlieDataProperties>> Changed
		{
			add => this.changedUiWeakEvent.Add(value);
			remove => this.changedUiWeakEvent.Remove(value);
		}

		public IYarnPlieModelRopeViewModel YarnPlieModelRopeViewModel { get; }
		[NotNull]
		public ReadOnlyObservableCollection<IPlieStartParameterViewModel> PlieStartCollection { get; }
		[NotNull]
		public IPlieModelKindViewModel PlieModelKindViewModel => ViewModel.Factory.GetPlieModelKindViewModel();
		public IYarnPlieModelStandardViewModel YarnPlieModelStandardViewModel { get; }
		[NotNull]
		public IYarnPlieData Plie { get; }

		[UsedImplicitly]
		public PlieModelKind PlieModel
		{
			get => this.Plie.Model;
			set
			{
				// An unchanged value opens no transaction. The PlieModel notification comes from
				// PlieOnChanged once the data reports Model, not from this setter.
				if (this.PlieModel != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.EditYarns, delegate
					{
						this.UpdateYarn(delegate
						{
							this.Plie.Model = value;
							this.ParentViewModel.ApplyPlieLayout();
						});
					});
				}
			}
		}
		public int Index
		{
			get
			{
				return this.index;
			}
			internal set
			{
				// Notifies only when the value really changes.
				if (this.Index != value)
				{
					this.index = value;

					this.OnAutoPropertyChanged();
				}
			}
		}

		public YarnPlieViewModel([NotNull] YarnTypeViewModel parentViewModel, [NotNull] IYarnPlieData plie)
		{
			this.ParentViewModel = parentViewModel;
			this.Plie = plie;
			// Subscriptions are made before the start list is filled from Starts.
			this.Plie.Changed += this.PlieOnChanged;
			this.Plie.StartsCollectionChanged += this.OnPlieStartCollectionChanged;
			this.PlieStartItems = new ObservableCollection<IPlieStartParameterViewModel>();
			foreach (var plieStartParameterData in plie.Starts)
			{
				var plieStartParameterViewModel = new PlieStartParameterViewModel(this, plieStartParameterData);
				this.PlieStartItems.Add(plieStartParameterViewModel);
			}
			this.PlieStartCollection = new ReadOnlyObservableCollection<IPlieStartParameterViewModel>(this.PlieStartItems);
			this.YarnPlieModelStandardViewModel = new YarnPlieModelStandardViewModel(this, this.Plie.StandardModelData);
			this.YarnPlieModelRopeViewModel = new YarnPlieModelRopeViewModel(this, this.Plie.RopeModelData);
		}

		/// <summary>
		/// The casts hold because every child view model is created in this class as the concrete
		/// type.
		/// </summary>
		public void Cleanup()
		{
			this.Plie.Changed -= this.PlieOnChanged;
			this.Plie.StartsCollectionChanged -= this.OnPlieStartCollectionChanged;

			foreach (var plieStartParameterViewModel in this.PlieStartItems)
			{
				((PlieStartParameterViewModel)plieStartParameterViewModel).Cleanup();
			}

			((YarnPlieModelStandardViewModel)this.YarnPlieModelStandardViewModel).Cleanup();
			((YarnPlieModelRopeViewModel)this.YarnPlieModelRopeViewModel).Cleanup();
		}

		internal void UpdateYarn(Action action)
		{
			// Every plie edit goes through the parent type view model's update path.
			this.ParentViewModel.UpdateYarn(action);
		}

		private void PlieOnChanged(object sender, EventArgs<YarnPlieDataProperties> e)
		{
			// Only a Model change raises the PlieModel notification; every change is re-raised and
			// forwarded to the parent.
			if (e.Argument == YarnPlieDataProperties.Model)
			{
				this.OnPropertyChanged(() => this.PlieModel);
			}

			this.changedUiWeakEvent.FireEvent(this, new EventArgs<YarnPlieDataProperties>(e.Argument));
			this.ParentViewModel.PlieChanged(this, e.Argument);
		}

		public void PlieModelChanged(YarnPlieModelStandardDataProperties changedProperty)
		{
			// Reports a standard model change to the parent, with this plie as the source.
			this.ParentViewModel.PlieModelChanged(this, changedProperty);
		}

		public void PlieModelChanged(YarnPlieModelRopeDataProperties changedProperty)
		{
			this.ParentViewModel.PlieModelChanged(this, changedProperty);
		}

		public void PlieStartChanged(PlieStartParameterViewModel plieStartParameterViewModel, PlieStartParameterDataProperties eArgument)
		{
			// The parent receives this plie and the start view model that changed.
			this.ParentViewModel.PlieStartChanged(this, plieStartParameterViewModel);
		}
	}
}
