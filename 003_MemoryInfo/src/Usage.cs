/*
 * Exposes memory statistics from a native library named MemoryInfo to managed code. Each extern
 * method binds one exported function, and each property forwards to one of them. Nothing is
 * cached, so every property read makes a fresh native call.
 */
using System.Runtime.InteropServices;

namespace MemoryInfo
{
	public static class Usage
	{
        /// <summary>
        /// The library is loaded on the first call, not when the class loads. If it or the entry
        /// point is missing, that call throws DllNotFoundException or EntryPointNotFoundException.
        /// </summary>
        [DllImport("MemoryInfo", EntryPoint = "GetMemoryLoad")]
        public static extern uint GetMemoryLoad();

        [DllImport("MemoryInfo", EntryPoint = "GetTotalPhys")]
        public static extern ulong GetTotalPhys();

        [DllImport("MemoryInfo", EntryPoint = "GetAvailPhys")]
        public static extern ulong GetAvailPhys();

        [DllImport("MemoryInfo", EntryPoint = "GetTotalPageFile")]
        public static extern ulong GetTotalPageFile();

        [DllImport("MemoryInfo", EntryPoint = "GetAvailPageFile")]
        public static extern ulong GetAvailPageFile();

        [DllImport("MemoryInfo", EntryPoint = "GetTotalVirtual")]
        public static extern ulong GetTotalVirtual();

        [DllImport("MemoryInfo", EntryPoint = "GetAvailVirtual")]
        public static extern ulong GetAvailVirtual();

        public static uint MemoryLoad
        {
            get { return GetMemoryLoad();  }
        }
        public static ulong TotalPhysicalMemory
        {
            get { return GetTotalPhys();  }
        }
        public static ulong AvailablePhysicalMemory
        {
            get { return GetAvailPhys(); }
        }
        public static ulong TotalPageFile
        {
            get { return GetTotalPageFile();  }
        }
        public static ulong AvailablePageFile
        {
            get { return GetAvailPageFile();  }
        }
        public static ulong TotalVirtualMemory
        {
            get { return GetTotalVirtual();  }
        }
        /// <summary>
        /// Each total and its matching available value come from separate native calls, so reading
        /// both does not give one consistent snapshot.
        /// </summary>
        public static ulong AvailableVirtualMemory
        {
            get { return GetAvailVirtual();  }
        }
	}
}
