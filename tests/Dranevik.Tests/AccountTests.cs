// The account service (AccountManager), its data records and the gem rewards, driven as their
// callers drive them, on the Kii replacement in stubs/Kii with frames run by the engine stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using DRANEVIK;
using KiiCorp.Cloud.Storage;
using KiiCorp.Cloud.Storage.Connector;
using Stubs;
using Xunit;

/// <summary>
/// Each test gets the AccountManager singleton reset to its launch state, the network on, and
/// counters for the four static AccountManager events. Dispose removes those handlers, so one
/// test's counts never see events raised in another.
/// </summary>
public abstract class AccountTestBase : TestBase
{
	protected const string Bucket = "VME_Profile";
	protected readonly AccountManager am;
	/// <summary>
	/// Raised counts, read by assertions; for example, two failed cloud loads give fatal 2 but lost
	/// 1.
	/// </summary>
	protected int lost, regained, fatal, authErrors;
	/// <summary>
	/// The exact delegates are kept because removing a new lambda from a static event would leave
	/// the old handler attached.
	/// </summary>
	readonly Action onLost, onRegained, onFatal, onAuth;

	protected AccountTestBase()
	{
		// Settings are static and shared across tests, so each test sets them again before it
		// starts.
		Settings.KiiDir = null;
		Settings.Network = true;
		am = AccountManager.Instance;
		// Resets the singleton before subscribing, clearing whatever session and state an earlier
		// test left in its fields.
		Restart();
		AccountManager.connectionLostEvent += onLost = () => lost++;
		AccountManager.connectionRegainedEvent += onRegained = () => regained++;
		AccountManager.fatalErrorEvent += onFatal = () => fatal++;
		AccountManager.kiiAuthenticationError += onAuth = () => authErrors++;
	}

	public override void Dispose()
	{
		AccountManager.connectionLostEvent -= onLost;
		AccountManager.connectionRegainedEvent -= onRegained;
		AccountManager.fatalErrorEvent -= onFatal;
		AccountManager.kiiAuthenticationError -= onAuth;
		// The network goes back on first, so the frames run below let pending requests finish
		// instead of failing.
		Settings.Network = true;
		Engine.RunFrames(3);	// answers still on their way land in this test's folder
		base.Dispose();
	}

