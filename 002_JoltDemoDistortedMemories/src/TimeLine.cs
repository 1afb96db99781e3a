/*
 * Builds the demo's camera view matrix for each frame from values in the dynamic Rocket object.
 * CreateViewMatrix reads three shot codes (CameraA, CameraB, CameraC), turns each into a LookAt
 * with CreateLookAt, and blends between two of them by CameraLerp. It then applies a
 * Yaw/Pitch/Roll rotation taken from Rocket. In each shot code, the integer part picks a
 * hard-coded camera path and the fractional part is the progress along it.
 */
using System;
using SlimDX;

namespace Jolt.Demo.DistortedMemories
{
    public class TimeLine
    {
        public dynamic Rocket { get; set; }
        public float CameraX { get; set; }
        public float CameraY { get; set; }
        public float CameraZ { get; set; }
        public float TargetX { get; set; }
        public float TargetY { get; set; }
        public float TargetZ { get; set; }
        public float UpX { get; set; }
        public float UpY { get; set; }
        public float UpZ { get; set; }

        public Matrix CreateViewMatrix(float ftime)
        {
            dynamic rocket = Rocket.Time;

            // Floor of x + 0.5 rounds to the nearest row; for example, 12.5 becomes 13.
            var row = (int)Math.Floor(JoltRocketClient.ConvertTimeToRow(ftime) + 0.5f);

            dynamic a = CreateLookAt(Rocket.CameraA);
            dynamic b = CreateLookAt(Rocket.CameraB);
            dynamic c = CreateLookAt(Rocket.CameraC);
            // CameraLerp % 3 cycles the blend A→B→C→A; for example, 4.25 gives 1.25, which blends
            // B to C with weight 0.25. A negative value keeps its sign under C# % and falls into
            // the first branch.
            var blend = (float)Rocket.CameraLerp % 3;
            LookAt lookAt;

            if (blend <= 1)
            {
                lookAt = LookAt.Lerp(a, b, blend);
            }
            else if (blend <= 2)
            {
                lookAt = LookAt.Lerp(b, c, blend - 1);
            }
            else
            {
                lookAt = LookAt.Lerp(c, a, blend - 2);
            }

            // SlimDX multiplies row vectors, so the inverted Yaw/Pitch/Roll rotation is applied
            // after the look-at transform.
            return lookAt.Matrix * Matrix.Invert(Matrix.RotationYawPitchRoll(Rocket.Yaw, Rocket.Pitch, Rocket.Roll));
        }

