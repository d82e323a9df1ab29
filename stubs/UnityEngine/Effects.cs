// Stand-in for the Unity engine: particles, text meshes, meshes and gizmos keep plain state only.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constantMin;
			public float constantMax;
			public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }
		}

		/// <summary>A view on the system's emission settings (a struct, as in Unity).</summary>
		public struct EmissionModule
		{
			internal ParticleSystem _system;
			public bool enabled { get { return _system._emissionEnabled; } set { _system._emissionEnabled = value; } }
			public MinMaxCurve rate { get { return _system._rate; } set { _system._rate = value; } }
		}

		internal bool _emissionEnabled = true;
		internal MinMaxCurve _rate = new MinMaxCurve { constantMin = 10f, constantMax = 10f };

		public bool loop = true;
		public bool playOnAwake = true;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public Color startColor = Color.white;
		public float gravityModifier;
		public float duration = 5f;
		public float time;

		public bool isPlaying { get; private set; }
		public bool isStopped { get { return !isPlaying; } }
		public EmissionModule emission { get { return new EmissionModule { _system = this }; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			isPlaying = true;
			time = 0f;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			isPlaying = false;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Stop(false);
		}
		public void Pause() { isPlaying = false; }
		public void Clear() { }
		public void Emit(int count) { }
		public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; }
		public bool IsAlive() { return isPlaying && (loop || time < duration + startLifetime); }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector4[] tangents = new Vector4[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Vector3[] normals = new Vector3[0];

		public void RecalculateNormals()
		{
			normals = new Vector3[vertices.Length];
			for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.back;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
		public Mesh sharedMesh;
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
