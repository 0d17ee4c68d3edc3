/*
 * Follows IMVCM's Bluetooth link through loss and recovery. The default headset connects; a lost
 * link moves audio back and then reconnects; a stack going down stays down. A card phone is told
 * to enable or disable as its link comes and goes, and the events are written to a log when
 * logging is on.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using ObviLin;
using Xunit;

namespace IMVCM.Tests
{
    public class HeadsetLinkTests
    {
        [Fact]
        public void TheDefaultHeadsetConnectsAndALostLinkSwitchesAudioBackAndReconnectsUntilTheStackGoesDown()
        {
            using (Processes.Values(Registry.LocalMachine, @"SOFTWARE\alririo\AlririoVoIP\AgentList", "agent", "Link Agent"))
            using (Program agent = Processes.Start("stubs/Agent", "Agent.exe", "\"Link Agent\""))
            using (ImvcmSession imvcm = new ImvcmSession("0:26:255:1:160:10,HBH-PV710,1,3\n", "HBH-PV710", "0:26:255:1:160:10"))
            {
                Assert.True(agent.WaitFor("ready"));
                Assert.True(SkypeSession.Until(() => imvcm.Link.ConnectFlag && imvcm.AudioDevice == 1));
                imvcm.UI.VoIPCallControl.AudioSwitch(1, "BTAUDIO", "HBH-PV710");

                // After the loss, audio returns to built-in and the switch is undone, and then the
                // link comes back without any further step from the test.
                Headset.Act("lost");
                Assert.True(SkypeSession.Until(() => imvcm.AudioDevice == 0));
                Assert.True(agent.WaitFor("dwData=2 text=BTAUDIO"));
                Assert.False(imvcm.UI.VoIPCallControl.IsAudioSwitch);
                Assert.True(SkypeSession.Until(() => imvcm.AudioDevice == 1 && imvcm.Link.ConnectFlag));

                Headset.Act("down");
                Assert.True(SkypeSession.Until(() => imvcm.AudioDevice == 0 && !imvcm.Link.ConnectFlag));
                // Unlike after a loss, the link must stay down through this pause once the stack
                // has gone down.
                Thread.Sleep(4000);
                Assert.False(imvcm.Link.ConnectFlag);
            }
        }

        [Fact]
        public void TheCardPhoneIsEnabledOnConnectAndDisabledOnLossWithTheLogWritten()
        {
            // Appdata points at a new temporary folder, so the log read at the end is the one this
            // test wrote.
            string appdata = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("appdata", appdata);
            using (Processes.Values(Registry.CurrentUser, @"SOFTWARE\alririo\AlririoVoIP\CPAgentList", "phone", "Card Phone"))
            using (Processes.Values(Registry.CurrentUser, ImvcmSession.Key + @"\Log", "TalroVelLog", "1"))
            using (Program phone = Processes.Start("stubs/Agent", "Agent.exe", "\"Card Phone\""))
            {
                Assert.True(phone.WaitFor("ready"));
                using (ImvcmSession imvcm = new ImvcmSession("1:2:3:4:5:6,Alririo Xpress VoIP Phone,1,2\n", "Alririo Xpress VoIP Phone", "1:2:3:4:5:6"))
                {
                    Assert.True(phone.WaitFor("dwData=16 text=enable"));
                    Assert.True(phone.WaitFor("dwData=17 text="));
                    Headset.Act("lost");
                    Assert.True(phone.WaitFor("dwData=16 text=disable"));
                }
            }
            // The log is read after the session is disposed, from the Alririo/TalroVel folder
            // under the redirected appdata.
            string log = File.ReadAllText(Path.Combine(appdata, "Alririo", "TalroVel", "AlririoVCMlog.txt"));
            Assert.Contains("receive 0x200 event code", log);
            Assert.Contains("receive 0x8000 event code", log);
            Directory.Delete(appdata, true);
        }
    }
}
