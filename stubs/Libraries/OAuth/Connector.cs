// Stands in for Alvario.OAuth's Connector (OAuth sign-in at the web portal); there is no portal: a sign-in with a
// user name and password (and, to register, an e-mail address) succeeds at once, and the access token is derived
// from the user name, the secret from user name and password.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Alvario.OAuth
{
	/// <summary>
	/// Signs in or registers at the portal and then holds the access token.
	/// </summary>
	public class Connector
	{
		private readonly string consumerKey;
		private AccessTokenResponse accessToken;

		public Connector(string consumerKey, string consumerSecret, MonoBehaviour coroutineHost, string host)
		{
			this.consumerKey = consumerKey;
		}

		/// <summary>Signs in; callback gets (true, "") or (false, the reason).</summary>
		public void OAuthLogin(string username, string password, Action<bool, string> callback)
		{
			string error = CheckCredentials(username, password);
			if (error == null)
				SignIn(username, password);
			callback(error == null, error ?? string.Empty);
		}

		/// <summary>Registers and signs in; callback gets (true, "") or (false, the reason).</summary>
		public void OAuthRegister(string username, string password, string email, Action<bool, string> callback)
		{
			string error = CheckCredentials(username, password);
			if (error == null && (string.IsNullOrEmpty(email) || !email.Contains("@")))
				error = "A valid e-mail address is required.";
			if (error == null)
				SignIn(username, password);
			callback(error == null, error ?? string.Empty);
		}

		/// <summary>The access token of the last sign-in; null before any.</summary>
		public AccessTokenResponse getAccessTokenResponse()
		{
			return accessToken;
		}

		private static string CheckCredentials(string username, string password)
		{
			if (string.IsNullOrEmpty(username))
				return "A user name is required.";
			if (string.IsNullOrEmpty(password))
				return "A password is required.";
			return null;
		}

		private void SignIn(string username, string password)
		{
			accessToken = new AccessTokenResponse(Hash(consumerKey + "\n" + username), Hash(consumerKey + "\n" + username + "\n" + password));
		}

		private static string Hash(string text)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
		}
	}
}