        /// <summary>
        /// For example, 40.25 gives shot 40 with t = 0.25. For -0.5, Math.Floor gives -1 and t is
        /// -0.5, so it reaches the default LookAt, as does any unlisted shot number.
        /// </summary>
        public LookAt CreateLookAt(float camera)
        {
            var c = (int)Math.Floor(camera);
            var t = camera % 1.0f;

            switch (c)
            {
                // X and Y wrap into [0, 64), so t = 0.5 gives (150 % 64, 500 % 64) = (22, 52). The
                // target sits one unit further along Y and one unit lower.
                case 20:
                    return new LookAt
                    {
                        Position = new Vector3(
                               300 * t % 64,
                              1000 * t % 64,
                                 20f
                            ),
                        Target = new Vector3(
                               300 * t % 64,
                              1000 * t % 64 + 1f,
                                 19f
                            ),
                        Up = Vector3.UnitZ
                    };

                // Shot 30 dollies from z = 30 to z = 0 looking down -Z. Shot 31 watches that same
                // point from x = 10.
                case 30: return new LookAt { Position = new Vector3(0, 0, 30 - 30 * t), Target = new Vector3(0, 0, -10), Up = Vector3.UnitY };
                case 31: return new LookAt { Position = new Vector3(10, 0, 30 - 30 * t), Target = new Vector3(0, 0, 30 - 30 * t), Up = Vector3.UnitY };

                // X and Y both equal 20(cos − 1), so they reach -40 at t = 0.5 and return. The
                // loop starts and ends at the origin.
                case 40:
                    return new LookAt { 
				        Position = new Vector3 {
                            X =  20 * ((float)Math.Cos(Math.PI * 2 * t) - 1),
                            Y =  20 * ((float)Math.Cos(Math.PI * 2 * t) - 1),
                            Z = -20 * ((float)Math.Sin(Math.PI * 2 * t))
				        },
				        Target = new Vector3(0, 0, 30),
				        Up = Vector3.UnitY
			        };
                // Moves in a straight line from (-20, -10, -5) to (20, 30, -5) while facing the
                // origin.
                case 41:
                    return new LookAt { 
				        Position = new Vector3 {
				              X = 20 * (2 * t - 1),
				              Y = 10 + 20 * (2 * t - 1),
				              Z = -5
				        },
				        Target = new Vector3(0, 0, 0),
				        Up = -Vector3.UnitZ
			        };

                // Makes one full circle of radius 20 in the plane z = -40.
                case 42:
                    return new LookAt {
				        Position = new Vector3 {
                            X =  20 * (float)Math.Cos(Math.PI * 2 * t),
                            Y =  20 * (float)Math.Sin(Math.PI * 2 * t),
                            Z = -40
				        },
				        Target = new Vector3(0, 0, 30),
				        Up = Vector3.UnitY
			        };

                // Shots 50 and 52 travel from z = 0 to z = 30 toward different targets. Shot 51
                // stays fixed.
                case 50: return new LookAt { Position = new Vector3(0, 0, 30 * t), Target = new Vector3(0, 0, 100), Up = Vector3.UnitY };
                case 51: return new LookAt { Position = new Vector3(0, 0, 0), Target = new Vector3(0, 0, 100), Up = Vector3.UnitY };

                case 52: return new LookAt { Position = new Vector3(0, 0, 30 * t), Target = new Vector3(0, 0, 400), Up = Vector3.UnitY };

                case 60: return new LookAt { Position = new Vector3(5 * t, 5 * t, 30 + 5 * t), Target = new Vector3(0, 0, 40), Up = -Vector3.UnitY };
                // Both cameras share the target offset (-1, -1, 2), so this shot pans without
                // turning.
                case 61:
                    var cameraA61 = new LookAt
                        {
                            Position = new Vector3(5, 5, 38),
                            Target = new Vector3(4, 4, 40),
                            Up = -Vector3.UnitY
                        };
                    var cameraB61 = new LookAt
                        {
                            Position = new Vector3(-5, -5, 38),
                            Target = new Vector3(-6, -6, 40),
                            Up = -Vector3.UnitY
                        };
                    return LookAt.Lerp(cameraA61, cameraB61, t);
                // Swings from y = 10 to y = -10 while aiming at (0, 0, 40).
                case 62:
                    var cameraA62 = new LookAt
                        {
                            Position = new Vector3(0, 10, 30),
                            Target = new Vector3(0, 0, 40),
                            Up = -Vector3.UnitY
                        };
                    var cameraB62 = new LookAt
                        {
                            Position = new Vector3(0, -10, 30),
                            Target = new Vector3(0, 0, 40),
                            Up = -Vector3.UnitY
                        };
                    return LookAt.Lerp(cameraA62, cameraB62, t);

                case 63: return new LookAt { Position = new Vector3(0, 0, 20 + 20 * t), Target = new Vector3(0, 0, 50), Up = -Vector3.UnitY };

                case 70:
                    var x70 = 0f;
                    // * and % share precedence and bind left to right, so Y repeats a 0..1
                    // sawtooth 30 times and Z stays in (21, 22].
                    var y70 = 30 * t % 1;
                    var z70 = 22 - 100 * t % 1;
                    var yaw70 = 0f;
                    var pitch70 = 0f;
                    var roll70 = 9 * t;
                    // The rotations are applied in the order roll, pitch, yaw; pitch and yaw are
                    // zero here.
                    return
                        new LookAt
                        {
                            Position = new Vector3(x70, y70, z70),
                            Target = new Vector3(x70, y70, z70 - 1),
                            Up = Vector3.UnitY
                        }
                        .Roll(roll70)
                        .Pitch(pitch70)
                        .Yaw(yaw70);

                // Circles at radius 5 and height 40, turning 30 radians per unit of t.
                case 80: return new LookAt { Position = new Vector3((float)Math.Cos(30 * t) * 5, (float)Math.Sin(30 * t) * 5, 40), Target = new Vector3(0, 0, 35), Up = Vector3.UnitZ };
            }

            return new LookAt();
        }
    }
}
