// FormAbout.cs
//
// The about box.

using System;
using System.Drawing;
using System.Windows.Forms;

namespace ToDo
{
///////////////////////////////////////////////////////////////////////////////
// FormAbout
/// <summary>
/// The about box: the program's name and version.
/// </summary>
public class FormAbout : Form
{
	// Controls
	//
	private System.Windows.Forms.Label labelName;
	private System.Windows.Forms.Label labelVersion;
	private System.Windows.Forms.Button buttonOK;

	// Class implementation
	//
	/// <summary>
	/// Create our dialogue
	/// </summary>
	public FormAbout()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
	}

	/// <summary>
	/// Get/Set version shown
	/// </summary>
	public string Version
	{
		get
		{
			return labelVersion.Text;
		}
		set
		{
			labelVersion.Text = value;
		}
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.labelName = new System.Windows.Forms.Label();
		this.labelVersion = new System.Windows.Forms.Label();
		this.buttonOK = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// labelName
		// 
		this.labelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold);
		this.labelName.Location = new System.Drawing.Point(16, 16);
		this.labelName.Name = "labelName";
		this.labelName.Size = new System.Drawing.Size(200, 28);
		this.labelName.TabIndex = 0;
		this.labelName.Text = "ToDo";
		this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		// 
		// labelVersion
		// 
		this.labelVersion.Location = new System.Drawing.Point(16, 48);
		this.labelVersion.Name = "labelVersion";
		this.labelVersion.Size = new System.Drawing.Size(200, 20);
		this.labelVersion.TabIndex = 1;
		this.labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		// 
		// buttonOK
		// 
		this.buttonOK.DialogResult = DialogResult.OK;
		this.buttonOK.Location = new System.Drawing.Point(78, 80);
		this.buttonOK.Name = "buttonOK";
		this.buttonOK.TabIndex = 2;
		this.buttonOK.Text = "OK";
		// 
		// FormAbout
		// 
		this.AcceptButton = this.buttonOK;
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.CancelButton = this.buttonOK;
		this.ClientSize = new System.Drawing.Size(232, 116);
		this.Controls.Add(this.buttonOK);
		this.Controls.Add(this.labelVersion);
		this.Controls.Add(this.labelName);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "FormAbout";
		this.ShowInTaskbar = false;
		this.StartPosition = FormStartPosition.CenterScreen;
		this.Text = "About ToDo";
		this.TopMost = true;
		this.ResumeLayout(false);

	}
	#endregion
}
}
