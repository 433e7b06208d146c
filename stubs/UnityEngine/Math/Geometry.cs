// Stand-in for the Unity engine (UnityEngine): Rect, Ray, Plane, Bounds. Real math, written for this project.
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}

	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin
		{
			get { return m_Origin; }
			set { m_Origin = value; }
		}

		public Vector3 direction
		{
			get { return m_Direction; }
			set { m_Direction = value.normalized; }
		}

		public override string ToString()
		{
			return string.Format("Origin: {0}, Dir: {1}", m_Origin, m_Direction);
		}
	}

	public struct Plane
	{
		/// <summary>
		/// Both ignore their arguments here; Unity stores normal and distance.
		/// </summary>
		public Plane(Vector3 inNormal, Vector3 inPoint) { }
		public Plane(Vector3 inNormal, float d) { }
	}

	public struct Bounds
	{
		/// <summary>
		/// Arguments ignored here; Unity stores center and extents.
		/// </summary>
		public Bounds(Vector3 center, Vector3 size) { }
	}
}
