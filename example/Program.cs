/*
 * Runs one command-line request against either the order plug-in or the Brand data layer, and
 * writes the result to the console as XML. Main picks the command from the first argument. The
 * three order commands wrap a request through HostData, hand it to a new TalbelorOrderService and
 * pass its result to Print. Brand commands go to RunBrand, which drives
 * SqlStoredProcedureDataAccess<Brand>. Exit code 0 means the command ran and 1 that the arguments
 * did not fit and the usage was printed; exceptions from parsing, file reading or the services are
 * not caught.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CommerceFulfillment.DataAccess;
using CommerceFulfillment.Entity;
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
            // With no arguments the command is empty, which falls to the default branch and prints
            // the usage.
            string command = args.Length > 0 ? args[0] : "";
            switch (command)
            {
                case "status":
                    // status needs no input file: it always sends an empty
                    // OrderStatusSearchOptions.
                    Print(new TalbelorOrderService().GetOrderStatus(HostData(new OrderStatusSearchOptions())));
                    return 0;
                case "submit":
                    if (args.Length != 2)
                        return Usage();
                    // The file must hold XML for exactly SubmitOrdersSearchOptions; otherwise
                    // XmlSerializer throws inside Read and the exception leaves Main.
                    Print(new TalbelorOrderService().SubmitOrders(HostData(Read<SubmitOrdersSearchOptions>(args[1]))));
                    return 0;
                case "cancel":
                    if (args.Length != 2)
                        return Usage();
                    // cancel goes through UpdateOrders, with an UpdateOrdersSearchOptions read
                    // from the file the same way.
                    Print(new TalbelorOrderService().UpdateOrders(HostData(Read<UpdateOrdersSearchOptions>(args[1]))));
                    return 0;
                case "brand":
                    // The word brand is dropped so that RunBrand finds its own verb at index 0.
                    return RunBrand(args.Skip(1).ToArray());
                default:
                    return Usage();
            }
        }
        #endregion

        #region brand
        /// <summary>
        /// The data layer's example: Brand rows through SqlStoredProcedureDataAccess&lt;Brand&gt;.
        /// </summary>
        private static int RunBrand(string[] args)
        {
            SqlStoredProcedureDataAccess<Brand> brands = new SqlStoredProcedureDataAccess<Brand>();
            string verb = args.Length > 0 ? args[0] : "";
            // Each verb accepts only its exact argument count, the verb included; insert takes the
            // verb plus five values, and NewBrand reads them from index 1 on with Id 0.
            if (verb == "insert" && args.Length == 6)
                Print(brands.Insert(NewBrand(0, args)));
            else if (verb == "get" && args.Length == 2)
            {
                // long.Parse throws on a non-numeric id; a missing row comes back as null and is
                // reported instead of printed, because Print calls GetType on its argument.
                Brand brand = brands.Get(long.Parse(args[1]));
                if (brand == null)
                    Console.WriteLine("no brand " + args[1]);
                else
                    Print(brand);
            }
            else if (verb == "list" && args.Length <= 2)
            {
                Dictionary<string, object> filters = new Dictionary<string, object>();
                if (args.Length == 2)
                    filters["Name"] = args[1];
                // With no NAME the filter dictionary stays empty and is passed as is.
                Print(brands.List(filters).ToList());
            }
            else if (verb == "update" && args.Length == 7)
            {
                // For "brand update 3 Acme k t u impl" the arguments here are update, 3, Acme, k,
                // t, u, impl. Skipping the verb puts 3 at index 0, which NewBrand passes over, so
                // Name becomes Acme and Id 3.
                Brand brand = NewBrand(int.Parse(args[1]), args.Skip(1).ToArray());
                // The names of all of Brand's public properties are given as the columns to
                // update, so every field is written from the arguments.
                brands.Update(brand, typeof(Brand).GetProperties().Select(p => p.Name).ToArray());
                Print(brand);
            }
            else if (verb == "delete" && args.Length == 2)
                brands.Delete(long.Parse(args[1]));
            else
                return Usage();
            // Reached by every verb that ran; delete prints nothing, so exit code 0 is its only
            // sign of success.
            return 0;
        }

        // values: NAME APIKEY SECURITYTOKEN ENDPOINTURL SERVICEIMPLEMENTATIONNAME after one leading word
        private static Brand NewBrand(int id, string[] values)
        {
            // values needs at least six entries; RunBrand's count checks guarantee that for both
            // callers.
            Brand brand = new Brand();
            brand.Id = id;
            brand.Name = values[1];
            brand.APIKey = values[2];
            brand.SecurityToken = values[3];
            brand.EndpointUrl = values[4];
            brand.ServiceImplementationName = values[5];
            return brand;
        }
        #endregion

        #region private
        private static int Usage()
        {
            Console.WriteLine("usage: status | submit FILE | cancel FILE");
            Console.WriteLine("       brand insert NAME APIKEY SECURITYTOKEN ENDPOINTURL SERVICEIMPLEMENTATIONNAME");
            Console.WriteLine("       brand get ID | brand list [NAME] | brand delete ID");
            Console.WriteLine("       brand update ID NAME APIKEY SECURITYTOKEN ENDPOINTURL SERVICEIMPLEMENTATIONNAME");
            // Returning 1 lets Main and RunBrand pass the failure straight out as the process exit
            // code.
            return 1;
        }

        private static ImplementationDataObject HostData(object request)
        {
            ImplementationDataObject data = new ImplementationDataObject();
            data.MethodData = request;
            data.appData = new ApplicationData();
            MMSEvent hostEvent = new MMSEvent();
            // Fresh GUIDs on every call make each command its own event and transaction.
            hostEvent.EventID = Guid.NewGuid();
            hostEvent.TransactionID = Guid.NewGuid();
            hostEvent.ClientName = "example";
            hostEvent.StartDateTime = DateTime.Now;
            data.iEvent = hostEvent;
            return data;
        }

        private static T Read<T>(string file)
        {
            using (StreamReader reader = new StreamReader(file))
            {
                // A missing file throws from StreamReader and malformed XML from Deserialize, and
                // neither is caught here.
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        private static void Print(object result)
        {
            // The serializer is built for the runtime type, so a derived result keeps its own
            // fields. Serialize ends without a newline, hence the WriteLine.
            new XmlSerializer(result.GetType()).Serialize(Console.Out, result);
            Console.WriteLine();
        }
        #endregion
    }
}
