using System.ServiceModel;
using System.Xml.Serialization;

// The calls of the ONVIF PTZ service (tptz, http://www.onvif.org/ver20/ptz/wsdl) the part needs.
namespace dorraNo.ONVIF.ONVIFPTZ {
    
    [ServiceContract(Namespace = PTZNs.Wsdl, ConfigurationName = "ONVIFPTZ.PTZ")]
    public interface PTZ {
        
        [OperationContract(Action = PTZNs.Wsdl + "/GetNodes")]
        [XmlSerializerFormat]
        GetNodesResponse GetNodes(GetNodesRequest request);
    }
    
    public class PTZClient : System.ServiceModel.ClientBase<dorraNo.ONVIF.ONVIFPTZ.PTZ>, dorraNo.ONVIF.ONVIFPTZ.PTZ {
        
        public PTZClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        dorraNo.ONVIF.ONVIFPTZ.GetNodesResponse dorraNo.ONVIF.ONVIFPTZ.PTZ.GetNodes(dorraNo.ONVIF.ONVIFPTZ.GetNodesRequest request) {
            return base.Channel.GetNodes(request);
        }
        
        public dorraNo.ONVIF.ONVIFPTZ.PTZNode[] GetNodes() {
            dorraNo.ONVIF.ONVIFPTZ.GetNodesRequest inValue = new dorraNo.ONVIF.ONVIFPTZ.GetNodesRequest();
            dorraNo.ONVIF.ONVIFPTZ.GetNodesResponse retVal = ((dorraNo.ONVIF.ONVIFPTZ.PTZ)(this)).GetNodes(inValue);
            return retVal.PTZNode;
        }
    }
    
    internal static class PTZNs {
        public const string Wsdl = "http://www.onvif.org/ver20/ptz/wsdl";
        public const string Schema = "http://www.onvif.org/ver10/schema";
    }
    
    [MessageContract(WrapperName = "GetNodes", WrapperNamespace = PTZNs.Wsdl, IsWrapped = true)]
    public class GetNodesRequest { }
    
    [MessageContract(WrapperName = "GetNodesResponse", WrapperNamespace = PTZNs.Wsdl, IsWrapped = true)]
    public class GetNodesResponse {
        [MessageBodyMember(Namespace = PTZNs.Wsdl, Order = 0)]
        [XmlElement("PTZNode")]
        public PTZNode[] PTZNode;
    }
    
    [XmlType(Namespace = PTZNs.Schema)]
    public class PTZNode {
        [XmlAttribute]
        public string token;
        public string Name;
    }
}
