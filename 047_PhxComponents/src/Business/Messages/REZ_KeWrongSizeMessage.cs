using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

/// <summary>
/// <para><b>»module {0} can only be size 1x1«</b></para>
///
/// <para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
///		<code>0: Name</code>
/// </summary>
public sealed class REZ_KeWrongSizeMessage : EvidenceMessage
{
	#region Constructors

	/// <summary>
	/// <para><b>»module {0} can only be size 1x1«</b></para>
	///
	/// <para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Name</code>
	/// </summary>
	public REZ_KeWrongSizeMessage(
		// ModelError:
		string					Name,

		// EvidenceMessage:
		Position<uint>			pinPosition
	) : base(
		EvidenceMessageKind.REZ,
		PendingFormUpdaterMessageKind.REZ_KeWrongSize,
		false
	)
	{
		// The parameter name "Name" must match placeholder {0}. A null name fails here, before
		// anything else is set.
		AddParameter(nameof(Name), Name.ToString());
		this.Name = Name;

		// Exactly one pin is recorded, without a control-data kind.
		BackReferencePins.PinPositions.Add((
			pinPosition.X,
			pinPosition.Y,
			null
		));

		// The 1x1 in this text is fixed wording, and only {0} is filled, from the "Name"
		// parameter.
		DevelopmentMessage = "module {0} can only be size 1x1";
	}

	/// <summary>
	/// <para><b>»module {0} can only be size 1x1«</b></para>
	///
	/// <para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Name</code>
	/// </summary>
	public REZ_KeWrongSizeMessage(
		// ModelError:
		string												Name,

		// EvidenceMessage:
		IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>?	pinPositions
	) : base(
		EvidenceMessageKind.REZ,
		PendingFormUpdaterMessageKind.REZ_KeWrongSize,
		false
	)
	{
		// The parameter name "Name" must match placeholder {0} in the resource text.
		AddParameter(nameof(Name), Name.ToString());
		this.Name = Name;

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

		DevelopmentMessage = "module {0} can only be size 1x1";
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// <para><b>»module {0} can only be size 1x1«</b></para>
	///
	/// <para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Name</code>
	/// </summary>
	public string			Name { get; private set; }
	#endregion
}
