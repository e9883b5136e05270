// Stand-in for the Unity engine: values, assets, the device (set by the host) and components that
// render, play and simulate nothing; only the members the game's scripts call.
using N = System.Numerics;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 up => new Vector2(0, 1);
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static float Distance(Vector2 a, Vector2 b) => N.Vector2.Distance(new N.Vector2(a.x, a.y), new N.Vector2(b.x, b.y));

		/// <summary>
		/// The unsigned angle in degrees, 0 to 180.
		/// </summary>
		public static float Angle(Vector2 a, Vector2 b)
		{
			double cos = (a.x * b.x + a.y * b.y) / System.Math.Sqrt((a.x * a.x + a.y * a.y) * (b.x * b.x + b.y * b.y));
			return double.IsNaN(cos) ? 0 : (float)(System.Math.Acos(System.Math.Clamp(cos, -1, 1)) * 180 / System.Math.PI);
		}
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public float magnitude => (float)System.Math.Sqrt(x * x + y * y + z * z);
		internal N.Vector3 n => new N.Vector3(x, y, z);
		public static float Distance(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z).magnitude;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
		public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
	}

	public struct Quaternion
	{
		internal N.Quaternion q;

		/// <summary>
		/// Rotates about z, then x, then y, as Unity does.
		/// </summary>
		public static Quaternion Euler(Vector3 e) => new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(Rad(e.y), Rad(e.x), Rad(e.z)) };
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion { q = N.Quaternion.Lerp(a.q, b.q, System.Math.Clamp(t, 0, 1)) };
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };
		static float Rad(float degrees) => degrees * (float)System.Math.PI / 180;
		static float Deg(double radians) => (float)((radians * 180 / System.Math.PI % 360 + 360) % 360);

		public Vector3 eulerAngles => new Vector3(
			Deg(System.Math.Asin(System.Math.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1, 1))),
			Deg(System.Math.Atan2(2 * (q.W * q.Y + q.X * q.Z), 1 - 2 * (q.X * q.X + q.Y * q.Y))),
			Deg(System.Math.Atan2(2 * (q.W * q.Z + q.X * q.Y), 1 - 2 * (q.X * q.X + q.Z * q.Z))));
	}

	public static class Mathf
	{
		public static float Lerp(float a, float b, float t) => a + (b - a) * System.Math.Clamp(t, 0, 1);
		public static float Abs(float f) => System.Math.Abs(f);
		/// <summary>
		/// This stub uses a fixed tolerance of 1e-5, while Unity scales its tolerance with the
		/// larger magnitude of the two values.
		/// </summary>
		public static bool Approximately(float a, float b) => System.Math.Abs(a - b) < 1e-5f;
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Vector2 center => new Vector2(x + width / 2, y + height / 2);
		public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
	}

	public struct Matrix4x4
	{
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Time
	{
		public static float time, deltaTime;
	}

	/// <summary>
	/// The device: set by the host.
	/// </summary>
	public static class Screen
	{
		public static int width = 1024, height = 768;
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];
	}

	public enum TouchPhase
	{
		Began, Moved, Stationary, Ended, Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>
	/// No renderer here: nothing is drawn.
	/// </summary>
	public static class GUI
	{
		public static Matrix4x4 matrix;
		/// <summary>
		/// This stub draws nothing, unlike Unity, which draws the texture during the GUI pass.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUIUtility
	{
		/// <summary>
		/// This stub leaves GUI.matrix unchanged, unlike Unity, which rotates the GUI matrix about
		/// the pivot.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivot) { }
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class Projector : Behaviour
	{
		public float farClipPlane;
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Animation : Behaviour
	{
		/// <summary>
		/// This stub plays and blends nothing, unlike Unity's Animation, which fades into the named
		/// clip.
		/// </summary>
		public void CrossFade(string animation) { }
		public void Stop() { }
	}
}
