/*
 * Wraps a cloud KiiObject behind the SerialisedData interface and forwards every typed read
 * straight to it. When built with user, bucket and data names, it also keeps an
 * OfflineSerialisedData mirror seeded with all of the object's current keys, and Set, Remove, Save
 * and SaveOffline keep that mirror in step. When built from the object alone, the mirror stays
 * null, so writes reach only the KiiObject and the save paths log an error instead of saving
 * offline.
 */
using JsonOrg;
using KiiCorp.Cloud.Storage;
using System;
using System.Collections.Generic;
using UnityEngine;

// Implementation of SerialisedData using KiiObject

public class KiiSerialisedData : SerialisedData {
	KiiObject mData;

	/// <summary>
	/// Null when built through the single-argument constructor; each use below checks for that.
	/// </summary>
	OfflineSerialisedData offlineData;	// Only used for bucket's data

	public KiiSerialisedData(KiiObject _obj, string username, string bucketName, string dataName)
	{
		mData = _obj;
		// An explicit "__bucket" name only logs an error and is still used, and null or empty
		// names are mapped to that same name.
		if (dataName == "__bucket") {
			Debug.LogError("Should not have this name");
		}
		if (dataName == null || dataName == string.Empty) {
			dataName = "__bucket";
		}
		offlineData = new OfflineSerialisedData(username, bucketName, dataName);
		// Copies each key present at construction; later changes reach the mirror only through Set
		// and Remove.
		foreach (string k in mData.Keys ()) {
			offlineData[k] = mData[k];
		}
	}

    public KiiSerialisedData(KiiObject _obj)
    {
        mData = _obj;
        offlineData = null; // No need
    }

    public override KiiObject getKiiObject() {
        return mData;
    }

    public override long GetCreatedTime()
    {
        return mData.CreatedTime;
    }

    public override long GetModifiedTime()
    {
        return mData.ModifedTime;
    }

    public override Uri GetUri()
    {
        return mData.Uri;
    }

    public override object Get(string key)
    {
        return mData[key];
    }

    public override void Set(string key, object value)
    {
        mData[key] = value;
		// Writes go to the KiiObject first and to the mirror second, but neither is persisted
		// until Save, SaveOffline or vSaveOnline runs.
		if (offlineData != null) {
			offlineData[key] = value;
		}
    }

    public override bool GetBoolean(string key)
    {
        return mData.GetBoolean(key);
    }

    public override bool GetBoolean(string key, bool fallback)
    {
        return mData.GetBoolean(key, fallback);
    }

    public override byte[] GetByteArray(string key)
    {
        return mData.GetByteArray(key);
    }

    public override double GetDouble(string key)
    {
        return mData.GetDouble(key);
    }

    public override double GetSingle(string key)
    {
        return mData.GetDouble(key);
    }

    public override double GetDouble(string key, double fallback)
    {
        return mData.GetDouble(key, fallback);
    }

    public override int GetInt(string key)
    {
        return mData.GetInt(key);
    }

    public override int GetInt(string key, int fallback)
    {
        return mData.GetInt(key, fallback);
    }

    public override JsonArray GetJsonArray(string key)
    {
        return mData.GetJsonArray(key);
    }

    public override JsonObject GetJsonObject(string key)
    {
        return mData.GetJsonObject(key);
    }

    public override long GetLong(string key)
    {
        return mData.GetLong(key);
    }

    public override long GetLong(string key, long fallback)
    {
        return mData.GetLong(key, fallback);
    }

    public override string GetString(string key, string fallback)
    {
        return mData.GetString(key, fallback);
    }

    public override string GetString(string key)
    {
        return mData.GetString(key);
    }

    public override Uri GetUri(string key)
    {
        return mData.GetUri(key);
    }

    public override bool Has(string key)
    {
        return mData.Has(key);
    }

    public override IEnumerable<string> Keys()
    {
        return mData.Keys();
    }

    public override void Remove(string key)
    {
        mData.Remove(key);
		if (offlineData != null) {
			offlineData.Remove(key);
		}
    }

    public override void Save(KiiObjectCallback callback)
    {
        // The cloud save runs with the caller's callback, while the mirror is saved with no
        // callback. A missing mirror logs an error after the cloud save has already been started.
        mData.Save(callback);
		if (offlineData == null) {
			Debug.LogError("Shouldn't save an object without an offline version");
		} else {
			offlineData.Save(null);
		}
    }

	public OfflineSerialisedData OfflineData {
		get {
			if (offlineData == null) {
				Debug.LogError("Offline data is null");
			}
			return offlineData;
		}
	}

	public override void SaveOffline()
	{
		if (offlineData == null) {
			Debug.LogError("Shouldn't offline save an object without an offline version");
		} else {
			offlineData.SaveOffline();
		}
	}

	public override void vSaveOnline() {
		// Saves only the KiiObject and leaves the offline mirror as it is.
		mData.Save(SaveCallback);
	}
}
