/*
 * Calls the order service's entry points with requests wrapped the same way the host wraps them,
 * and checks the reported status against ErrorFields entries. The two internal helpers are shared
 * with the other test classes, which use them for the same wrapping and code comparison.
 */
using System;
using System.Collections.Generic;
using MarsFramework;
using MarsFramework.Entities;
using Obvifen.MMS.Entities.Order;
using Obvifen.MMS.Entities.Performance;
using Talbelor;
using Talbelor.Utilities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Calls the plug-in as the order host does.
    /// </summary>
    public class OrderServiceTests
    {
        /// <summary>
        /// The event and transaction Guids are new on every call, so no two calls share an
        /// identity, and appData starts as an empty ApplicationData.
        /// </summary>
        internal static ImplementationDataObject HostData(object request)
        {
            ImplementationDataObject data = new ImplementationDataObject();
            data.MethodData = request;
            data.appData = new ApplicationData();
            data.iEvent = new MMSEvent { EventID = Guid.NewGuid(), TransactionID = Guid.NewGuid(), ClientName = "tests" };
            return data;
        }

        /// <summary>
        /// ErrorFields entries read "code|detail|message", so the number is the first part; for
        /// "101|...|Process Failure" this gives 101.
        /// </summary>
        internal static long Code(string errorField)
        {
            return long.Parse(errorField.Split('|')[0]);
        }

        [Fact]
        public void StatusQueryAnswersNotImplemented()
        {
            OrderStatusSearchResult result = new TalbelorOrderService().GetOrderStatus(HostData(new OrderStatusSearchOptions()));

            Assert.Equal(Code(ErrorFields.NOT_IMPLEMENTED), result.status.StatusCode);
            Assert.Equal(ErrorFields.NOT_IMPLEMENTED.Split('|')[2], result.status.StatusMessage);
        }

        [Fact]
        public void SubmitThatFailsInsideComesBackAsProcessFailure()
        {
            // A payload of another type arrives as a null request.
            SubmitOrdersSearchResult result = new TalbelorOrderService().SubmitOrders(HostData(new OrderStatusSearchOptions()));

            Assert.Equal(Code(ErrorFields.PROCESS_FAILURE), result.status.StatusCode);
            Assert.Contains("Talbelor", result.status.DetailedMessage[0]);
        }

        [Fact]
        public void ErrorDetailFillsOnlyItsPlaceholders()
        {
            UpdateOrdersResponseHelper helper = new UpdateOrdersResponseHelper();

            // Only the {name} placeholders given in the dictionary are replaced. The bare word
            // ErrorCode later in the text stays as written, and only the middle part becomes the
            // detail.
            helper.AppendError("101|{ExternalServiceCallName} failed with {ErrorCode}; see the ErrorCode list.|Process Failure",
                new Dictionary<string, string> { { "ExternalServiceCallName", "Talbelor" }, { "ErrorCode", "7" } });

            Assert.Equal("Talbelor failed with 7; see the ErrorCode list.", helper.Response.status.DetailedMessage[0]);
        }
    }
}
