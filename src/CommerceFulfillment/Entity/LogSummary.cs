/*
 * Groups activity summaries under an overall begin and end time. Those timestamps are set on their
 * own and are not derived from the activities.
 */
using System;
using System.Collections.ObjectModel;

namespace CommerceFulfillment.Entity
{
  public class LogSummary
  {
    #region Private Vars
    Collection<ActivitySummary> activities;
    private DateTime _BeginTimestamp;
    private DateTime _EndTimestamp;
    #endregion

    #region Public Props

    public DateTime BeginTimestamp
    {
      get { return _BeginTimestamp; }
      set { _BeginTimestamp = value; }
    }

    public DateTime EndTimestamp
    {
      get { return _EndTimestamp; }
      set { _EndTimestamp = value; }
    }

    /// <summary>
    /// Computed the same way as ActivitySummary.Duration, as end ticks minus begin ticks.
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
    /// Get-only and created on first read, so callers always receive a collection they can add to,
    /// but they cannot replace it.
    /// </summary>
    public Collection<ActivitySummary> Activities
    {

      get
      {
        if (this.activities == null)
        {
          this.activities = new Collection<ActivitySummary>();
        }
        return this.activities;
      }
    }
    #endregion

  }


}
