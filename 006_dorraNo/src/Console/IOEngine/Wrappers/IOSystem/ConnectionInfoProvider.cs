/*
 * Describes the four IOSystem driver connection types the console can offer. Each is a
 * ConnectionInfo bound to SystemWrapper, and its parameters are the ones SystemWrapper's
 * constructor and ConnectDriver later read back by name. Every descriptor starts with a ProgID
 * naming the driver class, marked Required and System. That is followed by a location parameter,
 * Username, and a Password marked Sensitive. An iterator builds the list lazily, so each
 * enumeration creates new descriptor objects.
 */
using System.Collections;
using System.Collections.Generic;

namespace dorraNo.Console.IOEngine.Wrappers.IOSystem {

	/// <summary>
	/// Implementation of <see cref="IConnectionInfoProvider"/> for the IOSystem
	/// connection type.
	/// </summary>
	public class ConnectionInfoProvider : IConnectionInfoProvider {

		/// <summary>
		/// Enumerates the available connection types.
		/// </summary>
		public IEnumerator<ConnectionInfo> GetEnumerator() {
			// One variable is reused, but each assignment creates a new ConnectionInfo after the
			// previous one has been yielded, so items already handed out are not changed.
			ConnectionInfo info;

			// Sphinx driver
			info = new ConnectionInfo("sphinx", "Sphinx access control", "Access Control system", typeof(SystemWrapper));
			info.Parameters.Add(new ParameterInfo("ProgID", ValueType.String, "dorraNo.IO.Sphinx.Sphinx", ParameterInfoFlags.Required | ParameterInfoFlags.System));
			// Sphinx takes a ConnectionString instead of an Address, and SystemWrapper's
			// constructor rejects a sphinx connection whose parameters lack this key.
			info.Parameters.Add(new ParameterInfo("ConnectionString", ValueType.String, string.Empty));
			info.Parameters.Add(new ParameterInfo("Username", ValueType.String, string.Empty));
			info.Parameters.Add(new ParameterInfo("Password", ValueType.String, string.Empty, ParameterInfoFlags.Sensitive));
			yield return info;

			// Net2 driver
			info = new ConnectionInfo("net2", "Paxton Net2 access control", "Access Control system", typeof(SystemWrapper));
			info.Parameters.Add(new ParameterInfo("ProgID", ValueType.String, "dorraNo.IO.Net2.Net2", ParameterInfoFlags.Required | ParameterInfoFlags.System));
			// Only Net2 gets a non-empty default address. For the other Address-based drivers, an
			// empty Address makes ConnectDriver throw when the driver reports the Connect
			// capability.
			info.Parameters.Add(new ParameterInfo("Address", ValueType.String, "localhost"));
			info.Parameters.Add(new ParameterInfo("Username", ValueType.String, string.Empty));
			info.Parameters.Add(new ParameterInfo("Password", ValueType.String, string.Empty, ParameterInfoFlags.Sensitive));
			yield return info;

			// Genesis driver
			info = new ConnectionInfo("genesis", "Genesis PIR", "IP camera/video server I/O", typeof(SystemWrapper));
			info.Parameters.Add(new ParameterInfo("ProgID", ValueType.String, "dorraNo.IO.Genesis.GenesisSystem", ParameterInfoFlags.Required | ParameterInfoFlags.System));
			info.Parameters.Add(new ParameterInfo("Address", ValueType.String, string.Empty));
			info.Parameters.Add(new ParameterInfo("Username", ValueType.String, string.Empty));
			info.Parameters.Add(new ParameterInfo("Password", ValueType.String, string.Empty, ParameterInfoFlags.Sensitive));
			yield return info;

			// ONVIF AccessControlNetwork driver
			info = new ConnectionInfo("onvifpac", "Axis Physical Access Control", "Access Control system", typeof(SystemWrapper));
			info.Parameters.Add(new ParameterInfo("ProgID", ValueType.String, "dorraNo.ONVIF.AccessControl.AccessControlNetwork", ParameterInfoFlags.Required | ParameterInfoFlags.System));
			info.Parameters.Add(new ParameterInfo("Address", ValueType.String, string.Empty));
			info.Parameters.Add(new ParameterInfo("Username", ValueType.String, string.Empty));
			info.Parameters.Add(new ParameterInfo("Password", ValueType.String, string.Empty, ParameterInfoFlags.Sensitive));
			yield return info;
		}

		/// <summary>
		/// The non-generic enumerator hands back the generic iterator, so both yield the same four
		/// descriptors in the same order.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
