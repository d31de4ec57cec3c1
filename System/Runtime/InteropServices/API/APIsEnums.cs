namespace System.Runtime.InteropServices.API
{
    public static class APIsEnums
    {
        /// <summary>
        /// Коды GetSystemMetrics. Each code is also named without its SM_ prefix, as the callers
        /// write both.
        /// </summary>
        public enum SystemMetricsCodes
        {
            SM_CXVSCROLL = 2,
            CXVSCROLL = SM_CXVSCROLL,
            CXSMICON = 49,
            CYSMICON = 50
        }
    }
}
