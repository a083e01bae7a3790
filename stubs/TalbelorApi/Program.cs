// Stand-in for the Talbelor provider's web API, which cannot be reached from these machines: takes the
// form-encoded posts of the plug-in on 127.0.0.1 and answers "key=value&..." as the plug-in parses it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace TalbelorApiStandIn
{
    /// <summary>
    /// Started as: PORT SOLUTION_ID SECURITY_TOKEN.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: PORT SOLUTION_ID SECURITY_TOKEN");
                return 1;
            }
            Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Talbelor API stand-in listening on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Answers requests on a background thread.
        /// </summary>
        public static HttpListener Start(int port, string solutionId, string securityToken)
        {
            Provider provider = new Provider(port, solutionId, securityToken);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                    string body = new StreamReader(context.Request.InputStream, Encoding.ASCII).ReadToEnd();
                    byte[] answer = Encoding.ASCII.GetBytes(provider.Answer(HttpUtility.ParseQueryString(body)));
                    context.Response.ContentType = "text/plain";
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }
    }

    /// <summary>
    /// Issues certificates for submitted orders and cancels them by the partner's transaction id.
    /// </summary>
    public class Provider
    {
        private readonly int port;
        private readonly string solutionId;
        private readonly string securityToken;
        // partner_transaction_id -> whether the order is cancelled
        private readonly Dictionary<string, bool> orders = new Dictionary<string, bool>();
        private int lastNumber;

        public Provider(int port, string solutionId, string securityToken)
        {
            this.port = port;
            this.solutionId = solutionId;
            this.securityToken = securityToken;
        }

        /// <summary>
        /// Answers one post.
        /// </summary>
        public string Answer(NameValueCollection form)
        {
            lock (orders)
            {
                if (form["talbelor_solution_id"] != solutionId || form["security_token"] != securityToken)
                    return Reply("1001", "Invalid solution id or security token");
                string transaction = form["partner_transaction_id"] ?? "";
                switch (form["request_type"])
                {
                    case "submitorder":
                        return Submit(form, transaction);
                    case "cancelorder":
                        bool cancelled;
                        if (!orders.TryGetValue(transaction, out cancelled) || cancelled)
                            return Reply("1", "Unknown or already cancelled transaction");
                        orders[transaction] = true;
                        return Reply("0", "Cancelled");
                    default:
                        return Reply("1000", "Unknown request type");
                }
            }
        }

        private string Submit(NameValueCollection form, string transaction)
        {
            decimal value;
            int quantity;
            if (!decimal.TryParse((form["cert_value_string"] ?? "").Replace("$", ""), NumberStyles.Number, CultureInfo.InvariantCulture, out value) || value <= 0)
                return Reply("2001", "Invalid certificate value");
            if (!int.TryParse(form["cert_quantity_string"], out quantity) || quantity <= 0)
                return Reply("2002", "Invalid certificate quantity");

            string vendorTransaction = "T" + (++lastNumber);
            List<string> ids = Enumerable.Range(0, quantity).Select(i => "C" + (++lastNumber)).ToList();
            orders[transaction] = false;
            string answer = Reply("0", "Success")
                + "&talbelor_cert_id_string=" + string.Join(",", ids)
                + "&virtual_cert_link_string=" + string.Join(",", ids.Select(id => "http://127.0.0.1:" + port + "/cert/" + id))
                + "&virtual_cert_landing_link=http://127.0.0.1:" + port + "/landing/" + vendorTransaction
                + "&partner_transaction_id=" + transaction
                + "&talbelor_transaction_id=" + vendorTransaction;
            if (form["return_partner_cert_id"] == "1")
                answer += "&partner_cert_id_string=" + string.Join(",", ids.Select((id, i) => transaction + "-" + (i + 1)));
            return answer;
        }

        private static string Reply(string code, string description)
        {
            return "status_code=" + code + "&status_description=" + description;
        }
    }
}
