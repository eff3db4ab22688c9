// Stand-in for Unity's serializer and JsonUtility: which fields are serialized, the field copy that
// Instantiate makes, the fill of serialized fields as a scene would have them (Engine.FillSerializedFields),
// and the mapping of fields to and from JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return "";
			}
			var sb = new StringBuilder();
			Serialization.WriteObject(sb, obj, prettyPrint, 0);
			return sb.ToString();
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return default(T);
			}
			// Types derived from UnityEngine.Object, such as MonoBehaviour or ScriptableObject,
			// are created and filled here too, whereas Unity's FromJson supports only plain
			// classes and structs and points to FromJsonOverwrite for those types.
			object target = Serialization.New(typeof(T));
			Serialization.ReadInto(target, Serialization.Parse(json), false);
			return (T)target;
		}
	}
}

namespace UnityEngine.StandIn
{
	internal static class Serialization
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly stubs = typeof(Object).Assembly;
		static readonly Dictionary<Type, List<FieldInfo>> serialized = new Dictionary<Type, List<FieldInfo>>();
		static readonly Dictionary<Type, List<FieldInfo>> copied = new Dictionary<Type, List<FieldInfo>>();

		// ---- which fields ----

		static bool IsCoreBase(Type t)
		{
			return t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
				|| t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
		}

