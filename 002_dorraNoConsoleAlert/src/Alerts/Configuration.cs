/*
 * Holds plain settings classes for each alert kind, plus the interactive OAuth handshake for
 * Twitter. The email, page, SMS and tweet settings classes are fields with defaults behind
 * COM-visible properties. Their constructors are internal, so only this assembly creates them;
 * Email, for one, keeps a single static EmailConfig. TweetAuth is the one with behaviour. Reading
 * AuthenticationURL fetches a request token, and Authenticate trades it and the user's PIN for an
 * access token, which it copies into Tweet.Config. Only after that do AccountName, AccessToken and
 * AccessSecret work.
 */
using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.Alert.Alerts
{
    [Guid("D1C793C4-6ED1-4163-8D95-066E86BC7928")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IEmailConfig))]
    public class EmailConfig : IEmailConfig
    {
        /// <summary>
        /// Defaults to None, which Email.SendAlert rejects with a configuration error until SMTP is
        /// chosen.
        /// </summary>
        EmailMethod emailMethod = EmailMethod.None;
        string smtpFrom = string.Empty;
        string smtpServer = string.Empty;
        /// <summary>
        /// Port 25 is the standard SMTP port; a value of zero fails the port check in
        /// Email.SendSMTP.
        /// </summary>
        uint smtpPort = 25;
        bool smtpUseSsl = false;
        string smtpAuthUser = string.Empty;
        /// <summary>
        /// Email.SendSMTP passes this together with SmtpAuthUser as network credentials on every
        /// send, even when both are empty.
        /// </summary>
        string smtpAuthPassword = string.Empty;

        internal EmailConfig() { }

        public EmailMethod EmailMethod
        {
            get { return emailMethod; }
            set { emailMethod = value; }
        }

        public string SmtpFrom
        {
            get { return smtpFrom; }
            set { smtpFrom = value; }
        }

        public string SmtpServer
        {
            get { return smtpServer; }
            set { smtpServer = value; }
        }

        public uint SmtpPort
        {
            get { return smtpPort; }
            set { smtpPort = value; }
        }

        /// <summary>
        /// COM callers see the port as an int through IEmailConfig. The casts are unchecked by
        /// default, so setting -1 stores 4294967295, and a stored value above 2147483647 reads back
        /// negative.
        /// </summary>
        int IEmailConfig.SmtpPort
        {
            get { return (int) smtpPort; }
            set { smtpPort = (uint) value; }
        }

        public bool SmtpUseSsl
        {
            get { return smtpUseSsl; }
            set { smtpUseSsl = value; }
        }

        public string SmtpAuthUser
        {
            get { return smtpAuthUser; }
            set { smtpAuthUser = value; }
        }

        public string SmtpAuthPassword
        {
            get { return smtpAuthPassword; }
            set { smtpAuthPassword = value; }
        }
    }

    [Guid("7A3743BC-DFF9-4d34-A652-7D67ACC62C70")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPageConfig))]
    public class PageConfig : IPageConfig
    {       
        bool ftpPassive = false;
        string feedPageTemplate = string.Empty;
        string indexPageTemplate = string.Empty;

        internal PageConfig() { }

        public bool FtpPassive
        {
            get { return ftpPassive; }
            set { ftpPassive = value; }
        }

        public string FeedPageTemplate
        {
            get { return feedPageTemplate; }
            set { feedPageTemplate = value; }
        }

        public string IndexPageTemplate
        {
            get { return indexPageTemplate; }
            set { indexPageTemplate = value; }
        }
    }

    [Guid("59F7CD88-6EB4-4ee2-A1F9-8D3EA76F1056")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(ISmsConfig))]
    public class SmsConfig : ISmsConfig
    {
        /// <summary>
        /// None by default. The remaining fields form three groups: an application path with its
        /// parameters, and two user/password credential sets. Each is an empty string until set.
        /// </summary>
        SmsMethod smsMethod = SmsMethod.None;
        string applicationPath = string.Empty;
        string applicationParameters = string.Empty;

        string clickatellApiID = string.Empty;
        string clickatellUser = string.Empty;
        string clickatellPassword = string.Empty;

        string hermesUser = string.Empty;
        string hermesPassword = string.Empty;

        internal SmsConfig() { }

        public SmsMethod SmsMethod
        {
            get { return smsMethod; }
            set { smsMethod = value; }
        }

        public string ApplicationPath
        {
            get { return applicationPath; }
            set { applicationPath = value; }
        }

        public string ApplicationParameters
        {
            get { return applicationParameters; }
            set { applicationParameters = value; }
        }

        public string ClickatellApiID
        {
            get { return clickatellApiID; }
            set { clickatellApiID = value; }
        }

        public string ClickatellUser
        {
            get { return clickatellUser; }
            set { clickatellUser = value; }
        }

        public string ClickatellPassword
        {
            get { return clickatellPassword; }
            set { clickatellPassword = value; }
        }

        public string HermesUser
        {
            get { return hermesUser; }
            set { hermesUser = value; }
        }

        public string HermesPassword
        {
            get { return hermesPassword; }
            set { hermesPassword = value; }
        }
    }

    [Guid("FF99249E-C988-4d05-AFDF-65828AD92AE9")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(ITweetAuth))]
    public class TweetAuth : ITweetAuth
    {
        /// <summary>
        /// One provider serves the whole handshake, and both the pending request token and the
        /// final access token live on this instance. The same TweetAuth object must therefore be
        /// used from reading the URL through to Authenticate.
        /// </summary>
        Spring.Social.Twitter.Connect.TwitterServiceProvider serviceProvider;
        Spring.Social.OAuth1.OAuthToken pendingAuthToken,
                                        oauthAccessToken;

        public TweetAuth()
        {
            serviceProvider = new Spring.Social.Twitter.Connect.TwitterServiceProvider(
                "YOUR_TWITTER_CONSUMER_KEY",
                "YOUR_TWITTER_CONSUMER_SECRET");
        }

        public string AuthenticationURL
        {
            get
            {
                // Every read fetches a fresh request token and overwrites the pending one, so the
                // PIN given to Authenticate must come from the URL read last. The "oob" callback
                // asks the service to show the user a PIN instead of redirecting.
                pendingAuthToken = serviceProvider.OAuthOperations.FetchRequestToken("oob", null);
                return serviceProvider.OAuthOperations.BuildAuthorizeUrl(pendingAuthToken.Value, null);
            }
        }

        public void Authenticate(string pin)
        {
            // A null or empty PIN, or no pending token because AuthenticationURL was never read,
            // raises ArgumentException before any network call.
            if (String.IsNullOrEmpty(pin))
                throw new ArgumentException("The PIN can not be blank.", "pin");
            if (pendingAuthToken == null)
                throw new ArgumentException("The authentication URL has not yet been requested.");

            Spring.Social.OAuth1.AuthorizedRequestToken requestToken = new Spring.Social.OAuth1.AuthorizedRequestToken(pendingAuthToken, pin);
            // If the exchange throws, neither oauthAccessToken nor Tweet.Config is changed.
            oauthAccessToken = serviceProvider.OAuthOperations.ExchangeForAccessToken(requestToken, null);

            // The access pair is written into the static Tweet.Config as well as kept here, so it
            // outlives this TweetAuth object.
            Tweet.Config.AccessToken = oauthAccessToken.Value;
            Tweet.Config.AccessSecret = oauthAccessToken.Secret;
        }

        public string AccountName
        {
            get
            {
                // Each read makes a live API call for the screen name; before a successful
                // Authenticate it throws instead.
                if (oauthAccessToken == null)
                    throw new Exception("The access token details have not been set");
                Spring.Social.Twitter.Api.ITwitter twitter = serviceProvider.GetApi(
                    oauthAccessToken.Value, oauthAccessToken.Secret);
                return twitter.UserOperations.GetUserProfile().ScreenName;
            }
        }

        public string AccessToken
        {
            // This and AccessSecret throw until Authenticate has succeeded, rather than returning
            // null.
            get
            {
                if (oauthAccessToken == null)
                    throw new Exception("The access token details have not been set");
                return oauthAccessToken.Value;
            }
        }

        public string AccessSecret
        {
            get
            {
                if (oauthAccessToken == null)
                    throw new Exception("The access token details have not been set");
                return oauthAccessToken.Secret;
            }
        }
    }

    [Guid("C17479FC-64FA-4f7c-B2D0-0A531DEC0D31")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(ITweetConfig))]
    public class TweetConfig : ITweetConfig
    {
        /// <summary>
        /// Both stay empty strings until assigned.
        /// </summary>
        string accessToken = string.Empty;
        string accessSecret = string.Empty;

        internal TweetConfig() { }

        public string AccessToken
        {
            get { return accessToken; }
            set { accessToken = value; }
        }

        public string AccessSecret
        {
            get { return accessSecret; }
            set { accessSecret = value; }
        }
    }
}
