using System;
using System.Collections;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SkypeControl;
using Xunit;

namespace IMVCM.Tests
{
    public class BluetoothTests
    {
        const string Headset = "0:26:255:1:160:10";

        [Fact]
        public void TheRemoteDeviceListKeepsOnlyPairedDevicesAndNamesFallBack()
        {
            string devices = Path.GetTempFileName();
            // Each line is address,name,paired,channel: the first and third devices have paired
            // set to 1, the second has 0, and the third has an empty name.
            File.WriteAllText(devices, "1:2:3:4:5:6,Paired One,1,3\n7:8:9:10:11:12,Not Paired,0,4\n13:14:15:16:17:18,,1,5\n");
            Environment.SetEnvironmentVariable("OBVILIN_DEVICES", devices);
            using (Bluetooth link = new Bluetooth())
            {
                ArrayList paired = link.GetRemoteDeviceInfomation();
                // Only the two lines with paired set to 1 come back, in file order, and the first
                // element of each entry's object array is its address.
                Assert.Equal(new[] { "1:2:3:4:5:6", "13:14:15:16:17:18" }, paired.Cast<object[]>().Select(d => d[0].ToString()));
                Assert.Equal("Not Paired", link.GetRemoteDeviceName("7:8:9:10:11:12"));
                // Name lookup also covers unpaired devices, while an empty name field and an
                // address missing from the file both give the same placeholder.
                Assert.Equal("<No Name>", link.GetRemoteDeviceName("13:14:15:16:17:18"));
                Assert.Equal("<No Name>", link.GetRemoteDeviceName("99:99:99:99:99:99"));
            }
            File.Delete(devices);
        }

        [Fact]
        public void TheSkypeControllersFlagsFollowTheCallList()
        {
            using (SkypeSession session = new SkypeSession())
            {
                SkypeProxy proxy = session.OnWindowThread(() => new SkypeProxy());
                Assert.True(proxy.Connect());
                Assert.True(SkypeSession.Until(() => proxy.ConnectionStatus == SkypeConnectionStatus.conOnline));
                SkypeController skype = new SkypeController(proxy);
                Assert.Equal(new object[] { false, false, false }, (object[])skype.GetCurrentCallStatus());
                // A call ringing in, one being placed and one in progress.
                SkypeSession.ReplyAsPeer(proxy, "Calls: 1 4 2 0 2 1 3 0");
                // The reply holds two groups of four numbers, so the list ends up with two calls,
                // and waiting on that count shows the reply was handled before the flags are read.
                Assert.True(SkypeSession.Until(() => proxy.GetActiveCallList().Count == 2));
                Assert.Equal(new object[] { false, true, true }, (object[])skype.GetCurrentCallStatus());
                SkypeSession.ReplyAsPeer(proxy, "Calls: 3 5 3 0 4 4 3 0");
                // A new reply replaces the list, and waiting until the first call's ID is 3 shows
                // the new groups have taken effect before the flags are checked again.
                Assert.True(SkypeSession.Until(() => proxy.GetActiveCallList()[0].ID == 3));
                Assert.Equal(new object[] { true, true, false }, (object[])skype.GetCurrentCallStatus());
            }
        }

        [Fact]
        public void AutomaticCallControlAnswersThenEndsAndAudioSwitchFollowsOneAndTwo()
        {
            using (Processes.Values(Registry.LocalMachine, @"SOFTWARE\alririo\AlririoVoIP\AgentList", "agent", "Call Agent"))
            using (Program agent = Processes.Start("stubs/Agent", "Agent.exe", "\"Call Agent\""))
            using (ImvcmSession imvcm = new ImvcmSession(""))
            {
                Assert.True(agent.WaitFor("ready"));
                IMCallControl control = imvcm.UI.VoIPCallControl;
                Assert.True(imvcm.WaitForIMStatus(1));
                // The return value follows the IM status: 0 at status 1 with no call, 2 while
                // ringing and 1 once the call is in progress. The peer's log shows ANSWER after
                // the 2 and HANGUP after the 1.
                Assert.Equal(0, control.AutomaticCallControl());

                imvcm.Session.Peer.Type("ring");
                Assert.True(imvcm.WaitForIMStatus(2));
                Assert.Equal(2, control.AutomaticCallControl());
                Assert.True(imvcm.Session.Peer.WaitFor("<- ALTER CALL 1 ANSWER"));
                Assert.True(imvcm.WaitForIMStatus(3));
                Assert.Equal(1, control.AutomaticCallControl());
                Assert.True(imvcm.Session.Peer.WaitFor("<- ALTER CALL 1 HANGUP"));
                Assert.True(imvcm.WaitForIMStatus(1));

                // Action 1 moves audio to the named device, sets IsAudioSwitch and the UI's
                // current device ID, and reaches the agent as dwData=1 with the ID as text. Action
                // 2 undoes each of these and sends dwData=2.
                control.AudioSwitch(1, "BTAUDIO", "Headset");
                Assert.True(control.IsAudioSwitch);
                Assert.Equal("BTAUDIO", imvcm.UI.CurrentUsedAudioDeviceID);
                Assert.True(agent.WaitFor("dwData=1 text=BTAUDIO"));
                control.AudioSwitch(2, "BTAUDIO", "Headset");
                Assert.False(control.IsAudioSwitch);
                Assert.Equal("", imvcm.UI.CurrentUsedAudioDeviceID);
                Assert.True(agent.WaitFor("dwData=2 text=BTAUDIO"));
            }
        }
    }
}
