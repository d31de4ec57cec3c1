namespace System.Runtime.InteropServices.API
{
    /// <summary>
    /// Структуры Windows CE API. A class, so that callers name the structures as APIsStructs.RECT
    /// or import them with using static.
    /// </summary>
    public static class APIsStructs
    {
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// SYSTEM_INFO, filled by GetSystemInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMINFO
        {
            public ushort wProcessorArchitecture;
            public ushort wReserved;
            public uint dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public IntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
        }
    }
}
