namespace dorraNo.ONVIF.PTZ.ONVIFPTZ {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PTZClient : System.ServiceModel.ClientBase<dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZ>, dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZ {
        
        public PTZClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.PTZ.ONVIFPTZ.GetNodesResponse dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZ.GetNodes(dorraNo.ONVIF.PTZ.ONVIFPTZ.GetNodesRequest request) {
            return base.Channel.GetNodes(request);
        }
        
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZNode[] GetNodes() {
            dorraNo.ONVIF.PTZ.ONVIFPTZ.GetNodesRequest inValue = new dorraNo.ONVIF.PTZ.ONVIFPTZ.GetNodesRequest();
            dorraNo.ONVIF.PTZ.ONVIFPTZ.GetNodesResponse retVal = ((dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZ)(this)).GetNodes(inValue);
            return retVal.PTZNode;
        }
        
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZStatus GetStatus(string ProfileToken) {
            return base.Channel.GetStatus(ProfileToken);
        }
        
        public void AbsoluteMove(string ProfileToken, dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZVector Position) {
            base.Channel.AbsoluteMove(ProfileToken, Position);
        }
        
        public void RelativeMove(string ProfileToken, dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZVector Translation) {
            base.Channel.RelativeMove(ProfileToken, Translation);
        }
        
        public void ContinuousMove(string ProfileToken, dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZVector Velocity) {
            base.Channel.ContinuousMove(ProfileToken, Velocity);
        }
        
        public void Stop(string ProfileToken, bool PanTilt, bool Zoom) {
            base.Channel.Stop(ProfileToken, PanTilt, Zoom);
        }
        
        public void GotoHomePosition(string ProfileToken) {
            base.Channel.GotoHomePosition(ProfileToken);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.PTZ.ONVIFPTZ.GetPresetsResponse dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZ.GetPresets(dorraNo.ONVIF.PTZ.ONVIFPTZ.GetPresetsRequest request) {
            return base.Channel.GetPresets(request);
        }
        
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZPreset[] GetPresets(string ProfileToken) {
            dorraNo.ONVIF.PTZ.ONVIFPTZ.GetPresetsRequest inValue = new dorraNo.ONVIF.PTZ.ONVIFPTZ.GetPresetsRequest();
            inValue.ProfileToken = ProfileToken;
            dorraNo.ONVIF.PTZ.ONVIFPTZ.GetPresetsResponse retVal = ((dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZ)(this)).GetPresets(inValue);
            return retVal.Preset;
        }
        
        public void GotoPreset(string ProfileToken, string PresetToken) {
            base.Channel.GotoPreset(ProfileToken, PresetToken);
        }
        
        public string SetPreset(string ProfileToken, string PresetName, string PresetToken) {
            return base.Channel.SetPreset(ProfileToken, PresetName, PresetToken);
        }
    }
}
