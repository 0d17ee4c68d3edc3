// Part of the ObviLin stand-in: the connection point through which the interop's event providers
// advise their sink helpers, and through which the stand-in's classes raise their events.
namespace ObviLin
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;
    using System.Runtime.InteropServices.ComTypes;

    internal class ConnectionPoint : IConnectionPoint
    {
        private readonly Dictionary<int, object> sinks = new Dictionary<int, object>();
        private readonly BlockingCollection<Action> raised = new BlockingCollection<Action>();
        private int nextCookie = 1;

        public ConnectionPoint()
        {
            new Thread(() => { foreach (Action raise in raised.GetConsumingEnumerable()) raise(); }) { IsBackground = true }.Start();
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (sinks)
            {
                pdwCookie = nextCookie++;
                sinks.Add(pdwCookie, pUnkSink);
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (sinks)
                sinks.Remove(dwCookie);
        }

        /// <summary>
        /// Calls raise with each advised sink on the connection point's own thread, as the
        /// component does: events arrive in the order they were raised, one at a time.
        /// </summary>
        public void Raise<T>(Action<T> raise)
        {
            List<object> advised;
            lock (sinks)
                advised = new List<object>(sinks.Values);
            raised.Add(() =>
            {
                foreach (object sink in advised)
                {
                    // As over COM, a sink's failure goes back to the component, which carries on.
                    try { raise((T)sink); }
                    catch (Exception e) { Console.Error.WriteLine(e); }
                }
            });
        }

        public void GetConnectionInterface(out Guid pIID) { throw new NotImplementedException(); }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { throw new NotImplementedException(); }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
    }
}
