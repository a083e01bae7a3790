using Obvifen.MMS.Entities.Core;
using Obvifen.MMS.Entities.Order;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace OneFSServices.Utilities
{
    /// <summary>
    /// Helper class to build the submit orders response and record errors in it
    /// </summary>
    public class SubmitOrdersResponseHelper : Talbelor.Utilities.IErrorHandler
    {
        /// <summary>
        /// Get/Set Response
        /// </summary>
        public SubmitOrdersSearchResult Response { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="SubmitOrdersResponseHelper" /> class.
        /// </summary>
        public SubmitOrdersResponseHelper()
        {
            // Unlike the other helpers, this one creates the status object eagerly in Initialize.
            this.Initialize(null);
        }

        /// <summary>
        /// Initializes the specified Seach options.
        /// </summary>
        /// <param name="request">The request.</param>
        public void Initialize(SubmitOrdersSearchOptions request)
        {
            // Creates a new response and status together, which clears any earlier errors.
            this.Response = new SubmitOrdersSearchResult();
            this.Response.status = new ServiceStatus();
            if (request != null)
            {
                this.Response.ack = "";
                this.Response.timestamp = request.timestamp;
                this.Response.version = request.version;
            }
        }

        /// <summary>
        /// errorMessage must split on "|" into at least three parts, or the index reads throw. Each
        /// call overwrites the status, so only the last error is kept.
        /// </summary>
        public void AppendError(string errorMessage, Dictionary<string, string> parameters)
        {
            int StatusCode = 0;
            string DetailMessage = string.Empty;
            if (this.Response.status == null)
            {
                this.Response.status = new ServiceStatus();
            }
            
            string[] ErrorsCodes = errorMessage.Split('|');
            if (ErrorsCodes.Length > 0)
            {
                // A code that does not parse as an integer becomes 0.
                this.Response.status.StatusCode = int.TryParse(ErrorsCodes[0], out StatusCode) ? StatusCode : 0;
                DetailMessage = ErrorsCodes[1];
                foreach (KeyValuePair<string, string> param in parameters)
                {
                    // Replace field variable: only the braced placeholder, not the bare name
                    DetailMessage = DetailMessage.Replace(string.Format("{{{0}}}", param.Key), param.Value);
                }
                // Braces are removed once all placeholders are filled.
                DetailMessage = DetailMessage.Replace("{", "");
                DetailMessage = DetailMessage.Replace("}", "");
                this.Response.status.DetailedMessage = new Collection<string>();
                this.Response.status.DetailedMessage.Add(DetailMessage);
                this.Response.status.StatusMessage = ErrorsCodes[2];

            }


        }

    }
}
