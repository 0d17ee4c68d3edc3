namespace IMVCM
{
    using System;
    using System.Collections;
    using SkypeControl;

    /// <summary>
    /// Call control of the Skype client over SkypeControl's SkypeProxy, from its active call list.
    /// </summary>
    public class SkypeController
    {
        public SkypeProxy Proxy;

        public SkypeController(SkypeProxy proxy)
        {
            Proxy = proxy;
        }

        private static bool IsIncoming(Call call)
        {
            return call.Type == SkypeCallType.ctypIncomingP2P || call.Type == SkypeCallType.ctypIncomingPSTN;
        }

        private static bool IsPlacing(Call call)
        {
            return !IsIncoming(call) && (call.Status == SkypeCallProgress.prgUnplaced || call.Status == SkypeCallProgress.prgRouting
                || call.Status == SkypeCallProgress.prgEarlyMedia || call.Status == SkypeCallProgress.prgRinging);
        }

        private Call[] Calls()
        {
            CallCollection list = Proxy.GetActiveCallList();
            Call[] calls = new Call[list.Count];
            ((ICollection)list).CopyTo(calls, 0);
            return calls;
        }

        /// <summary>
        /// The flags active (a call in progress), outgoing (a call being placed) and incoming (a
        /// call ringing in), in this order.
        /// </summary>
        public object GetCurrentCallStatus()
        {
            bool active = false, outgoing = false, incoming = false;
            foreach (Call call in Calls())
            {
                if (call.Status == SkypeCallProgress.prgInProgress)
                    active = true;
                else if (IsIncoming(call) && call.Status == SkypeCallProgress.prgRinging)
                    incoming = true;
                else if (IsPlacing(call))
                    outgoing = true;
            }
            return new object[] { active, outgoing, incoming };
        }

        /// <summary>Answers the call ringing in, if there is one.</summary>
        public bool AnswerCall()
        {
            foreach (Call call in Calls())
            {
                if (IsIncoming(call) && call.Status == SkypeCallProgress.prgRinging)
                {
                    Proxy.SendCommand("ALTER CALL " + call.ID + " ANSWER");
                    Proxy.UpdateActiveCallList(call.ID, SkypeCallProgress.prgInProgress);
                    return true;
                }
            }
            return false;
        }

        /// <summary>Ends the call in progress or being placed, if there is one.</summary>
        public bool EndCall()
        {
            foreach (Call call in Calls())
            {
                if (call.Status == SkypeCallProgress.prgInProgress || IsPlacing(call))
                {
                    Proxy.SendCommand("ALTER CALL " + call.ID + " HANGUP");
                    Proxy.UpdateActiveCallList(call.ID, SkypeCallProgress.prgFinished);
                    return true;
                }
            }
            return false;
        }
    }
}
