using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System.Runtime.InteropServices;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Read-only description of a connection point of a knitting element tile.
	/// </summary>
	[Guid("6BE1BF5C-56B0-4C24-8E4B-DD2224BC8564")]
	public interface IConnectionPointInfo
	{
		KeTile KeTile { get; }

		/// <summary>
		/// offset of the connection point left of the node to the right border
		/// </summary>
		int KnitInOffsetXLeft { get; }

		/// <summary>
		/// offset of the connection point right of the node to the right border
		/// </summary>
		int KnitInOffsetXRight { get; }

		/// <summary>
		/// offset of the connection point left of the node to the left border
		/// </summary>
		int KnitOutOffsetXLeft { get; }

		/// <summary>
		/// offset of the connection point right of the node to the left border
		/// </summary>
		int KnitOutOffsetXRight { get; }

		/// <summary>
		/// min offset of the nas of the NodeConnection to the right side
		/// </summary>
		int MinOffsetXWithNa { get; }

		/// <summary>
		/// max offset of the nas of the NodeConnection to the left side
		/// </summary>
		int MaxOffsetXWithNa { get; }

		/// <summary>
		/// Attention the nodes of Cps may have any value CpKind::*),
		/// but the Cps-connections MUST have one of these values:
		/// 
		///	<br />
		///	<br />
		///	<br /> inLeft   = ConnectionPointKind.KnittingIn ,
		///	<br /> outLeft  = ConnectionPointKind.KnittingOut ,
		///	<br /> inRight  = ConnectionPointKind.NextModuleIn ,
		///	<br /> outRight = ConnectionPointKind.NextModuleOut 
		///	<br />  see PhxConnectionTypes.h
		/// </summary>
		ConnectionPointKind CpKind { get; }

		/// <summary>
		/// Color of the connection point.
		/// </summary>
		Key16 Color { get; }

		/// <summary>
		/// IsLeftIn and IsLeftOut refer to the left in and left out kinds listed for CpKind.
		/// </summary>
		bool IsLeftIn { get; }

		bool IsLeftOut { get; }

		/// <summary>
		/// outer limit of the cps-connection, which must not been reached by nas (sign=0).
		/// this limit may be different
		///		for bare handles (make sure it is greater than or equal
		///		to the following limit) and
		///		for other connections.
		/// </summary>
		Position<int> FirstPoint { get; }

		/// <summary>
		/// inner limit of the cps-connection, which must not been reached by nas.
		/// this limit may be different
		///		for bare handles (make sure it is greater than or equal
		///		to the following limit) and
		///		for other connections.
		/// </summary>
		Position<int> SecondPoint { get; }

		/// <summary>
		/// The only settable member, so the repetition span can be adjusted after the connection
		/// point is gathered.
		/// </summary>
		PhxSpan<int> RepetitionSpan { get; set; }

		/// <summary>
		/// unique number of the completed range to which the connection point belongs to,
		/// as a reference to the keys in the map, when the connection points were gathered
		/// </summary>
		int RangeKey { get; }

		// Range borders
		PhxSpan<int> NeedleRangeSpan { get; }

		/// <summary>
		/// The reference to the knitting element in the given map
		/// </summary>
		int SubTileNr { get; }

		/// <summary>
		/// Flag indicating a forced direction for a connection.
		/// </summary>
		bool IsDirectionForced { get; }

		/// <summary>
		/// Flag indicating a constant direction for the connection.
		/// Constant directions are typically used for transfers or moves
		/// and allways have a forced direction any any kind of rendering.
		/// </summary>
		bool IsConstantDirection { get; }

		/// <summary>
		/// flag indicating that the connection point is within the region if a transfer territory,
		/// which means in non-kask, that there are two different attribs in the same needle action
		/// range. Such connections are not allowed to be set back. In kask territories of split
		/// modules are nested so that attribs belonging to different output knittingele-ments are
		/// detected as well. 
		/// </summary>
		bool IsNested { get; }

		/// <summary>
		/// flag indicating that this connection point is valid to be used in places where
		/// connection points can exist but are not used eg. set back or EdgingCas
		/// for still existing 'kaff' references this flag is false therefore no assumptions
		/// can be made about existing connection points and the 'kask' flag
		/// </summary>
		bool IsValid { get; }
	}
}
