/*
 * Defines the InsertModuleInMa tool, which uses one grasper and computes no hit points because
 * CalculateHitPointsAlgorithm is overridden empty. ResetOptions only opens and closes the base
 * init bracket, and CanResetDefaultOptions always answers true.
 */
using Phx.Components.Data.PatternData.State;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

public class Drawing2InsertModuleInMa : Drawing2, IDrawing2InsertModuleInMa
{

	#region --- constructors ---

	public Drawing2InsertModuleInMa()
		: base(DrawingToolKind.InsertModuleInMa)
	{
	}

	#endregion

	#region --- properties ---

	public override int MaxGraspers
	{
		get { return 1; }
	}

	public override bool HasFixedNumberOfGraspers
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return true; }
	}

	#endregion

	#region --- functions ---

	public override void ResetOptions()
	{
		BeginInit();

		EndInit();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool CanResetDefaultOptions()
	{
		return true;
	}

	protected override void CalculateHitPointsAlgorithm()
	{
		// Überschreiben und leer lassen da Hitpoints nicht benötigt werden.
	}

	#endregion

}
