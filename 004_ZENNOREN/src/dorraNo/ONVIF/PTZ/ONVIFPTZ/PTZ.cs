namespace dorraNo.ONVIF.PTZ.ONVIFPTZ {
    
    // The ONVIF PTZ service contract (http://www.onvif.org/ver20/ptz/wsdl): only the operations
    // and the members of its data types that the PTZ driver uses.
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", ConfigurationName="dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZ")]
    public interface PTZ {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetNodes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        dorraNo.ONVIF.PTZ.ONVIFPTZ.GetNodesResponse GetNodes(dorraNo.ONVIF.PTZ.ONVIFPTZ.GetNodesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="PTZStatus")]
        dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZStatus GetStatus(string ProfileToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/AbsoluteMove", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void AbsoluteMove(string ProfileToken, dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZVector Position);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/RelativeMove", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void RelativeMove(string ProfileToken, dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZVector Translation);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/ContinuousMove", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void ContinuousMove(string ProfileToken, dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZVector Velocity);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/Stop", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void Stop(string ProfileToken, bool PanTilt, bool Zoom);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GotoHomePosition", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GotoHomePosition(string ProfileToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetPresets", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        dorraNo.ONVIF.PTZ.ONVIFPTZ.GetPresetsResponse GetPresets(dorraNo.ONVIF.PTZ.ONVIFPTZ.GetPresetsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GotoPreset", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GotoPreset(string ProfileToken, string PresetToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/SetPreset", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="PresetToken")]
        string SetPreset(string ProfileToken, string PresetName, string PresetToken);
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNodes", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetNodesRequest {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNodesResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetNodesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PTZNode")]
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZNode[] PTZNode;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPresets", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetPresetsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public string ProfileToken;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPresetsResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetPresetsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Preset")]
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZPreset[] Preset;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZNode {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZSpaces SupportedPTZSpaces;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int MaximumNumberOfPresets;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool HomeSupported;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZSpaces {
        
        [System.Xml.Serialization.XmlElementAttribute("AbsolutePanTiltPositionSpace", Order=0)]
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.SpaceDescription[] AbsolutePanTiltPositionSpace;
        
        [System.Xml.Serialization.XmlElementAttribute("AbsoluteZoomPositionSpace", Order=1)]
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.SpaceDescription[] AbsoluteZoomPositionSpace;
        
        [System.Xml.Serialization.XmlElementAttribute("RelativePanTiltTranslationSpace", Order=2)]
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.SpaceDescription[] RelativePanTiltTranslationSpace;
        
        [System.Xml.Serialization.XmlElementAttribute("RelativeZoomTranslationSpace", Order=3)]
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.SpaceDescription[] RelativeZoomTranslationSpace;
        
        [System.Xml.Serialization.XmlElementAttribute("ContinuousPanTiltVelocitySpace", Order=4)]
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.SpaceDescription[] ContinuousPanTiltVelocitySpace;
        
        [System.Xml.Serialization.XmlElementAttribute("ContinuousZoomVelocitySpace", Order=5)]
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.SpaceDescription[] ContinuousZoomVelocitySpace;
    }
    
    // Space2DDescription and Space1DDescription: only the space's URI is read.
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SpaceDescription {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI", Order=0)]
        public string URI;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZStatus {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.PTZVector Position;
    }
    
    // PTZVector, also standing for PTZSpeed, which has the same members.
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZVector {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.Vector2D PanTilt;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public dorraNo.ONVIF.PTZ.ONVIFPTZ.Vector1D Zoom;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Vector2D {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float x;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float y;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Vector1D {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float x;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZPreset {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token;
    }
}
