using System;

namespace landetor.GameLogic.Core
{
	/// <summary>
	/// A grid coordinate (or a size in grid cells): column x, row y. A value type, equal when both
	/// components are equal, so it works as a dictionary key.
	/// </summary>
	[Serializable]
	public struct Vector2i : IEquatable<Vector2i>
	{
		public int x;
		public int y;

		public static readonly Vector2i Zero = new Vector2i(0, 0);
		public static readonly Vector2i One = new Vector2i(1, 1);

		public Vector2i(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public Vector2i(Vector2i other)
		{
			x = other.x;
			y = other.y;
		}

		public static Vector2i operator +(Vector2i a, Vector2i b)
		{
			return new Vector2i(a.x + b.x, a.y + b.y);
		}

		public static Vector2i operator -(Vector2i a, Vector2i b)
		{
			return new Vector2i(a.x - b.x, a.y - b.y);
		}

		public static Vector2i operator *(Vector2i a, int b)
		{
			return new Vector2i(a.x * b, a.y * b);
		}

		public static bool operator ==(Vector2i a, Vector2i b)
		{
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(Vector2i a, Vector2i b)
		{
			return !(a == b);
		}

		public bool Equals(Vector2i other)
		{
			return x == other.x && y == other.y;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector2i && Equals((Vector2i)obj);
		}

		public override int GetHashCode()
		{
			return (x * 397) ^ y;
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}
	}
}
