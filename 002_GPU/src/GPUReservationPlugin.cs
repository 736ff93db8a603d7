/*
 * Declares the P/Invoke entry points into the native GPUReservation library, which the runtime
 * loads by that name on first call; a missing library or export shows up then as
 * DllNotFoundException or EntryPointNotFoundException.
 */
using System;
using System.Runtime.InteropServices;


namespace GPU 
{
	public class GPUReservationPlugin
	{
		/// <summary>
		/// Without MarshalAs, bool marshals as a 4-byte Win32 BOOL, so the native side must use
		/// that size.
		/// </summary>
		[DllImport("GPUReservation")]
		public static extern void GPUReservation_SetDisableKinectGpuReservation(bool disable);

		[DllImport("GPUReservation")]
		public static extern bool GPUReservation_GetDisableKinectGpuReservation();

		[DllImport("GPUReservation")]
		public static extern int GPUReservation_GetMemoryLoad();

		[DllImport("GPUReservation")]
		public static extern Int64 GPUReservation_GetTotalPhys();

		[DllImport("GPUReservation")]
		public static extern Int64 GPUReservation_GetAvailPhys();

		[DllImport("GPUReservation")]
		public static extern Int64 GPUReservation_GetTotalPageFile();

		[DllImport("GPUReservation")]
		public static extern Int64 GPUReservation_GetAvailPageFile();

		[DllImport("GPUReservation")]
		public static extern Int64 GPUReservation_GetTotalVirtual();

		[DllImport("GPUReservation")]
		public static extern Int64 GPUReservation_GetAvailVirtual();
	}
}
