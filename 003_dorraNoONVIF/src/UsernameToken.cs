/*
 * Adds WS-Security login to ONVIF clients and builds those clients over a shared SOAP 1.2 HTTP
 * binding. Client creates a proxy and, when a user name is given, attaches a UsernameToken as an
 * endpoint behaviour. WCF then calls ApplyClientBehavior, which registers the same object as a
 * message inspector, and BeforeSendRequest adds a freshly built SecurityHeader to every outgoing
 * message. IsRefusal classifies a failed call as a login refusal.
 */
using System;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;

namespace dorraNo.ONVIF
{
    /// <summary>
    /// ONVIF login: a WS-Security UsernameToken in a Security header on every request of the client
    /// it is added to, the password sent as the digest Base64(SHA1(nonce + created + password)).
    /// </summary>
    internal class UsernameToken : IEndpointBehavior, IClientMessageInspector
    {
        internal const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        internal const string Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

        /// <summary>SOAP 1.2 over HTTP, the binding of the ONVIF services.</summary>
        internal static readonly Binding Binding = new CustomBinding(
            new TextMessageEncodingBindingElement(MessageVersion.Soap12, Encoding.UTF8), new HttpTransportBindingElement());

        readonly string username, password;

        UsernameToken(string username, string password)
        {
            this.username = username;
            // A null password is hashed as an empty string.
            this.password = password ?? "";
        }

        /// <summary>Creates a client of the service at the address, e.g. Client&lt;MediaClient, Media&gt;(url, user,
        /// password), logging in with the user name and password when a user name is given.</summary>
        internal static T Client<T, TChannel>(string address, string username, string password)
            where T : ClientBase<TChannel> where TChannel : class
        {
            // T is created through its (Binding, EndpointAddress) constructor found by reflection,
            // e.g. PTZClient's; a type without one fails at run time with MissingMethodException.
            T client = (T)Activator.CreateInstance(typeof(T), Binding, new EndpointAddress(address));
            // With no user name no behaviour is added, and requests carry no Security header.
            if (!string.IsNullOrEmpty(username))
                client.Endpoint.Behaviors.Add(new UsernameToken(username, password));
            return client;
        }

        /// <summary>Whether a failed call is the camera refusing the login (a NotAuthorized fault or HTTP 401).</summary>
        internal static bool IsRefusal(Exception ex)
        {
            // The fault's code chain is walked from the top code through each SubCode, so
            // NotAuthorized matches at any depth, e.g. Sender then NotAuthorized matches on the
            // second step.
            FaultException fault = ex as FaultException;
            if (fault != null)
                for (FaultCode code = fault.Code; code != null; code = code.SubCode)
                    if (code.Name == "NotAuthorized")
                        return true;
            // Any other exception counts as a refusal only if it is a MessageSecurityException.
            return ex is System.ServiceModel.Security.MessageSecurityException;
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // A new header per request gives each message its own random nonce and creation time.
            request.Headers.Add(new SecurityHeader(username, password));
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Registering as an inspector is what makes BeforeSendRequest run; the remaining
            // behaviour members have nothing to do on the client.
            clientRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
        public void Validate(ServiceEndpoint endpoint) { }

        class SecurityHeader : MessageHeader
        {
            readonly string username, digest, nonce, created;

            internal SecurityHeader(string username, string password)
            {
                byte[] nonceBytes = new byte[16];
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                    random.GetBytes(nonceBytes);
                this.username = username;
                created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                nonce = Convert.ToBase64String(nonceBytes);
                // The digest input is the raw nonce bytes followed by the UTF-8 of created +
                // password, e.g. a 24-character timestamp and an 8-character ASCII password give
                // 16 + 24 + 8 = 48 bytes to hash.
                byte[] rest = Encoding.UTF8.GetBytes(created + password);
                byte[] all = new byte[nonceBytes.Length + rest.Length];
                nonceBytes.CopyTo(all, 0);
                rest.CopyTo(all, nonceBytes.Length);
                using (SHA1 sha1 = SHA1.Create())
                    digest = Convert.ToBase64String(sha1.ComputeHash(all));
            }

            public override string Name { get { return "Security"; } }
            public override string Namespace { get { return Wsse; } }

            /// <summary>
            /// The final WriteEndElement closes UsernameToken; MessageHeader writes the enclosing
            /// Security element around these contents.
            /// </summary>
            protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                writer.WriteStartElement("UsernameToken", Wsse);
                writer.WriteElementString("Username", Wsse, username);
                writer.WriteStartElement("Password", Wsse);
                writer.WriteAttributeString("Type", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest");
                writer.WriteString(digest);
                writer.WriteEndElement();
                writer.WriteStartElement("Nonce", Wsse);
                writer.WriteAttributeString("EncodingType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary");
                writer.WriteString(nonce);
                writer.WriteEndElement();
                writer.WriteElementString("Created", Wsu, created);
                writer.WriteEndElement();
            }
        }
    }
}
