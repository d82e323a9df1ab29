// Stand-in for the Unity engine: how Instantiate copies inspector links. A listener a builder added to a
// prefab's event calls, on the copy, the copy's own objects, as a persistent call saved with the prefab does.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Engine
	{
		/// <summary>
		/// A listener on an object of the copied tree, or a lambda that captured such objects (or such listeners), is bound
		/// again to their copies; any other listener is kept as it is.
		/// </summary>
		static Delegate CopyDelegate(Delegate aListener, Dictionary<object, object> aMap)
		{
			object target = aListener.Target;
			if (target == null) return aListener;
			object mapped;
			if (target is Object)
				return aMap.TryGetValue(target, out mapped) ? Delegate.CreateDelegate(aListener.GetType(), mapped, aListener.Method) : aListener;
			Type type = target.GetType();
			if (!type.IsDefined(typeof(CompilerGeneratedAttribute), false)) return aListener;
			object closure = RuntimeHelpers.GetUninitializedObject(type);
			bool changed = false;
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object value = f.GetValue(target);
				object copy = value is Delegate ? CopyDelegate((Delegate)value, aMap) : value is Object && aMap.TryGetValue(value, out mapped) ? mapped : value;
				changed |= copy != value;
				f.SetValue(closure, copy);
			}
			return changed ? Delegate.CreateDelegate(aListener.GetType(), closure, aListener.Method) : aListener;
		}
	}
}
