// Stands for Unity's Java bridge: AndroidJNI (answers Build.VERSION.SDK_INT from Stubs.Settings.SdkInt
// on Android, 0 elsewhere), AndroidJavaClass and AndroidJavaObject, which call the stand-in Java classes
// of stubs/Android/ by reflection (found by their [JavaClass] name), record each call in
// DRANEVIKActivity.Calls and log the calls that answer nothing; and AndroidJavaException.
using System;
using System.Linq;
using System.Reflection;
using Stubs.Android;

namespace UnityEngine
{
	public static class AndroidJNI
	{
		static readonly IntPtr VersionClass = new IntPtr(1), SdkIntField = new IntPtr(2);

		public static IntPtr FindClass(string name)
		{
			return Application.platform == RuntimePlatform.Android && name == "android.os.Build$VERSION" ? VersionClass : IntPtr.Zero;
		}

		public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig)
		{
			return clazz == VersionClass && name == "SDK_INT" && sig == "I" ? SdkIntField : IntPtr.Zero;
		}

		public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID)
		{
			return fieldID == SdkIntField ? Stubs.Settings.SdkInt : 0;
		}
	}

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message)
		{
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly Type type;
		readonly object instance;

		internal AndroidJavaObject(Type type, object instance)
		{
			this.type = type;
			this.instance = instance;
		}

		protected AndroidJavaObject(string className)
		{
			type = typeof(AndroidJavaObject).Assembly.GetTypes().FirstOrDefault(t => {
				var a = t.GetCustomAttribute<JavaClassAttribute>();
				return a != null && a.Name == className;
			});
			if (type == null)
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}

		public void Call(string methodName, params object[] args) { Invoke(methodName, false, args); }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(Invoke(methodName, false, args)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, true, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(Invoke(methodName, true, args)); }

		/// <summary>Holds no Java reference here, so there is nothing to release.</summary>
		public void Dispose() { }

		public T GetStatic<T>(string fieldName)
		{
			MemberInfo m = type.GetMember(fieldName, BindingFlags.Public | BindingFlags.Static).FirstOrDefault();
			if (m is FieldInfo)
				return Answer<T>(((FieldInfo)m).GetValue(null));
			if (m is PropertyInfo)
				return Answer<T>(((PropertyInfo)m).GetValue(null));
			throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
		}

		object Invoke(string methodName, bool isStatic, object[] args)
		{
			args = args ?? new object[0];
			BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			// Overloads are told apart only by argument count, and the first method with that
			// count wins; Unity instead builds a JNI signature from the argument types.
			MethodInfo method = type.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			if (method == null)
				throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
			ParameterInfo[] ps = method.GetParameters();
			object[] values = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
				values[i] = Convert(args[i], ps[i].ParameterType);
			string call = methodName + "(" + string.Join(", ", args.Select(Show)) + ")";
			DRANEVIKActivity.Calls.Add(call);
			if (method.ReturnType == typeof(void))
				Debug.Log(type.Name + "." + call);
			try {
				return method.Invoke(isStatic ? null : instance, values);
			} catch (TargetInvocationException e) {
				throw e.InnerException;
			}
		}

		static string Show(object arg)
		{
			var array = arg as Array;
			return array != null ? "[" + string.Join(", ", array.Cast<object>().Select(Show)) + "]" : arg == null ? "null" : arg.ToString();
		}

		static object Convert(object arg, Type to)
		{
			if (arg == null || to.IsInstanceOfType(arg))
				return arg;
			if (arg is IntPtr)
				arg = ((IntPtr)arg).ToInt64();
			return System.Convert.ChangeType(arg, to);
		}

		static T Answer<T>(object result)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return result == null ? default(T) : (T)(object)new AndroidJavaObject(result.GetType(), result);
			return result == null ? default(T) : (T)Convert(result, typeof(T));
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
