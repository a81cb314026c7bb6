// What a new process would reset: the app's static fields go back to their values at the first
// start (UnityEngine objects and listeners to none), and the plug-in stand-ins forget their
// listeners. The singletons' generic statics are left alone: the scene keeps the singletons.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Host
{
	static class Statics
	{
		const BindingFlags All = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static Dictionary<FieldInfo, object> first;

		public static void Reset()
		{
			bool snapshot = first == null;
			if (snapshot) first = new Dictionary<FieldInfo, object>();
			foreach (FieldInfo f in Fields(typeof(VideoApp).Assembly))
			{
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
				else if (snapshot) first[f] = f.GetValue(null);
				else if (first.ContainsKey(f)) f.SetValue(null, first[f]);
			}
			foreach (FieldInfo f in Fields(typeof(UnityEngine.Object).Assembly))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !(f.DeclaringType.Namespace ?? "").StartsWith("Stubs")) f.SetValue(null, null);
		}

		static IEnumerable<FieldInfo> Fields(Assembly assembly)
		{
			foreach (Type t in assembly.GetTypes())
				if (!t.ContainsGenericParameters)
					foreach (FieldInfo f in t.GetFields(All))
						if (!f.IsLiteral && !f.IsInitOnly) yield return f;
		}
	}
}
