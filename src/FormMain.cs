/*
 * Runs the main window of a tree-based to-do list: it allows only one running copy, shows the
 * tasks as TaskNode items in a TreeView rooted at Session.Document.Root, and edits them through
 * menus, keys, drag and drop and a separate details form. Almost every command acts on
 * _currentTaskNode. MakeTaskCurrent sets that field, writes back any pending edits from the
 * details form first, then loads the new task into the form and enables the menus. Documents are
 * replaced by NewToDo and filled from XML, CSV or a database through Session.Document. Closing the
 * window normally only hides it to the tray; _endSessionPending marks a real exit. Printing first
 * counts the visible rows with ComputePagination, then draws page by page, resuming after the last
 * row printed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace ToDo
{
	/// <summary>
	/// Summary description for FormMain.
	/// </summary>
    public class FormMain : System.Windows.Forms.Form {

        /// <summary>
        /// Message the system sends when it asks whether the user session may end; WndProc watches
        /// for it.
        /// </summary>
        private const int WM_QUERYENDSESSION = 0x0011;

        /// <summary>
        /// True once the session is ending or Exit was chosen. FormMain_Closing lets the close go
        /// through only when this is set, and ShutdownApplication then leaves the closing to that
        /// close.
        /// </summary>
        private bool _endSessionPending;

        /// <summary>
        /// Returns another running process of this program, or null when there is none. The first
        /// loop matches on process name and main module name. The second loop handles runtimes
        /// where the process is named after the runtime and not after this program.
        /// </summary>
        public static Process PriorProcess() {
            // Get the current process.
            Process currentProcess = Process.GetCurrentProcess();
            // Get all instances of this application.
            Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);
            // Loop through the running processes in with the same name.
            foreach(Process process in processes) {
                // Ignore the current process.
                if(process.Id != currentProcess.Id) {
                    // Make sure that the process is running from the exe file.
                    if(process.MainModule.ModuleName == currentProcess.MainModule.ModuleName ) {
                        // Return the other process instance.
                        return process;
                    }
                }
            }
            // Under Mono every program runs as the runtime's process, so another instance is the
            // one whose command line names this same exe file.
            foreach(Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(currentProcess.MainModule.FileName))) {
                // On Linux, /proc/<id>/cmdline holds the process's command-line arguments,
                // separated by NUL characters.
                string sCmdLine = "/proc/" + process.Id + "/cmdline";
                // Each argument is reduced to its file name and compared with this program's
                // module name, so a runtime process that was started with this exe counts as
                // another instance.
                if(process.Id != currentProcess.Id && File.Exists(sCmdLine) && Array.Exists(File.ReadAllText(sCmdLine).Split('\0'), s => Path.GetFileName(s) == currentProcess.MainModule.ModuleName)) {
                    return process;
                }
            }
            // No other instance was found, return null.
            return null;
        }

        /// <summary>
        /// Records an end-of-session query before the base class handles the message, so a close
        /// that follows it is allowed through.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m) {
            if( m.Msg == WM_QUERYENDSESSION) {
                _endSessionPending = true;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Intercepts key combinations before the focused control gets them.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData) {
            // Mono's TreeView moves the selection on Up and Down before it raises KeyDown, so
            // Ctrl+Up and Ctrl+Down are handed to the tree's KeyDown handler before the tree sees
            // them.
            if( keyData == (Keys.Control | Keys.Up) || keyData == (Keys.Control | Keys.Down) ) {
                // Calls the same handler that does the reordering, so Ctrl+Up and Ctrl+Down move
                // the current task among its siblings.
                tvTaskExplorer_KeyDown(tvTaskExplorer, new KeyEventArgs(keyData));
                // Returning true marks the key as handled, so the tree never sees it and does not
                // move the selection.
                return true;
            }
            // Every other key takes the normal route.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Holds the Session singleton. The rest of the code reaches the session through Session's
        /// static members.
        /// </summary>
        private Session     _session;

        /// <summary>
        /// The task that commands act on. Only MakeTaskCurrent sets it, and NewToDo gives it a
        /// value during construction.
        /// </summary>
        private TaskNode    _currentTaskNode;
        /// <summary>
        /// Deep copy made by Cut or Copy. Paste adds a further copy each time, so one cut or copy
        /// can be pasted any number of times.
        /// </summary>
        private TaskNode    _clipboardTaskNode;
        /// <summary>
        /// Copy of the task being dragged, made in ItemDrag. DragDrop sets it to null after a drop
        /// onto a task, which tells ItemDrag not to put the source back.
        /// </summary>
        private TaskNode    _dragTaskNode;
        /// <summary>
        /// Task last highlighted by DragOver, kept so its highlight can be removed when the pointer
        /// moves to another task.
        /// </summary>
        private TaskNode    _dragLastTaskNode;

        /// <summary>
        /// True while Ctrl is held, as the key handlers track it. It chooses Copy over Move as the
        /// drag effect and stops ItemDrag from deleting the source.
        /// </summary>
        private bool        _bdragCopyOperation;

        /// <summary>
        /// A single details window, created once and then shown and hidden. Its Closing handler
        /// writes edits back to the current task.
        /// </summary>
        private FormTaskDetails _formTaskDetails;

        // printing
        private System.Drawing.Printing.PageSettings _pageSettings;

        /// <summary>
        /// Page being printed, counted up by each PrintPage call.
        /// </summary>
        private int         _nPageNumber;
        /// <summary>
        /// Total page count, used for the "n / m" header.
        /// </summary>
        private int         _nPages; 

        /// <summary>
        /// Position, in tree order, of the next visible row during a page pass. It counts rows that
        /// earlier pages printed as well.
        /// </summary>
        private int         _nTaskIndex;
        /// <summary>
        /// Index of the last row printed on earlier pages, or -1 before the first page.
        /// </summary>
        private int         _nLastTaskIndex;
        /// <summary>
        /// Number of visible rows, as counted by ComputePagination.
        /// </summary>
        private int         _nTasksToPrint;
        /// <summary>
        /// Rows that fit on one page at the 10-point task font.
        /// </summary>
        private int         _nTasksPerPage;
        /// <summary>
        /// Rows drawn so far on the current page. Drawing stops once it reaches _nTasksPerPage.
        /// </summary>
        private int         _nTasksThisPage;

        private System.Windows.Forms.TreeView tvTaskExplorer;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuFileNew;
        private System.Windows.Forms.MenuItem menuFileOpen;
        private System.Windows.Forms.MenuItem menuFileSave;
        private System.Windows.Forms.MenuItem menuFileSaveAs;
        private System.Windows.Forms.MenuItem menuFileExit;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuEditNewTask;
        private System.Windows.Forms.MenuItem menuEditDeleteTask;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuFileImport;
        private System.Windows.Forms.MenuItem menuEditCut;
        private System.Windows.Forms.MenuItem menuEditCopy;
        private System.Windows.Forms.MenuItem menuEditPaste;
        private System.Windows.Forms.MenuItem menuItem4;
        /// <summary>
        /// Tray icon. Double-clicking it, or choosing Open from its menu, brings the hidden window
        /// back.
        /// </summary>
        private System.Windows.Forms.NotifyIcon notifyIconSystemTray;
        private System.Windows.Forms.ContextMenu contextMenuSystemTray;
        private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.MenuItem menuItemContextOpen;
        private System.Windows.Forms.MenuItem menuItemContextExit;
        private System.Windows.Forms.ContextMenu contextMenuExplorer;
        private System.Windows.Forms.MenuItem menuItem15;
        private System.Windows.Forms.MenuItem menuItem17;
        private System.Windows.Forms.MenuItem menuItemContextDetails;
        private System.Windows.Forms.MenuItem menuItemContextCopy;
        private System.Windows.Forms.MenuItem menuItemContextCut;
        private System.Windows.Forms.MenuItem menuItemContextPaste;
        private System.Windows.Forms.MenuItem menuItemContextDelete;
        private System.Windows.Forms.MenuItem menuItemHelp;
        private System.Windows.Forms.MenuItem menuItemHelpHelp;
        private System.Windows.Forms.MenuItem menuItemHelpAbout;
        private System.Windows.Forms.MenuItem menuItemContextExpandAll;
        private System.Windows.Forms.MenuItem menuItemFileRecentItems;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.ToolTip toolTipTask;
        private System.Windows.Forms.MenuItem menuItemContextPriority;
        private System.Windows.Forms.MenuItem menuItemContextPriorityNone;
        private System.Windows.Forms.MenuItem menuItemContextPriorityLow;
        private System.Windows.Forms.MenuItem menuItemContextPriorityNormal;
        private System.Windows.Forms.MenuItem menuItemContextPriorityHigh;
        private System.Windows.Forms.MenuItem menuItemContextPriorityASAP;
        private System.Windows.Forms.MenuItem menuEditOptions;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.ImageList imageListNodes;
        private System.Windows.Forms.StatusBar statusBar1;
        private System.Windows.Forms.MenuItem menuDatabase;
        private System.Windows.Forms.MenuItem menuDatabaseSaveData;
        private System.Windows.Forms.MenuItem menuDatabaseConnection;
        private System.Windows.Forms.MenuItem menuDatabaseOpenData;
        private System.Windows.Forms.MenuItem menuItem10;

        private System.Windows.Forms.MenuItem menuFilePageSetup;
        private System.Windows.Forms.MenuItem menuFilePrintPreview;
        private System.Windows.Forms.MenuItem menuFilePrint;
        private System.Windows.Forms.MenuItem menuItem6;
        /// <summary>
        /// Raises PrintPage once per page for both Print and Print Preview.
        /// </summary>
        private System.Drawing.Printing.PrintDocument printDocument1;
        private System.Windows.Forms.PrintPreviewDialog printPreviewDialog1;
        /// <summary>
        /// Its SynchronizingObject is this form, so Elapsed runs on the UI thread and can touch the
        /// tree and the document.
        /// </summary>
        private System.Timers.Timer timerAutoSave;
        private System.Windows.Forms.MenuItem menuFileRecover;
        private System.Windows.Forms.StatusBarPanel statusBarPanelCurrentTasks;
        private System.Windows.Forms.StatusBarPanel statusBarPanelTotalTasks;
        private System.Windows.Forms.StatusBarPanel statusBarPanelStatus;
        private System.Windows.Forms.MenuItem menuFilter;
        private System.Windows.Forms.MenuItem menuFilterPriority;
        private System.Windows.Forms.MenuItem menuFilterStatus;
        private System.Windows.Forms.MenuItem menuFilterStatusOpen;
        private System.Windows.Forms.MenuItem menuFilterStatusClosed;
        private System.Windows.Forms.MenuItem menuFilterStatusAll;
        private System.Windows.Forms.MenuItem menuFilterPriorityNone;
        private System.Windows.Forms.MenuItem menuFilterPriorityLow;
        private System.Windows.Forms.MenuItem menuFilterPriorityNormal;
        private System.Windows.Forms.MenuItem menuFilterPriorityHigh;
        private System.Windows.Forms.MenuItem menuFilterPriorityASAP;
        private System.Windows.Forms.MenuItem menuFilterPriorityAll;
        private System.Windows.Forms.MenuItem menuItemContextCollapseAll;
        private System.Windows.Forms.MenuItem menuItemContextMenuLock;

        /// <summary>
        /// All fields are reset before InitializeComponent, which creates the controls. The steps
        /// that follow rely on those controls existing.
        /// </summary>
        public FormMain() {
            _endSessionPending = false;
            _session = null;

            _currentTaskNode = null;
            _clipboardTaskNode = null;
            _dragTaskNode = null;
            _dragLastTaskNode = null;
            _bdragCopyOperation = false;

            _formTaskDetails = null;

            _pageSettings = null;
            _nPageNumber = 0;
            _nPages = 0;
            _nTaskIndex = 0;
            _nLastTaskIndex = 0;
            _nTasksToPrint = 0;
            _nTasksPerPage = 0;
            _nTasksThisPage = 0;

            InitializeComponent();

            // images
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            // The five priority images are added in the order None, Low, Medium, High, ASAP, so
            // their indexes 0 to 4 follow that order.
            imageListNodes.Images.Add( Image.FromStream( myAssembly.GetManifestResourceStream("ToDo.PriorityNone.png")) );
            imageListNodes.Images.Add( Image.FromStream( myAssembly.GetManifestResourceStream("ToDo.PriorityLow.png")) );
            imageListNodes.Images.Add( Image.FromStream( myAssembly.GetManifestResourceStream("ToDo.PriorityMedium.png")) );
            imageListNodes.Images.Add( Image.FromStream( myAssembly.GetManifestResourceStream("ToDo.PriorityHigh.png")) );
            imageListNodes.Images.Add( Image.FromStream( myAssembly.GetManifestResourceStream("ToDo.PriorityASAP.png")) );

            // interface stuff
            this.Resize                 += new System.EventHandler(this.FormMain_Resize);
            // Closing is routed to FormMain_Closing, which normally turns a close into hiding to
            // the tray.
            this.Closing                += new System.ComponentModel.CancelEventHandler(this.FormMain_Closing);
            notifyIconSystemTray.DoubleClick += new System.EventHandler(this.notifyIconSystemTray_DoubleClick);

            _session = Session.Instance; // force a creation

            // The details form is built once. Its Closing handler writes unsaved edits back before
            // it hides.
            _formTaskDetails = new FormTaskDetails();
            _formTaskDetails.Closing += new CancelEventHandler(_formTaskDetails_Closing);
            _formTaskDetails.Hide();

            // Mono scales the form for its own font when it loads, which would widen the size
            // read back from the registry at every start.
            this.AutoScale = false;

            // defaults
            if( Session.NewKeys ) {
                // With no stored settings, the window goes to the bottom-right of the primary
                // screen's maximized area. For example, a width of 1280, a form 408 wide and a
                // border of 3 give 1280 - 408 - 6 = 866.
                this.Left = SystemInformation.PrimaryMonitorMaximizedWindowSize.Width - Width - SystemInformation.FixedFrameBorderSize.Width*2;
                this.Top = SystemInformation.PrimaryMonitorMaximizedWindowSize.Height - Height - SystemInformation.FixedFrameBorderSize.Height*2 - SystemInformation.CaptionHeight;
            }
            else {
                // Otherwise the stored window geometry of both forms is restored.
                this.Location = Session.GetFormMainWindowPosition();
                this.Size     = Session.GetFormMainWindowSize();
                this.WindowState = Session.GetFormMainWindowState();
                _formTaskDetails.Location = Session.GetFormTaskDetailsWindowPosition();
                _formTaskDetails.Size = Session.GetFormTaskDetailsWindowSize();
            }

            // Default page settings, read by pagination and edited by Page Setup.
            _pageSettings   = new System.Drawing.Printing.PageSettings();

            // The recent-files submenu is built from the stored list.
            UpdateRecentFileList();
            // Creates the empty document. The filter menu updates that follow read
            // Session.Document, so they must come after this call.
            NewToDo();

            UpdateFilterStatusOpen();
            UpdateMenuFilterPriority();
        }

        /// <summary>
        /// Opens a file given at startup. Main calls it before Application.Run, and its success or
        /// failure is not checked.
        /// </summary>
        public void SetStartupFile(string sFile) {
            OpenXML(sFile);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if( disposing ) {
                if( components != null ) {
                    notifyIconSystemTray.Visible = false;
		    notifyIconSystemTray.Dispose();
                    notifyIconSystemTray = null;
                    components.Dispose();
                    components = null;
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Minimizing hides the window. The form has no taskbar button, so only the tray icon
        /// remains.
        /// </summary>
        private void FormMain_Resize(object sender, System.EventArgs e) {
            if( this.WindowState == FormWindowState.Minimized ) {
                Hide();
            }
        }

        /// <summary>
        /// Shows the hidden window again and takes it out of the minimized state.
        /// </summary>
        private void notifyIconSystemTray_DoubleClick(object sender, System.EventArgs e)
        {
            Show();
            this.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// A right-click selects the task under the pointer first, so the context menu acts on that
        /// task.
        /// </summary>
        private void tvTaskExplorer_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            if( e.Button == MouseButtons.Right ) {
                if( ((TreeView)(sender)).GetNodeAt(e.X, e.Y) != null ){
	                ((TreeView)(sender)).SelectedNode = ((TreeView)(sender)).GetNodeAt(e.X, e.Y);
                    MakeTaskCurrent((TaskNode)((TreeView)(sender)).SelectedNode);
                }
            }
        }

        private void FormMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The form only really closes on Exit, log-off or shutdown. Any other close is
            // cancelled, and the form is minimized, which FormMain_Resize turns into hiding to the
            // tray.
            if( _endSessionPending )
            {
                // A real close: settings are saved and the form is allowed to close.
                e.Cancel = false;
                ShutdownApplication();
                Session.CloseConnection();
            }
            else
            {
                // Any other close is cancelled. Minimizing the form fires Resize, which hides it.
                e.Cancel = true;
                this.WindowState = FormWindowState.Minimized;
                Session.CloseConnection();
            }
        }

        /// <summary>
        /// Edits in the details form reach the current task only when the form reports changes. Its
        /// window position and size are stored on every close.
        /// </summary>
        private void _formTaskDetails_Closing(object sender, CancelEventArgs e)
        {
            if( _formTaskDetails.Modified ) {
                TransferTaskDetails(false);
            }
            Session.SetFormTaskDetailsWindow(_formTaskDetails.Location, _formTaskDetails.Size);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));
            this.tvTaskExplorer = new System.Windows.Forms.TreeView();
            this.contextMenuExplorer = new System.Windows.Forms.ContextMenu();
            this.menuItemContextDetails = new System.Windows.Forms.MenuItem();
            this.menuItemContextPriority = new System.Windows.Forms.MenuItem();
            this.menuItemContextPriorityNone = new System.Windows.Forms.MenuItem();
            this.menuItemContextPriorityLow = new System.Windows.Forms.MenuItem();
            this.menuItemContextPriorityNormal = new System.Windows.Forms.MenuItem();
            this.menuItemContextPriorityHigh = new System.Windows.Forms.MenuItem();
            this.menuItemContextPriorityASAP = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItemContextCopy = new System.Windows.Forms.MenuItem();
            this.menuItemContextCut = new System.Windows.Forms.MenuItem();
            this.menuItemContextPaste = new System.Windows.Forms.MenuItem();
            this.menuItem17 = new System.Windows.Forms.MenuItem();
            this.menuItemContextExpandAll = new System.Windows.Forms.MenuItem();
            this.menuItemContextCollapseAll = new System.Windows.Forms.MenuItem();
            this.menuItemContextDelete = new System.Windows.Forms.MenuItem();
            this.menuItemContextMenuLock = new System.Windows.Forms.MenuItem();
            this.imageListNodes = new System.Windows.Forms.ImageList(this.components);
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuFileNew = new System.Windows.Forms.MenuItem();
            this.menuFileOpen = new System.Windows.Forms.MenuItem();
            this.menuFileRecover = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuFileImport = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuFileSave = new System.Windows.Forms.MenuItem();
            this.menuFileSaveAs = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuFilePageSetup = new System.Windows.Forms.MenuItem();
            this.menuFilePrintPreview = new System.Windows.Forms.MenuItem();
            this.menuFilePrint = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItemFileRecentItems = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuFileExit = new System.Windows.Forms.MenuItem();
            this.menuDatabase = new System.Windows.Forms.MenuItem();
            this.menuDatabaseConnection = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuDatabaseOpenData = new System.Windows.Forms.MenuItem();
            this.menuDatabaseSaveData = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuEditNewTask = new System.Windows.Forms.MenuItem();
            this.menuEditDeleteTask = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuEditCut = new System.Windows.Forms.MenuItem();
            this.menuEditCopy = new System.Windows.Forms.MenuItem();
            this.menuEditPaste = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuEditOptions = new System.Windows.Forms.MenuItem();
            this.menuFilter = new System.Windows.Forms.MenuItem();
            this.menuFilterPriority = new System.Windows.Forms.MenuItem();
            this.menuFilterPriorityNone = new System.Windows.Forms.MenuItem();
            this.menuFilterPriorityLow = new System.Windows.Forms.MenuItem();
            this.menuFilterPriorityNormal = new System.Windows.Forms.MenuItem();
            this.menuFilterPriorityHigh = new System.Windows.Forms.MenuItem();
            this.menuFilterPriorityASAP = new System.Windows.Forms.MenuItem();
            this.menuFilterPriorityAll = new System.Windows.Forms.MenuItem();
            this.menuFilterStatus = new System.Windows.Forms.MenuItem();
            this.menuFilterStatusOpen = new System.Windows.Forms.MenuItem();
            this.menuFilterStatusClosed = new System.Windows.Forms.MenuItem();
            this.menuFilterStatusAll = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItemHelpHelp = new System.Windows.Forms.MenuItem();
            this.menuItemHelpAbout = new System.Windows.Forms.MenuItem();
            this.notifyIconSystemTray = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuSystemTray = new System.Windows.Forms.ContextMenu();
            this.menuItemContextOpen = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItemContextExit = new System.Windows.Forms.MenuItem();
            this.toolTipTask = new System.Windows.Forms.ToolTip(this.components);
            this.timerAutoSave = new System.Timers.Timer();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.statusBarPanelStatus = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanelCurrentTasks = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanelTotalTasks = new System.Windows.Forms.StatusBarPanel();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.printPreviewDialog1 = new System.Windows.Forms.PrintPreviewDialog();
            ((System.ComponentModel.ISupportInitialize)(this.timerAutoSave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelCurrentTasks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelTotalTasks)).BeginInit();
            this.SuspendLayout();
            // 
            // tvTaskExplorer
            // 
            this.tvTaskExplorer.AllowDrop = true;
            this.tvTaskExplorer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.tvTaskExplorer.CheckBoxes = true;
            this.tvTaskExplorer.ContextMenu = this.contextMenuExplorer;
            this.tvTaskExplorer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tvTaskExplorer.FullRowSelect = true;
            this.tvTaskExplorer.HideSelection = false;
            this.tvTaskExplorer.ImageList = this.imageListNodes;
            this.tvTaskExplorer.LabelEdit = true;
            this.tvTaskExplorer.Location = new System.Drawing.Point(8, 8);
            this.tvTaskExplorer.Name = "tvTaskExplorer";
            this.tvTaskExplorer.Size = new System.Drawing.Size(384, 600);
            this.tvTaskExplorer.TabIndex = 0;
            this.tvTaskExplorer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvTaskExplorer_KeyDown);
            this.tvTaskExplorer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvTaskExplorer_MouseDown);
            this.tvTaskExplorer.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvTaskExplorer_AfterCheck);
            this.tvTaskExplorer.DragOver += new System.Windows.Forms.DragEventHandler(this.tvTaskExplorer_DragOver);
            this.tvTaskExplorer.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tvTaskExplorer_KeyUp);
            this.tvTaskExplorer.DoubleClick += new System.EventHandler(this.tvTaskExplorer_DoubleClick);
            this.tvTaskExplorer.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvTaskExplorer_AfterSelect);
            this.tvTaskExplorer.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvTaskExplorer_AfterLabelEdit);
            this.tvTaskExplorer.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvTaskExplorer_BeforeCheck);
            this.tvTaskExplorer.DragEnter += new System.Windows.Forms.DragEventHandler(this.tvTaskExplorer_DragEnter);
            this.tvTaskExplorer.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tvTaskExplorer_MouseMove);
            this.tvTaskExplorer.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvTaskExplorer_ItemDrag);
            this.tvTaskExplorer.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvTaskExplorer_BeforeLabelEdit);
            this.tvTaskExplorer.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvTaskExplorer_DragDrop);
            // 
            // contextMenuExplorer
            // 
            this.contextMenuExplorer.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemContextDetails,
            this.menuItemContextPriority,
            this.menuItem15,
            this.menuItemContextCopy,
            this.menuItemContextCut,
            this.menuItemContextPaste,
            this.menuItem17,
            this.menuItemContextExpandAll,
            this.menuItemContextCollapseAll,
            this.menuItemContextDelete,
            this.menuItemContextMenuLock});
            // 
            // menuItemContextDetails
            // 
            this.menuItemContextDetails.Enabled = false;
            this.menuItemContextDetails.Index = 0;
            this.menuItemContextDetails.Text = "Details";
            this.menuItemContextDetails.Click += new System.EventHandler(this.menuItemContextDetails_Click);
            // 
            // menuItemContextPriority
            // 
            this.menuItemContextPriority.Enabled = false;
            this.menuItemContextPriority.Index = 1;
            this.menuItemContextPriority.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemContextPriorityNone,
            this.menuItemContextPriorityLow,
            this.menuItemContextPriorityNormal,
            this.menuItemContextPriorityHigh,
            this.menuItemContextPriorityASAP});
            this.menuItemContextPriority.Text = "Priority...";
            this.menuItemContextPriority.Popup += new System.EventHandler(this.menuItemContextPriority_Popup);
            // 
            // menuItemContextPriorityNone
            // 
            this.menuItemContextPriorityNone.DefaultItem = true;
            this.menuItemContextPriorityNone.Index = 0;
            this.menuItemContextPriorityNone.RadioCheck = true;
            this.menuItemContextPriorityNone.Text = "None";
            this.menuItemContextPriorityNone.Click += new System.EventHandler(this.menuItemContextPriorityNone_Click);
            // 
            // menuItemContextPriorityLow
            // 
            this.menuItemContextPriorityLow.Index = 1;
            this.menuItemContextPriorityLow.RadioCheck = true;
            this.menuItemContextPriorityLow.Text = "Low";
            this.menuItemContextPriorityLow.Click += new System.EventHandler(this.menuItemContextPriorityLow_Click);
            // 
            // menuItemContextPriorityNormal
            // 
            this.menuItemContextPriorityNormal.Index = 2;
            this.menuItemContextPriorityNormal.RadioCheck = true;
            this.menuItemContextPriorityNormal.Text = "Normal";
            this.menuItemContextPriorityNormal.Click += new System.EventHandler(this.menuItemContextPriorityNormal_Click);
            // 
            // menuItemContextPriorityHigh
            // 
            this.menuItemContextPriorityHigh.Index = 3;
            this.menuItemContextPriorityHigh.RadioCheck = true;
            this.menuItemContextPriorityHigh.Text = "High";
            this.menuItemContextPriorityHigh.Click += new System.EventHandler(this.menuItemContextPriorityHigh_Click);
            // 
            // menuItemContextPriorityASAP
            // 
            this.menuItemContextPriorityASAP.Index = 4;
            this.menuItemContextPriorityASAP.RadioCheck = true;
            this.menuItemContextPriorityASAP.Text = "ASAP";
            this.menuItemContextPriorityASAP.Click += new System.EventHandler(this.menuItemContextPriorityASAP_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.Index = 2;
            this.menuItem15.Text = "-";
            // 
            // menuItemContextCopy
            // 
            this.menuItemContextCopy.Enabled = false;
            this.menuItemContextCopy.Index = 3;
            this.menuItemContextCopy.Text = "Copy";
            this.menuItemContextCopy.Click += new System.EventHandler(this.menuItemContextCopy_Click);
            // 
            // menuItemContextCut
            // 
            this.menuItemContextCut.Enabled = false;
            this.menuItemContextCut.Index = 4;
            this.menuItemContextCut.Text = "Cut";
            this.menuItemContextCut.Click += new System.EventHandler(this.menuItemContextCut_Click);
            // 
            // menuItemContextPaste
            // 
            this.menuItemContextPaste.Enabled = false;
            this.menuItemContextPaste.Index = 5;
            this.menuItemContextPaste.Text = "Paste";
            this.menuItemContextPaste.Click += new System.EventHandler(this.menuItemContextPaste_Click);
            // 
            // menuItem17
            // 
            this.menuItem17.Index = 6;
            this.menuItem17.Text = "-";
            // 
            // menuItemContextExpandAll
            // 
            this.menuItemContextExpandAll.Enabled = false;
            this.menuItemContextExpandAll.Index = 7;
            this.menuItemContextExpandAll.Text = "Expand All";
            this.menuItemContextExpandAll.Click += new System.EventHandler(this.menuItemContextExpandAll_Click);
            // 
            // menuItemContextCollapseAll
            // 
            this.menuItemContextCollapseAll.Enabled = false;
            this.menuItemContextCollapseAll.Index = 8;
            this.menuItemContextCollapseAll.Text = "Collapse All";
            this.menuItemContextCollapseAll.Click += new System.EventHandler(this.menuItemContextCollapseAll_Click);
            // 
            // menuItemContextDelete
            // 
            this.menuItemContextDelete.Enabled = false;
            this.menuItemContextDelete.Index = 9;
            this.menuItemContextDelete.Text = "Delete";
            this.menuItemContextDelete.Click += new System.EventHandler(this.menuItemContextDelete_Click);
            // 
            // menuItemContextMenuLock
            // 
            this.menuItemContextMenuLock.Enabled = false;
            this.menuItemContextMenuLock.Index = 10;
            this.menuItemContextMenuLock.Text = "Lock Task(s)";
            this.menuItemContextMenuLock.Visible = false;
            this.menuItemContextMenuLock.Click += new System.EventHandler(this.menuItemContextMenuLock_Click);
            // 
            // imageListNodes
            // 
            this.imageListNodes.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListNodes.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuDatabase,
            this.menuItem3,
            this.menuFilter,
            this.menuItemHelp});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFileNew,
            this.menuFileOpen,
            this.menuFileRecover,
            this.menuItem9,
            this.menuFileImport,
            this.menuItem5,
            this.menuFileSave,
            this.menuFileSaveAs,
            this.menuItem8,
            this.menuFilePageSetup,
            this.menuFilePrintPreview,
            this.menuFilePrint,
            this.menuItem6,
            this.menuItemFileRecentItems,
            this.menuItem2,
            this.menuFileExit});
            this.menuItem1.Text = "File";
            // 
            // menuFileNew
            // 
            this.menuFileNew.Index = 0;
            this.menuFileNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.menuFileNew.Text = "New";
            this.menuFileNew.Click += new System.EventHandler(this.menuFileNew_Click);
            // 
            // menuFileOpen
            // 
            this.menuFileOpen.Index = 1;
            this.menuFileOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.menuFileOpen.Text = "Open";
            this.menuFileOpen.Click += new System.EventHandler(this.menuFileOpen_Click);
            // 
            // menuFileRecover
            // 
            this.menuFileRecover.Index = 2;
            this.menuFileRecover.Text = "Recover";
            this.menuFileRecover.Click += new System.EventHandler(this.menuFileRecover_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 3;
            this.menuItem9.Text = "-";
            // 
            // menuFileImport
            // 
            this.menuFileImport.Index = 4;
            this.menuFileImport.Text = "Import from *.csv";
            this.menuFileImport.Click += new System.EventHandler(this.menuFileImport_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 5;
            this.menuItem5.Text = "-";
            // 
            // menuFileSave
            // 
            this.menuFileSave.Index = 6;
            this.menuFileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.menuFileSave.Text = "Save";
            this.menuFileSave.Click += new System.EventHandler(this.menuFileSave_Click);
            // 
            // menuFileSaveAs
            // 
            this.menuFileSaveAs.Index = 7;
            this.menuFileSaveAs.Text = "Save As";
            this.menuFileSaveAs.Click += new System.EventHandler(this.menuFileSaveAs_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 8;
            this.menuItem8.Text = "-";
            // 
            // menuFilePageSetup
            // 
            this.menuFilePageSetup.Index = 9;
            this.menuFilePageSetup.Text = "Page Setup";
            this.menuFilePageSetup.Click += new System.EventHandler(this.menuFilePageSetup_Click);
            // 
            // menuFilePrintPreview
            // 
            this.menuFilePrintPreview.Index = 10;
            this.menuFilePrintPreview.Text = "Print Preview";
            this.menuFilePrintPreview.Click += new System.EventHandler(this.menuFilePrintPreview_Click);
            // 
            // menuFilePrint
            // 
            this.menuFilePrint.Index = 11;
            this.menuFilePrint.Text = "Print";
            this.menuFilePrint.Click += new System.EventHandler(this.menuFilePrint_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 12;
            this.menuItem6.Text = "-";
            // 
            // menuItemFileRecentItems
            // 
            this.menuItemFileRecentItems.Enabled = false;
            this.menuItemFileRecentItems.Index = 13;
            this.menuItemFileRecentItems.Text = "Recent Files";
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 14;
            this.menuItem2.Text = "-";
            // 
            // menuFileExit
            // 
            this.menuFileExit.Index = 15;
            this.menuFileExit.Text = "Exit";
            this.menuFileExit.Click += new System.EventHandler(this.menuFileExit_Click);
            // 
            // menuDatabase
            // 
            this.menuDatabase.Enabled = false;
            this.menuDatabase.Index = 1;
            this.menuDatabase.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuDatabaseConnection,
            this.menuItem10,
            this.menuDatabaseOpenData,
            this.menuDatabaseSaveData});
            this.menuDatabase.Text = "Database";
            this.menuDatabase.Visible = false;
            // 
            // menuDatabaseConnection
            // 
            this.menuDatabaseConnection.Index = 0;
            this.menuDatabaseConnection.Text = "Connection";
            this.menuDatabaseConnection.Click += new System.EventHandler(this.menuDatabaseConnection_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 1;
            this.menuItem10.Text = "-";
            // 
            // menuDatabaseOpenData
            // 
            this.menuDatabaseOpenData.Index = 2;
            this.menuDatabaseOpenData.Text = "Open Data";
            this.menuDatabaseOpenData.Click += new System.EventHandler(this.menuDatabaseOpenData_Click);
            // 
            // menuDatabaseSaveData
            // 
            this.menuDatabaseSaveData.Index = 3;
            this.menuDatabaseSaveData.Text = "Save  Data";
            this.menuDatabaseSaveData.Click += new System.EventHandler(this.menuDatabaseSaveData_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuEditNewTask,
            this.menuEditDeleteTask,
            this.menuItem4,
            this.menuEditCut,
            this.menuEditCopy,
            this.menuEditPaste,
            this.menuItem7,
            this.menuEditOptions});
            this.menuItem3.Text = "Edit";
            // 
            // menuEditNewTask
            // 
            this.menuEditNewTask.Index = 0;
            this.menuEditNewTask.Shortcut = System.Windows.Forms.Shortcut.Ins;
            this.menuEditNewTask.Text = "New Task";
            this.menuEditNewTask.Click += new System.EventHandler(this.menuEditNewTask_Click);
            // 
            // menuEditDeleteTask
            // 
            this.menuEditDeleteTask.Index = 1;
            this.menuEditDeleteTask.Shortcut = System.Windows.Forms.Shortcut.CtrlDel;
            this.menuEditDeleteTask.Text = "Delete Task";
            this.menuEditDeleteTask.Click += new System.EventHandler(this.menuEditDeleteTask_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 2;
            this.menuItem4.Text = "-";
            // 
            // menuEditCut
            // 
            this.menuEditCut.Enabled = false;
            this.menuEditCut.Index = 3;
            this.menuEditCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            this.menuEditCut.Text = "Cut";
            this.menuEditCut.Click += new System.EventHandler(this.menuEditCut_Click);
            // 
            // menuEditCopy
            // 
            this.menuEditCopy.Enabled = false;
            this.menuEditCopy.Index = 4;
            this.menuEditCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.menuEditCopy.Text = "Copy";
            this.menuEditCopy.Click += new System.EventHandler(this.menuEditCopy_Click);
            // 
            // menuEditPaste
            // 
            this.menuEditPaste.Enabled = false;
            this.menuEditPaste.Index = 5;
            this.menuEditPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.menuEditPaste.Text = "Paste";
            this.menuEditPaste.Click += new System.EventHandler(this.menuEditPaste_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 6;
            this.menuItem7.Text = "-";
            // 
            // menuEditOptions
            // 
            this.menuEditOptions.Index = 7;
            this.menuEditOptions.Text = "Options";
            this.menuEditOptions.Click += new System.EventHandler(this.menuEditOptions_Click);
            // 
            // menuFilter
            // 
            this.menuFilter.Enabled = false;
            this.menuFilter.Index = 3;
            this.menuFilter.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFilterPriority,
            this.menuFilterStatus});
            this.menuFilter.Text = "Filter";
            this.menuFilter.Visible = false;
            // 
            // menuFilterPriority
            // 
            this.menuFilterPriority.Index = 0;
            this.menuFilterPriority.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFilterPriorityNone,
            this.menuFilterPriorityLow,
            this.menuFilterPriorityNormal,
            this.menuFilterPriorityHigh,
            this.menuFilterPriorityASAP,
            this.menuFilterPriorityAll});
            this.menuFilterPriority.Text = "Priority";
            // 
            // menuFilterPriorityNone
            // 
            this.menuFilterPriorityNone.Index = 0;
            this.menuFilterPriorityNone.RadioCheck = true;
            this.menuFilterPriorityNone.Text = "None";
            this.menuFilterPriorityNone.Click += new System.EventHandler(this.menuFilterPriorityNone_Click);
            // 
            // menuFilterPriorityLow
            // 
            this.menuFilterPriorityLow.Index = 1;
            this.menuFilterPriorityLow.RadioCheck = true;
            this.menuFilterPriorityLow.Text = "Low";
            this.menuFilterPriorityLow.Click += new System.EventHandler(this.menuFilterPriorityLow_Click);
            // 
            // menuFilterPriorityNormal
            // 
            this.menuFilterPriorityNormal.Index = 2;
            this.menuFilterPriorityNormal.RadioCheck = true;
            this.menuFilterPriorityNormal.Text = "Normal";
            this.menuFilterPriorityNormal.Click += new System.EventHandler(this.menuFilterPriorityNormal_Click);
            // 
            // menuFilterPriorityHigh
            // 
            this.menuFilterPriorityHigh.Index = 3;
            this.menuFilterPriorityHigh.RadioCheck = true;
            this.menuFilterPriorityHigh.Text = "High";
            this.menuFilterPriorityHigh.Click += new System.EventHandler(this.menuFilterPriorityHigh_Click);
            // 
            // menuFilterPriorityASAP
            // 
            this.menuFilterPriorityASAP.Index = 4;
            this.menuFilterPriorityASAP.RadioCheck = true;
            this.menuFilterPriorityASAP.Text = "ASAP";
            this.menuFilterPriorityASAP.Click += new System.EventHandler(this.menuFilterPriorityASAP_Click);
            // 
            // menuFilterPriorityAll
            // 
            this.menuFilterPriorityAll.Index = 5;
            this.menuFilterPriorityAll.RadioCheck = true;
            this.menuFilterPriorityAll.Text = "All";
            this.menuFilterPriorityAll.Click += new System.EventHandler(this.menuFilterPriorityAll_Click);
            // 
            // menuFilterStatus
            // 
            this.menuFilterStatus.Index = 1;
            this.menuFilterStatus.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFilterStatusOpen,
            this.menuFilterStatusClosed,
            this.menuFilterStatusAll});
            this.menuFilterStatus.Text = "Status";
            // 
            // menuFilterStatusOpen
            // 
            this.menuFilterStatusOpen.Index = 0;
            this.menuFilterStatusOpen.RadioCheck = true;
            this.menuFilterStatusOpen.Text = "Open only";
            this.menuFilterStatusOpen.Click += new System.EventHandler(this.menuFilterStatusOpen_Click);
            // 
            // menuFilterStatusClosed
            // 
            this.menuFilterStatusClosed.Index = 1;
            this.menuFilterStatusClosed.RadioCheck = true;
            this.menuFilterStatusClosed.Text = "Closed only";
            this.menuFilterStatusClosed.Click += new System.EventHandler(this.menuFilterStatusClosed_Click);
            // 
            // menuFilterStatusAll
            // 
            this.menuFilterStatusAll.Index = 2;
            this.menuFilterStatusAll.RadioCheck = true;
            this.menuFilterStatusAll.Text = "All";
            this.menuFilterStatusAll.Click += new System.EventHandler(this.menuFilterStatusAll_Click);
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.Index = 4;
            this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemHelpHelp,
            this.menuItemHelpAbout});
            this.menuItemHelp.Text = "Help";
            // 
            // menuItemHelpHelp
            // 
            this.menuItemHelpHelp.Enabled = false;
            this.menuItemHelpHelp.Index = 0;
            this.menuItemHelpHelp.Text = "Help";
            // 
            // menuItemHelpAbout
            // 
            this.menuItemHelpAbout.Index = 1;
            this.menuItemHelpAbout.Text = "About";
            this.menuItemHelpAbout.Click += new System.EventHandler(this.menuItemHelpAbout_Click);
            // 
            // notifyIconSystemTray
            // 
            this.notifyIconSystemTray.ContextMenu = this.contextMenuSystemTray;
            this.notifyIconSystemTray.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconSystemTray.Icon")));
            this.notifyIconSystemTray.Text = "ToDo";
            this.notifyIconSystemTray.Visible = true;
            // 
            // contextMenuSystemTray
            // 
            this.contextMenuSystemTray.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemContextOpen,
            this.menuItem12,
            this.menuItemContextExit});
            // 
            // menuItemContextOpen
            // 
            this.menuItemContextOpen.Index = 0;
            this.menuItemContextOpen.Text = "Open";
            this.menuItemContextOpen.Click += new System.EventHandler(this.menuItemContextOpen_Click);
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 1;
            this.menuItem12.Text = "-";
            // 
            // menuItemContextExit
            // 
            this.menuItemContextExit.Index = 2;
            this.menuItemContextExit.Text = "Exit";
            this.menuItemContextExit.Click += new System.EventHandler(this.menuItemContextExit_Click);
            // 
            // timerAutoSave
            // 
            this.timerAutoSave.Enabled = true;
            this.timerAutoSave.Interval = 60000;
            this.timerAutoSave.SynchronizingObject = this;
            this.timerAutoSave.Elapsed += new System.Timers.ElapsedEventHandler(this.timerAutoSave_Elapsed);
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 616);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanelStatus,
            this.statusBarPanelCurrentTasks,
            this.statusBarPanelTotalTasks});
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(400, 22);
            this.statusBar1.TabIndex = 5;
            // 
            // statusBarPanelStatus
            // 
            this.statusBarPanelStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statusBarPanelStatus.Text = "Idle";
            this.statusBarPanelStatus.Width = 221;
            // 
            // statusBarPanelCurrentTasks
            // 
            this.statusBarPanelCurrentTasks.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statusBarPanelCurrentTasks.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.statusBarPanelCurrentTasks.Text = "0 / 100 (0%)";
            this.statusBarPanelCurrentTasks.Width = 75;
            // 
            // statusBarPanelTotalTasks
            // 
            this.statusBarPanelTotalTasks.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statusBarPanelTotalTasks.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.statusBarPanelTotalTasks.Text = "99 / 100 (99%)";
            this.statusBarPanelTotalTasks.ToolTipText = "Total tasks completed / Total Tasks ";
            this.statusBarPanelTotalTasks.Width = 88;
            // 
            // printDocument1
            // 
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            // 
            // printPreviewDialog1
            // 
            this.printPreviewDialog1.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.printPreviewDialog1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.printPreviewDialog1.ClientSize = new System.Drawing.Size(400, 300);
            this.printPreviewDialog1.Enabled = true;
            this.printPreviewDialog1.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog1.Icon")));
            this.printPreviewDialog1.Location = new System.Drawing.Point(198, 198);
            this.printPreviewDialog1.MinimumSize = new System.Drawing.Size(375, 250);
            this.printPreviewDialog1.Name = "printPreviewDialog1";
            this.printPreviewDialog1.TransparencyKey = System.Drawing.Color.Empty;
            this.printPreviewDialog1.Visible = false;
            // 
            // FormMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(400, 638);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.tvTaskExplorer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "FormMain";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ToDo";
            this.TopMost = true;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormMain_KeyDown);
            this.SizeChanged += new System.EventHandler(this.FormMain_SizeChanged);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FormMain_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.timerAutoSave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelCurrentTasks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelTotalTasks)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            // Starts a window only when no other copy of the program is running.
            if (null == PriorProcess())
            {
                FormMain formMain = new FormMain();
                // A single command-line argument is opened as a file. Without one, the most recent
                // file is reopened when that option is on and the list has an entry.
                if( args.Length == 1 ) {
                    formMain.SetStartupFile(args[0]);
                }
                else
                if(Session.StartupLoadLast && Session.GetRecentFile(0) != null ) {
                    formMain.SetStartupFile(Session.GetRecentFile(0));
                }
                // Runs the message loop until Application.Exit or the form closes.
                Application.Run(formMain);
            }
            else
            {
                // The second copy only shows a warning and then ends.
                MessageBox.Show("ToDo is already running! Please use that instance instead.", "ToDo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Returns true when the document has no unsaved changes or the user answers Yes. No is the
        /// default button, so pressing Enter keeps the current document.
        /// </summary>
        private bool CheckModifiedResponse() {
            if( Session.Document.Modified ) {
                DialogResult result;
                result = MessageBox.Show("Your current document has been modifed, are you sure?", "ToDo", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if( result == DialogResult.No ) {
                    return false;
                }
            }
            return true;
        }

        #region ToDo File Operations
        /// <summary>
        /// Unsaved changes are confirmed before the tree is replaced.
        /// </summary>
        private void menuFileNew_Click(object sender, System.EventArgs e) {
            if(CheckModifiedResponse()) {
                NewToDo();
            }
        }

        private void menuFileOpen_Click(object sender, System.EventArgs e) {
            if(CheckModifiedResponse()) {
                OpenFileDialog fileDlg = new OpenFileDialog();
                fileDlg.InitialDirectory    = "c://" ;
                fileDlg.Filter              = "ToDo Files (*.todo)|*.todo";
                fileDlg.RestoreDirectory    = true;

                if(fileDlg.ShowDialog() == DialogResult.OK) {
                    // The recent-file entry uses the document's stored filename, not the dialog's
                    // path.
                    if( OpenXML(fileDlg.FileName) ) {
                        Session.AddRecentFile(Session.Document.Filename);
                        UpdateRecentFileList();
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a target file and writes the document there. A failed write is reported in a
        /// message box.
        /// </summary>
        private void SaveToDoFileAs() {
            SaveFileDialog fileDlg = new SaveFileDialog();
            fileDlg.InitialDirectory= "C://";
            fileDlg.Filter          = "ToDo files (*.todo)|*.todo";
            fileDlg.RestoreDirectory= true;

            if(fileDlg.ShowDialog() == DialogResult.OK) {
                if(!SaveAsXML(fileDlg.FileName)) {
                    MessageBox.Show("Failed to save! Please ensure the destination is writable!", "ToDo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// A document with an empty filename has never been saved, so Save falls back to Save As.
        /// </summary>
        private void menuFileSave_Click(object sender, System.EventArgs e) {
            if( Session.Document.Filename.Length > 0 ) {
                if( !SaveXML() ) {
                    MessageBox.Show("Failed to save! Please ensure the destination is writable!", "ToDo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else {
                // this file does not exist, we will "save as" instead
                SaveToDoFileAs();
            }
        }

        private void menuFileSaveAs_Click(object sender, System.EventArgs e) {
            SaveToDoFileAs();
        }
        #endregion

        private void menuFileExit_Click(object sender, System.EventArgs e) {
            TerminateApplication();
        }

        #region Task Operations
        /// <summary>
        /// Makes selectedNode the task that commands act on; it must not be null. When the task
        /// changes, pending edits in the details form go to the old task before the field moves, so
        /// they are not applied to the new one.
        /// </summary>
        private void MakeTaskCurrent(TaskNode selectedNode) {
            if( _currentTaskNode != selectedNode ) {
                if( _formTaskDetails.Modified ) {
                    TransferTaskDetails(false);
                }
            }
            _currentTaskNode      = selectedNode;
            // Percentage of the task's subtasks that are done. For example, 1 of 3 gives 33.33,
            // which f0 shows as 33. A task with no subtasks shows 0.
            float fPercentComplete = _currentTaskNode.SubTaskCount > 0 ? ((float)_currentTaskNode.NumberCompleted / _currentTaskNode.SubTaskCount * 100.0f) : 0.0f;
            statusBarPanelCurrentTasks.Text = string.Format("{0} / {1} ({2}%)", _currentTaskNode.NumberCompleted, _currentTaskNode.SubTaskCount, fPercentComplete.ToString("f0"));

            // Loads the new task into the details form and clears its modified flag.
            TransferTaskDetails(true);
        
            // menus
            menuEditCopy.Enabled            = true;
            menuEditCut.Enabled             = true;
            menuItemContextCopy.Enabled     = true;
            menuItemContextCut.Enabled      = true;
            menuItemContextDelete.Enabled   = true;
            menuItemContextDetails.Enabled  = true;
            // Expand All and Collapse All are offered only when the task has children.
            menuItemContextExpandAll.Enabled= _currentTaskNode.Nodes.Count > 0;
            menuItemContextCollapseAll.Enabled = _currentTaskNode.Nodes.Count > 0;
            menuItemContextPriority.Enabled = true;
        }

        private void tvTaskExplorer_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
            MakeTaskCurrent((TaskNode)(e.Node));
        }

        /// <summary>
        /// Adds a "New Task" child under the current task, or under the root when there is none.
        /// </summary>
        private void AddNewTask() {
            TaskNode newTask = new TaskNode("New Task");
            if( _currentTaskNode != null ) {
                _currentTaskNode.Nodes.Add(newTask);
                // The parent is marked incomplete, since it now has an open subtask.
                _currentTaskNode.Complete = false;
                _currentTaskNode.UpdateTaskNode(false);

            }
            else {
                Session.Document.Root.Nodes.Add(newTask);
                Session.Document.Root.Complete = false;
                Session.Document.Root.UpdateTaskNode(false);
            }

            // The new task becomes current and selected. Selecting it raises AfterSelect, which
            // calls MakeTaskCurrent again with the same node.
            MakeTaskCurrent(newTask);
            tvTaskExplorer.SelectedNode = _currentTaskNode;
            UpdateStatusTotalTasks();
        }

        /// <summary>
        /// Removes the current task and adds a deep copy of it to the document's Deleted list.
        /// bForce skips the confirmation that is otherwise shown for a task with subtasks.
        /// _currentTaskNode still refers to the removed node afterward.
        /// </summary>
        private void DeleteTask(bool bForce) {
            // The root has no parent and is never deleted.
            if( _currentTaskNode != null && _currentTaskNode.Parent != null ) {
            
                if( !bForce && _currentTaskNode.Nodes.Count > 0 ) {
                    DialogResult result;
                    // Only tasks that have children ask for confirmation. Answering No leaves the
                    // tree unchanged.
                    result = MessageBox.Show("This task has several subtasks, are you sure you wish to delete it?", "Question", MessageBoxButtons.YesNo);
                    if( result == DialogResult.Yes ) {
                        _currentTaskNode.Parent.Nodes.Remove(_currentTaskNode);
                        _currentTaskNode.UpdateTaskNode(false);
                        Session.Document.Deleted.Nodes.Add( CopyTask(_currentTaskNode) );
                        UpdateStatusTotalTasks();
                    }
                }
                else {
                    _currentTaskNode.Parent.Nodes.Remove(_currentTaskNode);
                    // Cut, drag and move use this forced path, so each of them also adds a copy to
                    // Deleted.
                    Session.Document.Deleted.Nodes.Add( CopyTask(_currentTaskNode) );
                    _currentTaskNode.UpdateTaskNode(false);
                    UpdateStatusTotalTasks();
                }
            }
        }

        /// <summary>
        /// Adds the task and starts editing its label at once.
        /// </summary>
        private void menuEditNewTask_Click(object sender, System.EventArgs e) {
            AddNewTask();
            _currentTaskNode.BeginEdit();
        }

        /// <summary>
        /// Does nothing while a label is being edited.
        /// </summary>
        private void menuEditDeleteTask_Click(object sender, System.EventArgs e) {
            if( !_currentTaskNode.IsEditing ) {
                DeleteTask(false);
            }
        }
        #endregion

        #region Form Events
        private void textTaskNameChanged(object sender, System.EventArgs e) {
        }

        private void textTaskNotesChanged(object sender, System.EventArgs e) {
        }
        #endregion

        #region Document Operations
        public void NewToDo() {
            tvTaskExplorer.Nodes.Clear();
            tvTaskExplorer.Nodes.Add(new TaskNode("ToDo"));
            tvTaskExplorer.Nodes[0].Expand();
            tvTaskExplorer.Update();
            // The document's Root is the node in the tree itself, so edits in the tree change the
            // document directly.
            Session.Document = new Document((TaskNode)(tvTaskExplorer.Nodes[0]));
            MakeTaskCurrent(Session.Document.Root);

            tvTaskExplorer.Refresh();
            UpdateStatusTotalTasks();
        }
        #endregion

        /// <summary>
        /// After the user confirms discarding changes, the chosen CSV file replaces the current
        /// document.
        /// </summary>
        private void menuFileImport_Click(object sender, System.EventArgs e) {
            if(CheckModifiedResponse()) {
                OpenFileDialog fileDlg  = new OpenFileDialog();
                fileDlg.InitialDirectory    = "c://" ;
                fileDlg.Filter              = "Comma Separated Values (*.csv)|*.csv";
                fileDlg.RestoreDirectory    = true;

                if(fileDlg.ShowDialog() == DialogResult.OK) {
                    ImportFile(fileDlg.FileName);
                }
            }

        }

        /// <summary>
        /// Builds a new document from a CSV file whose first line is exactly the header
        /// "Categories","Subject","Notes". Each later line becomes a task under a top-level task
        /// named after its first field; that category task is created the first time its name
        /// appears.
        /// </summary>
        private void ImportFile(string sFileName) {
            string currd = System.IO.Directory.GetCurrentDirectory();
            string sNewFile = System.IO.Path.GetDirectoryName(sFileName);
            // The current directory is changed to the file's folder. It is restored after the read,
            // or when the read fails.
            System.IO.Directory.SetCurrentDirectory(sNewFile);

            // attempt to find the main document to load
            string sFilePath = sFileName;
            // When the path as given does not exist, it is tried again relative to the file's
            // folder, which is now the current directory. If neither exists, nothing is imported.
            if( !System.IO.File.Exists(sFilePath) ) {
                string curpath = System.IO.Directory.GetCurrentDirectory();
                sFilePath = curpath + "/" + sFilePath;
                if( !System.IO.File.Exists( sFilePath ) )
                    return;
            }

            System.IO.StreamReader srFile = null;
            try {
                // The old document is cleared before reading. With a different header line, the
                // result is an empty document.
                NewToDo();
                MakeTaskCurrent(Session.Document.Root);

                srFile = System.IO.File.OpenText(sFilePath);
                string sLine = srFile.ReadLine(); // skip header
                if( sLine == "\"Categories\",\"Subject\",\"Notes\"" ) {
                    char [] delim = {','};
                    TaskNode foundNode = null;
                    string [] bits;
                    while( (sLine = srFile.ReadLine() ) != null ) {
                        // All quote marks are removed before splitting on commas. For example,
                        // "Work","Call","x" becomes Work,Call,x, and bits[0] is Work.
                        sLine = sLine.Replace("\"", "");
                        bits = sLine.Split(delim);
                        // find this category, or create it
                        MakeTaskCurrent(Session.Document.Root);
                        foundNode = FindTaskNode(bits[0], _currentTaskNode);
                        if( foundNode == null ) {
                            // not found, add it
                            AddNewTask();
                            _currentTaskNode.Name = bits[0];
                            _currentTaskNode.UpdateTaskNode(false);
                            AddNewTask();
                        }
                        else {
                            // found the category, already here
                            MakeTaskCurrent(foundNode);
                            AddNewTask();
                        }
                        // The task created last is current, and ReadCSV fills it from the whole
                        // line.
                        _currentTaskNode.ReadCSV(sLine);
                    }
                }
                srFile.Close();

                // restore current directory
                System.IO.Directory.SetCurrentDirectory(currd);

                tvTaskExplorer.Update();
                MakeTaskCurrent(Session.Document.Root);
                UpdateStatusTotalTasks();
            }
            catch(Exception ex) {
                // On any failure, the reader is closed, the current directory is restored and the
                // status bar reports the failure. Whatever was read before the error stays in the
                // tree.
                if( srFile != null ) {
                    srFile.Close();
                }
                System.IO.Directory.SetCurrentDirectory(currd);
                statusBarPanelStatus.Text = "Import failed.";
                System.Console.WriteLine("Could not read file:");
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns the first direct child whose text equals sNodeName, or null. Grandchildren are
        /// not searched.
        /// </summary>
        private TaskNode FindTaskNode(string sNodeName, TaskNode searchNode) {
            foreach( TaskNode node in searchNode.Nodes ) {
                if( node.Text == sNodeName ) {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Deep copy: a new node with the same text and task data, and recursive copies of all
        /// subtasks. The copy belongs to no tree until it is added to one.
        /// </summary>
        private TaskNode CopyTask(TaskNode srcTask) {
            TaskNode cpyTask = new TaskNode(srcTask.Text);
            // base task
            cpyTask.SetTask(srcTask.BaseTask);
            // sub tasks
            foreach( TaskNode subtask in srcTask.Nodes ) {
                cpyTask.Nodes.Add( CopyTask(subtask) );
            }

            return cpyTask;
        }

        /// <summary>
        /// Pastes a new copy of the clipboard task as a child of the current task. It does nothing
        /// when either of them is missing.
        /// </summary>
        private void PasteClipboardTask() {
            if( _currentTaskNode != null && _clipboardTaskNode != null  ) {
                TaskNode newTask = CopyTask(_clipboardTaskNode);
                _currentTaskNode.Nodes.Add(newTask);
                newTask.UpdateTaskNode(true);
                _currentTaskNode.Expand();
            }
        }

        /// <summary>
        /// Copies the current task to the clipboard, enables Paste, then deletes the task without
        /// asking, even when it has subtasks.
        /// </summary>
        private void PerformCut() {
            // copy
            _clipboardTaskNode      = CopyTask(_currentTaskNode);
            // enable paste
            menuEditPaste.Enabled   = true;
            menuItemContextPaste.Enabled = true;
            // delete
            DeleteTask(true);
        }

        /// <summary>
        /// Copies the current task and its subtasks to the clipboard and enables Paste. The tree is
        /// not changed.
        /// </summary>
        private void PerformCopy() {
            // copy
            _clipboardTaskNode      = CopyTask(_currentTaskNode);
            // enable paste
            menuEditPaste.Enabled   = true;
            menuItemContextPaste.Enabled = true;
        }

        private void menuEditCut_Click(object sender, System.EventArgs e) {
            PerformCut();
        }

        private void menuEditCopy_Click(object sender, System.EventArgs e) {
            PerformCopy();
        }

        private void menuEditPaste_Click(object sender, System.EventArgs e) {
            PasteClipboardTask();
        }

        /// <summary>
        /// Moves the current task one place down among its siblings. The last sibling cannot move
        /// down.
        /// </summary>
        private void MoveTaskNodeDownTree() {
            if( _currentTaskNode != null && _currentTaskNode.Parent != null ) {
                if( _currentTaskNode.Index < _currentTaskNode.Parent.GetNodeCount(false) - 1 ) {
                    TaskNode pasteTask = CopyTask(_currentTaskNode);
                    // insert the new task in our parent's care
                    _currentTaskNode.Parent.Nodes.Insert(_currentTaskNode.Index + 2, pasteTask);
                    pasteTask.UpdateTaskNode(true);
                    // The forced delete removes the original and adds a copy of it to the Deleted
                    // list.
                    DeleteTask(true);
                    MakeTaskCurrent(pasteTask);
                    tvTaskExplorer.SelectedNode = _currentTaskNode;
                }
            }
        }

        /// <summary>
        /// Moves the current task one place up among its siblings. The first sibling cannot move
        /// up.
        /// </summary>
        private void MoveTaskNodeUpTree() {
            if( _currentTaskNode != null && _currentTaskNode.Parent != null ) {
                if( _currentTaskNode.Index > 0 ) {
                    TaskNode pasteTask = CopyTask(_currentTaskNode);
                    // insert the new task in our parent's care
                    _currentTaskNode.Parent.Nodes.Insert(_currentTaskNode.Index - 1, pasteTask);
                    pasteTask.UpdateTaskNode(true);
                    DeleteTask(true);
                    MakeTaskCurrent(pasteTask);
                    tvTaskExplorer.SelectedNode = _currentTaskNode;
                }
            }
        }

        /// <summary>
        /// Ctrl+Down and Ctrl+Up reorder the task, and Ctrl+Enter opens the details form. When Ctrl
        /// itself goes down, e.Control is already true, so the copy-drag flag is set here.
        /// </summary>
        private void tvTaskExplorer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            if( e.Control ) {
                switch( e.KeyCode ) {
                    case Keys.Down:
                        MoveTaskNodeDownTree();
                        break;
                    case Keys.Up:
                        MoveTaskNodeUpTree();
                        break;
                    case Keys.ControlKey:
                        _bdragCopyOperation = true;
                        break;
                    case Keys.Enter:
                        ShowTaskDetails();
                        break;
                    default:
                        break;
                }
            }
        }

        private void menuItemContextOpen_Click(object sender, System.EventArgs e) {
            Show();
            this.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Saves settings before exit: it closes the database connection, stores the window
        /// geometry, stores options and writes an autosave when both autosave options are on.
        /// </summary>
        private void ShutdownApplication() {

            Session.CloseConnection();

            // Geometry is stored only in the Normal state, so a minimized or hidden window does
            // not overwrite the saved position. The height is stored 20 less than the current
            // size.
            if( this.WindowState == FormWindowState.Normal ) {
                Size applicationSize    = this.Size;
                applicationSize.Height -= 20;
                Session.SetFormMainWindow(this.Location, applicationSize, this.WindowState);
            }

            Session.SetFormTaskDetailsWindow(_formTaskDetails.Location, _formTaskDetails.Size);

            Session.SetOptions();
            if( Session.AutoSaveExtension && Session.AutoSaveOnShutdown ) {
                AutoSaveXML();
            }

            // On Exit, log-off or shutdown the form is already closing, so the tray icon and form
            // are left for that close to handle.
            if( !_endSessionPending ) {
                notifyIconSystemTray.Visible = false;
		notifyIconSystemTray.Dispose();
                notifyIconSystemTray = null;
                this.Close();
            }

        }

        /// <summary>
        /// Sets the flag first, so the close that follows is not turned back into hiding to the
        /// tray.
        /// </summary>
        private void TerminateApplication() {
            // Exit is a real close, which FormMain_Closing must let through.
            _endSessionPending = true;
            ShutdownApplication();
            Application.Exit();
        }

        private void menuItemContextExit_Click(object sender, System.EventArgs e) {
            TerminateApplication();
        }

        private void menuItemContextDetails_Click(object sender, System.EventArgs e) {
            ShowTaskDetails();
        }

        private void menuItemContextCopy_Click(object sender, System.EventArgs e) {
            PerformCopy();
        }

        private void menuItemContextCut_Click(object sender, System.EventArgs e) {
            PerformCut();
        }

        private void menuItemContextPaste_Click(object sender, System.EventArgs e) {
            PasteClipboardTask();
        }

        private void menuItemContextDelete_Click(object sender, System.EventArgs e) {
            DeleteTask(false);
        }

        /// <summary>
        /// Shows the About box with its fixed version text.
        /// </summary>
        private void menuItemHelpAbout_Click(object sender, System.EventArgs e) {
            FormAbout aboutForm = new FormAbout();
            aboutForm.Version = "1.0.0.3";
            aboutForm.ShowDialog();
        }

        /// <summary>
        /// Places the details form at its stored position and size, reloads the current task into
        /// it and shows it without blocking.
        /// </summary>
        private void ShowTaskDetails() {
            _formTaskDetails.Location= Session.GetFormTaskDetailsWindowPosition();
            _formTaskDetails.Size    = Session.GetFormTaskDetailsWindowSize();
            TransferTaskDetails(true);
            _formTaskDetails.Show();
        }

        /// <summary>
        /// Double-click opens the details of the selected task.
        /// </summary>
        private void tvTaskExplorer_DoubleClick(object sender, System.EventArgs e) {
            if( ((TreeView)sender).SelectedNode != null ) {
                MakeTaskCurrent((TaskNode)((TreeView)sender).SelectedNode);
                ShowTaskDetails();
            }
        }

        /// <summary>
        /// Expands the current task and all of its descendants.
        /// </summary>
        private void menuItemContextExpandAll_Click(object sender, System.EventArgs e) {
            if( _currentTaskNode != null ) {
                _currentTaskNode.ExpandAll();
            }
        }

        /// <summary>
        /// Drop coordinates arrive in screen space and are converted to tree client space before
        /// the hit test.
        /// </summary>
        private void tvTaskExplorer_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {

            Point cp = new Point(e.X, e.Y);
            cp = tvTaskExplorer.PointToClient( cp );
            TaskNode dropNode       = (TaskNode)tvTaskExplorer.GetNodeAt( cp );
            // restore colours
            if( dropNode != null ) {
                dropNode.BackColor  = System.Drawing.Color.White;
                dropNode.ForeColor  = System.Drawing.Color.Black;
            }
            // The dragged copy's colours are reset along with the target's.
            _dragTaskNode.BackColor = System.Drawing.Color.White;
            _dragTaskNode.ForeColor = System.Drawing.Color.Black;

            // When the drop lands on a task, a further copy of the dragged task becomes that
            // task's child and the target becomes current.
            if( dropNode != null && dropNode != _dragTaskNode && dropNode != _dragTaskNode.Parent ) {
                MakeTaskCurrent( dropNode );
                TaskNode newTask        = CopyTask(_dragTaskNode);
                _currentTaskNode.Nodes.Add(newTask);
                newTask.UpdateTaskNode(true);
                _currentTaskNode.Expand();
                tvTaskExplorer.Update();
                // Clearing the field tells ItemDrag that the drop succeeded, so it must not put
                // the source back.
                _dragTaskNode       = null;
            }
        }

        /// <summary>
        /// Move is the default effect; Copy is used while Ctrl is held.
        /// </summary>
        private void tvTaskExplorer_DragEnter(object sender, System.Windows.Forms.DragEventArgs e) {
            e.Effect = _bdragCopyOperation ? DragDropEffects.Copy : DragDropEffects.Move;
        }

        /// <summary>
        /// Highlights the task under the pointer and removes the highlight from the one highlighted
        /// before, so only one task is highlighted at a time.
        /// </summary>
        private void tvTaskExplorer_DragOver(object sender, System.Windows.Forms.DragEventArgs e) {
            e.Effect = _bdragCopyOperation ? DragDropEffects.Copy : DragDropEffects.Move;

            Point cp = ((TreeView)(sender)).PointToClient( new Point(e.X, e.Y) );
            TaskNode dropNode = (TaskNode)tvTaskExplorer.GetNodeAt( cp );
            if( dropNode != null ) {
                // highlight original node
                dropNode.BackColor = System.Drawing.Color.DarkBlue;
                dropNode.ForeColor = System.Drawing.Color.White;
                // remove highlight from last
                if( _dragLastTaskNode != null && _dragLastTaskNode != dropNode ) {
                    _dragLastTaskNode.BackColor = System.Drawing.Color.White;
                    _dragLastTaskNode.ForeColor = System.Drawing.Color.Black;
                }
                _dragLastTaskNode = dropNode;
            }
        }

        private void tvTaskExplorer_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e) {
            // A copy is taken before the drag starts. For a move, the source is deleted
            // immediately, and the drop adds the copy back. A move that is not dropped onto a
            // task puts the source back where it stood.
            TreeNode parentNode = ((TaskNode)(e.Item)).Parent;
            // The parent and position are saved before the delete, so a drag that is not dropped
            // can put the node back where it stood.
            int nIndex = ((TaskNode)(e.Item)).Index;
            _dragTaskNode = CopyTask( (TaskNode)(e.Item) );
            if( !_bdragCopyOperation ) {
                MakeTaskCurrent((TaskNode)(e.Item));
                DeleteTask(true);
            }
            // DoDragDrop returns only when the drag ends, so DragDrop has already run by the next
            // line.
            DoDragDrop(e.Item, DragDropEffects.Move | DragDropEffects.Copy);
            // The node still exists but is outside any tree, so this was a move with no drop. It
            // goes back to its old place, and the copy that DeleteTask added as the last Deleted
            // entry is removed.
            if( _dragTaskNode != null && ((TaskNode)(e.Item)).TreeView == null ) {
                parentNode.Nodes.Insert(nIndex, (TaskNode)(e.Item));
                Session.Document.Deleted.Nodes.RemoveAt(Session.Document.Deleted.Nodes.Count - 1);
                UpdateStatusTotalTasks();
            }
            _dragTaskNode = null;
        }

        /// <summary>
        /// The menu item's text is the file path, so that text is what gets opened.
        /// </summary>
        private void menuItemFileRecentItem_Click(object sender, System.EventArgs e) {
            if(CheckModifiedResponse()) {
                if( OpenXML( ((MenuItem)sender).Text ) ) {
                    Session.AddRecentFile(Session.Document.Filename);
                    UpdateRecentFileList();
                }
            }
        }

        /// <summary>
        /// Rebuilds the submenu from the stored recent files and skips empty entries. The submenu
        /// is disabled when there are none.
        /// </summary>
        private void UpdateRecentFileList() {
            menuItemFileRecentItems.MenuItems.Clear();
            for(int i = 0 ; i < Session.RecentFileListLength ; i++ ){
                string sFilename = Session.GetRecentFile(i);
                if( sFilename != null && sFilename.Length > 0 ) {
                    EventHandler eventHandler = new EventHandler(this.menuItemFileRecentItem_Click);
                    MenuItem menuItem = new MenuItem(sFilename, eventHandler);
                    menuItemFileRecentItems.MenuItems.Add(i, menuItem);
                }
            }
            menuItemFileRecentItems.Enabled = menuItemFileRecentItems.MenuItems.Count > 0;
        }

        /// <summary>
        /// The tooltip shows the Tag text of the task under the pointer and is cleared when there
        /// is no task or no Tag. It is set only when the text differs from the one shown.
        /// </summary>
        private void tvTaskExplorer_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            TaskNode htNode = (TaskNode)tvTaskExplorer.GetNodeAt(e.X, e.Y);
            if( htNode != null ) {
                if( htNode.Tag != null ) {
                    if(htNode.Tag.ToString() != toolTipTask.GetToolTip(tvTaskExplorer)) {
                        toolTipTask.SetToolTip(tvTaskExplorer, htNode.Tag.ToString());
                    }
                }
                else {
                    toolTipTask.SetToolTip(tvTaskExplorer, "");
                }
            }
            else {
                toolTipTask.SetToolTip(tvTaskExplorer, "");
            }
        }

        /// <summary>
        /// Checks the priority entry that matches the current task. "Normal" corresponds to
        /// ePriority.Medium.
        /// </summary>
        private void UpdateContextMenuTaskPriority() {
            menuItemContextPriorityNone.Checked     = _currentTaskNode.Priority == Task.ePriority.None;
            menuItemContextPriorityLow.Checked      = _currentTaskNode.Priority == Task.ePriority.Low;
            menuItemContextPriorityNormal.Checked   = _currentTaskNode.Priority == Task.ePriority.Medium;
            menuItemContextPriorityHigh.Checked     = _currentTaskNode.Priority == Task.ePriority.High;
            menuItemContextPriorityASAP.Checked     = _currentTaskNode.Priority == Task.ePriority.ASAP;
        }

        private void menuItemContextPriorityNone_Click(object sender, System.EventArgs e) {
            _currentTaskNode.Priority = Task.ePriority.None;
            UpdateContextMenuTaskPriority();
        }

        private void menuItemContextPriorityLow_Click(object sender, System.EventArgs e) {
            _currentTaskNode.Priority = Task.ePriority.Low;
            UpdateContextMenuTaskPriority();
        }

        private void menuItemContextPriorityNormal_Click(object sender, System.EventArgs e) {
            _currentTaskNode.Priority = Task.ePriority.Medium;
            UpdateContextMenuTaskPriority();
        }

        private void menuItemContextPriorityHigh_Click(object sender, System.EventArgs e) {
            _currentTaskNode.Priority = Task.ePriority.High;
            UpdateContextMenuTaskPriority();
        }

        private void menuItemContextPriorityASAP_Click(object sender, System.EventArgs e) {
            _currentTaskNode.Priority = Task.ePriority.ASAP;
            UpdateContextMenuTaskPriority();
        }

        /// <summary>
        /// Refreshed each time the submenu opens, so it reflects the current task.
        /// </summary>
        private void menuItemContextPriority_Popup(object sender, System.EventArgs e) {
            UpdateContextMenuTaskPriority();
        }

        /// <summary>
        /// true copies the current task into the details form; false copies the form back into the
        /// task. Start and Duration are written back, while End is only loaded into the form. The
        /// form's modified flag is cleared either way, so the same edits are not applied twice.
        /// </summary>
        private void TransferTaskDetails(bool bToForm) {
            if( bToForm ) {
                _formTaskDetails.TaskName   = _currentTaskNode.Name;
                _formTaskDetails.TaskNotes  = _currentTaskNode.Notes;
                _formTaskDetails.Priority   = (int)_currentTaskNode.Priority;
                _formTaskDetails.TaskStart  = _currentTaskNode.Start;
                _formTaskDetails.TaskEnd    = _currentTaskNode.End;
            }
            else {
                _currentTaskNode.Name       = _formTaskDetails.TaskName;
                _currentTaskNode.Notes      = _formTaskDetails.TaskNotes;
                _currentTaskNode.Priority   = (Task.ePriority)_formTaskDetails.Priority;
                _currentTaskNode.Start      = _formTaskDetails.TaskStart;
                _currentTaskNode.Duration   = _formTaskDetails.Duration;
            }
            _formTaskDetails.Modified   = false;
        }

        private void SetCurrentDocumentFilename() {
            // update the title
            this.Text  = "ToDo : ";
            this.Text += Session.Document.Filename;
        }

        /// <summary>
        /// Stores the connection string only when the dialog is confirmed.
        /// </summary>
        private void menuDatabaseConnection_Click(object sender, System.EventArgs e) {
            DatabaseConnection databaseDialog = new DatabaseConnection();
            if( databaseDialog.ShowDialog(this) == DialogResult.OK ) {
                Session.ConnectionString = databaseDialog.Connection;
            }
        }

        /// <summary>
        /// Autosaves only when a period is set and the document already has a filename. The timer's
        /// interval comes from the Options dialog.
        /// </summary>
        private void timerAutoSave_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
            if( Session.AutoSavePeriod > 0 && Session.Document.Filename.Length > 0 ) {
                AutoSaveXML();
            }
        }

        private void AutoSaveXML() {
            string sFilename       = Session.Document.Filename;
            string sFilenameAuto   = sFilename;
            if( Session.AutoSaveExtension ) {
                sFilenameAuto     += ".autosave";
            }
            SaveAsXML(sFilenameAuto);
        }

        /// <summary>
        /// Loads an XML task file into a fresh document and returns whether it succeeded. The
        /// current directory is moved to the file's folder during the load; GetFullPath lets a
        /// relative name resolve first.
        /// </summary>
        public bool OpenXML(string sFile) {

            // Set the working directory.
            statusBarPanelStatus.Text = "Loading file...";
            string currd = Directory.GetCurrentDirectory();
            string sFolder = Path.GetDirectoryName(Path.GetFullPath(sFile));
            Directory.SetCurrentDirectory(sFolder);

            // attempt to find the main document to load
            string sFilePath = sFile;
            // When the path as given does not exist, it is retried relative to the folder. Failing
            // that, the current document is left untouched.
            if( !File.Exists(sFilePath) ) {
                string curpath = Directory.GetCurrentDirectory();
                sFilePath = curpath + "/" + sFilePath;
                if( !File.Exists( sFilePath ) ) {
                    statusBarPanelStatus.Text = "Failed.";
                    return false;
                }
            }

            // The old tree is cleared only once the file is known to exist. ReadXML gets the
            // original argument.
            NewToDo();
            if( Session.Document.ReadXML(sFile) ) {
                // set local directory path
                Directory.SetCurrentDirectory(currd);
                // Selects and expands the task that is current after the load, then refreshes the
                // title and totals.
                tvTaskExplorer.SelectedNode = _currentTaskNode;
                tvTaskExplorer.SelectedNode.Expand();
                tvTaskExplorer.Update();

                SetCurrentDocumentFilename();
                UpdateStatusTotalTasks();

                statusBarPanelStatus.Text = "Loaded OK.";
                return true;
            }
            else {
                // On a failed load, the new document made above stays.
                statusBarPanelStatus.Text = "Load failed.";    
                return false;
            }
        }
        /// <summary>
        /// Writes the document to its current file. On success the title is refreshed.
        /// </summary>
        public bool SaveXML() {
            statusBarPanelStatus.Text = string.Format("Saving to {0}...", Session.Document.Filename);
            if( Session.Document.SaveXML("") ) {
                SetCurrentDocumentFilename();

                statusBarPanelStatus.Text = "Saved OK.";
                return true;
            }
            else {
                statusBarPanelStatus.Text = "Save failed.";
                return false;
            }
        }

        /// <summary>
        /// Writes the document to sFilename. The title is refreshed from the document's filename
        /// after a successful write.
        /// </summary>
        public bool SaveAsXML(string sFilename) {
            statusBarPanelStatus.Text = string.Format("Saving as {0}...", sFilename);
            if( Session.Document.SaveXML(sFilename) ) {
                SetCurrentDocumentFilename();
                statusBarPanelStatus.Text = "Saved OK.";
                return true;
            }
            else {
                statusBarPanelStatus.Text = "Save failed.";
                return false;
            }
        }

        private void menuEditOptions_Click(object sender, System.EventArgs e) {
            Options optionsDlg              = new Options();
            optionsDlg.AutoSaveExtension    = Session.AutoSaveExtension;
            optionsDlg.AutoSavePeriod       = Session.AutoSavePeriod;
            optionsDlg.AutoSaveOnShutdown   = Session.AutoSaveOnShutdown;
            optionsDlg.StartupLoadLast      = Session.StartupLoadLast;
            if( optionsDlg.ShowDialog() == DialogResult.OK ) {
                Session.AutoSaveExtension   = optionsDlg.AutoSaveExtension;
                Session.AutoSavePeriod      = optionsDlg.AutoSavePeriod;
                Session.AutoSaveOnShutdown  = optionsDlg.AutoSaveOnShutdown;
                Session.StartupLoadLast     = optionsDlg.StartupLoadLast;
                // The option is in minutes and the timer is in milliseconds. For example, 5 gives
                // 300000. A period of 0 turns auto-save off, and the timer keeps its interval.
                if( Session.AutoSavePeriod > 0 )
                    timerAutoSave.Interval  = Session.AutoSavePeriod * 60000;
            }
        }

        /// <summary>
        /// Releasing Ctrl ends copy-dragging; F2 starts label editing of the selected task.
        /// </summary>
        private void tvTaskExplorer_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
            switch( e.KeyCode ) {
                case Keys.ControlKey:
                    _bdragCopyOperation = false;
                    break;
                case Keys.F2:
                    if( tvTaskExplorer.SelectedNode != null ) {
                        tvTaskExplorer.SelectedNode.BeginEdit();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tracks Ctrl at form level too, so the copy flag follows Ctrl when the tree does not have
        /// focus.
        /// </summary>
        private void FormMain_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            if( e.Control ) {
                switch( e.KeyCode ) {
                    case Keys.ControlKey:
                        _bdragCopyOperation = true;
                        break;
                    default:
                        break;
                }
            }
        }

        private void FormMain_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
            if( e.Control ) {
                switch( e.KeyCode ) {
                    case Keys.ControlKey:
                        _bdragCopyOperation = false;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Connects, then uploads the document. A null Connection after ConnectToDatabase counts as
        /// a failed connection.
        /// </summary>
        private void menuDatabaseSaveData_Click(object sender, System.EventArgs e) {
            statusBarPanelStatus.Text = "Connecting to database...";
            Session.ConnectToDatabase();
            if( Session.Connection != null ) {
                statusBarPanelStatus.Text = "Uploading data...";
                if( Session.Document.SaveDatabase() ) {
                    statusBarPanelStatus.Text = "Uploaded OK.";
                }
                else {
                    statusBarPanelStatus.Text = "Undetermined error.";
                }
            }
            else {
                statusBarPanelStatus.Text = "Failed to connect.";
            }
        }

        /// <summary>
        /// After confirming, the tree is cleared before connecting. If the connection or download
        /// fails, the document stays empty.
        /// </summary>
        private void menuDatabaseOpenData_Click(object sender, System.EventArgs e) {
            if( CheckModifiedResponse() ) {
                NewToDo();

                statusBarPanelStatus.Text = "Connecting to database...";
                Session.ConnectToDatabase();
                if( Session.Connection != null ) {
                    statusBarPanelStatus.Text = "Downloading data...";
                    if( Session.Document.ReadDatabase() ) {
                        // Selects and expands the current task once the data is in.
                        tvTaskExplorer.SelectedNode = _currentTaskNode;
                        tvTaskExplorer.SelectedNode.Expand();
                        tvTaskExplorer.Update();
                        statusBarPanelStatus.Text = "Downloaded OK.";
                    }
                    else {
                        statusBarPanelStatus.Text = "Failed to download!";
                    }
                }
                else {
                    statusBarPanelStatus.Text = "Database connection failed!";
                }
            }
        }

        #region Printing
        /// <summary>
        /// Counts the task and, for expanded tasks, every visible descendant, matching the rows
        /// that printDocument_PrintTask walks. For example, an expanded root with 3 children, one
        /// of them expanded with 2 children, gives 1 + 3 + 2 = 6.
        /// </summary>
        private void ComputePagination(TaskNode task) {
            _nTasksToPrint++;
            if(task.IsExpanded) {
                foreach(TaskNode subNode in task.Nodes) {
                    ComputePagination(subNode);
                }
            }
        }

        /// <summary>
        /// Resets every counter before printing. _nLastTaskIndex = -1 makes the first page start at
        /// row 0.
        /// </summary>
        private void menuFilePrint_Click(object sender, System.EventArgs e) {
            PrintDialog    printDialog  = new PrintDialog();
            printDialog.Document        = printDocument1;
            printDocument1.DocumentName = Session.Document.Filename;
            DialogResult result         = printDialog.ShowDialog();
            if( result == DialogResult.OK ) {
                _nPages         = 0;
                _nPageNumber    = 0;
                _nTaskIndex     = 0;
                _nLastTaskIndex = -1;
                _nTasksToPrint  = 0;

                // Counts the rows starting from the root.
                ComputePagination(Session.Document.Root);

                Font tmp        = new System.Drawing.Font("Arial", 10.0f);
                // Tasks per page is the printable height divided by the line height. For example,
                // 1100 - 100 - 100 = 900 divided by about 16 gives 56 per page. Then 56 tasks
                // give 1 page, and 57 give 2.
                float fHeight   = _pageSettings.Bounds.Height - _pageSettings.Margins.Top - _pageSettings.Margins.Bottom;
                _nTasksPerPage  = (int)(fHeight / tmp.Height );
                // Integer ceiling division. When the printable height holds less than one line,
                // _nTasksPerPage is 0 and this divides by zero.
                _nPages         = (_nTasksToPrint + _nTasksPerPage - 1) / _nTasksPerPage;

                printDocument1.Print();
            }
        }

        /// <summary>
        /// Draws the task and its visible descendants in tree order, returning the y below the last
        /// row drawn. Rows with an index up to _nLastTaskIndex were printed earlier and are only
        /// counted. Once the page is full, calls return without counting, so _nTaskIndex ends at
        /// the first row not yet printed.
        /// </summary>
        private float printDocument_PrintTask(Graphics gfx, TaskNode task, float fx, float fy) {
            if(_nTasksThisPage < _nTasksPerPage) {
                Font font = null;
                // Tasks with subtasks are bold, and completed tasks are struck out.
                if( task.Nodes.Count == 0 ) {
                    if( task.Complete ) {
                        font = new System.Drawing.Font("Arial", 10.0f, FontStyle.Strikeout);
                    }
                    else {
                        font = new System.Drawing.Font("Arial", 10.0f);
                    }
                }
                else {
                    if( task.Complete ) {
                        font = new System.Drawing.Font("Arial", 10.0f, FontStyle.Strikeout | FontStyle.Bold);
                    }
                    else {
                        font = new System.Drawing.Font("Arial", 10.0f, FontStyle.Bold);
                    }
                }
                // On page 2, with _nLastTaskIndex 55, rows 0 to 55 are passed over and drawing
                // starts at row 56.
                if( _nTaskIndex > _nLastTaskIndex ) {
                    Brush brush = task.Complete ?  Brushes.Gray : Brushes.Black;
                    string outputString = task.Text;
                    if( task.Priority != Task.ePriority.None) {
                        // A set priority is added after the name using the enum's name, for
                        // example "Call [High]".
                        outputString += " [" + task.Priority + "]";
                    }
                    gfx.DrawString(outputString, font, brush, fx, fy);
                    fy += font.Height;
                    _nTasksThisPage++;
                }
                _nTaskIndex++;
                if(task.IsExpanded) {
                    foreach(TaskNode subNode in task.Nodes) {
                        // Each level is indented by one line height to the right.
                        fy = printDocument_PrintTask(gfx, subNode, fx + font.Height, fy);
                    }
                }
                font.Dispose();
            }
            return fy;
        }

        /// <summary>
        /// Called once per page. It draws a header above the top margin, the rows from the top
        /// margin down, and a rule at the bottom margin.
        /// </summary>
        private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e) {
            float fx        = e.MarginBounds.Left;
            float fy        = e.MarginBounds.Top;
            // Mono's printer pages measure in points, but the margins in hundredths of an inch.
            if( Type.GetType("Mono.Runtime") != null && !printDocument1.PrintController.IsPreview ) {
                // 0.72 scales hundredths of an inch to points, at 72 points per inch.
                e.Graphics.Transform = new System.Drawing.Drawing2D.Matrix(0.72f, 0, 0, 0.72f, 0, 0);
            }
            _nPageNumber++;
            // The page counters start again, so every page walks the tree from the root.
            _nTasksThisPage = 0;
            _nTaskIndex     = 0;

            string sOut     = "";

            Font tmp        = new System.Drawing.Font("Arial", 8.0f);
            Brush brush     = Brushes.Black;
            // The header sits two small-font lines above the top margin.
            fy             -= tmp.Height * 2;
            sOut            = string.Format("ToDo : {0}", Session.Document.Filename );
            e.Graphics.DrawString(sOut, tmp, brush, fx, fy);
            if( _nPages > 1 ) {
                sOut        = string.Format("{0} / {1}", _nPageNumber, _nPages);
                // The page number is right-aligned roughly, with each character taken as half a
                // line height wide.
                e.Graphics.DrawString(sOut, tmp, brush, e.MarginBounds.Right - sOut.Length * tmp.Height * 0.5f, fy);
            }
            fy             += tmp.Height * 1.5f;
            e.Graphics.DrawLine(new Pen(Brushes.Gray, 1.0f), fx, fy, e.MarginBounds.Right, fy);
            // Task rows start at the top margin, below the header rule.
            fy              = e.MarginBounds.Top;

            tmp.Dispose();
            printDocument_PrintTask(e.Graphics, Session.Document.Root, fx, fy);
            e.Graphics.DrawLine(new Pen(Brushes.Gray, 1.0f), e.MarginBounds.Left, e.MarginBounds.Bottom, e.MarginBounds.Right, e.MarginBounds.Bottom);

            // When not all tasks were reached, the last task reached is remembered and another
            // page is requested.
            if( _nTaskIndex < _nTasksToPrint ) {
                // For example, with 56 rows per page and 100 rows in all, page 1 ends with
                // _nTaskIndex 56, so page 2 resumes after row 55. Page 2 reaches 100 and asks for
                // no more pages.
                _nLastTaskIndex = _nTaskIndex - 1;
                e.HasMorePages  = true;
            }
        }

        #endregion

        /// <summary>
        /// Runs the same pagination as Print, then shows the preview dialog, which raises PrintPage
        /// for every page.
        /// </summary>
        private void menuFilePrintPreview_Click(object sender, System.EventArgs e) {

            printDocument1.DocumentName = Session.Document.Filename;

            _nPages         = 0;
            _nPageNumber    = 0;
            _nTaskIndex     = 0;
            _nLastTaskIndex = -1;
            _nTasksToPrint  = 0;

            ComputePagination(Session.Document.Root);

            Font tmp        = new System.Drawing.Font("Arial", 10.0f);
            float fHeight   = _pageSettings.Bounds.Height - _pageSettings.Margins.Top - _pageSettings.Margins.Bottom;
            _nTasksPerPage  = (int)(fHeight / tmp.Height );
            _nPages         = (_nTasksToPrint + _nTasksPerPage - 1) / _nTasksPerPage;
            // The document's controller is saved before the preview so it can be put back
            // afterward.
            System.Drawing.Printing.PrintController printController = printDocument1.PrintController;
            printPreviewDialog1.Document = printDocument1;
            printPreviewDialog1.ShowDialog();
            // Mono's preview leaves its own controller on the document, which Print would use.
            printDocument1.PrintController = printController;
        }

        /// <summary>
        /// The dialog edits the _pageSettings object itself. Confirming also applies it and the
        /// chosen printer to the print document.
        /// </summary>
        private void menuFilePageSetup_Click(object sender, System.EventArgs e) {
            PageSetupDialog pagSetupDialog  = new PageSetupDialog();
            pagSetupDialog.PageSettings     = _pageSettings;
            pagSetupDialog.PrinterSettings  = printDocument1.PrinterSettings;
            pagSetupDialog.AllowOrientation = true;
            pagSetupDialog.AllowMargins     = true;
            pagSetupDialog.AllowPrinter     = true;
            if( pagSetupDialog.ShowDialog() == DialogResult.OK ) {
                printDocument1.DefaultPageSettings  = _pageSettings;
                printDocument1.PrinterSettings      = pagSetupDialog.PrinterSettings;
            }
        }

        /// <summary>
        /// Loads an autosave file, then lets the document recover from it. The title and recent
        /// list are updated from the document's filename afterward.
        /// </summary>
        private void menuFileRecover_Click(object sender, System.EventArgs e) {

            if(CheckModifiedResponse()) {
                OpenFileDialog fileDlg  = new OpenFileDialog();
                fileDlg.InitialDirectory    = "c://" ;
                fileDlg.Filter              = "ToDo AutoSave Files (*.todo.autosave)|*.todo.autosave";
                fileDlg.RestoreDirectory    = true;

                if(fileDlg.ShowDialog() == DialogResult.OK) {
                    if( OpenXML(fileDlg.FileName) ) {
                        Session.Document.RecoverAutoSave();
                        SetCurrentDocumentFilename();
                        Session.AddRecentFile(Session.Document.Filename);
                        UpdateRecentFileList();
                    }
                }
            }
        }

        /// <summary>
        /// Checks the priority-filter entry that matches the document. "All" corresponds to
        /// ePriority.Last.
        /// </summary>
        private void UpdateMenuFilterPriority() {
            menuFilterPriorityNone.Checked = Session.Document.FilterPriority == Task.ePriority.None;
            menuFilterPriorityLow.Checked = Session.Document.FilterPriority == Task.ePriority.Low;
            menuFilterPriorityNormal.Checked = Session.Document.FilterPriority == Task.ePriority.Medium;
            menuFilterPriorityHigh.Checked = Session.Document.FilterPriority == Task.ePriority.High;
            menuFilterPriorityASAP.Checked = Session.Document.FilterPriority == Task.ePriority.ASAP;
            menuFilterPriorityAll.Checked = Session.Document.FilterPriority == Task.ePriority.Last;
        }

        private void menuFilterPriorityNone_Click(object sender, System.EventArgs e) {
            Session.Document.FilterPriority = Task.ePriority.None;
            UpdateMenuFilterPriority();
        }

        private void menuFilterPriorityLow_Click(object sender, System.EventArgs e) {
            Session.Document.FilterPriority = Task.ePriority.Low;
            UpdateMenuFilterPriority();
        }

        private void menuFilterPriorityNormal_Click(object sender, System.EventArgs e) {
            Session.Document.FilterPriority = Task.ePriority.Medium;
            UpdateMenuFilterPriority();
        }

        private void menuFilterPriorityHigh_Click(object sender, System.EventArgs e) {
            Session.Document.FilterPriority = Task.ePriority.High;
            UpdateMenuFilterPriority();
        }

        private void menuFilterPriorityASAP_Click(object sender, System.EventArgs e) {
            Session.Document.FilterPriority = Task.ePriority.ASAP;
            UpdateMenuFilterPriority();
        }

        private void menuFilterPriorityAll_Click(object sender, System.EventArgs e) {
            Session.Document.FilterPriority = Task.ePriority.Last;
            UpdateMenuFilterPriority();
        }

        /// <summary>
        /// Checks the status-filter entry that matches the document's filter.
        /// </summary>
        private void UpdateFilterStatusOpen() {
            menuFilterStatusOpen.Checked = Session.Document.FilterStatus == Document.eFilterCompleted.Open;
            menuFilterStatusClosed.Checked = Session.Document.FilterStatus == Document.eFilterCompleted.Closed;
            menuFilterStatusAll.Checked = Session.Document.FilterStatus == Document.eFilterCompleted.All;
        }

        private void menuFilterStatusOpen_Click(object sender, System.EventArgs e) {
            Session.Document.FilterStatus = Document.eFilterCompleted.Open;
            UpdateFilterStatusOpen();
        }

        private void menuFilterStatusClosed_Click(object sender, System.EventArgs e) {
            Session.Document.FilterStatus = Document.eFilterCompleted.Closed;
            UpdateFilterStatusOpen();
        }

        private void menuFilterStatusAll_Click(object sender, System.EventArgs e) {
            Session.Document.FilterStatus = Document.eFilterCompleted.All;
            UpdateFilterStatusOpen();
        }

        /// <summary>
        /// Shows the root's completed and total subtask counts. For example, 2 of 3 gives 66.67,
        /// shown as 67. With no subtasks it shows 0.
        /// </summary>
        private void UpdateStatusTotalTasks() {
            float fPercentComplete = Session.Document.Root.SubTaskCount > 0 ? ((float)Session.Document.Root.NumberCompleted / Session.Document.Root.SubTaskCount * 100.0f) : 0.0f;
            statusBarPanelTotalTasks.Text = string.Format("{0} / {1} ({2}%)", Session.Document.Root.NumberCompleted, Session.Document.Root.SubTaskCount, fPercentComplete.ToString("f0"));
        }

        /// <summary>
        /// Collapses only the current task; its descendants keep their own expanded state.
        /// </summary>
        private void menuItemContextCollapseAll_Click(object sender, System.EventArgs e) {
            if( _currentTaskNode != null ) {
                _currentTaskNode.Collapse();
            }
        }

        /// <summary>
        /// Toggles the lock on the current task; the menu entry is hidden and disabled by default.
        /// </summary>
        private void menuItemContextMenuLock_Click(object sender, System.EventArgs e) {
            if( _currentTaskNode != null ) {
                _currentTaskNode.ToggleLock();
            }
        }

        /// <summary>
        /// Cancels checking a task whose subtasks are not all done. For example, with 2 of 3 done
        /// the check is refused. Unchecking is always allowed.
        /// </summary>
        private void tvTaskExplorer_BeforeCheck(object sender, System.Windows.Forms.TreeViewCancelEventArgs e) {
            TaskNode node = (TaskNode)(e.Node);
            if( node.Checked == false && node.SubTaskCount > 0 && node.SubTaskCount != node.NumberCompleted ) {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Copies the check state into Complete, makes the task current and refreshes the totals.
        /// </summary>
        private void tvTaskExplorer_AfterCheck(object sender, TreeViewEventArgs e) {
            TaskNode node    = (TaskNode)(e.Node);
            node.Complete    = node.Checked;
            MakeTaskCurrent(node);

            UpdateStatusTotalTasks();
        }

        private void tvTaskExplorer_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e) {
        }

        /// <summary>
        /// A null Label means no new text was given, so the name is kept. The new name goes to the
        /// current task, which is then updated.
        /// </summary>
        private void tvTaskExplorer_AfterLabelEdit(object sender, NodeLabelEditEventArgs e) {
            if( e.Label != null ) {
                _currentTaskNode.Name = e.Label;
                _currentTaskNode.UpdateTaskNode(false);
            }
        }

        private void FormMain_SizeChanged(object sender, EventArgs e) {
        }

    } // class FormMain
} // namespace ToDo
