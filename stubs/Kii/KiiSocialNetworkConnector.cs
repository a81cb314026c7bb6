// Stands for the Kii SDK's social sign-in (KiiCorp.Cloud.Storage.Connector): a plain stand-in where each
// provider has one user of its own, kept in the replacement service's folder with its OAuth token.
using System;
using JsonOrg;
using KiiCorp.Cloud.Storage;
using UnityEngine;

namespace KiiCorp.Cloud.Storage.Connector
{
	public enum Provider
	{
		FACEBOOK
	}

	public delegate void KiiSocialCallback(KiiUser user, Provider provider, Exception exception);

	public class KiiSocialNetworkConnector : MonoBehaviour
	{
		/// <summary>
		/// Signs in with the provider's user: as the Kii user linked to it, or as a new Kii user linked to it
		/// ("kii_new_user" true).
		/// </summary>
		public void LogIn(Provider provider, KiiSocialCallback callback)
		{
			KiiStore.Later(() =>
			{
				JsonObject account = Account(provider);
				string id = account.GetString("id");
				string name = KiiStore.LinkedUser(provider.ToString(), id);
				bool created = name == null;
				if (created)
				{
					name = provider.ToString().ToLowerInvariant() + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
					JsonObject record = new JsonObject().Put("password", null).Put("social", new JsonObject().Put(provider.ToString(), id));
					KiiStore.WriteJson(KiiStore.UserFile(name), record);
				}
				KiiUser user = KiiUser.SignIn(name);
				user.socialTokens["oauth_token"] = account.GetString("oauth_token");
				user.socialTokens["kii_new_user"] = created;
				return user;
			}, (user, e) => { if (callback != null) callback(user, provider, e); });
		}

		/// <summary>The provider's one user (id and OAuth token), made on first use.</summary>
		internal static JsonObject Account(Provider provider)
		{
			string path = System.IO.Path.Combine(KiiStore.Root, "social", provider + ".json");
			JsonObject account = KiiStore.ReadJson(path);
			if (account == null)
			{
				account = new JsonObject().Put("id", Guid.NewGuid().ToString("N")).Put("oauth_token", Guid.NewGuid().ToString("N"));
				KiiStore.WriteJson(path, account);
			}
			return account;
		}
	}
}
