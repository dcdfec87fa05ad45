// JobTests.cs
//
// One test a job (shared/JOBS.md), through FormMain as the program joins it.

using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ToDo.Tests
{
	/// <summary>
	/// Inherits a fresh registry, Session and folder from FreshRegistry; the assembly's collection
	/// setting keeps these tests from running in parallel.
	/// </summary>
	public class JobTests : FreshRegistry
	{
		/// <summary>
		/// Only the direct children, joined with commas in tree order: a root holding A then B
		/// gives "A,B", and a task with none gives "".
		/// </summary>
		private static string Names( TreeNode node )
		{
			return string.Join( ",", node.Nodes.Cast<TreeNode>().Select( n => n.Text ) );
		}

		[Fact]
		public void Job01_StartWritesRegistryDefaultsAndShowsEmptyTree()
		{
			WithMain( m =>
			{
				Assert.Single( m.Tree.Nodes );
				Assert.Equal( "ToDo", m.Tree.Nodes[0].Text );
				Assert.Empty( m.Tree.Nodes[0].Nodes );
				Assert.Same( m.Tree.Nodes[0], m.Doc.Root );
				// FreshRegistry deleted the product key, so the form had to create its keys
				// afresh.
				Assert.True( Session.NewKeys );
			} );
			// The boolean options are stored as the strings "True" and "False", the period and
			// window places as ints, and Assert.Equal compares the boxed value with the same type.
			Assert.Equal( "True", Key( "Options" ).GetValue( "AutoSaveEnabled" ) );
			Assert.Equal( 1, Key( "Options" ).GetValue( "AutoSavePeriod" ) );
			Assert.Equal( "True", Key( "Options" ).GetValue( "AutoSaveOnShutdown" ) );
			Assert.Equal( "False", Key( "Options" ).GetValue( "StartupLoadLast" ) );
			Assert.Equal( 0, Key( @"FormMain\WindowPosition" ).GetValue( "X" ) );
			Assert.Equal( 0, Key( @"FormMain\WindowSize" ).GetValue( "Height" ) );
			// 336 by 378 is the Size set in FormTaskDetails' InitializeComponent.
			Assert.Equal( 336, Key( @"FormTaskDetails\WindowSize" ).GetValue( "Width" ) );
			Assert.Equal( 378, Key( @"FormTaskDetails\WindowSize" ).GetValue( "Height" ) );
			// Every recent-file slot is written, each as an empty string.
			for( int i = 0; i < Session.RecentFileListLength; i++ )
				Assert.Equal( "", Key( "RecentFileList" ).GetValue( "RecentFile" + i ) );
		}

		[Fact]
		public void Job01_StartOpensTheFileGivenElseTheLastOneWhenSet()
		{
			// Both files are saved from the empty document only so there are files to open.
			string sGiven = Path.Combine( Folder, "given.todo" ), sLast = Path.Combine( Folder, "last.todo" );
			WithMain( m =>
			{
				m.Form.SaveAsXML( sGiven );
				m.Form.SaveAsXML( sLast );
			} );
			// Runs Main with the arguments, notes the document's Filename once the message loop is
			// going, then exits through the menu so Main returns.
			Func<string[], string> start = args =>
			{
				string sOpened = null;
				StartProgram( args, m =>
				{
					sOpened = m.Doc.Filename;
					m.Get<MenuItem>( "menuFileExit" ).PerformClick();
				} );
				return sOpened;
			};
			Assert.Equal( sGiven, start( new[] { sGiven } ) );
			Directory.SetCurrentDirectory( Folder );
			// A relative name is kept as given, resolved against the current directory set on the
			// line before.
			Assert.Equal( "given.todo", start( new[] { "given.todo" } ) );
			Session.AddRecentFile( sLast );
			Session.AutoSaveOnShutdown = false;
			// With no argument and StartupLoadLast still false, the document has no file even
			// though a recent one is listed.
			Assert.Equal( "", start( new string[0] ) );
			Session.StartupLoadLast = true;
			Session.SetOptions();
			Assert.Equal( sLast, start( new string[0] ) );
		}

		[Fact]
		public void Job02_NewAsksFirstWhenModified()
		{
			WithMain( m =>
			{
				m.Add( "Keep me" );
				// Answer must be set up before the click, because the click blocks while the modal
				// question is up; No keeps the modified document.
				MainForm.Answer( DialogResult.No );
				m.Click( "menuFileNew" );
				Assert.Equal( "Keep me", Names( m.Doc.Root ) );

				MainForm.Answer( DialogResult.Yes );
				m.Click( "menuFileNew" );
				Assert.Empty( m.Doc.Root.Nodes );
				// With Yes the document is replaced: no tasks and not modified.
				Assert.False( m.Doc.Modified );
			} );
		}

		[Fact]
		public void Job03_NewTaskGoesUnderCurrentAndIsRenamedInPlace()
		{
			WithMain( m =>
			{
				TaskNode parent = m.Add( "Parent" );
				m.Click( "menuEditNewTask" );
				TaskNode task = m.Current;
				Assert.Same( parent, task.Parent );
				// New Task leaves the new node in label editing; typing into the visible edit box
				// and ending the edit without cancelling commits the name as the user's Enter
				// would.
				Assert.True( task.IsEditing );
				m.Tree.Controls.OfType<TextBox>().Single( t => t.Visible ).Text = "Buy milk";
				task.EndEdit( false );
				Assert.Equal( "Buy milk", task.Name );
				Assert.Equal( "Buy milk", task.Text );
			} );
		}

		[Fact]
		public void Job04_DeleteAsksForSubtasksAndKeepsTheTaskInDeleted()
		{
			WithMain( m =>
			{
				TaskNode parent = m.Add( "Parent" );
				m.Add( "Child" );
				m.Select( parent );
				// Deleting a task that has subtasks asks first, and No leaves the tree as it was.
				MainForm.Answer( DialogResult.No );
				m.Click( "menuItemContextDelete" );
				Assert.Equal( "Parent", Names( m.Doc.Root ) );

				MainForm.Answer( DialogResult.Yes );
				m.Click( "menuItemContextDelete" );
				Assert.Empty( m.Doc.Root.Nodes );
				// The task goes into Deleted whole, its subtasks with it.
				TaskNode deleted = (TaskNode)m.Doc.Deleted.Nodes[0];
				Assert.Equal( "Parent", deleted.Name );
				Assert.Equal( "Child", Names( deleted ) );

				// The root, current after New, stays.
				m.Select( m.Doc.Root );
				m.Click( "menuEditDeleteTask" );
				// Deleting the root is refused: it is still the tree's first node.
				Assert.Same( m.Doc.Root, m.Tree.Nodes[0] );
			} );
		}

		[Fact]
		public void Job05_CutCopyAndPasteCarryTheSubtasks()
		{
			WithMain( m =>
			{
				TaskNode a = m.Add( "A" );
				m.Add( "A1" );
				m.Select( m.Doc.Root );
				TaskNode b = m.Add( "B" );

				m.Select( a );
				// Copy leaves A in place; the paste puts a copy under B, A1 included.
				m.Click( "menuEditCopy" );
				m.Select( b );
				m.Click( "menuEditPaste" );
				Assert.Equal( "A", Names( b ) );
				Assert.Equal( "A1", Names( b.Nodes[0] ) );

				m.Select( a );
				m.Click( "menuItemContextCut" );
				// Cut takes A out at once; the paste under the root appends it after B, giving
				// "B,A".
				Assert.Equal( "B", Names( m.Doc.Root ) );
				m.Select( m.Doc.Root );
				m.Click( "menuItemContextPaste" );
				Assert.Equal( "B,A", Names( m.Doc.Root ) );
				Assert.Equal( "A1", Names( m.Doc.Root.Nodes[1] ) );
			} );
		}

		[Fact]
		public void Job06_CtrlUpAndDownMoveATaskAmongItsSiblings()
		{
			WithMain( m =>
			{
				foreach( string s in new[] { "A", "B", "C" } )
				{
					m.Select( m.Doc.Root );
					// High priority is set so the colour can be checked after the move.
					m.Add( s, Task.ePriority.High );
				}
				// The keys reach the tree through the form's command keys, as Mono routes them.
				Func<Keys, object> press = k => m.Call( "ProcessCmdKey", new Message(), Keys.Control | k );
				m.Select( (TaskNode)m.Doc.Root.Nodes[0] );
				// A moves one place down, stays current and keeps its priority colour.
				press( Keys.Down );
				Assert.Equal( "B,A,C", Names( m.Doc.Root ) );
				Assert.Equal( "A", m.Current.Name );
				Assert.Equal( Color.Red, m.Current.ForeColor );
				press( Keys.Down );
				Assert.Equal( "B,C,A", Names( m.Doc.Root ) );
				press( Keys.Down );
				// A third Down with A already last changes nothing.
				Assert.Equal( "B,C,A", Names( m.Doc.Root ) );
				press( Keys.Up );
				Assert.Equal( "B,A,C", Names( m.Doc.Root ) );
			} );
		}

		[Fact]
		public void Job07_DragMovesATaskAndCopiesItWithCtrl()
		{
			WithMain( m =>
			{
				foreach( string s in new[] { "A", "B", "C" } )
				{
					m.Select( m.Doc.Root );
					m.Add( s );
				}
				// A move dropped off the tree, or below its tasks, puts A back.
				TreeNode a = m.Doc.Root.Nodes[0], b = m.Doc.Root.Nodes[1];
				// Two drop targets for the failed move: the screen point 5,5 and 100 pixels below
				// C.
				foreach( string sTo in new[] { "5 5", m.At( m.Doc.Root.Nodes[2], 100 ) } )
				{
					// The drag is pressed on A, nudged 8 pixels to start it, moved to the target,
					// nudged 1 pixel more and released, with pauses between the steps.
					m.Xdo( "mousemove " + m.At( a ) + " mousedown 1 sleep 0.3 mousemove_relative 8 0 sleep 0.3 mousemove " + sTo + " sleep 0.3 mousemove_relative 0 1 sleep 0.3 mouseup 1" );
					Assert.Equal( "A,B,C", Names( m.Doc.Root ) );
					Assert.Empty( m.Doc.Deleted.Nodes );
				}

				// Moving A takes it out at once, so C then stands where B stood.
				m.Xdo( "mousemove " + m.At( a ) + " mousedown 1 sleep 0.3 mousemove_relative 8 0 sleep 0.3 mousemove " + m.At( b, 2 ) + " sleep 0.3 mousemove_relative 0 1 sleep 0.3 mouseup 1" );
				Assert.Equal( "B,C", Names( m.Doc.Root ) );
				// A ends as a subtask of the task under the pointer, not as its sibling.
				Assert.Equal( "A", Names( m.Doc.Root.Nodes[1] ) );

				b = m.Doc.Root.Nodes[0];
				// With Ctrl held, B is copied rather than moved: it stays at the root and its copy
				// follows A under C.
				m.Xdo( "mousemove " + m.At( b ) + " mousedown 1 sleep 0.3 keydown ctrl sleep 0.3 mousemove_relative 8 0 sleep 0.3 mousemove " + m.At( m.Doc.Root.Nodes[1], 2 ) + " sleep 0.3 mousemove_relative 0 1 sleep 0.3 mouseup 1 sleep 0.3 keyup ctrl" );
				Assert.Equal( "B,C", Names( m.Doc.Root ) );
				Assert.Equal( "A,B", Names( m.Doc.Root.Nodes[1] ) );
			} );
		}

		[Fact]
		public void Job08_TickingCompletesAndAParentWaitsForItsSubtasks()
		{
			WithMain( m =>
			{
				TaskNode parent = m.Add( "Parent" );
				TaskNode child = m.Add( "Child" );
				StatusBarPanel total = m.Get<StatusBarPanel>( "statusBarPanelTotalTasks" );

				// Ticking a parent with an unfinished subtask is undone: it stays unticked and
				// incomplete.
				parent.Checked = true;
				Assert.False( parent.Checked );
				Assert.False( parent.Complete );

				child.Checked = true;
				Assert.True( child.Complete );
				// The panel reads done / total (percent), the root not counted: one of the two
				// tasks gives 50%.
				Assert.Equal( "1 / 2 (50%)", total.Text );
				parent.Checked = true;
				Assert.True( parent.Complete );
				Assert.Equal( "2 / 2 (100%)", total.Text );
			} );
		}

		[Fact]
		public void Job09_PriorityFromTheContextMenuSetsColourAndIcon()
		{
			WithMain( m =>
			{
				TaskNode task = m.Add( "Urgent" );
				m.Click( "menuItemContextPriorityHigh" );
				Assert.Equal( Task.ePriority.High, task.Priority );
				Assert.Equal( Color.Red, task.ForeColor );
				Assert.Equal( 3, task.ImageIndex );
				// The priority mark in the context menu follows the task's priority, and moves off
				// High when Normal is chosen.
				Assert.True( m.Get<MenuItem>( "menuItemContextPriorityHigh" ).Checked );
				m.Click( "menuItemContextPriorityNormal" );
				Assert.Equal( Color.Orange, task.ForeColor );
				Assert.False( m.Get<MenuItem>( "menuItemContextPriorityHigh" ).Checked );
			} );
		}

		[Fact]
		public void Job10_DetailsAreWrittenBackOnSelectionMoveAndOnClose()
		{
			WithMain( m =>
			{
				TaskNode a = m.Add( "A" );
				m.Select( m.Doc.Root );
				TaskNode b = m.Add( "B" );
				FormTaskDetails details = m.Get<FormTaskDetails>( "_formTaskDetails" );

				m.Select( a );
				m.Click( "menuItemContextDetails" );
				Assert.True( details.Visible );
				Assert.Equal( "A", details.TaskName );
				details.TaskName = "A done";
				details.TaskNotes = "Line 1\r\nLine 2";
				details.Priority = (int)Task.ePriority.ASAP;
				details.TaskEnd = details.TaskStart.AddDays( 3 );
				// Moving the selection writes the details back into A: name, notes kept in Tag,
				// ASAP giving purple, and an end three days after the start.
				m.Select( b );
				Assert.Equal( "A done", a.Text );
				Assert.Equal( "Line 1\r\nLine 2", a.Tag );
				Assert.Equal( Color.Purple, a.ForeColor );
				Assert.Equal( 3, a.Duration );
				Assert.Equal( a.Start.AddDays( 3 ), a.End );
				Assert.Equal( "B", details.TaskName );

				details.TaskName = "B done";
				// A close hides the window and writes B back; the pump lets the close events run
				// first.
				details.Close();
				MainForm.Pump( 100 );
				Assert.Equal( "B done", b.Name );
				Assert.False( details.Visible );
				Assert.False( details.IsDisposed );
				// Ctrl+Enter on the tree shows the same hidden instance again, already filled with
				// B.
				m.Call( "tvTaskExplorer_KeyDown", m.Tree, new KeyEventArgs( Keys.Control | Keys.Enter ) );
				Assert.True( details.Visible );
				Assert.Equal( "B done", details.TaskName );
			} );
		}

		[Fact]
		public void Job11_ExpandAllAndCollapseAll()
		{
			WithMain( m =>
			{
				TaskNode a = m.Add( "A" );
				TaskNode a1 = m.Add( "A1" );
				m.Add( "A11" );
				// Both are collapsed first, so Expand All has to open the nested task too.
				a.Collapse();
				a1.Collapse();
				m.Select( a );
				m.Click( "menuItemContextExpandAll" );
				Assert.True( a.IsExpanded );
				Assert.True( a1.IsExpanded );
				m.Click( "menuItemContextCollapseAll" );
				Assert.False( a.IsExpanded );
			} );
		}

		[Fact]
		public void Job12_NotesShowAsATooltip()
		{
			WithMain( m =>
			{
				TaskNode a = m.Add( "A" );
				a.Notes = "Call Bob";
				m.Select( m.Doc.Root );
				TaskNode b = m.Add( "B" );
				ToolTip tip = m.Get<ToolTip>( "toolTipTask" );
				// A point 4 pixels inside a task's bounds hits that task; its notes become the
				// tree's tooltip.
				Point p = new Point( a.Bounds.X + 4, a.Bounds.Y + 4 );
				m.Call( "tvTaskExplorer_MouseMove", m.Tree, new MouseEventArgs( MouseButtons.None, 0, p.X, p.Y, 0 ) );
				Assert.Equal( "Call Bob", tip.GetToolTip( m.Tree ) );
				p = new Point( b.Bounds.X + 4, b.Bounds.Y + 4 );
				m.Call( "tvTaskExplorer_MouseMove", m.Tree, new MouseEventArgs( MouseButtons.None, 0, p.X, p.Y, 0 ) );
				// A task with no notes shows "No notes." instead.
				Assert.Equal( "No notes.", tip.GetToolTip( m.Tree ) );
			} );
		}

		[Fact]
		public void Job13_ALockedTaskRefusesEdits()
		{
			WithMain( m =>
			{
				TaskNode task = m.Add( "Fixed" );
				m.Click( "menuItemContextMenuLock" );
				Assert.True( task.Locked );
				m.Click( "menuItemContextPriorityHigh" );
				// While locked, both the priority click and the rename are ignored; the second
				// lock click unlocks it.
				m.Call( "tvTaskExplorer_AfterLabelEdit", m.Tree, new NodeLabelEditEventArgs( task, "Changed" ) );
				Assert.Equal( Task.ePriority.None, task.Priority );
				Assert.Equal( "Fixed", task.Name );
				m.Click( "menuItemContextMenuLock" );
				m.Click( "menuItemContextPriorityHigh" );
				Assert.Equal( Task.ePriority.High, task.Priority );
			} );
		}

		[Fact]
		public void Job14_SaveAsAndSaveWriteTheTodoFile()
		{
			string sFile = Path.Combine( Folder, "list.todo" );
			WithMain( m =>
			{
				// The ampersand and angle brackets must come out escaped in the file, as checked
				// at the end.
				m.Add( "Shopping" ).Notes = "Milk & <eggs>";
				m.Add( "Milk", Task.ePriority.High );
				MainForm.AnswerFile( sFile );
				m.Click( "menuFileSaveAs" );
				Assert.Contains( "name=\"Milk\"", File.ReadAllText( sFile ) );
				Assert.False( m.Doc.Modified );

				// Reopening gives the document a file name, so Save writes there without a dialog.
				Assert.True( m.Form.OpenXML( sFile ) );
				m.Select( (TaskNode)m.Doc.Root.Nodes[0] );
				m.Add( "Bread" );
				m.Click( "menuFileSave" );
			} );
			string sText = File.ReadAllText( sFile );
			Assert.Contains( "name=\"Bread\"", sText );
			Assert.Contains( "priority=\"High\"", sText );
			Assert.Contains( "Milk &amp; &lt;eggs&gt;", sText );
		}

		[Fact]
		public void Job15_OpenReadsTheFileAndAddsItToRecentFiles()
		{
			string sFile = Path.Combine( Folder, "open.todo" );
			// A hand-written file: progress 100 reads back as a ticked task.
			File.WriteAllText( sFile, "<?xml version=\"1.0\"?><todo version=\"0.0.1.0\"><task name=\"Home\" expand=\"true\">" +
				"<notes /><task name=\"Paint\" progress=\"100\" priority=\"Low\"><notes>White</notes></task></task></todo>" );
			WithMain( m =>
			{
				MainForm.AnswerFile( sFile );
				m.Click( "menuFileOpen" );
				Assert.Equal( "Home", m.Doc.Root.Text );
				TaskNode paint = (TaskNode)m.Doc.Root.Nodes[0];
				Assert.Equal( "Paint", paint.Text );
				Assert.True( paint.Checked );
				Assert.Equal( "White", paint.Notes );
				Assert.Equal( sFile, m.Doc.Filename );
				// The title carries the full path, and the file goes to the top of the recent list
				// and the recent menu.
				Assert.Equal( "ToDo : " + sFile, m.Form.Text );
				Assert.Equal( sFile, Session.GetRecentFile( 0 ) );
				Assert.Equal( sFile, m.Get<MenuItem>( "menuItemFileRecentItems" ).MenuItems[0].Text );
			} );
		}

		[Fact]
		public void Job15_AFileThatFailsToOpenLeavesANewDocumentToWorkOn()
		{
			string sBad = Path.Combine( Folder, "bad.todo" ), sFile = Path.Combine( Folder, "saved.todo" );
			File.WriteAllText( sBad, "not xml at all" );
			// Kept so the form can be checked after the program has ended.
			FormMain form = null;
			StartProgram( new string[0], m =>
			{
				form = m.Form;
				MainForm.AnswerFile( sBad );
				m.Click( "menuFileOpen" );
				// The failed load is reported in the status bar, and the document left behind can
				// still be added to and saved.
				Assert.Equal( "Load failed.", m.Get<StatusBarPanel>( "statusBarPanelStatus" ).Text );
				m.Add( "After the failure" );
				MainForm.AnswerFile( sFile );
				m.Click( "menuFileSaveAs" );
				m.Get<MenuItem>( "menuFileExit" ).PerformClick();
			} );
			Assert.True( form.IsDisposed );
			Assert.Contains( "name=\"After the failure\"", File.ReadAllText( sFile ) );
		}

		[Fact]
		public void Job16_RecentFilesReopenAFileAndMoveItToTheTop()
		{
			string sOld = Path.Combine( Folder, "old.todo" ), sNew = Path.Combine( Folder, "new.todo" );
			WithMain( m =>
			{
				m.Add( "Old task" );
				m.Form.SaveAsXML( sOld );
				m.Form.NewToDo();
				m.Form.SaveAsXML( sNew );
				Session.AddRecentFile( sOld );
				Session.AddRecentFile( sNew );
				// Rebuilds the recent-files menu from Session's list.
				m.Call( "UpdateRecentFileList" );
				MenuItem recent = m.Get<MenuItem>( "menuItemFileRecentItems" );
				Assert.True( recent.Enabled );
				recent.MenuItems.Cast<MenuItem>().Single( i => i.Text == sOld ).PerformClick();
				Assert.Equal( "Old task", Names( m.Doc.Root ) );
				Assert.Equal( sOld, Session.GetRecentFile( 0 ) );
				Assert.Equal( sNew, Session.GetRecentFile( 1 ) );
				Assert.Equal( sOld, recent.MenuItems[0].Text );
			} );
		}

		[Fact]
		public void Job17_AutoSaveWritesBesideTheFileAndRecoverOpensIt()
		{
			string sFile = Path.Combine( Folder, "auto.todo" );
			WithMain( m =>
			{
				m.Form.SaveAsXML( sFile );
				m.Form.OpenXML( sFile );
				m.Add( "Unsaved" );
				// The timer handler is called directly; it writes the .autosave copy beside the
				// file and leaves the file itself as saved.
				m.Call( "timerAutoSave_Elapsed", null, null );
				Assert.Contains( "name=\"Unsaved\"", File.ReadAllText( sFile + ".autosave" ) );
				Assert.DoesNotContain( "Unsaved", File.ReadAllText( sFile ) );

				m.Form.NewToDo();
				MainForm.AnswerFile( sFile + ".autosave" );
				m.Click( "menuFileRecover" );
				// Recovering opens the .autosave copy, yet the document takes the original file
				// name, without the suffix.
				Assert.Equal( "Unsaved", Names( m.Doc.Root ) );
				Assert.Equal( sFile, m.Doc.Filename );
				Assert.Equal( "ToDo : " + sFile, m.Form.Text );
				Assert.Equal( sFile, Session.GetRecentFile( 0 ) );
			} );
		}

		[Fact]
		public void Job18_ImportBuildsACategoryTreeFromCsv()
		{
			string sFile = Path.Combine( Folder, "tasks.csv" );
			// A header row, then one task a row; the categories become top-level tasks in the
			// order first seen, Home then Work, a quoted comma stays in the notes, and the two
			// characters /n become a line break.
			File.WriteAllLines( sFile, new[] { "\"Categories\",\"Subject\",\"Notes\"",
				"\"Home\",\"Paint\",\"White, two coats\"", "\"Work\",\"Report\",\"\"", "\"Home\",\"Fix tap\",\"Washer/nand seal\"" } );
			WithMain( m =>
			{
				MainForm.AnswerFile( sFile );
				m.Click( "menuFileImport" );
				Assert.Equal( "Home,Work", Names( m.Doc.Root ) );
				Assert.Equal( "Paint,Fix tap", Names( m.Doc.Root.Nodes[0] ) );
				Assert.Equal( "Report", Names( m.Doc.Root.Nodes[1] ) );
				Assert.Equal( "White, two coats", ( (TaskNode)m.Doc.Root.Nodes[0].Nodes[0] ).Notes );
				Assert.Equal( "Washer\r\nand seal", ( (TaskNode)m.Doc.Root.Nodes[0].Nodes[1] ).Notes );
			} );
		}

		[Fact]
		public void Job19_OptionsAreKeptThroughTheDialogAndTheRegistry()
		{
			WithMain( m =>
			{
				MainForm.Answer( DialogResult.Cancel, f => ( (Options)f ).AutoSavePeriod = 9 );
				m.Click( "menuEditOptions" );
				// Cancel throws away the 9: the period stays at 1.
				Assert.Equal( 1, Session.AutoSavePeriod );

				// A period of 0 turns auto-save off.
				MainForm.Answer( DialogResult.OK, f => ( (Options)f ).AutoSavePeriod = 0 );
				m.Click( "menuEditOptions" );
				Assert.Equal( 0, Session.AutoSavePeriod );
				// A period of 0 leaves the timer at one minute, 60000 ms.
				Assert.Equal( 60000, m.Get<System.Timers.Timer>( "timerAutoSave" ).Interval );

				MainForm.Answer( DialogResult.OK, f =>
				{
					Options options = (Options)f;
					Assert.True( options.AutoSaveExtension );
					Assert.Equal( 0, options.AutoSavePeriod );
					options.AutoSaveExtension = false;
					options.AutoSavePeriod = 5;
					options.AutoSaveOnShutdown = false;
					options.StartupLoadLast = true;
				} );
				m.Click( "menuEditOptions" );
				// Five minutes give 5 x 60000 = 300000 ms.
				Assert.Equal( 300000, m.Get<System.Timers.Timer>( "timerAutoSave" ).Interval );
				Session.SetOptions();
			} );
			// Clearing the instance makes Session.Instance rebuild from the registry, which shows
			// that SetOptions stored all four values.
			typeof( Session ).GetField( "_instance", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, null );
			Assert.NotNull( Session.Instance );
			Assert.False( Session.AutoSaveExtension );
			Assert.Equal( 5, Session.AutoSavePeriod );
			Assert.False( Session.AutoSaveOnShutdown );
			Assert.True( Session.StartupLoadLast );
		}

		[Fact]
		public void Job20_PrintingDrawsEveryExpandedTaskOnceOverTheCountedPages()
		{
			WithMain( m =>
			{
				// 70 root tasks, Task 5 with two shown subtasks and Task 6 with one hidden by
				// collapsing: 1 root + 70 + 2 = 73 lines to print.
				for( int i = 0; i < 70; i++ )
				{
					m.Select( m.Doc.Root );
					TaskNode task = m.Add( "Task " + i );
					if( i == 5 )
					{
						m.Add( "Shown subtask" );
						m.Select( task );
						m.Add( "Shown subtask 2" );
					}
					if( i == 6 )
					{
						m.Add( "Hidden subtask" );
						task.Collapse();
					}
				}
				var printed = new System.Collections.Generic.List<int>();
				System.Drawing.Printing.PrintDocument document = m.Get<System.Drawing.Printing.PrintDocument>( "printDocument1" );
				System.Drawing.Printing.PreviewPrintController preview = new System.Drawing.Printing.PreviewPrintController();
				document.PrintController = preview;
				// Records _nTasksThisPage as each page is printed.
				document.PrintPage += ( s, e ) => printed.Add( m.Get<int>( "_nTasksThisPage" ) );
				MainForm.Answer( DialogResult.OK );
				m.Click( "menuFilePrint" );

				int nPerPage = m.Get<int>( "_nTasksPerPage" );
				Assert.True( nPerPage < 73 );
				Assert.Equal( 73, printed.Sum() );
				// A ceiling division: with 50 a page, (73 + 49) / 50 = 2 pages, of 50 then 23.
				Assert.Equal( ( 73 + nPerPage - 1 ) / nPerPage, printed.Count );
				Assert.Equal( printed.Count, m.Get<int>( "_nPages" ) );
				Assert.Equal( printed.Count, preview.GetPreviewPageInfo().Length );
				// Every page but the last is full.
				Assert.All( printed.Take( printed.Count - 1 ), n => Assert.Equal( nPerPage, n ) );
			} );
		}

		[Fact]
		public void Job21_AboutShowsNameAndVersion()
		{
			WithMain( m =>
			{
				string sShown = null;
				// All the dialog's labels, joined with spaces, so the name and the version can
				// both be found.
				MainForm.Answer( DialogResult.OK, f => sShown = string.Join( " ", f.Controls.OfType<Label>().Select( l => l.Text ) ) );
				m.Click( "menuItemHelpAbout" );
				Assert.Contains( "ToDo", sShown );
				Assert.Contains( "1.0.0.3", sShown );
			} );
		}

		[Fact]
		public void Job22_CloseHidesToTheTrayWhichRestores()
		{
			WithMain( m =>
			{
				// The close is cancelled and the window minimised, which a window manager turns
				// into hiding (FormMain_Resize); the tests run with none, so the hiding is done here.
				bool bCancelled = false;
				m.Form.Closing += ( s, e ) => bCancelled = e.Cancel;
				m.Form.Close();
				Assert.True( bCancelled );
				Assert.False( m.Form.IsDisposed );
				m.Form.Hide();
				// The tray menu's Open shows the form and restores it to Normal.
				m.Click( "menuItemContextOpen" );
				Assert.True( m.Form.Visible );
				Assert.Equal( FormWindowState.Normal, m.Form.WindowState );

				m.Form.Hide();
				// A double click on the tray icon shows the hidden form too.
				m.Call( "notifyIconSystemTray_DoubleClick", null, EventArgs.Empty );
				Assert.True( m.Form.Visible );
			} );
		}

		[Fact]
		public void Job23_ExitSavesPlacesOptionsAndAutoSaves()
		{
			string sFile = Path.Combine( Folder, "exit.todo" );
			// The file is saved first, so the program starts with it open.
			WithMain( m => m.Form.SaveAsXML( sFile ) );
			FormMain form = null;
			StartProgram( new[] { sFile }, m =>
			{
				form = m.Form;
				m.Add( "Last words" );
				m.Form.Location = new Point( 40, 30 );
				m.Form.Size = new Size( 300, 500 );
				// Set on Session directly; the exit writes it to the registry as 7.
				Session.AutoSavePeriod = 7;
				m.Get<MenuItem>( "menuFileExit" ).PerformClick();
			} );
			Assert.True( form.IsDisposed );
			Assert.Equal( 40, Key( @"FormMain\WindowPosition" ).GetValue( "X" ) );
			Assert.Equal( 30, Key( @"FormMain\WindowPosition" ).GetValue( "Y" ) );
			Assert.Equal( 300, Key( @"FormMain\WindowSize" ).GetValue( "Width" ) );
			Assert.Equal( 480, Key( @"FormMain\WindowSize" ).GetValue( "Height" ) );
			Assert.Equal( 336, Key( @"FormTaskDetails\WindowSize" ).GetValue( "Width" ) );
			Assert.Equal( 7, Key( "Options" ).GetValue( "AutoSavePeriod" ) );
			// Auto-save on exit is on from FreshRegistry's defaults, so the unsaved task reaches
			// the .autosave copy.
			Assert.Contains( "Last words", File.ReadAllText( sFile + ".autosave" ) );
		}
	}
}
