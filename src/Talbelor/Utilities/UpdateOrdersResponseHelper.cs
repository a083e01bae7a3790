using Obvifen.MMS.Entities.Core;
using Obvifen.MMS.Entities.Order;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Talbelor.Utilities
{
    /// <summary>
    /// Helper class to build the update orders response and record errors in it
    /// </summary>
    public class UpdateOrdersResponseHelper : IErrorHandler
    {
        /// <summary>
        /// Get/Set Response
        /// </summary>
        public UpdateOrdersSearchResult Response { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateOrdersResponseHelper" /> class.
        /// </summary>
        public UpdateOrdersResponseHelper()
        {
            // Starts with an empty response. The status object is created lazily in AppendError.
            this.Initialize(null);
        }

        /// <summary>
        /// Initializes the specified Seach options.
        /// </summary>
        /// <param name="request">The request.</param>
        public void Initialize(UpdateOrdersSearchOptions request)
        {
            // Replaces any previous response, which discards errors recorded before this call.
            this.Response = new UpdateOrdersSearchResult();

            if (request != null)
            {
                this.Response.ack = "";
                this.Response.timestamp = request.timestamp;
                this.Response.version = request.version;
            }
        }

        /// <summary>
        /// errorMessage must be "code|detail|status". Fewer than three parts throws on the index
        /// reads. Every call replaces the status, so only the most recent error survives.
        /// </summary>
        public void AppendError(string errorMessage, Dictionary<string, string> parameters)
        {
            int StatusCode = 0;
            string   DetailMessage = string.Empty;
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
