/*
 * Keeps the knitting element list and the application-wide global status in step in both
 * directions. The constructor subscribes to drawing attribute changes and to reset events, and
 * Cleanup removes both handlers. Going out, SetItemInGlobalStatus puts the clicked item's module
 * into the drawing attributes unless it is already there. Quick access items with an id key go to
 * the knit explorer selection instead. Coming in, a change to the shape, jacquard or knitting
 * element attribute clears every item's flag. The handler then finds the matching item, switches
 * to its group if it is hidden, marks it, and shows the knitting element tool window. A reset only
 * clears the flags.
 */
using System;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.QuickAccess;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.UI.VmControls.Common.Helpers;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList;

internal class KnittingElementListGlobalStatusHandler : ICleanup
{
	private readonly IKnittingElementListInterface host;

	/// <summary>
	/// Resolved from the container on every access instead of being stored.
	/// </summary>
	internal IGlobalStatus GlobalStatus => DependencyInjectionFactory.GetInstance<IGlobalStatus>();

	public KnittingElementListGlobalStatusHandler(IKnittingElementListInterface host)
	{
		this.host = host;
		GlobalStatus.DrawingAttributes.Changed += OnGlobalStatusDrawingAttributesChanged;
		GlobalStatus.ResetOccured += OnGlobalStatusOnResetOccured;
	}

	public void Cleanup()
	{
		GlobalStatus.DrawingAttributes.Changed -= OnGlobalStatusDrawingAttributesChanged;
		GlobalStatus.ResetOccured -= OnGlobalStatusOnResetOccured;
	}

	internal void SetItemInGlobalStatus(KnittingElementWrapperViewModelBase item)
	{
		if (item == null)
		{
			return;
		}
		// Only quick access items whose key is an id leave here. Those keyed by module key fall
		// through to the normal module path below.
		if (item is QuickAccessKnittingActionItemViewModel { KnittingElementBaseItemViewModelBase: not null } quickAccessKnittingActionItemViewModel)
		{
			if (quickAccessKnittingActionItemViewModel.KnittingElementBaseItemViewModelBase.KeyOrId.IsId)
			{
				DependencyInjectionFactory.GetInstance<IInterProcessData>().SetKnitExplorerSelection(quickAccessKnittingActionItemViewModel.KnittingElementBaseItemViewModelBase.KeyOrId.Id.ToString());
				return;
			}
		}
		if (!(item.KnittingActionViewModelBase is IModuleViewModelBase moduleViewModel))
		{
			return;
		}
		// When a knitting element attribute exists, only its host id is compared. The jacquard
		// attribute is consulted only when no knitting element attribute is present.
		if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out var knittingElementAttribute))
		{
			if ((knittingElementAttribute as IDrawingAttribute.IDrawingAttributeKnittingElement)?.ModuleRegionHost.Id == moduleViewModel.ModuleData.Id)
			{
				return;
			}
		}
		else if (GlobalStatus.DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.Jacquard, out var jacquardAttribute) && (jacquardAttribute as IDrawingAttribute.IDrawingAttributeJacquard)?.ModuleRegionHost.Id == moduleViewModel.ModuleData.Id)
		{
			return;
		}
		// The old knitting element attribute is removed before the helper sets the new module.
		GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.KnittingElement);
		GlobalStatusHelper.SetKnittingElementToGlobalStatus(moduleViewModel);
	}

	private void OnGlobalStatusOnResetOccured(object sender, EventArgs e)
	{
		ClearGlobalStatus();
	}

	private void ClearGlobalStatus()
	{
		// Resets the flag on every item the host returns, whatever its group.
		foreach (KnittingElementWrapperViewModelBase knittingElementWrapperViewModelItem in host.GetKnittingElementWrapperViewModelItems())
		{
			knittingElementWrapperViewModelItem.IsInGlobalStatus = false;
		}
	}

	private void OnGlobalStatusDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
	{
		if (e.Argument != DrawingAttributeKind.ShapeAttribute && e.Argument != DrawingAttributeKind.Jacquard && e.Argument != DrawingAttributeKind.KnittingElement)
		{
			return;
		}
		// The results of these lookups are not checked; a missing attribute leaves its variable
		// null, and the null-conditional accesses below handle that.
		GlobalStatus.DrawingAttributes.TryGetValue<IDrawingAttribute.IDrawingAttributeKnittingElement>(DrawingAttributeKind.KnittingElement, out var knittingElementAttribute);
		GlobalStatus.DrawingAttributes.TryGetValue<IDrawingAttribute.IDrawingAttributeJacquard>(DrawingAttributeKind.Jacquard, out var jacquardAttribute);
		GlobalStatus.DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.ShapeAttribute, out var formNeedleAttribute);
		IDrawingAttribute.IDrawingAttributeFormNeedleData formNeedleData = formNeedleAttribute as IDrawingAttribute.IDrawingAttributeFormNeedleData;
		bool hasFormNeedleData = formNeedleData != null;
		var items = host.GetKnittingElementWrapperViewModelItems();
		// Clearing first means only the single item marked below ends up in global status.
		ClearGlobalStatus();
		// The shape branch shows the tool window and returns even when no form module matched.
		if (e.Argument == DrawingAttributeKind.ShapeAttribute)
		{
			if (hasFormNeedleData)
			{
				// A missing host or module falls back to the empty key, which skips the search.
				KeKey16 formModuleKey = formNeedleData?.ModuleRegionHost?.Module.Key ?? KeKey16.Empty;
				if (formModuleKey.Key != KeKey16.Empty.Key)
				{
					KnittingElementWrapperViewModelBase formElement = items.FirstOrDefault((KnittingElementWrapperViewModelBase itm) => ((IKnittingActionViewModelBase)itm.KnittingActionViewModelBase).KeyOrId.Key.Equals(formModuleKey.Key));
					if (formElement != null && formModuleKey.Key == ((IKnittingActionViewModelBase)formElement.KnittingActionViewModelBase).KeyOrId.Key.Key)
					{
						// Switching to the item's group makes it visible before it is marked.
						if (!formElement.IsVisible)
						{
							host.SwitchSelectedGroup(formElement.KnittingActionViewModelBase);
						}
						formElement.SetGlobalStatus(true);
					}
				}
			}
			((IToolWindowViewModel)DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService.ToolWindowKnittingElementViewModel).Show();
			return;
		}
		// The knitting element attribute's active module takes precedence; the jacquard attribute
		// is used only when that yields null.
		IRegionizedModuleData regionizedModuleData = knittingElementAttribute?.ModuleRegionHost?.GetActiveRegionizedModule();
		if (regionizedModuleData == null)
		{
			regionizedModuleData = jacquardAttribute?.ModuleRegionHost?.GetActiveRegionizedModule();
		}
		if (regionizedModuleData != null)
		{
			KnittingElementWrapperViewModelBase knittingElementForKeData = host.GetKnittingElementForKeData(regionizedModuleData);
			// The tool window is shown only when a matching item is found.
			if (knittingElementForKeData != null)
			{
				if (!knittingElementForKeData.IsVisible)
				{
					host.SwitchSelectedGroup(knittingElementForKeData.KnittingActionViewModelBase);
				}
				knittingElementForKeData.SetGlobalStatus(true);
				((IToolWindowViewModel)DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService.ToolWindowKnittingElementViewModel).Show();
			}
		}
	}
}