	/// <summary>A new launch: the SDK forgets its session and the account service starts as built.</summary>
	protected void Restart()
	{
		KiiUser.LogOut();
		// Sets every instance field declared on AccountManager itself to its default: zero or
		// false for value types (through Activator.CreateInstance) and null for references.
		foreach (FieldInfo f in typeof(AccountManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			f.SetValue(am, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		// The reset above cleared the offline cache switch to false. It is turned back on because
		// Load and the tests turn it off only around single calls.
		typeof(AccountManager).GetField("useOfflineCache", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(am, true);
	}

	protected static string CacheFile
	{
		// The userless "last" record in OBJECT_DATA_BUCKET. The tests read it for the cached
		// username, and the token test rewrites its accessToken.
		get { return OfflineSerialisedData.GetFilename(null, AccountManager.OBJECT_DATA_BUCKET, "last"); }
	}

	protected void SignIn(string name, string password = "secret")
	{
		bool ok = false;
		am.LogIn(name, password, () => ok = true, null);
		// A password sign-in answers within one frame; the assert fails if the success callback
		// has not run by then.
		Engine.RunFrame();
		Assert.True(ok);
	}

	protected void Save(string user, string dataName, Action<SerialisedData> fill)
	{
		// No callback is passed. The disk copy is written at once, and the cloud copy follows over
		// later frames, which is why callers run three.
		am.SaveObjectData(user, Bucket, dataName, fill, null);
	}

	/// <summary>LoadObjectData as GemRewardsHandler calls it; with cache false the cloud is asked.</summary>
	protected (SerialisedData data, string fail) Load(string user, string dataName, bool cache = true)
	{
		SerialisedData data = null;
		string fail = null;
		// The cache is off only while the request is issued, so this one load asks the cloud. The
		// cache is turned back on before any frame runs.
		if (!cache) am.UseOfflineCache(false);
		am.LoadObjectData(user, Bucket, dataName, d => data = d, (AccountManager.LoadFailureReason r) => fail = r.ToString());
		if (!cache) am.UseOfflineCache(true);
		// Two frames let the cloud answer arrive and reach a callback.
		Engine.RunFrames(2);
		// fail holds the LoadFailureReason name, such as "NoResults" or "NoConnection", and stays
		// null when data arrived.
		return (data, fail);
	}
}

public class AccountTests : AccountTestBase
{
	[Fact]
	public void LogInWithAWrongPasswordOnceThenSignInFromTheCacheAtTheNextLaunch()
	{
		SignIn("anna");
		am.Logout();
		bool ok = false, failed = false;
		// A rejected password must call only the failure callback and leave the account without an
		// online session.
		am.LogIn("anna", "wrong", () => ok = true, () => failed = true);
		Engine.RunFrame();
		Assert.True(failed);
		Assert.False(ok || am.OnlineAvailable);
		am.LogIn("anna", "secret", () => ok = true, () => failed = true);
		Engine.RunFrame();
		Assert.True(ok && am.CurrentlyOnline);
		Assert.Contains("\"username\":\"anna\"", File.ReadAllText(CacheFile));
		// The token is kept to prove that the sign-in after the relaunch reuses the cached token
		// rather than making a new one.
		string token = KiiUser.AccessToken;

		Restart();
		// AutoLogin answers the cached name at once. OnlineAvailable stays false until the token
		// sign-in completes on the next frame.
		Assert.Equal("anna", am.AutoLogin());
		Assert.Equal("anna", am.CurrentUsername);
		Assert.False(am.OnlineAvailable);
		Engine.RunFrame();
		Assert.True(am.OnlineAvailable && am.CurrentlyOnline);
		Assert.Equal("anna", KiiUser.CurrentUser.Username);
		Assert.Equal(token, KiiUser.AccessToken);
		// Once the sign-in has succeeded, RefreshLogin has nothing to retry and answers false.
		Assert.False(am.RefreshLogin());
	}

	[Fact]
	public void SocialSignInAnswersNewUntilTheAccountHasAProfile()
	{
		List<bool> answers = new List<bool>();
		am.SocialLogin(Provider.FACEBOOK, isNew => answers.Add(isNew), null);
		am.SocialLogin(Provider.FACEBOOK, isNew => answers.Add(isNew), null);	// ignored: one at a time
		Engine.RunFrame();
		Assert.Equal(new[] { true }, answers);
		// A social sign-in leaves UIManager busy. The test clears Busy by hand before each later
		// sign-in.
		Assert.True(UIManager.Instance.Busy && am.OnlineAvailable);
		UIManager.Instance.Busy = false;
		// The provider's user again: an existing Kii account, but without a profile it counts as new.
		KiiUser.LogOut();
		am.SocialLogin(Provider.FACEBOOK, isNew => answers.Add(isNew), null);
		// Two frames here, where one was enough for a new account: an existing account also needs
		// its profile looked up.
		Engine.RunFrames(2);
		Assert.Equal(new[] { true, true }, answers);
		Assert.Contains(KiiUser.CurrentUser.Username, File.ReadAllText(CacheFile));
		UIManager.Instance.Busy = false;
		// Its profile, saved as a new user's is, reaches the cloud: the next sign-in finds an existing account.
		Save(am.CurrentUsername, "VME_OBJ_PROFILE_DATA", d => d.Set("nick", "Fb"));
		// Three frames carry the saved profile to the cloud; the next sign-in then answers false.
		Engine.RunFrames(3);
		KiiUser.LogOut();
		am.SocialLogin(Provider.FACEBOOK, isNew => answers.Add(isNew), null);
		Engine.RunFrames(2);
		Assert.Equal(new[] { true, true, false }, answers);
		UIManager.Instance.Busy = false;
	}

	[Fact]
	public void LinkingASocialAccountLetsItSignInToTheSameAccount()
	{
		SignIn("anna");
		Save("anna", "VME_OBJ_PROFILE_DATA", d => d.Set("nick", "An"));
		Engine.RunFrames(3);
		Restart();
		am.AutoLogin();	// signed in from the cache, with its token
		Engine.RunFrame();
		bool linked = false;
		am.SocialIntegration(Provider.FACEBOOK, () => linked = true, null);
		// Linking takes five frames: the token sign-in back comes at frame 3 and the link itself
		// at frame 4, as the loop below relies on.
		Engine.RunFrames(5);
		Assert.True(linked);
		Assert.Equal("anna", KiiUser.CurrentUser.Username);
		Assert.True(KiiUser.CurrentUser.LinkedSocialAccounts.ContainsKey(Provider.FACEBOOK));

		am.Logout();
		List<bool> answers = new List<bool>();
		am.SocialLogin(Provider.FACEBOOK, isNew => answers.Add(isNew), null);
		Engine.RunFrames(2);
		// The provider now signs in to anna's existing account, so the answer is false. The cache
		// file is rewritten for anna.
		Assert.Equal(new[] { false }, answers);
		Assert.Equal("anna", am.CurrentUsername);
		Assert.True(am.OnlineAvailable);
		Assert.Contains("\"username\":\"anna\"", File.ReadAllText(CacheFile));
		UIManager.Instance.Busy = false;

		Restart();	// a launch signed in by the provider links it again
		am.SocialLogin(Provider.FACEBOOK, isNew => {}, null);
		Engine.RunFrames(2);
		UIManager.Instance.Busy = false;
		linked = false;
		am.SocialIntegration(Provider.FACEBOOK, () => linked = true, null);
		Engine.RunFrames(5);
		Assert.True(linked);

		// The connection lost at the sign-in back (frame 3) or at the link (frame 4) fails the link.
		foreach (int drop in new[] { 3, 4 })
		{
			// For drop 3, frames 1 and 2 run online, frame 3 runs offline, and two more online
			// frames deliver the failure.
			bool failed = false;
			linked = false;
			am.SocialIntegration(Provider.FACEBOOK, () => linked = true, () => failed = true);
			Engine.RunFrames(drop - 1);
			Settings.Network = false;
			Engine.RunFrame();
			Settings.Network = true;
			Engine.RunFrames(2);
			Assert.True(failed && !linked);
		}
	}

	[Fact]
	public void LogoutForgetsTheSessionAndTheCachedAccount()
	{
		SignIn("anna");
		am.Logout();
		// Logout deletes the cache file, so the next launch finds no account to sign in.
		Assert.False(File.Exists(CacheFile));
		Assert.Null(am.CurrentUsername);
		Assert.Null(am.AutoLogin());
		Assert.False(am.RefreshLogin());
		Assert.False(am.OnlineAvailable);
	}

	[Fact]
	public void NetworkErrorsLoseTheConnectionOnceTheNextAnswerRegainsItAndARefusalEndsTheSession()
	{
		SignIn("anna");
		Settings.Network = false;
		Assert.Equal("NoConnection", Load("anna", "scores", false).fail);
		// The second failure raises fatal again but not lost: the connection is already counted as
		// lost.
		Load("anna", "scores", false);
		Assert.Equal(1, lost);
		Assert.Equal(2, fatal);
		Assert.False(am.CurrentlyOnline);
		// Still signed in, only not reachable now, so OnlineAvailable stays true while
		// CurrentlyOnline is false.
		Assert.True(am.OnlineAvailable);
		Settings.Network = true;
		// With the network back, the first answer, even an empty one, regains the connection once
		// and does not count as an authentication error.
		Assert.Equal("NoResults", Load("anna", "scores", false).fail);
		Assert.Equal(1, regained);
		Assert.True(am.CurrentlyOnline);
		Assert.Equal(0, authErrors);

		am.UseOfflineCache(false);
		am.LoadObjectData("anna", Bucket, "scores", d => {}, () => {});
		am.UseOfflineCache(true);
		KiiUser.LogOut();	// the service refuses the session while the query is on its way
		Engine.RunFrames(2);
		// The refused query raises kiiAuthenticationError once and ends the online session.
		Assert.Equal(1, authErrors);
		Assert.False(am.OnlineAvailable);
	}

	[Fact]
	public void TokenSignInRetriesAfterNetworkErrorsButNotAfterARejectedToken()
	{
		SignIn("anna");
		Restart();
		// The token sign-in fails only from the network, so the cached account stays usable
		// offline with no error events.
		Settings.Network = false;
		am.AutoLogin();
		Engine.RunFrame();
		Assert.Equal(0, authErrors + fatal);	// the cached account carries on offline
		Assert.Equal("anna", am.CurrentUsername);
		Settings.Network = true;
		// With the network back, RefreshLogin starts one retry and answers true. The second call
		// finds it in progress.
		Assert.True(am.RefreshLogin());
		Assert.False(am.RefreshLogin());	// already trying
		Engine.RunFrame();
		Assert.True(am.OnlineAvailable);

		// Overwrites the cached accessToken, so the next launch's token sign-in is rejected by the
		// service.
		OfflineSerialisedData last = new OfflineSerialisedData(null, AccountManager.OBJECT_DATA_BUCKET, "last");
		last.Load();
		last.Set("accessToken", "expired");
		last.SaveOffline();
		Restart();
		am.AutoLogin();
		bool loaded = false;
		am.LoadObjectData("anna", Bucket, "scores", d => loaded = true, () => loaded = true);	// waits for the sign-in
		Engine.RunFrames(3);
		// Only that at least one authentication error was raised is checked, not how many.
		Assert.NotEqual(0, authErrors);
		Assert.Equal(1, fatal);	// the waiting load is dropped
		Assert.False(loaded);
		Assert.False(am.RefreshLogin());
		// After a token was rejected, only a password sign-in brings the account back online.
		SignIn("anna");	// a password sign-in clears the error
		Assert.True(am.CurrentlyOnline);
	}
}

public class ObjectDataTests : AccountTestBase
{
	[Fact]
	public void SavesGoToDiskAtOnceAndToTheCloudFromLateUpdateThenLoadFromEither()
	{
		SignIn("anna");
		// Nothing has been saved yet, so the disk holds no record and the answer is null.
		Assert.Null(am.OfflineLoadOnly("anna", Bucket, "settings"));
		bool saved = false;
		am.SaveObjectData("anna", Bucket, "settings", d => d.Set("volume", 7), () => saved = true);
		// The save callback runs before SaveObjectData returns, once the disk copy is written.
		Assert.True(saved);
		Assert.Equal(7, am.OfflineLoadOnly("anna", Bucket, "settings").GetInt("volume"));
		// Three frames carry the save to the cloud from LateUpdate.
		Engine.RunFrames(3);
		var cloud = Load("anna", "settings", false);
		// A cloud answer arrives as KiiSerialisedData; a disk answer arrives as
		// OfflineSerialisedData.
		Assert.IsType<KiiSerialisedData>(cloud.data);
		Assert.Equal(7, cloud.data.GetInt("volume"));
		SerialisedData cached = null;
		am.LoadObjectData("anna", Bucket, "settings", d => cached = d, () => {});
		Assert.IsType<OfflineSerialisedData>(cached);	// answered at once from disk
		Assert.Equal(7, cached.GetInt("volume"));
	}

	[Fact]
	public void LoadsWaitForTheSignInThenAskTheCloudAndCacheTheAnswer()
	{
		SignIn("anna");
		Save("anna", "settings", d => d.Set("volume", 7));
		Engine.RunFrames(3);
		// Deleting the disk copy forces the next load to wait for the cloud.
		File.Delete(OfflineSerialisedData.GetFilename("anna", Bucket, "settings"));
		Restart();
		am.AutoLogin();
		SerialisedData data = null;
		am.LoadObjectData("anna", Bucket, "settings", d => data = d, () => {});
		// The load is held until AutoLogin's token sign-in completes, and it logs that it is
		// waiting.
		Assert.Contains(Engine.Logs, l => l.Contains("Waiting on sign in VME_Profile : settings"));
		Assert.Null(data);
		Engine.RunFrames(2);
		Assert.Equal(7, data.GetInt("volume"));
		// The cloud answer was also written to disk for later offline loads.
		Assert.Equal(7, am.OfflineLoadOnly("anna", Bucket, "settings").GetInt("volume"));
	}

	[Fact]
	public void MissingDataAnswersNoResultsAndAnUnknownUserNoConnection()
	{
		SignIn("anna");
		// The cache is on but empty, so the cloud is asked and reports that nothing is stored.
		Assert.Equal("NoResults", Load("anna", "scores").fail);
		var again = Load("anna", "scores");	// the empty answer was cached
		Assert.Null(again.fail);
		Assert.Empty(again.data.Keys());
		// bob has no session here, so his load fails as NoConnection rather than NoResults.
		Assert.Equal("NoConnection", Load("bob", "scores").fail);
	}

	[Fact]
	public void CloudSavesRetryEveryFrameUntilTheServiceAnswers()
	{
		SignIn("anna");
		Settings.Network = false;
		Save("anna", "settings", d => d.Set("volume", 5));
		Engine.RunFrames(4);
		// Each offline frame's failed cloud write is caught and logged, and the save stays pending
		// for the next frame.
		Assert.Contains(Engine.Logs, l => l.Contains("Kii error caught"));
		Settings.Network = true;
		Engine.RunFrames(3);
		Assert.Equal(5, Load("anna", "settings", false).data.GetInt("volume"));
		Save("anna", "settings", d => d.Set("theme", "dark"));	// the same cloud object, rewritten
		Engine.RunFrames(3);
		SerialisedData cloud = Load("anna", "settings", false).data;
		Assert.Equal("dark", cloud.GetString("theme"));
		// The rewritten object holds only what the second fill set, so volume from the first save
		// is gone.
		Assert.False(cloud.Has("volume"));
	}

	[Fact]
	public void CloudRecordsKeepTheirOfflineCopyInStep()
	{
		SignIn("anna");
		Save("anna", "settings", d => { d.Set("volume", 5); d.Set("hd", true); });
		Engine.RunFrames(3);
		// Edited and saved in the cloud answer's callback, before the answer's disk copy could overwrite it.
		am.UseOfflineCache(false);
		// Editing and saving inside the callback must win over the answer's own disk copy.
		am.LoadObjectData("anna", Bucket, "settings", data => { data.Set("theme", "dark"); data.Remove("volume"); am.SaveObject(data, null); }, () => {});
		am.UseOfflineCache(true);
		Engine.RunFrames(2);
		SerialisedData disk = am.OfflineLoadOnly("anna", Bucket, "settings");
		Assert.Equal("dark", disk.GetString("theme"));
		Assert.True(disk.GetBoolean("hd"));
		Assert.False(disk.Has("volume"));
		// Three more frames carry the edited record to the cloud.
		Engine.RunFrames(3);
		SerialisedData cloud = Load("anna", "settings", false).data;
		Assert.Equal("dark", cloud.GetString("theme"));
		Assert.False(cloud.Has("volume"));
	}
}

public class GemRewardsTests : AccountTestBase
{
	void LoadGems()
	{
		GemRewardsHandler.Instance.Load();
		// Two frames let the rewards record arrive from the cloud.
		Engine.RunFrames(2);
	}

	[Fact]
	public void GemsAddUpToTheDailyCapAndAreKeptForTheDay()
	{
		SignIn("anna");
		GemRewardsHandler gems = GemRewardsHandler.Instance;
		LoadGems();
		Assert.Equal(0, gems.GetDisplayReward());
		gems.AddReward(30);
		gems.AddReward(90);	// only 70 left today
		gems.AddReward(5);
		// 30 + 70 (the 90 capped at the 70 left) + 0 (the 5 over the cap) = 100.
		Assert.Equal(100, gems.GetDisplayReward());
		Engine.RunFrames(3);
		// Reloads the saved record. Today's 100 is kept, so the added 1 is refused.
		LoadGems();
		gems.AddReward(1);
		Assert.Equal(100, gems.GetDisplayReward());
		SerialisedData cloud = Load("anna", "VME_OBJ_GEM_REWARD", false).data;
		Assert.Equal(100, cloud.GetInt("GemsToday"));
		Assert.Equal(GemRewardsHandler.TodaysDate(), cloud.GetString("LastModifiedDate"));
	}

	[Fact]
	public void AnOlderDayStartsAFreshCountAndAFailedLoadKeepsTheShownTotal()
	{
		SignIn("anna");
		GemRewardsHandler gems = GemRewardsHandler.Instance;
		// An en-GB short date (dd/MM/yyyy) one day before today.
		string yesterday = DateTime.Today.AddDays(-1).ToString("d", CultureInfo.GetCultureInfo("en-GB"));
		Save("anna", "VME_OBJ_GEM_REWARD", d => { d.Set("LastModifiedDate", yesterday); d.Set("GemsToday", 100); d.Set("UnclaimedGems", 150); });
		Engine.RunFrames(3);
		LoadGems();
		gems.AddReward(120);
		// The older date resets today's count to 0: 150 unclaimed + 100 (the 120 capped) = 250.
		Assert.Equal(250, gems.GetDisplayReward());
		// No date: a fresh day; no unclaimed field: none.
		Save("anna", "VME_OBJ_GEM_REWARD", d => d.Set("GemsToday", 100));
		Engine.RunFrames(3);
		LoadGems();
		// The record has GemsToday 100 but no date and no unclaimed field, so it counts as a fresh
		// day with nothing unclaimed.
		Assert.Equal(0, gems.GetDisplayReward());
		gems.AddReward(10);
		Assert.Equal(10, gems.GetDisplayReward());
		Settings.Network = false;
		LoadGems();
		// The failed offline load leaves the shown total of 10 unchanged.
		Assert.Equal(10, gems.GetDisplayReward());
	}
}
