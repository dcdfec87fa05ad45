// DatabaseConnection.cs
//
// A database connection dialogue box.

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.Odbc;

namespace ToDo
{
///////////////////////////////////////////////////////////////////////////////
// DatabaseConnection
/// <summary>
/// A database connection dialogue box.
/// </summary>
public class DatabaseConnection : Form
{
	// Controls
	//
	private System.Windows.Forms.TextBox textBoxServer;
	/// <summary>
	/// Each property below reads or writes one of these controls directly, so values are returned
	/// exactly as typed, including the designer's placeholder text if the user never edits a box.
	/// </summary>
	private System.Windows.Forms.TextBox textBoxUser;
	/// <summary>
	/// InitializeComponent sets PasswordChar to '*', so only the display is masked; Password and
	/// Connection still return the plain text.
	/// </summary>
	private System.Windows.Forms.TextBox textBoxPassword;
	private System.Windows.Forms.TextBox textBoxDatabase;
	private System.Windows.Forms.ComboBox comboBoxDriver;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.Label label5;
	private System.Windows.Forms.Button buttonOK;
	private System.Windows.Forms.Button buttonCancel;
	/// <summary>
	/// This box feeds both EnableCompression and the OPTION value built in Connection.
	/// </summary>
	private System.Windows.Forms.CheckBox checkBoxCompression;
	/// <summary>
	/// The port is kept as free text with no numeric check, and Connection copies it as typed.
	/// </summary>
	private System.Windows.Forms.TextBox textBoxPort;
	private System.Windows.Forms.Label label6;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;

	// Class implementation
	//
	/// <summary>
	/// Create our dialogue
	/// </summary>
	public DatabaseConnection()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		// disposing is true when called through Dispose() and false from the finalizer, when
		// managed members must not be touched.
		if( disposing )
		{
			// InitializeComponent never assigns components, so it stays null unless other code
			// sets it.
			if(components != null)
			{
				components.Dispose();
			}
		}
		// The base Form disposes the controls added to Controls in InitializeComponent.
		base.Dispose( disposing );
	}

	/// <summary>
	/// Get/Set server name or address
	/// </summary>
	public string Server
	{
		get
		{
			return textBoxServer.Text;
		}
		set
		{
			textBoxServer.Text = value;
		}
	}

	/// <summary>
	/// Get/Set port number
	/// </summary>
	public string Port
	{
		get
		{
			return textBoxPort.Text;
		}
		set
		{
			textBoxPort.Text = value;
		}
	}

	/// <summary>
	/// Get/Set database name
	/// </summary>
	public string Database
	{
		get
		{
			return textBoxDatabase.Text;
		}
		set
		{
			textBoxDatabase.Text = value;
		}
	}

	/// <summary>
	/// Get/Set user
	/// </summary>
	public string User
	{
		get
		{
			return textBoxUser.Text;
		}
		set
		{
			textBoxUser.Text = value;
		}
	}

	/// <summary>
	/// Get/Set password
	/// </summary>
	public string Password
	{
		get
		{
			return textBoxPassword.Text;
		}
		set
		{
			textBoxPassword.Text = value;
		}
	}

	/// <summary>
	/// Get/Set compression option
	/// </summary>
	public bool EnableCompression
	{
		get
		{
			return checkBoxCompression.Checked;
		}
		set
		{
			checkBoxCompression.Checked = value;
		}
	}

