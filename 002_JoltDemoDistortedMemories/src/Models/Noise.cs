/*
 * Generates a square height map with the diamond-square method, then rescales it so the lowest
 * value becomes 0 and the highest becomes 1. Neighbour lookups wrap around the edges, so opposite
 * borders average with each other.
 */
namespace Jolt.Demo.DistortedMemories.Models
{
    public static class Noise
    {
        /// <see cref="http://www.gameprogrammer.com/fractal.html#diamond"/>
        public static float[,] DiamondSquare(int size, float h = 1.0f)
        {
            var map = new float[size, size];
            var random = new System.Random(1415926535);
            
            // Step 1
            map[0, 0] = (float)(0.5 * random.NextFloat());
            // Only four seeds, spaced size/2 apart, are set, and with wrapping they form the
            // corners of the first squares.
            map[0, size / 2] = (float)(0.5 * random.NextFloat());
            map[size / 2, 0] = (float)(0.5 * random.NextFloat());
            map[size / 2, size / 2] = (float)(0.5 * random.NextFloat());
            
            // Step 2
            for (int delta = size / 2; delta > 1; delta /= 2)
            {
                // Step 3
                for (int y = delta / 2; y < size; y += delta)
                {
                    for (int x = delta / 2; x < size; x += delta)
                    {
                        // Square step: each cell at the centre of a delta-sized square gets the
                        // mean of its four corners plus noise with amplitude 0.5 * h * delta /
                        // size, which halves with delta. For size 64, delta runs 32, 16, 8, 4 and
                        // 2, so a power-of-two size fills every cell.
                        map[x, y] = GetSquareMean(x, y, delta, size, map) +
                            0.5f * h * delta * (random.NextFloat() - 0.5f) / size;
                    }
                }

                // Step 4
                for (int y = 0; y < size; y += delta)
                {
                    for (int x = delta / 2; x < size; x += delta)
                    {
                        // Diamond steps fill the edge midpoints of each square, each from its four
                        // axis neighbours. The first pass covers rows that are multiples of delta,
                        // and the pass below covers the offset rows.
                        map[x, y] = GetDiamondMean(x, y, delta, size, map) +
                            0.5f * h * delta * (random.NextFloat() - 0.5f) / size;
                    }
                }
                
                for (int y = delta / 2; y < size; y += delta)
                {
                    for (int x = 0; x < size; x += delta)
                    {
                        map[x, y] = GetDiamondMean(x, y, delta, size, map) +
                            0.5f * h * delta * (random.NextFloat() - 0.5f) / size;
                    }
                }
            }

            // The min and max over the whole map drive the rescale to the 0 to 1 range below.
            var min = float.MaxValue;
            var max = float.MinValue;
            for (int j = 0; j < size; ++j)
            {
                for (int i = 0; i < size; ++i)
                {
                    min = System.Math.Min(min, map[i, j]);
                    max = System.Math.Max(max, map[i, j]);
                }
            }

            for (int j = 0; j < size; ++j)
            {
                for (int i = 0; i < size; ++i)
                {
                    map[i, j] = (map[i, j] - min) / (max - min);
                }
            }

            return map;
        }


        static float GetSquareMean(int x, int y, int delta, int size, float[,] map)
        {
            var dx = new int[] { -1, +1, +1, -1 };
            var dy = new int[] { -1, -1, +1, +1 };

            // Adding size before the modulo keeps indices non-negative, because C# % keeps the
            // sign of a negative left operand. For x = 16 and delta = 32, the corners are columns
            // 0 and 32.
            return System.Linq.Enumerable.Average(System.Linq.Enumerable.Range(0, 4), i =>
                map[(x + delta * dx[i] / 2 + size) % size, (y + delta * dy[i] / 2 + size) % size]);
        }

        static float GetDiamondMean(int x, int y, int delta, int size, float[,] map)
        {
            var dx = new int[] { -1,  0, +1,  0 };
            var dy = new int[] {  0, -1,  0, +1 };

            return System.Linq.Enumerable.Average(System.Linq.Enumerable.Range(0, 4), i =>
                map[(x + delta * dx[i] / 2 + size) % size, (y + delta * dy[i] / 2 + size) % size]);
        }
    }
}
