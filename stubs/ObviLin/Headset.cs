// Part of the ObviLin stand-in: lines typed on the program's input act as the headset and the stack.
//   press   the headset's button ("AT+CKPD=200\r" arrives as audio service data)
//   lost    the link to the headset is lost (event 0x8000)
//   down    the Bluetooth stack goes down (stack status 0)
namespace ObviLin
{
    using System;

    public static class Headset
    {
        internal static void ReadInput()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                Act(line.Trim());
        }

        public static void Act(string line)
        {
            BTAudioServiceClass audio = BTAudioServiceClass.Last;
            BTDeviceConfClass device = BTDeviceConfClass.Last;
            if (line == "press" && audio != null)
                audio.Raise(sink => sink.AudioServiceDataReceived("AT+CKPD=200\r"));
            else if (line == "lost" && audio != null && BTAudioServiceClass.Connected != null)
            {
                BTAudioServiceClass.Connected = null;
                audio.Raise(sink => sink.AudioServiceEventReceived(0x8000));
            }
            else if (line == "down" && device != null)
            {
                device.stackUp = false;
                BTAudioServiceClass.Connected = null;
                device.Raise(sink => sink.BTStackStatusChange(0));
            }
        }
    }
}
