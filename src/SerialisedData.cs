using JsonOrg;
using KiiCorp.Cloud.Storage;
using System;
using System.Collections.Generic;
using DRANEVIK;

/// <summary>
/// One record of account data, kept on disk (OfflineSerialisedData) or in a Kii object
/// (KiiSerialisedData). AccountManager queues saves and calls SaveOnline from LateUpdate until the
/// cloud save is done.
/// </summary>
public abstract class SerialisedData
{
	public enum State
	{
		Idle,
		Saving,
		Saved,
		Error
	}

	State state = State.Idle;

	public abstract KiiObject getKiiObject();
	public abstract long GetCreatedTime();
	public abstract long GetModifiedTime();
	public abstract Uri GetUri();

	public abstract object Get(string key);
	public abstract void Set(string key, object value);

	public abstract bool GetBoolean(string key);
	public abstract bool GetBoolean(string key, bool fallback);
	public abstract byte[] GetByteArray(string key);
	public abstract double GetDouble(string key);
	public abstract double GetDouble(string key, double fallback);
	public abstract double GetSingle(string key);
	public abstract int GetInt(string key);
	public abstract int GetInt(string key, int fallback);
	public abstract JsonArray GetJsonArray(string key);
	public abstract JsonObject GetJsonObject(string key);
	public abstract long GetLong(string key);
	public abstract long GetLong(string key, long fallback);
	public abstract string GetString(string key);
	public abstract string GetString(string key, string fallback);
	public abstract Uri GetUri(string key);

	public abstract bool Has(string key);
	public abstract IEnumerable<string> Keys();
	public abstract void Remove(string key);

	public abstract void Save(KiiObjectCallback callback);
	public abstract void SaveOffline();

	/// <summary>
	/// Starts the cloud save; it must end in SaveCallback.
	/// </summary>
	public abstract void vSaveOnline();

	/// <summary>
	/// Starts the cloud save on the first call and again after an Error. A retried save answers
	/// Error once, so the caller sees the failure, and keeps it queued.
	/// </summary>
	public State SaveOnline()
	{
		State answer = state;
		if (state == State.Idle || state == State.Error)
		{
			state = State.Saving;
			vSaveOnline();
			if (answer == State.Idle)
			{
				answer = state;
			}
		}
		return answer;
	}

	protected void SaveCallback(KiiObject obj, Exception e)
	{
		if (e == null)
		{
			state = State.Saved;
		}
		else
		{
			state = State.Error;
			AccountManager.Instance.KiiErrorHandler(e);
		}
	}
}
