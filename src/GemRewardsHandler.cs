/*
 * Tracks gems awarded per day, capped at DailyLimit, and a running total of unclaimed gems, stored
 * as one record in the user's profile bucket. Load asks AccountManager for that record with the
 * local cache switched off; DataLoadedCB, or FailedLoadCB when no record exists, fills the
 * counters and raises dataLoadedEvent. AddReward needs a completed load, resets the day's count
 * when the stored date is not today, clamps the award to the cap and saves through AccountManager.
 */
using UnityEngine;
using DRANEVIK;
using System;
using System.Globalization;
using System.Threading;

public class GemRewardsHandler : SingletonComponent<GemRewardsHandler>
{
	static int DailyLimit = 100;

	public static event System.Action dataLoadedEvent;

	/// <summary>
	/// Set for the length of AddReward; Lock throws if it is already set.
	/// </summary>
	bool locked = false;
	/// <summary>
	/// Set by Save and cleared by SavedCB; since SaveObjectData calls saveEvent right after its
	/// local write, it is cleared before Save returns.
	/// </summary>
	bool unsaved = false;
	bool loaded = false;

	int gemsToday = 0;
	int unclaimedGems = 0;



	/// <summary>
	/// Short date string in en-GB form, written by TodaysDate and read back by ThisDate.
	/// </summary>
	string lastModifiedDate = null;
	
	public bool Locked
	{
		get {return locked;}
	}

	void Lock()
	{
		if (locked)
		{
			Debug.LogError("GemRewardsHandler is already locked");
			throw new UnityException("GemsRewardsHandler is already locked");
		}
		locked = true;
	}

	/// <summary>
	/// Turning the cache off only for this call makes it query the server; if a token sign-in is
	/// running the request is queued instead, and its later replay runs with the cache back on.
	/// </summary>
	public void Load()
	{
		if (unsaved)
		{
			Debug.LogError("Overrwriting unsaved gems");
		}

		AccountManager.Instance.UseOfflineCache(false);
		AccountManager.Instance.LoadObjectData(AccountManager.Instance.CurrentUsername, "VME_Profile", "VME_OBJ_GEM_REWARD", DataLoadedCB, FailedLoadCB);
		AccountManager.Instance.UseOfflineCache(true);
	}


	void DataLoadedCB(SerialisedData data)
	{
		if (unsaved)
		{
			Debug.LogError("Overrwriting unsaved gems");
		}

		lastModifiedDate = data.GetString("LastModifiedDate", string.Empty);


		// No stored date means a fresh record: today's count starts at zero and is stamped with
		// today's date.
		if (lastModifiedDate == string.Empty)
		{
			gemsToday = 0;
			lastModifiedDate = TodaysDate();
		}
		else if (ThisDate(lastModifiedDate).Date == DateTime.Today.Date)
		{
			gemsToday = data.GetInt("GemsToday", 0);
		}
		else
		{
			// The stored date is another day, so only the daily count resets; unclaimed gems carry
			// over.
			gemsToday = 0;
		}
		// A record with no UnclaimedGems field gives 0, as a missing record (NoResults) does.
		unclaimedGems = data.GetInt("UnclaimedGems", 0);

		loaded = true;
		if (dataLoadedEvent != null) dataLoadedEvent();
	}

	/// <summary>
	/// NoConnection leaves loaded false, so AddReward keeps throwing until a later Load succeeds.
	/// </summary>
	void FailedLoadCB(AccountManager.LoadFailureReason reason)
	{
		switch (reason)
		{
			case AccountManager.LoadFailureReason.NoConnection:
				Debug.LogError("Failed to load gem rewards");
				break;
			case AccountManager.LoadFailureReason.NoResults:
				lastModifiedDate = TodaysDate();
				gemsToday = 0;
				unclaimedGems = 0;
				
				loaded = true;
				if (dataLoadedEvent != null) dataLoadedEvent();
				break;
		}
	}

	/// <summary>
	/// Example: gemsToday 90 and number 25 gives 115, over the limit, so number becomes 10,
	/// gemsToday reaches 100 and unclaimedGems grows by 10; with gemsToday already at 100 the award
	/// clamps to 0 and returns without saving.
	/// </summary>
	public void AddReward(int number)
	{
		if (!loaded)
		{
			Debug.LogError("GemRewardsHandler is not loaded");
			throw new UnityException("GemsRewardsHandler is not loaded");
		}

		Lock();

		if (ThisDate(lastModifiedDate).Date != DateTime.Today.Date)
		{		
			gemsToday = 0;
			lastModifiedDate = TodaysDate();
		}
		else
		{

		}
		

		if (number + gemsToday > DailyLimit)
		{
			number = DailyLimit - gemsToday;
			if (number == 0)
			{
				// Releases the lock on the early return, since the release at the end is not
				// reached.
				locked = false;
				return;
			}
		}

		gemsToday += number;
		unclaimedGems += number;
		Save();

		locked = false;
	}

	void Save()
	{
		unsaved = true;
		AccountManager.Instance.UseOfflineCache(false);
		AccountManager.Instance.SaveObjectData(AccountManager.Instance.CurrentUsername, "VME_Profile", "VME_OBJ_GEM_REWARD", SaveFunction, SavedCB);
		AccountManager.Instance.UseOfflineCache(true);
	}

	void SaveFunction(SerialisedData data)
	{
		data.Set("LastModifiedDate", lastModifiedDate);
		data.Set("GemsToday", gemsToday);
		data.Set("UnclaimedGems", unclaimedGems);
	}

	void SavedCB()
	{
		unsaved = false;
	}

	public int GetDisplayReward()
	{
		if (loaded)
		{
			return unclaimedGems;
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Switches the thread culture to en-GB only while formatting, so the stored date has the same
	/// day/month order on every device, then restores the caller's culture.
	/// </summary>
	public static string TodaysDate()
	{
		CultureInfo cultureInfo = new CultureInfo("en-GB", false);
		CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = cultureInfo;
		string result = DateTime.Now.ToShortDateString();
		Thread.CurrentThread.CurrentCulture = oldCulture;
		return result;
	}

	/// <summary>
	/// Parses under the same en-GB culture as TodaysDate so a stored date reads back as the same
	/// day whatever the device culture.
	/// </summary>
	public static DateTime ThisDate(string dateString)
	{		
		CultureInfo cultureInfo = new CultureInfo("en-GB", false);
		CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = cultureInfo;
		DateTime dateTime = DateTime.Parse(dateString);
		Thread.CurrentThread.CurrentCulture = oldCulture;
		return dateTime;
	}
}
