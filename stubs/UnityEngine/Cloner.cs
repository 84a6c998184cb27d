// The engine stand-in: Instantiate's copy of an object with its children and components. Engine
// components keep all their fields; scripts keep their serialized ones (public, of a serializable
// type). References into the copied tree point into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			copy.prefab = false;
			if (copy.activeInHierarchy) Host.ActiveChanged(copy, true);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.prefab = parent == null;
			if (parent != null) copy.transform.SetParent(parent, false);
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.SetActive(source.activeSelf);
			Transform from = source.transform, to = copy.transform;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			map[source] = copy;
			map[from] = to;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in from.children) CopyTree(child.gameObject, to, map);
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(CompilerGeneratedAttribute))) continue;
					// Script fields are copied only when they are public and of a serializable
					// type. Unity also copies private fields marked SerializeField; here those
					// keep whatever the new component's constructor gave them.
					if (!engine && (!f.IsPublic || !Serializable(f.FieldType))) continue;
					f.SetValue(to, Copy(f.GetValue(from), map, engine));
				}
			}
		}

		static bool Serializable(Type type)
		{
			if (type.IsArray) return Serializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(type.GetGenericArguments()[0]);
			return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| type.Assembly == typeof(Object).Assembly && !typeof(Delegate).IsAssignableFrom(type)
				|| type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type);
		}

		static object Copy(object value, Dictionary<Object, Object> map, bool engine)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case Array a:
					Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, engine), i);
					return arr;
				case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					IList list = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in l) list.Add(Copy(item, map, engine));
					return list;
			}
			Type type = value.GetType();
			if (engine || type.IsValueType || type == typeof(string) || type.Assembly == typeof(Object).Assembly) return value;
			object copy = RuntimeHelpers.GetUninitializedObject(type);
			// Only the public fields of a nested serializable object are carried over, so its
			// private fields stay at their zero or null defaults. Unity also carries private
			// fields marked SerializeField.
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				f.SetValue(copy, Copy(f.GetValue(value), map, false));
			return copy;
		}
	}
}
