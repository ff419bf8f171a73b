/*
 * Defines DemoEvent, the record sent to the events collector, and a client that sends it.
 * DemoEvent's six fields are written as XML elements in the tempuri.org namespace, in the order 0
 * to 5 that their XmlElement attributes give. Each setter stores the value first and then names
 * the changed property through the inherited RaisePropertyChanged. DemoEventsCollectorSoapClient
 * turns the contract's BeginInsertEvent/EndInsertEvent pair into one call that returns at once and
 * reports its outcome through the InsertEventCompleted event.
 */
namespace SeldaLix.DemoEventsCollectorService {
    using System;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using SeldaLix.SnapshotCollectorService;
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class DemoEvent : EntityObject {
        
        /// <summary>
        /// Backing fields for the properties below. Each property raises a change notice with a
        /// string that must match the property's own name; otherwise a listener that goes by name
        /// never sees the change.
        /// </summary>
        private System.Guid idField;
        
        private System.Guid sessionIdField;
        
        private string eventTypeField;
        
        private string eventDataField;
        
        private string demoTypeField;
        
        private System.DateTime eventTimeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.Guid Id {
            get {
                return this.idField;
            }
            set {
                // The field is assigned before the notice is raised, so a listener that reads the
                // property back gets the new value.
                this.idField = value;
                this.RaisePropertyChanged("Id");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.Guid SessionId {
            get {
                return this.sessionIdField;
            }
            set {
                this.sessionIdField = value;
                this.RaisePropertyChanged("SessionId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string EventType {
            get {
                return this.eventTypeField;
            }
            set {
                this.eventTypeField = value;
                this.RaisePropertyChanged("EventType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string EventData {
            get {
                return this.eventDataField;
            }
            set {
                this.eventDataField = value;
                this.RaisePropertyChanged("EventData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string DemoType {
            get {
                return this.demoTypeField;
            }
            set {
                this.demoTypeField = value;
                this.RaisePropertyChanged("DemoType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public System.DateTime EventTime {
            get {
                return this.eventTimeField;
            }
            set {
                this.eventTimeField = value;
                this.RaisePropertyChanged("EventTime");
            }
        }
    }
    
    /// <summary>
    /// Client of the DemoEventsCollectorSoap contract; InsertEventCompleted carries the call's
    /// error, if any.
    /// </summary>
    public partial class DemoEventsCollectorSoapClient : ClientBase<DemoEventsCollectorSoap> {
        
        /// <summary>
        /// The binding and address are supplied by the caller, so no endpoint configuration is read
        /// here.
        /// </summary>
        public DemoEventsCollectorSoapClient(Binding binding, EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Raised inside the callback given to BeginInsertEvent, so it runs on whatever thread
        /// completes the call. With no handler attached, the outcome, including any error, is lost.
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> InsertEventCompleted;
        
        /// <summary>
        /// userState is not passed to the channel. It only comes back in the completion's
        /// arguments, so a caller can tell its calls apart.
        /// </summary>
        public void InsertEventAsync(DemoEvent event2, object userState) {
            this.Channel.BeginInsertEvent(event2, result => {
                Exception error = null;
                try {
                    // EndInsertEvent finishes the call and rethrows any failure. The failure is
                    // caught and passed on as the Error of the arguments rather than thrown, and
                    // Cancelled is always false.
                    this.Channel.EndInsertEvent(result);
                }
                catch (Exception exc) {
                    error = exc;
                }
                if (this.InsertEventCompleted != null) {
                    this.InsertEventCompleted(this, new AsyncCompletedEventArgs(error, false, userState));
                }
            }, null);
        }
    }
}
