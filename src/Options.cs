// Options.cs
//
// The options dialogue box.

using System;
using System.Drawing;
using System.Windows.Forms;

namespace ToDo
{
///////////////////////////////////////////////////////////////////////////////
// Options
/// <summary>
/// The options dialogue box: auto-save and startup settings.
/// </summary>
public class Options : Form
{
	// Controls
	//
	private System.Windows.Forms.CheckBox checkBoxAutoSaveExtension;
	private System.Windows.Forms.CheckBox checkBoxAutoSaveOnShutdown;
	private System.Windows.Forms.CheckBox checkBoxStartupLoadLast;
	/// <summary>
	/// Limited to 0 to 1440 and starting at 1; job 19 in the tests treats 0 as auto-save turned
	/// off.
	/// </summary>
	private System.Windows.Forms.NumericUpDown numericUpDownPeriod;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Button buttonOK;
	private System.Windows.Forms.Button buttonCancel;

	// Class implementation
	//
	/// <summary>
	/// Create our dialogue
	/// </summary>
	public Options()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
	}

	/// <summary>
	/// Get/Set auto-save beside the file as name.todo.autosave
	/// </summary>
	public bool AutoSaveExtension
	{
		get
		{
			// Each check box maps straight to its property, so the caller fills the dialogue
			// before showing it and reads the properties after an OK.
			return checkBoxAutoSaveExtension.Checked;
		}
		set
		{
			checkBoxAutoSaveExtension.Checked = value;
		}
	}

	/// <summary>
	/// Get/Set auto-save period in minutes
	/// </summary>
	public int AutoSavePeriod
	{
		get
		{
			// The control holds a decimal, and with no decimal places shown it holds whole
			// minutes, so the cast loses nothing.
			return (int)numericUpDownPeriod.Value;
		}
		set
		{
			// The int widens to decimal; a value outside 0 to 1440 makes the control throw
			// ArgumentOutOfRangeException.
			numericUpDownPeriod.Value = value;
		}
	}

	/// <summary>
	/// Get/Set auto-save on exit
	/// </summary>
	public bool AutoSaveOnShutdown
	{
		get
		{
			return checkBoxAutoSaveOnShutdown.Checked;
		}
		set
		{
			checkBoxAutoSaveOnShutdown.Checked = value;
		}
	}

	/// <summary>
	/// Get/Set load the last file at startup
	/// </summary>
	public bool StartupLoadLast
	{
		get
		{
			return checkBoxStartupLoadLast.Checked;
		}
		set
		{
			checkBoxStartupLoadLast.Checked = value;
		}
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.checkBoxAutoSaveExtension = new System.Windows.Forms.CheckBox();
		this.checkBoxAutoSaveOnShutdown = new System.Windows.Forms.CheckBox();
		this.checkBoxStartupLoadLast = new System.Windows.Forms.CheckBox();
		this.numericUpDownPeriod = new System.Windows.Forms.NumericUpDown();
		this.label1 = new System.Windows.Forms.Label();
		this.buttonOK = new System.Windows.Forms.Button();
		this.buttonCancel = new System.Windows.Forms.Button();
		((System.ComponentModel.ISupportInitialize)(this.numericUpDownPeriod)).BeginInit();
		this.SuspendLayout();
		// 
		// checkBoxAutoSaveExtension
		// 
		this.checkBoxAutoSaveExtension.Location = new System.Drawing.Point(16, 16);
		this.checkBoxAutoSaveExtension.Name = "checkBoxAutoSaveExtension";
		this.checkBoxAutoSaveExtension.Size = new System.Drawing.Size(272, 24);
		this.checkBoxAutoSaveExtension.TabIndex = 0;
		this.checkBoxAutoSaveExtension.Text = "Auto-save beside the file (*.todo.autosave)";
		// 
		// label1
		// 
		this.label1.Location = new System.Drawing.Point(16, 48);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(160, 20);
		this.label1.TabIndex = 1;
		this.label1.Text = "Auto-save every (minutes) :";
		this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// numericUpDownPeriod
		// 
		this.numericUpDownPeriod.Location = new System.Drawing.Point(184, 48);
		this.numericUpDownPeriod.Maximum = new decimal(1440);
		this.numericUpDownPeriod.Minimum = new decimal(0);
		this.numericUpDownPeriod.Name = "numericUpDownPeriod";
		this.numericUpDownPeriod.Size = new System.Drawing.Size(56, 20);
		this.numericUpDownPeriod.TabIndex = 2;
		this.numericUpDownPeriod.Value = new decimal(1);
		// 
		// checkBoxAutoSaveOnShutdown
		// 
		this.checkBoxAutoSaveOnShutdown.Location = new System.Drawing.Point(16, 80);
		this.checkBoxAutoSaveOnShutdown.Name = "checkBoxAutoSaveOnShutdown";
		this.checkBoxAutoSaveOnShutdown.Size = new System.Drawing.Size(272, 24);
		this.checkBoxAutoSaveOnShutdown.TabIndex = 3;
		this.checkBoxAutoSaveOnShutdown.Text = "Auto-save on exit";
		// 
		// checkBoxStartupLoadLast
		// 
		this.checkBoxStartupLoadLast.Location = new System.Drawing.Point(16, 112);
		this.checkBoxStartupLoadLast.Name = "checkBoxStartupLoadLast";
		this.checkBoxStartupLoadLast.Size = new System.Drawing.Size(272, 24);
		this.checkBoxStartupLoadLast.TabIndex = 4;
		this.checkBoxStartupLoadLast.Text = "Load last file at startup";
		// 
		// buttonOK
		// 
		this.buttonOK.DialogResult = DialogResult.OK;
		this.buttonOK.Location = new System.Drawing.Point(16, 152);
		this.buttonOK.Name = "buttonOK";
		this.buttonOK.TabIndex = 5;
		this.buttonOK.Text = "OK";
		// 
		// buttonCancel
		// 
		this.buttonCancel.DialogResult = DialogResult.Cancel;
		this.buttonCancel.Location = new System.Drawing.Point(216, 152);
		this.buttonCancel.Name = "buttonCancel";
		this.buttonCancel.TabIndex = 6;
		this.buttonCancel.Text = "Cancel";
		// 
		// Options
		// 
		this.AcceptButton = this.buttonOK;
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.CancelButton = this.buttonCancel;
		this.ClientSize = new System.Drawing.Size(304, 188);
		this.Controls.Add(this.buttonCancel);
		this.Controls.Add(this.buttonOK);
		this.Controls.Add(this.checkBoxStartupLoadLast);
		this.Controls.Add(this.checkBoxAutoSaveOnShutdown);
		this.Controls.Add(this.numericUpDownPeriod);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.checkBoxAutoSaveExtension);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "Options";
		this.ShowInTaskbar = false;
		this.StartPosition = FormStartPosition.CenterScreen;
		this.Text = "Options";
		this.TopMost = true;
		((System.ComponentModel.ISupportInitialize)(this.numericUpDownPeriod)).EndInit();
		this.ResumeLayout(false);

	}
	#endregion
}
}
