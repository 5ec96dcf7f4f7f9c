using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

///<summary>
///Module for searching in rows
/// </summary>
[Guid("6cafe0ae-c507-4431-99a3-28d43a686a48")]
[SingletonAttribute]
public interface ISearchQueryParser
{
	/// <summary>
	/// The interface is marked singleton, so SourceRows and the result arrays are shared by every
	/// caller. Set the rows, search, and read the results without another search in between.
	/// </summary>
	IRowData[] SourceRows { get; set; }

	/// <summary>
	/// Returns <see cref="BitArray"/> for searching in needle data
	/// </summary>
	BitArray[] SearchNd(string searchCommand);

	/// <summary>
	/// Returns <see cref="BitArray"/> for searching in needle data
	/// </summary>
	BitArray[] SearchNd(SearchParameter param);

	/// <summary>
	///Returns <see cref="HashSet{ControlDataKind}"/> for searching in control data
	/// </summary>
	HashSet<ControlDataKind>[] SearchCd(string searchCommand);

	/// <summary>
	///Returns <see cref="HashSet{ControlDataKind}"/> for searching in control data
	/// </summary>
	HashSet<ControlDataKind>[] SearchCd(SearchParameter param);

	/// <summary>
	///Searches object by use of <see cref="SearchParameter"/>
	/// </summary>
	void Search(string searchCommand);

	/// <summary>
	///Searches object by use of <see cref="SearchParameter"/>
	/// </summary>
	void Search(SearchParameter param);

	///<summary>
	///Output of search results in <see cref="BitArray"/> (for Nd-Facettes) <br />
	///A std::bitset consists of 16 bits. Since a spanning array [n] is required for the definition within the code, <br />
	///an actual size of 16 is defined in the declaration. <br />
	///Use: BitArray arrayBits = oSearch.ResultNeedleArea[n]; <br />
	/// </summary>
	BitArray[] ResultNeedleArea { get; }

	///<summary>
	///Output of search results referring to 00_000_ - Kd result (control dara)
    ///Use: HashSet&lt;ControlDataKind&gt; = oSearch.ResultControlData[n];
    /// </summary>
	HashSet<ControlDataKind>[] ResultControlData { get; }
}
