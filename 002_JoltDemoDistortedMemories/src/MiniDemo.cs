/*
 * Paints one frame of a small 2D overlay into a bitmap for a given timeline row. The plasma is
 * updated first, then the bitmap is cleared and redrawn with white outlines sized from
 * Engine.Instance.Rocket.Data. Text or sweeping lines are added only inside fixed row windows.
 */
using System.Linq;

namespace Jolt.Demo.DistortedMemories
{
    public static class MiniDemo
    {
        /// <summary>
        /// Created on the first Draw at 128 by 128 and reused by every later call.
        /// </summary>
        static Plasma Plasma;

        static System.Random random = new System.Random(1415926535);

        public static void Draw(float row, JoltBitmap bitmap)
        {
            var data = Engine.Instance.Rocket.Data;

            if (Plasma == null) Plasma = new Plasma(128, 128);

            Plasma.Update(bitmap, 0.1f * row);

            using (var g = bitmap.CreateGraphics())
            using (var tinyfont = new System.Drawing.Font("Arial",  9))
            using (var textfont = new System.Drawing.Font("Arial", 12))
            using (var biggerfont = new System.Drawing.Font("Arial", 20))
            using (var largerfont = new System.Drawing.Font("Arial", 32))
            using (var format = System.Drawing.StringFormat.GenericTypographic)
            {
                int W = bitmap.Width, H = bitmap.Height;
                var rectf = new System.Drawing.RectangleF(0, 0, W, H);
                var rect = new System.Drawing.Rectangle(0, 0, W, H);

                format.Alignment = System.Drawing.StringAlignment.Center;
                format.LineAlignment = System.Drawing.StringAlignment.Center;

                // No smoothing and one-bit text rendering keep every drawn pixel pure white on the
                // black background.
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;

                g.Clear(System.Drawing.Color.Black);

                // Each of X0, Y0, Z0 and A0 becomes a pixel amount by which the full rectangle
                // grows on every side. A value of 0.5 gives 32, so (0, 0, W, H) becomes (-32, -32,
                // W + 64, H + 64), and a negative value shrinks it instead.
                var inflates = new int[]
                {
                    (int)(64 * (float)data.X0),
                    (int)(64 * (float)data.Y0),
                    (int)(64 * (float)data.Z0),
                    (int)(64 * (float)data.A0),
                };

                var rects = inflates.Select(inflate => System.Drawing.Rectangle.Inflate(rect, inflate, inflate)).ToArray();

                g.DrawEllipse(System.Drawing.Pens.White, rects[0]);
                g.DrawEllipse(System.Drawing.Pens.White, rects[2]);
                g.DrawEllipse(System.Drawing.Pens.White, rects[3]);
                g.DrawRectangle(System.Drawing.Pens.White, rects[1]);

                if (row < 2752)
                {
                    g.DrawString("JOLT", largerfont, System.Drawing.Brushes.White, rectf, format);
                }
                if (2880 <= row && row < 3008) // greeting
                {
                    // StringFormat is a reference type, so this switches format itself to top
                    // alignment for the rest of the call. The row windows do not overlap, so no
                    // centred draw follows in the same call.
                    var textformat = format;
                    textformat.LineAlignment = System.Drawing.StringAlignment.Near;

                    var rows = Scalar.AntiLerp(2880, 2944, row);
                    var rect2 = rectf;
                    rect2.Height = 200;
                    // The 200-pixel text box starts 50 pixels below the bottom edge when the
                    // progress value from Scalar.AntiLerp is 0, and it moves up 200 pixels per
                    // unit of progress.
                    rect2.Offset(0, -200 * rows + H + 50);

                    g.DrawString("Greetings!\r\n\r\nQ*X\r\nPanda Design\r\nEveryone at Revision\r\n",
                        tinyfont, System.Drawing.Brushes.White, rect2, textformat);
                }
                if (3020 <= row && row < 3072) // fuck klm
                {
                    g.DrawString(
                        string.Join("\r\n", new[]
                        {
                            "FUCK KLM!"
                        }),
                        textfont, System.Drawing.Brushes.White, rectf, format);
                }
                if (3072 <= row && row < 3136) // box burst
                {
                    var a = Scalar.AntiLerp(3072, 3136, row);
                    // These are fixed pixel constants, not W or H. With a = 0.5 the vertical lines
                    // sit at x = 400 and x = 0, and the horizontal line sits at y = 100.
                    g.DrawLine(System.Drawing.Pens.White, 800 * a, 0, 800 * a, H);
                    g.DrawLine(System.Drawing.Pens.White, 400 - 800 * a, 0, 400 - 800 * a, H);
                    g.DrawLine(System.Drawing.Pens.White, 0, 200 * a, W, 200 * a);
                }
                if (3136 <= row && row < 3200) // jolt country
                {
                    g.DrawString("JOLT", largerfont, System.Drawing.Brushes.White, rect, format);
                }
            }
        }
    }
}
