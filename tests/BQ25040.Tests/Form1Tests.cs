/*
 * These tests drive Form1 against the stub bridge, which is a temporary file named by XUSB_BRIDGE.
 * Each test starts a form with the file present (attached) or deleted (detached). It then clicks
 * buttons or sends window messages, and checks the status text and the lines the stub appended to
 * the file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BQ25040;
using Xunit;

public class Form1Tests : IDisposable
{
	/// <summary>
	/// GetTempFileName creates an empty file, so the bridge counts as attached until Start(false)
	/// deletes it.
	/// </summary>
	readonly string bridge = Path.GetTempFileName();
	Form1 form;

	public void Dispose()
	{
		form?.Dispose();
		File.Delete(bridge);
	}

	void Start(bool attached)
	{
		if (!attached) File.Delete(bridge);
		// The stub reads this variable on every call, so it must be set before the form is built.
		Environment.SetEnvironmentVariable("XUSB_BRIDGE", bridge);
		form = new Form1();
		form.Show();
	}

	/// <summary>
	/// Runs of spaces are collapsed so the assertions don't depend on padding in the status label.
	/// </summary>
	string Status => string.Join(" ", ((StatusStrip)form.Controls["statusStrip1"]).Items[0].Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
	string[] Lines => File.ReadAllLines(bridge);
	Control Get(string name) => form.Controls[name];
	void Click(string name) => ((Button)Get(name)).PerformClick();

	[Fact]
	public void StartReportsTheBridgeAndRaisesTheLine()
	{
		Start(true);
		Assert.Equal("USB Bridge Version 21.1.0 Detected", Status);
		Assert.StartsWith("firmware 21.1.0 loaded", Lines[0]);
		Assert.Equal("line high", Lines[1]);
		form.Dispose();
		Start(false);
		Assert.Equal("No USB Bridge Detected", Status);
	}

	[Fact]
	public void EnableLowersTheLineAndDisableRaisesIt()
	{
		Start(true);
		Click("Enable_Disable");
		Assert.Equal("line low", Lines[2]);
		Assert.True(Get("buttonSendPulses").Enabled);
		Assert.Equal("Disable", Get("Enable_Disable").Text);
		Click("Enable_Disable");
		Assert.Equal("line high", Lines[3]);
		Assert.False(Get("buttonSendPulses").Enabled);
		Assert.Equal("Enable", Get("Enable_Disable").Text);
		form.Dispose();
		Start(false);
		Click("Enable_Disable");
		Assert.False(Get("buttonSendPulses").Enabled);
		Assert.Equal("Enable", Get("Enable_Disable").Text);
	}

	[Fact]
	public void SendPulsesSendsTheTrainChosenInTheLists()
	{
		Start(true);
		((ComboBox)Get("comboBoxNPulses")).SelectedIndex = 4;
		((ComboBox)Get("comboBoxPulseP1")).SelectedIndex = 9;
		((ComboBox)Get("comboBoxPulseP2")).SelectedIndex = 2;
		Click("button2"); // the dimming train must not change the lists' train
		Click("Enable_Disable");
		Click("buttonSendPulses");
		// Only the last line is checked, because earlier lines hold the startup commands, the
		// dimming train and the line lowering.
		Assert.Equal("SendPulseTrain nPulses=5 start=4 us pulseP1=100 us pulseP2=30 us stop=4 us startPol=0 pulsePol=0 stopPol=0", Lines[Lines.Length - 1]);
	}

	[Fact]
	public void DeviceChangeBurstRedetectsTheBridgeOnce()
	{
		Start(false);
		// The file appears only after the form has started detached, so any detection must come
		// from the messages below.
		File.WriteAllText(bridge, "");
		MethodInfo wndProc = typeof(Form).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
		for (int i = 0; i < 3; i++)
			wndProc.Invoke(form, new object[] { Message.Create(form.Handle, 537, IntPtr.Zero, IntPtr.Zero) });
		DateTime until = DateTime.Now.AddSeconds(3);
		while (DateTime.Now < until) Application.DoEvents();
		Assert.Equal("USB Bridge Version 21.1.0 Detected", Status);
		Assert.Single(Lines, l => l.StartsWith("firmware 21.1.0 loaded"));
	}

	[Fact]
	public void TheButtonsBelowTheClientAreaSendTheirFixedCommands()
	{
		Start(true);
		Click("button1");
		Assert.Equal("SendPulseTrain nPulses=5 start=60000 us pulseP1=60000 us pulseP2=60000 us stop=60000 us startPol=0 pulsePol=0 stopPol=0", Lines[2]);
		Click("buttonBringLow");
		Assert.Equal("line low", Lines[3]);
		Click("buttonBringHigh");
		Assert.Equal("line high", Lines[4]);
		Click("button2");
		Assert.Equal("dimming_SendPulses nPulses=10 start=1 us pulseP1=10 us pulseP2=10 us stop=1 us", Lines[5]);
	}
}
