/*
 * Models a finishing state of kind Overlay that is layered on a design state and has no presenter
 * of its own. The constructor stores the design state as presenter and caches its raster-view
 * colors and settings. Pattern, project, machine and configuration lookups go through that design
 * state. Module, color-arrangement and module-arrangement collections come from its project. Save
 * and Load wrap the base state data in a versioned node.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.State
{
	[System.Diagnostics.DebuggerDisplay("FinishingStateData: {SinglePattern.Name}")]
	internal class FinishingStateData : StateDataBase, IFinishingStateData
	{
		public FinishingStateData(DesignStateData designState)
		{
			this.Presenter = designState;
			// The explicit cast throws if the design state's colors-and-settings object is not a
			// ColorsAndSettingsForRasterViewsData.
			this.colorsAndSettingsForRasterViews = (ColorsAndSettingsForRasterViewsData)designState.ColorsAndSettingsForRasterViews;
		}

		#region Presenter

		IDesignStateData IFinishingStateData.DesignState
		{
			get { return this.Presenter; }
		}

		[NotNull]
		internal DesignStateData DesignState
		{
			get { return this.Presenter; }
		}

		ISinglePatternData IFinishingStateData.SinglePattern
		{
			get { return this.DesignState.SinglePattern; }
		}

		[NotNull]
		internal SinglePatternData SinglePattern
		{
			get { return this.DesignState.SinglePattern; }
		}

		#endregion Presenter

		public override StateKind StateKind
		{
			get { return StateKind.Overlay; }
		}

		internal new DesignStateData Presenter
		{
			// The as-cast yields null for any other presenter type, so the NotNull DesignState and
			// everything built on it depend on the constructor having set a DesignStateData.
			get { return base.Presenter as DesignStateData; }
			set { base.Presenter = value; }
		}

		public override bool IsStateKw
		{
			get { return (false /* PatternProject.ProjectKind == PatternProjectKind.Knit: other version, no such member here */); }
		}

		internal override PatternProjectData PatternProject
		{
			get { return this.DesignState.PatternProject; }
		}

		public override IMachineData FindMachineData()
		{
			return this.DesignState.FindMachineData();
		}

		public override IConfigurationData FindConfigurationData()
		{
			return this.DesignState.FindConfigurationData();
		}

		public override IModuleCollection FindModulesDataPresenter()
		{
			return (this.PatternProject.ModuleCollection);
		}

		public override IColorArrangementCollection FindColorArrangementDataPresenter()
		{
			return (this.PatternProject.ColorArrangementCollection);
		}

		public override IModuleArrangementCollection FindModuleArrangementDataPresenter()
		{
			return (this.PatternProject.ModuleArrangementCollection);
		}

		#region Save/Load

		public override YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// A schema version of -1 means this dataset is not written, and the caller gets null.
			// Version 1 nests the base data under a "b" child, while any other version writes only
			// the "v" attribute.
			int version = schema[StorageDataIdentifier.dataset309];
			if (version != -1)
			{
				targetNode.SetAttributeValue("v", version);
				if (version == 1)
				{
					targetNode.Add(base.Save(schema, new YElement("b")));
				}
				return targetNode;
			}
			return null;
		}

		public override bool Load(YElement node)
		{
			int version = node.VersionAttribute();

			// A missing version is reported as a fatal wrong node and loading stops.
			if (version == -1)
			{
				FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
				return false;
			}
			if (version == 1)
			{
				YElement datasetNode;
				XmlKind kind = node.ElementIteratorXmlKindFirst(out datasetNode);
				// Children are read until the iterator returns -1. Kind 14602 goes to base.Load,
				// and a failure there aborts the load; every other kind is reported as non-fatal
				// and skipped.
				while ((int)kind != -1)
				{
					if ((int)kind == 14602)
					{
						if (!base.Load(datasetNode))
						{
							return false;
						}
					}
					else
					{
						FileReportWriter.AddError(node.Name.LocalName, kind, Phx.Components.Data.PatternData.FileReport.ErrorType.InvalidValue, false);
					}
					kind = node.ElementIteratorXmlKindNext(datasetNode);
				}
			}
			else FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", Phx.Components.Data.PatternData.FileReport.ErrorType.VersionUnsupported, false);
			// An unsupported version is reported but still counts as a successful load.
			return true;
		}

		#endregion Save/Load

		protected override string TemporaryFileName
		{
			get
			{
				// The pattern key keeps temporary files apart per single pattern, for example key
				// 7 gives "OverlayStateData_7.xml".
				return "OverlayStateData_" + this.DesignState.SinglePattern.Key + ".xml";
			}
		}

		public override void UpdateVisualRowNumbers(int fromRowIndex)
		{
			// Visual numbers are 1-based, so with fromRowIndex 3 the rows at indices 3 and 4 get 4
			// and 5.
			for (int i = fromRowIndex; i < this.rows.Count; i++)
			{
				this.rows[i].VisualRowNumber = i + 1;
			}
		}

		public override void UpdateVisualRowNumbers()
		{
			for (int i = 0; i < this.rows.Count; i++)
			{
				this.rows[i].VisualRowNumber = i + 1;
			}
		}
	}
}
