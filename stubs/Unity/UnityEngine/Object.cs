// Stand-in for UnityEngine: Object, base of every engine object: identity, destroyed-is-null, Instantiate, Destroy, Find.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;

		internal readonly int m_InstanceID = -(++s_NextInstanceID);
		internal bool m_Destroyed;
		internal string m_Name = "";

		public string name
		{
			get
			{
				Component c = this as Component;
				return c != null ? (c.m_GameObject != null ? c.m_GameObject.m_Name : "") : m_Name;
			}
			set
			{
				Component c = this as Component;
				if (c != null)
				{
					if (c.m_GameObject != null) c.m_GameObject.m_Name = value;
				}
				else
				{
					m_Name = value;
				}
			}
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_InstanceID; }

		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null) return false;
			return this == o;
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, false, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, true, position, rotation); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub; Unity refuses to destroy an asset unless
		/// it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { EngineLoop.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).m_GameObject;
			if ((object)go == null) return;
			if (go.m_Transform.m_Parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_DontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.FindObjects(type, true)) return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(EngineLoop.FindObjects(type, false)).ToArray(); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EngineLoop.FindObjects(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}

		// Copies an object or a whole GameObject tree the way Instantiate does.
		internal static class Cloner
		{
			static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
			static readonly object Skip = new object();

			public static Object Clone(Object original, Transform parent, bool worldStays, bool place, Vector3 position, Quaternion rotation)
			{
				if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
				GameObject source = original as GameObject;
				if ((object)source == null && original is Component) source = ((Component)original).m_GameObject;
				if ((object)source == null)
				{
					Object copy = (Object)Create(original.GetType());
					Dictionary<object, object> none = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
					CopyFields(original, copy, none);
					copy.m_Name = original.m_Name + "(Clone)";
					return copy;
				}
				Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				List<GameObject> created = new List<GameObject>();
				GameObject root = CloneTree(source, map, created);
				foreach (KeyValuePair<object, object> pair in map)
				{
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				}
				root.m_Name = source.m_Name + "(Clone)";
				Transform rt = root.m_Transform, st = source.m_Transform;
				if (parent != null)
				{
					rt.AttachTo(parent);
					if (worldStays && !place)
					{
						rt.position = st.position;
						rt.rotation = st.rotation;
					}
				}
				else if (!place)
				{
					rt.m_LocalPosition = st.position;
					rt.m_LocalRotation = st.rotation;
				}
				if (place)
				{
					rt.position = position;
					rt.rotation = rotation;
				}
				EngineLoop.Adopt(created, parent != null ? parent.m_GameObject.m_IsAsset : EngineLoop.CreatingAssets);
				return (Object)map[original];
			}

			static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<GameObject> created)
			{
				GameObject go = new GameObject(source.m_Name, true);
				created.Add(go);
				map[source] = go;
				go.m_ActiveSelf = source.m_ActiveSelf;
				go.m_Tag = source.m_Tag;
				go.layer = source.layer;
				go.hideFlags = source.hideFlags;
				Transform t = go.m_Transform, st = source.m_Transform;
				map[st] = t;
				t.m_LocalPosition = st.m_LocalPosition;
				t.m_LocalRotation = st.m_LocalRotation;
				t.m_LocalScale = st.m_LocalScale;
				foreach (Component c in source.m_Components)
				{
					if (c is Transform || c.m_Destroyed) continue;
					Component copy = (Component)Create(c.GetType());
					copy.m_GameObject = go;
					if (c is Behaviour) ((Behaviour)copy).m_Enabled = ((Behaviour)c).m_Enabled;
					go.m_Components.Add(copy);
					map[c] = copy;
				}
				foreach (Transform child in st.m_Children)
				{
					if (child.m_GameObject.m_Destroyed) continue;
					GameObject cc = CloneTree(child.m_GameObject, map, created);
					cc.m_Transform.m_Parent = t;
					t.m_Children.Add(cc.m_Transform);
				}
				return go;
			}

			internal static object Create(Type type)
			{
				try
				{
					return Activator.CreateInstance(type, true);
				}
				catch (MissingMethodException)
				{
					return RuntimeHelpers.GetUninitializedObject(type);
				}
			}

			static bool IsEngineType(Type type) { return type.Assembly == typeof(Object).Assembly; }

			static FieldInfo[] Fields(Type type)
			{
				lock (s_Fields)
				{
					FieldInfo[] result;
					if (s_Fields.TryGetValue(type, out result)) return result;
					List<FieldInfo> list = new List<FieldInfo>();
					for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
					{
						bool all = IsEngineType(t);
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (typeof(Delegate).IsAssignableFrom(f.FieldType) || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
							if (!all && (f.IsInitOnly || !(f.IsPublic || HasAttribute(f, "SerializeField")))) continue;
							list.Add(f);
						}
					}
					result = list.ToArray();
					s_Fields[type] = result;
					return result;
				}
			}

			static bool HasAttribute(MemberInfo member, string name)
			{
				foreach (object a in member.GetCustomAttributes(true))
				{
					string n = a.GetType().Name;
					if (n == name || n == name + "Attribute") return true;
				}
				return false;
			}

			static void CopyFields(object source, object target, Dictionary<object, object> map)
			{
				bool all = IsEngineType(target.GetType());
				foreach (FieldInfo f in Fields(target.GetType()))
				{
					object v = CopyValue(f.GetValue(source), map, all || IsEngineType(f.DeclaringType), 0);
					if (v != Skip) f.SetValue(target, v);
				}
			}

			static object CopyValue(object value, Dictionary<object, object> map, bool all, int depth)
			{
				if (value == null) return null;
				if (value is Object)
				{
					object mapped;
					return map.TryGetValue(value, out mapped) ? mapped : value;
				}
				Type type = value.GetType();
				// Any struct is returned as it stands, so a project's own struct without
				// [Serializable] still carries over into the clone, which Unity, not serializing
				// such a struct, would not do.
				if (type.IsPrimitive || type.IsEnum || type.IsValueType || value is string) return value;
				if (value is Delegate || depth > 7) return Skip;
				if (value is Array)
				{
					Array source = (Array)value;
					// A multi-dimensional array is copied shallowly even in a project's own
					// component, though Unity does not serialize such arrays and so would not
					// carry them over.
					if (source.Rank != 1) return source.Clone();
					Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
					for (int i = 0; i < source.Length; i++)
					{
						object v = CopyValue(source.GetValue(i), map, all, depth + 1);
						copy.SetValue(v == Skip ? null : v, i);
					}
					return copy;
				}
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					IList source = (IList)value;
					IList copy = (IList)Activator.CreateInstance(type);
					foreach (object item in source)
					{
						object v = CopyValue(item, map, all, depth + 1);
						copy.Add(v == Skip ? null : v);
					}
					return copy;
				}
				if (value is IDictionary)
				{
					if (!all || type.GetConstructor(Type.EmptyTypes) == null) return all ? value : Skip;
					IDictionary source = (IDictionary)value;
					IDictionary copy = (IDictionary)Activator.CreateInstance(type);
					foreach (DictionaryEntry e in source)
					{
						object v = CopyValue(e.Value, map, all, depth + 1);
						copy[e.Key] = v == Skip ? null : v;
					}
					return copy;
				}
				bool plain = (type.Attributes & TypeAttributes.Serializable) != 0 && type.Namespace != null && !type.Namespace.StartsWith("System", StringComparison.Ordinal);
				plain |= (type.Attributes & TypeAttributes.Serializable) != 0 && type.Namespace == null;
				if (plain)
				{
					object copy = Create(type);
					foreach (FieldInfo f in PlainFields(type, all))
					{
						object v = CopyValue(f.GetValue(value), map, all, depth + 1);
						if (v != Skip) f.SetValue(copy, v);
					}
					return copy;
				}
				return all ? value : Skip;
			}

			static IEnumerable<FieldInfo> PlainFields(Type type, bool all)
			{
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (typeof(Delegate).IsAssignableFrom(f.FieldType) || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
						if (!all && !IsEngineType(t) && (f.IsInitOnly || !(f.IsPublic || HasAttribute(f, "SerializeField")))) continue;
						yield return f;
					}
				}
			}
		}
	}
}
