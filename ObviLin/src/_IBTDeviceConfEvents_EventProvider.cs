/*
 * Exposes four device and stack events by advising sink helpers on a COM connection point taken
 * from the constructor's IConnectionPointContainer. Every subscription creates a separate helper
 * holding its cookie and handler. The helpers for all events sit in one shared list. The
 * connection point is found on the first add and released once the only remaining helper is
 * removed; a later add finds it again. All accessors lock on the instance, so adds and removes
 * never overlap.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;
using System.Reflection;
namespace ObviLin
{
  [DebuggerNonUserCode]
  [ClassInterface(ClassInterfaceType.None)]
  internal sealed partial class _IBTDeviceConfEvents_EventProvider : _IBTDeviceConfEvents_Event, IDisposable
  {
    /// <summary>
    /// Stored by the constructor and never cleared, which lets Init run again after the connection
    /// point has been released.
    /// </summary>
    private IConnectionPointContainer m_ConnectionPointContainer;
    /// <summary>
    /// A single list for helpers of every event kind; null both before initialisation and after the
    /// final removal, and the remove accessors return early on null.
    /// </summary>
    private System.Collections.ArrayList m_aEventSinkHelpers;
    /// <summary>
    /// Doubles as the initialised flag: add calls Init whenever this is null.
    /// </summary>
    private IConnectionPoint m_ConnectionPoint;
    /// <summary>
    /// Looks up the connection point and creates a new, empty helper list. Neither field changes if
    /// FindConnectionPoint throws, so the next add tries again from scratch.
    /// </summary>
    private void Init()
    {
      IConnectionPoint connectionPoint = null;
      // The ID of the outgoing interface to find.
      Guid eventsGuid = typeof(_IBTDeviceConfEvents).GUID;
      this.m_ConnectionPointContainer.FindConnectionPoint(ref eventsGuid, out connectionPoint);
      this.m_ConnectionPoint = connectionPoint;
      this.m_aEventSinkHelpers = new System.Collections.ArrayList();
    }
    public event _IBTDeviceConfEvents_BTDeviceResponseEventHandler BTDeviceResponse
    {
      add
      {
        Monitor.Enter(this);
        try
        {
          if (this.m_ConnectionPoint == null)
            this.Init();
          // A new helper is made for every add. Subscribing the same delegate twice yields two
          // cookies and needs two removes to detach both.
          _IBTDeviceConfEvents_SinkHelper sinkHelper = new _IBTDeviceConfEvents_SinkHelper();
          int pdwCookie;
          // The helper joins the list only after Advise succeeds and its cookie is stored; an
          // exception from Advise leaves the list as it was.
          this.m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
          sinkHelper.m_dwCookie = pdwCookie;
          sinkHelper.m_BTDeviceResponseDelegate = value;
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
          // The count is captured once; because the loop exits right after a removal, the changed
          // list length is never read.
          int count = this.m_aEventSinkHelpers.Count;
          int index = 0;
          if (0 >= count)
            return;
          do
          {
            _IBTDeviceConfEvents_SinkHelper sinkHelper = (_IBTDeviceConfEvents_SinkHelper) this.m_aEventSinkHelpers[index];
            // Matches by delegate equality, meaning the same method on the same target. The first
            // match ends the search, and no match changes nothing.
            if (sinkHelper.m_BTDeviceResponseDelegate != null && sinkHelper.m_BTDeviceResponseDelegate.Equals(value))
            {
              this.m_aEventSinkHelpers.RemoveAt(index);
              this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
              // The count spans every event kind. Example: one BTDeviceResponse and one
              // BTStackStatusChange handler give count 2, so removing the first keeps the
              // connection point; removing the second then sees count 1 and releases it.
              if (count > 1)
                break;
              // Once the last helper is gone, the connection point is released and both fields are
              // reset, so the next add starts over with Init.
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
    /// Repeats the BTDeviceResponse scheme with the helper's inquiry-complete field. Remove
    /// inspects only that field, so helpers registered for other events are never matched.
    /// </summary>
    public event _IBTDeviceConfEvents_BTDeviceInquiryCompleteEventHandler BTDeviceInquiryComplete
    {
      add
      {
        Monitor.Enter(this);
        try
        {
          if (this.m_ConnectionPoint == null)
            this.Init();
          _IBTDeviceConfEvents_SinkHelper sinkHelper = new _IBTDeviceConfEvents_SinkHelper();
          int pdwCookie;
          this.m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
          sinkHelper.m_dwCookie = pdwCookie;
          sinkHelper.m_BTDeviceInquiryCompleteDelegate = value;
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
            _IBTDeviceConfEvents_SinkHelper sinkHelper = (_IBTDeviceConfEvents_SinkHelper) this.m_aEventSinkHelpers[index];
            if (sinkHelper.m_BTDeviceInquiryCompleteDelegate != null && sinkHelper.m_BTDeviceInquiryCompleteDelegate.Equals(value))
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
    /// Repeats the same scheme with the helper's service-discovery-complete field.
    /// </summary>
    public event _IBTDeviceConfEvents_BTDeviceServiceDiscoveryCompleteEventHandler BTDeviceServiceDiscoveryComplete
    {
      add
      {
        Monitor.Enter(this);
        try
        {
          if (this.m_ConnectionPoint == null)
            this.Init();
          _IBTDeviceConfEvents_SinkHelper sinkHelper = new _IBTDeviceConfEvents_SinkHelper();
          int pdwCookie;
          this.m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
          sinkHelper.m_dwCookie = pdwCookie;
          sinkHelper.m_BTDeviceServiceDiscoveryCompleteDelegate = value;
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
            _IBTDeviceConfEvents_SinkHelper sinkHelper = (_IBTDeviceConfEvents_SinkHelper) this.m_aEventSinkHelpers[index];
            if (sinkHelper.m_BTDeviceServiceDiscoveryCompleteDelegate != null && sinkHelper.m_BTDeviceServiceDiscoveryCompleteDelegate.Equals(value))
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
    /// Repeats the same scheme with the helper's stack-status-change field.
    /// </summary>
    public event _IBTDeviceConfEvents_BTStackStatusChangeEventHandler BTStackStatusChange
    {
      add
      {
        Monitor.Enter(this);
        try
        {
          if (this.m_ConnectionPoint == null)
            this.Init();
          _IBTDeviceConfEvents_SinkHelper sinkHelper = new _IBTDeviceConfEvents_SinkHelper();
          int pdwCookie;
          this.m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
          sinkHelper.m_dwCookie = pdwCookie;
          sinkHelper.m_BTStackStatusChangeDelegate = value;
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
            _IBTDeviceConfEvents_SinkHelper sinkHelper = (_IBTDeviceConfEvents_SinkHelper) this.m_aEventSinkHelpers[index];
            if (sinkHelper.m_BTStackStatusChangeDelegate != null && sinkHelper.m_BTStackStatusChangeDelegate.Equals(value))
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
    /// Stores the container after the cast, which throws if the argument does not implement
    /// IConnectionPointContainer. No COM call is made until a handler is added.
    /// </summary>
    public _IBTDeviceConfEvents_EventProvider(object container)
    {
      this.m_ConnectionPointContainer = (IConnectionPointContainer) container;
    }

    /// <summary>
    /// Runs Finalize on this instance via reflection, then suppresses finalization so the runtime
    /// will not invoke it a second time.
    /// </summary>
    public void Dispose()
    {
      typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
      GC.SuppressFinalize(this);
    }
  }
}
