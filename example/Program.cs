using System;
using System.IO;
using System.Xml.Serialization;
using MarsFramework.Entities;
using Obvifen.MMS.Entities.Order;
using Obvifen.MMS.Entities.Performance;
using Talbelor;

namespace Example
{
    /// <summary>
    /// Does what the order host does: builds the host's data object around a request, calls the
    /// plug-in and prints the result as XML.
    /// </summary>
    public static class Program
    {
        #region entry
        /// <summary>
        /// Runs one command; an unknown one prints the usage.
        /// </summary>
        public static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";
            switch (command)
            {
                case "status":
                    Print(new TalbelorOrderService().GetOrderStatus(HostData(new OrderStatusSearchOptions())));
                    return 0;
                default:
                    Console.WriteLine("usage: status");
                    return 1;
            }
        }
        #endregion

        #region private
        private static ImplementationDataObject HostData(object request)
        {
            ImplementationDataObject data = new ImplementationDataObject();
            data.MethodData = request;
            data.appData = new ApplicationData();
            MMSEvent hostEvent = new MMSEvent();
            hostEvent.EventID = Guid.NewGuid();
            hostEvent.TransactionID = Guid.NewGuid();
            hostEvent.ClientName = "example";
            hostEvent.StartDateTime = DateTime.Now;
            data.iEvent = hostEvent;
            return data;
        }

        private static void Print(object result)
        {
            new XmlSerializer(result.GetType()).Serialize(Console.Out, result);
            Console.WriteLine();
        }
        #endregion
    }
}
