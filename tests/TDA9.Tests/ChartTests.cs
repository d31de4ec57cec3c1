using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using NewPocketControls;
using Xunit;

namespace TDA9.Tests
{
    // ChartForm shows a measured curve on a FastChart with the norm mask and the cursor pair.
    public class ChartTests
    {
        // A saw from -20 down to -29 every 1000 Hz, over 0..4000 Hz.
        static FastChart ShowChart(Form form, FastChart chart)
        {
            form.ClientSize = new Size(320, 240);
            chart.Dock = DockStyle.Fill;
            form.Controls.Add(chart);
            form.Show();
            chart.TypeSeries = FastChart.Type_Series.Line;
            chart.SetMinMax(-40, 10, 1, 0, 4000, 100);
            chart.Mask_Up = new TMASK("Норма", "0;2000;4000;", "0;-10;0;", 3, Color.LightBlue, true, new CultureInfo("ru-RU"));
            float[] x = new float[41];
            float[] y = new float[41];
            for (int i = 0; i < x.Length; i++)
            {
                x[i] = i * 100;
                y[i] = -20 - (i % 10);
            }
            chart.DrawLine(x, y, x.Length);
            chart.cursors.Color_Cursor1 = Color.Lime;
            chart.cursors.Color_Cursor2 = Color.Magenta;
            chart.cursors.CursorsInit(1000, -20, 3000, -30, false);
            chart.cursors.NextState();
            Application.DoEvents();
            return chart;
        }

        [Fact]
        public void ChartDrawsSeriesMaskAndCursors()
        {
            using (Form form = new Form())
            {
                FastChart chart = ShowChart(form, new FastChart());
                Bitmap bmp = new Bitmap(chart.Width, chart.Height);
                chart.DrawToBitmap(bmp, new Rectangle(0, 0, chart.Width, chart.Height));
                ChartAxisGrid axis = chart.AxisGrid;

                Assert.Equal(Color.LightBlue.ToArgb(), bmp.GetPixel(axis.GetPosOnValX(2500), axis.GetPosOnValY(-3)).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(axis.GetPosOnValX(2500), axis.GetPosOnValY(-13)).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), bmp.GetPixel(axis.GetPosOnValX(1000), axis.GetPosOnValY(-35)).ToArgb());
                Assert.Equal(Color.Magenta.ToArgb(), bmp.GetPixel(axis.GetPosOnValX(3000), axis.GetPosOnValY(-35)).ToArgb());
                bool red = false;
                for (int y = axis.GetPosOnValY(-20); y <= axis.GetPosOnValY(-29); y++)
                    red |= bmp.GetPixel(axis.GetPosOnValX(450), y).ToArgb() == Color.Red.ToArgb();
                Assert.True(red);
            }
        }

        class StylusChart : FastChart
        {
            public void Drag(Point from, Point to)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
            }
        }

        [Fact]
        public void BoundCursorDraggedAlongTheSeriesTakesItsValue()
        {
            using (Form form = new Form())
            {
                StylusChart chart = (StylusChart)ShowChart(form, new StylusChart());
                chart.cursors.NextState();
                ChartAxisGrid axis = chart.AxisGrid;
                Point far = new Point(axis.GetPosOnValX(2550), axis.GetPosOnValY(0));

                chart.Drag(new Point(far.X, far.Y + 30), far);
                Assert.Equal(axis.GetPosOnValX(3000), chart.cursors.Pos_Cursor2.X);

                chart.Drag(chart.cursors.Pos_Cursor2, far);
                Application.DoEvents();
                Assert.Equal(far.X, chart.cursors.Pos_Cursor2.X);
                Assert.Equal(axis.GetPosOnValY(-25), chart.cursors.Pos_Cursor2.Y);
                Assert.Equal(axis.GetPosOnValX(1000), chart.cursors.Pos_Cursor1.X);
            }
        }
    }
}
