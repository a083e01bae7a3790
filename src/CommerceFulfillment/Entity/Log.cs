/*
 * Flat record of one log entry. It holds where the entry ran (machine, process, app domain,
 * thread), what ran (class, base class, method), and the message with its event id, priority,
 * severity and title. ActivityId and MethodTraceId are Guids of the same kind as the keys on
 * ActivitySummary and MethodSummary, and MethodSummary holds its enter and exit entries as
 * instances of this type. Every property is a bare get/set over its field, with no validation.
 */
using System;

namespace CommerceFulfillment.Entity
{
  public class Log
  {
    #region Private Vars
    /// <summary>
    /// A long, unlike the int ids on Brand and ServiceEndpoint.
    /// </summary>
    private long _Id;
    private Guid _ActivityId;
    private string _AppDomainName;
    private string _BaseClassName;
    private string _ClassName;
    private string _ContextData;
    private string _MachineName;
    private string _Message;
    private string _MethodName;
    private Guid _MethodTraceId;
    /// <summary>
    /// Process and thread ids are held as text, so nothing here restricts them to numbers.
    /// </summary>
    private string _ProcessId;
    private string _ProcessName;
    private string _ThreadId;
    private string _ThreadName;
    /// <summary>
    /// If never set, this stays DateTime.MinValue.
    /// </summary>
    private DateTime _Timestamp;
    /// <summary>
    /// Event id and priority default to 0 when unset, and any int is accepted.
    /// </summary>
    private int _EventId;
    private int _Priority;
    /// <summary>
    /// Free text; no fixed set of severities is enforced here.
    /// </summary>
    private string _Severity;
    private string _Title;
    #endregion

    #region Public Props
    public long Id
    {
      get { return _Id; }
      set { this._Id = value; }
    }

    public Guid ActivityId
    {
      get { return _ActivityId; }
      set { this._ActivityId = value; }
    }

    public string AppDomainName
    {
      get { return _AppDomainName; }
      set { this._AppDomainName = value; }
    }

    public string BaseClassName
    {
      get { return _BaseClassName; }
      set { this._BaseClassName = value; }
    }

    public string ClassName
    {
      get { return _ClassName; }
      set { this._ClassName = value; }
    }

    public string ContextData
    {
      get { return _ContextData; }
      set { this._ContextData = value; }
    }

    public string MachineName
    {
      get { return _MachineName; }
      set { this._MachineName = value; }
    }

    public string Message
    {
      get { return _Message; }
      set { this._Message = value; }
    }

    public string MethodName
    {
      get { return _MethodName; }
      set { this._MethodName = value; }
    }

    public Guid MethodTraceId
    {
      get { return _MethodTraceId; }
      set { this._MethodTraceId = value; }
    }

    public string ProcessId
    {
      get { return _ProcessId; }
      set { this._ProcessId = value; }
    }

    public string ProcessName
    {
      get { return _ProcessName; }
      set { this._ProcessName = value; }
    }

    public string ThreadId
    {
      get { return _ThreadId; }
      set { this._ThreadId = value; }
    }

    public string ThreadName
    {
      get { return _ThreadName; }
      set { this._ThreadName = value; }
    }

    public DateTime Timestamp
    {
      get { return _Timestamp; }
      set { this._Timestamp = value; }
    }

    public int EventId
    {
      get { return _EventId; }
      set { this._EventId = value; }
    }

    public int Priority
    {
      get { return _Priority; }
      set { this._Priority = value; }
    }

    public string Severity
    {
      get { return _Severity; }
      set { this._Severity = value; }
    }

    public string Title
    {
      get { return _Title; }
      set { this._Title = value; }
    }
    #endregion
  }
}
