/*
 * Declares the SOAP contract WCF uses to talk to a camera's media service. Each interface method
 * maps to one operation through its Action URI. XmlSerializerFormat makes the XmlSerializer
 * attributes on the message and data classes decide the XML on the wire. Operations that carry
 * lists use wrapped message contracts, whose wrapper names and namespaces must match the service's
 * element names. The other operations pass their parameters directly, and WCF wraps them in an
 * element named after the operation. The data classes bind to the ONVIF schema namespace, and an
 * element with no matching member is skipped on reading.
 */
using System.ServiceModel;
using System.Xml.Serialization;

// The ONVIF media service contract (trt, http://www.onvif.org/ver10/media/wsdl) that MediaClient
// implements: its operations, their messages and the data types they carry, with only the members
// the part reads or sets.
namespace dorraNo.ONVIF.ONVIFMedia {
    
    /// <summary>
    /// Namespace is the namespace WCF gives the default request and response wrappers of the
    /// operations without message contracts. ConfigurationName is the name an endpoint in
    /// application configuration would refer to.
    /// </summary>
    [ServiceContract(Namespace = MediaNs.Wsdl, ConfigurationName = "ONVIFMedia.Media")]
    public interface Media {
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetVideoSources")]
        [XmlSerializerFormat]
        GetVideoSourcesResponse GetVideoSources(GetVideoSourcesRequest request);
        
        /// <summary>
        /// AudioSource has no members, so for this operation only the number of returned entries is
        /// available.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/GetAudioSources")]
        [XmlSerializerFormat]
        GetAudioSourcesResponse GetAudioSources(GetAudioSourcesRequest request);
        
        /// <summary>
        /// Name and Token become child elements of a CreateProfile wrapper, in the order and with
        /// the names of the parameters, so renaming a parameter changes the XML. The result is read
        /// from the Profile element of the response.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/CreateProfile")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Profile")]
        Profile CreateProfile(string Name, string Token);
        
        /// <summary>
        /// DeviceInfo.CreateProfile calls this last to read back the finished profile.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/GetProfile")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Profile")]
        Profile GetProfile(string ProfileToken);
        
        /// <summary>
        /// Source of the profile list that SetAuthentication builds.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/GetProfiles")]
        [XmlSerializerFormat]
        GetProfilesResponse GetProfiles(GetProfilesRequest request);
        
        /// <summary>
        /// Binds an existing encoder configuration to the profile. CreateProfile calls this only
        /// after adding the source configuration and sorting the compatible encoders.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/AddVideoEncoderConfiguration")]
        [XmlSerializerFormat]
        void AddVideoEncoderConfiguration(string ProfileToken, string ConfigurationToken);
        
        /// <summary>
        /// The Remove operations take only the profile token, since a profile holds at most one
        /// configuration of each kind.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/RemoveVideoEncoderConfiguration")]
        [XmlSerializerFormat]
        void RemoveVideoEncoderConfiguration(string ProfileToken);
        
