using Obvifen.MMS.Entities.Core;
using Obvifen.MMS.Entities.Order;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Talbelor.Utilities
{
    /// <summary>
    /// Helper class to build the submit orders response and record errors in it
    /// </summary>
    public class SubmitOrdersResponseHelper : IErrorHandler
    {
        /// <summary>
        /// Get/Set Response
        /// </summary>
        public SubmitOrdersSearchResult Response { get;  set;}


        /// <summary>
        /// Initializes a new instance of the <see cref="SubmitOrdersResponseHelper" /> class.
        /// </summary>
        public SubmitOrdersResponseHelper()
        {
            // Starts with an empty response and no status. AppendError creates the status object
            // when the first error is recorded.
            this.Initialize(null);
        }

        /// <summary>
        /// Initializes the specified Seach options.
        /// </summary>
        /// <param name="request">The request.</param>
        public void Initialize(SubmitOrdersSearchOptions request)
        {
            // Replaces any previous response, so errors recorded before this call are lost.
            this.Response = new SubmitOrdersSearchResult();

            if (request != null)
            {
                this.Response.ack = "";
                this.Response.timestamp = request.timestamp;
                this.Response.version = request.version;
            }
        }

        /// <summary>
        /// errorMessage must look like "code|detail|status". A missing segment makes the index
        /// reads throw. Each call overwrites the status, so only the last error recorded is kept.
        /// </summary>
        public void AppendError(string errorMessage, Dictionary<string, string> parameters)
        {
            int StatusCode = 0;
            string DetailMessage = string.Empty;
            if (this.Response.status == null)
            {
                this.Response.status = new ServiceStatus();
            }
            this.Response.serverError = true;
            
            string[] ErrorsCodes = errorMessage.Split('|');
            if (ErrorsCodes.Length > 0)
            {
                // A non-numeric code becomes 0.
                this.Response.status.StatusCode = int.TryParse(ErrorsCodes[0], out StatusCode) ? StatusCode : 0;
                DetailMessage = ErrorsCodes[1];
                foreach (KeyValuePair<string, string> param in parameters)
                {
                    // Replace field variable: only the braced placeholder, not the bare name
                    DetailMessage = DetailMessage.Replace(string.Format("{{{0}}}", param.Key), param.Value);
                }
                // Braces are stripped once all placeholders are filled.
                DetailMessage = DetailMessage.Replace("{", "");
                DetailMessage = DetailMessage.Replace("}", "");
                this.Response.status.DetailedMessage = new Collection<string>();
                this.Response.status.DetailedMessage.Add(DetailMessage);
                this.Response.status.StatusMessage = ErrorsCodes[2];

            }


        }

    }
}
