/*
 * Declares how license information is queried. It offers a startup check, the current license as a
 * type and text pair, and a dialog for entering a license. Read-only flags and values cover
 * unlimited, timer, expiry-date and quota licenses, plus the autocreate license.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using static System.Xml.Linq.ScFramework;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business
{
	/// <summary>
	/// Uses to query license information.
	/// </summary>
	[Guid("1B383936-E2C2-4275-8CD4-CAB1A8E04612")]
	public interface ILicenseManager
	{
		bool ApplicationStartup();
		(EvpType evpType, string evpText) CurrentLicense { get; }

		/// <summary>
		/// The dialog takes a WPF Window as its owner.
		/// </summary>
		void EnterLicenseDialog(Window owner);

		bool IsUnlimited { get; }

		bool IsShowTimer { get; }

		bool IsExpirationDate { get; }
		DateTime ExpirationDate { get; }

		/// <summary>
		/// Query if expiration date is expired.
		/// </summary>
		ExpirationDateStatus ExpirationStatus { get; }

		/// <summary>
		/// Quota exposes two integer counts, one of them in seconds. QuotaStatus uses the same
		/// ExpirationDateStatus type as the date-based ExpirationStatus.
		/// </summary>
		bool IsQuota { get; }
		int QuotaCount { get; }
		int QuotaCountSeconds { get; }
		ExpirationDateStatus QuotaStatus { get; }

		bool HasAutocreateLicense { get; }
		int AutocreateRuns { get; }

    }
}
