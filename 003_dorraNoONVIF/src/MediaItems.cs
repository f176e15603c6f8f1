using System;
using System.Runtime.InteropServices;

namespace dorraNo.ONVIF
{
    /// <summary>
    /// How a stream is asked for in GetProfileVideoUrl: RTP unicast over UDP, TCP, RTSP
    /// (interleaved) or RTSP tunnelled over HTTP, or RTP multicast.
    /// </summary>
    [Guid("DB9537E4-AF7C-4C09-A587-54636CF45845")]
    [ComVisible(true)]
    public enum StreamingProtocol
    {
        UDP,
        TCP,
        RTSP,
        HTTP,
        Multicast,
    }

    /// <summary>A camera's video input, as the media service lists it.</summary>
    [Guid("AE0FF6EC-614F-4D5D-A82B-61297BE2D405")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class VideoSource
    {
        internal VideoSource(ONVIFMedia.VideoSource source)
        {
            Token = source.token;
            if (source.Resolution != null)
            {
                Width = source.Resolution.Width;
                Height = source.Resolution.Height;
            }
        }

        public string Token { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    /// <summary>A media profile: a video source with the encoder that streams it.</summary>
    [Guid("E02A27C7-6595-47EA-AB34-6120F2D1DC39")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class StreamProfile
    {
        internal StreamProfile(ONVIFMedia.Profile profile)
        {
            Token = profile.token;
            Name = profile.Name;
            if (profile.VideoSourceConfiguration != null)
                VideoSourceToken = profile.VideoSourceConfiguration.SourceToken;
            if (profile.VideoEncoderConfiguration != null)
            {
                Encoding = profile.VideoEncoderConfiguration.Encoding.ToString();
                if (profile.VideoEncoderConfiguration.Resolution != null)
                {
                    Width = profile.VideoEncoderConfiguration.Resolution.Width;
                    Height = profile.VideoEncoderConfiguration.Resolution.Height;
                }
            }
            if (profile.PTZConfiguration != null)
                PtzNodeToken = profile.PTZConfiguration.NodeToken;
        }

        public string Token { get; private set; }
        public string Name { get; private set; }
        public string VideoSourceToken { get; private set; }
        public string Encoding { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        internal string PtzNodeToken { get; private set; }
    }

    [Guid("B6443151-2318-451D-AA71-AA6A1487590F")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IPTZNode))]
    public class PtzNode : IPTZNode
    {
        internal PtzNode(ONVIFPTZ.PTZNode node)
        {
            Token = node.token;
            Name = node.Name;
            Node = node;
        }

        public string Name { get; private set; }
        public string Token { get; private set; }
        /// <summary>The node as the PTZ service described it: its spaces, presets and home.</summary>
        internal ONVIFPTZ.PTZNode Node { get; private set; }
    }
}
