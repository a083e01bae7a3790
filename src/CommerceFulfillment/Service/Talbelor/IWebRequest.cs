/*
 * Sends a request body to a URL and returns response text.
 */
namespace CommerceFulfillment.Service.Talbelor
{
    public interface IWebRequest
    {
        string SendRequest(string url, string requestBody);
    }
}
