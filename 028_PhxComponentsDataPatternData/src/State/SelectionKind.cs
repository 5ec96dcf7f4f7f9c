/*
 * Combinable flags for selection, search result and search hit; None means none set.
 */
using Phx.Platform.Serialization;

namespace Phx.Components.Data.PatternData.State;

[Flags, EnumNativeExport]
public enum SelectionKind { None = 0, Selection = 1, SearchResult = 2, SearchHit = 4 }
