/*
 * Tracks the signed-in Kii user and keeps a local copy of account and object data so the app can
 * keep working while offline. Sign-in can go through a password, a social provider or a saved
 * access token, and each success writes the username and token to a local "last" record through
 * SetOfflineAccount and marks the session online. Loads try the local cache first and then query a
 * Kii bucket; loads asked for while a token sign-in is in flight are queued and replayed by
 * LateUpdate once signingIn clears. Saves are written locally at once and then retried online each
 * LateUpdate while SaveOnline reports Saving or Error. KiiErrorHandler and ConnectionRefreshed
 * flip the online flags and raise the static events that tell listeners about lost, regained or
 * refused access.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using KiiCorp.Cloud.Storage;
using KiiCorp.Cloud.Storage.Connector;


using System.IO;

namespace DRANEVIK
{
	public class AccountManager : SingletonComponent<AccountManager>
	{
		/// <summary>
		/// Passed to a load's fail callback: NoResults when the bucket query succeeds with zero
		/// objects, NoConnection when the query reports an error or throws.
		/// </summary>
		public enum LoadFailureReason
		{
			NoConnection,
			NoResults
		}

		/// <summary>
		/// Field name every stored object is matched on; LoadObjectData and SocialLogin query with
		/// KiiClause.Equals on this key.
		/// </summary>
		public static string OBJ_NAME = "VME_OBJ_NAME";

		//Online
		//Buckets
		public static string USER_ENVIRONMENT = "VME_ENVIRONMENT";

		//Bucket holding data associated with the object on the server
		//Auto saved every change made to the object
		public static string OBJECT_DATA_BUCKET = "cache";

		private static bool bDebug = true;


		/// <summary>
		/// connectionLostEvent is raised by KiiErrorHandler on a non-authorisation cloud error
		/// while online; connectionRegainedEvent by ConnectionRefreshed on the offline-to-online
		/// transition; fatalErrorEvent by a failed token sign-in or a failed load that leaves the
		/// session offline.
		/// </summary>
		public static event System.Action connectionLostEvent;
		public static event System.Action connectionRegainedEvent;
		public static event System.Action fatalErrorEvent;
		
		/// <summary>
		/// Raised when the server refuses the session (Unauthorized or Forbidden) or a token
		/// sign-in fails for a reason other than the network.
		/// </summary>
		public static event System.Action kiiAuthenticationError;

		/// <summary>
		/// In-memory copy of the local "last" record; accessToken is only meaningful when
		/// hasAccessToken is true.
		/// </summary>
		class OfflineAccountData
		{
			public string username;
			public bool hasAccessToken;
			public string accessToken;
		}
		
		private AccountManager() {}

		/// <summary>
		/// Set by the first AutoLogin so the disk record is read once; Logout resets it so the next
		/// AutoLogin reads again.
		/// </summary>
		private bool inited = false;
		/// <summary>
		/// True once a saved token was read from disk; CurrentUsername then answers from the saved
		/// data even before the server confirms the token.
		/// </summary>
		private bool offlineAvailable = false;
		/// <summary>
		/// onlineAvailable means a sign-in succeeded and has not since been refused;
		/// currentlyOnline means the last server call got through.
		/// </summary>
		private bool onlineAvailable = false;
		private bool currentlyOnline = false;
		/// <summary>
		/// True only while a token sign-in started by RefreshLogin is in flight; LoadObjectData
		/// queues requests while it is set and the session is not online.
		/// </summary>
		private bool signingIn = false;
		/// <summary>
		/// Blocks further RefreshLogin attempts; only a later successful sign-in clears it, through
		/// SetOfflineAccount.
		/// </summary>
		private bool authenticationError = false;

		/// <summary>
		/// When true, LoadObjectData returns disk data if present and skips the server.
		/// </summary>
		private bool useOfflineCache = true;


		private OfflineAccountData offlineAccountData = null;

		/// <summary>
		/// Prefers the saved offline username, so a name is available straight after AutoLogin;
		/// otherwise falls back to the Kii current user, or null when none is signed in.
		/// </summary>
		public string CurrentUsername
		{
			get
			{
				if (offlineAvailable)
				{
					return offlineAccountData.username;
				}
				else
				{		
					KiiUser user = KiiUser.CurrentUser;
					if (user != null)
					{
						return user.Username;
					}
					return null;
				}
			}
		}

		public bool CurrentlyOnline
		{
			get { return currentlyOnline; }
		}

		public bool OnlineAvailable
		{
			get { return onlineAvailable; }
		}

		/// <summary>
		/// Set by every successful sign-in; SocialIntegration links the provider account to this
		/// user.
		/// </summary>
		KiiUser realUser;
		/// <summary>
		/// Non-null while a social flow is running; both social methods return at once when it is
		/// set, so only one flow runs at a time.
		/// </summary>
		KiiSocialNetworkConnector connector;

		/// <summary>
		/// The first call reads the disk record and, if it holds a token, starts a token sign-in in
		/// the background; the saved username is returned before the server answers, or null when
		/// no token was saved.
		/// </summary>
		public string AutoLogin()
		{
			if (!inited)
			{
				inited = true;
				OfflineSignIn();
			}

			if (offlineAvailable) return offlineAccountData.username;
			return null;
		}
		/// <summary>
		/// A pseudo user that is current is deleted before the password sign-in; on success the new
		/// token is written to disk through SetOfflineAccount.
		/// </summary>
		public void LogIn(string username, string password, System.Action successCB, System.Action failCB)
		{
			if (IsPseudoUser())
			{
				KiiUser.CurrentUser.Delete();
			}
			KiiUser.LogIn(username, password, (KiiUser user, Exception e) => 
				{		
					if (e == null)
					{
						this.realUser = user;

						Debug.Log(user.LinkedSocialAccounts.Count);
						if (bDebug) Debug.Log("Login completed");
						SetOfflineAccount(username, KiiUser.AccessToken);
						if (successCB != null) successCB();
					}
					else
					{
						Debug.LogError("Login failed: " + e.ToString());       
						if (failCB != null) failCB();
					}
				});
		}
		
		/// <summary>
		/// successCB receives true when the account should be treated as new; failCB runs on a
		/// provider error or on any exception thrown while handling the result.
		/// </summary>
		public void SocialLogin(Provider _provider, System.Action<bool> successCB, System.Action failCB)
		{
			if (connector != null)
			{
				return;
			}

			connector = gameObject.GetComponent<KiiSocialNetworkConnector>();

			if (connector == null)
			{
				connector = gameObject.AddComponent<KiiSocialNetworkConnector>();
			}

			try
			{
				connector.LogIn(_provider, (KiiUser user, Provider provider, Exception exception) =>
				{
					UIManager.Instance.Busy = true;
					try
					{
						if (exception != null)
						{
							Debug.Log("Login failed:" + exception);       
							if (failCB != null) failCB();
						}
						else
						{               
							if (KiiUser.CurrentUser != user)
							{
								Debug.LogError("Current user is different");
							}
														Debug.Log("successerino");
							// Starts as true; only a "False" string or a false bool under
							// kii_new_user clears it, while other strings keep it true and log an
							// error, and a missing key leaves it true.
							bool newUser = true;
							foreach (var each in user.GetSocialAccessTokenDictionary())
							{
								Debug.Log(each.Key + ": " + each.Value.GetType());
								if (each.Key == "kii_new_user")
								{
									
									if (each.Value is string)
									{
										if ((string)each.Value == "False")
										{
											newUser = false;
										}
										else if ((string)each.Value != "True")
										{											
											Debug.LogError("True or false token is set to " + each.Value + " " + each.Value.GetType());
										}
									}
									else if (each.Value is bool)
									{
										newUser = (bool)each.Value;
									}
									else
									{										
										Debug.LogError("kii_new_user is neither string nor bool, tis " + each.Value.GetType());
									}		
									Debug.Log("New user set to " + newUser);
								}
							}

							Debug.Log("social account username: " + user.Username);
							this.realUser = user;
							SetOfflineAccount(user.Username, KiiUser.AccessToken);
							if (newUser)
							{
								Debug.Log("This is a completely new user");
								if (successCB != null) successCB(newUser);
							}
							else
							{
								Debug.Log("Appears to be existing user, querying");
								// Even an existing social account counts as new (successCB(true))
								// when it has no profile object or the query fails.
								KiiBucket standardBucket = user.Bucket("VME_Profile");
								
								// Looks up the profile object by name in the signed-in user's
								// profile bucket; its presence decides whether an existing social
								// account is reported as new.
								KiiQuery query = new KiiQuery(KiiClause.Equals(AccountManager.OBJ_NAME, "VME_OBJ_PROFILE_DATA"));
								
								standardBucket.Query(query, (KiiQueryResult<KiiObject> result, Exception queryException) => 
					                {
										//If there is a query exception then there must be no profile object
						                if (queryException == null)
						                {
											if (result.Count == 0)
											{
												Debug.Log("This is an uninitialised account");
												if (successCB != null) successCB(true);											
											}
											else
											{
												Debug.Log("This is an existing account");

												if (successCB != null) successCB(newUser);
							                }	

						                }
						                else
						                {
											Debug.Log("This is an uninitialised account");
											if (successCB != null) successCB(true);				
						                }										
									});
							}
						}
					}
					catch (System.Exception e)
					{
						Debug.LogError(e);
						if (failCB != null) failCB();
					}
					// Cleared once the outer callback finishes, on success or failure, which lets
					// the next social call proceed even if the profile query is still pending.
					connector = null;					
				});
			}
			catch (System.Exception e)
			{
				connector = null;
				Debug.LogError(e);
				if (failCB != null) failCB();
			}
		}

		/// <summary>
		/// Links a provider to the account already signed in; with no current user it returns
		/// without calling either callback. The provider sign-in switches the session to the social
		/// account, its oauth_token is captured, that account is unlinked, the original session is
		/// restored from oldToken, and only then is the captured token linked to realUser.
		/// </summary>
		public void SocialIntegration(Provider _provider, System.Action successCB = null, System.Action failCB = null)
		{
			if (connector != null)
			{
				return;
			}

			if (KiiUser.CurrentUser == null)
			{
				return;
			}

			// Must be captured before the provider sign-in, which replaces the current session and
			// its token.
			string oldToken = KiiUser.AccessToken;
			
			connector = gameObject.GetComponent<KiiSocialNetworkConnector>();
			
			if (connector == null)
			{
				connector = gameObject.AddComponent<KiiSocialNetworkConnector>();
			}

			// Filled from the "oauth_token" entry of the social account; if that entry is missing
			// it stays null and the link is attempted with a null token.
			string accessToken = null;

			try
			{
				connector.LogIn(_provider, (KiiUser user, Provider provider, Exception exception) =>
				                {
					try
					{
						if (exception != null)
						{
							Debug.Log("Login failed:" + exception);       
							if (failCB != null) failCB();
						}
						else
						{               
							if (KiiUser.CurrentUser != user)
							{
								Debug.LogError("Current user is different");
							}
                        
							

							Debug.Log("successerino");

							foreach(KeyValuePair<string, object> each in user.GetSocialAccessTokenDictionary())
							{
								Debug.Log(each.Key);
								if (each.Key == "oauth_token")
								{
									accessToken = each.Value as string;
								}
							}

							// Frees the provider from the social account so the same provider
							// identity can be linked to realUser.
							user.UnLinkWithSocialNetwork(provider, (KiiUser user2, Exception e1) =>
			                                             {
								//Second user
								KiiUser.LoginWithToken(oldToken, (KiiUser user3, Exception e2) =>
								{
									// A failed unlink or sign-in back ends the link here.
									if (e1 != null || e2 != null)
									{
										Debug.Log("Exception: " + (e1 ?? e2));
										if (failCB != null) failCB();
										return;
									}
									Dictionary<string, string> dic= new Dictionary<string, string>();
									dic.Add("accessToken", accessToken);


									// realUser is set by every sign-in: LogIn with a password, a token
									// sign-in (RefreshLogin) or SocialLogin.
									realUser.LinkWithSocialNetwork(dic, provider, (KiiUser user4, Exception e3) =>
									                               {
																		if (e3 != null)
																		{
																			Debug.Log("Exception: " + e3.Message + " " + e3.ToString());
																			if (failCB != null) failCB();
																		}
																		else
																		{
																			Debug.Log("Integrate success");
																			if (successCB != null) successCB();
																		}
									});
								});
			                                             }
							);                
						}
					}
					catch (System.Exception e)
					{
						// Exceptions thrown while handling the provider result are only logged on
						// this path; failCB is not called.
						Debug.LogError(e);
					}
					connector = null;	
				});
			}
			catch (System.Exception e)
			{
				connector = null;
				if (failCB != null) failCB();
				Debug.LogError(e);
			}
		}
		/// <summary>
		/// Clears every session flag and the saved account, then deletes the local "last" record so
		/// the next AutoLogin finds no saved token.
		/// </summary>
		public void Logout()
		{
			KiiUser.LogOut();
			inited = false;
			offlineAvailable = false;
			onlineAvailable = false;
			currentlyOnline = false;
			signingIn = false;
			authenticationError = false;
			offlineAccountData = null;

			try
			{
				//Delete offline cache reference
				File.Delete(OfflineSerialisedData.GetFilename(null, AccountManager.OBJECT_DATA_BUCKET, "last"));
			}
			catch (System.Exception e)
			{
				Debug.LogError("Failed to delete user cache" + e.ToString());
			}
		}

		/// <summary>
		/// Returns true only when a token sign-in was started; it returns false when already
		/// online, when a sign-in is already running, or when there is no saved token or a previous
		/// authentication error. On success the disk record is rewritten and the connection marked
		/// refreshed before successCB runs.
		/// </summary>
		public bool RefreshLogin(System.Action successCB = null, System.Action failCB = null)
		{
			if (!onlineAvailable)
			{
				if (!signingIn)
				{
					if (authenticationError || offlineAccountData == null || !offlineAccountData.hasAccessToken)
					{
						Debug.LogError("Cant try to relog, details were wrong");
						//No login info
					}
					else
					{					
						signingIn = true;
						KiiUser.LoginWithToken(offlineAccountData.accessToken, (KiiUser user, Exception e) => 
						{		
							if (e == null)
							{
								signingIn = false;
								this.realUser = user;
								if (bDebug) Debug.Log("Logged in with token");
								SetOfflineAccount(offlineAccountData.username, offlineAccountData.accessToken);
								ConnectionRefreshed();
								if (successCB != null) successCB();
							}
							else
							{
								signingIn = false;
								Debug.LogError("Login with token failed : " + e.ToString() + " "  + e.GetType());
								KiiErrorHandler(e);

								// Network failures leave authenticationError false so a later call
								// may retry; any other failure blocks retries and raises the
								// authentication event.
								if (!(e is NetworkException))
								{
									authenticationError = true;
									if (kiiAuthenticationError != null) kiiAuthenticationError();
								}
			
								// Fatal when there is no offline account to fall back on or when
								// loads were queued waiting on this sign-in; the queued loads are
								// then discarded, so their callbacks never run.
								if (!offlineAvailable || (delayedLoads != null && delayedLoads.Count != 0))
								{
									Debug.LogError("No offline or online available");
									if (fatalErrorEvent != null) fatalErrorEvent();
								}

								//If we still dont have data then we need to display an error.
								delayedLoads = null;
								if (failCB != null) failCB();
							}
						});
						return true;
					}
				}
				else
				{
					Debug.LogError("Cant try to relog, already trying");
				}
			}
			return false;
		}


		/// <summary>
		/// Logs an error when set to its current value; callers switch it off and back on around a
		/// single load or save, and since LoadObjectData reads it once at the start, the change
		/// affects only that call.
		/// </summary>
		public void UseOfflineCache(bool _value)
		{
			if (useOfflineCache == _value)
			{
				Debug.LogError("State mismatch: " + _value);
			}
			useOfflineCache = _value;
		}


		/// <summary>
		/// Writes username, hasAccessToken and the token, when present, to the "last" record under
		/// the cache bucket with a null user, then marks the session online and clears any
		/// authentication error. A null token saves hasAccessToken false, so OfflineSignIn will not
		/// restore that account.
		/// </summary>
		private void SetOfflineAccount(string username, string accessToken)
		{
			offlineAccountData = new OfflineAccountData();
			offlineAccountData.username = username;
			if (accessToken == null)
			{
				offlineAccountData.hasAccessToken = false;
			}
			else
			{
				offlineAccountData.hasAccessToken = true;
				offlineAccountData.accessToken = accessToken;
			}


			OfflineSerialisedData data = new OfflineSerialisedData(null, AccountManager.OBJECT_DATA_BUCKET, "last");

			data.Set("username", offlineAccountData.username);
			data.Set("hasAccessToken", offlineAccountData.hasAccessToken);


			if (offlineAccountData.hasAccessToken)
			{
				data.Set("accessToken", offlineAccountData.accessToken);
			}

			data.SaveOffline();
			onlineAvailable = true;
			currentlyOnline = true;
			authenticationError = false;
		}

		
		/// <summary>
		/// False when no user is signed in.
		/// </summary>
		private bool IsPseudoUser()
		{
			if (KiiUser.CurrentUser != null)
			{
				return KiiUser.CurrentUser.IsPseudoUser;
			}
			return false;
		}
		
		/// <summary>
		/// Unauthorized or Forbidden ends the session and raises the authentication event; any
		/// other cloud error raises connectionLostEvent only if the session was online, so one
		/// outage raises it once; non-cloud exceptions are just logged.
		/// </summary>
		public void KiiErrorHandler(System.Exception e)
		{
			Debug.LogError("Kii error: " + e.Message);

			if (e is CloudException)
			{
				CloudException ex = e as CloudException;

				if (ex is  UnauthorizedException || ex is ForbiddenException)
				{
					onlineAvailable = false;
					currentlyOnline = false;
					authenticationError = true;

					if (kiiAuthenticationError != null) kiiAuthenticationError();
					Debug.LogError("Login lost");
				}
				//Any other type of CloudException means no connection available
				else if (currentlyOnline)
				{
					currentlyOnline = false;
					if (connectionLostEvent != null) connectionLostEvent();
					Debug.LogError("Connection lost");
				}
			}
			else
			{
				Debug.LogError("Unrecognised error " + e.Message);
			}
		}

		/// <summary>
		/// Raises connectionRegainedEvent only on the transition from offline to online; if no
		/// sign-in has succeeded it just logs.
		/// </summary>
		public void ConnectionRefreshed()
		{
			if (!onlineAvailable)
			{
				Debug.LogError("Logic error");
			}
			else if (!currentlyOnline) 
			{
				currentlyOnline = true;
				if (connectionRegainedEvent != null) connectionRegainedEvent();
			}

		}
		/// <summary>
		/// Try to log in with local values
		/// </summary>
		private bool OfflineSignIn()
		{
			// Succeeds only when the disk record holds a token, in which case offlineAvailable is
			// set and a token sign-in is started; a missing or unreadable record throws inside the
			// try, is logged and gives false.
			OfflineAccountData data = new OfflineAccountData();

			OfflineSerialisedData d = new OfflineSerialisedData(null, AccountManager.OBJECT_DATA_BUCKET, "last");

			try
			{
				d.Load();
				data.username = d.GetString("username");
				data.hasAccessToken = d.GetBoolean("hasAccessToken");

				if (data.hasAccessToken)
				{
					data.accessToken = d.GetString("accessToken");
					//LoginWithToken if online else store the username
					//Mark this as a detour until login is refreshed
					if (IsPseudoUser())
					{
						Debug.LogError("How did this happen?");
					}

					offlineAvailable = true;
					offlineAccountData = data;

					RefreshLogin(null, null);

					return true;
				}
				else
				{
					data.accessToken = null;
					Debug.LogError("No access token saved");
				}


			}
			catch (System.Exception e)
			{
				Debug.LogError("Offline cache not found: " + e.ToString());
			}

			return false;
		}		

		/// <summary>
		/// A null or empty user name gives the app-scope bucket; a user bucket needs
		/// onlineAvailable and is returned only for the current user's own name. Any other name, or
		/// an exception (which goes through KiiErrorHandler), gives null.
		/// </summary>
		public KiiBucket getBucket(string userName, string bucketName)
		{
			try
			{
				if (userName == null || userName == string.Empty)
				{
					KiiBucket _bucket = Kii.Bucket(bucketName);
					
					_bucket.Acl(BucketAction.CREATE_OBJECTS_IN_BUCKET);
					return _bucket;
				}
				
				if (!onlineAvailable)
				{
					return null;
				}
				
				if (userName == KiiUser.CurrentUser.Username)
				{
					KiiUser current = KiiUser.CurrentUser;
					return current.Bucket(bucketName);
				}




			}
			catch (System.Exception e)
			{
				Debug.LogError("Get bucket error: " + e.Message);
				KiiErrorHandler(e);
			}

			Debug.LogError("Could not find user: " + userName);
			return null;
		}


		/// <summary>
		/// Holds the arguments of a LoadObjectData call made during a token sign-in so LateUpdate
		/// can replay it unchanged.
		/// </summary>
		struct DelayedLoad
		{
			public DelayedLoad(string _userName, string _bucketName, string _dataName, System.Action<SerialisedData> _loadCB, System.Action<LoadFailureReason> _failLoadCB)
			{
				this.userName = _userName;
				this.bucketName = _bucketName;
				this.dataName = _dataName;
				this.loadCB = _loadCB;
				this.failLoadCB = _failLoadCB;
			}

			public string userName;
			public string bucketName;
			public string dataName;
			public System.Action<SerialisedData> loadCB;
			public System.Action<LoadFailureReason> failLoadCB;
		}

		/// <summary>
		/// Null when no loads are waiting.
		/// </summary>
		List<DelayedLoad> delayedLoads = null;

		/// <summary>
		/// Adapter for callers that do not need the failure reason; the reason is dropped.
		/// </summary>
		public void LoadObjectData(string userName, string bucketName, string dataName, System.Action<SerialisedData> loadCB, System.Action failLoadCB)
		{
			LoadObjectData(userName, bucketName, dataName, loadCB, (LoadFailureReason reason) => 
			               {
				if (failLoadCB != null) failLoadCB();
			});
		}

		/// <summary>
		/// With the cache on, a successful disk load goes straight to loadCB and the server is not
		/// asked. Otherwise the load is queued if a token sign-in is running and the session is
		/// offline, or the bucket is queried at once.
		/// </summary>
		public void LoadObjectData(string userName, string bucketName, string dataName, System.Action<SerialisedData> loadCB, System.Action<LoadFailureReason> failLoadCB)
		{
			bool ret = false;

			//If connection is available then load from there
			bool offlineFallback = false;
			if (useOfflineCache)
			{
				try 
				{
					OfflineSerialisedData data = new OfflineSerialisedData(userName, bucketName, dataName);
					data.Load();
					ret = true;
					if (loadCB != null) loadCB(data);
					
				}
				catch (System.Exception e)
				{
					offlineFallback = true;
				}
			}
			else
			{
				offlineFallback = true;
			}

			if (offlineFallback)
			{
				//Online only

				//We keep all loads until we are online
				if (!currentlyOnline && signingIn)
				{
					Debug.LogError("Waiting on sign in " + bucketName + " : " + dataName);
					if (delayedLoads == null)
					{
						delayedLoads = new List<DelayedLoad>();
					}
					DelayedLoad dl = new DelayedLoad(userName, bucketName, dataName, loadCB, failLoadCB);
					delayedLoads.Add(dl);
				}
				else
				{
					try
					{				
						bool success = true;
						// Returns null when offline or for another user's name; Query on null then
						// throws, which the catch below reports as NoConnection.
						KiiBucket bucket = getBucket(userName, bucketName);
						
						KiiQuery query = null;


						//Querying for results named dataName within bucket
						if (dataName == null)
						{
							// A null dataName matches every object in the bucket.
							query = new KiiQuery();
						}
						else
						{
							query = new KiiQuery(KiiClause.Equals(AccountManager.OBJ_NAME, dataName));
						}
						
						bucket.Query(query, (KiiQueryResult<KiiObject> result, Exception queryException) => 
						             {
							if (queryException == null)
							{
								ConnectionRefreshed();

								//Serialase the returned objects
								OfflineSerialisedData offlineData = new OfflineSerialisedData(userName, bucketName, dataName);
								KiiSerialisedData data = null;
								foreach(KiiObject each in result)
								{
									data = new KiiSerialisedData(each, userName, bucketName, dataName);
									offlineData.Append(each);
								}

								offlineData.SaveOffline();
								if (loadCB != null && data != null) loadCB(data);
								if (result.Count == 0)
								{
									Debug.LogError("No Objects Found - Bucket: " + bucketName + ", Object Name: " + dataName);
									success = false;

									if (failLoadCB != null) failLoadCB(LoadFailureReason.NoResults);
								}
								else
								{
									ret = true;
								}
							}
							else
							{
								//Kii object probably doesnt exist if there is an error, start up default
								Debug.LogError("Error querying bucket: " + queryException.ToString());
								KiiErrorHandler(queryException);

								//Reset app

								if (failLoadCB != null) failLoadCB(LoadFailureReason.NoConnection);

								// Fatal only when the error handler has left the session offline.
								if (!currentlyOnline && fatalErrorEvent != null) fatalErrorEvent();
							}
						});
					}
					catch (System.Exception e)
					{
						Debug.LogError("Error loading object: " + e.Message);
						KiiErrorHandler(e);
		
						if (failLoadCB != null) failLoadCB(LoadFailureReason.NoConnection);
		
						if (!currentlyOnline && fatalErrorEvent != null) fatalErrorEvent();
					}
				}
			}
		}

		/// <summary>
		/// DANGEROUS - bassically a fork that avoids all logic checks and returns what is available on disk
		/// </summary>
		/// <returns>The load only.</returns>
		public SerialisedData OfflineLoadOnly(string userName, string bucketName, string dataName)
		{
			try 
			{
				OfflineSerialisedData data = new OfflineSerialisedData(userName, bucketName, dataName);
				data.Load();
				return data;
				
			}
			catch (System.Exception e)
			{
				return null;
			}
		}

		/// <summary>
		/// Records written locally but not yet confirmed online; LateUpdate drains it.
		/// </summary>
		List<SerialisedData> delayedSaves = null;

		/// <summary>
		/// Writes locally, queues the record for the online save and calls saveEvent at once,
		/// before any server write; always returns true.
		/// </summary>
		public bool SaveObject(SerialisedData obj, System.Action saveEvent)
		{
			if (delayedSaves == null)
			{
				delayedSaves = new List<SerialisedData>();
			}

			obj.SaveOffline();
			delayedSaves.Add(obj);
			if (saveEvent != null) saveEvent();

			return true;
		}
		/// <summary>
		/// Queued loads are replayed once the sign-in finishes, swapping the list to null first so
		/// loads re-queued during the replay go into a fresh list. Online saves run only when
		/// onlineAvailable: each queued record's SaveOnline is called once per frame, records in
		/// Saving or Error stay queued, and Idle or any other state drops them.
		/// </summary>
		void LateUpdate()
		{
			if (delayedLoads != null)
			{
				if (!signingIn)
				{
					List<DelayedLoad> list = delayedLoads;
					delayedLoads = null;
					foreach(DelayedLoad each in list)
					{
						LoadObjectData(each.userName, each.bucketName, each.dataName, each.loadCB, each.failLoadCB);
					}
				}
			}

			if (!onlineAvailable)
			{
				return;
			}

			if (onlineAvailable && delayedSaves != null)
			{
				bool kiiError = false;
				List<SerialisedData> newSaves = new List<SerialisedData>();
				foreach(SerialisedData each in delayedSaves)
				{
					switch (each.SaveOnline())
					{
						case SerialisedData.State.Idle:
							Debug.LogError("Logic error");
							break;
						case SerialisedData.State.Saving:
							newSaves.Add(each);
							break;
						case SerialisedData.State.Error:
							kiiError = true;
							newSaves.Add(each);
							break;
					}
				}
				delayedSaves = newSaves;

				if (kiiError) 
				{
					Debug.LogError("Kii error caught");
				}
			}
		}


		/// <summary>
		/// Builds an offline record for the named object, lets serialiseFunction fill it, saves it
		/// to disk, queues it for LateUpdate's online save and calls saveEvent straight after the
		/// local write; always returns true.
		/// </summary>
		public bool SaveObjectData(string userName, string bucketName, string dataName, System.Action<SerialisedData> serialiseFunction, System.Action saveEvent)
		{
			Debug.Log("Doing an async save of " + dataName);
			if (delayedSaves == null)
			{
				delayedSaves = new List<SerialisedData>();
			}
			//Offline
			OfflineSerialisedData offlineData = new OfflineSerialisedData(userName, bucketName, dataName);

			

			if (serialiseFunction != null) serialiseFunction(offlineData);

			offlineData.SaveOffline();

			delayedSaves.Add(offlineData);


			if (saveEvent != null) saveEvent();


			return true;
		}
	}
}
