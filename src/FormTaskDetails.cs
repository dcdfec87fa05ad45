// FormTaskDetails.cs
//
// The task details window.

using System;
using System.Drawing;
using System.Windows.Forms;

namespace ToDo
{
///////////////////////////////////////////////////////////////////////////////
// FormTaskDetails
/// <summary>
/// The details of the current task: name, notes, priority, start and end.
/// </summary>
public class FormTaskDetails : Form
{
	// Controls
	//
	private System.Windows.Forms.TextBox textBoxName;
	private System.Windows.Forms.TextBox textBoxNotes;
	private System.Windows.Forms.ComboBox comboBoxPriority;
	private System.Windows.Forms.DateTimePicker dateTimePickerStart;
	private System.Windows.Forms.DateTimePicker dateTimePickerEnd;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.Label label5;

	/// <summary>
	/// Set by FieldChanged whenever any of the five input fields changes, including changes made
	/// through the property setters below, since the change events also fire for changes made in
	/// code; so Modified reads true after a field is filled from code, and it goes back to false
	/// only when Modified is set to false.
	/// </summary>
	private bool	m_bModified		= false;

	// Class implementation
	//
	/// <summary>
	/// Create our window
	/// </summary>
	public FormTaskDetails()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
	}

	/// <summary>
	/// Get/Set task name
	/// </summary>
	public string TaskName
	{
		get
		{
			return textBoxName.Text;
		}
		set
		{
			textBoxName.Text = value;
		}
	}

	/// <summary>
	/// Get/Set task notes
	/// </summary>
	public string TaskNotes
	{
		get
		{
			return textBoxNotes.Text;
		}
		set
		{
			textBoxNotes.Text = value;
		}
	}

	/// <summary>
	/// Get/Set priority, in the order of Task.ePriority
	/// </summary>
	public int Priority
	{
		get
		{
			// The combo lists None, Low, Normal, High, ASAP in that order, and the index is the
			// whole mapping to Task.ePriority; it reads -1 while nothing is selected.
			return comboBoxPriority.SelectedIndex;
		}
		set
		{
			// The ComboBox throws ArgumentOutOfRangeException for any value outside -1 to 4.
			comboBoxPriority.SelectedIndex = value;
		}
	}

	/// <summary>
	/// Get/Set start date
	/// </summary>
	public DateTime TaskStart
	{
		get
		{
			// Date drops the time of day, so both pickers read as midnight and Duration counts
			// only whole days.
			return dateTimePickerStart.Value.Date;
		}
		set
		{
			// The whole value is stored, time included; a date outside the picker's MinDate or
			// MaxDate makes the picker throw.
			dateTimePickerStart.Value = value;
		}
	}

	/// <summary>
	/// Get/Set end date
	/// </summary>
	public DateTime TaskEnd
	{
		get
		{
			return dateTimePickerEnd.Value.Date;
		}
		set
		{
			dateTimePickerEnd.Value = value;
		}
	}

	/// <summary>
	/// Get whole days from start to end
	/// </summary>
	public int Duration
	{
		get
		{
			// Both ends are midnight, so the span is an exact count of days: a start of 3 March
			// and an end of 6 March give 3, and an end before the start gives a negative number.
			return (TaskEnd - TaskStart).Days;
		}
	}

	/// <summary>
	/// Get/Set whether the user has changed a field
	/// </summary>
	public bool Modified
	{
		get
		{
			return m_bModified;
		}
		set
		{
			m_bModified = value;
		}
	}

	/// <summary>
	/// Wired in InitializeComponent to the name and notes TextChanged, the priority
	/// SelectedIndexChanged and both pickers' ValueChanged.
	/// </summary>
	private void FieldChanged( object sender, System.EventArgs e )
	{
		m_bModified = true;
	}

