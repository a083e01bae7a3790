// Stand-in for the maker's entity library (Obvifen.MMS.Entities): only the members this plug-in uses.
// Plain public fields, so that every request and result round-trips through XmlSerializer.
using System;
using System.Collections.ObjectModel;
using Obvifen.MMS.Entities.Core;
using Obvifen.MMS.Entities.Participant;
using Obvifen.MMS.Entities.Performance.Interfaces;

namespace Obvifen.MMS.Entities.Performance.Interfaces
{
    /// <summary>
    /// A timed performance event within a transaction.
    /// </summary>
    public interface IEvent
    {
        IEvent ParentEvent { get; set; }
        Guid EventID { get; set; }
        Guid TransactionID { get; set; }
        int ServiceID { get; set; }
        string ClientName { get; set; }
        DateTime StartDateTime { get; set; }
        DateTime EndDateTime { get; set; }
        Obvifen.MMS.Entities.Performance.Mode Mode { get; set; }
    }
}

namespace Obvifen.MMS.Entities.Performance
{
    /// <summary>
    /// State of a performance event.
    /// </summary>
    public enum Mode
    {
        Requesting,
        Successful,
        Failure
    }

    /// <summary>
    /// The host's performance event.
    /// </summary>
    public class MMSEvent : IEvent
    {
        public IEvent ParentEvent { get; set; }
        public Guid EventID { get; set; }
        public Guid TransactionID { get; set; }
        public int ServiceID { get; set; }
        public string ClientName { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public Mode Mode { get; set; }
    }
}

namespace Obvifen.MMS.Entities.Core
{
    /// <summary>
    /// Outcome of a call: a code, its message and the details.
    /// </summary>
    public class ServiceStatus
    {
        public long StatusCode;
        public string StatusMessage;
        public Collection<string> DetailedMessage;
    }

    /// <summary>
    /// One error reported by a provider.
    /// </summary>
    public class ErrorRecord
    {
        public string errorPrefix;
        public string errorNumber;
        public string errorDescription;
        public string errorText;
    }
}

namespace Obvifen.MMS.Entities.Common
{
    /// <summary>
    /// Envelope data of a web service request.
    /// </summary>
    public class WebServiceRequest
    {
    }
}

namespace Obvifen.MMS.Entities.Participant
{
    /// <summary>
    /// Kind of a contact number.
    /// </summary>
    public enum PhoneType
    {
        Phone,
        Mobile
    }

    public class ContactName
    {
        public string firstName;
        public string middleInitial;
        public string lastName;
    }

    public class Address
    {
        public string addressLine1;
        public string addressLine2;
        public string city;
        public string stateProvince;
        public string postalCode;
        public string countryCode;
    }

    public class ContactNumber
    {
        public PhoneType phoneType;
        public string phoneNumber;
    }

    public class ContactInformation
    {
        public ContactName contactName;
        public Collection<Address> addresses;
        public string emailAddress;
        public Collection<ContactNumber> contactNumbers;
    }

    public class ParticipantInformation
    {
        public ContactInformation contactInformation;
    }

    public class ParticipantIdentification
    {
        public ParticipantInformation participantInformation;
    }
}

namespace Obvifen.MMS.Entities.Order
{
    public class ItemCustomization
    {
        public string parameterName;
        public string parameterValue;
    }

    public class InventoryOrderItem
    {
        public Collection<ItemCustomization> itemCustomizations;
        public string quantity;
        public string obvifenCatalogItemNumber;
    }

    public class NonInventoryOrderItem
    {
    }

    public class RecipientInformation
    {
        public ContactInformation contactInformation;
    }

    public class ShipToInfoShiptoKey
    {
        public RecipientInformation recipientInformation;
    }

    public class ShipToInfo
    {
        public ShipToInfoShiptoKey shipToInfoShiptoKey;
    }

    public class OrderEntry
    {
        public Collection<InventoryOrderItem> inventoryOrderItems;
        public Collection<NonInventoryOrderItem> nonInventoryOrderItems;
        public ParticipantIdentification participantIdentification;
        public ShipToInfo shipToInfo;
    }

    public class SubmitOrdersSearchOptions
    {
        public Obvifen.MMS.Entities.Common.WebServiceRequest webServiceRequest;
        public Collection<OrderEntry> orderEntryRequests;
        public string timestamp;
        public string version;
    }

    public class OrderItemCustomization
    {
        public string displayFieldType;
        public string customCode;
        public string customValue;
    }

    public class OrderEntryOrderLineStatus
    {
        public Collection<OrderItemCustomization> orderItemCustomizations;
    }

    public class ShipToGroupStatus
    {
        public Collection<OrderEntryOrderLineStatus> orderLineStatuses;
    }

    public class OrderEntryOrderStatusDetail
    {
        public Collection<ShipToGroupStatus> shipToGroupStatuses;
    }

    public class OrderStatusInfo
    {
        public OrderEntryOrderStatusDetail orderStatusDetail;
    }

    public class OrderEntryResponse
    {
        public OrderStatusInfo orderStatusInfo;
        public string clientOrderNumber;
    }

    public class SubmitOrdersSearchResult
    {
        public string ack;
        public string timestamp;
        public string version;
        public ServiceStatus status;
        public bool? serverError;
        public Collection<OrderEntryResponse> orderEntryResponses;
    }

    public class OrderLineUpdate
    {
        public Collection<ItemCustomization> itemCustomizations;
    }

    public class UpdateOrderRequest
    {
        public Collection<OrderLineUpdate> orderLineUpdates;
    }

    public class UpdateOrdersSearchOptions
    {
        public Obvifen.MMS.Entities.Common.WebServiceRequest webServiceRequest;
        public Collection<UpdateOrderRequest> updateOrderRequests;
        public string timestamp;
        public string version;
    }

    public class UpdateOrderResponse
    {
        public string success;
        public string serverError;
    }

    public class UpdateOrdersSearchResult
    {
        public string ack;
        public string timestamp;
        public string version;
        public ServiceStatus status;
        public bool? serverError;
        public bool success;
        public Collection<UpdateOrderResponse> updateOrderResponses;
    }

    public class OrderStatusSearchOptions
    {
    }

    public class OrderStatusSearchResult
    {
        public ServiceStatus status;
    }
}
