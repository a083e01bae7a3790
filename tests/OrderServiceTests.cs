using System;
using System.Collections.ObjectModel;
using MarsFramework;
using MarsFramework.Entities;
using Obvifen.MMS.Entities.Order;
using Obvifen.MMS.Entities.Performance;
using Talbelor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Calls the plug-in as the order host does.
    /// </summary>
    public class OrderServiceTests
    {
        internal static ImplementationDataObject HostData(object request)
        {
            ImplementationDataObject data = new ImplementationDataObject();
            data.MethodData = request;
            data.appData = new ApplicationData();
            data.iEvent = new MMSEvent { EventID = Guid.NewGuid(), TransactionID = Guid.NewGuid(), ClientName = "tests" };
            return data;
        }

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
            SubmitOrdersSearchOptions request = new SubmitOrdersSearchOptions { orderEntryRequests = new Collection<OrderEntry>() };

            SubmitOrdersSearchResult result = new TalbelorOrderService().SubmitOrders(HostData(request));

            Assert.Equal(Code(ErrorFields.PROCESS_FAILURE), result.status.StatusCode);
            Assert.Contains("Talbelor", result.status.DetailedMessage[0]);
        }
    }
}
