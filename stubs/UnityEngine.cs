// Stand-in for the Unity engine, which is not rebuilt here: only the members that the game
// calls, written from its callers. Nothing is drawn; meshes, colours and cameras hold numbers.
// The host builds the scene, then calls Engine.Frame() once a frame (60 a second).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Routine
		{
			public IEnumerator body;
			public float wakeAt;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		static List<Routine> routines = new List<Routine>();

		// An empty world: what the last scene held is disabled and let go.
		public static void Reset()
		{
			foreach ( Component component in components)
			{
				Call( component, "OnDisable");
			}
			objects.Clear();
			components.Clear();
			routines.Clear();
			Time.time = 0f;
			// A fixed seed repeats the same random numbers after every Reset, where Unity starts
			// from a varying seed.
			Random.random = new System.Random( 0);
			Input.mouseHeld = false;
		}

		// One frame: the input the host gives, Start where not yet started, every Update
		// in the order the components were added, then the coroutines that are due.
		public static void Frame( bool mouseHeld, Vector3 mousePosition, params KeyCode[] keys)
		{
			Input.mouseWasHeld = Input.mouseHeld;
			Input.mouseHeld = mouseHeld;
			Input.mousePosition = mousePosition;
			Input.keys = new HashSet<KeyCode>( keys);
			Time.time += Time.deltaTime;
			foreach ( Component component in components.ToArray())
			{
				if ( component is MonoBehaviour behaviour && !behaviour.started)
				{
					behaviour.started = true;
					Call( behaviour, "Start");
				}
			}
			foreach ( Component component in components.ToArray())
			{
				// An exception thrown in any Update leaves Frame here, skipping the rest; Unity
				// logs it and goes on with other scripts.
				Call( component, "Update");
			}
			foreach ( Routine routine in routines.ToArray())
			{
				if ( routine.wakeAt <= Time.time)
				{
					Step( routine);
				}
			}
		}

		internal static void Run( IEnumerator body)
		{
			Routine routine = new Routine { body = body };
			routines.Add( routine);
			Step( routine);
		}

		static void Step( Routine routine)
		{
			if ( !routine.body.MoveNext())
			{
				routines.Remove( routine);
				return;
			}
			WaitForSeconds wait = routine.body.Current as WaitForSeconds;
			routine.wakeAt = Time.time + ( wait != null ? wait.seconds : Time.deltaTime) - 0.0001f;
		}

		internal static object Call( object target, string method, params object[] args)
		{
			MethodInfo info = target.GetType().GetMethod( method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Array.ConvertAll( args, a => a.GetType()), null);
			return info == null ? null : info.Invoke( target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}

	public class GameObject
	{
		public string name;
		public Transform transform;
		List<Component> components = new List<Component>();

		public GameObject( string name)
		{
			this.name = name;
			Engine.objects.Add( this);
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add( component);
			Engine.components.Add( component);
			Engine.Call( component, "Awake");
			Engine.Call( component, "OnEnable");
			return component;
		}

		public T GetComponent<T>()
		{
			foreach ( Component component in components)
			{
				if ( component is T found)
				{
					return found;
				}
			}
			return default( T);
		}

		public static GameObject Find( string name)
		{
			return Engine.objects.Find( o => o.name == name);
		}

		/// <summary>
		/// A method no component has is silently skipped here; Unity's default reports an error
		/// when nothing receives the message.
		/// </summary>
		public void SendMessage( string method, object value)
		{
			foreach ( Component component in components.ToArray())
			{
				Engine.Call( component, method, value);
			}
		}
	}

	public class Component
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		public void StartCoroutine( string method)
		{
			Engine.Run( ( IEnumerator)Engine.Call( this, method));
		}

		public void StartCoroutine( IEnumerator routine)
		{
			Engine.Run( routine);
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds( float seconds)
		{
			this.seconds = seconds;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3( float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3( 0f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3( 1f, 0f, 0f); } }
		public static Vector3 up { get { return new Vector3( 0f, 1f, 0f); } }
		public static Vector3 forward { get { return new Vector3( 0f, 0f, 1f); } }

		public float magnitude { get { return Mathf.Sqrt( Dot( this, this)); } }
		public Vector3 normalized { get { return magnitude > 0f ? this / magnitude : zero; } }

		public void Normalize()
		{
			this = normalized;
		}

		public static float Dot( Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross( Vector3 a, Vector3 b)
		{
			return new Vector3( a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Angle( Vector3 a, Vector3 b)
		{
			return ( float)Math.Acos( Mathf.Clamp( Dot( a.normalized, b.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 operator +( Vector3 a, Vector3 b) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -( Vector3 a, Vector3 b) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -( Vector3 a) { return new Vector3( -a.x, -a.y, -a.z); }
		public static Vector3 operator *( Vector3 a, float d) { return new Vector3( a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *( float d, Vector3 a) { return a * d; }
		public static Vector3 operator /( Vector3 a, float d) { return new Vector3( a.x / d, a.y / d, a.z / d); }

		public override string ToString()
		{
			return string.Format( "({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	public struct Quaternion
	{
		System.Numerics.Quaternion value;

		public static Quaternion identity { get { return new Quaternion { value = System.Numerics.Quaternion.Identity }; } }

		public static Quaternion AngleAxis( float angle, Vector3 axis)
		{
			System.Numerics.Vector3 n = System.Numerics.Vector3.Normalize( new System.Numerics.Vector3( axis.x, axis.y, axis.z));
			return new Quaternion { value = System.Numerics.Quaternion.CreateFromAxisAngle( n, angle * Mathf.Deg2Rad) };
		}

		public static Quaternion Inverse( Quaternion q)
		{
			return new Quaternion { value = System.Numerics.Quaternion.Inverse( q.value) };
		}

		public static Vector3 operator *( Quaternion q, Vector3 v)
		{
			System.Numerics.Vector3 r = System.Numerics.Vector3.Transform( new System.Numerics.Vector3( v.x, v.y, v.z), q.value);
			return new Vector3( r.X, r.Y, r.Z);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color( float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color( 1f, 1f, 1f, 1f); } }

		public static Color Lerp( Color a, Color b, float t)
		{
			t = Mathf.Clamp( t, 0f, 1f);
			return new Color( a.r + ( b.r - a.r) * t, a.g + ( b.g - a.g) * t, a.b + ( b.b - a.b) * t, a.a + ( b.a - a.a) * t);
		}

		public static Color operator *( Color c, float d) { return new Color( c.r * d, c.g * d, c.b * d, c.a * d); }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect( float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains( Vector3 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}

	public static class Mathf
	{
		public const float PI = ( float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Sin( float f) { return ( float)Math.Sin( f); }
		public static float Cos( float f) { return ( float)Math.Cos( f); }
		public static float Sqrt( float f) { return ( float)Math.Sqrt( f); }
		public static float Abs( float f) { return Math.Abs( f); }
		public static float Max( float a, float b) { return Math.Max( a, b); }
		public static float Min( float a, float b) { return Math.Min( a, b); }
		public static int Max( int a, int b) { return Math.Max( a, b); }
		public static int Min( int a, int b) { return Math.Min( a, b); }
		public static int FloorToInt( float f) { return ( int)Math.Floor( f); }
		public static float Clamp( float value, float min, float max) { return Math.Clamp( value, min, max); }
		public static float Lerp( float a, float b, float t) { return a + ( b - a) * Clamp( t, 0f, 1f); }

		public static float MoveTowards( float current, float target, float maxDelta)
		{
			return Math.Abs( target - current) <= maxDelta ? target : current + Math.Sign( target - current) * maxDelta;
		}
	}

	public static class Random
	{
		internal static System.Random random = new System.Random( 0);

		// float: min and max included; int: max left out
		public static float Range( float min, float max) { return min + ( float)random.NextDouble() * ( max - min); }
		public static int Range( int min, int max) { return max > min ? random.Next( min, max) : min; }
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at one sixtieth of a second, where Unity measures each frame's real length.
		/// </summary>
		public static float deltaTime = 1f / 60f;
		public static float time;
	}

	public enum KeyCode { A, E, J, K, O, P, T }

	public static class Input
	{
		internal static bool mouseHeld, mouseWasHeld;
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Vector3 mousePosition;

		public static bool GetKey( KeyCode key) { return keys.Contains( key); }
		/// <summary>
		/// The button number is ignored, so every button reads as the one held; Unity tracks each
		/// button separately.
		/// </summary>
		public static bool GetMouseButton( int button) { return mouseHeld; }
		public static bool GetMouseButtonDown( int button) { return mouseHeld && !mouseWasHeld; }
	}

	public enum ScreenOrientation { LandscapeLeft }

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static ScreenOrientation orientation;
	}

	public static class Application
	{
		public static bool isEditor = false;
		public static int targetFrameRate;

		/// <summary>
		/// Only logs the address; Unity opens it in the device's browser.
		/// </summary>
		public static void OpenURL( string url)
		{
			Debug.Log( "Application.OpenURL " + url);
		}
	}

	public static class Debug
	{
		public static void Log( object message)
		{
			Console.WriteLine( message);
		}
	}

	// Kept in memory for the life of the process.
	public static class PlayerPrefs
	{
		static Dictionary<string, float> values = new Dictionary<string, float>();

		public static int GetInt( string key, int defaultValue = 0) { return values.ContainsKey( key) ? ( int)values[key] : defaultValue; }
		public static float GetFloat( string key, float defaultValue = 0f) { return values.ContainsKey( key) ? values[key] : defaultValue; }
		public static void SetInt( string key, int value) { values[key] = value; }
		public static void SetFloat( string key, float value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }
	}

	public class Mesh
	{
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		/// <summary>
		/// The submesh number is ignored, so each call replaces the mesh's whole index list, unlike
		/// Unity, which sets only that submesh.
		/// </summary>
		public void SetTriangles( int[] indices, int submesh) { triangles = indices; }
		/// <summary>
		/// Does nothing here; Unity reorders the mesh data for rendering.
		/// </summary>
		public void Optimize() { }
	}

	public class Material
	{
		public Color color;

		/// <summary>
		/// The property name is ignored and any name sets the single colour, where Unity sets that
		/// named shader property.
		/// </summary>
		public void SetColor( string name, Color value) { color = value; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray( Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	// An orthographic camera: it looks along its forward, and orthographicSize is half the
	// screen's height in world units.
	public class Camera : Component
	{
		public float orthographicSize = 5f;
		public Color backgroundColor;

		public Vector3 WorldToScreenPoint( Vector3 position)
		{
			Vector3 local = Quaternion.Inverse( transform.rotation) * ( position - transform.position);
			float scale = Screen.height * 0.5f / orthographicSize;
			return new Vector3( local.x * scale + Screen.width * 0.5f, local.y * scale + Screen.height * 0.5f, local.z);
		}

		public Ray ScreenPointToRay( Vector3 position)
		{
			float scale = orthographicSize * 2f / Screen.height;
			Vector3 local = new Vector3( ( position.x - Screen.width * 0.5f) * scale, ( position.y - Screen.height * 0.5f) * scale, 0f);
			return new Ray( transform.position + transform.rotation * local, transform.rotation * Vector3.forward);
		}
	}

	public static class Physics
	{
		// The nearest triangle of an enabled MeshCollider that the ray passes inside of, from
		// its front, where it winds clockwise (a ray along an edge or through a corner hits nothing).
		public static bool Raycast( Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			foreach ( Component component in Engine.components)
			{
				MeshCollider collider = component as MeshCollider;
				if ( collider == null || !collider.enabled || collider.sharedMesh == null)
				{
					continue;
				}
				Vector3[] v = collider.sharedMesh.vertices;
				int[] t = collider.sharedMesh.triangles;
				// Only the position is added to the vertices; Unity also applies the collider's
				// rotation and scale.
				Vector3 offset = collider.transform.position;
				for ( int i = 0; i + 2 < t.Length; i += 3)
				{
					float distance = Intersect( ray, v[t[i]] + offset, v[t[i + 1]] + offset, v[t[i + 2]] + offset);
					if ( distance >= 0f && distance < hitInfo.distance)
					{
						hitInfo.collider = collider;
						hitInfo.distance = distance;
					}
				}
			}
			return hitInfo.collider != null;
		}

		static float Intersect( Ray ray, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 ab = b - a;
			Vector3 ac = c - a;
			Vector3 p = Vector3.Cross( ray.direction, ac);
			float det = Vector3.Dot( ab, p);
			if ( det < 1e-8f)
			{
				return -1f;
			}
			Vector3 s = ray.origin - a;
			float u = Vector3.Dot( s, p) / det;
			Vector3 q = Vector3.Cross( s, ab);
			float v = Vector3.Dot( ray.direction, q) / det;
			if ( u <= 0f || v <= 0f || u + v >= 1f)
			{
				return -1f;
			}
			return Vector3.Dot( ac, q) / det;
		}
	}

	public class AudioClip
	{
		public string name;
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;

		public void Play()
		{
			Debug.Log( "music " + clip.name);
		}

		/// <summary>
		/// Empty here, where Unity halts the clip that is playing.
		/// </summary>
		public void Stop()
		{
		}

		public void PlayOneShot( AudioClip clip, float volumeScale)
		{
			Debug.Log( "sound " + clip.name);
		}
	}

	// Stand-in for a Java class on an Android device: a call prints itself.
	public class AndroidJavaClass
	{
		string className;

		public AndroidJavaClass( string className)
		{
			this.className = className;
		}

		public void CallStatic( string methodName, params object[] args)
		{
			Debug.Log( className + "." + methodName + "(" + string.Join( ", ", args) + ")");
		}
	}
}