        /// <summary>
        /// CreateProfile calls this right after CreateProfile on the service, with the first source
        /// configuration whose SourceToken matches the chosen video source.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/AddVideoSourceConfiguration")]
        [XmlSerializerFormat]
        void AddVideoSourceConfiguration(string ProfileToken, string ConfigurationToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/RemoveVideoSourceConfiguration")]
        [XmlSerializerFormat]
        void RemoveVideoSourceConfiguration(string ProfileToken);
        
        /// <summary>
        /// The audio, PTZ, analytics and metadata Add and Remove pairs below follow the same shape:
        /// the profile token, plus the configuration token when adding.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/AddAudioEncoderConfiguration")]
        [XmlSerializerFormat]
        void AddAudioEncoderConfiguration(string ProfileToken, string ConfigurationToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/RemoveAudioEncoderConfiguration")]
        [XmlSerializerFormat]
        void RemoveAudioEncoderConfiguration(string ProfileToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/AddAudioSourceConfiguration")]
        [XmlSerializerFormat]
        void AddAudioSourceConfiguration(string ProfileToken, string ConfigurationToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/RemoveAudioSourceConfiguration")]
        [XmlSerializerFormat]
        void RemoveAudioSourceConfiguration(string ProfileToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/AddPTZConfiguration")]
        [XmlSerializerFormat]
        void AddPTZConfiguration(string ProfileToken, string ConfigurationToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/RemovePTZConfiguration")]
        [XmlSerializerFormat]
        void RemovePTZConfiguration(string ProfileToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/AddVideoAnalyticsConfiguration")]
        [XmlSerializerFormat]
        void AddVideoAnalyticsConfiguration(string ProfileToken, string ConfigurationToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/RemoveVideoAnalyticsConfiguration")]
        [XmlSerializerFormat]
        void RemoveVideoAnalyticsConfiguration(string ProfileToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/AddMetadataConfiguration")]
        [XmlSerializerFormat]
        void AddMetadataConfiguration(string ProfileToken, string ConfigurationToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/RemoveMetadataConfiguration")]
        [XmlSerializerFormat]
        void RemoveMetadataConfiguration(string ProfileToken);
        
        /// <summary>
        /// Void operations return nothing; a fault from the camera is thrown by the channel as an
        /// exception.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/DeleteProfile")]
        [XmlSerializerFormat]
        void DeleteProfile(string ProfileToken);
        
        /// <summary>
        /// The list-returning Get...Configurations operations below all use an empty request
        /// wrapper, and their responses repeat a Configurations element per entry.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/GetVideoSourceConfigurations")]
        [XmlSerializerFormat]
        GetVideoSourceConfigurationsResponse GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetVideoEncoderConfigurations")]
        [XmlSerializerFormat]
        GetVideoEncoderConfigurationsResponse GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetAudioSourceConfigurations")]
        [XmlSerializerFormat]
        GetAudioSourceConfigurationsResponse GetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetAudioEncoderConfigurations")]
        [XmlSerializerFormat]
        GetAudioEncoderConfigurationsResponse GetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetVideoAnalyticsConfigurations")]
        [XmlSerializerFormat]
        GetVideoAnalyticsConfigurationsResponse GetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetMetadataConfigurations")]
        [XmlSerializerFormat]
        GetMetadataConfigurationsResponse GetMetadataConfigurations(GetMetadataConfigurationsRequest request);
        
        /// <summary>
        /// The single-configuration getters look up one entry by token and read it from a
        /// Configuration element of the response.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/GetVideoSourceConfiguration")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Configuration")]
        VideoSourceConfiguration GetVideoSourceConfiguration(string ConfigurationToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetVideoEncoderConfiguration")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Configuration")]
        VideoEncoderConfiguration GetVideoEncoderConfiguration(string ConfigurationToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetAudioSourceConfiguration")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Configuration")]
        AudioSourceConfiguration GetAudioSourceConfiguration(string ConfigurationToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetAudioEncoderConfiguration")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Configuration")]
        AudioEncoderConfiguration GetAudioEncoderConfiguration(string ConfigurationToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetVideoAnalyticsConfiguration")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Configuration")]
        VideoAnalyticsConfiguration GetVideoAnalyticsConfiguration(string ConfigurationToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetMetadataConfiguration")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Configuration")]
        MetadataConfiguration GetMetadataConfiguration(string ConfigurationToken);
        
        /// <summary>
        /// Lists the encoder configurations that the camera will accept for the given profile;
        /// CreateProfile takes the first after sorting.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/GetCompatibleVideoEncoderConfigurations")]
        [XmlSerializerFormat]
        GetCompatibleVideoEncoderConfigurationsResponse GetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest request);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetCompatibleVideoSourceConfigurations")]
        [XmlSerializerFormat]
        GetCompatibleVideoSourceConfigurationsResponse GetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest request);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetCompatibleAudioEncoderConfigurations")]
        [XmlSerializerFormat]
        GetCompatibleAudioEncoderConfigurationsResponse GetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest request);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetCompatibleAudioSourceConfigurations")]
        [XmlSerializerFormat]
        GetCompatibleAudioSourceConfigurationsResponse GetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest request);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetCompatibleVideoAnalyticsConfigurations")]
        [XmlSerializerFormat]
        GetCompatibleVideoAnalyticsConfigurationsResponse GetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest request);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetCompatibleMetadataConfigurations")]
        [XmlSerializerFormat]
        GetCompatibleMetadataConfigurationsResponse GetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest request);
        
        /// <summary>
        /// Configuration is written first and ForcePersistence second, following the parameter
        /// order. Only the members these classes declare are serialized, so whatever the camera's
        /// full configuration holds beyond them is not sent.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/SetVideoSourceConfiguration")]
        [XmlSerializerFormat]
        void SetVideoSourceConfiguration(VideoSourceConfiguration Configuration, bool ForcePersistence);
        