		internal static Type ElementType(Type t)
		{
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			}
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		static bool CanSerialize(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			Type e = ElementType(t);
			if (e != null)
			{
				return ElementType(e) == null && CanSerialize(e);
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsPointer || t.IsGenericTypeDefinition)
			{
				return false;
			}
			return t.Assembly == stubs || (t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false));
		}

		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanSerialize(f.FieldType);
		}

		static bool IsPlain(Type t)
		{
			return !t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && ElementType(t) == null && CanSerialize(t);
		}

		static List<FieldInfo> Fields(Type type, bool forCopy)
		{
			Dictionary<Type, List<FieldInfo>> cache = forCopy ? copied : serialized;
			if (cache.TryGetValue(type, out List<FieldInfo> list))
			{
				return list;
			}
			list = new List<FieldInfo>();
			var chain = new List<Type>();
			for (Type t = type; !IsCoreBase(t); t = t.BaseType)
			{
				chain.Insert(0, t);
			}
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					bool engineField = forCopy && t.Assembly == stubs && !f.IsStatic && !typeof(Delegate).IsAssignableFrom(f.FieldType);
					if (engineField || IsSerialized(f))
					{
						list.Add(f);
					}
				}
			}
			cache[type] = list;
			return list;
		}

		internal static object New(Type t)
		{
			if (t.IsValueType || t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(t, true);
			}
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// ---- Instantiate's copy ----

		internal static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(source.GetType(), true))
			{
				f.SetValue(target, CloneValue(f.GetValue(source), map, 0));
			}
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null)
			{
				return null;
			}
			if (v is Object o)
			{
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string)
			{
				return v;
			}
			Type e = ElementType(t);
			if (e != null)
			{
				if (e.IsValueType || e == typeof(string))
				{
					return t.IsArray ? ((Array)v).Clone() : Activator.CreateInstance(t, v);
				}
				var src = (IList)v;
				IList list = t.IsArray ? Array.CreateInstance(e, src.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < src.Count; i++)
				{
					object item = CloneValue(src[i], map, depth + 1);
					if (t.IsArray)
					{
						list[i] = item;
					}
					else
					{
						list.Add(item);
					}
				}
				return list;
			}
			if (v is Events.UnityEventBase events)
			{
				var copy = (Events.UnityEventBase)Activator.CreateInstance(t, true);
				copy.CopyBound(events, map);
				return copy;
			}
			if (depth < 10 && IsPlain(t))
			{
				object copy = New(t);
				foreach (FieldInfo f in Fields(t, true))
				{
					f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
				}
				return copy;
			}
			return v;
		}

		// ---- serialized-field fill ----

		internal static void FillTree(GameObject root)
		{
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
			{
				if (!(c is Transform))
				{
					Fill(c, new List<Component>());
				}
			}
		}

		static void Fill(Component c, List<Component> chain)
		{
			chain.Add(c);
			FillFields(c, c, chain, 0);
			chain.RemoveAt(chain.Count - 1);
		}

		static void FillFields(object target, Component owner, List<Component> chain, int depth)
		{
			foreach (FieldInfo f in Fields(target.GetType(), false))
			{
				if (f.IsDefined(typeof(HideInInspector), false))
				{
					continue;
				}
				object current = f.GetValue(target);
				Type t = f.FieldType;
				Type e = ElementType(t);
				if (e != null)
				{
					var list = current as IList;
					if (list == null || list.Count == 0)
					{
						// Each of the owner's children named after the field, else one made as for a single field.
						IList made = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
						foreach (Transform child in owner.transform)
						{
							object own = child.name != f.Name ? null : Own(e, child);
							if (own != null)
							{
								made.Add(own);
							}
						}
						object item = made.Count == 0 && typeof(Object).IsAssignableFrom(e) ? Make(e, f.Name, owner, chain, depth) : null;
						if (item != null)
						{
							made.Add(item);
						}
						if (t.IsArray)
						{
							Array array = Array.CreateInstance(e, made.Count);
							made.CopyTo(array, 0);
							made = array;
						}
						if (list == null || made.Count > 0)
						{
							f.SetValue(target, made);
						}
					}
					else if (IsPlain(e) && depth < 10)
					{
						foreach (object x in list)
						{
							if (x != null)
							{
								FillFields(x, owner, chain, depth + 1);
							}
						}
					}
					continue;
				}
				if (current is Object o ? o != null : current != null)
				{
					if (IsPlain(t) && depth < 10)
					{
						FillFields(current, owner, chain, depth + 1);
					}
					continue;
				}
				object value = Make(t, f.Name, owner, chain, depth);
				if (value != null)
				{
					f.SetValue(target, value);
				}
			}
		}

		/// <summary>What a scene would hold in an empty serialized field of type t; null to leave it empty. An
		/// object or component field takes the owner's child named after the field when it has one (its last
		/// component of that type).</summary>
		static object Make(Type t, string name, Component owner, List<Component> chain, int depth)
		{
			if (t == typeof(string))
			{
				return "";
			}
			Transform named = t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) ? owner.transform.Find(name) : null;
			object own = named == null ? null : Own(t, named);
			if (own != null)
			{
				return own;
			}
			if (t == typeof(GameObject))
			{
				return NewChild(owner, name);
			}
			if (typeof(Transform).IsAssignableFrom(t))
			{
				return NewChild(owner, name).transform;
			}
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (t.IsAbstract)
				{
					return null;
				}
				if (t.Assembly != stubs)
				{
					var found = new List<Component>();
					owner.transform.root.gameObject.Collect(t, true, found, false);
					found.AddRange(Engine.FindAll(t, true, false).ConvertAll(x => (Component)x));
					Component existing = found.Find(x => !chain.Contains(x));
					if (existing != null)
					{
						return existing;
					}
				}
				if (chain.Exists(x => t.IsInstanceOfType(x)))
				{
					return null;
				}
				GameObject child = NewChild(owner, name);
				Component made = child.AddComponent(t);
				foreach (Component c in child.comps.ToArray())
				{
					if (!(c is Transform))
					{
						Fill(c, chain);
					}
				}
				return made;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				return Art(t, name);
			}
			if (IsPlain(t) && depth < 10)
			{
				object made = New(t);
				FillFields(made, owner, chain, depth + 1);
				return made;
			}
			return null;
		}

		/// <summary>What a field of type t takes from that child: the object, or its last component of that type.</summary>
		static object Own(Type t, Transform child)
		{
			return t == typeof(GameObject) ? child.gameObject : (object)child.gameObject.comps.FindLast(t.IsInstanceOfType);
		}

		static GameObject NewChild(Component owner, string name)
		{
			bool template = !owner.gameObject.live;
			if (template)
			{
				Engine.templateDepth++;
			}
			try
			{
				var g = new GameObject(name);
				g.transform.SetParent(owner.transform, false);
				return g;
			}
			finally
			{
				if (template)
				{
					Engine.templateDepth--;
				}
			}
		}

		/// <summary>A blank placeholder for an art field (Sprite, Texture, Material, Mesh, Shader, AudioClip,
		/// Cubemap, Font); other assets (ScriptableObjects, TextAssets...) stay empty.</summary>
		static Object Art(Type t, string name)
		{
			Object art;
			if (t == typeof(Sprite))
			{
				art = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
			}
			else if (t == typeof(Texture) || t == typeof(Texture2D))
			{
				art = new Texture2D(4, 4);
			}
			else if (t == typeof(Material))
			{
				art = new Material(Shader.Find("Standard"));
			}
			else if (t == typeof(Shader))
			{
				art = Shader.Find("Standard");
			}
			else if (t == typeof(Mesh))
			{
				art = new Mesh();
			}
			else if (t.FullName == "UnityEngine.AudioClip" || t.FullName == "UnityEngine.Cubemap" || t.FullName == "UnityEngine.Font")
			{
				art = (Object)New(t);
			}
			else
			{
				return null;
			}
			if (art != null)
			{
				art.name = name;
			}
			return art;
		}

		// ---- JSON ----

		internal static JsonObject Parse(string json)
		{
			JsonNode node;
			try
			{
				node = JsonNode.Parse(json);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
			if (!(node is JsonObject obj))
			{
				throw new ArgumentException("JSON must represent an object type.");
			}
			return obj;
		}

		/// <summary>Sets target's members from a JSON object: serialized fields only for JsonUtility; for the
		/// Resources data (assets) any field or settable property by name, and a string for an asset field
		/// is that asset's Resources path, an object an asset made inline (a Mesh, a ScriptableObject).</summary>
		internal static void ReadInto(object target, JsonObject json, bool assets)
		{
			foreach (KeyValuePair<string, JsonNode> kv in json)
			{
				for (Type t = target.GetType(); t != null; t = t.BaseType)
				{
					FieldInfo f = t.GetField(kv.Key, Declared);
					if (f != null && (assets || IsSerialized(f)))
					{
						f.SetValue(target, Read(kv.Value, f.FieldType, f.GetValue(target), assets));
						break;
					}
					PropertyInfo p = assets ? Array.Find(t.GetProperties(Declared), x => x.Name == kv.Key) : null;
					if (p != null && p.CanWrite)
					{
						p.SetValue(target, Read(kv.Value, p.PropertyType, p.CanRead ? p.GetValue(target) : null, assets));
						break;
					}
				}
			}
		}

		static object Read(JsonNode n, Type t, object existing, bool assets)
		{
			if (n == null)
			{
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			JsonValueKind kind = n.GetValueKind();
			if (t == typeof(string))
			{
				return kind == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
			}
			if (t == typeof(bool))
			{
				return n.GetValue<bool>();
			}
			if (t.IsEnum)
			{
				return kind == JsonValueKind.String ? Enum.Parse(t, n.GetValue<string>(), true) : Enum.ToObject(t, n.GetValue<long>());
			}
			if (t == typeof(float) || t == typeof(double))
			{
				return Convert.ChangeType(n.GetValue<double>(), t, CultureInfo.InvariantCulture);
			}
			if (t.IsPrimitive)
			{
				return Convert.ChangeType(n.GetValue<decimal>(), t, CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (assets && kind == JsonValueKind.Object && !t.IsAbstract && t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
				{
					object made = New(t);
					ReadInto(made, n.AsObject(), true);
					return made;
				}
				return assets && kind == JsonValueKind.String ? Assets.Load(n.GetValue<string>(), t) : existing;
			}
			Type e = ElementType(t);
			if (e != null)
			{
				JsonArray arr = n.AsArray();
				IList list = t.IsArray ? Array.CreateInstance(e, arr.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < arr.Count; i++)
				{
					object item = Read(arr[i], e, null, assets);
					if (t.IsArray)
					{
						list[i] = item;
					}
					else
					{
						list.Add(item);
					}
				}
				return list;
			}
			if (kind == JsonValueKind.Object)
			{
				object target = existing ?? New(t);
				ReadInto(target, n.AsObject(), assets);
				return target;
			}
			return existing;
		}

		internal static void WriteObject(StringBuilder sb, object v, bool pretty, int indent)
		{
			sb.Append('{');
			int count = 0;
			foreach (FieldInfo f in Fields(v.GetType(), false))
			{
				sb.Append(count++ > 0 ? "," : "");
				NewLine(sb, pretty, indent + 1);
				WriteString(sb, f.Name);
				sb.Append(pretty ? ": " : ":");
				WriteValue(sb, f.GetValue(v), f.FieldType, pretty, indent + 1);
			}
			if (count > 0)
			{
				NewLine(sb, pretty, indent);
			}
			sb.Append('}');
		}

		static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int indent)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (t == typeof(string))
			{
				WriteString(sb, (string)v ?? "");
			}
			else if (t == typeof(bool))
			{
				sb.Append((bool)v ? "true" : "false");
			}
			else if (t.IsEnum)
			{
				sb.Append(Convert.ToInt64(v, inv));
			}
			else if (t == typeof(float))
			{
				// A whole-number float comes out with no decimal point here (1f gives 1), where
				// Unity's ToJson writes 1.0.
				sb.Append(((float)v).ToString("R", inv));
			}
			else if (t == typeof(double))
			{
				sb.Append(((double)v).ToString("R", inv));
			}
			else if (t.IsPrimitive)
			{
				sb.Append(Convert.ToString(v, inv));
			}
			else if (typeof(Object).IsAssignableFrom(t))
			{
				sb.Append("{\"instanceID\":").Append(v is Object o && o != null ? o.GetInstanceID() : 0).Append('}');
			}
			else if (ElementType(t) != null)
			{
				sb.Append('[');
				int count = 0;
				foreach (object x in (IEnumerable)v ?? new object[0])
				{
					sb.Append(count++ > 0 ? "," : "");
					NewLine(sb, pretty, indent + 1);
					WriteValue(sb, x, ElementType(t), pretty, indent + 1);
				}
				if (count > 0)
				{
					NewLine(sb, pretty, indent);
				}
				sb.Append(']');
			}
			else if (indent > 10)
			{
				sb.Append("{}");
			}
			else
			{
				WriteObject(sb, v ?? New(t), pretty, indent);
			}
		}

		static void NewLine(StringBuilder sb, bool pretty, int indent)
		{
			if (pretty)
			{
				sb.Append('\n').Append(' ', 4 * indent);
			}
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"':
						sb.Append("\\\"");
						break;
					case '\\':
						sb.Append("\\\\");
						break;
					case '\n':
						sb.Append("\\n");
						break;
					case '\r':
						sb.Append("\\r");
						break;
					case '\t':
						sb.Append("\\t");
						break;
					default:
						if (c < ' ')
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}
	}
}
