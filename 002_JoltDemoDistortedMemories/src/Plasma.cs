/*
 * Precomputes a sum-of-sines height field and a red palette. Each Update colors a bitmap by
 * looking up each height shifted by a time-based offset, which makes the bands cycle.
 */
using System;
using System.Drawing;

namespace Jolt.Demo.DistortedMemories
{
    public class Plasma
    {
		private int _width;
		private int _height;
	
		private Color[] _palette;
		private int[,] _plasma;

        public Plasma(int w, int h)
        {
			_width = w;
			_height = h;

			_palette = new Color[256];
			_plasma = new int[w, h];

            for (int i = 0; i < 256; i++)
            {
				// The palette is red only, from (128 + 127·sin(πi/16))·0.3, so values run 0 to 76
				// and repeat every 32 entries.
				var r = (int)((128 + 127 * Math.Sin(Math.PI / 2 * i / 8)) * .30f);
				var g = 0;
                var b = 0;
                _palette[i] = Color.FromArgb(r, g, b);
            }

			for (var x = 0; x < _width; x++ )
				for (var y = 0; y < _height; y++)
				{
					_plasma[x, y] = (int)((128 + 128 * Math.Sin(x / 16.0)
				              + 128 + 128 * Math.Sin(y / 32.0)
				              + 128 + 128 * Math.Sin(Math.Sqrt((x - _width / 2.0) * (x - _width / 2.0) + (y - _height / 2.0) * (y - _height / 2.0)) / 8.0)
				              + 128 + 128 * Math.Sin(Math.Sqrt(x * x + y * y) / 8.0)) / 4);
				}
        }

        public void Update(JoltBitmap bitmap, float time)
        {
			// At time 2.0 the offset is 28, which shifts every pixel 28 palette entries. The
			// modulo wraps indices past 255.
			var offset = (int)(time * 14.0);

			for (int x = 0; x < _width; x++)
				for (int y = 0; y < _height; y++)
                {
					bitmap[x, y] = _palette[(_plasma[x, y] + offset) % 256];
                }
        }
    }
}