        [OperationContract(Action = MediaNs.Wsdl + "/SetVideoEncoderConfiguration")]
        [XmlSerializerFormat]
        void SetVideoEncoderConfiguration(VideoEncoderConfiguration Configuration, bool ForcePersistence);
        
        [OperationContract(Action = MediaNs.Wsdl + "/SetAudioSourceConfiguration")]
        [XmlSerializerFormat]
        void SetAudioSourceConfiguration(AudioSourceConfiguration Configuration, bool ForcePersistence);
        
        [OperationContract(Action = MediaNs.Wsdl + "/SetAudioEncoderConfiguration")]
        [XmlSerializerFormat]
        void SetAudioEncoderConfiguration(AudioEncoderConfiguration Configuration, bool ForcePersistence);
        
        [OperationContract(Action = MediaNs.Wsdl + "/SetVideoAnalyticsConfiguration")]
        [XmlSerializerFormat]
        void SetVideoAnalyticsConfiguration(VideoAnalyticsConfiguration Configuration, bool ForcePersistence);
        
        [OperationContract(Action = MediaNs.Wsdl + "/SetMetadataConfiguration")]
        [XmlSerializerFormat]
        void SetMetadataConfiguration(MetadataConfiguration Configuration, bool ForcePersistence);
        
        /// <summary>
        /// The Options classes declare no members, so these calls show only whether an Options
        /// element came back.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/GetVideoSourceConfigurationOptions")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Options")]
        VideoSourceConfigurationOptions GetVideoSourceConfigurationOptions(string ConfigurationToken, string ProfileToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetVideoEncoderConfigurationOptions")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Options")]
        VideoEncoderConfigurationOptions GetVideoEncoderConfigurationOptions(string ConfigurationToken, string ProfileToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetAudioSourceConfigurationOptions")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Options")]
        AudioSourceConfigurationOptions GetAudioSourceConfigurationOptions(string ConfigurationToken, string ProfileToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetAudioEncoderConfigurationOptions")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Options")]
        AudioEncoderConfigurationOptions GetAudioEncoderConfigurationOptions(string ConfigurationToken, string ProfileToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/GetMetadataConfigurationOptions")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Options")]
        MetadataConfigurationOptions GetMetadataConfigurationOptions(string ConfigurationToken, string ProfileToken);
        
        /// <summary>
        /// The return value is read from TotalNumber, and the out parameters from JPEG, H264 and
        /// MPEG4 elements in the response. Only ConfigurationToken goes in the request.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/GetGuaranteedNumberOfVideoEncoderInstances")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "TotalNumber")]
        int GetGuaranteedNumberOfVideoEncoderInstances(out int JPEG, out int H264, out int MPEG4, string ConfigurationToken);
        
        /// <summary>
        /// StreamSetup is written before ProfileToken. DeviceInfo.GetProfileVideoUrl fills
        /// StreamSetup and returns the Uri of the MediaUri reply.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/GetStreamUri")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "MediaUri")]
        MediaUri GetStreamUri(StreamSetup StreamSetup, string ProfileToken);
        
        /// <summary>
        /// Start and Stop take only the profile token; the multicast settings come from the
        /// camera's profile.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/StartMulticastStreaming")]
        [XmlSerializerFormat]
        void StartMulticastStreaming(string ProfileToken);
        
        [OperationContract(Action = MediaNs.Wsdl + "/StopMulticastStreaming")]
        [XmlSerializerFormat]
        void StopMulticastStreaming(string ProfileToken);
        
        /// <summary>
        /// Takes only the profile token and returns nothing.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/SetSynchronizationPoint")]
        [XmlSerializerFormat]
        void SetSynchronizationPoint(string ProfileToken);
        
        /// <summary>
        /// DeviceInfo.GetProfileSnapshotUrl returns the Uri of the reply unchanged.
        /// </summary>
        [OperationContract(Action = MediaNs.Wsdl + "/GetSnapshotUri")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "MediaUri")]
        MediaUri GetSnapshotUri(string ProfileToken);
    }
    
    // Namespaces of the media service (its messages) and of the ONVIF schema (its data types).
    internal static class MediaNs {
        /// <summary>
        /// Used in every Action string, every wrapper namespace and every message body member
        /// namespace.
        /// </summary>
        public const string Wsdl = "http://www.onvif.org/ver10/media/wsdl";
        /// <summary>
        /// Every data type below is bound to this namespace. It is the same string DeviceNs.Schema
        /// uses for the device service.
        /// </summary>
        public const string Schema = "http://www.onvif.org/ver10/schema";
    }
    
    #region Messages
    
    /// <summary>
    /// An empty wrapped request: the body is just an empty GetVideoSources element in the media
    /// namespace.
    /// </summary>
    [MessageContract(WrapperName = "GetVideoSources", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetVideoSourcesRequest { }
    
    /// <summary>
    /// The wrapper name must equal the response element the camera sends, or the body is not
    /// recognized.
    /// </summary>
    [MessageContract(WrapperName = "GetVideoSourcesResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetVideoSourcesResponse {
        /// <summary>
        /// XmlElement on the array makes each source its own repeated VideoSources element with no
        /// enclosing array element. With no such elements the array can come back null, which
        /// DeviceInfo replaces with an empty one.
        /// </summary>
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("VideoSources")]
        public VideoSource[] VideoSources;
    }
    
    [MessageContract(WrapperName = "GetAudioSources", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetAudioSourcesRequest { }
    
    [MessageContract(WrapperName = "GetAudioSourcesResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetAudioSourcesResponse {
        /// <summary>
        /// Same repeated-element layout as VideoSources; the entries carry no data members.
        /// </summary>
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("AudioSources")]
        public AudioSource[] AudioSources;
    }
    
    [MessageContract(WrapperName = "GetProfiles", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetProfilesRequest { }
    
    [MessageContract(WrapperName = "GetProfilesResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetProfilesResponse {
        /// <summary>
        /// One Profiles element per profile; DeviceInfo turns each into a StreamProfile.
        /// </summary>
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Profiles")]
        public Profile[] Profiles;
    }
    
    [MessageContract(WrapperName = "GetVideoSourceConfigurations", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetVideoSourceConfigurationsRequest { }
    
    [MessageContract(WrapperName = "GetVideoSourceConfigurationsResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetVideoSourceConfigurationsResponse {
        /// <summary>
        /// CreateProfile searches this array by SourceToken and throws from First when no entry
        /// matches.
        /// </summary>
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Configurations")]
        public VideoSourceConfiguration[] Configurations;
    }
    
    [MessageContract(WrapperName = "GetVideoEncoderConfigurations", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetVideoEncoderConfigurationsRequest { }
    
    [MessageContract(WrapperName = "GetVideoEncoderConfigurationsResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetVideoEncoderConfigurationsResponse {
        /// <summary>
        /// Lists every encoder configuration on the camera, not just those compatible with a
        /// profile.
        /// </summary>
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Configurations")]
        public VideoEncoderConfiguration[] Configurations;
    }
    
    [MessageContract(WrapperName = "GetAudioSourceConfigurations", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetAudioSourceConfigurationsRequest { }
    
    [MessageContract(WrapperName = "GetAudioSourceConfigurationsResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetAudioSourceConfigurationsResponse {
        /// <summary>
        /// The audio, analytics and metadata responses below share this layout and differ only in
        /// element type.
        /// </summary>
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Configurations")]
        public AudioSourceConfiguration[] Configurations;
    }
    
    [MessageContract(WrapperName = "GetAudioEncoderConfigurations", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetAudioEncoderConfigurationsRequest { }
    
    [MessageContract(WrapperName = "GetAudioEncoderConfigurationsResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetAudioEncoderConfigurationsResponse {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Configurations")]
        public AudioEncoderConfiguration[] Configurations;
    }
    
    [MessageContract(WrapperName = "GetVideoAnalyticsConfigurations", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetVideoAnalyticsConfigurationsRequest { }
    
    [MessageContract(WrapperName = "GetVideoAnalyticsConfigurationsResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetVideoAnalyticsConfigurationsResponse {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Configurations")]
        public VideoAnalyticsConfiguration[] Configurations;
    }
    
    [MessageContract(WrapperName = "GetMetadataConfigurations", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetMetadataConfigurationsRequest { }
    
    [MessageContract(WrapperName = "GetMetadataConfigurationsResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetMetadataConfigurationsResponse {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Configurations")]
        public MetadataConfiguration[] Configurations;
    }
    
    [MessageContract(WrapperName = "GetCompatibleVideoEncoderConfigurations", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetCompatibleVideoEncoderConfigurationsRequest {
        /// <summary>
        /// The request's only body member, written as a ProfileToken element in the media
        /// namespace. The other GetCompatible requests below have the same shape.
        /// </summary>
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        public string ProfileToken;
    }
    
    [MessageContract(WrapperName = "GetCompatibleVideoEncoderConfigurationsResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetCompatibleVideoEncoderConfigurationsResponse {
        /// <summary>
        /// Same repeated Configurations layout as the plain list; a null array is replaced by an
        /// empty list in CreateProfile.
        /// </summary>
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Configurations")]
        public VideoEncoderConfiguration[] Configurations;
    }
    
    [MessageContract(WrapperName = "GetCompatibleVideoSourceConfigurations", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetCompatibleVideoSourceConfigurationsRequest {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        public string ProfileToken;
    }
    
    [MessageContract(WrapperName = "GetCompatibleVideoSourceConfigurationsResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetCompatibleVideoSourceConfigurationsResponse {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Configurations")]
        public VideoSourceConfiguration[] Configurations;
    }
    
    [MessageContract(WrapperName = "GetCompatibleAudioEncoderConfigurations", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetCompatibleAudioEncoderConfigurationsRequest {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        public string ProfileToken;
    }
    
    [MessageContract(WrapperName = "GetCompatibleAudioEncoderConfigurationsResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetCompatibleAudioEncoderConfigurationsResponse {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Configurations")]
        public AudioEncoderConfiguration[] Configurations;
    }
    
    [MessageContract(WrapperName = "GetCompatibleAudioSourceConfigurations", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetCompatibleAudioSourceConfigurationsRequest {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        public string ProfileToken;
    }
    
    [MessageContract(WrapperName = "GetCompatibleAudioSourceConfigurationsResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetCompatibleAudioSourceConfigurationsResponse {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Configurations")]
        public AudioSourceConfiguration[] Configurations;
    }
    
    [MessageContract(WrapperName = "GetCompatibleVideoAnalyticsConfigurations", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetCompatibleVideoAnalyticsConfigurationsRequest {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        public string ProfileToken;
    }
    
    [MessageContract(WrapperName = "GetCompatibleVideoAnalyticsConfigurationsResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetCompatibleVideoAnalyticsConfigurationsResponse {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Configurations")]
        public VideoAnalyticsConfiguration[] Configurations;
    }
    
    [MessageContract(WrapperName = "GetCompatibleMetadataConfigurations", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetCompatibleMetadataConfigurationsRequest {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        public string ProfileToken;
    }
    
    [MessageContract(WrapperName = "GetCompatibleMetadataConfigurationsResponse", WrapperNamespace = MediaNs.Wsdl, IsWrapped = true)]
    public class GetCompatibleMetadataConfigurationsResponse {
        [MessageBodyMember(Namespace = MediaNs.Wsdl, Order = 0)]
        [XmlElement("Configurations")]
        public MetadataConfiguration[] Configurations;
    }
    
    #endregion
    
    #region Data types
    
    /// <summary>
    /// Only the token attribute and Resolution are read; the camera's other source fields are
    /// skipped.
    /// </summary>
    [XmlType(Namespace = MediaNs.Schema)]
    public class VideoSource {
        [XmlAttribute]
        public string token;
        /// <summary>
        /// Null when the camera sends no Resolution element; MediaItems.VideoSource then leaves
        /// Width and Height at 0.
        /// </summary>
        public VideoResolution Resolution;
    }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class AudioSource { }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class VideoResolution {
        /// <summary>
        /// A missing Width or Height element leaves the field at 0.
        /// </summary>
        public int Width;
        public int Height;
    }
    
    /// <summary>
    /// The member names must equal the schema's element names, since none has an XmlElement
    /// override. A profile lacking a configuration leaves that field null, and StreamProfile checks
    /// each for null.
    /// </summary>
    [XmlType(Namespace = MediaNs.Schema)]
    public class Profile {
        [XmlAttribute]
        public string token;
        public string Name;
        public VideoSourceConfiguration VideoSourceConfiguration;
        public VideoEncoderConfiguration VideoEncoderConfiguration;
        /// <summary>
        /// Its NodeToken is how GetPTZNodeForSource finds the PTZ node for a profile.
        /// </summary>
        public PTZConfiguration PTZConfiguration;
    }
    
    /// <summary>
    /// Shared base of every configuration type. XmlSerializer writes these base members before
    /// those of the derived class.
    /// </summary>
    [XmlType(Namespace = MediaNs.Schema)]
    public class ConfigurationEntity {
        [XmlAttribute]
        public string token;
        public string Name;
        /// <summary>
        /// A count the camera reports; nothing shown reads it.
        /// </summary>
        public int UseCount;
    }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class VideoSourceConfiguration : ConfigurationEntity {
        /// <summary>
        /// The video source token that CreateProfile and StreamProfile match against
        /// VideoSource.Token.
        /// </summary>
        public string SourceToken;
    }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class VideoEncoderConfiguration : ConfigurationEntity {
        /// <summary>
        /// Must be present to read an encoder configuration: XmlSerializer rejects a value outside
        /// the three enum names.
        /// </summary>
        public VideoEncoding Encoding;
        public VideoResolution Resolution;
        /// <summary>
        /// A float, so fractional qualities from the camera are kept.
        /// </summary>
        public float Quality;
    }
    
    /// <summary>
    /// The member names are the wire values, with no XmlEnum overrides. StreamProfile.Encoding is
    /// their ToString, for example "H264", and CreateProfile ranks encoders for H264.
    /// </summary>
    [XmlType(Namespace = MediaNs.Schema)]
    public enum VideoEncoding {
        JPEG,
        MPEG4,
        H264,
    }
    
    /// <summary>
    /// NodeToken becomes StreamProfile.PtzNodeToken.
    /// </summary>
    [XmlType(Namespace = MediaNs.Schema)]
    public class PTZConfiguration : ConfigurationEntity {
        public string NodeToken;
    }
    
    /// <summary>
    /// These subclasses keep only the base token, Name and UseCount; everything else in the
    /// camera's reply is skipped.
    /// </summary>
    [XmlType(Namespace = MediaNs.Schema)]
    public class AudioSourceConfiguration : ConfigurationEntity { }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class AudioEncoderConfiguration : ConfigurationEntity { }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class VideoAnalyticsConfiguration : ConfigurationEntity { }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class MetadataConfiguration : ConfigurationEntity { }
    
    /// <summary>
    /// Empty, so an options reply deserializes to an object with no data.
    /// </summary>
    [XmlType(Namespace = MediaNs.Schema)]
    public class VideoSourceConfigurationOptions { }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class VideoEncoderConfigurationOptions { }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class AudioSourceConfigurationOptions { }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class AudioEncoderConfigurationOptions { }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class MetadataConfigurationOptions { }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class MediaUri {
        /// <summary>
        /// Read as a plain string rather than a Uri object, and returned to callers unchanged.
        /// </summary>
        [XmlElement(DataType = "anyURI")]
        public string Uri;
    }
    
    /// <summary>
    /// Stream is written before Transport, following field order; GetProfileVideoUrl sets both.
    /// </summary>
    [XmlType(Namespace = MediaNs.Schema)]
    public class StreamSetup {
        public StreamType Stream;
        public Transport Transport;
    }
    
    /// <summary>
    /// XmlEnum maps each member to the schema string, so RTPUnicast is sent as "RTP-Unicast".
    /// </summary>
    [XmlType(Namespace = MediaNs.Schema)]
    public enum StreamType {
        [XmlEnum("RTP-Unicast")]
        RTPUnicast,
        [XmlEnum("RTP-Multicast")]
        RTPMulticast,
    }
    
    [XmlType(Namespace = MediaNs.Schema)]
    public class Transport {
        /// <summary>
        /// A single Protocol element; the GetProfileVideoUrl cast writes this directly from
        /// StreamingProtocol.
        /// </summary>
        public TransportProtocol Protocol;
    }
    
    /// <summary>
    /// The member order (UDP 0, TCP 1, RTSP 2, HTTP 3) matches StreamingProtocol, which the cast in
    /// GetProfileVideoUrl relies on; reordering either enum changes which transport is requested.
    /// </summary>
    [XmlType(Namespace = MediaNs.Schema)]
    public enum TransportProtocol {
        UDP,
        TCP,
        RTSP,
        HTTP,
    }
    
    #endregion
}
