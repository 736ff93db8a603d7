/*
 * Forwards each call unchanged to the matching native import in GPUReservationPlugin, giving
 * callers static access to a Kinect GPU reservation setting and memory figures. It keeps no state,
 * so every getter queries the native side anew.
 */
using System;


namespace GPU
{
	public class GPUReservation
	{
		public static void SetDisableKinectGpuReservation(bool disable)
		{
			GPUReservationPlugin.GPUReservation_SetDisableKinectGpuReservation(disable);
		}

		public static bool GetDisableKinectGpuReservation()
		{
			return GPUReservationPlugin.GPUReservation_GetDisableKinectGpuReservation();
		}

		/// <summary>
		/// Forwards to the native GetMemoryLoad export under a different name; unlike the other
		/// getters it returns a 32-bit int.
		/// </summary>
		public static int GetMemoryUsage()
		{
			return GPUReservationPlugin.GPUReservation_GetMemoryLoad();
		}

		public static Int64 GetTotalPhys()
		{
			return GPUReservationPlugin.GPUReservation_GetTotalPhys();
		}

		public static Int64 GetAvailPhys()
		{
			return GPUReservationPlugin.GPUReservation_GetAvailPhys();
		}

		public static Int64 GetTotalPageFile()
		{
			return GPUReservationPlugin.GPUReservation_GetTotalPageFile();
		}

		public static Int64 GetAvailPageFile()
		{
			return GPUReservationPlugin.GPUReservation_GetAvailPageFile();
		}

		public static Int64 GetTotalVirtual()
		{
			return GPUReservationPlugin.GPUReservation_GetTotalVirtual();
		}

		public static Int64 GetAvailVirtual()
		{
			return GPUReservationPlugin.GPUReservation_GetAvailVirtual();
		}
	}
}
