/*
 * Plain data holder that pairs a brand's int id and name with four string settings: security
 * token, API key, endpoint URL and service implementation name.
 */
namespace CommerceFulfillment.Entity
{

  public class Brand
  {
    #region Vars

    private int _Id;
    public int Id
    {
      get { return _Id; }
      set { _Id = value; }
    }

    private string _Name;
    public string Name
    {
      get { return _Name; }
      set { _Name = value; }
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

    /// <summary>
    /// Stored as text only; this class neither resolves nor checks it, so a null or empty value
    /// passes through unchanged.
    /// </summary>
    private string _ServiceImplementationName;
    public string ServiceImplementationName
    {
      get { return _ServiceImplementationName; }
      set { _ServiceImplementationName = value; }
    }

    #endregion
  }
}
