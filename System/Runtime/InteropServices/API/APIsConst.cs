namespace System.Runtime.InteropServices.API
{
    /// <summary>
    /// Константы Windows CE API.
    /// </summary>
    public static class APIsConst
    {
        public const int INVALID_HANDLE_VALUE = -1;
        public const int PAGE_READWRITE = 4;
        public const int ERROR_ALREADY_EXISTS = 183;
    }
}
