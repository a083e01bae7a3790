/*
 * Pairs the enter and exit Log entries of one traced method call under a MethodTraceId, and
 * reports how long the call took in seconds.
 */
using System;

namespace CommerceFulfillment.Entity
{
  public class MethodSummary
  {

    #region Properties
    private Guid _MethodTraceId;
    public Guid MethodTraceId
    {
      get { return _MethodTraceId; }
      set { _MethodTraceId = value; }
    }

    private Log _EnterLog;
    public Log EnterLog
    {
      get { return _EnterLog; }
      set { _EnterLog = value; }
    }

    private Log _ExitLog;
    public Log ExitLog
    {
      get { return _ExitLog; }
      set { _ExitLog = value; }
    }

    /// <summary>
    /// Kept separate from EnterLog and ExitLog; this class does not copy their Timestamp values, so
    /// both must be set on their own.
    /// </summary>
    private DateTime _EnterTimestamp;
    public DateTime EnterTimestamp
    {
      get { return _EnterTimestamp; }
      set { _EnterTimestamp = value; }
    }

    private DateTime _ExitTimestamp;
    public DateTime ExitTimestamp
    {
      get { return _ExitTimestamp; }
      set { _ExitTimestamp = value; }
    }

    #endregion

    #region Public Props
    /// <summary>
    /// Exit ticks minus enter ticks, in seconds. For example, enter 12:00:00.000 and exit
    /// 12:00:00.250 give 2,500,000 ticks, which is 0.25.
    /// </summary>
    public double Duration
    {
      get
      {
        double result = 0.0;
        DateTime beginDate = this.EnterTimestamp;
        DateTime endDate = this.ExitTimestamp;

        TimeSpan tsDiff = new TimeSpan(endDate.Ticks - beginDate.Ticks);
        result = tsDiff.TotalSeconds;

        return result;
      }
    }

    #endregion

  }
}
