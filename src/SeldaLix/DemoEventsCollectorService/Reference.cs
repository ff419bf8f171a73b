namespace SeldaLix.DemoEventsCollectorService {
    using System;
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="DemoEventsCollectorService.DemoEventsCollectorSoap")]
    public interface DemoEventsCollectorSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/InsertEvent", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StructuralObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityKeyMember[]))]
        System.IAsyncResult BeginInsertEvent(SeldaLix.DemoEventsCollectorService.DemoEvent event2, System.AsyncCallback callback, object asyncState);
        
        void EndInsertEvent(System.IAsyncResult result);
    }
}

namespace SeldaLix.SnapshotCollectorService {
    using System;
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="SnapshotCollectorService.SnapshotCollectorSoap")]
    public interface SnapshotCollectorSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/InsertSnapshot", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StructuralObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityKeyMember[]))]
        System.IAsyncResult BeginInsertSnapshot(SeldaLix.SnapshotCollectorService.DemoSnapshot snapshot, System.AsyncCallback callback, object asyncState);
        
        void EndInsertSnapshot(System.IAsyncResult result);
    }
}
