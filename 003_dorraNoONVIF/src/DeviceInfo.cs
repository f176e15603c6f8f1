/*
 * Turns a discovery probe match, or a bare device service address, into a camera that can be
 * queried. The constructor only records the metadata and sets Status. SetAuthentication does the
 * network work: it asks the device service for capabilities, then fills the source, profile and
 * PTZ node lists from the media and PTZ services. Until it succeeds, the lists are empty and
 * mediaUrl and ptzUrl are null. Every service call goes through Call, which opens a fresh client
 * with the stored login and aborts it afterwards. CreateProfile and the URL getters therefore need
 * a successful SetAuthentication first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Discovery;

namespace dorraNo.ONVIF
{
    /// <summary>
    /// A camera found by discovery (or known by its device service address): its identity from the
    /// probe match, and after SetAuthentication its video sources, profiles and PTZ nodes from the
    /// media and PTZ services whose addresses the device service gives.
    /// </summary>
    [Guid("31657AAB-7372-46CB-862A-F2CB2D3BCA6F")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDeviceInfo))]
    public class DeviceInfo : IDeviceInfo
    {
        const string ScopePrefix = "onvif://www.onvif.org/";

        /// <summary>
        /// The only source of identity data: the listen URIs, scopes, endpoint address and contract
        /// type names all come from it.
        /// </summary>
        readonly EndpointDiscoveryMetadata metadata;
        /// <summary>
        /// Credentials are stored on every SetAuthentication call, even when it fails, so later
        /// Call and Ptz calls reuse the last pair given. The two URLs stay null until
        /// GetCapabilities succeeds.
        /// </summary>
        string username, password, mediaUrl, ptzUrl;
        /// <summary>
        /// These start empty, so enumerating them before SetAuthentication yields nothing.
        /// SetAuthentication replaces each list in turn, so if a later call throws, the lists
        /// assigned before it keep their new contents.
        /// </summary>
        List<VideoSource> videoSources = new List<VideoSource>();
        List<StreamProfile> profiles = new List<StreamProfile>();
        List<PtzNode> ptzNodes = new List<PtzNode>();

        /// <summary>
        /// Takes no network action. A match with zero listen URIs is marked NoAddress, which makes
        /// SetAuthentication return false without trying any call.
        /// </summary>
        public DeviceInfo(EndpointDiscoveryMetadata metadata)
        {
            this.metadata = metadata;
            if (metadata.ListenUris.Count == 0)
                SetStatus(DeviceInfoStatus.NoAddress, "The device gave no service address");
            else
                SetStatus(DeviceInfoStatus.Pending, "Waiting for SetAuthentication");
        }

        /// <summary>A camera known by its device service address only.</summary>
        public DeviceInfo(string deviceServiceAddress) : this(FromAddress(deviceServiceAddress)) { }

        /// <summary>
        /// The Uri constructor throws UriFormatException for a string that is not an absolute URI,
        /// so a bad address fails here, before any DeviceInfo exists.
        /// </summary>
        static EndpointDiscoveryMetadata FromAddress(string address)
        {
            EndpointDiscoveryMetadata metadata = new EndpointDiscoveryMetadata();
            metadata.ListenUris.Add(new Uri(address));
            return metadata;
        }

        /// <summary>
        /// Set only through SetStatus, which keeps Status and StatusText in step.
        /// </summary>
        public DeviceInfoStatus Status { get; private set; }
        public string StatusText { get; private set; }

        void SetStatus(DeviceInfoStatus status, string text)
        {
            Status = status;
            StatusText = text;
        }

        /// <summary>
        /// Returns true only when every step reaches SetStatus(Connected). Calling it again with
        /// other credentials repeats all the queries.
        /// </summary>
        public bool SetAuthentication(string Username, string Password)
        {
            username = Username;
            password = Password;
            if (Status == DeviceInfoStatus.NoAddress)
                return false;
            // Becomes true once GetCapabilities answers. That is how a failure is split between
            // NoContact (the device service never replied) and Errored (a later step failed).
            bool contact = false;
            try
            {
                // Only the first listen URI is tried, even when the probe listed several.
                ONVIFDevice.Capabilities capabilities = Call<ONVIFDevice.DeviceClient, ONVIFDevice.Device, ONVIFDevice.Capabilities>(
                    ListenUrls[0], c => c.GetCapabilities());
                contact = true;
                // If the capabilities carry no Media entry, this line throws
                // NullReferenceException after contact is set, so the status becomes Errored.
                mediaUrl = capabilities.Media.XAddr;
                // A camera without PTZ capabilities leaves ptzUrl null, and ptzNodes is then set
                // empty instead of being queried.
                ptzUrl = capabilities.PTZ != null ? capabilities.PTZ.XAddr : null;
                videoSources = Media(m => m.GetVideoSources() ?? new ONVIFMedia.VideoSource[0]).Select(s => new VideoSource(s)).ToList();
                profiles = Media(m => m.GetProfiles() ?? new ONVIFMedia.Profile[0]).Select(p => new StreamProfile(p)).ToList();
                ptzNodes = ptzUrl == null ? new List<PtzNode>() : Call<ONVIFPTZ.PTZClient, ONVIFPTZ.PTZ, ONVIFPTZ.PTZNode[]>(
                    ptzUrl, c => c.GetNodes() ?? new ONVIFPTZ.PTZNode[0]).Select(n => new PtzNode(n)).ToList();
                SetStatus(DeviceInfoStatus.Connected, "Connected");
            }
            catch (Exception ex)
            {
                // Checked before the contact flag, so a refused login is reported as
                // AuthenticationRequired even when it happens on the very first call.
                if (UsernameToken.IsRefusal(ex))
                    SetStatus(DeviceInfoStatus.AuthenticationRequired, "The camera refused the login: " + ex.Message);
                else if (!contact)
                    SetStatus(DeviceInfoStatus.NoContact, "No contact with " + ListenUrls[0] + ": " + ex.Message);
                else
                    SetStatus(DeviceInfoStatus.Errored, ex.Message);
            }
            return Status == DeviceInfoStatus.Connected;
        }

        /// <summary>One call of a service with this device's login.</summary>
        TResult Call<T, TChannel, TResult>(string address, Func<T, TResult> call)
            where T : ClientBase<TChannel> where TChannel : class
        {
            // A new client is built for each call and never reused, so concurrent calls on one
            // DeviceInfo do not share a channel.
            T client = UsernameToken.Client<T, TChannel>(address, username, password);
            try
            {
                return call(client);
            }
            finally
            {
                // Abort runs on success too, which drops the channel without a graceful close; the
                // result is already in hand by then.
                client.Abort();
            }
        }

        /// <summary>
        /// Before a successful SetAuthentication, mediaUrl is null, so this passes a null address
        /// to the client factory.
        /// </summary>
        TResult Media<TResult>(Func<ONVIFMedia.MediaClient, TResult> call)
        {
            return Call<ONVIFMedia.MediaClient, ONVIFMedia.Media, TResult>(mediaUrl, call);
        }

        /// <summary>One call of the PTZ service with this device's login (the 004 PTZ driver steers through it).</summary>
        internal TResult Ptz<TResult>(Func<ONVIFPTZ.PTZClient, TResult> call)
        {
            return Call<ONVIFPTZ.PTZClient, ONVIFPTZ.PTZ, TResult>(ptzUrl, call);
        }

        #region Identity

        /// <summary>
        /// Same order as the metadata's ListenUris; SetAuthentication uses element 0.
        /// </summary>
        public string[] ListenUrls
        {
            get { return metadata.ListenUris.Select(u => u.ToString()).ToArray(); }
        }

        /// <summary>
        /// Host names only, with duplicates removed, so two service URLs on one host give a single
        /// entry.
        /// </summary>
        public string[] Addresses
        {
            get { return metadata.ListenUris.Select(u => u.Host).Distinct().ToArray(); }
        }

        public string Address
        {
            // Null when the metadata has no listen URIs.
            get { return Addresses.FirstOrDefault(); }
        }

        /// <summary>The values of the onvif://www.onvif.org/&lt;scope&gt;/ scopes, e.g. GetScopes("name").</summary>
        public string[] GetScopes(string scope)
        {
            // Matching is case-insensitive, and the remainder is percent-decoded:
            // ".../name/Front%20Door" with scope "name" yields "Front Door".
            string prefix = ScopePrefix + scope + "/";
            return metadata.Scopes.Select(s => s.ToString())
                .Where(s => s.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(s => Uri.UnescapeDataString(s.Substring(prefix.Length))).ToArray();
        }

        /// <summary>
        /// The first matching value, or null when the scope is absent.
        /// </summary>
        public string GetScope(string scope)
        {
            return GetScopes(scope).FirstOrDefault();
        }

        public string Uuid
        {
            get
            {
                // Strips the 9-character "urn:uuid:" prefix when present; any other address form
                // is returned whole.
                string address = metadata.Address.Uri.ToString();
                return address.StartsWith("urn:uuid:") ? address.Substring(9) : address;
            }
        }

        public string Name { get { return GetScope("name"); } }
        public string Hardware { get { return GetScope("hardware"); } }
        public string Location { get { return GetScope("location"); } }

        public string[] Types
        {
            // Only the local names are kept; the XML namespaces of the contract types are dropped.
            get { return metadata.ContractTypeNames.Select(t => t.Name).ToArray(); }
        }

        #endregion

        #region Sources, nodes and profiles

        /// <summary>
        /// Exposed as a non-generic IEnumerable; the backing list is handed out directly, not as a
        /// copy.
        /// </summary>
        public System.Collections.IEnumerable VideoSources { get { return videoSources; } }

        /// <summary>
        /// Ordinal token comparison; returns null when no source has the token.
        /// </summary>
        public VideoSource VideoSource(string Token)
        {
            return videoSources.FirstOrDefault(s => s.Token == Token);
        }

        public System.Collections.IEnumerable PtzNodes { get { return ptzNodes; } }

        public PtzNode PtzNode(string Token)
        {
            return ptzNodes.FirstOrDefault(n => n.Token == Token);
        }

        /// <summary>The PTZ node of the first profile that streams the source and has a PTZ configuration.</summary>
        public PtzNode GetPTZNodeForSource(VideoSource videoSource)
        {
            // Returns null when no profile pairs this source with a PTZ configuration, or when
            // that node token is not in ptzNodes. A null videoSource throws
            // NullReferenceException.
            StreamProfile profile = profiles.FirstOrDefault(p => p.VideoSourceToken == videoSource.Token && p.PtzNodeToken != null);
            return profile == null ? null : PtzNode(profile.PtzNodeToken);
        }

        public System.Collections.IEnumerable Profiles { get { return profiles; } }

        public StreamProfile Profile(string Token)
        {
            return profiles.FirstOrDefault(p => p.Token == Token);
        }

        /// <summary>Creates a profile streaming the source through the encoder configuration that
        /// VideoEncoderConfigurationComparer ranks first for H.264 at the source's resolution.</summary>
        public StreamProfile CreateProfile(VideoSource VideoSource, string Name, string Token)
        {
            // Runs as a single media call sequence. If any step throws (for example First finding
            // no source configuration for the source), the profile created by the first step stays
            // on the camera but is not added to the profiles list.
            StreamProfile profile = Media(m =>
            {
                string token = m.CreateProfile(Name, Token).token;
                ONVIFMedia.VideoSourceConfiguration source = m.GetVideoSourceConfigurations().First(c => c.SourceToken == VideoSource.Token);
                m.AddVideoSourceConfiguration(token, source.token);
                // Asked only after the source configuration is added, so the camera judges
                // compatibility against a profile that already has its source. A null reply
                // becomes an empty list.
                List<ONVIFMedia.VideoEncoderConfiguration> encoders = (m.GetCompatibleVideoEncoderConfigurations(token)
                    ?? new ONVIFMedia.VideoEncoderConfiguration[0]).ToList();
                encoders.Sort(new VideoEncoderConfigurationComparer(ONVIFMedia.VideoEncoding.H264, new Size(VideoSource.Width, VideoSource.Height), 0));
                // With no compatible encoder, the profile is kept without one; its StreamProfile
                // then has a null Encoding and a Width and Height of 0.
                if (encoders.Count > 0)
                    m.AddVideoEncoderConfiguration(token, encoders[0].token);
                // The profile is read back from the camera so the returned object shows what the
                // camera actually stored.
                return new StreamProfile(m.GetProfile(token));
            });
            profiles.Add(profile);
            return profile;
        }

        public string GetProfileVideoUrl(StreamProfile profile, StreamingProtocol protocol)
        {
            // Multicast asks for RTP-Multicast over UDP. The other four values ask for RTP-Unicast
            // with the matching transport; for example StreamingProtocol.RTSP (2) becomes
            // TransportProtocol.RTSP (2).
            ONVIFMedia.StreamSetup setup = new ONVIFMedia.StreamSetup();
            setup.Stream = protocol == StreamingProtocol.Multicast ? ONVIFMedia.StreamType.RTPMulticast : ONVIFMedia.StreamType.RTPUnicast;
            setup.Transport = new ONVIFMedia.Transport();
            // The cast depends on StreamingProtocol's first four members having the same order as
            // TransportProtocol's members.
            setup.Transport.Protocol = protocol == StreamingProtocol.Multicast ? ONVIFMedia.TransportProtocol.UDP : (ONVIFMedia.TransportProtocol)protocol;
            return Media(m => m.GetStreamUri(setup, profile.Token)).Uri;
        }

        public string GetProfileSnapshotUrl(StreamProfile profile)
        {
            // Needs the profile to exist on the camera; the returned URI is passed through as the
            // camera gave it.
            return Media(m => m.GetSnapshotUri(profile.Token)).Uri;
        }

        #endregion
    }
}
