// Stands for the Kii SDK's buckets and objects (KiiBucket, KiiQuery, KiiClause, KiiQueryResult, KiiObject)
// on the replacement service in KiiCloud.cs: each object is a JSON file in its bucket's folder.
using System;
using System.Collections.Generic;
using System.IO;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
	/// <summary>
	/// Every match comes back in one result with no further page, unlike Kii, whose query results
	/// can come in pages that are fetched with GetNextQueryResult.
	/// </summary>
	public class KiiBucket
	{
		readonly string name;
		readonly string owner;	// null for an application-scope bucket

		internal KiiBucket(string name, string owner)
		{
			this.name = name;
			this.owner = owner;
		}

		internal string Folder
		{
			get { return owner == null ? Path.Combine(KiiStore.Root, "app", name) : Path.Combine(KiiStore.Root, "users", owner, "buckets", name); }
		}

		internal string UriPath
		{
			get { return (owner == null ? "" : "users/" + owner + "/") + "buckets/" + name; }
		}

		/// <summary>This replacement keeps no access lists: any signed-in user may create objects in an application bucket.</summary>
		public void Acl(BucketAction action) {}

		public KiiObject NewKiiObject()
		{
			return new KiiObject(this);
		}

		/// <summary>A user bucket is open only to its signed-in owner.</summary>
		internal void CheckAccess()
		{
			if (owner == null) return;
			if (KiiUser.CurrentUser == null || KiiStore.ReadUser(owner) == null) throw new UnauthorizedException("Not signed in as " + owner);
			if (KiiUser.CurrentUser.Username != owner) throw new ForbiddenException(KiiUser.CurrentUser.Username + " may not use " + owner + "'s bucket");
		}

		/// <summary>The objects matching the query, oldest first.</summary>
		public void Query(KiiQuery query, KiiQueryCallback<KiiObject> callback)
		{
			KiiStore.Later(() =>
			{
				CheckAccess();
				List<KiiObject> found = new List<KiiObject>();
				if (Directory.Exists(Folder))
				{
					foreach (string path in Directory.GetFiles(Folder, "*.json"))
					{
						KiiObject obj = new KiiObject(this);
						obj.Read(Path.GetFileNameWithoutExtension(path), KiiStore.ReadJson(path));
						if (query == null || query.Matches(obj)) found.Add(obj);
					}
				}
				found.Sort((a, b) => a.CreatedTime.CompareTo(b.CreatedTime));
				KiiQueryResult<KiiObject> result = new KiiQueryResult<KiiObject>();
				result.AddRange(found);
				return result;
			}, (result, e) => { if (callback != null) callback(result, e); });
		}
	}

	public class KiiQuery
	{
		readonly KiiClause clause;

		/// <summary>Every object of the bucket.</summary>
		public KiiQuery() {}

		public KiiQuery(KiiClause clause)
		{
			this.clause = clause;
		}

		internal bool Matches(KiiObject obj)
		{
			return clause == null || clause.Matches(obj);
		}
	}

	public class KiiClause
	{
		string key;
		object value;

		/// <summary>Objects whose field key holds value.</summary>
		public static KiiClause Equals(string key, object value)
		{
			KiiClause clause = new KiiClause();
			clause.key = key;
			clause.value = value;
			return clause;
		}

		internal bool Matches(KiiObject obj)
		{
			JsonObject probe = new JsonObject().Put(key, value);
			return obj.fields.Has(key) && new JsonObject().Put(key, obj.fields.Get(key)).ToString() == probe.ToString();
		}
	}

	public class KiiQueryResult<T> : List<T>
	{
		internal KiiQueryResult() {}
	}

	public class KiiObject
	{
		readonly KiiBucket bucket;
		internal JsonObject fields = new JsonObject();
		string id;
		long created;
		long modified;

		internal KiiObject(KiiBucket bucket)
		{
			this.bucket = bucket;
		}

		internal void Read(string id, JsonObject stored)
		{
			this.id = id;
			created = stored.GetLong("created");
			modified = stored.GetLong("modified");
			fields = stored.GetJsonObject("fields");
		}

		/// <summary>Milliseconds since 1970 of the first save; 0 before it.</summary>
		public long CreatedTime { get { return created; } }

		public long ModifedTime { get { return modified; } }

		/// <summary>kiicloud://[users/NAME/]buckets/BUCKET/objects/ID once saved; null before.</summary>
		public Uri Uri
		{
			get { return id == null ? null : new Uri("kiicloud://" + bucket.UriPath + "/objects/" + id); }
		}

		public object this[string key]
		{
			get { return fields.Get(key); }
			set { fields.Put(key, value); }
		}

		public IEnumerable<string> Keys() { return fields.Keys(); }
		public bool Has(string key) { return fields.Has(key); }
		public void Remove(string key) { fields.Remove(key); }

		public string GetString(string key) { return fields.GetString(key); }
		public string GetString(string key, string fallback) { return fields.OptString(key, fallback); }
		public int GetInt(string key) { return fields.GetInt(key); }
		public int GetInt(string key, int fallback) { return fields.OptInt(key, fallback); }
		public long GetLong(string key) { return fields.GetLong(key); }
		public long GetLong(string key, long fallback) { return fields.OptLong(key, fallback); }
		public double GetDouble(string key) { return fields.GetDouble(key); }
		public double GetDouble(string key, double fallback) { return fields.OptDouble(key, fallback); }
		public bool GetBoolean(string key) { return fields.GetBoolean(key); }
		public bool GetBoolean(string key, bool fallback) { return fields.OptBoolean(key, fallback); }
		public byte[] GetByteArray(string key) { return Convert.FromBase64String(fields.GetString(key)); }
		public Uri GetUri(string key) { return new Uri(fields.GetString(key)); }
		public JsonObject GetJsonObject(string key) { return fields.GetJsonObject(key); }
		public JsonArray GetJsonArray(string key) { return fields.GetJsonArray(key); }

		/// <summary>Creates or updates the object in its bucket with the fields it holds now.</summary>
		public void Save(KiiObjectCallback callback)
		{
			string body = fields.ToString();
			KiiStore.Later(() =>
			{
				bucket.CheckAccess();
				long now = KiiStore.Now();
				string newId = id ?? Guid.NewGuid().ToString("N");
				long newCreated = id == null ? now : created;
				JsonObject stored = new JsonObject().Put("created", newCreated).Put("modified", now).Put("fields", new JsonObject(body));
				KiiStore.WriteJson(Path.Combine(bucket.Folder, newId + ".json"), stored);
				id = newId;
				created = newCreated;
				modified = now;
				return this;
			}, (obj, e) => { if (callback != null) callback(obj, e); });
		}
	}
}
