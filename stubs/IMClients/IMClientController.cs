// Stand-in for the call controllers of the IM clients that are not on this machine and that no
// file here speaks to (MSN, EVC): it reports no call, so there is none to answer or end.
namespace IMVCM
{
    public class IMClientController
    {
        /// <summary>No call: false for every flag the callers read (EVC reads two, MSN three).</summary>
        public object GetCurrentCallStatus()
        {
            return new object[] { false, false, false };
        }

        public bool AnswerCall()
        {
            return false;
        }

        public bool EndCall()
        {
            return false;
        }
    }
}
