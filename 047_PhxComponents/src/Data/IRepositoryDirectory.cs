#region  Using Directives

using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Yarn.Elements;

#endregion

namespace Phx.Components.Data;

/// <summary>
/// Summary description for IRepositoryDirectory.
/// </summary>
public interface IRepositoryDirectory : IRepositoryItemBase
{
	/// <summary>
	/// Gets the items.
	/// </summary>
	/// <value>Die Items.</value>
	IReadOnlyList<IRepositoryItemBase> Items
	{
		// Typed as IRepositoryItemBase, so it can hold children of any kind. The lists below are
		// each typed to one kind. No typed list exists for needle actions, so items added through
		// AddNeedleAction have no dedicated property to read them back from. All lists are
		// read-only, and children are added only through the Add methods, which report the outcome
		// as RepositoryProviderResult.
		get;
	}

	/// <summary>
	///     Liefert alle Verzeichnisse welche sich in diesem <see cref="IRepositoryDirectory">Verzeichnisse.</see> befinden.
	/// </summary>
	/// <returns>List&lt;IRepositoryDirectory&gt;.</returns>
	IReadOnlyList<IRepositoryDirectory> Directories
	{
		// New subfolders come from the AddDirectory overloads. The caller supplies the new
		// folder's Guid. The longer overloads also take a uint sort value and return the created
		// folder through an out parameter. Check the result before using that out value.
		get;
	}

	/// <summary>
	///     Liefert alle Module welche sich in diesem <see cref="IRepositoryDirectory">Verzeichnisse.</see> befinden.
	/// </summary>
	/// <returns>List&lt;IRepositoryModule&gt;.</returns>
	IReadOnlyList<IRepositoryModule> Modules
	{
		// Filled through AddModule, whose module argument is NotNull. The sort value in the longer
		// overloads has the same uint type as IRepositoryItemBase.SortDescription. The module id
		// ends up in the module XML file.
		get;
	}

	/// <summary>
	///     Liefert alle Farbpremuster welche sich in diesem <see cref="IRepositoryDirectory">Verzeichnisse.</see> befinden.
	/// </summary>
	/// <returns>IList&lt;IRepositoryColorMatrix&gt;.</returns>
	IReadOnlyList<IRepositoryColorArrangement> ColorArrangements
	{
		// Filled through AddColorArrangement, whose data argument is NotNull. As with every kind
		// here, there are three overloads: plain, with the created item as out, and with a uint
		// sort value plus out.
		get;
	}

	/// <summary>
	///     Liefert alle Premusterelemente welche sich in diesem <see cref="IRepositoryDirectory">Verzeichnisse.</see>
	///     befinden.
	/// </summary>
	/// <returns>IList&lt;IRepositoryPremusterelement&gt;.</returns>
	IReadOnlyList<IRepositoryModuleArrangement> ModuleArrangements
	{
		// Filled through AddModuleArrangement, whose IModuleArrangementData argument is NotNull.
		// The overloads follow the same plain, out, and sort-plus-out pattern.
		get;
	}

	/// <summary>
	///     Liefert alle Patternelemente welche sich in diesem <see cref="IRepositoryDirectory">Verzeichnisse.</see> befinden.
	/// </summary>
	/// <returns>IList&lt;IRepositoryPremusterelement&gt;.</returns>
	IReadOnlyList<IRepositoryPatternElement> PatternElements
	{
		// Filled through AddPatternElement, whose IPatternElementData argument is NotNull.
		get;
	}

	/// <summary>
	///     Liefert alle Maschinendateien welche sich in diesem <see cref="IRepositoryDirectory">Verzeichnisse.</see> befinden.
	/// </summary>
	/// <returns>IList&lt;IRepositoryPremusterelement&gt;.</returns>
	IReadOnlyList<IRepositoryMachine> Machines
	{
		// Filled through AddMachine, whose IMachineData argument is NotNull. The longer overloads
		// return the created IRepositoryMachine through an out parameter.
		get;
	}

	/// <summary>
	/// Gets the l shapes.
	/// </summary>
	/// <value>The l shapes.</value>
	IReadOnlyList<IRepositoryLineShape> LineShapes
	{
		// Filled through AddLineShape, which takes an IShapeCollection. Grading shapes use a
		// different data type and go through AddGradingShape, so the two kinds cannot be mixed.
		get;
	}

