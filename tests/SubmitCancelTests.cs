/*
 * Runs full submit and cancel flows through the order service, using requests loaded from XML
 * samples. Each test swaps the Brand and ObvifenTransactionId customizations on its sample, and
 * checks results by the code part of ErrorFields entries. Every test stores its own brand through
 * StandIns and uses a fresh Guid transaction id, so earlier submits or cancels cannot change its
 * outcome. Submit tests also check which values from the provider's answer end up in the order
 * line customizations.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MarsFramework;
using Obvifen.MMS.Entities.Core;
using Obvifen.MMS.Entities.Order;
using Talbelor;
using Xunit;
using static Tests.OrderServiceTests;

namespace Tests
{
    /// <summary>
    /// Submit and cancel through the plug-in as the host calls it, with the brand stored through the
    /// data layer and both stand-ins started by the tests.
    /// </summary>
    public class SubmitCancelTests
    {
        /// <summary>
        /// Samples are read from a samples folder beside the test assembly, so the XML files must
        /// be copied to the output. Their root element must match what XmlSerializer expects for T.
        /// </summary>
        private static T Sample<T>(string file)
        {
            using (StreamReader reader = new StreamReader(Path.Combine(AppContext.BaseDirectory, "samples", file)))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        // Sets a customization; null removes it.
        private static void Set(Collection<ItemCustomization> items, string name, string value)
        {
            // Removing before adding keeps a single entry for the name when the sample holds one.
            // Only the first match is removed, so a second copy already in the sample would stay.
            ItemCustomization item = items.FirstOrDefault(i => i.parameterName == name);
            if (item != null)
                items.Remove(item);
            if (value != null)
                items.Add(new ItemCustomization { parameterName = name, parameterValue = value });
        }

        /// <summary>
        /// Only the first item of the first order is changed; other sample values such as FaceValue
        /// and LanguageCode stay as loaded.
        /// </summary>
        private static SubmitOrdersSearchOptions Order(string brand, string transaction)
        {
            SubmitOrdersSearchOptions request = Sample<SubmitOrdersSearchOptions>("submit.xml");
            Set(request.orderEntryRequests[0].inventoryOrderItems[0].itemCustomizations, "Brand", brand);
            Set(request.orderEntryRequests[0].inventoryOrderItems[0].itemCustomizations, "ObvifenTransactionId", transaction);
            return request;
        }

        private static Collection<ItemCustomization> Customizations(SubmitOrdersSearchOptions request)
        {
            return request.orderEntryRequests[0].inventoryOrderItems[0].itemCustomizations;
        }

        private static SubmitOrdersSearchResult Submit(SubmitOrdersSearchOptions request)
        {
            return new TalbelorOrderService().SubmitOrders(HostData(request));
        }

        /// <summary>
        /// A null brand removes the Brand customization altogether, which
        /// CancelWithoutBrandIsNotSent relies on.
        /// </summary>
        private static UpdateOrdersSearchResult Cancel(string brand, string transaction)
        {
            UpdateOrdersSearchOptions request = Sample<UpdateOrdersSearchOptions>("cancel.xml");
            Collection<ItemCustomization> items = request.updateOrderRequests[0].orderLineUpdates[0].itemCustomizations;
            Set(items, "Brand", brand);
            Set(items, "ObvifenTransactionId", transaction);
            return new TalbelorOrderService().UpdateOrders(HostData(request));
        }

        private static void AssertStatus(string errorField, ServiceStatus status)
        {
            Assert.Equal(Code(errorField), status.StatusCode);
        }

        [Fact]
        public void SubmitReturnsTheProviderCertificates()
        {
            SubmitOrdersSearchResult result = Submit(Order(StandIns.StoreBrand(true), Guid.NewGuid().ToString()));

            AssertStatus(ErrorFields.SUCCESS, result.status);
            Collection<OrderItemCustomization> line = result.orderEntryResponses[0].orderStatusInfo.orderStatusDetail
                .shipToGroupStatuses[0].orderLineStatuses[0].orderItemCustomizations;
            Func<string, string> value = code => line.Single(c => c.customCode == code).customValue;
            // Two ids and two links are expected, which ties this test to the certificate quantity
            // in submit.xml. CertificateLink holds a single URL, and the vendor transaction id
            // doubles as the order's clientOrderNumber.
            Assert.Equal(2, value("CertificateId").Split(',').Length);
            Assert.Equal(2, value("CertificatesLink").Split(',').Length);
            Assert.StartsWith("http://127.0.0.1:", value("CertificateLink"));
            Assert.NotEmpty(value("VendorTransactionId"));
            Assert.Equal(value("VendorTransactionId"), result.orderEntryResponses[0].clientOrderNumber);
        }

        [Fact]
        public void InvalidOrderIsNotSent()
        {
            // The brand's endpoint does not listen, so a call would have given SUBSYTEM_EXCEPTION.
            string brand = StandIns.StoreBrand(false);
            SubmitOrdersSearchOptions request = Order(brand, Guid.NewGuid().ToString());
            request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.emailAddress = "not-an-email";
            // The zip is also too short, yet the status must be INVALID_EMAIL, so the email rule's
            // error is the one that has to stay in status. No order responses are built in that
            // case.
            request.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.addresses[0].postalCode = "6270";

            SubmitOrdersSearchResult result = Submit(request);

            AssertStatus(ErrorFields.INVALID_EMAIL, result.status);
            Assert.Null(result.orderEntryResponses);

            // An empty order list and an order whose first entry has no line items are each
            // refused with their own code.
            AssertStatus(ErrorFields.ORDER_REQUIRED, Submit(new SubmitOrdersSearchOptions { orderEntryRequests = new Collection<OrderEntry>() }).status);
            SubmitOrdersSearchOptions noLines = Order(brand, Guid.NewGuid().ToString());
            noLines.orderEntryRequests[0].inventoryOrderItems.Clear();
            AssertStatus(ErrorFields.ORDER_LINEITEM_REQUIRED, Submit(noLines).status);
        }

        [Fact]
        public void SubmitMapsProviderAndLookupFailures()
        {
            SubmitOrdersSearchOptions rejected = Order(StandIns.StoreBrand(true), Guid.NewGuid().ToString());
            // A zero face value must come back as INVALID_FACEVALUE. A brand name that was never
            // stored gives UNKNOWN_BRAND, and a brand whose endpoint does not listen gives
            // SUBSYTEM_EXCEPTION.
            Set(Customizations(rejected), "FaceValue", "0.00");
            AssertStatus(ErrorFields.INVALID_FACEVALUE, Submit(rejected).status);

            AssertStatus(ErrorFields.UNKNOWN_BRAND, Submit(Order("NoSuchBrand-" + Guid.NewGuid(), "x")).status);

            AssertStatus(ErrorFields.SUBSYTEM_EXCEPTION, Submit(Order(StandIns.StoreBrand(false), Guid.NewGuid().ToString())).status);
        }

        [Fact]
        public void LanguageCodeMustBeAResourceKeyOrCulture()
        {
            string brand = StandIns.StoreBrand(true);
            SubmitOrdersSearchOptions request = Order(brand, Guid.NewGuid().ToString());
            // The first value is accepted, while an unknown one must fail the whole request with
            // INVALID_REQUEST rather than a field-level code.
            Set(Customizations(request), "LanguageCode", "EnglishUnitedStates");
            AssertStatus(ErrorFields.SUCCESS, Submit(request).status);

            request = Order(brand, Guid.NewGuid().ToString());
            Set(Customizations(request), "LanguageCode", "Klingon");
            AssertStatus(ErrorFields.INVALID_REQUEST, Submit(request).status);
        }

        [Fact]
        public void CancelSucceedsOnceForASubmittedOrder()
        {
            string brand = StandIns.StoreBrand(true), transaction = Guid.NewGuid().ToString();
            AssertStatus(ErrorFields.SUCCESS, Submit(Order(brand, transaction)).status);

            UpdateOrdersSearchResult result = Cancel(brand, transaction);

            AssertStatus(ErrorFields.SUCCESS, result.status);
            Assert.True(result.success);
            // A second cancel of the same transaction must come back as INVALID_TRANSACTIONID
            // rather than PROCESS_FAILURE. The line response must carry serverError as the string
            // "true".
            UpdateOrdersSearchResult again = Cancel(brand, transaction);
            AssertStatus(ErrorFields.INVALID_TRANSACTIONID, again.status);
            Assert.Equal("true", again.updateOrderResponses[0].serverError);
        }

        [Fact]
        public void CancelFailuresComeBackAsProcessFailure()
        {
            // The provider refuses the brand's token with a code other than 0 or 1.
            UpdateOrdersSearchResult refused = Cancel(StandIns.StoreBrand(true, "wrong token"), Guid.NewGuid().ToString());
            AssertStatus(ErrorFields.PROCESS_FAILURE, refused.status);
            // The provider's own code is expected in the detail text.
            Assert.Contains("1001", refused.status.DetailedMessage[0]);

            UpdateOrdersSearchOptions twice = Sample<UpdateOrdersSearchOptions>("cancel.xml");
            Collection<ItemCustomization> items = twice.updateOrderRequests[0].orderLineUpdates[0].itemCustomizations;
            // The Brand entry is added beside what the sample holds instead of replacing it as Set
            // would, and the cancel must then fail as PROCESS_FAILURE.
            items.Add(new ItemCustomization { parameterName = "Brand", parameterValue = "Other" });
            AssertStatus(ErrorFields.PROCESS_FAILURE, new TalbelorOrderService().UpdateOrders(HostData(twice)).status);
        }

        [Fact]
        public void ProviderThatNeverAnswersGivesTimeout()
        {
            // Submit and cancel run one after the other, and each must give up and report TIMEOUT,
            // so this test lasts at least two service timeouts.
            string brand = StandIns.StoreSilentBrand();

            AssertStatus(ErrorFields.TIMEOUT, Submit(Order(brand, Guid.NewGuid().ToString())).status);
            AssertStatus(ErrorFields.TIMEOUT, Cancel(brand, Guid.NewGuid().ToString()).status);
        }

        [Fact]
        public void CancelWithoutBrandIsNotSent()
        {
            // With no Brand customization, the status must be MISSING_REQUIRED_FIELD with the
            // field named in the detail, and success must be false.
            UpdateOrdersSearchResult result = Cancel(null, Guid.NewGuid().ToString());

            AssertStatus(ErrorFields.MISSING_REQUIRED_FIELD, result.status);
            Assert.Contains("Brand", result.status.DetailedMessage[0]);
            Assert.False(result.success);
        }
    }
}
