// Stand-in for the Unity engine: Resources, ScriptableObject and TextAsset. Resources.Load reads the
// game's data folder: TextAssets from text files, ScriptableObjects from JSON (fields by name, as Unity
// serialises them; a Unity-object field given by name loads through Resources.Load of that name),
// GameObject prefabs from the builders the start registers; art and sound are blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type t)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(t, true);
			Engine.InitSerialized(so, 0);
			so._name = t.Name;
			return so;
		}
	}

	public class TextAsset : Object
	{
		readonly string _text;
		public TextAsset() { _text = ""; }
		public TextAsset(string text) { _text = text ?? ""; }
		public string text { get { return _text; } }
		/// <summary>
		/// Here the UTF-8 encoding of the text read with File.ReadAllText; Unity gives the file's
		/// raw bytes.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(_text); } }
	}

	public static class Resources
	{
		static readonly string[] TextExtensions = { ".txt", ".csv", ".json", ".bytes", ".xml" };
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly List<Object> _tracked = new List<Object>();

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path)) return null;
			GameObject prefab = Engine.Prefab(path);
			if (prefab != null)
			{
				if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
				if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
			}
			if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) return null;

			string key = type.FullName + "|" + path;
			Object cached;
			if (_cache.TryGetValue(key, out cached) && cached != null) return cached;

			Object result = null;
			string file = Path.Combine(Engine.resourcesPath, path);
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				foreach (string ext in TextExtensions)
				{
					if (File.Exists(file + ext)) { result = new TextAsset(File.ReadAllText(file + ext)); break; }
				}
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (File.Exists(file + ".json"))
				{
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file + ".json"), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
					{
						Type concrete = type;
						JsonElement typeName;
						if (doc.RootElement.TryGetProperty("$type", out typeName)) concrete = FindType(typeName.GetString()) ?? type;
						ScriptableObject so = ScriptableObject.CreateInstance(concrete);
						_cache[key] = so;
						Json.Populate(so, doc.RootElement);
						result = so;
					}
				}
			}
			else if (!type.IsAbstract || type == typeof(Object))
			{
				result = (Object)Activator.CreateInstance(type, true);
			}
			if (result == null) return null;
			result._name = Path.GetFileName(path);
			_cache[key] = result;
			return result;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return new List<Object>(Engine.LiveObjects(type, true)).ToArray();
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<T> r = new List<T>();
			foreach (Object o in Engine.LiveObjects(typeof(T), true)) r.Add((T)o);
			return r.ToArray();
		}

		/// <summary>
		/// Does nothing here; Unity unloads assets nothing references and returns an
		/// AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		internal static IEnumerable<Object> LoadedAssets()
		{
			foreach (Object o in _cache.Values) yield return o;
			foreach (Object o in _tracked) yield return o;
		}

		internal static void Track(Object o) { _tracked.Add(o); }

		internal static void ResetCache() { _cache.Clear(); _tracked.Clear(); }

		static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null) return t;
			}
			return null;
		}
	}

	/// <summary>Fills objects from JSON by field name, the way Unity's serializer names them.</summary>
	public static class Json
	{
		public static void Populate(object target, JsonElement obj)
		{
			if (obj.ValueKind != JsonValueKind.Object) return;
			foreach (JsonProperty p in obj.EnumerateObject())
			{
				if (p.Name.StartsWith("$")) continue;
				FieldInfo f = Engine.FindField(target.GetType(), p.Name);
				if (f == null) throw new InvalidDataException(target.GetType().Name + " has no field " + p.Name);
				f.SetValue(target, Convert(p.Value, f.FieldType, f.GetValue(target)));
			}
		}

		public static object Convert(JsonElement v, Type t, object existing = null)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
			if (t.IsEnum)
			{
				if (v.ValueKind == JsonValueKind.String) return Enum.Parse(t, v.GetString().Replace('|', ','), true);
				return Enum.ToObject(t, v.GetInt64());
			}
			if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t);
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (v.ValueKind != JsonValueKind.String) throw new InvalidDataException("A " + t.Name + " is given by its resource name");
				return Resources.Load(v.GetString(), t);
			}
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				int n = v.GetArrayLength();
				Array a = Array.CreateInstance(e, n);
				int i = 0;
				foreach (JsonElement item in v.EnumerateArray()) a.SetValue(Convert(item, e), i++);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = t.GetGenericArguments()[0];
				IList l = (IList)Activator.CreateInstance(t);
				foreach (JsonElement item in v.EnumerateArray()) l.Add(Convert(item, e));
				return l;
			}
			if (t == typeof(Color) && v.ValueKind == JsonValueKind.String)
			{
				string hex = v.GetString().TrimStart('#');
				Func<int, float> c = i => System.Convert.ToInt32(hex.Substring(i, 2), 16) / 255f;
				return new Color(c(0), c(2), c(4), hex.Length >= 8 ? c(6) : 1f);
			}
			object inst = existing ?? (t.IsValueType ? Activator.CreateInstance(t) : CreateClass(t));
			if (v.ValueKind == JsonValueKind.Array)
			{
				// Vectors and colours may be given as [x, y, z] / [r, g, b, a].
				FieldInfo[] fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
				int i = 0;
				foreach (JsonElement item in v.EnumerateArray()) { fs[i].SetValue(inst, Convert(item, fs[i].FieldType)); i++; }
				return inst;
			}
			Populate(inst, v);
			return inst;
		}

		static object CreateClass(Type t)
		{
			object o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			Engine.InitSerialized(o, 1);
			return o;
		}
	}
}