	/// <summary>
	/// Gets the g shapes.
	/// </summary>
	/// <value>The g shapes.</value>
	IReadOnlyList<IRepositoryGradingShape> GradingShapes
	{
		// Filled through AddGradingShape, which takes an IShapeCollectionGrading, not the
		// IShapeCollection used by line shapes.
		get;
	}

	/// <summary>
	/// Gets the yarn types.
	/// </summary>
	/// <value>The yarn types.</value>
	IReadOnlyList<IRepositoryYarnType> YarnTypes
	{
		// Filled through AddYarnType, whose IYarnTypeData argument is NotNull.
		get;
	}

	/// <summary>
	/// Gets the yarn textures.
	/// </summary>
	/// <value>The yarn textures.</value>
	IReadOnlyList<IRepositoryYarnTexture> YarnTextures
	{
		// Filled through AddYarnTexture, whose IYarnTextureData argument is NotNull.
		get;
	}

	/// <summary>
	///     Liefert alle Links welche sich in diesem <see cref="IRepositoryDirectory">Verzeichnisse.</see> befinden.
	/// </summary>
	/// <returns>IList&lt;IRepositoryPremusterelement&gt;.</returns>
	IReadOnlyList<IRepositoryLink> Links
	{
		// AddLink takes the link's own Guid, the target's Guid and IsFolderLink. A link stores
		// only the target id, so moving or removing the target affects links that point to it.
		get;
	}

	/// <summary>
	///     Die Methode fügt dem aktuellen Ordner einen anderen Ordner mit einer manuell
	///     angegebenen ID-hinzu.
	/// </summary>
	/// <param name="directoryId">The directory id.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddDirectory(Guid directoryId);

	/// <summary>
	///     Die Methode fügt dem aktuellen Ordner einen anderen Ordner mit einer manuell
	///     angegebenen ID-hinzu.
	/// </summary>
	/// <param name="directoryId">The directory id.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddDirectory(Guid directoryId, out IRepositoryDirectory repositoryItem);

	/// <summary>
	///     Die Methode fügt dem aktuellen Ordner einen anderen Ordner mit einer manuell
	///     angegebenen ID-hinzu.
	/// </summary>
	/// <param name="directoryId">The directory id.</param>
	/// <param name="sortdescription">The sortdescription.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddDirectory(Guid directoryId, uint sortdescription, out IRepositoryDirectory repositoryItem);

	/// <summary>
	///     Der Methode fügt ein Modul in den aktuellen Ordner ein.
	///     Die Modul-Id wird in der ModuleXml-Datei vermerkt.
	/// </summary>
	/// <param name="module">The module.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddModule([NotNull] IModuleData module);

	/// <summary>
	///     Die Methode fügt dem Ordner ein Moduls mit der angegebenen ID hinzu.
	/// </summary>
	RepositoryProviderResult AddModule([NotNull] IModuleData module, out IRepositoryModule repositoryItem);

	/// <summary>
	///     Die Methode fügt dem Ordner ein Moduls mit der angegebenen ID hinzu.
	/// </summary>
	RepositoryProviderResult AddModule([NotNull] IModuleData module, uint sortdescription, out IRepositoryModule repositoryItem);

	/// <summary>
	///     Fügt ein Farbpremuster in den aktuellen Ordner ein.
	/// </summary>
	RepositoryProviderResult AddColorArrangement([NotNull] IColorArrangementData ca);

	/// <summary>
	///     Fügt ein Farbpremuster in den aktuellen Ordner ein.
	/// </summary>
	/// <param name="ca">The ca.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddColorArrangement([NotNull] IColorArrangementData ca, out IRepositoryColorArrangement repositoryItem);

	/// <summary>
	///     Fügt ein Farbpremuster in den aktuellen Ordner ein.
	/// </summary>
	/// <param name="ca">The ca.</param>
	/// <param name="sortDescription">The sort description.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddColorArrangement([NotNull] IColorArrangementData ca, uint sortDescription, out IRepositoryColorArrangement repositoryItem);