	/// <summary>
	/// Get connection string
	/// </summary>
	public string Connection
	{
		get
		{
			// The placeholders run in the order driver, server, port, database, user, password,
			// option.
			string s = "DRIVER={0};SERVER={1};PORT={2};DATABASE={3};USER={4};PASSWORD={5};OPTION={6};";
			
			return String.Format( s, "{MySQL ODBC 3.51 Driver}", textBoxServer.Text, 
				                     textBoxPort.Text, textBoxDatabase.Text,
									 textBoxUser.Text, textBoxPassword.Text, 
									 checkBoxCompression.Checked ? 2048 : 0 );
		}
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DatabaseConnection));
		this.textBoxServer = new System.Windows.Forms.TextBox();
		this.textBoxUser = new System.Windows.Forms.TextBox();
		this.textBoxPassword = new System.Windows.Forms.TextBox();
		this.textBoxDatabase = new System.Windows.Forms.TextBox();
		this.comboBoxDriver = new System.Windows.Forms.ComboBox();
		this.label1 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.label3 = new System.Windows.Forms.Label();
		this.label4 = new System.Windows.Forms.Label();
		this.label5 = new System.Windows.Forms.Label();
		this.buttonOK = new System.Windows.Forms.Button();
		this.buttonCancel = new System.Windows.Forms.Button();
		this.checkBoxCompression = new System.Windows.Forms.CheckBox();
		this.textBoxPort = new System.Windows.Forms.TextBox();
		this.label6 = new System.Windows.Forms.Label();
		this.SuspendLayout();
		// 
		// textBoxServer
		// 
		this.textBoxServer.Location = new System.Drawing.Point(168, 40);
		this.textBoxServer.Name = "textBoxServer";
		this.textBoxServer.Size = new System.Drawing.Size(120, 20);
		this.textBoxServer.TabIndex = 0;
		this.textBoxServer.Text = "Server";
		// 
		// textBoxUser
		// 
		this.textBoxUser.Location = new System.Drawing.Point(168, 88);
		this.textBoxUser.Name = "textBoxUser";
		this.textBoxUser.Size = new System.Drawing.Size(120, 20);
		this.textBoxUser.TabIndex = 1;
		this.textBoxUser.Text = "User";
		// 
		// textBoxPassword
		// 
		this.textBoxPassword.Location = new System.Drawing.Point(168, 112);
		this.textBoxPassword.Name = "textBoxPassword";
		this.textBoxPassword.PasswordChar = '*';
		this.textBoxPassword.Size = new System.Drawing.Size(120, 20);
		this.textBoxPassword.TabIndex = 2;
		this.textBoxPassword.Text = "Password";
		// 
		// textBoxDatabase
		// 
		this.textBoxDatabase.Location = new System.Drawing.Point(168, 64);
		this.textBoxDatabase.Name = "textBoxDatabase";
		this.textBoxDatabase.Size = new System.Drawing.Size(120, 20);
		this.textBoxDatabase.TabIndex = 3;
		this.textBoxDatabase.Text = "Database";
		// 
		// comboBoxDriver
		// 
		this.comboBoxDriver.Location = new System.Drawing.Point(168, 16);
		this.comboBoxDriver.Name = "comboBoxDriver";
		this.comboBoxDriver.Size = new System.Drawing.Size(121, 21);
		this.comboBoxDriver.TabIndex = 4;
		this.comboBoxDriver.Text = "Driver";
		// 
		// label1
		// 
		this.label1.Location = new System.Drawing.Point(16, 16);
		this.label1.Name = "label1";
		this.label1.TabIndex = 5;
		this.label1.Text = "Database Driver :";
		this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// label2
		// 
		this.label2.Location = new System.Drawing.Point(16, 40);
		this.label2.Name = "label2";
		this.label2.TabIndex = 6;
		this.label2.Text = "Server Name :";
		this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// label3
		// 
		this.label3.Location = new System.Drawing.Point(16, 64);
		this.label3.Name = "label3";
		this.label3.TabIndex = 7;
		this.label3.Text = "Database :";
		this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// label4
		// 
		this.label4.Location = new System.Drawing.Point(16, 88);
		this.label4.Name = "label4";
		this.label4.TabIndex = 8;
		this.label4.Text = "User :";
		this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// label5
		// 
		this.label5.Location = new System.Drawing.Point(16, 112);
		this.label5.Name = "label5";
		this.label5.TabIndex = 9;
		this.label5.Text = "Password :";
		this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// buttonOK
		// 
		this.buttonOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
		this.buttonOK.DialogResult = DialogResult.OK;
		this.buttonOK.Location = new System.Drawing.Point(16, 192);
		this.buttonOK.Name = "buttonOK";
		this.buttonOK.TabIndex = 10;
		this.buttonOK.Text = "OK";
		// 
		// buttonCancel
		// 
		this.buttonCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
		this.buttonCancel.DialogResult = DialogResult.Cancel;
		this.buttonCancel.Location = new System.Drawing.Point(296, 192);
		this.buttonCancel.Name = "buttonCancel";
		this.buttonCancel.TabIndex = 11;
		this.buttonCancel.Text = "Cancel";
		// 
		// checkBoxCompression
		// 
		this.checkBoxCompression.Location = new System.Drawing.Point(16, 144);
		this.checkBoxCompression.Name = "checkBoxCompression";
		this.checkBoxCompression.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
		this.checkBoxCompression.Size = new System.Drawing.Size(168, 24);
		this.checkBoxCompression.TabIndex = 12;
		this.checkBoxCompression.Text = "Enable Compression";
		this.checkBoxCompression.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// textBoxPort
		// 
		this.textBoxPort.Location = new System.Drawing.Point(312, 40);
		this.textBoxPort.Name = "textBoxPort";
		this.textBoxPort.Size = new System.Drawing.Size(56, 20);
		this.textBoxPort.TabIndex = 13;
		this.textBoxPort.Text = "Port";
		// 
		// label6
		// 
		this.label6.Location = new System.Drawing.Point(296, 40);
		this.label6.Name = "label6";
		this.label6.Size = new System.Drawing.Size(8, 23);
		this.label6.TabIndex = 14;
		this.label6.Text = ":";
		this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// DatabaseConnection
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(378, 223);
		this.Controls.Add(this.label6);
		this.Controls.Add(this.textBoxPort);
		this.Controls.Add(this.checkBoxCompression);
		this.Controls.Add(this.buttonCancel);
		this.Controls.Add(this.buttonOK);
		this.Controls.Add(this.label5);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.comboBoxDriver);
		this.Controls.Add(this.textBoxDatabase);
		this.Controls.Add(this.textBoxPassword);
		this.Controls.Add(this.textBoxUser);
		this.Controls.Add(this.textBoxServer);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "DatabaseConnection";
		this.ShowInTaskbar = false;
		this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
		this.StartPosition = FormStartPosition.CenterScreen;
		this.Text = "Create a database connection to use...";
		this.TopMost = true;
		this.ResumeLayout(false);

	}
	#endregion
}
}
