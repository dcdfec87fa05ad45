// RuleTests.cs
//
// The rules the jobs rest on: tasks, locks, counts, CSV, recent files, the document's XML and
// its filter.

using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ToDo.Tests
{
	public class RuleTests : FreshRegistry
	{
		/// <summary>
		/// Builds a TaskNode with the given priority and completion, appends it under parent and
		/// returns it, so a test can hang further tasks below it.
		/// </summary>
		private static TaskNode Node( TreeNode parent, string sName, Task.ePriority priority = Task.ePriority.None, bool bComplete = false )
		{
			TaskNode node = new TaskNode( sName );
			node.Priority = priority;
			node.Complete = bComplete;
			parent.Nodes.Add( node );
			return node;
		}

		/// <summary>
		/// Renders a node and its children recursively as text, with children in parentheses and
		/// separated by commas. A root Home holding A, which holds A1, gives "Home(A(A1))"; a leaf
		/// gives just its text.
		/// </summary>
		private static string Tree( TreeNode node )
		{
			return node.Text + ( node.Nodes.Count == 0 ? "" : "(" + string.Join( ",", node.Nodes.Cast<TreeNode>().Select( Tree ) ) + ")" );
		}

		[Fact]
		public void TaskEndFollowsStartAndDurationAndOnlyAHundredIsComplete()
		{
			Task task = new Task( "T" );
			Assert.False( task.Complete );
			// Start 1 March plus Duration 3 gives End 4 March; setting End to 10 March at 18:00
			// gives Duration 9, so the time of day adds no day.
			task.Start = new DateTime( 2026, 3, 1 );
			task.Duration = 3;
			Assert.Equal( new DateTime( 2026, 3, 4 ), task.End );
			task.End = new DateTime( 2026, 3, 10, 18, 0, 0 );
			Assert.Equal( 9, task.Duration );

			// Only a Progress of 100 counts as complete; clearing Complete drops Progress to 0
			// rather than restoring 99.
			task.Progress = 99;
			Assert.False( task.Complete );
			task.Complete = true;
			Assert.Equal( 100, task.Progress );
			task.Complete = false;
			Assert.Equal( 0, task.Progress );
		}

		[Fact]
		public void ALockedTaskRefusesEveryEditUntilUnlocked()
		{
			TaskNode node = new TaskNode( "Fixed" );
			// While locked, every setter below leaves its value unchanged, and the asserts show
			// the defaults of a new node: empty notes, priority None, start today, duration 0, ID
			// -1, and Modified false.
			node.ToggleLock();
			Assert.True( node.Locked );
			node.Name = "Changed";
			node.Notes = "Changed";
			node.Priority = Task.ePriority.High;
			node.Complete = true;
			node.Start = new DateTime( 2000, 1, 1 );
			node.End = DateTime.Today.AddDays( 5 );
			node.ID = 7;
			Assert.Equal( "Fixed", node.Name );
			Assert.Equal( "", node.Notes );
			Assert.Equal( Task.ePriority.None, node.Priority );
			Assert.False( node.Complete );
			Assert.Equal( DateTime.Today, node.Start );
			Assert.Equal( 0, node.Duration );
			Assert.Equal( -1, node.ID );
			Assert.False( node.Modified );

			// Unlocking the node itself sets Modified, even though no edit took effect.
			node.ToggleLock();
			Assert.True( node.Modified );
			node.Name = "Free";
			Assert.Equal( "Free", node.Name );
		}

		[Fact]
		public void CountsTakeEveryDepthButNotTheTaskItself()
		{
			TaskNode root = new TaskNode( "Root" );
			TaskNode a = Node( root, "A", bComplete: true );
			Node( a, "A1", bComplete: true );
			Node( a, "A2" );
			TaskNode b = Node( root, "B" );
			// Root counts A, A1, A2 and B at every depth, giving 4, and two of them are complete
			// (A and A1). A counts only its two children and not itself.
			Assert.Equal( 4, root.SubTaskCount );
			Assert.Equal( 2, root.NumberCompleted );
			Assert.Equal( 2, a.SubTaskCount );
			Assert.Equal( 1, a.NumberCompleted );
			Assert.Equal( 0, b.SubTaskCount );
			// A, which is complete and has subtasks, is drawn italic and underlined; B, open and
			// childless, is drawn regular.
			Assert.Equal( System.Drawing.FontStyle.Italic | System.Drawing.FontStyle.Underline, FontStyle( a ) );
			Assert.Equal( System.Drawing.FontStyle.Regular, FontStyle( b ) );
		}

		private static System.Drawing.FontStyle FontStyle( TaskNode node )
		{
			// Refreshes the node's display before its font is read.
			node.UpdateTaskNode( false );
			return node.NodeFont.Style;
		}

		[Fact]
		public void CsvLinesKeepCommasInNotesAndAnImportNeedsTheHeader()
		{
			TaskNode node = new TaskNode( "" );
			// The fields are category, subject and notes. Everything after the second comma stays
			// in the notes, commas included, and "/n" becomes a CRLF line break.
			node.ReadCSV( "Home,Paint,White, two coats/nthen dry" );
			Assert.Equal( "Paint", node.Name );
			Assert.Equal( "White, two coats\r\nthen dry", node.Notes );
			Assert.Equal( 0, node.Progress );
			TaskNode kept = new TaskNode( "Kept" );
			// A line with a single field, or a null line, leaves the name as it was.
			kept.ReadCSV( "Home" );
			kept.ReadCSV( null );
			Assert.Equal( "Kept", kept.Name );

			string sFile = Path.Combine( Folder, "other.csv" );
			// This header has only three columns. After the import the root has no children, so
			// neither the imported row nor the earlier task Old remains.
			File.WriteAllLines( sFile, new[] { "Categories,Subject,Notes", "Home,Paint,White" } );
			WithMain( m =>
			{
				m.Add( "Old" );
				m.Call( "ImportFile", sFile );
				Assert.Empty( m.Doc.Root.Nodes );
			} );
		}

		[Fact]
		public void ARecentFileAlreadyListedMovesToTheTopOnce()
		{
			// The session must exist before the recent-file list is used.
			Assert.NotNull( Session.Instance );
			foreach( string s in new[] { "a", "b", "c", "d" } )
				Session.AddRecentFile( s );
			// The list has ten slots, newest first, with empty strings in unused slots. Adding "b"
			// again moves it to the front without duplicating it, giving b,d,c,a.
			Session.AddRecentFile( "b" );
			Assert.Equal( "b,d,c,a,,,,,,", Recent() );

			for( int i = 0; i < 10; i++ )
				Session.AddRecentFile( "f" + i );
			// Re-adding f0 moves it from the last slot to the front and drops nothing; adding the
			// new name "new" then pushes out the oldest entry, f1.
			Session.AddRecentFile( "f0" );
			Assert.Equal( "f0,f9,f8,f7,f6,f5,f4,f3,f2,f1", Recent() );
			Session.AddRecentFile( "new" );
			Assert.Equal( "new,f0,f9,f8,f7,f6,f5,f4,f3,f2", Recent() );
			// Index 10 lies past the ten slots and yields null.
			Assert.Null( Session.GetRecentFile( 10 ) );
		}

		private static string Recent()
		{
			return string.Join( ",", Enumerable.Range( 0, 10 ).Select( Session.GetRecentFile ) );
		}

		[Fact]
		public void TheXmlFileReadsBackTheSameTreeAndTracksChanges()
		{
			string sFile = Path.Combine( Folder, "round.todo" );
			Document doc = new Document( new TaskNode( "Home" ) );
			// The name and notes carry &, <, > and quotes to test escaping in the XML.
			TaskNode paint = Node( doc.Root, "Paint & <trim>", Task.ePriority.ASAP, true );
			paint.Notes = "White, \"two\" coats";
			paint.Start = new DateTime( 2026, 3, 1 );
			paint.Duration = 4;
			Node( paint, "Buy brushes", Task.ePriority.Low );
			Node( doc.Root, "Fix tap" );
			Assert.True( doc.Modified );
			Assert.True( doc.SaveXML( sFile ) );
			Assert.False( doc.Modified );

			Document read = new Document( new TaskNode( "" ) );
			// End reads back as 5 March, that is 1 March plus 4. Filename becomes the path that
			// was read, and Modified starts false.
			Assert.True( read.ReadXML( sFile ) );
			Assert.Equal( "Home(Paint & <trim>(Buy brushes),Fix tap)", Tree( read.Root ) );
			TaskNode back = (TaskNode)read.Root.Nodes[0];
			Assert.Equal( paint.Notes, back.Notes );
			Assert.Equal( Task.ePriority.ASAP, back.Priority );
			Assert.True( back.Complete );
			Assert.Equal( new DateTime( 2026, 3, 5 ), back.End );
			Assert.Equal( Task.ePriority.Low, ( (TaskNode)back.Nodes[0] ).Priority );
			Assert.Equal( sFile, read.Filename );
			Assert.False( read.Modified );

			( (TaskNode)back.Nodes[0] ).Name = "Buy rollers";
			Assert.True( read.Modified );
			// An empty name saves to the file read earlier, which is why the new name appears in
			// sFile.
			Assert.True( read.SaveXML( "" ) );
			Assert.False( read.Modified );
			Assert.Contains( "Buy rollers", File.ReadAllText( sFile ) );

			// A truncated file makes ReadXML return false.
			File.WriteAllText( sFile, "<todo><task name=\"Cut" );
			Assert.False( new Document( new TaskNode( "" ) ).ReadXML( sFile ) );
		}

		[Fact]
		public void Job24_FilterKeepsMatchingTasksAndTheirPaths()
		{
			Document doc = new Document( new TaskNode( "Home" ) );
			TaskNode a = Node( doc.Root, "A", Task.ePriority.High );
			Node( a, "A1", Task.ePriority.Low, true );
			Node( doc.Root, "B", Task.ePriority.High, true );
			TaskNode c = Node( doc.Root, "C", Task.ePriority.Low );
			Node( c, "C1", Task.ePriority.High );
			Node( doc.Root, "D", Task.ePriority.None, true );
			string sWhole = Tree( doc.Root );

			// High and Open keep A (A1 is Low and complete) and C only as the path to C1; B and D
			// are complete. Shown nodes share their BaseTask with the originals.
			doc.FilterPriority = Task.ePriority.High;
			doc.FilterStatus = Document.eFilterCompleted.Open;
			Assert.Equal( "Home(A,C(C1))", Tree( doc.Root ) );
			Assert.Same( a.BaseTask, ( (TaskNode)doc.Root.Nodes[0] ).BaseTask );

			doc.FilterStatus = Document.eFilterCompleted.All;
			Assert.Equal( "Home(A,B,C(C1))", Tree( doc.Root ) );

			// With Last, priority does not narrow the result: A1, B and D at Low, High and None
			// all match Closed, and A stays as A1's path.
			doc.FilterPriority = Task.ePriority.Last;
			doc.FilterStatus = Document.eFilterCompleted.Closed;
			Assert.Equal( "Home(A(A1),B,D)", Tree( doc.Root ) );

			doc.FilterStatus = Document.eFilterCompleted.All;
			// All with Last turns filtering off and restores the whole tree.
			Assert.False( doc.Filtered );
			Assert.Equal( sWhole, Tree( doc.Root ) );
		}
	}
}
