/*
 * Data contract for a named, numbered version with an effective date and a termination date. All
 * five properties carry DataMember, so DataContractSerializer writes and reads each of them.
 */
using System;
using System.Runtime.Serialization;

namespace CommerceFulfillment.Entity
{
  [DataContract]  
  public class VersionedObject
  {
    #region Vars
    private int _Id;
    [DataMember]
    public int Id
    {
      set { this._Id = value; }
      get { return this._Id; }
    }

    private string _Name;
    [DataMember]
    public string Name
    {
      set { this._Name = value; }
      get { return this._Name; }
    }

    /// <summary>
    /// Stored as a short, so version numbers above 32,767 do not fit.
    /// </summary>
    private short _VersionNumber;
    [DataMember]
    public short VersionNumber
    {
      set { this._VersionNumber = value; }
      get { return this._VersionNumber; }
    }

    private DateTime _EffectiveDate;
    [DataMember]
    public DateTime EffectiveDate
    {
      set { this._EffectiveDate = value; }
      get { return this._EffectiveDate; }
    }

    /// <summary>
    /// Nothing here requires this date to fall after EffectiveDate.
    /// </summary>
    private DateTime _TerminationDate;
    [DataMember]
    public DateTime TerminationDate
    {
      set { this._TerminationDate = value; }
      get { return this._TerminationDate; }
    }
    #endregion
  }
}
