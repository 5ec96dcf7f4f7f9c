using System.Runtime.InteropServices;
using Phx.Components.Data;

namespace Phx.Components.Technic
{
	
	/// <summary><para>Interface for the insert control element.</para></summary>
	/// <remarks>Same interface</remarks>
	[Guid("B69534EC-5BA1-4F99-89AD-CD7F40387FAC")]
	public interface IKENeedleDataUsed
	{

		/// <summary><para>Exports initialized color front rear.</para></summary>
        Key16[] ColorFrontRearw { get; set; }

        /// <summary><para>Exports initialized ycColor front rear.</para></summary>
        Key16[] YCColorFrontRearw { get; set; }

        /// <summary><para>Exports initialized stichLength front rear.</para></summary>
        Key16[] StichLengthFrontRearw { get; set; }

        /// <summary><para>Exports initialized stich second front rear.</para></summary>
        Key16[] StichSecondFrontRearw { get; set; }

        /// <summary><para>Sets the table key size.</para></summary>
        /// <param name="usKey16">[in,out] The key16.</param>
        void CheckTableKeySize(ushort usKey16);
	}
}
