/*
 * Holds an int id with a security token, API key and endpoint URL, the same settings Brand carries
 * apart from its name, though the two classes share no base type.
 */
namespace CommerceFulfillment.Entity
{
  public class ServiceEndpoint
  {
    #region Vars

    private int _Id;
    public int Id
    {
      get { return _Id; }
      set { _Id = value; }
    }

    private string _SecurityToken;
    public string SecurityToken
    {
      get { return _SecurityToken; }
      set { _SecurityToken = value; }
    }

    private string _APIKey;
    public string APIKey
    {
      get { return _APIKey; }
      set { _APIKey = value; }
    }

    private string _EndpointUrl;
    public string EndpointUrl
    {
      get { return _EndpointUrl; }
      set { _EndpointUrl = value; }
    }

    #endregion

  }
}
