// Stands for the Kii SDK's KiiUser: accounts of the replacement service in KiiCloud.cs (a name with a
// password, or a social sign-in), their access tokens, linked social accounts and user-scope buckets.
using System;
using System.Collections.Generic;
using System.IO;
using JsonOrg;
using KiiCorp.Cloud.Storage.Connector;

namespace KiiCorp.Cloud.Storage
{
	public class KiiUser
	{
		static string accessToken;

		readonly string name;
		internal readonly Dictionary<string, object> socialTokens = new Dictionary<string, object>();

		internal KiiUser(string name)
		{
			this.name = name;
		}

		public static KiiUser CurrentUser { get; private set; }

		public static string AccessToken
		{
			get { return CurrentUser == null ? null : accessToken; }
		}

		public string Username
		{
			get { return name; }
		}

		/// <summary>Every account here has a name: anonymous (pseudo) users are not made by this replacement.</summary>
		public bool IsPseudoUser
		{
			get { return false; }
		}

		/// <summary>The provider accounts linked to this user: provider to the provider's user id.</summary>
		public Dictionary<Provider, string> LinkedSocialAccounts
		{
			get
			{
				Dictionary<Provider, string> linked = new Dictionary<Provider, string>();
				JsonObject record = KiiStore.ReadUser(name);
				if (record == null) return linked;
				JsonObject social = record.GetJsonObject("social");
				foreach (string key in social.Keys())
				{
					linked[(Provider)Enum.Parse(typeof(Provider), key)] = social.GetString(key);
				}
				return linked;
			}
		}

		/// <summary>What the provider handed over at a social sign-in ("oauth_token", "kii_new_user"); empty otherwise.</summary>
		public Dictionary<string, object> GetSocialAccessTokenDictionary()
		{
			return socialTokens;
		}

		/// <summary>Signs the user in with the token, or with a new one.</summary>
		internal static KiiUser SignIn(string name, string token = null)
		{
			accessToken = token ?? KiiStore.NewToken(name);
			CurrentUser = new KiiUser(name);
			return CurrentUser;
		}

		/// <summary>The first LogIn of a name creates the account; later ones need the same password.</summary>
		public static void LogIn(string username, string password, KiiUserCallback callback)
		{
			KiiStore.Later(() =>
			{
				if (!KiiStore.ValidName(username) || string.IsNullOrEmpty(password)) throw new ArgumentException("Invalid username or password");
				JsonObject record = KiiStore.ReadUser(username);
				if (record == null)
				{
					record = new JsonObject().Put("password", KiiStore.Hash(password)).Put("social", new JsonObject());
					KiiStore.WriteJson(KiiStore.UserFile(username), record);
				}
				else if (record.OptString("password", null) != KiiStore.Hash(password))
				{
					throw new UnauthorizedException("Wrong username or password");
				}
				return SignIn(username);
			}, (user, e) => { if (callback != null) callback(user, e); });
		}

		public static void LoginWithToken(string token, KiiUserCallback callback)
		{
			KiiStore.Later(() =>
			{
				string username = KiiStore.TokenUser(token);
				if (username == null) throw new UnauthorizedException("Unknown access token");
				return SignIn(username, token);
			}, (user, e) => { if (callback != null) callback(user, e); });
		}

		public static void LogOut()
		{
			CurrentUser = null;
			accessToken = null;
		}

		/// <summary>Deletes the account and its buckets at once (a blocking call).</summary>
		public void Delete()
		{
			KiiStore.CheckNetwork();
			string dir = Path.GetDirectoryName(KiiStore.UserFile(name));
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
			if (CurrentUser != null && CurrentUser.name == name) LogOut();
		}

		public KiiBucket Bucket(string bucketName)
		{
			return new KiiBucket(bucketName, name);
		}

		/// <summary>Links the provider account whose token is options["accessToken"] to this signed-in user.</summary>
		public void LinkWithSocialNetwork(Dictionary<string, string> options, Provider provider, KiiUserCallback callback)
		{
			KiiStore.Later(() =>
			{
				JsonObject record = SignedInRecord();
				JsonObject account = KiiSocialNetworkConnector.Account(provider);
				string token;
				if (options == null || !options.TryGetValue("accessToken", out token) || token != account.GetString("oauth_token"))
				{
					throw new UnauthorizedException("Invalid " + provider + " access token");
				}
				string owner = KiiStore.LinkedUser(provider.ToString(), account.GetString("id"));
				if (owner != null) throw new ForbiddenException("The " + provider + " account is already linked to " + owner);
				record.GetJsonObject("social").Put(provider.ToString(), account.GetString("id"));
				KiiStore.WriteJson(KiiStore.UserFile(name), record);
				return this;
			}, (user, e) => { if (callback != null) callback(user, e); });
		}

		public void UnLinkWithSocialNetwork(Provider provider, KiiUserCallback callback)
		{
			KiiStore.Later(() =>
			{
				JsonObject record = SignedInRecord();
				if (record.GetJsonObject("social").Remove(provider.ToString()) == null)
				{
					throw new CloudException("No " + provider + " account is linked to " + name);
				}
				KiiStore.WriteJson(KiiStore.UserFile(name), record);
				return this;
			}, (user, e) => { if (callback != null) callback(user, e); });
		}

		JsonObject SignedInRecord()
		{
			JsonObject record = KiiStore.ReadUser(name);
			if (record == null || CurrentUser == null || CurrentUser.name != name) throw new UnauthorizedException(name + " is not signed in");
			return record;
		}
	}
}
