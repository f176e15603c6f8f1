using dorraNo.Console.Alert.Alerts;

namespace dorraNo.Console
{
	/// <summary>
	/// tweet-auth: shows the authorize URL, reads the PIN from the input and prints the account
	/// and the access token and secret for "alert tweet".
	/// </summary>
	static class TweetAuthCommand
	{
		internal static int Run(string[] args)
		{
			TweetAuth auth = new TweetAuth();
			Program.Out("Open " + auth.AuthenticationURL);
			Program.Out("PIN:");
			auth.Authenticate(System.Console.ReadLine());
			Program.Out("Account: " + auth.AccountName);
			Program.Out("Access token: " + auth.AccessToken);
			Program.Out("Access secret: " + auth.AccessSecret);
			return 0;
		}
	}
}
