/*
 * Builds the evidence message raised when a jacquard that has a system sequence uses something
 * other than yarn colors. It records the jacquard number both as a message parameter and as a
 * property, and it also stores the caller's context, one or more selection queries and the pin
 * back-references. The three constructors differ only in how the queries and pins are passed, and
 * each passes the same kind values and false to the base constructor.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

public sealed class EJA_SystemSequenceAndNotYarnColorMessage : EvidenceMessage
{
	/// <summary>
	/// Takes a single query and an optional pin. When pinPosition is null no pin is added;
	/// otherwise X=3, Y=7 becomes the tuple (3, 7, null), with no OEM kind.
	/// </summary>
	public EJA_SystemSequenceAndNotYarnColorMessage(int JacquardNumber, object context, string selectionQuery, Position<uint>? pinPosition)
		: base((EvidenceMessageKind)270336, ProcessUnitExpandJacquardMessageKind.EJA_SystemSequenceAndNotYarnColor, false)
	{
		AddParameter("JacquardNumber", JacquardNumber.ToString());
		this.JacquardNumber = JacquardNumber;
		if (pinPosition.HasValue)
		{
			BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
		}
		DevelopmentMessage = "For Jacquard ID:{0} with System Sequence are only yarn colors allowed. The System Sequence was ignored.";
		Context = new(context);
		BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
	}

	public EJA_SystemSequenceAndNotYarnColorMessage(int JacquardNumber, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
		: base((EvidenceMessageKind)270336, ProcessUnitExpandJacquardMessageKind.EJA_SystemSequenceAndNotYarnColor, false)
	{
		AddParameter("JacquardNumber", JacquardNumber.ToString());
		this.JacquardNumber = JacquardNumber;
		BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
		DevelopmentMessage = "For Jacquard ID:{0} with System Sequence are only yarn colors allowed. The System Sequence was ignored.";
		Context = new(context);
		// Queries are appended one by one in the list's enumeration order.
		selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
	}

	public EJA_SystemSequenceAndNotYarnColorMessage(int JacquardNumber, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? OEM)>? pinPositions)
		: base((EvidenceMessageKind)270336, ProcessUnitExpandJacquardMessageKind.EJA_SystemSequenceAndNotYarnColor, false)
	{
		AddParameter("JacquardNumber", JacquardNumber.ToString());
		this.JacquardNumber = JacquardNumber;
		DevelopmentMessage = "For Jacquard ID:{0} with System Sequence are only yarn colors allowed. The System Sequence was ignored.";
		Context = new(context);
		selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		// The caller's tuples are added unchanged, so they keep their nullable X and their OEM
		// kind. A null sequence clears whatever pins the list already holds and adds none.
		if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
		else BackReferencePins.PinPositions.Clear();
	}

	public int JacquardNumber { get; private set; }
}
