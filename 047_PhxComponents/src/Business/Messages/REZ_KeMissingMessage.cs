using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

/// <summary>
/// <para><b>»module {0} cannot be found«</b></para>
///
/// <para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
///		<code>0: Id</code>
/// </summary>
public sealed class REZ_KeMissingMessage : EvidenceMessage
{
	#region Constructors

	/// <summary>
	/// <para><b>»module {0} cannot be found«</b></para>
	///
	/// <para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Id</code>
	/// </summary>
	public REZ_KeMissingMessage(
		// ModelError:
		Guid					Id,

		// EvidenceMessage:
		Position<uint>			pinPosition
	) : base(
		EvidenceMessageKind.REZ,
		PendingFormUpdaterMessageKind.REZ_KeMissing,
		false
	)
	{
		// The GUID is turned into text for placeholder {0}, while the typed Guid stays available
		// as Id.
		AddParameter(nameof(Id), Id.ToString());
		this.Id = Id;

		// Exactly one pin is recorded, without a control-data kind.
		BackReferencePins.PinPositions.Add((
			pinPosition.X,
			pinPosition.Y,
			null
		));

		// The {0} in this text is filled from the "Id" parameter registered above.
		DevelopmentMessage = "module {0} cannot be found";
	}

	/// <summary>
	/// <para><b>»module {0} cannot be found«</b></para>
	///
	/// <para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Id</code>
	/// </summary>
	public REZ_KeMissingMessage(
		// ModelError:
		Guid												Id,

		// EvidenceMessage:
		IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>?	pinPositions
	) : base(
		EvidenceMessageKind.REZ,
		PendingFormUpdaterMessageKind.REZ_KeMissing,
		false
	)
	{
		// The parameter name "Id" must match placeholder {0} in the resource text.
		AddParameter(nameof(Id), Id.ToString());
		this.Id = Id;

		if (pinPositions != null)
		{
			// Pins are copied in enumeration order, including any control-data kind.
			pinPositions.ForEach(BackReferencePins.PinPositions.Add);
		}
		else
		{
			// A null sequence leaves the pin list empty.
			BackReferencePins.PinPositions.Clear();
		}

		DevelopmentMessage = "module {0} cannot be found";
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// <para><b>»module {0} cannot be found«</b></para>
	///
	/// <para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Id</code>
	/// </summary>
	public Guid				Id { get; private set; }
	#endregion
}
