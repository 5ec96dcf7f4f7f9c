using System;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	[ThreadSafe]
	public abstract class ProcessUnitExpandedBase : ProcessUnitBase
	{
		/// <summary>
		/// Only expanded states are accepted; the kind check runs before base.Init so a
		/// rejected state is never stored.
		/// </summary>
		public override void Init( ISinglePatternStateDataBase state )
		{
		    if( state.StateKind != StateKind.Expanded /* User */ &&
		        true /* state.StateKind != StateKind.Country: other version */ )
		    {
		        throw new ArgumentException(nameof(state));
		    }
			base.Init( state );
		}

		/// <summary>
		/// The cast relies on Init having admitted only user or country states.
		/// </summary>
		[NotNull]
		protected IExpandedStateData State => (IExpandedStateData)singlePatternState;
	}
}
