/*
 * Ranks ONVIF video encoder configurations against a wanted encoding, width and quality, and
 * declares the COM-visible enum and interfaces for device discovery, device information and PTZ
 * nodes. The comparer applies its rules in a fixed order, and the first rule that separates two
 * configurations decides the result. Name fallback is applied last, so ties are settled
 * alphabetically. The COM types carry fixed Guids and DispIds, which are the identities that COM
 * clients bind to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Drawing;


using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Discovery;
using System.ServiceModel.Security;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.MsmqIntegration;

using System.Linq.Expressions;

using System.Reflection;

using System.Security.Cryptography;


namespace dorraNo.ONVIF
{
    /// <summary>
    /// Sorting with this comparer puts the best match first, since a negative result means x is
    /// preferred over y.
    /// </summary>
    internal class VideoEncoderConfigurationComparer : IComparer<ONVIFMedia.VideoEncoderConfiguration>
    {
        ONVIFMedia.VideoEncoding encoding;
        Size size;
        byte quality;

        /// <summary>
        /// Only the encoding is validated here. An empty size or a quality of zero later switches
        /// off the size step or the quality step.
        /// </summary>
        internal VideoEncoderConfigurationComparer(ONVIFMedia.VideoEncoding encoding, Size size, byte quality)
        {
            if (!Enum.IsDefined(typeof(ONVIFMedia.VideoEncoding), encoding))
                throw new ArgumentOutOfRangeException("encoding");

            this.encoding = encoding;
            this.size = size;
            this.quality = quality;
        }

        public int Compare(ONVIFMedia.VideoEncoderConfiguration x, ONVIFMedia.VideoEncoderConfiguration y)
        {
            // The same reference or the same token counts as equal, so two objects carrying one
            // token are never ordered by any of the later rules.
            if (object.ReferenceEquals(x, y))
                return 0;

            // token equality
            if (x.token == y.token)
                return 0;

            // multiview should be last
            if (!x.Name.Contains("multiview") && y.Name.Contains("multiview"))
                return -1;
            // These name checks are case-sensitive substring tests, so only the exact lowercase
            // text "multiview" matches (and "user" in the later step).
            if (x.Name.Contains("multiview") && !y.Name.Contains("multiview"))
                return 1;

            // Assume less users is better...
            if (x.UseCount < y.UseCount)
                return -1;
            if (x.UseCount > y.UseCount)
                return 1;

            // user should be last
            if (x.Name.Contains("user") && !y.Name.Contains("user"))
                return 1;
            if (!x.Name.Contains("user") && y.Name.Contains("user"))
                return -1;

           // Prefer target encoding
            if (x.Encoding != y.Encoding)
            {
                // If the encodings differ but neither one is the wanted encoding, this step
                // decides nothing and the comparison falls through to size.
                if (x.Encoding == encoding)
                    return -1;
                if (y.Encoding == encoding)
                    return 1;
            }

            // Next is size (if specified)
            if (!this.size.IsEmpty)
            {
                // Only the width takes part in this step; the height of the target and of both
                // configurations is never compared.
                int dx = x.Resolution.Width - this.size.Width;
                int dy = y.Resolution.Width - this.size.Width;

                // Size is used when the widths differ; the closer one wins, from above or below.
                if (dx != dy)
                {
                    if (Math.Abs(dx) < Math.Abs(dy))
                        return -1;
                    else if (Math.Abs(dx) > Math.Abs(dy))
                        return 1;

                    // On equal distance the narrower one wins. For example, with 1280 wanted, 1920
                    // gives dx 640 and 640 gives dy -640, so the dy < 0 branch returns 1 and the
                    // 640-wide configuration sorts first.
                    if (dx < 0)
                        return -1;
                    else if (dy < 0)
                        return 1;
                }
            }

            // Next is quality (if specified)
            if (this.quality > 0)
            {
                // Because quality is a byte, any value from 1 to 255 enables this step.
                float dx = x.Quality - this.quality;
                float dy = y.Quality - this.quality;

                // Mirrors the size step: only runs when the qualities differ. On equal distance the
                // higher quality wins, so 7 beats 3 when 5 is wanted.
                if (dx != dy)
                {
                    if (Math.Abs(dx) < Math.Abs(dy))
                        return -1;
                    else if (Math.Abs(dx) > Math.Abs(dy))
                        return 1;

                    if (dx > 0)
                        return -1;
                    else if (dy > 0)
                        return 1;
                }
            }

            // Final order is alpha on name
            return StringComparer.CurrentCultureIgnoreCase.Compare(x.Name, y.Name);
        }
    }

    #region Device Discovery

    /// <summary>
    /// The Guid and ComVisible attributes fix the identity that COM clients see, so changing the
    /// Guid breaks clients built against it.
    /// </summary>
    [Guid("E97224F5-7665-4974-AA53-E2C9AF2B0B64")]
    [ComVisible(true)]
    public enum DeviceInfoStatus
    {
        /// <summary>
        /// The values are numbered from zero in declaration order, and COM clients receive them as
        /// integers, so inserting a member shifts the number of every member after it.
        /// </summary>
        Unknown,
        Pending,
        Errored,
        NoAddress,
        NoContact,
        AuthenticationRequired,
        Connected,
    }


    #endregion

    #region Events

    /// <summary>
    /// This interface is dispatch-only, so callers reach its members solely through the DispIds
    /// below.
    /// </summary>
    [Guid("4BDFF7C4-0AEE-4eaa-8E15-D821B95C2CBE")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDeviceDiscoveryEvents
    {
        [DispId(1)]
        void FoundDevice(DeviceInfo Device);

        [DispId(2)]
        void FindComplete();
    }

    #endregion



    #region Device Info / Node / VideoSource Classes

    [Guid("9EB145DE-B11C-3894-9AE1-15234930B631")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDeviceDiscovery
    {
        [DispId(1)]
        void BeginGetDevices(Int32 Duration);
        [DispId(2)]
        void CancelGetDevices();
    }

    [Guid("EFCDEA32-5211-3ADB-9177-31A232DFDCE4")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDeviceInfo
    {
        [DispId(1)]
        DeviceInfoStatus Status { get; }

        [DispId(2)]
        bool SetAuthentication(string Username, string Password);

        [DispId(3)]
        string[] ListenUrls { get; }

        [DispId(4)]
        string[] Addresses { get; }

        [DispId(5)]
        string Address { get; }

        [DispId(6)]
        string[] GetScopes(string scope);

        [DispId(7)]
        string GetScope(string scope);

        [DispId(8)]
        string Uuid { get; }

        [DispId(9)]
        string Name { get; }

        [DispId(10)]
        string Hardware { get; }

        [DispId(11)]
        string Location { get; }

        [DispId(12)]
        string[] Types { get; }

        [DispId(13)]
        System.Collections.IEnumerable VideoSources { get; }

        [DispId(14)]
        VideoSource VideoSource(string Token);

        /// <summary>
        /// The DispIds in this interface do not follow declaration order (19, 20 and 22 appear
        /// among 15 to 18). Late-bound clients call by the number, so the numbers must stay fixed
        /// even if members are reordered.
        /// </summary>
        [DispId(19)]
        System.Collections.IEnumerable PtzNodes { get; }

        [DispId(20)]
        PtzNode PtzNode(string Token);

        [DispId(22)]
        PtzNode GetPTZNodeForSource(VideoSource videoSource);

        [DispId(15)]
        System.Collections.IEnumerable Profiles { get; }

        [DispId(16)]
        StreamProfile Profile(string Token);

        [DispId(17)]
        StreamProfile CreateProfile(VideoSource VideoSource, string Name, string Token);

        [DispId(18)]
        string GetProfileVideoUrl(StreamProfile profile, StreamingProtocol protocol);

        [DispId(21)]
        string GetProfileSnapshotUrl(StreamProfile profile);

        [DispId(23)]
        string StatusText { get; }

    }

    /// <summary>
    /// As a dual interface, it can be called both through its vtable and by DispId, so both the
    /// member order and the DispIds matter to existing clients.
    /// </summary>
    [Guid("C98B0A7D-D5E2-43CB-939C-A0ED4A30F524")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPTZNode
    {
        [DispId(1)]
        string Name { get; }

        [DispId(2)]
        string Token { get; }

    }

    #endregion

}