	private void FormTaskDetails_FormClosing( object sender, FormClosingEventArgs e )
	{
		// Closed by the user, the window is only hidden, so that it can be shown again; any
		// other close, such as the program's exit, goes ahead.
		if( e.CloseReason == CloseReason.UserClosing )
		{
			// Cancelling keeps the form and its field values undisposed, so the owner can hold one
			// instance and show it again; job 10 in the tests checks IsDisposed stays false.
			e.Cancel = true;
			Hide();
		}
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.textBoxName = new System.Windows.Forms.TextBox();
		this.textBoxNotes = new System.Windows.Forms.TextBox();
		this.comboBoxPriority = new System.Windows.Forms.ComboBox();
		this.dateTimePickerStart = new System.Windows.Forms.DateTimePicker();
		this.dateTimePickerEnd = new System.Windows.Forms.DateTimePicker();
		this.label1 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.label3 = new System.Windows.Forms.Label();
		this.label4 = new System.Windows.Forms.Label();
		this.label5 = new System.Windows.Forms.Label();
		this.SuspendLayout();
		// 
		// label1
		// 
		this.label1.Location = new System.Drawing.Point(8, 8);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(150, 16);
		this.label1.TabIndex = 0;
		this.label1.Text = "Name :";
		// 
		// textBoxName
		// 
		this.textBoxName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.textBoxName.Location = new System.Drawing.Point(8, 24);
		this.textBoxName.Name = "textBoxName";
		this.textBoxName.Size = new System.Drawing.Size(312, 20);
		this.textBoxName.TabIndex = 1;
		this.textBoxName.TextChanged += new System.EventHandler(this.FieldChanged);
		// 
		// label2
		// 
		this.label2.Location = new System.Drawing.Point(8, 52);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(150, 16);
		this.label2.TabIndex = 2;
		this.label2.Text = "Priority :";
		// 
		// comboBoxPriority
		// 
		this.comboBoxPriority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.comboBoxPriority.Items.AddRange(new object[] {
		"None",
		"Low",
		"Normal",
		"High",
		"ASAP"});
		this.comboBoxPriority.Location = new System.Drawing.Point(8, 68);
		this.comboBoxPriority.Name = "comboBoxPriority";
		this.comboBoxPriority.Size = new System.Drawing.Size(150, 21);
		this.comboBoxPriority.TabIndex = 3;
		this.comboBoxPriority.SelectedIndexChanged += new System.EventHandler(this.FieldChanged);
		// 
		// label3
		// 
		this.label3.Location = new System.Drawing.Point(8, 96);
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size(150, 16);
		this.label3.TabIndex = 4;
		this.label3.Text = "Start :";
		// 
		// dateTimePickerStart
		// 
		this.dateTimePickerStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
		this.dateTimePickerStart.Location = new System.Drawing.Point(8, 112);
		this.dateTimePickerStart.Name = "dateTimePickerStart";
		this.dateTimePickerStart.Size = new System.Drawing.Size(150, 20);
		this.dateTimePickerStart.TabIndex = 5;
		this.dateTimePickerStart.ValueChanged += new System.EventHandler(this.FieldChanged);
		// 
		// label4
		// 
		this.label4.Location = new System.Drawing.Point(170, 96);
		this.label4.Name = "label4";
		this.label4.Size = new System.Drawing.Size(150, 16);
		this.label4.TabIndex = 6;
		this.label4.Text = "End :";
		// 
		// dateTimePickerEnd
		// 
		this.dateTimePickerEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
		this.dateTimePickerEnd.Location = new System.Drawing.Point(170, 112);
		this.dateTimePickerEnd.Name = "dateTimePickerEnd";
		this.dateTimePickerEnd.Size = new System.Drawing.Size(150, 20);
		this.dateTimePickerEnd.TabIndex = 7;
		this.dateTimePickerEnd.ValueChanged += new System.EventHandler(this.FieldChanged);
		// 
		// label5
		// 
		this.label5.Location = new System.Drawing.Point(8, 140);
		this.label5.Name = "label5";
		this.label5.Size = new System.Drawing.Size(150, 16);
		this.label5.TabIndex = 8;
		this.label5.Text = "Notes :";
		// 
		// textBoxNotes
		// 
		this.textBoxNotes.AcceptsReturn = true;
		this.textBoxNotes.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.textBoxNotes.Location = new System.Drawing.Point(8, 156);
		this.textBoxNotes.Multiline = true;
		this.textBoxNotes.Name = "textBoxNotes";
		this.textBoxNotes.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
		this.textBoxNotes.Size = new System.Drawing.Size(312, 180);
		this.textBoxNotes.TabIndex = 9;
		this.textBoxNotes.TextChanged += new System.EventHandler(this.FieldChanged);
		// 
		// FormTaskDetails
		// 
		this.ClientSize = new System.Drawing.Size(328, 344);
		this.Controls.Add(this.textBoxNotes);
		this.Controls.Add(this.label5);
		this.Controls.Add(this.dateTimePickerEnd);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.dateTimePickerStart);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.comboBoxPriority);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.textBoxName);
		this.Controls.Add(this.label1);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
		this.Name = "FormTaskDetails";
		this.ShowInTaskbar = false;
		this.Size = new System.Drawing.Size(336, 378);
		this.StartPosition = FormStartPosition.Manual;
		this.Text = "Task Details";
		this.TopMost = true;
		this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormTaskDetails_FormClosing);
		this.ResumeLayout(false);

	}
	#endregion
}
}
