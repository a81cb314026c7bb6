// Stands for the Kii Cloud service behind the SDK (KiiCorp.Cloud.Storage): a small working replacement
// keeping its users, access tokens, social links and bucket objects as JSON files under
// Stubs.Settings.KiiFolder. Calls with a callback answer on the next frame, as the SDK answers after its
// request; with Stubs.Settings.Network off every call fails with NetworkException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using JsonOrg;
using UnityEngine;

namespace KiiCorp.Cloud.Storage
{
	public delegate void KiiUserCallback(KiiUser user, Exception exception);
	public delegate void KiiObjectCallback(KiiObject obj, Exception exception);
	public delegate void KiiQueryCallback<T>(KiiQueryResult<T> result, Exception exception);

	public class CloudException : Exception
	{
		public CloudException(string message) : base(message) {}
	}

	/// <summary>The user or token is unknown, or the password is wrong.</summary>
	public class UnauthorizedException : CloudException
	{
		public UnauthorizedException(string message) : base(message) {}
	}

	/// <summary>The signed-in user may not do this (another user's bucket, an account already linked).</summary>
	public class ForbiddenException : CloudException
	{
		public ForbiddenException(string message) : base(message) {}
	}

	/// <summary>The service could not be reached (Stubs.Settings.Network off).</summary>
	public class NetworkException : CloudException
	{
		public NetworkException(string message) : base(message) {}
	}

	public enum BucketAction
	{
		CREATE_OBJECTS_IN_BUCKET
	}

	public static class Kii
	{
		/// <summary>An application-scope bucket.</summary>
		public static KiiBucket Bucket(string name)
		{
			return new KiiBucket(name, null);
		}
	}

	/// <summary>The service's folder, and the queue that answers calls on the next frame.</summary>
	static class KiiStore
	{
		static Dispatcher dispatcher;

		class Dispatcher : MonoBehaviour
		{
			public readonly Queue<Action> queue = new Queue<Action>();

			void Update()
			{
				// Answers queued before this frame; callbacks that call again are answered next frame.
				for (int n = queue.Count; n > 0; n--)
				{
					try { queue.Dequeue()(); }
					catch (Exception e) { Debug.LogError(e.ToString()); }
				}
			}
		}

		/// <summary>Runs the request on the next frame and hands its result or its failure to done.</summary>
		internal static void Later<T>(Func<T> request, Action<T, Exception> done)
		{
			if (dispatcher == null)
			{
				GameObject go = new GameObject("Kii Cloud");
				UnityEngine.Object.DontDestroyOnLoad(go);
				dispatcher = go.AddComponent<Dispatcher>();
			}
			dispatcher.queue.Enqueue(() =>
			{
				T result = default(T);
				Exception error = null;
				try
				{
					CheckNetwork();
					result = request();
				}
				catch (Exception e)
				{
					error = e;
				}
				done(result, error);
			});
		}

		internal static void CheckNetwork()
		{
			if (!Stubs.Settings.Network) throw new NetworkException("Kii Cloud unreachable");
		}

		internal static string Root { get { return Stubs.Settings.KiiFolder; } }

		internal static bool ValidName(string name)
		{
			return name != null && Regex.IsMatch(name, "^[A-Za-z0-9._-]{3,64}$");
		}

		internal static string UserFile(string name) { return Path.Combine(Root, "users", name, "user.json"); }

		internal static JsonObject ReadUser(string name)
		{
			return ValidName(name) ? ReadJson(UserFile(name)) : null;
		}

		internal static JsonObject ReadJson(string path)
		{
			return File.Exists(path) ? new JsonObject(File.ReadAllText(path)) : null;
		}

		internal static void WriteJson(string path, JsonObject data)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, data.ToString());
		}

		internal static string Hash(string password)
		{
			return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
		}

		/// <summary>Issues a new access token for the user.</summary>
		internal static string NewToken(string name)
		{
			string token = Guid.NewGuid().ToString("N");
			Directory.CreateDirectory(Path.Combine(Root, "tokens"));
			File.WriteAllText(Path.Combine(Root, "tokens", token), name);
			return token;
		}

		/// <summary>The user a token was issued to, or null when the token or its user is unknown.</summary>
		internal static string TokenUser(string token)
		{
			if (token == null || !Regex.IsMatch(token, "^[0-9a-f]{32}$")) return null;
			string path = Path.Combine(Root, "tokens", token);
			if (!File.Exists(path)) return null;
			string name = File.ReadAllText(path);
			return ReadUser(name) != null ? name : null;
		}

		/// <summary>The user whose record links this provider account, or null.</summary>
		internal static string LinkedUser(string provider, string accountId)
		{
			string users = Path.Combine(Root, "users");
			if (!Directory.Exists(users)) return null;
			foreach (string dir in Directory.GetDirectories(users))
			{
				string name = Path.GetFileName(dir);
				JsonObject record = ReadUser(name);
				if (record != null && record.GetJsonObject("social").OptString(provider, null) == accountId) return name;
			}
			return null;
		}

		static long lastTime;

		/// <summary>Milliseconds since 1970, strictly increasing so objects keep their save order.</summary>
		internal static long Now()
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			lastTime = Math.Max(now, lastTime + 1);
			return lastTime;
		}
	}
}
