/*
 * Limits a process unit to Technic pattern states: Init throws on any other kind before base.Init
 * runs, and State casts the base's singlePatternState to ITechnicStateData.
 */
using System;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	[ThreadSafe]
	public abstract class ProcessUnitTechnicBase : ProcessUnitBase
	{
		public override void Init( ISinglePatternStateDataBase state )
		{
		    if( state.StateKind != StateKind.Technic )
		    {
		        throw new ArgumentException(nameof(state));
		    }

			base.Init( state );
		}

		[NotNull]
		public ITechnicStateData State => (ITechnicStateData)singlePatternState;
	}
}