	/// <summary>
	///     Fügt eine YarnType-Datei in diesem Verzeichnis ein.
	/// </summary>
	/// <param name="yarnTypeData">The yarn type data.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddYarnType([NotNull] IYarnTypeData yarnTypeData);

	/// <summary>
	/// Fügt a yarn type.
	/// </summary>
	/// <param name="yarnTypeData">The yarn type data.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddYarnType([NotNull] IYarnTypeData yarnTypeData, out IRepositoryYarnType repositoryItem);

	/// <summary>
	/// Fügt einen Mustereintrag ein.
	/// </summary>
	/// <param name="yarnTypeData">The yarn type data.</param>
	/// <param name="sortDescription">The sort description.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddYarnType([NotNull] IYarnTypeData yarnTypeData, uint sortDescription, out IRepositoryYarnType repositoryItem);

	/// <summary>
	/// Fügt ein Yarn texture hinzu.
	/// </summary>
	/// <param name="YarnTextureData">The YarnTexture data.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddYarnTexture([NotNull] IYarnTextureData YarnTextureData);

	/// <summary>
	/// Fügt das yarn texture ein.
	/// </summary>
	/// <param name="YarnTextureData">The yarn texture data.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddYarnTexture([NotNull] IYarnTextureData YarnTextureData, out IRepositoryYarnTexture repositoryItem);

	/// <summary>
	/// Fügt das yarn texture ein.
	/// </summary>
	/// <param name="YarnTextureData">The yarn texture data.</param>
	/// <param name="sortDescription">The sort description.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddYarnTexture([NotNull] IYarnTextureData YarnTextureData, uint sortDescription, out IRepositoryYarnTexture repositoryItem);

	/// <summary>
	/// Addds the premuster.
	/// </summary>
	/// <param name="ma">The ma.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddModuleArrangement([NotNull] IModuleArrangementData ma);

	/// <summary>
	/// Fügt ein Premuster in den aktuellen Ordner mit der angegebenen Sortierreihenfolge hinzu.
	/// </summary>
	/// <param name="ma">The ma.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddModuleArrangement([NotNull] IModuleArrangementData ma, out IRepositoryModuleArrangement repositoryItem);

	/// <summary>
	/// Fügt ein Premuster in den aktuellen Ordner mit der angegebenen Sortierreihenfolge hinzu.
	/// </summary>
	/// <param name="ma">The ma.</param>
	/// <param name="sortDescription">The sort description.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddModuleArrangement([NotNull] IModuleArrangementData ma, uint sortDescription, out IRepositoryModuleArrangement repositoryItem);

	/// <summary>
	/// Die Methode fügt einen Link mit der angegebenen Id und dem Ziel ein.
	/// </summary>
	RepositoryProviderResult AddLink(Guid linkId, Guid targetItemId, bool IsFolderLink);

	/// <summary>
	/// Die Methode fügt einen Link mit der angegebenen Id und dem Ziel ein.
	/// </summary>
	RepositoryProviderResult AddLink(Guid linkId, Guid targetItemId, bool IsFolderLink, out IRepositoryLink repositoryItem);

	/// <summary>
	///     Die Methode fügt einen Link mit der angegebenen Id und dem Ziel ein.
	/// </summary>
	RepositoryProviderResult AddLink(Guid linkId, Guid targetItemId, bool IsFolderLink, uint sortdescription, out IRepositoryLink repositoryItem);

	/// <summary>
	/// Die Methode fügt ein NeedleAction-Element mit der angegebenen Id hinzu.
	/// </summary>
	RepositoryProviderResult AddNeedleAction(Guid needleActionId, NeedleActionId frontNeedleAction, NeedleActionId rearNeedleAction);

	/// <summary>
	/// Die Methode fügt ein NeedleAction-Element mit der angegebenen Id hinzu.
	/// </summary>
	RepositoryProviderResult AddNeedleAction(Guid needleActionId, NeedleActionId frontNeedleAction, NeedleActionId rearNeedleAction, out IRepositoryNeedleAction repositoryItem);

	/// <summary>
	/// Die Methode fügt ein NeedleAction-Element mit der angegebenen Id hinzu.
	/// </summary>
	RepositoryProviderResult AddNeedleAction(Guid needleActionId, NeedleActionId frontNeedleAction, NeedleActionId rearNeedleAction, uint sortdescription, out IRepositoryNeedleAction repositoryItem);

