/*
 * Windows Forms front end that drives a USB bridge through xUSBProtocol: it loads the embedded
 * firmware at startup and after each device change, then shows the bridge version in the status
 * bar. Three lists set the pulse count and the on and off times. An Enable/Disable toggle switches
 * the line with PT_HighLow and gates the main Send Pulses button. WM_DEVICECHANGE bursts are
 * collapsed by a one-shot 1500 ms timer before the bridge is reinitialized and the status label is
 * refreshed.
 */
using System;
using System.Windows.Forms;
using System.Drawing ;
using xUSBProtocol;

namespace BQ25040
{
    /// <summary>
    /// Summary description for Form1.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
    /// <summary>
    /// Passed with the embedded firmware resource to ReInitialize, both in the constructor and in
    /// OnDeviceChange.
    /// </summary>
    private const string FIRMWARE_VERSION = "21.1.0";	// Version of Firmware file
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button buttonBringLow;
		private System.Windows.Forms.Button buttonBringHigh;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.ComboBox comboBoxNPulses; 
		private System.Windows.Forms.ComboBox comboBoxPulseP1; 
		private System.Windows.Forms.ComboBox comboBoxPulseP2; 
		private System.Windows.Forms.Button Enable_Disable; 
		private System.Windows.Forms.Button buttonSendPulses;
		private System.Windows.Forms.Label labelNPulses;
		private System.Windows.Forms.Label labelPulseOnTime;
		private System.Windows.Forms.Label labelPulseOffTime;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private System.Windows.Forms.Timer USBEventTimer;
 
 		private System.ComponentModel.IContainer components;

		#region variables
		/// <summary>
		/// buttonSendPulses_Click sends these fields; the combo handlers keep NPulses, PulseP1 and
		/// PulseP2 in step with the lists.
		/// </summary>
		private ushort Start;
		private ushort Stop;
		private ushort  PulseP1 ;
		private ushort  PulseP2 ;
		private byte   NPulses;
		
		private byte  StartPol ;
   		private byte  PulsePol ;
		private byte  StopPol;
         		
		/// <summary>
		/// Set only by Enable_Disable_Click when a bridge is detected, and cleared again by Disable
		/// or by UpdateVersionLabel finding no bridge.
		/// </summary>
		private	bool ICEnabled ;
		private	bool  USBBridgeDetected; 
 
		private bool _isUSBTimerActivated;  // USB Detection Timer used to prevent
											//  multiple detections because USB detection 
											//  sends many device change events

		private xUSBProtocol.xUSBProtocol MyHardwareConnector;
		#endregion
		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			MyHardwareConnector = new xUSBProtocol.xUSBProtocol();
			// Must run before UpdateVersionLabel, which queries the version through this connector
			// to decide whether a bridge is present.
			MyHardwareConnector.ReInitialize(Resource1.v21_1_0, FIRMWARE_VERSION);
			UpdateVersionLabel();

			// Starts with the line high, the same state that Disable leaves it in.
			MyHardwareConnector.PT_HighLow(true);


			// Items are " 1" to " 20", so item index i stands for i+1 pulses.
			for (int i = 1;i<=20 ;i++ )
			{
				comboBoxNPulses.Items.Add( " " + System.Convert.ToString(i)   ); 
			}
			// Index 1 is " 2"; the field is set to match what the change handler computes (1+1 =
			// 2).
			comboBoxNPulses.SelectedIndex  = 1;
			NPulses = 2;


			// Adds 250 items from 10 to 2500 us, so index i stands for (i+1)*10 us; index 24 gives
			// 250, matching PulseP1.
			for (int i = 10;i<=2500 ;i=i+10 )
			{
				comboBoxPulseP1.Items.Add( " " + System.Convert.ToString(i) + "  us"   ); 
			}
			comboBoxPulseP1.SelectedIndex  = 24;
			PulseP1 = 250;

