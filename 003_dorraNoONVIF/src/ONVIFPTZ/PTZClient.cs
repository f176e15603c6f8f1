/*
 * Declares the SOAP contract and client proxy for the ONVIF PTZ calls the program makes, plus the
 * XML-serialised messages and data types they carry. PTZClient forwards each call to its
 * ClientBase channel. GetNodes and GetPresets go through wrapped message contracts, which the
 * public overloads build and unwrap so callers get plain arrays. Operations and message wrappers
 * use the PTZ WSDL namespace and data types the ONVIF schema namespace, both held in PTZNs.
 */
using System.ServiceModel;
using System.Xml.Serialization;

// The calls of the ONVIF PTZ service (tptz, http://www.onvif.org/ver20/ptz/wsdl) the parts need
// (003 lists the nodes, the 004 PTZ driver steers them).
namespace dorraNo.ONVIF.ONVIFPTZ {
    
    /// <summary>
    /// Each operation's Action is the WSDL namespace plus the operation name, e.g. PTZNs.Wsdl +
    /// "/GetStatus", and it is sent as the SOAP action of that request.
    /// </summary>
    [ServiceContract(Namespace = PTZNs.Wsdl, ConfigurationName = "ONVIFPTZ.PTZ")]
    public interface PTZ {
        
        /// <summary>
        /// XmlSerializerFormat makes the XmlSerializer, not the DataContractSerializer, read and
        /// write the bodies, so the Xml* attributes on the types below take effect.
        /// </summary>
        [OperationContract(Action = PTZNs.Wsdl + "/GetNodes")]
        [XmlSerializerFormat]
        GetNodesResponse GetNodes(GetNodesRequest request);
        
        /// <summary>
        /// For parameter-style operations the parameter names become the child element names inside
        /// the request wrapper, so ProfileToken must keep its exact spelling; the return attribute
        /// reads the reply's PTZStatus element instead of the default GetStatusResult.
        /// </summary>
        [OperationContract(Action = PTZNs.Wsdl + "/GetStatus")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "PTZStatus")]
        PTZStatus GetStatus(string ProfileToken);
        
        [OperationContract(Action = PTZNs.Wsdl + "/AbsoluteMove")]
        [XmlSerializerFormat]
        void AbsoluteMove(string ProfileToken, PTZVector Position);
        
        [OperationContract(Action = PTZNs.Wsdl + "/RelativeMove")]
        [XmlSerializerFormat]
        void RelativeMove(string ProfileToken, PTZVector Translation);
        
        [OperationContract(Action = PTZNs.Wsdl + "/ContinuousMove")]
        [XmlSerializerFormat]
        void ContinuousMove(string ProfileToken, PTZVector Velocity);
        
        [OperationContract(Action = PTZNs.Wsdl + "/Stop")]
        [XmlSerializerFormat]
        void Stop(string ProfileToken, bool PanTilt, bool Zoom);
        
        [OperationContract(Action = PTZNs.Wsdl + "/GotoHomePosition")]
        [XmlSerializerFormat]
        void GotoHomePosition(string ProfileToken);
        
        [OperationContract(Action = PTZNs.Wsdl + "/GetPresets")]
        [XmlSerializerFormat]
        GetPresetsResponse GetPresets(GetPresetsRequest request);
        
        [OperationContract(Action = PTZNs.Wsdl + "/GotoPreset")]
        [XmlSerializerFormat]
        void GotoPreset(string ProfileToken, string PresetToken);
        