	/// <summary>
	/// Adds the pattern element.
	/// </summary>
	/// <param name="patternElement">The pattern element.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddPatternElement([NotNull] IPatternElementData patternElement);

	/// <summary>
	/// Adds the pattern element.
	/// </summary>
	/// <param name="patternElement">The pattern element.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddPatternElement([NotNull] IPatternElementData patternElement, out IRepositoryPatternElement repositoryItem);

	/// <summary>
	/// Adds the pattern element.
	/// </summary>
	/// <param name="patternElement">The pattern element.</param>
	/// <param name="sortdescription">The sortdescription.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddPatternElement([NotNull] IPatternElementData patternElement, uint sortdescription, out IRepositoryPatternElement repositoryItem);

	/// <summary>
	/// Die Methode fügt eine Maschinen-Datei in dem aktuellen Ordner ein.
	/// </summary>
	RepositoryProviderResult AddMachine([NotNull] IMachineData machine);

	/// <summary>
	/// Die Methode fügt eine Maschinen-Datei in dem aktuellen Ordner ein.
	/// </summary>
	/// <param name="machine">The machine.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddMachine([NotNull] IMachineData machine, out IRepositoryMachine repositoryItem);

	/// <summary>
	/// Die Methode fügt eine Maschinen-Datei in dem aktuellen Ordner ein.
	/// </summary>
	/// <param name="machine">The machine.</param>
	/// <param name="sortdescription">The sortdescription.</param>
	/// <param name="repositoryItem">The repository item.</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult AddMachine([NotNull] IMachineData machine, uint sortdescription, out IRepositoryMachine repositoryItem);

	/// <summary>
	/// Fügt einen Verlaufspfad ein.
	/// </summary>
	/// <param name="shape">The shape.</param>
	/// <returns>The result of the action</returns>
	RepositoryProviderResult AddLineShape([NotNull] IShapeCollection shape);

	/// <summary>
	/// Fügt einen Verlaufspfad ein.
	/// </summary>
	RepositoryProviderResult AddLineShape([NotNull] IShapeCollection shape, out IRepositoryLineShape repositoryItem);

	/// <summary>
	/// Fügt einen Verlaufspfad ein.
	/// </summary>
	RepositoryProviderResult AddLineShape([NotNull] IShapeCollection shape, uint sortDescription, out IRepositoryLineShape repositoryItem);

	/// <summary>
	/// Fügt einen Verlaufspfad ein.
	/// </summary>
	/// <param name="shape">The shape.</param>
	/// <returns>The result of the action</returns>
	RepositoryProviderResult AddGradingShape([NotNull] IShapeCollectionGrading shape);

	/// <summary>
	/// Fügt einen Verlaufspfad ein.
	/// </summary>
	RepositoryProviderResult AddGradingShape([NotNull] IShapeCollectionGrading shape, out IRepositoryGradingShape repositoryItem);

	/// <summary>
	/// Fügt einen Verlaufspfad ein.
	/// </summary>
	RepositoryProviderResult AddGradingShape([NotNull] IShapeCollectionGrading shape, uint sortDescription, out IRepositoryGradingShape repositoryItem);

	/// <summary>
	///     Liefert oder setzt den Meta-Daten-Wert des Ordners.
	/// </summary>
	uint MetaData
	{
		// Read-only. It is changed through SetMetaData, which takes the same uint. IsKnitAndWear
		// likewise changes only through SetKnitAndWear.
		get;
	}

	/// <summary>
	/// Systemordner sind meist für die Allgemeinheit gesperrt
	/// </summary>
	bool IsKnitAndWear { get; }

	/// <summary>
	/// Knit&Wear: Systemordner nicht editierbar
	/// </summary>
	/// <param name="value">if set to <c>true</c> [value].</param>
	/// <returns>RepositoryProviderResult.</returns>
	RepositoryProviderResult SetKnitAndWear(bool value);

	/// <summary>
	///     Liefert oder setzt den Meta-Daten-Wert des Ordners.
	/// </summary>
	/// <param name="metaData">The meta data.</param>
	/// <returns>The result of the action</returns>
	RepositoryProviderResult SetMetaData(uint metaData);
}
