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
            Assert.Equal(-1, calls.SearchFromID(5));
            calls.Add(new Call(5, SkypeCallProgress.prgRinging, SkypeCallType.ctypIncomingP2P, 0));
            calls.Add(new Call(7, SkypeCallProgress.prgInProgress, SkypeCallType.ctypOutgoingP2P, 0));
            Assert.Equal(1, calls.SearchFromID(7));
            Assert.Equal(0, calls.SearchFromID(5));
            Assert.Equal(-1, calls.SearchFromID(9));
        }
    }
}
