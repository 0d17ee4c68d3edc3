using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace IMVCM.Tests
{
    public class EnableADRTests
    {
        [Fact]
        public void OnSendsThreeAndOffFourToTheAgentsAndOtherArgumentsNothing()
        {
            using (Processes.Values(Registry.LocalMachine, @"SOFTWARE\alririo\AlririoVoIP\AgentList", "agent", "ADR Test Agent"))
            using (Program agent = Processes.Start("stubs/Agent", "Agent.exe", "\"ADR Test Agent\""))
            {
                Assert.True(agent.WaitFor("ready"));
                using (Program on = Processes.Start("EnableADR", "EnableADR.exe", "on"))
                {
                    Assert.True(on.Exit());
                    Assert.True(on.WaitFor("On"));
                }
                Assert.True(agent.WaitFor("dwData=3"));
                // Upper-case OFF is accepted, just as lower-case on was.
                using (Program off = Processes.Start("EnableADR", "EnableADR.exe", "OFF"))
                {
                    Assert.True(off.Exit());
                    Assert.True(off.WaitFor("Off"));
                }
                Assert.True(agent.WaitFor("dwData=4"));
                using (Program other = Processes.Start("EnableADR", "EnableADR.exe", "foo"))
                {
                    Assert.True(other.Exit());
                    // With no line to wait for, a fixed pause gives late output time to arrive
                    // before the empty check.
                    Thread.Sleep(1000);
                    Assert.Empty(other.Lines);
                }
                // Only the on and off runs reached the agent, which shows that foo sent nothing.
                Assert.Equal(2, agent.Lines.Count(l => l.StartsWith("WM_COPYDATA")));
            }
        }
    }
}
