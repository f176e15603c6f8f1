// Stands in for Spring.Social.Twitter (Spring.NET Social's Twitter client, OAuth 1.0a), which is
// not served: only the members the alert library calls. It keeps what it is told in a folder
// (TwitterServiceProvider.Folder, by default <temp>/twitter-stand-in): a request token comes with
// an authorize page (authorize-<token>.html) that shows its PIN; the PIN trades it for an access
// token of the local user's screen name; each status update is appended to statuses.txt.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Spring.Social.OAuth1
{
	public class OAuthToken
	{
		public OAuthToken(string value, string secret)
		{
			Value = value;
			Secret = secret;
		}

		public string Value { get; private set; }
		public string Secret { get; private set; }
	}

	public class AuthorizedRequestToken : OAuthToken
	{
		public AuthorizedRequestToken(OAuthToken requestToken, string verifier) : base(requestToken.Value, requestToken.Secret)
		{
			Verifier = verifier;
		}

		public string Verifier { get; private set; }
	}

	public interface IOAuth1Operations
	{
		OAuthToken FetchRequestToken(string callbackUrl, NameValueCollection additionalParameters);
		string BuildAuthorizeUrl(string requestToken, NameValueCollection parameters);
		OAuthToken ExchangeForAccessToken(AuthorizedRequestToken requestToken, NameValueCollection additionalParameters);
	}
}

namespace Spring.Social.Twitter.Api
{
	public class TwitterProfile
	{
		public string ScreenName { get; set; }
	}

	public interface IUserOperations
	{
		TwitterProfile GetUserProfile();
	}

	public interface ITimelineOperations
	{
		void UpdateStatus(string status);
	}

	public interface ITwitter
	{
		IUserOperations UserOperations { get; }
		ITimelineOperations TimelineOperations { get; }
	}
}

namespace Spring.Social.Twitter.Connect
{
	using Spring.Social.OAuth1;
	using Spring.Social.Twitter.Api;

	public class TwitterServiceProvider : IOAuth1Operations
	{
		public static string Folder = Path.Combine(Path.GetTempPath(), "twitter-stand-in");

		static readonly Random random = new Random();

		/// <summary>
		/// Key and secret are ignored here, while the library signs its OAuth requests to Twitter
		/// with them.
		/// </summary>
		public TwitterServiceProvider(string consumerKey, string consumerSecret)
		{
		}

		public IOAuth1Operations OAuthOperations
		{
			get { return this; }
		}

		/// <summary>
		/// Nothing is sent to Twitter: the token and a seven-digit PIN are made here, and the
		/// callback URL and parameters are ignored.
		/// </summary>
		public OAuthToken FetchRequestToken(string callbackUrl, NameValueCollection additionalParameters)
		{
			OAuthToken token = new OAuthToken(NewKey(), NewKey());
			string pin = random.Next(1000000, 10000000).ToString();
			Remember("request", token, pin);
			File.WriteAllText(AuthorizePage(token.Value), "<html><body><p>PIN: " + pin + "</p></body></html>");
			return token;
		}

		public string BuildAuthorizeUrl(string requestToken, NameValueCollection parameters)
		{
			// Gives a file URL of the local page and ignores the parameters, unlike the library,
			// which points at Twitter's authorize endpoint with the token.
			return new Uri(AuthorizePage(requestToken)).AbsoluteUri;
		}

		public OAuthToken ExchangeForAccessToken(AuthorizedRequestToken requestToken, NameValueCollection additionalParameters)
		{
			if (Lookup("request", requestToken) != requestToken.Verifier)
				throw new UnauthorizedAccessException("401 Unauthorized: the PIN does not match the request token.");
			OAuthToken token = new OAuthToken(NewKey(), NewKey());
			Remember("access", token, Environment.UserName);
			return token;
		}

		public ITwitter GetApi(string accessToken, string secret)
		{
			return new Twitter(new OAuthToken(accessToken, secret));
		}

		static string NewKey()
		{
			return Guid.NewGuid().ToString("N");
		}

		static string AuthorizePage(string requestToken)
		{
			return Path.Combine(Folder, "authorize-" + requestToken + ".html");
		}

		static void Remember(string kind, OAuthToken token, string detail)
		{
			Directory.CreateDirectory(Folder);
			File.AppendAllText(Path.Combine(Folder, "tokens.txt"), String.Join("\t", kind, token.Value, token.Secret, detail) + Environment.NewLine);
		}

		/// <summary>The detail kept with a token (PIN or screen name), or null when it was not issued here.</summary>
		internal static string Lookup(string kind, OAuthToken token)
		{
			string file = Path.Combine(Folder, "tokens.txt");
			if (!File.Exists(file))
				return null;
			return File.ReadAllLines(file).Select(line => line.Split('\t'))
				.Where(f => f.Length == 4 && f[0] == kind && f[1] == token.Value && f[2] == token.Secret)
				.Select(f => f[3]).FirstOrDefault();
		}

		class Twitter : ITwitter, IUserOperations, ITimelineOperations
		{
			readonly OAuthToken token;

			public Twitter(OAuthToken token)
			{
				this.token = token;
			}

			public IUserOperations UserOperations { get { return this; } }
			public ITimelineOperations TimelineOperations { get { return this; } }

			string ScreenName()
			{
				string name = Lookup("access", token);
				if (name == null)
					throw new UnauthorizedAccessException("401 Unauthorized: unknown access token.");
				return name;
			}

			public TwitterProfile GetUserProfile()
			{
				return new TwitterProfile { ScreenName = ScreenName() };
			}

			public void UpdateStatus(string status)
			{
				string line = String.Format("{0:yyyy-MM-dd HH:mm:ss}\t@{1}\t{2}", DateTime.Now, ScreenName(), status);
				File.AppendAllText(Path.Combine(Folder, "statuses.txt"), line + Environment.NewLine);
			}
		}
	}
}
