/*
 * Draws a 64 by 64 grid of small boxes that all sample one 64 by 64 bitmap, one texel per box, and
 * animates that bitmap on the CPU. Each Update fades gray texels and scatters dark red bricks into
 * empty ones. When the blink value changes, Update also lights random texels in one column, which
 * then steps right and wraps. CreateTexture copies the current bitmap into a Direct3D texture, so
 * it is called after Update to show the new state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.D3DCompiler;

namespace Jolt.Demo.DistortedMemories.Models
{
	public class BlinkModel : ModelBase<PNTVertex>
	{
		private JoltBitmap _bitmap;
		private Random _random;
		private int _blinkX;
		private float _previousBlink;

		public BlinkModel()
		{
			_bitmap = new JoltBitmap(64, 64);
			// The fixed seed makes the bricks and blinks repeat identically on every run.
			_random = new Random(1415926535);
		}

		public override void Dispose()
		{
			base.Dispose();

			_bitmap.Dispose();
			_bitmap = null;
		}
		protected override InputLayout CreateInputLayout(ShaderSignature signature)
		{
			return PNTVertex.CreateInputLayout(signature);
		}

		// ReSharper disable ConvertClosureToMethodGroup
		public override PNTVertex[] CreateVertices()
		{
			var width = 64;
			var height = 64;

			var xys = Enumerable.Range(0, width * height)
				.Select(xy => new Point(xy % width, xy / width))
				.ToArray();

			// mush the positions
			var cubePositions = BasicShapes.CreateCubePositions()
				.Select(p => new Vector4(
					0.9f * p.X / width,
					0.7f * p.Y / height,
					p.Z / height,
					0))
				.ToArray();

			var cubeNormals = BasicShapes.CreateCubeNormals();

			var vertices = new List<PNTVertex>();
			foreach (var xy in xys)
			{
				var offsetPosition = new Vector4(
					2.0f * xy.X / width - 1,
					2.0f * xy.Y / height - 1,
					0,
					0);

				var uv = new Vector4(
					(xy.X + 0.5f) / width,
					(xy.Y + 0.5f) / height,
					0,
					0);

				// Every cell gets all 36 cube vertices, which gives 4096 × 36 = 147456 vertices.
				// Each vertex carries the cell-centre UV, so a box shows a single texel.
				for (var i = 0; i < cubePositions.Length; i++)
				{
					vertices.Add(new PNTVertex
						{
							Position = cubePositions[i] + offsetPosition,
							Normal = cubeNormals[i],
							TexCoord = uv,
						});
				}
			}

			return vertices.ToArray();
		}
		// ReSharper restore ConvertClosureToMethodGroup

		public void Clear()
		{
			for (int y = 0; y < _bitmap.Height; y++)
				for (int x = 0; x < _bitmap.Width; x++)
					_bitmap[x, y] = Color.FromArgb(255, 1, 1, 1);
		}

		public void Update(float blink)
		{
			FadeBricks();
			AddRandomBricks(10);

			if (blink != _previousBlink)
			{
				for (var i = 0; i < 20; i++)
					_bitmap[_blinkX, _random.Next(_bitmap.Width)] = Color.White;

				_blinkX++;
				_blinkX %= _bitmap.Width;

				_previousBlink = blink;
			}
		}

		private void AddRandomBricks(int count)
		{
			for (var i = 0; i < count; i++)
			{
				int x = _random.Next(_bitmap.Width);
				int y = _random.Next(_bitmap.Height);

				if (_bitmap[x, y].A == 0)
					_bitmap[x, y] = Color.FromArgb(255, 64, 8, 8);
			}
		}

		private void FadeBricks()
		{
			for (int y = 0; y < _bitmap.Height; y++)
				for (int x = 0; x < _bitmap.Width; x++)
				{
					var c = _bitmap[x, y];
					// Only gray texels with alpha above zero fade, and alpha drops along with the
					// color. White takes 128 updates to reach zero. The 64,8,8 bricks are never
					// gray, so they stay until Clear.
					if (c.R == c.G
						&& c.G == c.B
						&& c.A > 0)
					{
						var value = Math.Max(0, c.R - 2);
						_bitmap[x, y] = Color.FromArgb(value, value, value, value);
					}
				}
		}

		public SlimDX.Direct3D11.Texture2D CreateTexture()
		{
			return _bitmap.CreateTexture();
		}
	}
}
