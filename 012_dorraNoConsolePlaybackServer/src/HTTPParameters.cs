using System;
using System.Collections.Generic;

namespace dorraNo.Console.Playback.Server
{
	/// <summary>
	/// The parameters of an HTTP query string ("width=320&amp;height=240", a leading '?' allowed);
	/// names are matched ignoring case, a name without '=' has an empty value.
	/// </summary>
	internal class HTTPParameters
	{
		private Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public HTTPParameters(string query)
		{
			foreach (string pair in (query ?? String.Empty).TrimStart('?').Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] nameValue = pair.Split(new char[] { '=' }, 2);
				this.values[Uri.UnescapeDataString(nameValue[0])] = nameValue.Length > 1 ? Uri.UnescapeDataString(nameValue[1].Replace('+', ' ')) : String.Empty;
			}
		}

		public bool Exists(string name)
		{
			return this.values.ContainsKey(name);
		}

		/// <summary>
		/// The value of the parameter, or null when it is not given.
		/// </summary>
		public string Value(string name)
		{
			return this.Value(name, null);
		}

		public string Value(string name, string defaultValue)
		{
			string value;
			return this.values.TryGetValue(name, out value) ? value : defaultValue;
		}
	}
}
