/*
 * These tests compare both native memory APIs with Linux's /proc/meminfo. Physical totals must
 * equal MemTotal, and page-file totals must equal MemTotal plus SwapTotal. Each available figure
 * must lie within its total, and the Kinect switch must read back each value that was set.
 */
using System.IO;
using System.Linq;
using GPU;
using MemoryInfo;
using Xunit;

public class NativeTests {
	private static ulong MemInfo(string name) {
		string line = File.ReadLines("/proc/meminfo").First(l => l.StartsWith(name + ":"));
		// /proc/meminfo gives values in kB, so "MemTotal: 16384 kB" becomes 16384 * 1024 =
		// 16777216 bytes.
		return ulong.Parse(line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)[1]) * 1024;
	}

	[Fact]
	public void KinectGpuReservationSwitchRoundTrips() {
		GPUReservation.SetDisableKinectGpuReservation(true);
		Assert.True(GPUReservation.GetDisableKinectGpuReservation());
		GPUReservation.SetDisableKinectGpuReservation(false);
		Assert.False(GPUReservation.GetDisableKinectGpuReservation());
	}

	[Fact]
	public void GPUReservationReadsTheSystemMemoryStatus() {
		Assert.Equal(MemInfo("MemTotal"), (ulong)GPUReservation.GetTotalPhys());
		Assert.Equal(MemInfo("MemTotal") + MemInfo("SwapTotal"), (ulong)GPUReservation.GetTotalPageFile());
		Assert.InRange(GPUReservation.GetMemoryUsage(), 0, 100);
		Assert.InRange(GPUReservation.GetAvailPhys(), 1, GPUReservation.GetTotalPhys());
		// Available page file includes available physical memory, so it cannot be smaller than
		// that figure.
		Assert.InRange(GPUReservation.GetAvailPageFile(), GPUReservation.GetAvailPhys(), GPUReservation.GetTotalPageFile());
		Assert.InRange(GPUReservation.GetAvailVirtual(), 1, GPUReservation.GetTotalVirtual() - 1);
	}

	[Fact]
	public void UsageReadsTheSystemMemoryStatus() {
		Assert.Equal(MemInfo("MemTotal"), Usage.TotalPhysicalMemory);
		Assert.Equal(MemInfo("MemTotal") + MemInfo("SwapTotal"), Usage.TotalPageFile);
		Assert.InRange(Usage.MemoryLoad, 0u, 100u);
		Assert.InRange(Usage.AvailablePhysicalMemory, 1ul, Usage.TotalPhysicalMemory);
		Assert.InRange(Usage.AvailablePageFile, Usage.AvailablePhysicalMemory, Usage.TotalPageFile);
		Assert.InRange(Usage.AvailableVirtualMemory, 1ul, Usage.TotalVirtualMemory - 1);
	}
}
