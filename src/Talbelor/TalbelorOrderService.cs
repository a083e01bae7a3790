/*
 * Turns order submits and cancels into form-encoded key=value posts to an external provider, and
 * maps the provider's key=value replies back into order results. Status queries return
 * NOT_IMPLEMENTED without calling the provider. Each public entry point unwraps an
 * ImplementationDataObject and passes its options to a private overload, which stores the caller's
 * event, validates, builds the request string and invokes the provider; any exception that escapes
 * becomes a PROCESS_FAILURE status. Building a request looks up brand credentials and the endpoint
 * through a stored-procedure repository and records problems on the submit or update response
 * helper, and the provider is called only while that helper shows no recorded status or server
 * error. The helpers, the events, the last reply and the endpoint are instance fields, and no
 * method here resets the helpers, so their contents carry over between calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvifen.MMS.Entities.Performance.Interfaces;
using MarsFramework;
using MarsFramework.Helpers;
using System.Collections.ObjectModel;
using Obvifen.MMS.Entities.Order;
using Obvifen.MMS.Entities.Core;
using System.Globalization;
using Obvifen.MMS.Entities.Performance;
using System.Configuration;
using MarsFramework.Interfaces;
using System.Xml;
using System.IO;
using MarsFramework.Entities;
using CommerceFulfillment.Service.Talbelor;
using CommerceFulfillment.DataAccess;
using CommerceFulfillment.Entity;
using System.Text;


namespace Talbelor
{
    /// <summary>
    ///  Model of the service parameters, status and process data
    /// </summary>
    /// 

    [Serializable]
    public class TalbelorOrderService : MarshalByRefObject, IOrderImpl, IDisposable
    {
       
        /// <summary>
        /// Holds the raw reply of the most recent provider call; each submit or cancel overwrites
        /// it, so it is only meaningful right after CallTalbelor returns.
        /// </summary>
        string strResponseStreamData;

        //Declarations and supporting properties to capture the event
        private IEvent marsEvent = null;
        /// <summary>
        /// Child event timed around one provider round trip. InitializeProviderEvent creates it
        /// under marsEvent, the caller's event that each private entry overload stores first.
        /// UpdateProviderEvent closes it, and the send, receive and error log entries are written
        /// against it. It is replaced on each provider call, so it only describes the call in
        /// progress.
        /// </summary>
        private IEvent providerEvent = null;
        /// <summary>
        /// Operation name of the current provider event, kept for the event's service code
        /// "Talbelor.&lt;operation&gt;".
        /// </summary>
        private string operationName = null;

        //Properties to capture the requestHelper values
        private Talbelor.Utilities.SubmitOrdersResponseHelper submitOrdersResponseHelper;
        /// <summary>
        /// Shared by the whole submit path. ValidateSubmitOrdersRequest, BuildOrdersRequestAsString
        /// and GetBrandInfo append errors to its Response. ProcessSubmitOrdersRequest reads
        /// Response.status to decide whether the provider is called, and
        /// InvokeTalbelorServiceForSubmitOrders checks Response.serverError once the reply arrives.
        /// </summary>
        public Talbelor.Utilities.SubmitOrdersResponseHelper SubmitOrdersResponseHelper
        {
            get { return submitOrdersResponseHelper; }
            set { submitOrdersResponseHelper = value;}
        }

        /// <summary>
        /// Backing field for the cancel-path error collector; the constructor creates it and the
        /// update methods only append to it.
        /// </summary>
        private Talbelor.Utilities.UpdateOrdersResponseHelper updateOrdersResponseHelper;
        /// <summary>
        /// Collects errors for a cancel; InvokeTalbelorServiceForUpdateOrders checks
        /// Response.serverError both before the provider call and after it.
        /// </summary>
        public Talbelor.Utilities.UpdateOrdersResponseHelper UpdateOrdersResponseHelper
        {
            get { return updateOrdersResponseHelper; }
            set { updateOrdersResponseHelper = value; }
        }

        private IDataAccess<Brand> brandAccessRepository;
        /// <summary>
        /// GetBrandInfo assigns a new SqlStoredProcedureDataAccess&lt;Brand&gt; to this property
        /// before every lookup, so a repository set from outside is replaced before it is queried.
        /// </summary>
        public IDataAccess<Brand> BrandAccessRepository
        {
            get { return brandAccessRepository; }
            set { brandAccessRepository = value; }
        }

        private IWebRequest talbelorImplementation;
        /// <summary>
        /// CallTalbelor assigns a new TalbelorWebRequest on every call, so a value set from outside
        /// is overwritten before the request is sent.
        /// </summary>
        public IWebRequest TalbelorImplementation
        {
            get { return talbelorImplementation; }
            set { talbelorImplementation = value; }
        }

        private List<string> talbelorMethods = null;

        //Defualt End point URL for Talbelor
        private string EndpointUrl = "https://api.talbelor.com/API/GCertV2.5/GCertDoRequest.aspx";        

        /// <summary>
        /// Set by the first Dispose(bool) call so that the cleanup body runs at most once, whether
        /// it is reached from Dispose or from the finalizer.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Creates both response helpers once per instance, so every submit and cancel made through
        /// this object appends to the same two helpers. Because the class derives from
        /// MarshalByRefObject, a caller in another application domain reaches this same instance by
        /// reference, and the shared fields go with it.
        /// </summary>
        public TalbelorOrderService()
        {
            //Required objects for Submit and Update order
            SubmitOrdersResponseHelper = new Talbelor.Utilities.SubmitOrdersResponseHelper();
            UpdateOrdersResponseHelper = new Talbelor.Utilities.UpdateOrdersResponseHelper();
            talbelorMethods = new List<string>();
            // Populated after the list is created, because PopulateListOfTalbelorMethods adds to
            // the list passed in and does not allocate it.
            PopulateListOfTalbelorMethods(talbelorMethods);
        }

        /// <summary>
        /// Populates the Methods implemented by Talbelor
        /// </summary>
        private void PopulateListOfTalbelorMethods(List<string> talbelorMethods)
        {
            // The catch only rethrows, so an exception from Add reaches the constructor with its
            // stack intact.
            try
            {
                talbelorMethods.Add("ExternalOrders");
                talbelorMethods.Add("InternationalOrders");
                talbelorMethods.Add("InventoryOrders");
            }  
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Queries for Order Status
        /// </summary>
        public Obvifen.MMS.Entities.Order.OrderStatusSearchResult GetOrderStatus(ImplementationDataObject data)
        {
            // Public status query. Whatever the private overload returns is passed back as is, and
            // any exception is turned into a PROCESS_FAILURE result, so this method returns a
            // result instead of throwing.
            Obvifen.MMS.Entities.Order.OrderStatusSearchResult searchResults = null;
            try
            {
                // The 'as' cast yields null when MethodData is a different type. The private
                // overload never reads the options, so even then the result is the NOT_IMPLEMENTED
                // status.
                searchResults = GetOrderStatus(data.MethodData as Obvifen.MMS.Entities.Order.OrderStatusSearchOptions
                    , data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                // The failure status is built from the PROCESS_FAILURE message with three
                // placeholder values. The log entry uses marsEvent, which holds whatever event the
                // last private overload stored on this instance.
                if (searchResults == null) 
                    searchResults = new Obvifen.MMS.Entities.Order.OrderStatusSearchResult();
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("ExternalServiceCallName", "Talbelor");
                // The ErrorCode placeholder is filled with the numeric part of the PROCESS_FAILURE
                // message itself, the text before its first '|'. For a message of the form
                // "500|detail|text" it would be 500.
                parameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                parameters.Add("ErrorDescription", "ProcessingError");
                searchResults.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, parameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError",marsEvent, ex,
                   AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                return searchResults;
            }
            return searchResults;
        }

        /// <summary>
        /// Queries for Order Status
        /// </summary>
        /// <param name="request"></param>
        /// <param name="iEvent"></param>
        /// <param name="appData"></param>
        /// <returns></returns>
        private Obvifen.MMS.Entities.Order.OrderStatusSearchResult GetOrderStatus(Obvifen.MMS.Entities.Order.OrderStatusSearchOptions request
            , MarsFramework.Entities.ApplicationData appData, IEvent iEvent)
        {
            Obvifen.MMS.Entities.Order.OrderStatusSearchResult searchResults = null;
            try
            {
                // Stored before any other work so that the public wrapper's catch, and later
                // provider events, use this call's event as their parent.
                marsEvent = iEvent;
                searchResults = new Obvifen.MMS.Entities.Order.OrderStatusSearchResult();

                // No provider request is made. The status always comes from the NOT_IMPLEMENTED
                // message without placeholder values, so any braces in its detail segment are kept
                // as written.
                searchResults.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("GetOrderResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, searchResults, Severity.Information);

            }
            catch
            {
                throw;
            }
            return searchResults;
        }

        /// <summary>
        /// Updates the Service Response
        /// </summary>
        /// <param name="status"></param>
        /// <param name="errorMessage"></param>
        /// <param name="parameters"></param>
        /// <param name="populateDetailedMessage"></param>
        private void PopulateStatus(ServiceStatus status, string errorMessage, Dictionary<string, string> parameters, bool populateDetailedMessage)
        {
            // Fills an existing status from an error message split on '|': segment 0 is the
            // numeric code, segment 1 the detailed text and segment 2 the status message. Only the
            // cancel success path uses this overload; the other overload below does the same work
            // on a new ServiceStatus. A null message throws on Split. With populateDetailedMessage
            // set, fewer than three segments makes the indexing throw IndexOutOfRangeException,
            // which the catch passes on.
            int statusCode = 0;
            try
            {
                // Replaced rather than appended to, so detail lines already on the status are
                // dropped.
                status.DetailedMessage = new Collection<string>();
                string[] statusCodes = errorMessage.Split('|');
                string detMsg;

                // Split returns at least one element for any non-null string, so segment 0 is
                // always present here.
                if (statusCodes.Length > 0)
                {
                    // A first segment that is not a 32-bit integer gives status code 0; for
                    // example "abc|x|y" yields 0.
                    status.StatusCode = (int.TryParse(statusCodes[0], out statusCode) ? statusCode : 0);

                    if (populateDetailedMessage)
                    {
                        // The detail segment may hold placeholders written as {Name}; only the
                        // braced placeholder is replaced, and the braces are removed afterwards.
                        detMsg = statusCodes[1];
                        // When parameters is null no replacement or brace stripping happens, so a
                        // detail text such as "{ErrorCode} failed" is stored with its braces.
                        if (parameters != null)
                        {
                            //Replace given parameters in the detailed message, to give more information as to why the error is populated
                            foreach (KeyValuePair<string, string> s in parameters)
                            {
                                // Given "{ErrorCode} from {ExternalServiceCallName}" with
                                // ErrorCode=5 and ExternalServiceCallName=Talbelor, the result is
                                // "5 from Talbelor". Because all braces are stripped after the
                                // loop, a brace inside a parameter value is removed too.
                                detMsg = detMsg.Replace(string.Format("{{{0}}}", s.Key), s.Value);
                            }
                            detMsg = detMsg.Replace("{", "");
                            detMsg = detMsg.Replace("}", "");
                        }
                        status.DetailedMessage.Add(detMsg);
                    }
                    // Read whether or not the detail line was requested, so even with
                    // populateDetailedMessage false the message needs a third segment.
                    status.StatusMessage = statusCodes[2];
                }
            }
            catch
            {
                throw;
            }
        }
        #region Submit User  

        /// <summary>
        /// Submits Orders
        /// </summary>
        public Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult SubmitOrders(ImplementationDataObject data)
        {
            // Public submit entry. It follows the same pattern as GetOrderStatus: the private
            // overload does the work, and any exception is logged as Critical against marsEvent
            // and returned as a PROCESS_FAILURE status.
            Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult searchResults = null;
            try
            {
                // When MethodData is not SubmitOrdersSearchOptions the cast gives null, and the
                // private overload throws when it reads webServiceRequest. That exception lands in
                // the catch below.
                searchResults = SubmitOrders(data.MethodData as Obvifen.MMS.Entities.Order.SubmitOrdersSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (searchResults == null)
                    searchResults = new Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult();
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("ExternalServiceCallName", "Talbelor");
                parameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                parameters.Add("ErrorDescription", "ProcessingError");
                searchResults.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, parameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex,
                   AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                return searchResults;
            }

            return searchResults;
        }

        /// <summary>
        /// Submits Orders
        /// </summary>
        /// <param name="request">The information for the submitted order.</param>
        /// <param name="appData">Application name and credential data.</param>
        /// <param name="iEvent">Metrics event for transaction times.</param>
        /// <returns></returns>
        
        private Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult SubmitOrders(Obvifen.MMS.Entities.Order.SubmitOrdersSearchOptions searchOptions, MarsFramework.Entities.ApplicationData appData, IEvent iEvent)
        {
            Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult searchResults = null;
            
            try
            {
                bool isValid = true;
                // Must be set before the provider event is created, because
                // InitializeProviderEvent takes the client name from marsEvent and uses it as the
                // parent.
                marsEvent = iEvent;

                if (searchOptions.webServiceRequest == null)
                {
                    searchOptions.webServiceRequest = new Obvifen.MMS.Entities.Common.WebServiceRequest();
                }

                //Validate the incoming request
                searchResults = ValidateSubmitOrdersRequest(searchOptions, appData, out isValid);

                // Returns the validation response without contacting the provider when the
                // validator found no order or an order without lines.
                if (!isValid)
                {
                    // The validation result is logged at Information level against the caller's
                    // event before being returned to the wrapper.
                    EventServiceHelper.MakeLogEntry("Validation Failed", iEvent, AppDomain.CurrentDomain.FriendlyName,
                        searchResults, Severity.Information);
                    return searchResults;
                }

                //proceed with the request
                searchResults = ProcessSubmitOrdersRequest(searchOptions);

            }
            catch
            {
                throw;
            }
            finally
            {
            }
            // Holds the validation response only if validation failed; otherwise it is whatever
            // ProcessSubmitOrdersRequest produced.
            return searchResults;
        }

        /// <summary>
        /// Creates a new Performance Event based on the parameters passed in.
        /// </summary>
        /// <param name="clientName">The Service Call ClientName</param>
        /// <param name="serviceCode">The Service Call ObjectIdentifier</param>
        /// <param name="parentEvent">The Parent Event</param>
        /// <returns>An MMSEvent</returns>
        private IEvent InitializeEvent(string serviceCode, string clientName, IEvent parentEvent)
        {
            // Builds an event that has not been started yet. The first argument is the service
            // code and the second the client name, which differs from the order in the parameter
            // documentation. parentEvent must not be null, because its TransactionID is read.
            IEvent iEvent = null;

            try
            {
                // Create a new Event with the ServiceID of the service you are calling
                iEvent = new MMSEvent();
                // The 'as' cast leaves ParentEvent null when the parent is not an MMSEvent, while
                // the transaction id below is still copied, so the child stays in the parent's
                // transaction.
                iEvent.ParentEvent = parentEvent as MMSEvent;
                iEvent.EventID = Guid.NewGuid();
                iEvent.TransactionID = parentEvent.TransactionID;
                // The service id is resolved from a code of the form "Talbelor.<operation>", for
                // example "Talbelor.SendRequest".
                iEvent.ServiceID =
                    MarsFramework.Helpers.EventServiceHelper.GetServiceIdFromServiceCode(serviceCode);
                iEvent.ClientName = clientName;
                // Local time is used for both start and end, so the event's duration is the
                // local-clock difference between this line and UpdateProviderEvent.
                iEvent.StartDateTime = DateTime.Now;
                // Stays Requesting until UpdateProviderEvent sets Successful or Failure.
                iEvent.Mode = Mode.Requesting;
            }
            catch
            {
                throw;
            }
            return iEvent;
        }

        /// <summary>
        /// Creates a new Performance Event for calling the provider using the parameters passed in.
        /// </summary>
        /// <param name="parentEvent">The parent event of the event to be created</param>
        private void InitializeProviderEvent(IEvent parentEvent, string operationName)
        {
            try
            {
                // With operation "SendRequest" the code passed on is "Talbelor.SendRequest", from
                // which the service id is resolved.
                string providerName = "Talbelor";
                this.operationName = operationName;
                // marsEvent must already be set by the private entry overload, because its
                // ClientName is read here.
                providerEvent = InitializeEvent(providerName + "." + operationName, marsEvent.ClientName, parentEvent);
                // First CreateEvent for this event: it carries the start time and Requesting mode.
                // UpdateProviderEvent passes the same event, with the same EventID, a second time
                // once the call ends.
                EventServiceHelper.CreateEvent(providerEvent as MMSEvent);

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Performs updates to the Provider Event
        /// </summary>
        /// <param name="mode"></param>
        private void UpdateProviderEvent(Mode mode)
        {
            // Must follow InitializeProviderEvent in the same call; otherwise the event being
            // updated is the one left by an earlier call.
            try
            {
                providerEvent.EndDateTime = DateTime.Now;
                providerEvent.Mode = mode;

                // Second CreateEvent for the same EventID, now carrying EndDateTime and the final
                // mode.
                EventServiceHelper.CreateEvent(providerEvent as MMSEvent);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Used to Call Talbelor
        /// </summary>
        protected virtual string CallTalbelor(string postData)
        {
            // A new transport is created for every request. Because the method is protected
            // virtual, a subclass can override it to replace the HTTP send, for example with a
            // canned reply. The post goes to EndpointUrl, which is either its initial value or the
            // endpoint stored by the last successful GetBrandInfo.
            TalbelorImplementation = new TalbelorWebRequest();
            return TalbelorImplementation.SendRequest(EndpointUrl, postData);
        }

        /// <summary>
        /// Hides the security token of a request before it is logged
        /// </summary>
        private string RedactSecurityToken(string requestData)
        {
            // Null and empty input are returned unchanged, so the log call receives exactly what
            // it was given.
            if (string.IsNullOrEmpty(requestData))
                return requestData;
            // Replaces the value after "security_token=" up to the next '&'. For example
            // "a=1&security_token=abc&b=2" becomes "a=1&security_token=****&b=2". A token at the
            // end of the string is masked up to the end.
            return System.Text.RegularExpressions.Regex.Replace(requestData, "(security_token=)[^&]*", "$1****");
        }

        /// <summary>
        /// Invokes Talbelor Service for SubmitOrders
        /// </summary>
        private Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult InvokeTalbelorServiceForSubmitOrders(string requeststring, Obvifen.MMS.Entities.Order.SubmitOrdersSearchOptions request)
        {
            // Default result. The WebException handler below returns it with only a status set
            // when the exception is thrown before the reply is parsed.
            Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult searchResults = new Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult();

            try
            {
                //create provider event
                InitializeProviderEvent(marsEvent, "SendRequest");
                // Only the request is masked; the reply logged below is written as received.
                EventServiceHelper.MakeLogEntry("Sending SubmitOrders request to Talbelor", providerEvent, AppDomain.CurrentDomain.FriendlyName, RedactSecurityToken(requeststring), Severity.Information);

                // A transport failure surfaces as System.Net.WebException and is handled by the
                // first catch; other exceptions reach the bare rethrow.
                strResponseStreamData = CallTalbelor(requeststring);

                EventServiceHelper.MakeLogEntry("Received SubmitOrders response from Talbelor", providerEvent, AppDomain.CurrentDomain.FriendlyName,
                        strResponseStreamData, Severity.Information);
                // A null reply leaves the provider event in Requesting mode. The Split below then
                // throws NullReferenceException, which is not a WebException, so it is rethrown
                // and the wrapper returns PROCESS_FAILURE.
                if (strResponseStreamData != null)
                    UpdateProviderEvent(Mode.Successful);

                // When a server error is recorded on the submit helper, the helper's response is
                // returned and the reply is not parsed.
                if (SubmitOrdersResponseHelper.Response.serverError.HasValue)
                    return SubmitOrdersResponseHelper.Response;

                // The reply is read as '&'-separated key=value pairs. For
                // "status_code=0&talbelor_transaction_id=123" the loop sets strStatusCode to "0"
                // and vendorTransactionID to "123". Values are kept as sent and are not
                // URL-decoded.
                string[] parameters = strResponseStreamData.Split('&');
                string val = "";
                string certIds = string.Empty;
                string vCertLink = "";
                string vCertLandLink = "";
                string partnerTransactionID = "";
                string partnerIDs = "";
                string vendorTransactionID = "";
                string strStatusCode = "";
                string strDescription = "";


                for (int i = 0; i < parameters.Length; i++)
                {
                    // Everything after the first '=' is the value, so a value may itself contain
                    // '='. A segment with no '=' gives IndexOf of -1, so the whole segment is
                    // taken as the value and then matches no key.
                    val = parameters[i].Substring(parameters[i].IndexOf("=") + 1);

                    // Each key is matched together with its '=' so that keys which share a prefix
                    // cannot be confused. When a key appears twice, the later value wins.
                    if (parameters[i].StartsWith("status_code="))
                        strStatusCode = val;
                    else if (parameters[i].StartsWith("status_description="))
                        strDescription = val;
                    else if (parameters[i].StartsWith("talbelor_cert_id_string="))
                        certIds = val;
                    else if (parameters[i].StartsWith("virtual_cert_link_string="))
                        vCertLink = val;
                    else if (parameters[i].StartsWith("virtual_cert_landing_link="))
                        vCertLandLink = val;                    
                    else if (parameters[i].StartsWith("partner_transaction_id="))
                        partnerTransactionID = val;
                    else if (parameters[i].StartsWith("talbelor_transaction_id="))
                        vendorTransactionID = val;
                    else if (parameters[i].StartsWith("partner_cert_id_string="))
                        partnerIDs = val;
                    
                }
                // Replaces the default result, so the branches below start from an empty result
                // with no status.
                searchResults = new Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult();

                // Only the exact string "0" counts as success. A missing status_code leaves the
                // code empty and goes to the PROCESS_FAILURE branch.
                if (strStatusCode == "0")
                {
                    // Builds a single order entry containing one ship-to group with one order
                    // line, whatever the number of orders or lines in the request.
                    searchResults.orderEntryResponses = new Collection<OrderEntryResponse>();

                    OrderEntryResponse orderEntryResponse = new OrderEntryResponse();
                    orderEntryResponse.orderStatusInfo = new OrderStatusInfo();
                    orderEntryResponse.orderStatusInfo.orderStatusDetail = new OrderEntryOrderStatusDetail();
                    orderEntryResponse.orderStatusInfo.orderStatusDetail.shipToGroupStatuses = new Collection<ShipToGroupStatus>();

                    ShipToGroupStatus shipToGroupStatus = new ShipToGroupStatus();
                    shipToGroupStatus.orderLineStatuses = new Collection<OrderEntryOrderLineStatus>();

                    OrderEntryOrderLineStatus orderLineStatus = new OrderEntryOrderLineStatus();

                    orderLineStatus.orderItemCustomizations = new Collection<OrderItemCustomization>();
                    // The six provider fields are carried as order item customizations with
                    // matching display types and codes. A field missing from the reply is stored
                    // as an empty string.
                    orderLineStatus.orderItemCustomizations.Add(new OrderItemCustomization() { displayFieldType = "CertificateId", customCode = "CertificateId", customValue = certIds });
                    orderLineStatus.orderItemCustomizations.Add(new OrderItemCustomization() { displayFieldType = "CertificateLink", customCode = "CertificateLink", customValue = vCertLandLink });
                    orderLineStatus.orderItemCustomizations.Add(new OrderItemCustomization() { displayFieldType = "CertificatesLink", customCode = "CertificatesLink", customValue = vCertLink });
                    orderLineStatus.orderItemCustomizations.Add(new OrderItemCustomization() { displayFieldType = "ObvifenTransactionId", customCode = "ObvifenTransactionId", customValue = partnerTransactionID });
                    orderLineStatus.orderItemCustomizations.Add(new OrderItemCustomization() { displayFieldType = "MerchantCertificateIds", customCode = "MerchantCertificateIds", customValue = partnerIDs });
                    orderLineStatus.orderItemCustomizations.Add(new OrderItemCustomization() { displayFieldType = "VendorTransactionId", customCode = "VendorTransactionId", customValue = vendorTransactionID });

                    shipToGroupStatus.orderLineStatuses.Add(orderLineStatus);
                    orderEntryResponse.orderStatusInfo.orderStatusDetail.shipToGroupStatuses.Add(shipToGroupStatus);

                    searchResults.orderEntryResponses.Add(orderEntryResponse);

                    // The provider's transaction id becomes the client order number of the only
                    // entry.
                    searchResults.orderEntryResponses[0].clientOrderNumber = vendorTransactionID;
                    
                    // No placeholder values are passed, so the SUCCESS detail text keeps any
                    // braces it contains.
                    searchResults.status = PopulateStatus(ErrorFields.SUCCESS, null, true);
                }
                else if (strStatusCode == "2001")//returned when an invalid face value is entered
                {
                    // Code "2001" gets its own INVALID_FACEVALUE status, with no order responses
                    // built.
                    searchResults.status = PopulateStatus(ErrorFields.INVALID_FACEVALUE, null, true);
                }
                else
                {
                    // Any other code, including an empty one, is reported with the provider's own
                    // code and description substituted into the PROCESS_FAILURE message.
                    Dictionary<string, string> parameter = new Dictionary<string, string>();
                    parameter["ErrorCode"] = strStatusCode;
                    parameter["ErrorDescription"] = strDescription;
                    parameter["ExternalServiceCallName"] = "Talbelor API: submitorder";
                    searchResults.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, parameter, true);
                }
                
            }
            catch (System.Net.WebException wex)
            {
                // Closes the provider event as a failure before the status is chosen. Both
                // branches below log the same Critical entry against marsEvent and return the
                // result built so far, which carries only the new status.
                UpdateProviderEvent(Mode.Failure);
                // A timeout is recognised only by the exception's message text, compared after
                // trimming, lowercasing and dropping a final '.'; any other wording is treated as a
                // subsystem exception.
                if ((wex.Message != null) && (wex.Message.Trim().ToLower().TrimEnd('.').Equals("the operation has timed out")))
                {
                    EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, wex, AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                    searchResults.status = PopulateStatus(ErrorFields.TIMEOUT, null, true);

                    return searchResults;
                }
                else
                {
                    EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, wex, AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                    searchResults.status = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, null, true);

                    return searchResults;
                }
            }
            catch
            {
                // Any other exception type is rethrown without closing the provider event, and the
                // public wrapper reports it as PROCESS_FAILURE.
                throw;
            }
            return searchResults;
        }

        /// <summary>
        /// Process the SubmitOrders Request Captured
        /// Calls the Talbelor Service
        /// Parses the Response Received from Talbelor
        /// </summary>
        /// <param name="request"></param>
        /// <returns>SubmitOrdersSearchResult</returns>
        private Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult ProcessSubmitOrdersRequest(Obvifen.MMS.Entities.Order.SubmitOrdersSearchOptions request)
        {
            Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult searchResults = null;
            
            try
            {
                // Starts from an empty result, which is returned with only a copied status when
                // the provider is not called.
                searchResults = new Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult();
                // Building comes first because it records brand, language and field-validation
                // errors on the submit helper, and the check below depends on them. It also sets
                // EndpointUrl through GetBrandInfo.
                string requeststring = BuildOrdersRequestAsString(request);

                // The provider is called only while the helper's response has no status. Once
                // anything has set a status, the call is skipped.
                if(SubmitOrdersResponseHelper.Response.status == null)
                {  
                    searchResults = InvokeTalbelorServiceForSubmitOrders(requeststring, request);
                }
                else
                {
                    // Only the status is copied; the result carries no order entry responses.
                    searchResults.status = SubmitOrdersResponseHelper.Response.status;
                }

           }
            catch
            {
                throw;
            }

            return searchResults;
        }

        /// <summary>
        /// Populates the Service Reponse
        /// </summary>
        /// <param name="status"></param>
        /// <param name="errorRecords"></param>
        private void PopulateServiceStatusResponse(Obvifen.MMS.Entities.Core.ServiceStatus status, Collection<Obvifen.MMS.Entities.Core.ErrorRecord> errorRecords)
        {
            // Maps provider error records onto a status through the error-code file. For each
            // record the file is reloaded and the first mapping that lists the record's code sets
            // StatusCode and StatusMessage. Each record overwrites those two fields, so the last
            // record decides them, while DetailedMessage gets one line per record. A null
            // errorRecords throws in the foreach.
            try
            {
                status.DetailedMessage = new Collection<string>();

                foreach (Obvifen.MMS.Entities.Core.ErrorRecord er in errorRecords)
                {
                    bool isValid = false;

                    // Called once per record, so the file is read and parsed again and the mapping
                    // list rebuilt for every record.
                    PopulateErrorCodeObject();  //populates all error codes from config

                    foreach (ErrorCodes ec in ErrorCodeMap.ErrCdMappings)
                    {
                        // The lookup key is the prefix and number joined with nothing between
                        // them, compared exactly: prefix "E" and number "12" match only an
                        // Errorcode of "E12".
                        if (ec.TalbelorErrorCodes.Any(e => e.Equals(er.errorPrefix + er.errorNumber)))
                        {
                            long tmp;
                            // A mapped code that is not a valid long becomes 0.
                            status.StatusCode = (long.TryParse(ec.MarsStatusCode, out tmp) ? tmp : 0);
                            status.StatusMessage = ec.MarsStatusMessage;
                            isValid = true;
                            break;
                        }
                    }

                    // A record with no mapping gets code 103 and the fixed validation message.
                    if (!isValid)
                    {
                        status.StatusCode = 103;
                        status.StatusMessage = "Please re-check the Order Request." + "Data Validation with Talbelor";
                    }

                    // Each record adds a line such as
                    // "ErrorNumber:12|ErrorDescription:...|ErrorText:...".
                    status.DetailedMessage.Add("ErrorNumber:" + er.errorNumber + "|ErrorDescription:" + er.errorDescription + "|ErrorText:" + er.errorText);
                }//closes foreach

            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Populates Error Code Object
        /// </summary>
        private void PopulateErrorCodeObject()
        {
            // Rebuilds ErrorCodeMap.ErrCdMappings from the XML file named by the
            // TalbelorErrCdMapFile app setting, one entry per ErrorCodeMap element, in document
            // order.
            Stream configStream = null;
            string configFile = string.Empty;
            try
            {
                // When the TalbelorErrCdMapFile setting is absent configFile stays empty, and
                // LoadFileToStream then throws FileNotFoundException.
                if (ConfigurationManager.AppSettings["TalbelorErrCdMapFile"] != null)
                    configFile = ConfigurationManager.AppSettings["TalbelorErrCdMapFile"];

                // The list is cleared before the file is opened, so a failed load leaves it empty
                // rather than holding the previous mappings.
                ErrorCodeMap.ErrCdMappings = new List<ErrorCodes>(); //create ErrCdMappings obj

                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, the document loads without fetching external resources such as
                // DTDs.
                xmlDoc.XmlResolver = null;
                // The stream is opened here and closed in the finally block below.
                configStream = LoadFileToStream(configFile);
                xmlDoc.Load(configStream);

                // Expected layout: root CodeRollUP containing ErrorCodeMap elements, each holding
                // RolledUpTalbelorErrorcodes/Errorcode, MarsErrorCode and MarsStatusMessage.
                // Element names are matched case-sensitively.
                XmlNodeList ErrorCodeMapList = xmlDoc.SelectNodes("CodeRollUP/ErrorCodeMap");

                //fill all error codes, mars codes and mars code desc into ErrCdMappings object
                ErrorCodes tmp;
                // SelectNodes works from the document root, so the path needs CodeRollUP to be the
                // root element name.
                foreach (XmlNode n in ErrorCodeMapList)
                {
                    // An entry is added even when it has no child elements that match, and such an
                    // entry matches no code in the lookup.
                    tmp = new ErrorCodes();

                    foreach (XmlNode node in n.ChildNodes)
                    {
                        // If an entry has no RolledUpTalbelorErrorcodes element,
                        // TalbelorErrorCodes stays unset and the Any() lookup in
                        // PopulateServiceStatusResponse throws on it.
                        if (node.Name == "RolledUpTalbelorErrorcodes")
                        {
                            tmp.TalbelorErrorCodes = new List<string>();
                            foreach (XmlNode e in node.ChildNodes)
                            {
                                if (e.Name == "Errorcode")
                                {
                                    // InnerText is stored as it appears in the file, without
                                    // trimming, so surrounding whitespace becomes part of the code
                                    // that is compared.
                                    tmp.TalbelorErrorCodes.Add(e.InnerText);
                                }
                            }
                        }
                        else if (node.Name == "MarsErrorCode")
                            tmp.MarsStatusCode = node.InnerText;
                        else if (node.Name == "MarsStatusMessage")
                            tmp.MarsStatusMessage = node.InnerText;
                    }

                    ErrorCodeMap.ErrCdMappings.Add(tmp);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs on both success and failure, so the file handle is released whether or not
                // parsing succeeds.
                if (configStream != null) configStream.Dispose();
            }
        }

        /// <summary>
        /// Loads the Config file in to a stream
        /// </summary>
        /// <param name="ConfigFile"></param>
        /// <returns></returns>
        private Stream LoadFileToStream(string ConfigFile)
        {
            // A relative name is resolved against the process's current directory. An empty name
            // fails the check and gives the message " does not exist".
            if (!File.Exists(ConfigFile))
            {
                throw new FileNotFoundException(ConfigFile + " does not exist");
            }

            // The caller owns the returned stream and must dispose it, as PopulateErrorCodeObject
            // does in its finally block.
            return File.OpenRead(ConfigFile);
        }

        /// <summary>
        /// Builds the parameters to be passed to Talbelor
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private string BuildOrdersRequestAsString(Obvifen.MMS.Entities.Order.SubmitOrdersSearchOptions request)
        {
            // Both start empty and stay empty unless a brand lookup succeeds.
            string solutionId = string.Empty;
            string securityToken = string.Empty;
            System.Text.StringBuilder requestString = new System.Text.StringBuilder();
            
            try
            {
                // Every later parameter begins with '&', so this first pair has none.
                requestString.Append("request_type=submitorder");

                // Only the first order and its first inventory line are read, so
                // inventoryOrderItems must be non-null and non-empty. Other orders and lines do
                // not reach the provider.
                if(request.orderEntryRequests[0].inventoryOrderItems[0].itemCustomizations != null)
                {
                    // ToDictionary throws ArgumentException when two customizations share a
                    // parameterName, and throws when a name is null; either exception reaches the
                    // wrapper as PROCESS_FAILURE.
                    Dictionary<string, string> ItemCustomizations = request.orderEntryRequests[0].inventoryOrderItems[0].itemCustomizations.ToDictionary(v => v.parameterName, v => v.parameterValue);
                    string Strvalue = string.Empty;
                    // TryGetValue leaves Strvalue null when the key is absent, and the whitespace
                    // test treats that like an empty brand.
                    ItemCustomizations.TryGetValue("Brand", out Strvalue);
                    if (!string.IsNullOrWhiteSpace(Strvalue))
                    {
                        
                        // The lookup also sets EndpointUrl, which is why it must come before
                        // CallTalbelor.
                        GetBrandInfo(Strvalue, out solutionId, out securityToken);
                        // Credentials follow request_type. After an unknown brand the two values
                        // are empty, so both keys are still sent with blank values.
                        requestString.Append("&talbelor_solution_id=" + URLEncode(solutionId));
                        requestString.Append("&security_token=" + URLEncode(securityToken));
                    }
                    else
                    {
                        // A missing brand is recorded, but building goes on, so later errors are
                        // appended as well.
                        SubmitOrdersResponseHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "Brand" } });
                    }

                    // FaceValue and FromName are left out entirely when absent, while the
                    // following fields are sent with empty values.
                    if (ItemCustomizations.TryGetValue("FaceValue", out Strvalue))
                        requestString.Append("&cert_value_string=" + URLEncode(Strvalue) ?? string.Empty);
                    if (ItemCustomizations.TryGetValue("FromName", out Strvalue))
                        requestString.Append("&cert_from=" + URLEncode(Strvalue) ?? string.Empty);
                    if (ItemCustomizations.TryGetValue("ToName", out Strvalue))
                        requestString.Append("&cert_to=" + URLEncode(Strvalue) ?? string.Empty);
                    else
                        requestString.Append("&cert_to=" + string.Empty);
                    if (ItemCustomizations.TryGetValue("CustomMessage", out Strvalue))
                        requestString.Append("&cert_message=" + URLEncode(Strvalue) ?? string.Empty);
                    else
                        requestString.Append("&cert_message=" + string.Empty);
                    if (ItemCustomizations.TryGetValue("EmailSignature", out Strvalue))
                    {
                        // The signature line is sent only when the purchaser's and recipient's
                        // email addresses are equal strings; otherwise it is sent blank.
                        if (request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.emailAddress == request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.emailAddress)
                            requestString.Append("&email_signature_line=" + URLEncode(Strvalue) ?? string.Empty);
                        else
                            requestString.Append("&email_signature_line=" + string.Empty);
                    }
                    // A language code is first looked up as a key in the languagemapping
                    // resources, and a non-empty mapped value is sent in its place. An empty
                    // mapped value is an error. An unmapped code is sent unchanged only if it
                    // exactly equals a culture name, so "en-US" passes while "EN-us" is rejected
                    // with INVALID_REQUEST.
                    if (ItemCustomizations.TryGetValue("LanguageCode", out Strvalue))
                    {
                        if (languagemapping.ResourceManager.GetObject(Strvalue) != null)
                            if (!string.IsNullOrEmpty(languagemapping.ResourceManager.GetObject(Strvalue).ToString()))
                                requestString.Append("&language_culture=" + URLEncode(languagemapping.ResourceManager.GetObject(Strvalue).ToString()) ?? string.Empty);
                            else
                                SubmitOrdersResponseHelper.AppendError(ErrorFields.INVALID_REQUEST,new Dictionary<string,string>{{"RequiredFieldName","LanguageCode"}});
                        else
                        {
                            // All known cultures are listed again each time an unmapped code is
                            // checked.
                            CultureInfo[] cultureInfos = CultureInfo.GetCultures(CultureTypes.AllCultures);
                            if (cultureInfos.FirstOrDefault(cul => cul.Name.Equals(Strvalue))!=null)
                                requestString.Append("&language_culture=" + URLEncode(Strvalue) ?? string.Empty);
                            else
                                SubmitOrdersResponseHelper.AppendError(ErrorFields.INVALID_REQUEST, new Dictionary<string, string> { { "RequiredFieldName", "LanguageCode" } });
                        }
                    }
                    else
                        requestString.Append("&language_culture=" + string.Empty);
                    // The partner transaction id sent here is what a later cancel must supply as
                    // ObvifenTransactionId.
                    if (ItemCustomizations.TryGetValue("ObvifenTransactionId", out Strvalue))
                        requestString.Append("&partner_transaction_id=" + URLEncode(Strvalue) ?? string.Empty);
                    else
                        requestString.Append("&partner_transaction_id=" + string.Empty);
                    if (ItemCustomizations.TryGetValue("ObvifenTransactionNote", out Strvalue))
                        requestString.Append("&partner_transaction_note=" + URLEncode(Strvalue) ?? string.Empty);
                    else
                        requestString.Append("&partner_transaction_note=" + string.Empty);
                    // The delivery date is forwarded as supplied, with no parsing or format check.
                    if (ItemCustomizations.TryGetValue("DeliveryDate", out Strvalue))
                        requestString.Append("&sch_delivery_date_time=" + URLEncode(Strvalue) ?? string.Empty);
                    else
                        requestString.Append("&sch_delivery_date_time=" + string.Empty);
                    // Absent optional fields are still sent as keys with empty values.
                    if (ItemCustomizations.TryGetValue("PONumber", out Strvalue))
                        requestString.Append("&po_number=" + URLEncode(Strvalue) ?? string.Empty);
                    else
                        requestString.Append("&po_number=" + string.Empty);
                }//real end of itemCustomizations
                else
                {
                    // With no customizations none of the brand or certificate keys are added, yet
                    // the purchaser and recipient parts below are still built and validated.
                    SubmitOrdersResponseHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "ItemCustomizations" } });
                }

                //Purchaser information
                requestString.Append("&purchaser_first_name=" + URLEncode(request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.contactName.firstName) ?? string.Empty);
                requestString.Append("&purchaser_middle_name=" + URLEncode(request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.contactName.middleInitial) ?? string.Empty);
                requestString.Append("&purchaser_last_name=" + URLEncode(request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.contactName.lastName ?? string.Empty));
                requestString.Append("&purchaser_street1=" + URLEncode(request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.addresses[0].addressLine1 ?? string.Empty));
                requestString.Append("&purchaser_street2=" + URLEncode(request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.addresses[0].addressLine2 ?? string.Empty));
                requestString.Append("&purchaser_city=" + URLEncode(request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.addresses[0].city ?? string.Empty));
                requestString.Append("&purchaser_state=" + URLEncode(request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.addresses[0].stateProvince ?? string.Empty));
                requestString.Append("&purchaser_zip=" + URLEncode(request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.addresses[0].postalCode ?? string.Empty));
                requestString.Append("&purchaser_country=" + URLEncode(request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.addresses[0].countryCode ?? string.Empty));
                // Each value is URL-encoded, so characters such as '&' and '=' inside a value
                // cannot break the key=value split used later.
                requestString.Append("&purchaser_email=" + URLEncode(request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.emailAddress ?? string.Empty));

                // A non-empty purchaser or recipient mobile number later turns the SMS alert flags
                // on.
                string purchaserMobile = string.Empty;
                string recipientMobile = string.Empty;
                // Only the first number of each type is used: the first Phone becomes
                // purchaser_phone, and the first Mobile becomes purchaser_mobile and also decides
                // the purchaser SMS flags.
                if (request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation != null)
                {
                    if (request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.contactNumbers != null && request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.contactNumbers.Count > 0)
                    {
                        if (request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.contactNumbers.Any(cn => cn.phoneType == Obvifen.MMS.Entities.Participant.PhoneType.Phone))
                            requestString.Append("&purchaser_phone=" + URLEncode(request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.contactNumbers.FirstOrDefault(cn => cn.phoneType == Obvifen.MMS.Entities.Participant.PhoneType.Phone).phoneNumber ?? string.Empty));
                        if (request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.contactNumbers.Any(cn => cn.phoneType == Obvifen.MMS.Entities.Participant.PhoneType.Mobile))
                        {
                            requestString.Append("&purchaser_mobile=" + URLEncode(request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.contactNumbers.FirstOrDefault(cn => cn.phoneType == Obvifen.MMS.Entities.Participant.PhoneType.Mobile).phoneNumber ?? string.Empty));
                            //if the numbers phonetype is 'Mobile' it is a number for SMS notification
                            purchaserMobile = request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.contactNumbers.FirstOrDefault(cn => cn.phoneType == Obvifen.MMS.Entities.Participant.PhoneType.Mobile).phoneNumber ?? string.Empty;
                        }
                    }
                }
                
                //required optional field
                requestString.Append("&cert_quantity_string=" + URLEncode(request.orderEntryRequests[0].inventoryOrderItems[0].quantity ?? string.Empty));
                // Quantity and catalog item number come from the first inventory line only.
                requestString.Append("&cert_product_id_string=" + URLEncode(request.orderEntryRequests[0].inventoryOrderItems[0].obvifenCatalogItemNumber ?? string.Empty));

                //Recipient information
                requestString.Append("&recipient_first_name=" + URLEncode(request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.contactName.firstName ?? string.Empty));
                // The recipient block reads the ship-to recipient's contact information in the
                // same way and needs its contact name and first address.
                requestString.Append("&recipient_middle_name=" + URLEncode(request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.contactName.middleInitial ?? string.Empty));
                requestString.Append("&recipient_last_name=" + URLEncode(request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.contactName.lastName ?? string.Empty));
                requestString.Append("&recipient_street1=" + URLEncode(request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.addresses[0].addressLine1 ?? string.Empty));
                requestString.Append("&recipient_street2=" + URLEncode(request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.addresses[0].addressLine2 ?? string.Empty));
                requestString.Append("&recipient_city=" + URLEncode(request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.addresses[0].city ?? string.Empty));
                requestString.Append("&recipient_state=" + URLEncode(request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.addresses[0].stateProvince ?? string.Empty));
                requestString.Append("&recipient_zip=" + URLEncode(request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.addresses[0].postalCode ?? string.Empty));
                requestString.Append("&recipient_country=" + URLEncode(request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.addresses[0].countryCode ?? string.Empty));
                // These fields follow purchaser_email and the quantity and product keys in a fixed
                // order; the provider receives keys in the order they are appended.
                requestString.Append("&recipient_email=" + URLEncode(request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.emailAddress ?? string.Empty));

                // As for the purchaser, the first Phone and the first Mobile entries are sent, and
                // the Mobile number decides the recipient SMS flag.
                if (request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation != null)
                {
                    if (request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.contactNumbers != null && request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.contactNumbers.Count > 0)
                    {
                        if (request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.contactNumbers.Any(cn => cn.phoneType == Obvifen.MMS.Entities.Participant.PhoneType.Phone))
                            requestString.Append("&recipient_phone=" + URLEncode(request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.contactNumbers.FirstOrDefault(cn => cn.phoneType == Obvifen.MMS.Entities.Participant.PhoneType.Phone).phoneNumber ?? string.Empty));
                        if (request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.contactNumbers.Any(cn => cn.phoneType == Obvifen.MMS.Entities.Participant.PhoneType.Mobile))
                        {
                            requestString.Append("&recipient_mobile=" + URLEncode(request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.contactNumbers.FirstOrDefault(cn => cn.phoneType == Obvifen.MMS.Entities.Participant.PhoneType.Mobile).phoneNumber ?? string.Empty));
                            //if the numbers phonetype is 'Mobile' it is a number for SMS notification
                            recipientMobile = request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.contactNumbers.FirstOrDefault(cn => cn.phoneType == Obvifen.MMS.Entities.Participant.PhoneType.Mobile).phoneNumber ?? string.Empty;
                        }
                    }
                }
                
                // The request always asks the provider to return partner certificate ids.
                requestString.Append("&return_partner_cert_id=1");
                //puchaser notification parameters
                if (purchaserMobile != null && purchaserMobile != string.Empty)
                {
                    // A purchaser mobile turns on all three purchaser alerts, including the email
                    // one. For example, with mobile "5550100" the request carries "=1" for all
                    // three keys, and with no mobile it carries "=0" for each.
                    requestString.Append("&cert_delivered_purchaser_SMS_alert=1");//for delivery notification SMS
                    requestString.Append("&cert_viewed_SMS_alert=1");//for certificate view notification SMS
                    requestString.Append("&cert_viewed_email_alert=1");//for certificate view email
                }
                else
                {
                    requestString.Append("&cert_delivered_purchaser_SMS_alert=0");
                    requestString.Append("&cert_viewed_SMS_alert=0");
                    requestString.Append("&cert_viewed_email_alert=0");
                }
                // The recipient SMS alert is on only when the recipient has a mobile number and
                // the two email addresses differ. The same mobile with equal emails sends
                // "cert_delivered_recipient_SMS_alert=0".
                if (recipientMobile != null && recipientMobile != string.Empty && request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.emailAddress != request.orderEntryRequests[0].shipToInfo.shipToInfoShiptoKey.recipientInformation.contactInformation.emailAddress)
                {
                    requestString.Append("&cert_delivered_recipient_SMS_alert=1");//for recipient delivery SMS
                }
                else
                {
                    requestString.Append("&cert_delivered_recipient_SMS_alert=0");
                }

                // The finished string is split back into pairs so that each key with a registered
                // action in RequestValidation can be checked. Values were encoded, so an encoded
                // '&' inside a value does not create an extra split.
                string[] parameters = requestString.ToString().Split('&');
                string val = "";
                string firstKey = "";
                // The validator is given this service instance, and its actions receive each value
                // together with its key.
                RequestValidation rVal = new RequestValidation(this);

                for (int i = 0; i < parameters.Length; ++i)
                {
                    val = parameters[i].Substring(parameters[i].IndexOf("=") + 1) ?? string.Empty;
                    // Every appended segment contains '=', so the key is the text before the first
                    // '=' and the Substring length is never negative.
                    firstKey = parameters[i].Substring(0, parameters[i].IndexOf("="));
                    
                    if (rVal.ValidationActions.ContainsKey(firstKey))
                    {
                        // Decoded and trimmed before validation: "cert_to=Ann+Lee+" is checked as
                        // "Ann Lee".
                        val = System.Web.HttpUtility.UrlDecode(val);
                        val = val.Trim();
                        rVal.ValidationActions[firstKey](val, firstKey);
                    }

                }//valiadtion closes   
                
            }//try closes
            catch
            {
                throw;
            }

            // Returned even when errors were appended; ProcessSubmitOrdersRequest decides from the
            // helper's status whether it is sent.
            return requestString.ToString();
        }

        /// <summary>
        /// Encodes the submited value
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string URLEncode(string str)
        {
            // HttpUtility.UrlEncode turns spaces into '+' and returns null for null input, which
            // concatenates as an empty value.
            return System.Web.HttpUtility.UrlEncode(str);
        }

        /// <summary>
        /// Gets the Brand Information
        /// </summary>
        /// <param name="BrandName"></param>
        /// <param name="solutionId"></param>
        /// <param name="securityToken"></param>
        private void GetBrandInfo(string BrandName, out string solutionId, out string securityToken)
        {
            // Cleared first so that an unknown brand yields empty credentials.
            securityToken = string.Empty;
            solutionId = string.Empty;
            try
            {
                List<Brand> brands = null;

                Dictionary<string, object> paramterlist = new Dictionary<string, object>();
                // The brand name is passed as the "Name" parameter of the stored-procedure query.
                paramterlist["Name"] = BrandName;
                BrandAccessRepository = new SqlStoredProcedureDataAccess<Brand>();
                // ToList materialises the rows once, so the count and index checks below read the
                // same results.
                brands = BrandAccessRepository.List(paramterlist).ToList();
                // Only the first row is used, and only when its Id is non-zero; any further rows
                // are ignored.
                if (brands.Count != 0 && brands[0].Id != 0)
                {
                    securityToken = brands[0].SecurityToken;
                    solutionId = brands[0].APIKey;
                    // The brand's endpoint replaces EndpointUrl for every later call on this
                    // instance, until another successful lookup.
                    EndpointUrl = brands[0].EndpointUrl;
                }
                else
                {
                    // The error goes to the submit helper even when the lookup was made for a
                    // cancel.
                    SubmitOrdersResponseHelper.AppendError(ErrorFields.UNKNOWN_BRAND,new Dictionary<string,string>{{"BrandName",BrandName}});
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Validates the SubmitOrders Request
        /// </summary>
        /// <param name="request"></param>
        /// <param name="appData"></param>
        /// <param name="isValid"></param>
        /// <returns></returns>
        private Obvifen.MMS.Entities.Order.SubmitOrdersSearchResult ValidateSubmitOrdersRequest(Obvifen.MMS.Entities.Order.SubmitOrdersSearchOptions request,
   MarsFramework.Entities.ApplicationData appData, out bool isValid)
        {
            // isValid is cleared for a missing order list and for an order without lines, and
            // the problems are reported through errors appended to the helper response.
            isValid = true;

            if (request == null)
            {
                SubmitOrdersResponseHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, null);
                return SubmitOrdersResponseHelper.Response;
            }
            else if (request.orderEntryRequests == null || request.orderEntryRequests.Count == 0)
            {
                isValid = false;
                // An empty dictionary is passed, so ORDER_REQUIRED's detail text gets its braces
                // stripped with nothing substituted.
                SubmitOrdersResponseHelper.AppendError(ErrorFields.ORDER_REQUIRED, new Dictionary<string, string>());
                return SubmitOrdersResponseHelper.Response;
            }
            else
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // Orders are numbered from 1 in the error detail: an empty second order reports
                // OrderIndex "2".
                int orderIndex = 1;
                foreach (Obvifen.MMS.Entities.Order.OrderEntry oe in request.orderEntryRequests)
                {
                    if ((oe.inventoryOrderItems == null || oe.inventoryOrderItems.Count() == 0)
                        &&
                        (oe.nonInventoryOrderItems == null || oe.nonInventoryOrderItems.Count() == 0))
                    {
                        // The same dictionary is reused and its OrderIndex overwritten for each
                        // order that fails.
                        parameters["OrderIndex"] = orderIndex.ToString();
                        isValid = false;
                        // The loop keeps going after a failure, so every order without lines adds
                        // its own error.
                        SubmitOrdersResponseHelper.AppendError(ErrorFields.ORDER_LINEITEM_REQUIRED, parameters);
                    }

                    orderIndex++;
                }

                // Returns the helper's shared response whether or not errors were added.
                return SubmitOrdersResponseHelper.Response;

            }//close else

        }

        /// <summary>
        /// Validates the UpdateOrders Request
        /// </summary>
        /// <param name="request"></param>
        /// <param name="appData"></param>
        /// <param name="isValid"></param>
        /// <returns></returns>
        private Obvifen.MMS.Entities.Order.UpdateOrdersSearchResult ValidateUpdateOrdersRequest(Obvifen.MMS.Entities.Order.UpdateOrdersSearchOptions request,
MarsFramework.Entities.ApplicationData appData, out bool isValid)
        {
            // No checks are made; isValid is always true and the shared update helper's response
            // is returned.
            isValid = true;

            return UpdateOrdersResponseHelper.Response;
        }

        /// <summary>
        /// Updates Orders
        /// </summary>
        public Obvifen.MMS.Entities.Order.UpdateOrdersSearchResult UpdateOrders(ImplementationDataObject data)
        {
            // Public cancel entry. As with submit, any exception from the private overload is
            // logged as Critical and returned as a PROCESS_FAILURE status instead of being thrown.
            Obvifen.MMS.Entities.Order.UpdateOrdersSearchResult searchs = null;
            try
            {
                // A MethodData of another type casts to null and throws in the private overload,
                // which ends in the catch below.
                searchs = UpdateOrders(data.MethodData as Obvifen.MMS.Entities.Order.UpdateOrdersSearchOptions
                    , data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (searchs == null)
                    searchs = new Obvifen.MMS.Entities.Order.UpdateOrdersSearchResult();
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("ExternalServiceCallName", "Talbelor");
                parameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                parameters.Add("ErrorDescription", "ProcessingError");
                searchs.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, parameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex,
                   AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                return searchs;
            }

            return searchs;
        }

        /// <summary>
        /// CancelOrders
        /// </summary>
        /// <param name="request"></param>
        /// <param name="iEvent"></param>
        /// <param name="appData"></param>
        /// <returns></returns>
        private Obvifen.MMS.Entities.Order.UpdateOrdersSearchResult UpdateOrders(Obvifen.MMS.Entities.Order.UpdateOrdersSearchOptions searchOptions,
            MarsFramework.Entities.ApplicationData appData, IEvent iEvent)
        {
            Obvifen.MMS.Entities.Order.UpdateOrdersSearchResult searchs = null;
            try
            {
                bool isValid = true;
                // Stored first so that the provider event and the log entries of this cancel use
                // the caller's event as their parent.
                marsEvent = iEvent;

                if (searchOptions.webServiceRequest == null)
                {
                    searchOptions.webServiceRequest = new Obvifen.MMS.Entities.Common.WebServiceRequest();
                }

                //Validate the incoming request
                searchs = ValidateUpdateOrdersRequest(searchOptions, appData, out isValid);

                // ValidateUpdateOrdersRequest never clears isValid, so this branch does not run.
                if (!isValid)
                {
                    EventServiceHelper.MakeLogEntry("Validation Failed", iEvent, AppDomain.CurrentDomain.FriendlyName,
                        searchs, Severity.Information);
                    return searchs;
                }

                //proceed with the request
                searchs = ProcessUpdateOrdersRequest(searchOptions);


            }
            catch
            {
                throw;
            }
            finally
            {
            }
            return searchs;
        }

        /// <summary>
        /// Processes the TalbelorOrderService UpdateOrders Request
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private Obvifen.MMS.Entities.Order.UpdateOrdersSearchResult ProcessUpdateOrdersRequest(Obvifen.MMS.Entities.Order.UpdateOrdersSearchOptions request)
        {
            Obvifen.MMS.Entities.Order.UpdateOrdersSearchResult searchs = null;
            try
            {
                // All cancel work, including building the request, happens in
                // InvokeTalbelorServiceForUpdateOrders.
                searchs = InvokeTalbelorServiceForUpdateOrders(request);
                
                 
            }
            catch
            {
                throw;
            }
            
            return searchs;
        }

        /// <summary>
        /// Invokes Talbelor Service for CancelOrder
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private Obvifen.MMS.Entities.Order.UpdateOrdersSearchResult InvokeTalbelorServiceForUpdateOrders(Obvifen.MMS.Entities.Order.UpdateOrdersSearchOptions
            request)
        {

            // Returned unchanged when the first line has no customizations and no server error is
            // recorded on the update helper.
            Obvifen.MMS.Entities.Order.UpdateOrdersSearchResult searchResults = new Obvifen.MMS.Entities.Order.UpdateOrdersSearchResult();

            try
            {
                // Only the first update request's first order line is read, so both lists must be
                // non-null and non-empty.
                if (request.updateOrderRequests[0].orderLineUpdates[0].itemCustomizations != null)
                {
                    string solutionId = string.Empty;
                    string securityToken = string.Empty;
                    string strValue = string.Empty;
                    // A repeated parameterName makes ToDictionary throw; the outer handler logs
                    // that exception and passes it on.
                    Dictionary<string, string> ItemCustomizations = request.updateOrderRequests[0].orderLineUpdates[0].itemCustomizations.ToDictionary(v => v.parameterName, v => v.parameterValue);
                    string val = ""; string strStatusCode = ""; string strDescription = "";
                    StringBuilder requestString = new StringBuilder();

                    // Cancel requests carry only credentials, the language and the partner
                    // transaction id.
                    requestString.Append("request_type=cancelorder");
                    if (ItemCustomizations.TryGetValue("Brand", out strValue))
                    {
                        // An unknown brand leaves both outputs empty, which is how this path
                        // detects it and records UNKNOWN_BRAND on the update helper.
                        GetBrandInfo(strValue, out solutionId, out securityToken);
                        if (solutionId == string.Empty || securityToken == string.Empty)
                            UpdateOrdersResponseHelper.AppendError(ErrorFields.UNKNOWN_BRAND, new Dictionary<string, string> { { "BrandName", strValue } });
                        else
                        {
                            requestString.Append("&talbelor_solution_id=" + URLEncode(solutionId));
                            requestString.Append("&security_token=" + URLEncode(securityToken));
                        }
                    }
                    else
                    {
                       UpdateOrdersResponseHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "Brand" } });
                    }
                   
                    // The language code is resolved with the same resource-then-culture-name rule
                    // as in the submit path.
                    if (ItemCustomizations.TryGetValue("LanguageCode", out strValue))
                    {
                        if (languagemapping.ResourceManager.GetObject(strValue) != null)
                            if (!string.IsNullOrEmpty(languagemapping.ResourceManager.GetObject(strValue).ToString()))
                                requestString.Append("&language_culture=" + URLEncode(languagemapping.ResourceManager.GetObject(strValue).ToString()) ?? string.Empty);
                            else
                                UpdateOrdersResponseHelper.AppendError(ErrorFields.INVALID_REQUEST, new Dictionary<string, string> { { "RequiredFieldName", "LanguageCode" } });
                        else
                        {
                            CultureInfo[] cultureInfos = CultureInfo.GetCultures(CultureTypes.AllCultures);
                            if (cultureInfos.FirstOrDefault(cul => cul.Name.Equals(strValue)) != null)
                                requestString.Append("&language_culture=" + URLEncode(strValue) ?? string.Empty);
                            else
                                UpdateOrdersResponseHelper.AppendError(ErrorFields.INVALID_REQUEST, new Dictionary<string, string> { { "RequiredFieldName", "LanguageCode" } });
                        }
                    }
                    else
                        requestString.Append("&language_culture=" + string.Empty);
                    // The transaction id is required and must be non-empty; a missing or empty
                    // value records MISSING_REQUIRED_FIELD.
                    if (ItemCustomizations.TryGetValue("ObvifenTransactionId", out strValue))
                        if (strValue != string.Empty)
                            requestString.Append("&partner_transaction_id=" + URLEncode(strValue) ?? string.Empty);
                        else
                            UpdateOrdersResponseHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "ObvifenTransactionId" } });
                    else //error: transactionid is missing
                        UpdateOrdersResponseHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "ObvifenTransactionId" } });

                    //if no errors found, proceed with update order
                    if (!UpdateOrdersResponseHelper.Response.serverError.HasValue)
                    {
                        // This inner handler catches every exception type, not only WebException,
                        // and records it on the update helper instead of rethrowing it.
                        try
                        {
                                // Created only once the request has been built without a server
                                // error.
                                InitializeProviderEvent(marsEvent, "SendRequest");
                                EventServiceHelper.MakeLogEntry("Sending UpdateOrders request to Talbelor", providerEvent,
                                    AppDomain.CurrentDomain.FriendlyName, RedactSecurityToken(requestString.ToString()), Severity.Information);


                                
                                // The request goes to EndpointUrl as just set by GetBrandInfo for
                                // this brand.
                                strResponseStreamData = CallTalbelor(requestString.ToString());

                                EventServiceHelper.MakeLogEntry("Received UpdateOrders response from Talbelor", providerEvent,
                                    AppDomain.CurrentDomain.FriendlyName, strResponseStreamData, Severity.Information);
                                // A null reply closes the event as Failure. The Split below then
                                // throws, the inner catch closes the event a second time, and
                                // SUBSYTEM_EXCEPTION is recorded.
                                if (strResponseStreamData != null)
                                    UpdateProviderEvent(Mode.Successful);
                                else
                                    UpdateProviderEvent(Mode.Failure);

                                // Only status_code and status_description are read from the reply;
                                // all other keys are ignored.
                                string[] parameters = strResponseStreamData.Split('&');
                                for (int i = 0; i < parameters.Length; ++i)
                                {
                                    val = parameters[i].Substring(parameters[i].IndexOf("=") + 1);

                                    if (parameters[i].StartsWith("status_code="))
                                        strStatusCode = val;
                                    else if (parameters[i].StartsWith("status_description="))
                                        strDescription = val;
                                    
                                }

                                // Success builds one response flagged "true", sets success and
                                // fills a new status with the SUCCESS message, with no placeholder
                                // values.
                                if (strStatusCode == "0")//success
                                {
                                    searchResults.updateOrderResponses = new Collection<UpdateOrderResponse>();
                                    UpdateOrderResponse updateOrderResponse = new UpdateOrderResponse();
                                    updateOrderResponse.success = "true";
                                    searchResults.updateOrderResponses.Add(updateOrderResponse);
                                    searchResults.success = true;
                                    searchResults.status = new ServiceStatus();
                                    PopulateStatus(searchResults.status, ErrorFields.SUCCESS, null, true);
                                }
                                else if (strStatusCode == "1")//failure
                                {
                                    // Code "1" is reported as INVALID_TRANSACTIONID and the
                                    // helper's response is returned.
                                    UpdateOrdersResponseHelper.AppendError(ErrorFields.INVALID_TRANSACTIONID, new Dictionary<string, string> { });
                                    searchResults = UpdateOrdersResponseHelper.Response;
                                }
                                else
                                {
                                    // Any other code becomes PROCESS_FAILURE with the provider's
                                    // code and description, as in the submit path.
                                    UpdateOrdersResponseHelper.AppendError(ErrorFields.PROCESS_FAILURE, new Dictionary<string, string> { { "ErrorCode", strStatusCode }, { "ErrorDescription", strDescription }, { "ExternalServiceCallName", "Talbelor API: cancelorder" } });
                                    searchResults = UpdateOrdersResponseHelper.Response;
                                }
                        }//try closes
                        catch (Exception ex)
                        {
                            // Closes the provider event as a failure before the error is recorded.
                            UpdateProviderEvent(Mode.Failure);
                            // The timeout test relies on the exception message text, with a final
                            // '.' dropped, as in the submit path.
                            if ((ex.Message != null) && (ex.Message.Trim().ToLower().TrimEnd('.').Equals("the operation has timed out")))
                            {
                                // Recorded on the update helper and logged against the provider
                                // event; the check after this block decides what is returned.
                                UpdateOrdersResponseHelper.AppendError(ErrorFields.TIMEOUT, new Dictionary<string, string> { });
                                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex,
                                    AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                            }
                            else
                            {
                                // Any exception whose message is not the timeout text, including a
                                // failed parse of the reply, is reported as SUBSYTEM_EXCEPTION.
                                UpdateOrdersResponseHelper.AppendError(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<string, string> { });
                                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex,
                                    AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                            }
                        }//catch closes
                    }
                    else
                    {
                        // Errors recorded while building the request are returned without
                        // contacting the provider.
                        searchResults = UpdateOrdersResponseHelper.Response;
                    }
                }//itemcustomizations closes
                
                //when a server error was recorded, return the helper response with a single error entry
                if (UpdateOrdersResponseHelper.Response.serverError.HasValue)
                {
                    // Whenever a server error is recorded, from whichever step, the helper
                    // response gets exactly one UpdateOrderResponse with serverError "true". This
                    // matches the single-entry list of the success path.
                    UpdateOrdersResponseHelper.Response.updateOrderResponses = new Collection<UpdateOrderResponse>();//this is to make equal to response obj from success
                    UpdateOrdersResponseHelper.Response.updateOrderResponses.Add(new Obvifen.MMS.Entities.Order.UpdateOrderResponse());
                    UpdateOrdersResponseHelper.Response.updateOrderResponses[0].serverError = "true";

                    searchResults = UpdateOrdersResponseHelper.Response;
                }

                // Codes are compared as numbers taken from the text before the first '|' of each
                // ErrorFields message. A match returns the helper response directly; any other
                // status falls through to return searchResults.
                if (UpdateOrdersResponseHelper.Response != null && UpdateOrdersResponseHelper.Response.status != null)
                {
                    long statusCode = UpdateOrdersResponseHelper.Response.status.StatusCode;
                    if (statusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUBSYTEM_EXCEPTION) ||
                        statusCode == GetStatusCodeFromErrorMessage(ErrorFields.TIMEOUT))//if response statuscode = error, return service status response
                    {
                        return UpdateOrdersResponseHelper.Response;
                    }
                }
            }//try closes
            catch (Exception ex)
            {
                // Both branches log the same Critical entry against providerEvent before the
                // exception is rethrown to the wrapper.
                if ((ex.Message != null) && (ex.Message.Trim().ToLower().Equals("the operation has timed out")))
                {
                    EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex,
                          AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                }
                else
                {
                    EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex,
                         AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                }
                // Passed on so that UpdateOrders returns it as a PROCESS_FAILURE status.
                throw;
            }
            finally
            {
                // Clears only this method's copy of the reference; the caller's options object is
                // not affected.
                request = null;
            }

            return searchResults;
        }

        /// <summary>
        /// GetStatusCodeFromErrorMessage
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private long GetStatusCodeFromErrorMessage(string errorMessage)
        {
            // Stays 0 for a null or blank message and for a first segment that is not a valid
            // long. For example "404|detail|text" gives 404, and "x|y|z" gives 0.
            long StatusCode = 0;
            try
            {
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    string[] statusCodes = errorMessage.Split('|');
                    if (statusCodes.Length > 0)
                        long.TryParse(statusCodes[0], out StatusCode);
                }
            }
            catch
            {
                throw;
            }
            return StatusCode;
        }

        /// <summary>
        /// PopulateStatus
        /// </summary>
        /// <param name="status"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private ServiceStatus PopulateStatus(string errorMessage, Dictionary<string, string> parameters, bool populateDetailedMessage)
        {
            // Same parsing and placeholder rules as the void overload, but returns a new
            // ServiceStatus. The code is parsed as a 32-bit int, so a first segment of
            // "3000000000" gives status code 0, while GetStatusCodeFromErrorMessage parses it as a
            // long and returns 3000000000.
            int statusCode = 0;
            string detMsg;
            ServiceStatus status = null;
            try
            {
                status = new ServiceStatus();
                status.DetailedMessage = new Collection<string>();
                // A null message throws NullReferenceException here, and the catch rethrows it to
                // the caller.
                string[] statusCodes = errorMessage.Split('|');

                if (statusCodes.Length > 0)
                {
                    status.StatusCode = (int.TryParse(statusCodes[0], out statusCode) ? statusCode : 0);

                    if (populateDetailedMessage)
                    {
                        // Needs a second segment when the detail is requested; a message with no
                        // '|' throws IndexOutOfRangeException.
                        detMsg = statusCodes[1];
                        if (parameters != null)
                        {
                            //Replace given parameters in the detailed message, to give more information as to why the error is populated
                            foreach (KeyValuePair<string, string> s in parameters)
                            {
                                // Placeholder replacement: the braced key is replaced and, after
                                // the loop, every brace removed, so "{ErrorCode}" with ErrorCode=7
                                // becomes "7".
                                detMsg = detMsg.Replace(string.Format("{{{0}}}", s.Key), s.Value);
                            }
                            detMsg = detMsg.Replace("{", "");
                            detMsg = detMsg.Replace("}", "");
                        }
                        status.DetailedMessage.Add(detMsg);
                    }
                    // Needs a third segment in every case, so the message must have at least two
                    // '|' separators.
                    status.StatusMessage = statusCodes[2];
                }

            }
            catch
            {
                throw;
            }

            return status;
        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose
        /// </summary>
        ~TalbelorOrderService()
        {
            // The finalizer calls the cleanup with false, so only unmanaged cleanup would run
            // there.
            Dispose(false);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Calls the cleanup with true, then suppresses finalization so that the finalizer does
            // not run the cleanup again.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposeManagedResources"></param>
        protected virtual void Dispose(bool disposeManagedResources)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!this.disposed)
            {
                // The managed branch releases nothing itself; an override can add cleanup and call
                // this base method to set the flag.
                if (disposeManagedResources)
                {
                    // Dispose managed resources.
                }
                this.disposed = true;
            }
        }
        #endregion
    }
}
