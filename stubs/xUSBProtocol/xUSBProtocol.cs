// Stand-in for the USB bridge's interface library: it drives no device. The file named by the
// environment variable XUSB_BRIDGE stands for the bridge: one is attached while that file
// exists, and every call that would reach the bridge appends a line to it.
using System;
using System.IO;

namespace xUSBProtocol
{
	public class xUSBProtocol
	{
		private string loadedVersion = "";

		// The bridge's file, or null when none is attached; a detached bridge loses its firmware.
		private string Bridge()
		{
			string path = Environment.GetEnvironmentVariable("XUSB_BRIDGE");
			if (!string.IsNullOrEmpty(path) && File.Exists(path))
				return path;
			loadedVersion = "";
			return null;
		}

		private bool Send(string line)
		{
			string path = Bridge();
			if (path != null)
				File.AppendAllText(path, line + Environment.NewLine);
			return path != null;
		}

		public void ReInitialize(byte[] firmware, string firmwareVersion)
		{
			if (Send("firmware " + firmwareVersion + " loaded, " + firmware.Length + " bytes"))
				loadedVersion = firmwareVersion;
		}

		public void version(ref string versionNumber)
		{
			versionNumber = Bridge() == null ? "" : loadedVersion;
		}

		public void PT_HighLow(bool high)
		{
			Send(high ? "line high" : "line low");
		}

		public void SendPulseTrain(byte nPulses, ushort start, ushort pulseP1, ushort pulseP2, ushort stop, byte startPol, byte pulsePol, byte stopPol)
		{
			Send(string.Format("SendPulseTrain nPulses={0} start={1} us pulseP1={2} us pulseP2={3} us stop={4} us startPol={5} pulsePol={6} stopPol={7}",
				nPulses, start, pulseP1, pulseP2, stop, startPol, pulsePol, stopPol));
		}

		public void dimming_SendPulses(byte nPulses, ushort start, ushort pulseP1, ushort pulseP2, ushort stop)
		{
			Send(string.Format("dimming_SendPulses nPulses={0} start={1} us pulseP1={2} us pulseP2={3} us stop={4} us",
				nPulses, start, pulseP1, pulseP2, stop));
		}
	}
}
