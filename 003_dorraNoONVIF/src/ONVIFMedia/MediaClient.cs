namespace dorraNo.ONVIF.ONVIFMedia {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class MediaClient : System.ServiceModel.ClientBase<dorraNo.ONVIF.ONVIFMedia.Media>, dorraNo.ONVIF.ONVIFMedia.Media {
        
        public MediaClient() {
        }
        
        public MediaClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MediaClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MediaClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MediaClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetVideoSourcesResponse dorraNo.ONVIF.ONVIFMedia.Media.GetVideoSources(dorraNo.ONVIF.ONVIFMedia.GetVideoSourcesRequest request) {
            return base.Channel.GetVideoSources(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.VideoSource[] GetVideoSources() {
            dorraNo.ONVIF.ONVIFMedia.GetVideoSourcesRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetVideoSourcesRequest();
            dorraNo.ONVIF.ONVIFMedia.GetVideoSourcesResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetVideoSources(inValue);
            return retVal.VideoSources;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetAudioSourcesResponse dorraNo.ONVIF.ONVIFMedia.Media.GetAudioSources(dorraNo.ONVIF.ONVIFMedia.GetAudioSourcesRequest request) {
            return base.Channel.GetAudioSources(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.AudioSource[] GetAudioSources() {
            dorraNo.ONVIF.ONVIFMedia.GetAudioSourcesRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetAudioSourcesRequest();
            dorraNo.ONVIF.ONVIFMedia.GetAudioSourcesResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetAudioSources(inValue);
            return retVal.AudioSources;
        }
        
        public dorraNo.ONVIF.ONVIFMedia.Profile CreateProfile(string Name, string Token) {
            return base.Channel.CreateProfile(Name, Token);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.Profile GetProfile(string ProfileToken) {
            return base.Channel.GetProfile(ProfileToken);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetProfilesResponse dorraNo.ONVIF.ONVIFMedia.Media.GetProfiles(dorraNo.ONVIF.ONVIFMedia.GetProfilesRequest request) {
            return base.Channel.GetProfiles(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.Profile[] GetProfiles() {
            dorraNo.ONVIF.ONVIFMedia.GetProfilesRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetProfilesRequest();
            dorraNo.ONVIF.ONVIFMedia.GetProfilesResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetProfiles(inValue);
            return retVal.Profiles;
        }
        
        public void AddVideoEncoderConfiguration(string ProfileToken, string ConfigurationToken) {
            base.Channel.AddVideoEncoderConfiguration(ProfileToken, ConfigurationToken);
        }
        
        public void RemoveVideoEncoderConfiguration(string ProfileToken) {
            base.Channel.RemoveVideoEncoderConfiguration(ProfileToken);
        }
        
        public void AddVideoSourceConfiguration(string ProfileToken, string ConfigurationToken) {
            base.Channel.AddVideoSourceConfiguration(ProfileToken, ConfigurationToken);
        }
        
        public void RemoveVideoSourceConfiguration(string ProfileToken) {
            base.Channel.RemoveVideoSourceConfiguration(ProfileToken);
        }
        
        public void AddAudioEncoderConfiguration(string ProfileToken, string ConfigurationToken) {
            base.Channel.AddAudioEncoderConfiguration(ProfileToken, ConfigurationToken);
        }
        
        public void RemoveAudioEncoderConfiguration(string ProfileToken) {
            base.Channel.RemoveAudioEncoderConfiguration(ProfileToken);
        }
        
        public void AddAudioSourceConfiguration(string ProfileToken, string ConfigurationToken) {
            base.Channel.AddAudioSourceConfiguration(ProfileToken, ConfigurationToken);
        }
        
        public void RemoveAudioSourceConfiguration(string ProfileToken) {
            base.Channel.RemoveAudioSourceConfiguration(ProfileToken);
        }
        
        public void AddPTZConfiguration(string ProfileToken, string ConfigurationToken) {
            base.Channel.AddPTZConfiguration(ProfileToken, ConfigurationToken);
        }
        
        public void RemovePTZConfiguration(string ProfileToken) {
            base.Channel.RemovePTZConfiguration(ProfileToken);
        }
        
        public void AddVideoAnalyticsConfiguration(string ProfileToken, string ConfigurationToken) {
            base.Channel.AddVideoAnalyticsConfiguration(ProfileToken, ConfigurationToken);
        }
        
        public void RemoveVideoAnalyticsConfiguration(string ProfileToken) {
            base.Channel.RemoveVideoAnalyticsConfiguration(ProfileToken);
        }
        
        public void AddMetadataConfiguration(string ProfileToken, string ConfigurationToken) {
            base.Channel.AddMetadataConfiguration(ProfileToken, ConfigurationToken);
        }
        
        public void RemoveMetadataConfiguration(string ProfileToken) {
            base.Channel.RemoveMetadataConfiguration(ProfileToken);
        }
        
        public void DeleteProfile(string ProfileToken) {
            base.Channel.DeleteProfile(ProfileToken);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetVideoSourceConfigurationsResponse dorraNo.ONVIF.ONVIFMedia.Media.GetVideoSourceConfigurations(dorraNo.ONVIF.ONVIFMedia.GetVideoSourceConfigurationsRequest request) {
            return base.Channel.GetVideoSourceConfigurations(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.VideoSourceConfiguration[] GetVideoSourceConfigurations() {
            dorraNo.ONVIF.ONVIFMedia.GetVideoSourceConfigurationsRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetVideoSourceConfigurationsRequest();
            dorraNo.ONVIF.ONVIFMedia.GetVideoSourceConfigurationsResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetVideoSourceConfigurations(inValue);
            return retVal.Configurations;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetVideoEncoderConfigurationsResponse dorraNo.ONVIF.ONVIFMedia.Media.GetVideoEncoderConfigurations(dorraNo.ONVIF.ONVIFMedia.GetVideoEncoderConfigurationsRequest request) {
            return base.Channel.GetVideoEncoderConfigurations(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.VideoEncoderConfiguration[] GetVideoEncoderConfigurations() {
            dorraNo.ONVIF.ONVIFMedia.GetVideoEncoderConfigurationsRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetVideoEncoderConfigurationsRequest();
            dorraNo.ONVIF.ONVIFMedia.GetVideoEncoderConfigurationsResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetVideoEncoderConfigurations(inValue);
            return retVal.Configurations;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetAudioSourceConfigurationsResponse dorraNo.ONVIF.ONVIFMedia.Media.GetAudioSourceConfigurations(dorraNo.ONVIF.ONVIFMedia.GetAudioSourceConfigurationsRequest request) {
            return base.Channel.GetAudioSourceConfigurations(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.AudioSourceConfiguration[] GetAudioSourceConfigurations() {
            dorraNo.ONVIF.ONVIFMedia.GetAudioSourceConfigurationsRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetAudioSourceConfigurationsRequest();
            dorraNo.ONVIF.ONVIFMedia.GetAudioSourceConfigurationsResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetAudioSourceConfigurations(inValue);
            return retVal.Configurations;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetAudioEncoderConfigurationsResponse dorraNo.ONVIF.ONVIFMedia.Media.GetAudioEncoderConfigurations(dorraNo.ONVIF.ONVIFMedia.GetAudioEncoderConfigurationsRequest request) {
            return base.Channel.GetAudioEncoderConfigurations(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.AudioEncoderConfiguration[] GetAudioEncoderConfigurations() {
            dorraNo.ONVIF.ONVIFMedia.GetAudioEncoderConfigurationsRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetAudioEncoderConfigurationsRequest();
            dorraNo.ONVIF.ONVIFMedia.GetAudioEncoderConfigurationsResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetAudioEncoderConfigurations(inValue);
            return retVal.Configurations;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetVideoAnalyticsConfigurationsResponse dorraNo.ONVIF.ONVIFMedia.Media.GetVideoAnalyticsConfigurations(dorraNo.ONVIF.ONVIFMedia.GetVideoAnalyticsConfigurationsRequest request) {
            return base.Channel.GetVideoAnalyticsConfigurations(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.VideoAnalyticsConfiguration[] GetVideoAnalyticsConfigurations() {
            dorraNo.ONVIF.ONVIFMedia.GetVideoAnalyticsConfigurationsRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetVideoAnalyticsConfigurationsRequest();
            dorraNo.ONVIF.ONVIFMedia.GetVideoAnalyticsConfigurationsResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetVideoAnalyticsConfigurations(inValue);
            return retVal.Configurations;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetMetadataConfigurationsResponse dorraNo.ONVIF.ONVIFMedia.Media.GetMetadataConfigurations(dorraNo.ONVIF.ONVIFMedia.GetMetadataConfigurationsRequest request)
        {
            return base.Channel.GetMetadataConfigurations(request);
        }

        public dorraNo.ONVIF.ONVIFMedia.MetadataConfiguration[] GetMetadataConfigurations()
        {
            dorraNo.ONVIF.ONVIFMedia.GetMetadataConfigurationsRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetMetadataConfigurationsRequest();
            dorraNo.ONVIF.ONVIFMedia.GetMetadataConfigurationsResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetMetadataConfigurations(inValue);
            return retVal.Configurations;
        }

        public dorraNo.ONVIF.ONVIFMedia.VideoSourceConfiguration GetVideoSourceConfiguration(string ConfigurationToken) {
            return base.Channel.GetVideoSourceConfiguration(ConfigurationToken);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.VideoEncoderConfiguration GetVideoEncoderConfiguration(string ConfigurationToken) {
            return base.Channel.GetVideoEncoderConfiguration(ConfigurationToken);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.AudioSourceConfiguration GetAudioSourceConfiguration(string ConfigurationToken) {
            return base.Channel.GetAudioSourceConfiguration(ConfigurationToken);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.AudioEncoderConfiguration GetAudioEncoderConfiguration(string ConfigurationToken) {
            return base.Channel.GetAudioEncoderConfiguration(ConfigurationToken);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.VideoAnalyticsConfiguration GetVideoAnalyticsConfiguration(string ConfigurationToken) {
            return base.Channel.GetVideoAnalyticsConfiguration(ConfigurationToken);
        }

        public dorraNo.ONVIF.ONVIFMedia.MetadataConfiguration GetMetadataConfiguration(string ConfigurationToken)
        {
            return base.Channel.GetMetadataConfiguration(ConfigurationToken);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoEncoderConfigurationsResponse dorraNo.ONVIF.ONVIFMedia.Media.GetCompatibleVideoEncoderConfigurations(dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoEncoderConfigurationsRequest request) {
            return base.Channel.GetCompatibleVideoEncoderConfigurations(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.VideoEncoderConfiguration[] GetCompatibleVideoEncoderConfigurations(string ProfileToken) {
            dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoEncoderConfigurationsRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoEncoderConfigurationsRequest();
            inValue.ProfileToken = ProfileToken;
            dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoEncoderConfigurationsResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetCompatibleVideoEncoderConfigurations(inValue);
            return retVal.Configurations;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoSourceConfigurationsResponse dorraNo.ONVIF.ONVIFMedia.Media.GetCompatibleVideoSourceConfigurations(dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoSourceConfigurationsRequest request) {
            return base.Channel.GetCompatibleVideoSourceConfigurations(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.VideoSourceConfiguration[] GetCompatibleVideoSourceConfigurations(string ProfileToken) {
            dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoSourceConfigurationsRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoSourceConfigurationsRequest();
            inValue.ProfileToken = ProfileToken;
            dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoSourceConfigurationsResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetCompatibleVideoSourceConfigurations(inValue);
            return retVal.Configurations;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetCompatibleAudioEncoderConfigurationsResponse dorraNo.ONVIF.ONVIFMedia.Media.GetCompatibleAudioEncoderConfigurations(dorraNo.ONVIF.ONVIFMedia.GetCompatibleAudioEncoderConfigurationsRequest request) {
            return base.Channel.GetCompatibleAudioEncoderConfigurations(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.AudioEncoderConfiguration[] GetCompatibleAudioEncoderConfigurations(string ProfileToken) {
            dorraNo.ONVIF.ONVIFMedia.GetCompatibleAudioEncoderConfigurationsRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetCompatibleAudioEncoderConfigurationsRequest();
            inValue.ProfileToken = ProfileToken;
            dorraNo.ONVIF.ONVIFMedia.GetCompatibleAudioEncoderConfigurationsResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetCompatibleAudioEncoderConfigurations(inValue);
            return retVal.Configurations;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetCompatibleAudioSourceConfigurationsResponse dorraNo.ONVIF.ONVIFMedia.Media.GetCompatibleAudioSourceConfigurations(dorraNo.ONVIF.ONVIFMedia.GetCompatibleAudioSourceConfigurationsRequest request) {
            return base.Channel.GetCompatibleAudioSourceConfigurations(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.AudioSourceConfiguration[] GetCompatibleAudioSourceConfigurations(string ProfileToken) {
            dorraNo.ONVIF.ONVIFMedia.GetCompatibleAudioSourceConfigurationsRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetCompatibleAudioSourceConfigurationsRequest();
            inValue.ProfileToken = ProfileToken;
            dorraNo.ONVIF.ONVIFMedia.GetCompatibleAudioSourceConfigurationsResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetCompatibleAudioSourceConfigurations(inValue);
            return retVal.Configurations;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoAnalyticsConfigurationsResponse dorraNo.ONVIF.ONVIFMedia.Media.GetCompatibleVideoAnalyticsConfigurations(dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoAnalyticsConfigurationsRequest request) {
            return base.Channel.GetCompatibleVideoAnalyticsConfigurations(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.VideoAnalyticsConfiguration[] GetCompatibleVideoAnalyticsConfigurations(string ProfileToken) {
            dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoAnalyticsConfigurationsRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoAnalyticsConfigurationsRequest();
            inValue.ProfileToken = ProfileToken;
            dorraNo.ONVIF.ONVIFMedia.GetCompatibleVideoAnalyticsConfigurationsResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetCompatibleVideoAnalyticsConfigurations(inValue);
            return retVal.Configurations;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFMedia.GetCompatibleMetadataConfigurationsResponse dorraNo.ONVIF.ONVIFMedia.Media.GetCompatibleMetadataConfigurations(dorraNo.ONVIF.ONVIFMedia.GetCompatibleMetadataConfigurationsRequest request) {
            return base.Channel.GetCompatibleMetadataConfigurations(request);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.MetadataConfiguration[] GetCompatibleMetadataConfigurations(string ProfileToken) {
            dorraNo.ONVIF.ONVIFMedia.GetCompatibleMetadataConfigurationsRequest inValue = new dorraNo.ONVIF.ONVIFMedia.GetCompatibleMetadataConfigurationsRequest();
            inValue.ProfileToken = ProfileToken;
            dorraNo.ONVIF.ONVIFMedia.GetCompatibleMetadataConfigurationsResponse retVal = ((dorraNo.ONVIF.ONVIFMedia.Media)(this)).GetCompatibleMetadataConfigurations(inValue);
            return retVal.Configurations;
        }
        
        public void SetVideoSourceConfiguration(dorraNo.ONVIF.ONVIFMedia.VideoSourceConfiguration Configuration, bool ForcePersistence) {
            base.Channel.SetVideoSourceConfiguration(Configuration, ForcePersistence);
        }
        
        public void SetVideoEncoderConfiguration(dorraNo.ONVIF.ONVIFMedia.VideoEncoderConfiguration Configuration, bool ForcePersistence) {
            base.Channel.SetVideoEncoderConfiguration(Configuration, ForcePersistence);
        }
        
        public void SetAudioSourceConfiguration(dorraNo.ONVIF.ONVIFMedia.AudioSourceConfiguration Configuration, bool ForcePersistence) {
            base.Channel.SetAudioSourceConfiguration(Configuration, ForcePersistence);
        }
        
        public void SetAudioEncoderConfiguration(dorraNo.ONVIF.ONVIFMedia.AudioEncoderConfiguration Configuration, bool ForcePersistence) {
            base.Channel.SetAudioEncoderConfiguration(Configuration, ForcePersistence);
        }
        
        public void SetVideoAnalyticsConfiguration(dorraNo.ONVIF.ONVIFMedia.VideoAnalyticsConfiguration Configuration, bool ForcePersistence) {
            base.Channel.SetVideoAnalyticsConfiguration(Configuration, ForcePersistence);
        }

        public void SetMetadataConfiguration(dorraNo.ONVIF.ONVIFMedia.MetadataConfiguration Configuration, bool ForcePersistence)
        {
            base.Channel.SetMetadataConfiguration(Configuration, ForcePersistence);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.VideoSourceConfigurationOptions GetVideoSourceConfigurationOptions(string ConfigurationToken, string ProfileToken) {
            return base.Channel.GetVideoSourceConfigurationOptions(ConfigurationToken, ProfileToken);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.VideoEncoderConfigurationOptions GetVideoEncoderConfigurationOptions(string ConfigurationToken, string ProfileToken) {
            return base.Channel.GetVideoEncoderConfigurationOptions(ConfigurationToken, ProfileToken);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.AudioSourceConfigurationOptions GetAudioSourceConfigurationOptions(string ConfigurationToken, string ProfileToken) {
            return base.Channel.GetAudioSourceConfigurationOptions(ConfigurationToken, ProfileToken);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.AudioEncoderConfigurationOptions GetAudioEncoderConfigurationOptions(string ConfigurationToken, string ProfileToken) {
            return base.Channel.GetAudioEncoderConfigurationOptions(ConfigurationToken, ProfileToken);
        }

        public dorraNo.ONVIF.ONVIFMedia.MetadataConfigurationOptions GetMetadataConfigurationOptions(string ConfigurationToken, string ProfileToken)
        {
            return base.Channel.GetMetadataConfigurationOptions(ConfigurationToken, ProfileToken);
        }

        public int GetGuaranteedNumberOfVideoEncoderInstances(out int JPEG, out int H264, out int MPEG4, string ConfigurationToken) {
            return base.Channel.GetGuaranteedNumberOfVideoEncoderInstances(out JPEG, out H264, out MPEG4, ConfigurationToken);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.MediaUri GetStreamUri(dorraNo.ONVIF.ONVIFMedia.StreamSetup StreamSetup, string ProfileToken) {
            return base.Channel.GetStreamUri(StreamSetup, ProfileToken);
        }
        
        public void StartMulticastStreaming(string ProfileToken) {
            base.Channel.StartMulticastStreaming(ProfileToken);
        }
        
        public void StopMulticastStreaming(string ProfileToken) {
            base.Channel.StopMulticastStreaming(ProfileToken);
        }
        
        public void SetSynchronizationPoint(string ProfileToken) {
            base.Channel.SetSynchronizationPoint(ProfileToken);
        }
        
        public dorraNo.ONVIF.ONVIFMedia.MediaUri GetSnapshotUri(string ProfileToken) {
            return base.Channel.GetSnapshotUri(ProfileToken);
        }
    }
}
