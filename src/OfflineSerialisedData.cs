/*
 * Keeps one Kii-shaped record as a JSON file on disk and serves it through the SerialisedData
 * getters and setters. Set, Append and the indexer change only the in-memory JsonObject.
 * SaveOffline or Save writes it to the path GetFilename derives, and Load reads it back.
 * vSaveOnline copies it to a cloud object of the same name in AccountManager's bucket and reports
 * to SaveCallback.
 */
using JsonOrg;
using KiiCorp.Cloud.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DRANEVIK;

/// <summary>
/// One record kept as a JSON file under Application.persistentDataPath. A null user name is the
/// app's own record (such as the cached account "last"); a null data name is a whole bucket.
/// </summary>
public class OfflineSerialisedData : SerialisedData
{
	string username;
	string bucketName;
	string dataName;

	JsonObject record = new JsonObject();

	public OfflineSerialisedData(string _username, string _bucketName, string _dataName)
	{
		username = _username;
		bucketName = _bucketName;
		dataName = _dataName;
	}

	public static string GetFilename(string username, string bucketName, string dataName)
	{
		string folder = Path.Combine(Application.persistentDataPath, "kii");
		// Example: a null user, bucket "settings" and a null data name give
		// <persistentDataPath>/kii/app/settings/__bucket.json. An empty user or data name counts
		// as null.
		folder = string.IsNullOrEmpty(username) ? Path.Combine(folder, "app") : Path.Combine(folder, "users", username);
		if (string.IsNullOrEmpty(dataName))
		{
			dataName = "__bucket";
		}
		return Path.Combine(folder, bucketName, dataName + ".json");
	}

	string Filename
	{
		get { return GetFilename(username, bucketName, dataName); }
	}

	/// <summary>
	/// Throws when the record was never saved.
	/// </summary>
	public void Load()
	{
		// Replaces the whole in-memory record with the file's contents.
		record = new JsonObject(File.ReadAllText(Filename));
	}

	public override void SaveOffline()
	{
		// Creates the folders first, so the first save of a record succeeds.
		Directory.CreateDirectory(Path.GetDirectoryName(Filename));
		File.WriteAllText(Filename, record.ToString());
	}

	public override void Save(KiiObjectCallback callback)
	{
		SaveOffline();
		// Nothing is sent online here; the callback always gets two nulls.
		if (callback != null) callback(null, null);
	}

	/// <summary>
	/// Adds the object's fields to the record.
	/// </summary>
	public void Append(KiiObject obj)
	{
		foreach (string key in obj.Keys())
		{
			// Keys already in the record are overwritten by the object's values.
			record.Put(key, obj[key]);
		}
	}

	/// <summary>
	/// Writes the record into the cloud object named dataName, made when the bucket has none.
	/// </summary>
	public override void vSaveOnline()
	{
		KiiBucket bucket = AccountManager.Instance.getBucket(username, bucketName);
		if (bucket == null)
		{
			SaveCallback(null, new Exception("No bucket for " + username + " : " + bucketName));
			return;
		}

		// A copy taken now, so edits made while the query runs are not sent.
		JsonObject snapshot = new JsonObject(record.ToString());
		KiiQuery query = new KiiQuery(KiiClause.Equals(AccountManager.OBJ_NAME, dataName));
		bucket.Query(query, (KiiQueryResult<KiiObject> result, Exception e) =>
		{
			if (e != null)
			{
				SaveCallback(null, e);
				return;
			}
			// When several objects carry this name, the last one returned is updated; with none, a
			// new object is made in the bucket.
			KiiObject obj = result.Count > 0 ? result[result.Count - 1] : bucket.NewKiiObject();
			foreach (string key in obj.Keys())
			{
				// Fields the record no longer has are removed, so the cloud object ends up with
				// exactly the record's keys plus the name.
				if (!snapshot.Has(key)) obj.Remove(key);
			}
			foreach (string key in snapshot.Keys())
			{
				obj[key] = snapshot.Get(key);
			}
			// Written after the copy, so the name field always holds dataName, whatever the record
			// holds under that key.
			obj[AccountManager.OBJ_NAME] = dataName;
			obj.Save(SaveCallback);
		});
	}

	public object this[string key]
	{
		get { return Get(key); }
		set { Set(key, value); }
	}

	public override KiiObject getKiiObject()
	{
		return null;
	}

	public override long GetCreatedTime()
	{
		// Milliseconds since the Unix epoch, or 0 when the file has never been saved.
		return File.Exists(Filename) ? new DateTimeOffset(File.GetCreationTimeUtc(Filename)).ToUnixTimeMilliseconds() : 0;
	}

	public override long GetModifiedTime()
	{
		return File.Exists(Filename) ? new DateTimeOffset(File.GetLastWriteTimeUtc(Filename)).ToUnixTimeMilliseconds() : 0;
	}

	public override Uri GetUri()
	{
		return new Uri(Filename);
	}

	public override object Get(string key) { return record.Get(key); }
	public override void Set(string key, object value) { record.Put(key, value); }

	public override bool GetBoolean(string key) { return record.GetBoolean(key); }
	public override bool GetBoolean(string key, bool fallback) { return record.OptBoolean(key, fallback); }
	/// <summary>
	/// Expects the base64 text that Set stores for a byte array.
	/// </summary>
	public override byte[] GetByteArray(string key) { return Convert.FromBase64String(record.GetString(key)); }
	public override double GetDouble(string key) { return record.GetDouble(key); }
	public override double GetDouble(string key, double fallback) { return record.OptDouble(key, fallback); }
	public override double GetSingle(string key) { return record.GetDouble(key); }
	public override int GetInt(string key) { return record.GetInt(key); }
	public override int GetInt(string key, int fallback) { return record.OptInt(key, fallback); }
	public override JsonArray GetJsonArray(string key) { return record.GetJsonArray(key); }
	public override JsonObject GetJsonObject(string key) { return record.GetJsonObject(key); }
	public override long GetLong(string key) { return record.GetLong(key); }
	public override long GetLong(string key, long fallback) { return record.OptLong(key, fallback); }
	public override string GetString(string key) { return record.GetString(key); }
	public override string GetString(string key, string fallback) { return record.OptString(key, fallback); }
	public override Uri GetUri(string key) { return new Uri(record.GetString(key)); }

	public override bool Has(string key) { return record.Has(key); }
	public override IEnumerable<string> Keys() { return record.Keys(); }
	public override void Remove(string key) { record.Remove(key); }
}
