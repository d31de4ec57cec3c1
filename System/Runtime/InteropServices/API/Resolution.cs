/*
 * Reads the primary screen size and the system small-icon and scrollbar metrics, then picks shared
 * Tahoma fonts, a tree-list width and an icon scale factor for one of four layouts: portrait wider
 * than 300 pixels, narrower portrait, landscape wider than 400 pixels, or narrower landscape. All
 * results live in static fields, so Inizialization must run before any code reads them; until then
 * the fonts are null and the numeric fields hold their initial values.
 */
using System.Drawing;
using System.Windows.Forms;

namespace System.Runtime.InteropServices.API
{
    public static class Resolution
    {
        /// <summary>
        /// Filled from GetSystemMetrics; in wide portrait each side is raised to at least 24.
        /// </summary>
        public static SmallIconSize SmallIconSize;
        public static Size szScreen;
        public static float szFont = 10;
        /// <summary>
        /// Whole multiples of the 16-pixel base icon width, set at the end of Inizialization.
        /// </summary>
        public static int kScale = 1;
        public static int Scroll_Width = 0;
        /// <summary>
        /// Only set on landscape screens (256 or 170); portrait screens leave it unchanged.
        /// </summary>
        public static int TreeListWidth = 0;
        
        public static Font Font;
        public static Font ChartFont;
        public static Font TableFont;
        /// <summary>
        /// Has no default; every layout branch assigns it.
        /// </summary>
        public static Font ChartCaptionFont;

        public static bool bScreenPortrait = true;

        public static void Inizialization()
        {
            // определяем размеры экрана монитора
            Rectangle r = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            szScreen = new Size(r.Width, Screen.PrimaryScreen.Bounds.Height);
            // A square screen counts as landscape, since equal sides fail the strict comparison.
            bScreenPortrait = (szScreen.Width < szScreen.Height);
            
            SmallIconSize = new SmallIconSize();

            // размер маленькой иконки
            SmallIconSize.Width = APIsUser32.GetSystemMetrics(APIsEnums.SystemMetricsCodes.CXSMICON);
            SmallIconSize.Height = APIsUser32.GetSystemMetrics(APIsEnums.SystemMetricsCodes.CYSMICON);
            // ширина вертикальной полосы скроллинга
            Scroll_Width = APIsUser32.GetSystemMetrics(APIsEnums.SystemMetricsCodes.CXVSCROLL);

            Font = new Font("Tahoma", szFont, FontStyle.Regular);
            ChartFont = new Font("Tahoma", 12, FontStyle.Regular);
            TableFont = new Font("Tahoma", 10, FontStyle.Regular);

            if (bScreenPortrait)
            {
                if (szScreen.Width > 300)
                {
                    szFont = 12;
                    // Raised before kScale is computed, so wide portrait screens get a kScale of
                    // at least 1.
                    if (SmallIconSize.Width < 24) SmallIconSize.Width = 24;
                    if (SmallIconSize.Height < 24) SmallIconSize.Height = 24;
                    Font = new Font("Tahoma", szFont, FontStyle.Bold);
                    ChartFont = new Font("Tahoma", 9, FontStyle.Regular);
                    ChartCaptionFont = new Font("Tahoma", 12, FontStyle.Regular);
                    TableFont = new Font("Tahoma", 10, FontStyle.Bold);
                }
                else
                {
                    szFont = 12;
                    Font = new Font("Tahoma", szFont, FontStyle.Regular);
                    ChartFont = new Font("Tahoma", 7, FontStyle.Regular);
                    ChartCaptionFont = new Font("Tahoma", 7, FontStyle.Regular);
                    TableFont = new Font("Tahoma", 8, FontStyle.Regular);
                }
            }
            else
            {
                if (szScreen.Width > 400)
                {
                    TreeListWidth = 256;
                    szFont = 10;
                    Font = new Font("Tahoma", szFont, FontStyle.Bold);
                    ChartFont = new Font("Tahoma", 8, FontStyle.Regular);
                    ChartCaptionFont = new Font("Tahoma", 10, FontStyle.Regular);
                    TableFont = new Font("Tahoma", 10, FontStyle.Bold);
                }
                else
                {
                    TreeListWidth = 170;
                    szFont = 7;
                    Font = new Font("Tahoma", szFont, FontStyle.Regular);
                    ChartFont = new Font("Tahoma", 7, FontStyle.Regular);
                    ChartCaptionFont = new Font("Tahoma", 7, FontStyle.Regular);
                    TableFont = new Font("Tahoma", 7, FontStyle.Regular);
                }
            }

            // Integer division: a 16-pixel icon gives 1, 24 gives 1, 32 gives 2, and anything
            // under 16 gives 0.
            kScale = SmallIconSize.Width / 16;
        }
    }
}
