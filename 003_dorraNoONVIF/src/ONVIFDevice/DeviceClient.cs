using System.ServiceModel;
using System.Xml.Serialization;

// The one call of the ONVIF device service (tds) the part needs: GetCapabilities, which gives the
// addresses of the camera's media and PTZ services.
namespace dorraNo.ONVIF.ONVIFDevice {
    
    [ServiceContract(Namespace = DeviceNs.Wsdl, ConfigurationName = "ONVIFDevice.Device")]
    public interface Device {
        
        [OperationContract(Action = DeviceNs.Wsdl + "/GetCapabilities")]
        [XmlSerializerFormat]
        [return: MessageParameter(Name = "Capabilities")]
        Capabilities GetCapabilities();
    }
    
    public class DeviceClient : System.ServiceModel.ClientBase<dorraNo.ONVIF.ONVIFDevice.Device>, dorraNo.ONVIF.ONVIFDevice.Device {
        
        public DeviceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public dorraNo.ONVIF.ONVIFDevice.Capabilities GetCapabilities() {
            return base.Channel.GetCapabilities();
        }
    }
    
    internal static class DeviceNs {
        public const string Wsdl = "http://www.onvif.org/ver10/device/wsdl";
        public const string Schema = "http://www.onvif.org/ver10/schema";
    }
    
    [XmlType(Namespace = DeviceNs.Schema)]
    public class Capabilities {
        public ServiceCapabilities Media;
        public ServiceCapabilities PTZ;
    }
    
    // The XAddr that MediaCapabilities and PTZCapabilities both carry.
    [XmlType(Namespace = DeviceNs.Schema)]
    public class ServiceCapabilities {
        [XmlElement(DataType = "anyURI")]
        public string XAddr;
    }
}