        /// <summary>
        /// A null PresetToken is left out of the request; the return value is read from the reply's
        /// PresetToken element.
        /// </summary>
        [OperationContract(Action = PTZNs.Wsdl + "/SetPreset")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "PresetToken")]
        string SetPreset(string ProfileToken, string PresetName, string PresetToken);
    }
    
    /// <summary>
    /// Every operation is a one-line forward to base.Channel, the proxy ClientBase creates, and the
    /// class implements the contract itself so it can be used through either type.
    /// </summary>
    public class PTZClient : System.ServiceModel.ClientBase<dorraNo.ONVIF.ONVIFPTZ.PTZ>, dorraNo.ONVIF.ONVIFPTZ.PTZ {
        
        /// <summary>
        /// Client&lt;T, TChannel&gt; in UsernameToken.cs finds this (Binding, EndpointAddress)
        /// constructor through Activator.CreateInstance, so its signature must stay.
        /// </summary>
        public PTZClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Explicit and hidden from IntelliSense; callers use the parameterless GetNodes, which
        /// reaches this overload through a cast.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFPTZ.GetNodesResponse dorraNo.ONVIF.ONVIFPTZ.PTZ.GetNodes(dorraNo.ONVIF.ONVIFPTZ.GetNodesRequest request) {
            return base.Channel.GetNodes(request);
        }
        
        public dorraNo.ONVIF.ONVIFPTZ.PTZNode[] GetNodes() {
            dorraNo.ONVIF.ONVIFPTZ.GetNodesRequest inValue = new dorraNo.ONVIF.ONVIFPTZ.GetNodesRequest();
            // The cast to PTZ is needed because the message-contract overload exists only as an
            // explicit interface member.
            dorraNo.ONVIF.ONVIFPTZ.GetNodesResponse retVal = ((dorraNo.ONVIF.ONVIFPTZ.PTZ)(this)).GetNodes(inValue);
            return retVal.PTZNode;
        }
        
        public dorraNo.ONVIF.ONVIFPTZ.PTZStatus GetStatus(string ProfileToken) {
            return base.Channel.GetStatus(ProfileToken);
        }
        
        public void AbsoluteMove(string ProfileToken, dorraNo.ONVIF.ONVIFPTZ.PTZVector Position) {
            base.Channel.AbsoluteMove(ProfileToken, Position);
        }
        
        public void RelativeMove(string ProfileToken, dorraNo.ONVIF.ONVIFPTZ.PTZVector Translation) {
            base.Channel.RelativeMove(ProfileToken, Translation);
        }
        
        public void ContinuousMove(string ProfileToken, dorraNo.ONVIF.ONVIFPTZ.PTZVector Velocity) {
            base.Channel.ContinuousMove(ProfileToken, Velocity);
        }
        
        public void Stop(string ProfileToken, bool PanTilt, bool Zoom) {
            base.Channel.Stop(ProfileToken, PanTilt, Zoom);
        }
        
        public void GotoHomePosition(string ProfileToken) {
            base.Channel.GotoHomePosition(ProfileToken);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFPTZ.GetPresetsResponse dorraNo.ONVIF.ONVIFPTZ.PTZ.GetPresets(dorraNo.ONVIF.ONVIFPTZ.GetPresetsRequest request) {
            return base.Channel.GetPresets(request);
        }
        
        /// <summary>
        /// Same pattern as GetNodes: puts the profile token into the wrapped request, calls the
        /// explicit overload and returns only the Preset array.
        /// </summary>
        public dorraNo.ONVIF.ONVIFPTZ.PTZPreset[] GetPresets(string ProfileToken) {
            dorraNo.ONVIF.ONVIFPTZ.GetPresetsRequest inValue = new dorraNo.ONVIF.ONVIFPTZ.GetPresetsRequest();
            inValue.ProfileToken = ProfileToken;
            dorraNo.ONVIF.ONVIFPTZ.GetPresetsResponse retVal = ((dorraNo.ONVIF.ONVIFPTZ.PTZ)(this)).GetPresets(inValue);
            return retVal.Preset;
        }
        
        public void GotoPreset(string ProfileToken, string PresetToken) {
            base.Channel.GotoPreset(ProfileToken, PresetToken);
        }
        
        public string SetPreset(string ProfileToken, string PresetName, string PresetToken) {
            return base.Channel.SetPreset(ProfileToken, PresetName, PresetToken);
        }
    }
    
    /// <summary>
    /// Both are XML namespace URIs compared as exact strings, so replies must use them unchanged.
    /// </summary>
    internal static class PTZNs {
        public const string Wsdl = "http://www.onvif.org/ver20/ptz/wsdl";
        public const string Schema = "http://www.onvif.org/ver10/schema";
    }
    
    [MessageContract(WrapperName = "GetNodes", WrapperNamespace = PTZNs.Wsdl, IsWrapped = true)]
    public class GetNodesRequest { }
    
    [MessageContract(WrapperName = "GetNodesResponse", WrapperNamespace = PTZNs.Wsdl, IsWrapped = true)]
    public class GetNodesResponse {
        /// <summary>
        /// XmlElement without a wrapper element maps each repeated PTZNode child to one array item,
        /// e.g. a reply with two PTZNode elements gives a two-item array.
        /// </summary>
        [MessageBodyMember(Namespace = PTZNs.Wsdl, Order = 0)]
        [XmlElement("PTZNode")]
        public PTZNode[] PTZNode;
    }
    
    [MessageContract(WrapperName = "GetPresets", WrapperNamespace = PTZNs.Wsdl, IsWrapped = true)]
    public class GetPresetsRequest {
        [MessageBodyMember(Namespace = PTZNs.Wsdl, Order = 0)]
        public string ProfileToken;
    }
    
    [MessageContract(WrapperName = "GetPresetsResponse", WrapperNamespace = PTZNs.Wsdl, IsWrapped = true)]
    public class GetPresetsResponse {
        [MessageBodyMember(Namespace = PTZNs.Wsdl, Order = 0)]
        [XmlElement("Preset")]
        public PTZPreset[] Preset;
    }
    
    /// <summary>
    /// Only the members below are read; the serializer skips any other child elements of the node.
    /// </summary>
    [XmlType(Namespace = PTZNs.Schema)]
    public class PTZNode {
        /// <summary>
        /// token is an attribute of the node element, while Name and the rest are child elements.
        /// </summary>
        [XmlAttribute]
        public string token;
        public string Name;
        public PTZSpaces SupportedPTZSpaces;
        /// <summary>
        /// These stay 0 and false when their elements are missing, which PTZDevice reads as no
        /// presets and no home position.
        /// </summary>
        public int MaximumNumberOfPresets;
        public bool HomeSupported;
    }
    
    [XmlType(Namespace = PTZNs.Schema)]
    public class PTZSpaces {
        /// <summary>
        /// Each space element may repeat, giving several entries; PTZDevice only checks whether a
        /// list has any entry.
        /// </summary>
        [XmlElement("AbsolutePanTiltPositionSpace")]
        public SpaceDescription[] AbsolutePanTiltPositionSpace;
        [XmlElement("AbsoluteZoomPositionSpace")]
        public SpaceDescription[] AbsoluteZoomPositionSpace;
        [XmlElement("RelativePanTiltTranslationSpace")]
        public SpaceDescription[] RelativePanTiltTranslationSpace;
        [XmlElement("RelativeZoomTranslationSpace")]
        public SpaceDescription[] RelativeZoomTranslationSpace;
        [XmlElement("ContinuousPanTiltVelocitySpace")]
        public SpaceDescription[] ContinuousPanTiltVelocitySpace;
        [XmlElement("ContinuousZoomVelocitySpace")]
        public SpaceDescription[] ContinuousZoomVelocitySpace;
    }
    
    // Space2DDescription and Space1DDescription: only the space's URI is read.
    [XmlType(Namespace = PTZNs.Schema)]
    public class SpaceDescription {
        [XmlElement(DataType = "anyURI")]
        public string URI;
    }
    
    [XmlType(Namespace = PTZNs.Schema)]
    public class PTZStatus {
        /// <summary>
        /// Only the position is read from the status; a missing Position element leaves it null,
        /// which PTZDevice replaces with an empty vector.
        /// </summary>
        public PTZVector Position;
    }
    
    // PTZVector, also standing for PTZSpeed, which has the same members.
    [XmlType(Namespace = PTZNs.Schema)]
    public class PTZVector {
        /// <summary>
        /// A null member is left out of the XML, so a vector with only Zoom set sends just a Zoom
        /// element.
        /// </summary>
        public Vector2D PanTilt;
        public Vector1D Zoom;
    }
    
    [XmlType(Namespace = PTZNs.Schema)]
    public class Vector2D {
        /// <summary>
        /// x and y are written as attributes, e.g. x="0.5" y="-0.2" on the PanTilt element.
        /// </summary>
        [XmlAttribute]
        public float x;
        [XmlAttribute]
        public float y;
    }
    
    [XmlType(Namespace = PTZNs.Schema)]
    public class Vector1D {
        [XmlAttribute]
        public float x;
    }
    
    [XmlType(Namespace = PTZNs.Schema)]
    public class PTZPreset {
        [XmlAttribute]
        public string token;
        public string Name;
    }
}
