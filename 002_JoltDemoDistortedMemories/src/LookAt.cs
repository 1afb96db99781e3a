/*
 * Holds a camera as a position, a look-at point and an up vector, and builds a right-handed view
 * matrix from them. Yaw, Pitch and Roll turn the camera in place and return the same instance so
 * calls can be chained. Lerp builds a new camera between two others.
 */
using System;
using SlimDX;

namespace Jolt.Demo.DistortedMemories
{
	public class LookAt
	{
		public Vector3 Position { get; set; }
		public Vector3 Target { get; set; }
		public Vector3 Up { get; set; }

		public Vector3 ViewDirection
		{
			get { return Vector3.Normalize(Target - Position); }
		}

		public float ViewDistance
		{
			get { return Vector3.Distance(Target, Position); }

		}
		public Matrix Matrix
		{
			get { return Matrix.LookAtRH(Position, Target, Up); }
		}

		/// <summary>
		/// The default camera sits at the origin, looks down negative Z and has Y up.
		/// </summary>
		public LookAt()
		{ 
			Position = Vector3.Zero;
			Target = -Vector3.UnitZ;
			Up = Vector3.UnitY;
		}

		public LookAt(Vector3 position, Vector3 target, Vector3 up)
		{
			Position = position;
			Target = target;
			Up = up;
		}

		public LookAt Yaw(float angle)
		{
			// A single nonzero angle turns about the world Y axis, not the camera's own axis.
			// Position stays fixed, and only the offset to Target and the Up vector rotate.
			var matrix = Matrix.RotationYawPitchRoll(angle, 0, 0);
			Target = Position + Vector3.TransformNormal(Target - Position, matrix);
			Up = Vector3.TransformNormal(Up, matrix);
			return this;
		}

		public LookAt Pitch(float angle)
		{
			var matrix = Matrix.RotationYawPitchRoll(0, angle, 0);
			Target = Position + Vector3.TransformNormal(Target - Position, matrix);
			Up = Vector3.TransformNormal(Up, matrix);
			return this;
		}

		public LookAt Roll(float angle)
		{
			var matrix = Matrix.RotationYawPitchRoll(0, 0, angle);
			Target = Position + Vector3.TransformNormal(Target - Position, matrix);
			Up = Vector3.TransformNormal(Up, matrix);
			return this;
		}

		public static LookAt Lerp(LookAt start, LookAt end, float amount)
		{
			// Distance and direction are blended separately. Halfway between a 10-unit view and a
			// 20-unit view, the target lands 15 units along the blended direction.
			var viewDistance = Scalar.Lerp(start.ViewDistance, end.ViewDistance, amount);
			var viewDirection = Vector3.Lerp(start.ViewDirection, end.ViewDirection, amount);
			var position = Vector3.Lerp(start.Position, end.Position, amount);
			var target = position + viewDistance * viewDirection;
			var up = Vector3.Normalize(Vector3.Lerp(start.Up, end.Up, amount));

			return new LookAt
				{
					Position = position,
					Target = target,
					Up = up,
				};
		}
	}
}
