/*
 * Helpers that complete a bare URL string with a scheme and trailing slash, and build network
 * credentials from a URI's user-info.
 */
using System;
using System.Net;

namespace dorraNo.iDomain
{
	static class Common
	{			
		internal static string NormaliseURL(string url)
		{
			if (!url.Contains("://")) url = "http://" + url;
			if (url.Substring(url.Length - 1, 1) != "/") url += "/";
			return url;                
		}
		
		internal static ICredentials URLCredentials(Uri url)
		{
			if (String.IsNullOrEmpty(url.UserInfo)) return null;
			string[] userDetails = url.UserInfo.Split(':');
			return new NetworkCredential(userDetails[0], (userDetails.Length > 1) ? userDetails[1] : String.Empty);
		}
	}
}
