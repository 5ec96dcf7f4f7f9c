using JetBrains.Annotations;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter;

/// <summary>
/// ViewModel for the yarn carrier parameters
/// </summary>
public class YarnCarrierParameterViewModel : BaseParameterViewModel, IYarnCarrierParameterViewModel
{
	/// <summary>
	/// The UI weak event
	/// </summary>
	private readonly UiWeakEvent parameterChangedUiWeakEvent = new UiWeakEvent();

	/// <summary>
	/// Gets the interface reference to the data of the yarn carrier parameter
	/// </summary>
	public IYarnCarrierParameterRef ParameterData { get; }

	/// <summary>
	/// Gets or sets the swing parameter - which level to swing
	/// to on activation the yarn carrier
	/// </summary>
	public SwingYc? Swing
	{
		get
		{
			return ParameterData.Swing;
		}
		set
		{
			SwingYc? swing = Swing;
			SwingYc? swingYc = value;
			// The inequality test is the inverse of the KnitOut pattern. A transaction is opened
			// only when the value or its null state actually changes.
			if (swing.GetValueOrDefault() != swingYc.GetValueOrDefault() || swing.HasValue != swingYc.HasValue)
			{
				// Unlike KnitOutParameterViewModel, this setter does not pass the row's undo group
				// id. The edit therefore is not grouped with the other row edits.
				TransactionManagerHelper.UseTransaction(TransactionId.ActionDefault, () => ParameterData.Swing = value);
			}
		}
	}

	/// <summary>
	/// Occurs when the parameter changed.
	/// </summary>
	[PublicAPI]
	public event EventHandler<EventArgs<YarnCarrierParameterRefProperties>> ParameterChanged
	{
		[PublicAPI]
		add
		{
			parameterChangedUiWeakEvent.Add(value);
		}
		[PublicAPI]
		remove
		{
			parameterChangedUiWeakEvent.Remove(value);
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="YarnCarrierParameterViewModel" /> class.
	/// </summary>
	/// <param name="internParentViewModel">The parent view model</param>
	/// <param name="parameterData">The interface reference to the data of the parameter</param>
	public YarnCarrierParameterViewModel(TableItemColorParameterViewModel internParentViewModel, IYarnCarrierParameterRef parameterData)
		: base(internParentViewModel)
	{
		ParameterData = parameterData;
		ParameterData.Changed += OnParameterChanged;
	}

	/// <summary>
	/// Does the clean-up necessary before destroying.
	/// </summary>
	/// <remarks>
	/// This method is used by the pattern project as well as the ViewModelFactory
	/// to clean-up before destroying this object.
	/// This method needs to be implemented by derived classes when additional
	/// clean-up is necessary.
	/// </remarks>
	[ExcludeFromCodeCoverage]
	public override void Cleanup()
	{
		ParameterData.Changed -= OnParameterChanged;
		parameterChangedUiWeakEvent.Clear();
	}

	/// <summary>
	/// Called when the parameter changed.
	/// </summary>
	/// <param name="sender">The sender</param>
	/// <param name="e">The <see cref="T:System.EventArgs" /> instance containing the event data.</param>
	private void OnParameterChanged(object sender, EventArgs<YarnCarrierParameterRefProperties> e)
	{
		if (e.Argument == YarnCarrierParameterRefProperties.Swing)
		{
			// Only Swing raises OnPropertyChanged. Other arguments are still forwarded below.
			OnPropertyChanged(() => Swing);
		}
		parameterChangedUiWeakEvent.FireEvent(this, new EventArgs<YarnCarrierParameterRefProperties>(e.Argument));
		// The cast to IYarnCarrierParameterViewModel picks the FireParameterEvent overload for
		// yarn carrier parameters.
		base.InternParentViewModel.ParentViewModel.FireParameterEvent((IYarnCarrierParameterViewModel)this, e.Argument);
	}
}
