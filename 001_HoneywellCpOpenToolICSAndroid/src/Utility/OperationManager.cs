/*
 * Internal enums for operation kinds and out-of-service list positions.
 */
using Android.App;
using Android.Content;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
	internal enum IcsOperation
	{
		/// <summary>
		/// Numbering starts at 1, so SyncProject is 2 and ImportBinaries is 3.
		/// </summary>
		ImportProject = 1,
		SyncProject,
		ImportBinaries
	}

	internal enum OutOfServiceUiPositions
	{
		/// <summary>
		/// True sits at index 0 and False at index 1.
		/// </summary>
		True = 0,
		False = 1
	}
}
