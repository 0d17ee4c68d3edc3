/*
 * Turns four .NET events into subscriptions on a COM connection point found on the object given to
 * the constructor, which must implement IConnectionPointContainer. Each added handler gets its own
 * sink helper, which is advised on the connection point and holds its cookie and handler. All four
 * events share one helper list. The connection point is looked up lazily on the first add and
 * released when the last remaining helper is removed; the next add then looks it up again. Every
 * add and remove accessor locks on the instance, so they run one at a time.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
namespace ObviLin
{
  [ClassInterface(ClassInterfaceType.None)]
  [DebuggerNonUserCode]
  internal sealed partial class _IBTAudioServiceEvents_EventProvider : _IBTAudioServiceEvents_Event, IDisposable
  {
    /// <summary>
    /// Set once by the constructor and kept for the object's lifetime, so Init can look up the
    /// connection point again after it has been released.
    /// </summary>
    private IConnectionPointContainer m_ConnectionPointContainer;
    /// <summary>
    /// Holds the sink helpers for all four events together. It is null before the first Init and
    /// after the last helper is removed, and the remove accessors treat null as nothing to do.
    /// </summary>
    private System.Collections.ArrayList m_aEventSinkHelpers;
    /// <summary>
    /// Null until Init succeeds and null again after release; the add accessors use null as the
    /// signal to call Init.
    /// </summary>
    private IConnectionPoint m_ConnectionPoint;
    /// <summary>
    /// Finds the connection point for the events interface and starts an empty helper list. The
    /// fields are assigned only after FindConnectionPoint returns, so if it throws the provider
    /// stays uninitialised and the next add retries.
    /// </summary>
    private void Init()
    {
      IConnectionPoint connectionPoint = null;
      // The ID of the outgoing interface to find.
      Guid eventsGuid = typeof(_IBTAudioServiceEvents).GUID;
      this.m_ConnectionPointContainer.FindConnectionPoint(ref eventsGuid, out connectionPoint);
      this.m_ConnectionPoint = connectionPoint;
      this.m_aEventSinkHelpers = new System.Collections.ArrayList();
    }
    public event _IBTAudioServiceEvents_AudioServiceEventReceivedEventHandler AudioServiceEventReceived
    {
      add
      {
        Monitor.Enter(this);
        try
        {
          if (this.m_ConnectionPoint == null)
            this.Init();
          // One helper per subscription, even for a repeated handler: adding the same delegate
          // twice advises two sinks with two cookies, and each remove call detaches only one of
          // them.
          _IBTAudioServiceEvents_SinkHelper sinkHelper = new _IBTAudioServiceEvents_SinkHelper();
          int pdwCookie;
          // Advise runs before the helper is stored, so if it throws, nothing is added to the
          // list.
          this.m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
          sinkHelper.m_dwCookie = pdwCookie;
          sinkHelper.m_AudioServiceEventReceivedDelegate = value;
          this.m_aEventSinkHelpers.Add(sinkHelper);
        }
        finally
        {
          Monitor.Exit(this);
        }
      }
      remove
      {
        Monitor.Enter(this);
        try
        {
          if (this.m_aEventSinkHelpers == null)
            return;
          // Count is read once before the loop. The loop breaks right after a match, so the list
          // shrinking inside the loop never affects later iterations.
          int count = this.m_aEventSinkHelpers.Count;
          int index = 0;
          if (0 >= count)
            return;
          do
          {
            _IBTAudioServiceEvents_SinkHelper sinkHelper = (_IBTAudioServiceEvents_SinkHelper) this.m_aEventSinkHelpers[index];
            // Delegate equality matches the same target and method. Only the first matching helper
            // is removed per call, and a handler that is not found leaves everything unchanged.
            if (sinkHelper.m_AudioServiceEventReceivedDelegate != null && sinkHelper.m_AudioServiceEventReceivedDelegate.Equals(value))
            {
              this.m_aEventSinkHelpers.RemoveAt(index);
              this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
              // The count covers all four events, not just this one. Example: one
              // AudioServiceConnected and one AudioServiceDataReceived handler give count 2, so
              // removing one keeps the connection point; removing the other then sees count 1 and
              // releases it.
              if (count > 1)
                break;
              // Releasing the connection point and nulling both fields returns the provider to its
              // initial state, so a later add calls Init again.
              Marshal.ReleaseComObject(this.m_ConnectionPoint);
              this.m_ConnectionPoint = null;
              this.m_aEventSinkHelpers = null;
              break;
            }
            ++index;
          }
          while (index < count);
        }
        finally
        {
          Monitor.Exit(this);
        }
      }
    }

    /// <summary>
    /// Follows the AudioServiceEventReceived pattern but stores the handler in the helper's
    /// connected-delegate field. Remove compares only that field, so helpers registered for other
    /// events are skipped.
    /// </summary>
    public event _IBTAudioServiceEvents_AudioServiceConnectedEventHandler AudioServiceConnected
    {
      add
      {
        Monitor.Enter(this);
        try
        {
          if (this.m_ConnectionPoint == null)
            this.Init();
          _IBTAudioServiceEvents_SinkHelper sinkHelper = new _IBTAudioServiceEvents_SinkHelper();
          int pdwCookie;
          this.m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
          sinkHelper.m_dwCookie = pdwCookie;
          sinkHelper.m_AudioServiceConnectedDelegate = value;
          this.m_aEventSinkHelpers.Add(sinkHelper);
        }
        finally
        {
          Monitor.Exit(this);
        }
      }
      remove
      {
        Monitor.Enter(this);
        try
        {
          if (this.m_aEventSinkHelpers == null)
            return;
          int count = this.m_aEventSinkHelpers.Count;
          int index = 0;
          if (0 >= count)
            return;
          do
          {
            _IBTAudioServiceEvents_SinkHelper sinkHelper = (_IBTAudioServiceEvents_SinkHelper) this.m_aEventSinkHelpers[index];
            if (sinkHelper.m_AudioServiceConnectedDelegate != null && sinkHelper.m_AudioServiceConnectedDelegate.Equals(value))
            {
              this.m_aEventSinkHelpers.RemoveAt(index);
              this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
              if (count > 1)
                break;
              Marshal.ReleaseComObject(this.m_ConnectionPoint);
              this.m_ConnectionPoint = null;
              this.m_aEventSinkHelpers = null;
              break;
            }
            ++index;
          }
          while (index < count);
        }
        finally
        {
          Monitor.Exit(this);
        }
      }
    }

    /// <summary>
    /// Same add and remove scheme, keyed on the helper's disconnected-delegate field.
    /// </summary>
    public event _IBTAudioServiceEvents_AudioServiceDisconnectedEventHandler AudioServiceDisconnected
    {
      add
      {
        Monitor.Enter(this);
        try
        {
          if (this.m_ConnectionPoint == null)
            this.Init();
          _IBTAudioServiceEvents_SinkHelper sinkHelper = new _IBTAudioServiceEvents_SinkHelper();
          int pdwCookie;
          this.m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
          sinkHelper.m_dwCookie = pdwCookie;
          sinkHelper.m_AudioServiceDisconnectedDelegate = value;
          this.m_aEventSinkHelpers.Add(sinkHelper);
        }
        finally
        {
          Monitor.Exit(this);
        }
      }
      remove
      {
        Monitor.Enter(this);
        try
        {
          if (this.m_aEventSinkHelpers == null)
            return;
          int count = this.m_aEventSinkHelpers.Count;
          int index = 0;
          if (0 >= count)
            return;
          do
          {
            _IBTAudioServiceEvents_SinkHelper sinkHelper = (_IBTAudioServiceEvents_SinkHelper) this.m_aEventSinkHelpers[index];
            if (sinkHelper.m_AudioServiceDisconnectedDelegate != null && sinkHelper.m_AudioServiceDisconnectedDelegate.Equals(value))
            {
              this.m_aEventSinkHelpers.RemoveAt(index);
              this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
              if (count > 1)
                break;
              Marshal.ReleaseComObject(this.m_ConnectionPoint);
              this.m_ConnectionPoint = null;
              this.m_aEventSinkHelpers = null;
              break;
            }
            ++index;
          }
          while (index < count);
        }
        finally
        {
          Monitor.Exit(this);
        }
      }
    }

    /// <summary>
    /// Same add and remove scheme, keyed on the helper's data-received-delegate field.
    /// </summary>
    public event _IBTAudioServiceEvents_AudioServiceDataReceivedEventHandler AudioServiceDataReceived
    {
      add
      {
        Monitor.Enter(this);
        try
        {
          if (this.m_ConnectionPoint == null)
            this.Init();
          _IBTAudioServiceEvents_SinkHelper sinkHelper = new _IBTAudioServiceEvents_SinkHelper();
          int pdwCookie;
          this.m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
          sinkHelper.m_dwCookie = pdwCookie;
          sinkHelper.m_AudioServiceDataReceivedDelegate = value;
          this.m_aEventSinkHelpers.Add(sinkHelper);
        }
        finally
        {
          Monitor.Exit(this);
        }
      }
      remove
      {
        Monitor.Enter(this);
        try
        {
          if (this.m_aEventSinkHelpers == null)
            return;
          int count = this.m_aEventSinkHelpers.Count;
          int index = 0;
          if (0 >= count)
            return;
          do
          {
            _IBTAudioServiceEvents_SinkHelper sinkHelper = (_IBTAudioServiceEvents_SinkHelper) this.m_aEventSinkHelpers[index];
            if (sinkHelper.m_AudioServiceDataReceivedDelegate != null && sinkHelper.m_AudioServiceDataReceivedDelegate.Equals(value))
            {
              this.m_aEventSinkHelpers.RemoveAt(index);
              this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
              if (count > 1)
                break;
              Marshal.ReleaseComObject(this.m_ConnectionPoint);
              this.m_ConnectionPoint = null;
              this.m_aEventSinkHelpers = null;
              break;
            }
            ++index;
          }
          while (index < count);
        }
        finally
        {
          Monitor.Exit(this);
        }
      }
    }

    /// <summary>
    /// Only casts and stores the container; the cast throws if it does not implement
    /// IConnectionPointContainer, and nothing is advised until the first handler is added.
    /// </summary>
    public _IBTAudioServiceEvents_EventProvider(object container)
    {
      this.m_ConnectionPointContainer = (IConnectionPointContainer) container;
    }

    /// <summary>
    /// Invokes Finalize on this instance through reflection, then suppresses finalization so the
    /// runtime does not call it again later.
    /// </summary>
    public void Dispose()
    {
      typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
      GC.SuppressFinalize(this);
    }
  }
}
