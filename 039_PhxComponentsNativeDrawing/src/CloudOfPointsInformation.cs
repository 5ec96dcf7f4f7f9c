/*
 * Wraps and owns a pointer to a native hit-point matrix. Replacing the pointer or disposing frees
 * the old matrix by calling Module1.wi and then Module1.delete. Counting, emptiness and text
 * output are handed to NativeModule.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Phx.Components.Data;

namespace Phx.Components.Native.Drawing;

public partial class CloudOfPointsInformation : ICloudOfPointsInformation, IDisposable
{
	private unsafe CHitPointMatrix* hitPoints;

	private Dimension<int> matrixOffset;

	public unsafe CloudOfPointsInformation()
	{
		hitPoints = null;
		matrixOffset = Dimension<int>.Empty;
	}

	private unsafe void DeleteHitPoints()
	{
		CHitPointMatrix* matrix = hitPoints;
		if (matrix != null)
		{
			CHitPointMatrix* matrixToFree = matrix;
			Module1.wi(matrixToFree);
			Module1.delete(matrixToFree);
			// Clearing the field after freeing means a repeated Dispose finds nothing left to
			// free.
			hitPoints = null;
		}
	}

	private unsafe int GetCount(HitPointKind hitPointKind)
	{
		return NativeModule.GetCountOfHitPoints(hitPoints, hitPointKind);
	}

	/// <summary>
	/// Lists the hit points of the matrix, their coordinates shifted by offsetSize.
	/// </summary>
	public virtual unsafe string ToString(Dimension<int> offsetSize, [MarshalAs(UnmanagedType.U1)] bool showValidYinMatrix = true)
	{
		if (hitPoints == null)
		{
			return string.Empty;
		}
		return NativeModule.HitPointMatrixToString(hitPoints, offsetSize.Width, offsetSize.Height, showValidYinMatrix);
	}

	public virtual int GetCountForUnitTest(int hitPointKind)
	{
		// The int is narrowed to a byte before the cast, so only its low eight bits pick the kind.
		return GetCount((HitPointKind)(byte)hitPointKind);
	}

	public virtual unsafe bool IsEmpty
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			int isEmpty;
			// The object is empty when there is no matrix or the matrix holds zero Regular hit
			// points; other kinds are not counted.
			if (hitPoints != null && GetCount(HitPointKind.Regular) != 0)
			{
				isEmpty = 0;
			}
			else
			{
				isEmpty = 1;
			}
			return (byte)isEmpty != 0;
		}
	}

	public virtual unsafe void* GetHitPoints()
	{
		return hitPoints;
	}

	public unsafe CHitPointMatrix* HitPoints
	{
		get
		{
			return hitPoints;
		}
		set
		{
			CHitPointMatrix* oldMatrix = this.hitPoints;
			// Assigning the pointer already held skips the free, so the live matrix stays
			// allocated.
			if ((nint)oldMatrix != (nint)value && oldMatrix != null)
			{
				CHitPointMatrix* matrixToFree = oldMatrix;
				Module1.wi(matrixToFree);
				Module1.delete(matrixToFree);
			}
			this.hitPoints = value;
		}
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// With disposing false, nothing is freed.
		if (disposing)
		{
			DeleteHitPoints();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}
