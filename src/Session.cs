/*
 * Keeps application-wide settings and a task model for a tree-based to-do list. Session is a
 * lazily created singleton whose first access writes default registry keys when they are absent,
 * then loads the options into static fields. Its static registry methods depend on that first
 * access, because that is where the registry handle is assigned. Option properties change only the
 * in-memory fields until SetOptions writes them back. Task holds one task's data and ignores
 * writes while locked. TaskNode wraps a Task in a tree node, forwarding edits, marking itself
 * modified and redrawing its colour, font, icon, check mark and tooltip text from the task.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Windows.Forms;

namespace ToDo
{
  #region Class Session
  public class Session
  {
    #region Static
    /// <summary>
    /// Number of slots in the recent-file list, named RecentFile0 to RecentFile9; slot 0 holds the
    /// newest entry.
    /// </summary>
    public const int RecentFileListLength = 10;

    /// <summary>
    /// Assigned only in CreateRegistryDatabase, which only the constructor calls, so every registry
    /// method below needs Instance to have been read first.
    /// </summary>
    private static RegistryHelper		_registry						= null;
    /// <summary>
    /// These values are what a fresh registry is seeded with; GetOptions then overwrites them with
    /// the stored values.
    /// </summary>
    private static bool							_bAutoSaveExtension	= true;
    private static int							_nAutoSavePeriod		= 1;
    private static bool							_bAutoSaveOnShutdown	= true;
    private static bool							_bStartupLoadLast		= false;
    private static string						_sDBConnection			= "";
    /// <summary>
    /// Set true only when CreateRegistryDatabase found no existing settings and wrote defaults.
    /// </summary>
    private static bool							_bBrandNewKeys			= false;
    private static bool							_bViewActive			= true;
    private static bool							_bViewCompleted			= true;
    private static Document					_document				= null;
    private static OdbcConnection		_dbConnection			= null;
    private static Session					_instance				= null;

    public static Session Instance
    {
      get
      {
        if (Session._instance == null)
        {
          Session._instance = new Session();
        }
        return Session._instance;
      }
    }
    public static bool NewKeys
    {
      get
      {
        return _bBrandNewKeys;
      }
    }
    /// <summary>
    /// Only stored here; ConnectToDatabase reads it when it builds a new connection, so changing it
    /// has no effect on one that is already open.
    /// </summary>
    public static string ConnectionString
    {
      get
      {
        return _sDBConnection;
      }
      set
      {
        _sDBConnection = value;
      }
    }
    /// <summary>
    /// Null until ConnectToDatabase succeeds, and null again after a failed open or
    /// CloseConnection, so callers should test it before use.
    /// </summary>
    public static OdbcConnection Connection
    {
      get
      {
        return _dbConnection;
      }
    }
    public static bool AutoSaveExtension
    {
      get
      {
        return _bAutoSaveExtension;
      }
      set
      {
        _bAutoSaveExtension = value;
      }
    }
    /// <summary>
    /// The option setters change only memory; SetOptions must be called to persist them.
    /// </summary>
    public static int AutoSavePeriod
    {
      get
      {
        return _nAutoSavePeriod;
      }
      set
      {
        _nAutoSavePeriod = value;
      }
    }
    public static bool AutoSaveOnShutdown
    {
      get
      {
        return _bAutoSaveOnShutdown;
      }
      set
      {
        _bAutoSaveOnShutdown = value;
      }
    }
    public static bool StartupLoadLast
    {
      get
      {
        return _bStartupLoadLast;
      }
      set
      {
        _bStartupLoadLast = value;
      }
    }
    public static bool ViewActive
    {
      get
      {
        return _bViewActive;
      }
      set
      {
        _bViewActive = value;
      }
    }
    public static bool ViewCompleted
    {
      get
      {
        return _bViewCompleted;
      }
      set
      {
        _bViewCompleted = value;
      }
    }
    public static Document Document
    {
      get
      {
        return _document;
      }
      set
      {
        _document = value;
      }
    }

    private static void CreateRegistryDatabase()
    {
      Session._registry = new RegistryHelper(@"Britero Software Studio\ToDo");
      // The main form's X value serves as the marker: if it is absent, the settings are taken to
      // be new and every default key below is written.
      if (_registry.Key(@"FormMain\WindowPosition").GetValue("X") == null)
      {
        // We must have a new registry, so populate with default keys
        _bBrandNewKeys = true;

        // We need to create positions of the various forms and window states
        _registry.Key(@"FormMain\WindowPosition").SetValue("X", 0);
        _registry.Key(@"FormMain\WindowPosition").SetValue("Y", 0);
        _registry.Key(@"FormMain\WindowSize").SetValue("Width", 0);
        _registry.Key(@"FormMain\WindowSize").SetValue("Height", 0);
        _registry.Key(@"FormTaskDetails\WindowPosition").SetValue("X", 0);
        _registry.Key(@"FormTaskDetails\WindowPosition").SetValue("Y", 0);
        _registry.Key(@"FormTaskDetails\WindowSize").SetValue("Width", 336);
        _registry.Key(@"FormTaskDetails\WindowSize").SetValue("Height", 378);

        // Create Most recently used list of documents
        for (int i = 0; i < Session.RecentFileListLength; i++)
        {
          // Each slot starts as an empty string, so GetRecentFile returns "" rather than null for
          // unused slots.
          _registry.Key(@"RecentFileList").SetValue(string.Format(@"RecentFile{0}", i), "");
        }

        // Settings, we need defaults adding
        _registry.Key(@"Options").SetValue("AutoSaveEnabled", _bAutoSaveExtension);
        _registry.Key(@"Options").SetValue("AutoSavePeriod", _nAutoSavePeriod);
        _registry.Key(@"Options").SetValue("AutoSaveOnShutdown", _bAutoSaveOnShutdown);
        _registry.Key(@"Options").SetValue("StartupLoadLast", _bStartupLoadLast);
      }
    }
    #endregion
    #region Methods
    /// <summary>
    /// Order matters: the registry handle and any missing keys must exist before GetOptions reads
    /// and casts them.
    /// </summary>
    private Session()
    {
      Session._instance = this;
      Session.CreateRegistryDatabase();
      Session.GetOptions();
    }
    public static string GetRecentFile(int nEntry)
    {
      // Indexes 10 and above return null without touching the registry.
      if (nEntry < RecentFileListLength)
      {
        return (string)_registry.Key(@"RecentFileList").GetValue(string.Format(@"RecentFile{0}", nEntry));
      }
      return null;
    }
    /// <summary>
    /// Moves sFile to slot 0, removing an earlier copy so it appears once. Example with slots A,B,C
    /// and the rest empty: adding B first shifts C forward, giving A,C. Then every entry moves back
    /// one slot and B goes in front, giving B,A,C.
    /// </summary>
    public static void AddRecentFile(string sFile)
    {
      string sKeyValue = "";

      // First check a file is not already in the list, and shift up to fill gap
      for (int i = 0; i < Session.RecentFileListLength; i++)
      {
        sKeyValue = GetRecentFile(i);
        // On a match at slot i, each later slot is copied one place toward the front. The inner
        // loop also advances i to the end, so the outer scan stops after the first match.
        if (sKeyValue == sFile)
        {
          for (int j = i + 1; j < RecentFileListLength; j++)
          {
            sKeyValue = GetRecentFile(j);
            _registry.Key(@"RecentFileList").SetValue(string.Format(@"RecentFile{0}", i), sKeyValue);
            i++;
          }
        }
      }

      // Shift all files up one and place new file at top
      for (int i = 8; i >= 0; i--)
      {
        sKeyValue = GetRecentFile(i);
        _registry.Key(@"RecentFileList").SetValue(string.Format(@"RecentFile{0}", i + 1), sKeyValue);
      }
      _registry.Key(@"RecentFileList").SetValue(string.Format(@"RecentFile{0}", 0), sFile);
    }
    public static void SetFormMainWindow(Point xy, Size size, FormWindowState state)
    {
      _registry.Key(@"FormMain\WindowPosition").SetValue("X", xy.X);
      _registry.Key(@"FormMain\WindowPosition").SetValue("Y", xy.Y);
      _registry.Key(@"FormMain\WindowSize").SetValue("Width", size.Width);
      _registry.Key(@"FormMain\WindowSize").SetValue("Height", size.Height);
    }
    public static Point GetFormMainWindowPosition()
    {
      // The casts expect integer values, as written by CreateRegistryDatabase and
      // SetFormMainWindow.
      return new Point(
        (int)_registry.Key(@"FormMain\WindowPosition").GetValue("X"),
        (int)_registry.Key(@"FormMain\WindowPosition").GetValue("Y")
      );
    }
    public static Size GetFormMainWindowSize()
    {
      return new Size(
        (int)_registry.Key(@"FormMain\WindowSize").GetValue("Width"),
        (int)_registry.Key(@"FormMain\WindowSize").GetValue("Height")
      );
    }
    public static FormWindowState GetFormMainWindowState()
    {
      return FormWindowState.Normal;
    }
    public static void SetFormTaskDetailsWindow(Point xy, Size size)
    {
      _registry.Key(@"FormTaskDetails\WindowPosition").SetValue("X", xy.X);
      _registry.Key(@"FormTaskDetails\WindowPosition").SetValue("Y", xy.Y);
      _registry.Key(@"FormTaskDetails\WindowSize").SetValue("Width", size.Width);
      _registry.Key(@"FormTaskDetails\WindowSize").SetValue("Height", size.Height);
    }
    public static Point GetFormTaskDetailsWindowPosition()
    {
      return new Point(
        (int)_registry.Key(@"FormTaskDetails\WindowPosition").GetValue("X"),
        (int)_registry.Key(@"FormTaskDetails\WindowPosition").GetValue("Y")
      );
    }
    public static Size GetFormTaskDetailsWindowSize()
    {
      return new Size(
          (int)_registry.Key(@"FormTaskDetails\WindowSize").GetValue("Width"),
          (int)_registry.Key(@"FormTaskDetails\WindowSize").GetValue("Height")
      );
    }

    // Options
    private static void GetOptions()
    {
      // The boolean options are read as strings and count as true only when they equal "true"
      // ignoring case; the period is cast directly to int.
      _bAutoSaveExtension = ((string)_registry.Key(@"Options").GetValue("AutoSaveEnabled")).ToLower() == "true";
      _nAutoSavePeriod = (int)_registry.Key(@"Options").GetValue("AutoSavePeriod");
      _bAutoSaveOnShutdown = ((string)_registry.Key(@"Options").GetValue("AutoSaveOnShutdown")).ToLower() == "true";
      _bStartupLoadLast = ((string)_registry.Key(@"Options").GetValue("StartupLoadLast")).ToLower() == "true";
    }
    public static void SetOptions()
    {
      // Counterpart to GetOptions: the four option fields are written back here, and nothing else
      // persists the option properties.
      _registry.Key(@"Options").SetValue("AutoSaveEnabled", _bAutoSaveExtension);
      _registry.Key(@"Options").SetValue("AutoSavePeriod", _nAutoSavePeriod);
      _registry.Key(@"Options").SetValue("AutoSaveOnShutdown", _bAutoSaveOnShutdown);
      _registry.Key(@"Options").SetValue("StartupLoadLast", _bStartupLoadLast);
    }
    public static void ConnectToDatabase()
    {
      // An existing connection is kept as is, so calling this again does nothing until
      // CloseConnection clears it.
      if (Session._dbConnection == null)
      {
        Session._dbConnection = new OdbcConnection();
        Session._dbConnection.ConnectionString = Session.ConnectionString;

        try
        {
          Session._dbConnection.Open();
        }
        catch (Exception e)
        {
          // A failed open leaves no connection behind and only writes the message to the console,
          // so failure shows up as Connection being null.
          Session._dbConnection = null;
          System.Console.WriteLine(e.Message);
        }
      }
    }
    public static void CloseConnection()
    {
      if (Session._dbConnection != null)
      {
        Session._dbConnection.Close();
        // Clearing the field lets the next ConnectToDatabase build a fresh connection.
        Session._dbConnection = null;
      }
    }
    #endregion
  }
  #endregion
  #region Class Task
  public class Task
  {
    #region Static
    /// <summary>
    /// Accepted lower-case names for the task token; Token returns the first.
    /// </summary>
    private static string[] m_sTokens = new string[] {"task"};

    public static string Token
    {
      get
      {
        return m_sTokens[0];
      }
    }
    public static bool IsToken(string sToken)
    {
      // Lowercasing makes the match case-insensitive, so "TASK" is accepted; a null argument
      // throws here.
      sToken = sToken.ToLower();
      for (int i = 0; i < m_sTokens.Length; i++)
      {
        if (m_sTokens[i] == sToken)
        {
          return true;
        }
      }
      return false;
    }
    #endregion
    #region Enumerations
    /// <summary>
    /// The numeric value doubles as the tree image index in UpdateTaskNode, so reordering members
    /// changes the icons.
    /// </summary>
    public enum ePriority
    {
      None,
      Low,
      Medium,
      High,
      ASAP,
      Last
    }
    #endregion
    #region Attributes
    private int				_nID;
    private int				_nProgress;
    private string			_sName;
    private string			_sNotes;
    private ePriority		_ePriority;
    private bool			_bLocked;
    private DateTime		_dtStart;
    private int				_nDuration;
    #endregion
    #region Methods
    public Task(string sName)
    {
      // ID and Progress start at -1. Since Complete is true only at exactly 100, a new task counts
      // as incomplete; it also starts today with zero duration.
      _nID = -1;
      _nProgress = -1;
      _sNotes = "";
      _sName = sName;
      _ePriority = ePriority.None;
      _bLocked = false;
      _dtStart = DateTime.Today;
      _nDuration = 0;
    }
    #region Properties
    public bool Complete
    {
      get
      {
        // Only a progress of exactly 100 counts as complete. Setting false resets progress to 0,
        // and both directions go through Progress, so a locked task ignores them.
        return Progress == 100;
      }
      set
      {
        Progress = value ? 100 : 0;
      }
    }
    public int ID
    {
      get
      {
        return _nID;
      }
      set
      {
        // This and the other setters, except Locked, silently drop the value while the task is
        // locked.
        if (!Locked)
        {
          _nID = value;
        }
      }
    }
    public int Progress
    {
      get
      {
        return _nProgress;
      }
      set
      {
        if (!Locked)
        {
          _nProgress = value;
        }
      }
    }
    public string Notes
    {
      get
      {
        return _sNotes;
      }
      set
      {
        if (!Locked)
        {
          _sNotes = value;
        }
      }
    }
    public string Name
    {
      get
      {
        return _sName;
      }
      set
      {
        if (!Locked)
        {
          _sName = value;
        }
      }
    }
    public ePriority Priority
    {
      get
      {
        return _ePriority;
      }
      set
      {
        if (!Locked)
        {
          _ePriority = value;
        }
      }
    }
    public bool Locked
    {
      get
      {
        return _bLocked;
      }
      set
      {
        _bLocked = value;
      }
    }
    public DateTime Start
    {
      get
      {
        return _dtStart;
      }
      set
      {
        if (!Locked)
        {
          _dtStart = value;
        }
      }
    }
    public DateTime End
    {
      get
      {
        // End is derived, not stored: Start plus Duration days.
        return _dtStart.AddDays(Duration);
      }
      set
      {
        // Only whole days are kept. An End 2.5 days after Start gives a Duration of 2, and -1.5
        // days gives -1, because the cast truncates toward zero; the lock check in Duration still
        // applies.
        TimeSpan ts = value - this.Start;
        Duration = (int)ts.TotalDays;
      }
    }
    public int Duration
    {
      get
      {
        return _nDuration;
      }
      set
      {
        if (!Locked)
        {
          _nDuration = value;
        }
      }
    }
    #endregion
    #endregion
  }
  #endregion
  #region Class TaskNode
  /// <summary>
  /// Its setters forward to the wrapped Task, mark the node modified, which redraws it, and are
  /// ignored while the task is locked.
  /// </summary>
  public class TaskNode : TreeNode
  {
    #region Attributes
    private Task				_baseTask = null;
    private bool				_bModified;
    private bool				_bProtected;
    #endregion
    #region Methods
    public Task BaseTask
    {
      get
      {
        return _baseTask;
      }
    }
    public void SetTask(Task task)
    {
      // Swaps the wrapped task without redrawing or marking the node modified; UpdateTaskNode must
      // be called afterwards to show the new data.
      _baseTask = task;
    }
    public TaskNode(string sName)
    {
      _baseTask = new Task(sName);
      // Only Text is set here; colour, font and icon stay at tree defaults until UpdateTaskNode
      // runs.
      Text = _baseTask.Name;
    }
    #region Properties
    public bool Complete
    {
      get
      {
        return BaseTask.Complete;
      }
      set
      {
        if (!Locked)
        {
          BaseTask.Complete = value;
          Modified = true;
          // Setting Modified above already redrew this node, so this redraws the parent too. The
          // parent is cast to TaskNode, so a TaskNode must only sit under TaskNodes.
          if (Parent != null)
          {
            ((TaskNode)Parent).UpdateTaskNode(false);
          }
        }
      }
    }
    public int ID
    {
      get
      {
        return BaseTask.ID;
      }
      set
      {
        if (!Locked)
        {
          BaseTask.ID = value;
          Modified = true;
        }
      }
    }
    public int Progress
    {
      get
      {
        return BaseTask.Progress;
      }
      set
      {
        if (!Locked)
        {
          BaseTask.Progress = value;
          Modified = true;
          if (Parent != null)
          {
            ((TaskNode)Parent).UpdateTaskNode(false);
          }
        }
      }
    }
    public string Notes
    {
      get
      {
        return BaseTask.Notes;
      }
      set
      {
        if (!Locked)
        {
          BaseTask.Notes = value;
          Modified = true;
        }
      }
    }
    public DateTime Start
    {
      get
      {
        return BaseTask.Start;
      }
      set
      {
        if (!Locked)
        {
          BaseTask.Start = value;
          Modified = true;
        }
      }
    }
    public DateTime End
    {
      get
      {
        return BaseTask.End;
      }
      set
      {
        if (!Locked)
        {
          BaseTask.End = value;
          Modified = true;
        }
      }
    }
    public int Duration
    {
      get
      {
        return BaseTask.Duration;
      }
      set
      {
        if (!Locked)
        {
          BaseTask.Duration = value;
          Modified = true;
        }
      }
    }
    public new string Name
    {
      get
      {
        return BaseTask.Name;
      }
      set
      {
        if (!Locked)
        {
          BaseTask.Name = value;
          Modified = true;
        }
      }
    }
    public Task.ePriority Priority
    {
      get
      {
        return BaseTask.Priority;
      }
      set
      {
        if (!Locked)
        {
          BaseTask.Priority = value;
          Modified = true;
        }
      }
    }
    public bool Modified
    {
      get
      {
        return _bModified;
      }
      set
      {
        // Setting true redraws this node but not its children; while locked the flag cannot change
        // at all.
        if (!Locked)
        {
          _bModified = value;
          if (_bModified)
          {
            UpdateTaskNode(false);
          }
        }
      }
    }
    public bool Locked
    {
      get
      {
        return BaseTask.Locked;
      }
      set
      {
        // Lock state lives on the Task. When locking, the following Modified assignment is ignored
        // because the node is now locked; unlocking does mark the node modified and redraws it.
        BaseTask.Locked = value;
        Modified = true;
      }
    }
    public bool Protected
    {
      get
      {
        return _bProtected;
      }
      set
      {
        _bProtected = value;
      }
    }
    public int NumberCompleted
    {
      get
      {
        // Counts completed descendants at every depth, excluding this node itself. Example: two
        // children, one complete and holding one complete child, gives 2.
        int nCount = 0;
        foreach (TaskNode task in Nodes)
        {
          nCount += task.NumberCompleted;
          if (task.BaseTask.Complete)
            nCount++;
        }
        return nCount;
      }
    }
    public int SubTaskCount
    {
      get
      {
        // Counts all descendants, not just direct children: two children where one has three
        // children gives 5. Every child must be a TaskNode for the foreach cast.
        int nSubTaskCount = Nodes.Count;
        foreach (TaskNode task in Nodes)
        {
          nSubTaskCount += task.SubTaskCount;
        }
        return nSubTaskCount;
      }
    }
    #endregion
    /// <summary>
    /// Rebuilds the node's look from the task; pass true to redraw the whole subtree as well.
    /// Checked is written only when it differs from the completion state.
    /// </summary>
    public void UpdateTaskNode(bool bSubNodes)
    {
      // Update checkmark
      if (this.Checked != BaseTask.Complete)
      {
        this.Checked = BaseTask.Complete;
      }

      // Update color, bold-ness and icon
      if (Complete)
      {
        // Completed tasks are grey italic with image 0 whatever their priority; underlining marks
        // those that have subtasks.
        ForeColor = Color.DimGray;
        if (SubTaskCount > 0)
        {
          NodeFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic | FontStyle.Underline);
        }
        else
        {
          NodeFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic);
        }
        ImageIndex = 0;
        SelectedImageIndex = 0;
      }
      else
      {
        // Open tasks get a colour by priority; Last, None and any other value fall through to
        // black.
        switch (Priority)
        {
          case Task.ePriority.Low:
            ForeColor = Color.Green;
            break;
          case Task.ePriority.Medium:
            ForeColor = Color.Orange;
            break;
          case Task.ePriority.High:
            ForeColor = Color.Red;
            break;
          case Task.ePriority.ASAP:
            ForeColor = Color.Purple;
            break;
          default:
          case Task.ePriority.None:
            ForeColor = Color.Black;
            break;
        }
        // The image index is the priority's numeric value, so High gives 3.
        ImageIndex = (int)BaseTask.Priority;
        SelectedImageIndex = (int)BaseTask.Priority;
        // Bold marks open tasks that have subtasks.
        if (SubTaskCount > 0)
        {
          NodeFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
        }
        else
        {
          NodeFont = new Font("Microsoft Sans Serif", 8.25F);
        }
      }

      // Update task list text
      Text = BaseTask.Name;

      // Update Tool Tip
      UpdateToolTip();

      // Update all sub-nodes
      if (bSubNodes)
      {
        foreach (TaskNode subTask in Nodes)
        {
          subTask.UpdateTaskNode(true);
        }
      }
    }
    private void UpdateToolTip()
    {
      // The tooltip text is kept in Tag: "No notes." for empty notes, the whole notes below 256
      // characters, and otherwise the first 256, so 300 characters become 256.
      if (BaseTask.Notes.Length == 0)
      {
        Tag = "No notes.";
      }
      else if (BaseTask.Notes.Length < 256)
      {
        Tag = BaseTask.Notes;
      }
      else
      {
        Tag = BaseTask.Notes.Substring(0, 256);
      }
    }
    /// <summary>
    /// Reads one comma-separated line. Field 0 is skipped, field 1 becomes the name, and everything
    /// after the second comma becomes the notes, commas included. It writes through BaseTask, so
    /// the node is not marked modified, though a locked task still ignores the values. A null line
    /// does nothing.
    /// </summary>
    public void ReadCSV(string sLine)
    {
      if (sLine != null)
      {
        char[] comma = { ',' };
        string[] split = sLine.Split(comma);
        // Progress is reset to 0 first, so an imported task is incomplete. A line with no comma
        // changes only this and is not redrawn.
        BaseTask.Progress = 0;
        if (split.Length > 1)
        {
          BaseTask.Name = split[1];
          if (split.Length > 2)
          {
            // The substring starts just past the second comma: for "7,Buy milk,from shop, today"
            // it starts at 1 + 8 + 2 = 11, giving "from shop, today".
            BaseTask.Notes = sLine.Substring(split[0].Length + split[1].Length + 2);
            // The two-character text "/n" in the line marks a line break and becomes CRLF.
            BaseTask.Notes = BaseTask.Notes.Replace("/n", "\r\n");
          }
          UpdateTaskNode(false);
        }
      }
    }
    public void ToggleLock()
    {
      // Goes through the Locked property, so unlocking also marks the node modified and redraws
      // it.
      Locked = !Locked;
    }
    #endregion
  }
  #endregion
}
