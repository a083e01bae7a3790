/*
 * Record that ties a consumer to one service method, with a long id, a Guid API token and an IP
 * filter string. Every property is a plain get/set.
 */
using System;

namespace CommerceFulfillment.Entity
{
  public class ServiceAccess
  {

    #region Vars

    private long _Id;
    public long Id
    {
      get { return _Id; }
      set { _Id = value; }
    }

    private string _ServiceName;
    public string ServiceName
    {
      get { return _ServiceName; }
      set { _ServiceName = value; }
    }

    private string _MethodName;
    public string MethodName
    {
      get { return _MethodName; }
      set { _MethodName = value; }
    }

    private string _ConsumerName;
    public string ConsumerName
    {
      get { return _ConsumerName; }
      set { _ConsumerName = value; }
    }

    private Guid _APIToken;
    public Guid APIToken
    {
      get { return _APIToken; }
      set { _APIToken = value; }
    }

    /// <summary>
    /// Kept as a single string; this class does not parse or apply it.
    /// </summary>
    private string _IPFilter;
    public string IPFilter
    {
      get { return _IPFilter; }
      set { _IPFilter = value; }
    }
    #endregion

  }
}
