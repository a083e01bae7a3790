/*
 * Holds one activity's Guid id, description and begin and end timestamps, and works out its
 * elapsed time from them on every read. Nothing is cached, so changing either timestamp changes
 * both durations.
 */
using System;

namespace CommerceFulfillment.Entity
{
  public class ActivitySummary
  {
    #region Properties
    private Guid _ActivityId;
    public Guid ActivityId
    {
      get { return _ActivityId; }
      set { _ActivityId = value; }
    }

    private string _Description;
    public string Description
    {
      get { return _Description; }
      set { _Description = value; }
    }

    private DateTime _BeginTimestamp;
    public DateTime BeginTimestamp
    {
      get { return _BeginTimestamp; }
      set { _BeginTimestamp = value; }
    }

    private DateTime _EndTimestamp;
    public DateTime EndTimestamp
    {
      get { return _EndTimestamp; }
      set { _EndTimestamp = value; }
    }

    #endregion

    #region Public Props
    /// <summary>
    /// End ticks minus begin ticks; the result is negative when the end comes before the begin.
    /// </summary>
    public TimeSpan Duration
    {
      get 
      {
        DateTime beginDate = this.BeginTimestamp;
        DateTime endDate = this.EndTimestamp;

        return new TimeSpan(endDate.Ticks - beginDate.Ticks); 
      }
    }

    /// <summary>
    /// Uses the same tick difference as Duration, expressed in seconds. For example, begin 10:00:00
    /// and end 10:01:30 give 900,000,000 ticks, which is 90.0.
    /// </summary>
    public double DurationInSeconds
    {
      get 
      {
        double duration = 0.0;
        DateTime beginDate = this.BeginTimestamp;
        DateTime endDate = this.EndTimestamp;

        TimeSpan tsDiff = new TimeSpan(endDate.Ticks - beginDate.Ticks);
        duration = tsDiff.TotalSeconds;
        return duration;
      }
    }

    #endregion

  }
}
