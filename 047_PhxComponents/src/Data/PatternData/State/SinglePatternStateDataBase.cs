/*
 * Serves as the base for states owned by one single pattern. The constructor keeps that pattern
 * both as a field and as the presenter, and the pattern project is read from it. After the base
 * creates the rows, CreateStateData stamps each of them with the pattern's key so they can be
 * traced back to it.
 */
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.State
{
	internal abstract class SinglePatternStateDataBase : StateDataBase, ISinglePatternStateDataBase
	{
		private readonly SinglePatternData singlePattern = null;

		protected SinglePatternStateDataBase(SinglePatternData singlePattern)
		{
			this.singlePattern = singlePattern;
			this.Presenter = singlePattern;
		}

        ISinglePatternData ISinglePatternStateDataBase.SinglePattern
		{
			get { return this.singlePattern; }
		}
        
		internal SinglePatternData SinglePattern
		{
			get { return this.singlePattern; }
		}
		public override bool IsStateKw
		{
			get { return (false /* PatternProject.ProjectKind == PatternProjectKind.Knit: other version, no such member here */); }
		}
        
        #region Create/Clear/Destroy

        public override void CreateStateData(int needleCount, int rowCount)
		{
			// The base call must run first so that the rows exist before they are tagged.
			base.CreateStateData(needleCount, rowCount);

			// If the state was built with a null pattern, tagging is skipped.
			if (this.singlePattern != null)
			{
				foreach (RowData row in this.rows)
				{
					row.RegionOrSinglePatternKey = this.singlePattern.Key;
				}
			}
		}

		#endregion Create/Clear/Destroy

		internal override PatternProjectData PatternProject
		{
			get { return this.singlePattern.PatternProject; }
		}
	}
}