			for (int i = 10;i<=2500 ;i=i+10 )
			{
				comboBoxPulseP2.Items.Add( " " + System.Convert.ToString(i) + "  us"   ); 
			}
			comboBoxPulseP2.SelectedIndex  = 24;
			PulseP2 =250;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.button1 = new System.Windows.Forms.Button();
			this.buttonBringLow = new System.Windows.Forms.Button();
			this.buttonBringHigh = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.comboBoxNPulses = new System.Windows.Forms.ComboBox();
			this.comboBoxPulseP1 = new System.Windows.Forms.ComboBox();
			this.comboBoxPulseP2 = new System.Windows.Forms.ComboBox();
			this.Enable_Disable = new System.Windows.Forms.Button();
			this.buttonSendPulses = new System.Windows.Forms.Button();
			this.labelNPulses = new System.Windows.Forms.Label();
			this.labelPulseOnTime = new System.Windows.Forms.Label();
			this.labelPulseOffTime = new System.Windows.Forms.Label();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.USBEventTimer = new System.Windows.Forms.Timer(this.components);
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(66, 187);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 0;
			this.button1.Text = "Send Pulses";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// buttonBringLow
			// 
			this.buttonBringLow.Location = new System.Drawing.Point(66, 216);
			this.buttonBringLow.Name = "buttonBringLow";
			this.buttonBringLow.Size = new System.Drawing.Size(75, 23);
			this.buttonBringLow.TabIndex = 1;
			this.buttonBringLow.Text = "Make Low";
			this.buttonBringLow.UseVisualStyleBackColor = true;
			this.buttonBringLow.Click += new System.EventHandler(this.buttonBringLow_Click);
			// 
			// buttonBringHigh
			// 
			this.buttonBringHigh.Location = new System.Drawing.Point(147, 216);
			this.buttonBringHigh.Name = "buttonBringHigh";
			this.buttonBringHigh.Size = new System.Drawing.Size(75, 23);
			this.buttonBringHigh.TabIndex = 2;
			this.buttonBringHigh.Text = "Make High";
			this.buttonBringHigh.UseVisualStyleBackColor = true;
			this.buttonBringHigh.Click += new System.EventHandler(this.buttonBringHigh_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(147, 187);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(198, 23);
			this.button2.TabIndex = 3;
			this.button2.Text = "Send Pulses Throgh Dimming";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// comboBoxNPulses
			// 
			this.comboBoxNPulses.FormattingEnabled = true;
			this.comboBoxNPulses.Location = new System.Drawing.Point(44, 48);
			this.comboBoxNPulses.Name = "comboBoxNPulses";
			this.comboBoxNPulses.Size = new System.Drawing.Size(121, 21);
			this.comboBoxNPulses.TabIndex = 4;
			this.comboBoxNPulses.SelectedIndexChanged += new System.EventHandler(this.comboBoxNPulses_SelectedIndexChanged);
			// 
			// comboBoxPulseP1
			// 
			this.comboBoxPulseP1.FormattingEnabled = true;
			this.comboBoxPulseP1.Location = new System.Drawing.Point(198, 48);
			this.comboBoxPulseP1.Name = "comboBoxPulseP1";
			this.comboBoxPulseP1.Size = new System.Drawing.Size(121, 21);
			this.comboBoxPulseP1.TabIndex = 5;
			this.comboBoxPulseP1.SelectedIndexChanged += new System.EventHandler(this.comboBoxPulseP1_SelectedIndexChanged);
			// 
			// comboBoxPulseP2
			// 
			this.comboBoxPulseP2.FormattingEnabled = true;
			this.comboBoxPulseP2.Location = new System.Drawing.Point(351, 48);
			this.comboBoxPulseP2.Name = "comboBoxPulseP2";
			this.comboBoxPulseP2.Size = new System.Drawing.Size(121, 21);
			this.comboBoxPulseP2.TabIndex = 6;
			this.comboBoxPulseP2.SelectedIndexChanged += new System.EventHandler(this.comboBoxPulseP2_SelectedIndexChanged);
			// 
			// Enable_Disable
			// 
			this.Enable_Disable.Location = new System.Drawing.Point(44, 95);
			this.Enable_Disable.Name = "Enable_Disable";
			this.Enable_Disable.Size = new System.Drawing.Size(121, 23);
			this.Enable_Disable.TabIndex = 7;
			this.Enable_Disable.Text = "Enable";
			this.Enable_Disable.UseVisualStyleBackColor = true;
			this.Enable_Disable.Click += new System.EventHandler(this.Enable_Disable_Click);
			// 
			// buttonSendPulses
			// 
			this.buttonSendPulses.Enabled = false;
			this.buttonSendPulses.Location = new System.Drawing.Point(198, 87);
			this.buttonSendPulses.Name = "buttonSendPulses";
			this.buttonSendPulses.Size = new System.Drawing.Size(121, 39);
			this.buttonSendPulses.TabIndex = 8;
			this.buttonSendPulses.Text = "Send Pulses";
			this.buttonSendPulses.UseVisualStyleBackColor = true;
			this.buttonSendPulses.Click += new System.EventHandler(this.buttonSendPulses_Click);
			// 
			// labelNPulses
			// 
			this.labelNPulses.AutoSize = true;
			this.labelNPulses.Location = new System.Drawing.Point(41, 32);
			this.labelNPulses.Name = "labelNPulses";
			this.labelNPulses.Size = new System.Drawing.Size(90, 13);
			this.labelNPulses.TabIndex = 9;
			this.labelNPulses.Text = "Number of Pulses";
			// 
			// labelPulseOnTime
			// 
			this.labelPulseOnTime.AutoSize = true;
			this.labelPulseOnTime.Location = new System.Drawing.Point(195, 32);
			this.labelPulseOnTime.Name = "labelPulseOnTime";
			this.labelPulseOnTime.Size = new System.Drawing.Size(76, 13);
			this.labelPulseOnTime.TabIndex = 10;
			this.labelPulseOnTime.Text = "Pulse On-Time";
			// 
			// labelPulseOffTime
			// 
			this.labelPulseOffTime.AutoSize = true;
			this.labelPulseOffTime.Location = new System.Drawing.Point(348, 32);
			this.labelPulseOffTime.Name = "labelPulseOffTime";
			this.labelPulseOffTime.Size = new System.Drawing.Size(76, 13);
			this.labelPulseOffTime.TabIndex = 11;
			this.labelPulseOffTime.Text = "Pulse Off-Time";
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
			this.statusStrip1.Location = new System.Drawing.Point(0, 165);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(520, 22);
			this.statusStrip1.SizingGrip = false;
			this.statusStrip1.Stretch = false;
			this.statusStrip1.TabIndex = 13;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 17);
			this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
			// 
			// USBEventTimer
			// 
			this.USBEventTimer.Tick += new System.EventHandler(this.USBEventTimer_Tick);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(520, 187);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.labelPulseOffTime);
			this.Controls.Add(this.labelPulseOnTime);
			this.Controls.Add(this.labelNPulses);
			this.Controls.Add(this.buttonSendPulses);
			this.Controls.Add(this.Enable_Disable);
			this.Controls.Add(this.comboBoxPulseP2);
			this.Controls.Add(this.comboBoxPulseP1);
			this.Controls.Add(this.comboBoxNPulses);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.buttonBringHigh);
			this.Controls.Add(this.buttonBringLow);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "Form1";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "CalteZa BQ25050 EVM v1.1.0.0";			
			this.Load += new System.EventHandler(this.Form1_Load);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Sends a fixed test train. The locals shadow the fields, so the list-driven settings are
		/// left unchanged.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
		   byte	NPulses = 5;
		   ushort Start = 60000; 
		   ushort  PulseP1 = 60000; 
		   ushort  PulseP2 = 60000; 
		   ushort Stop = 60000; 
		   byte   StartPol = 0; 
		   byte   PulsePol = 0; 
		   byte   StopPol = 0;
         
		   MyHardwareConnector.SendPulseTrain(NPulses, Start, PulseP1, PulseP2, Stop, StartPol, PulsePol, StopPol);
		}

		private void buttonBringLow_Click(object sender, System.EventArgs e)
		{
			MyHardwareConnector.PT_HighLow(false);	
		}

		private void buttonBringHigh_Click(object sender, System.EventArgs e)
		{
			MyHardwareConnector.PT_HighLow(true);
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			
		   // Fixed values for the dimming path; like the test train, locals leave the list-driven
		   // settings unchanged.
		   byte NPulses = 10 ;	
		   ushort Start = 1 ;
		   ushort PulseP1= 10 ;
		   ushort PulseP2 = 10 ;
		   ushort Stop = 1  ;
		   
			MyHardwareConnector.dimming_SendPulses(NPulses , Start , PulseP1 , PulseP2 , Stop); 
		
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// When the chip is off and no bridge is detected, the click does nothing. Enabling drives
		/// PT_HighLow(false) and Disable drives PT_HighLow(true), with the send button following
		/// the state.
		/// </summary>
		private void Enable_Disable_Click(object sender, System.EventArgs e)
		{
			if (!ICEnabled)
			{
				if (USBBridgeDetected)
				{
					MyHardwareConnector.PT_HighLow(false);
					

					buttonSendPulses.Enabled = true;
					Enable_Disable.Text = "Disable";
					ICEnabled = true;
				}
			}

			else
			{
				MyHardwareConnector.PT_HighLow(true);
				

				buttonSendPulses.Enabled = false;
				Enable_Disable.Text = "Enable";
				ICEnabled = false;
			}
			
		}

		private void buttonSendPulses_Click(object sender, System.EventArgs e)
		{
			

			// Start, Stop and all polarities are fixed and written into the fields; only the count
			// and the two times come from the lists.
			Start = 4 ;
			Stop = 4 ;

			StartPol = 0 ;
			PulsePol = 0;
			StopPol = 0 ;
			
			MyHardwareConnector.SendPulseTrain(NPulses, Start, PulseP1, PulseP2, Stop, StartPol, PulsePol, StopPol);
			
		}

		private void comboBoxNPulses_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 0 to 19 maps to 1 to 20 pulses.
			NPulses = System.Convert.ToByte(comboBoxNPulses.SelectedIndex + 1);
		}

		private void comboBoxPulseP1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The largest index, 249, gives (249+1)*10 = 2500, which fits in a ushort.
			PulseP1 = System.Convert.ToUInt16((comboBoxPulseP1.SelectedIndex + 1)*10) ;
			
		}

		private void comboBoxPulseP2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			PulseP2 = System.Convert.ToUInt16((comboBoxPulseP2.SelectedIndex + 1)*10) ;
		}


		private void UpdateVersionLabel()
		{
			string VersionNumber ="";
			MyHardwareConnector.version(ref VersionNumber);
			// An empty version string means no bridge answered. The chip is then no longer enabled,
			// so sending stays disabled until a later device change finds one and Enable is clicked.
			if (VersionNumber == "")
			{
				toolStripStatusLabel1.Text = "              No USB Bridge Detected";
				toolStripStatusLabel1.ForeColor = Color.Red;
				toolStripStatusLabel1.Font = new  Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold);
				USBBridgeDetected = false;
				buttonSendPulses.Enabled = false; 
				Enable_Disable.Text = "Enable";
				ICEnabled = false;
				
			}
			else // Peripherals are connected -> set text depending on Device Version Number
			{
				toolStripStatusLabel1.Text = "              USB Bridge Version  " + VersionNumber  + "  Detected";
				toolStripStatusLabel1.ForeColor = Color.Black;
				toolStripStatusLabel1.Font = new Font("Tahoma", 8.25F);
				USBBridgeDetected = true; 
			}
			
		}

		/// <summary>
		/// Reloads the firmware and refreshes the detection state; it is reached through the timer
		/// tick once a burst of device-change messages has settled.
		/// </summary>
		internal void OnDeviceChange()
		{
			MyHardwareConnector.ReInitialize (Resource1.v21_1_0, FIRMWARE_VERSION);
			UpdateVersionLabel();
		}



		private void USBEventTimer_Tick(object sender, System.EventArgs e)
		{
			// Clearing the flag and stopping the timer first lets the next device change arm a
			// fresh one-shot delay.
			_isUSBTimerActivated = false;
			USBEventTimer.Stop();
			OnDeviceChange();
		}





		protected override void WndProc(ref Message m)
		{
			int DeviceChangeMsgID = 537; // WM_DEVICECHANGE (0x219)

			try
			{
				// The first device-change message arms the 1500 ms timer; further messages that
				// arrive while it is pending are ignored.
				if (m.Msg == DeviceChangeMsgID && !_isUSBTimerActivated)
				{
					_isUSBTimerActivated = true;
					USBEventTimer.Interval = 1500;
					USBEventTimer.Start();
				}
				// Every message, including device changes, still goes to the base handler.
				base.WndProc(ref m);
			}
			catch (Exception ex)
			{
				// The exception is reported in a message box rather than leaving WndProc.
				MessageBox.Show("Exception was thrown during the WndProc Sub. " + ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
