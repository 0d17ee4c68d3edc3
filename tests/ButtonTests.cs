using Microsoft.Win32;
using ObviLin;
using Xunit;

namespace IMVCM.Tests
{
    public class ButtonTests
    {
        [Fact]
        public void HeadsetPressesAnswerARingingCallThenEndItMovingTheAudioToTheHeadsetAndBack()
        {
            using (Processes.Values(Registry.LocalMachine, @"SOFTWARE\alririo\AlririoVoIP\AgentList", "agent", "Press Agent"))
            using (Program agent = Processes.Start("stubs/Agent", "Agent.exe", "\"Press Agent\""))
            using (ImvcmSession imvcm = new ImvcmSession("0:26:255:1:160:10,HBH-PV710,1,3\n", "HBH-PV710", "0:26:255:1:160:10"))
            {
                Assert.True(agent.WaitFor("ready"));
                Assert.True(SkypeSession.Until(() => imvcm.Link.AudioServiceStartFlag));
                imvcm.Session.Peer.Type("ring");
                Assert.True(imvcm.WaitForIMStatus(2));

                // The first press while the call is ringing answers it: the peer reports the
                // changed call, the agent gets dwData=1 for BTAUDIO and the IM status reaches 3.
                Headset.Act("press");
                Assert.True(imvcm.Session.Peer.WaitFor("-> CallStatusChanged: 1 4 2 0 5"));
                Assert.True(agent.WaitFor("dwData=1 text=BTAUDIO"));
                Assert.True(imvcm.WaitForIMStatus(3));

                // A second press during the call ends it, sends dwData=2 and brings the status
                // back to 1.
                Headset.Act("press");
                Assert.True(imvcm.Session.Peer.WaitFor("-> CallStatusChanged: 1 5 2 0 7"));
                Assert.True(agent.WaitFor("dwData=2 text=BTAUDIO"));
                Assert.True(imvcm.WaitForIMStatus(1));
            }
        }

        [Fact]
        public void WithNoCallTheCardPhonesOkMovesTheAudioToTheHeadsetAndCancelMovesItBack()
        {
            using (Processes.Values(Registry.LocalMachine, @"SOFTWARE\alririo\AlririoVoIP\AgentList", "agent", "Audio Agent"))
            using (Processes.Values(Registry.CurrentUser, @"SOFTWARE\alririo\AlririoVoIP\CPAgentList", "phone", "Button Phone"))
            using (Program agent = Processes.Start("stubs/Agent", "Agent.exe", "\"Audio Agent\""))
            using (Program phone = Processes.Start("stubs/Agent", "Agent.exe", "\"Button Phone\""))
            {
                Assert.True(agent.WaitFor("ready") && phone.WaitFor("ready"));
                // The session starts only after both agents have printed ready, and the phone's
                // enable message is awaited before any button is typed.
                using (ImvcmSession imvcm = new ImvcmSession("1:2:3:4:5:6,Alririo Xpress VoIP Phone,1,2\n", "Alririo Xpress VoIP Phone", "1:2:3:4:5:6"))
                {
                    Assert.True(phone.WaitFor("text=enable"));
                    Assert.True(imvcm.WaitForIMStatus(1));
                    phone.Type("ok_button");
                    Assert.True(agent.WaitFor("dwData=1 text=BTAUDIO"));
                    Assert.True(SkypeSession.Until(() => imvcm.UI.VoIPCallControl.IsAudioSwitch));
                    phone.Type("cancel_button");
                    Assert.True(agent.WaitFor("dwData=2 text=BTAUDIO"));
                    // There is no wait here, because the flag is expected to be cleared by the
                    // time the agent has printed dwData=2.
                    Assert.False(imvcm.UI.VoIPCallControl.IsAudioSwitch);
                }
            }
        }
    }
}
