namespace System.Runtime.InteropServices.API
{
    /// <summary>
    /// Функции Windows CE из coredll.dll: системные метрики, объект отображения файла (метка
    /// запущенной программы), сведения о системе и локальная память.
    /// </summary>
    public static class APIsUser32
    {
        private const string CoreDll = "coredll.dll";

        [DllImport(CoreDll)]
        public static extern int GetSystemMetrics(APIsEnums.SystemMetricsCodes nIndex);

        /// <summary>
        /// Creates or opens the named mapping. If it already existed, the handle is to the
        /// existing one and GetLastError gives ERROR_ALREADY_EXISTS.
        /// </summary>
        [DllImport(CoreDll)]
        public static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpFileMappingAttributes, int flProtect, int dwMaximumSizeHigh, int dwMaximumSizeLow, string lpName);

        [DllImport(CoreDll)]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Last error of the calling thread, set by the coredll call made before it.
        /// </summary>
        [DllImport(CoreDll)]
        public static extern int GetLastError();

        [DllImport(CoreDll)]
        public static extern void GetSystemInfo(ref APIsStructs.SYSTEMINFO lpSystemInfo);

        [DllImport(CoreDll)]
        public static extern IntPtr LocalAlloc(int uFlags, uint uBytes);

        /// <summary>
        /// Returns IntPtr.Zero once the block is freed.
        /// </summary>
        [DllImport(CoreDll)]
        public static extern IntPtr LocalFree(IntPtr hMem);
    }
}
