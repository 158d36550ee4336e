// Stands in for Alvario.OAuth's AccessTokenResponse (the access token a portal sign-in yields).
namespace Alvario.OAuth
{
	/// <summary>
	/// An OAuth access token and its secret.
	/// </summary>
	public class AccessTokenResponse
	{
		private readonly string token;
		private readonly string tokenSecret;

		internal AccessTokenResponse(string token, string tokenSecret)
		{
			this.token = token;
			this.tokenSecret = tokenSecret;
		}

		public string Token
		{
			get { return token; }
		}

		public string TokenSecret
		{
			get { return tokenSecret; }
		}
	}
}
