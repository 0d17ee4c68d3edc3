using System.Collections.Generic;
using SkypeControl;
using Xunit;

namespace IMVCM.Tests
{
    public class CallCollectionTests
    {
        [Fact]
        public void SearchFromIDGivesTheIndexOfTheFirstMatchOrMinusOne()
        {
            CallCollection calls = new CallCollection();
            // An empty collection and an absent ID both give -1; otherwise the result is the
            // call's position in insertion order.
            Assert.Equal(-1, calls.SearchFromID(5));
            calls.Add(new Call(5, SkypeCallProgress.prgRinging, SkypeCallType.ctypIncomingP2P, 0));
            calls.Add(new Call(7, SkypeCallProgress.prgInProgress, SkypeCallType.ctypOutgoingP2P, 0));
            Assert.Equal(1, calls.SearchFromID(7));
            Assert.Equal(0, calls.SearchFromID(5));
            Assert.Equal(-1, calls.SearchFromID(9));
        }
    }

    public class SkypeProxyTests
    {
        static SkypeProxy Attach(SkypeSession session)
        {
            // Because it is made on the pumping thread, the proxy's client window receives the
            // peer's messages through that thread's loop.
            SkypeProxy proxy = session.OnWindowThread(() => new SkypeProxy());
            Assert.True(proxy.Connect());
            Assert.True(SkypeSession.Until(() => proxy.ConnectionStatus == SkypeConnectionStatus.conOnline));
            return proxy;
        }

        [Fact]
        public void AttachingSetsTheAttachAndConnectionStatus()
        {
            using (SkypeSession session = new SkypeSession())
            {
                SkypeProxy proxy = session.OnWindowThread(() => new SkypeProxy());
                Assert.Equal(SkypeAPIAttachmentStatus.apiAttachUnknown, proxy.APIAttachmentStatus);
                Assert.True(proxy.Connect());
                Assert.True(SkypeSession.Until(() => proxy.ConnectionStatus == SkypeConnectionStatus.conOnline));
                Assert.Equal(SkypeAPIAttachmentStatus.apiAttachSuccess, proxy.APIAttachmentStatus);
                // Attaching makes the proxy ask the peer for its connection status.
                Assert.True(session.Peer.WaitFor("<- GET CONNSTATUS"));
            }
        }

        [Fact]
        public void CallStatusChangesRaiseTheNewProgressAndRefreshTheCallList()
        {
            using (SkypeSession session = new SkypeSession())
            {
                SkypeProxy proxy = Attach(session);
                List<string> changes = new List<string>();
                // The handler may be raised off the test thread, so the list is locked on both
                // sides.
                proxy.CallStatusChanged += (call, status) => { lock (changes) changes.Add(call.ID + " " + status); };
                // The list fetched before the ring still shows the later calls, so the proxy
                // returns its live collection rather than a copy.
                CallCollection calls = proxy.GetActiveCallList();

                session.Peer.Type("ring");
                Assert.True(SkypeSession.Until(() => { lock (changes) return changes.Contains("1 prgRinging"); }));
                Assert.True(SkypeSession.Until(() => calls.Count == 1 && calls[0].Status == SkypeCallProgress.prgRinging));
                Assert.Equal(SkypeCallType.ctypIncomingP2P, calls[0].Type);

                proxy.SendCommand("ALTER CALL 1 ANSWER");
                Assert.True(SkypeSession.Until(() => { lock (changes) return changes.Contains("1 prgInProgress"); }));
                Assert.True(SkypeSession.Until(() => calls.Count == 1 && calls[0].Status == SkypeCallProgress.prgInProgress));

                // A reply with a partial group of numbers keeps the whole groups only.
                SkypeSession.ReplyAsPeer(proxy, "Calls: 4 4 2 0 5 5");
                // Six numbers make one whole group of four plus two left over, so one call
                // remains, with ID 4 taken from the group's first number.
                Assert.True(SkypeSession.Until(() => calls.Count == 1 && calls[0].ID == 4));
            }
        }

        [Fact]
        public void UpdateActiveCallListChangesAKnownCallAndLeavesAnUnknownIdAlone()
        {
            using (SkypeSession session = new SkypeSession())
            {
                SkypeProxy proxy = Attach(session);
                session.Peer.Type("call");
                CallCollection calls = proxy.GetActiveCallList();
                Assert.True(SkypeSession.Until(() => calls.Count == 1));
                Assert.Equal(SkypeCallProgress.prgRouting, calls[0].Status);

                // An ID that is not in the list changes nothing and throws nothing.
                proxy.UpdateActiveCallList(9, SkypeCallProgress.prgFinished);
                Assert.Equal(SkypeCallProgress.prgRouting, calls[0].Status);
                // A known ID gets the new status in place.
                proxy.UpdateActiveCallList(1, SkypeCallProgress.prgInProgress);
                Assert.Equal(SkypeCallProgress.prgInProgress, proxy.GetActiveCallList()[0].Status);
            }
        }
    }
}
