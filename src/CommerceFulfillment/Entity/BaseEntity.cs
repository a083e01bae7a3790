/*
 * Abstract base that gives derived classes a replaceable Attributes collection; nothing here
 * assigns it, so it reads null until a caller sets it.
 */
using System;
using System.Collections.ObjectModel;

namespace CommerceFulfillment.Entity
{
  public abstract class BaseEntity
  {
    #region Private Vars
    private Collection<Attribute> _Attributes;
    #endregion

    #region Public Props

    public Collection<Attribute> Attributes
    {
      get { return _Attributes; }
      set { _Attributes = value; }
    }
    #endregion
  }

}
