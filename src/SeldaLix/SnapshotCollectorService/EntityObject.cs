namespace SeldaLix.SnapshotCollectorService {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public abstract class EntityObject : StructuralObject {
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class EntityKeyMember {
        
        /// <remarks/>
        [XmlElementAttribute(Order=0)]
        public string Key { get; set; }
        
        /// <remarks/>
        [XmlElementAttribute(Order=1)]
        public object Value { get; set; }
    }
}
