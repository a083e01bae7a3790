// Stand-in for the maker's framework (MarsFramework): only the members this plug-in calls.
using System;
using System.IO;
using System.Xml.Serialization;
using MarsFramework.Entities;
using Obvifen.MMS.Entities.Order;
using Obvifen.MMS.Entities.Performance;
using Obvifen.MMS.Entities.Performance.Interfaces;

namespace MarsFramework
{
    /// <summary>
    /// How serious a log entry is.
    /// </summary>
    public enum Severity
    {
        Information,
        Critical
    }
}

namespace MarsFramework.Entities
{
    /// <summary>
    /// The calling application's data; the plug-in only passes it along.
    /// </summary>
    public class ApplicationData
    {
    }

    /// <summary>
    /// What the host hands to each order method: the request, the application and the event.
    /// </summary>
    public class ImplementationDataObject
    {
        public object MethodData;
        public ApplicationData appData;
        public IEvent iEvent;
    }
}

namespace MarsFramework.Interfaces
{
    /// <summary>
    /// The order methods the host calls on a provider plug-in.
    /// </summary>
    public interface IOrderImpl
    {
        SubmitOrdersSearchResult SubmitOrders(ImplementationDataObject data);
        UpdateOrdersSearchResult UpdateOrders(ImplementationDataObject data);
        OrderStatusSearchResult GetOrderStatus(ImplementationDataObject data);
    }
}

namespace MarsFramework.Helpers
{
    /// <summary>
    /// Writes log entries and performance events, one line each, to standard error, and hands out
    /// service ids from an in-process registry.
    /// </summary>
    public static class EventServiceHelper
    {
        private static readonly System.Collections.Generic.Dictionary<string, int> serviceIds =
            new System.Collections.Generic.Dictionary<string, int>();

        /// <summary>
        /// Logs a title with its data; data other than text is written as XML.
        /// </summary>
        public static void MakeLogEntry(string title, IEvent iEvent, string appDomainName, object data, Severity severity)
        {
            Write(severity.ToString(), title, iEvent, appDomainName, data as string ?? ToXml(data));
        }

        /// <summary>
        /// Logs a title with an exception.
        /// </summary>
        public static void MakeLogEntry(string title, IEvent iEvent, Exception ex, string appDomainName, Severity severity)
        {
            Write(severity.ToString(), title, iEvent, appDomainName, ex == null ? "" : ex.GetType().Name + ": " + ex.Message);
        }

        /// <summary>
        /// Records the state of a performance event.
        /// </summary>
        public static void CreateEvent(MMSEvent mmsEvent)
        {
            Write("Event", mmsEvent.Mode.ToString(), mmsEvent, "service " + mmsEvent.ServiceID,
                mmsEvent.ClientName + " " + mmsEvent.StartDateTime.ToString("o") + " " + mmsEvent.EndDateTime.ToString("o"));
        }

        /// <summary>
        /// Gives each new service code the next id, and the same id to a code seen before.
        /// </summary>
        public static int GetServiceIdFromServiceCode(string serviceCode)
        {
            lock (serviceIds)
            {
                int id;
                if (!serviceIds.TryGetValue(serviceCode, out id))
                {
                    id = serviceIds.Count + 1;
                    serviceIds[serviceCode] = id;
                }
                return id;
            }
        }

        private static void Write(string severity, string title, IEvent iEvent, string source, string text)
        {
            string eventId = iEvent == null ? "-" : iEvent.EventID.ToString();
            string line = string.Join(" | ", DateTime.Now.ToString("o"), severity, title, eventId, source, text);
            Console.Error.WriteLine(line.Replace("\r", " ").Replace("\n", " "));
        }

        private static string ToXml(object data)
        {
            if (data == null)
                return "";
            StringWriter writer = new StringWriter();
            new XmlSerializer(data.GetType()).Serialize(writer, data);
            return writer.ToString();
        }
    }
}
