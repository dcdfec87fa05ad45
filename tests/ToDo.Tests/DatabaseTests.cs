// DatabaseTests.cs
//
// The database jobs against this machine's MariaDB server, through the ODBC driver registered
// under the name the program asks for (README: Database).

using System.Data.Odbc;
using Xunit;

namespace ToDo.Tests
{
	/// <summary>
	/// FreshRegistry closes any Session connection and resets Session's static fields before each
	/// test, so a connection opened by one test never reaches the next.
	/// </summary>
	public class DatabaseTests : FreshRegistry
	{
		/// <summary>
		/// The string comes from the DatabaseConnection dialogue's own properties, so the tests
		/// check what that dialogue builds; the dialogue is disposed once Connection has been read.
		/// </summary>
		private static string Connection( string sPassword, bool bCompression = false )
		{
			using( DatabaseConnection dialog = new DatabaseConnection() )
			{
				dialog.Server = "localhost";
				dialog.Port = "3306";
				dialog.Database = "todo";
				dialog.User = "todo";
				dialog.Password = sPassword;
				dialog.EnableCompression = bCompression;
				return dialog.Connection;
			}
		}

		/// <summary>
		/// Runs on Session.Connection, so ConnectToDatabase must have succeeded before it is
		/// called; the table name is always one of the fixed names below.
		/// </summary>
		private static int Count( string sTable )
		{
			return System.Convert.ToInt32( new OdbcCommand( "SELECT COUNT(*) FROM " + sTable, Session.Connection ).ExecuteScalar() );
		}

		/// <summary>
		/// Appends to the parent's Nodes, so the call order sets the sibling order that the
		/// read-back checks by index.
		/// </summary>
		private static TaskNode Node( TaskNode parent, string sName, Task.ePriority priority, string sNotes = "" )
		{
			TaskNode node = new TaskNode( sName );
			node.Priority = priority;
			node.Notes = sNotes;
			parent.Nodes.Add( node );
			return node;
		}

		[Fact]
		public void Job25_TheDialogBuildsAStringThatOpensTheDatabase()
		{
			Assert.Equal( "DRIVER={MySQL ODBC 3.51 Driver};SERVER=localhost;PORT=3306;DATABASE=todo;USER=todo;PASSWORD=todo;OPTION=2048;",
				Connection( "todo", true ) );
			// The connection opened for the job uses the string built with compression left off.
			Session.ConnectionString = Connection( "todo" );
			Session.ConnectToDatabase();
			Assert.Equal( System.Data.ConnectionState.Open, Session.Connection.State );
		}

		[Fact]
		public void AWrongPasswordLeavesNoConnection()
		{
			Session.ConnectionString = Connection( "wrong" );
			Session.ConnectToDatabase();
			// A refused login leaves Session.Connection null instead of throwing.
			Assert.Null( Session.Connection );
		}

		[Fact]
		public void Job26_SaveAndReadBackTheTreeThenDeleteAndUpdate()
		{
			Session.ConnectionString = Connection( "todo" );
			Session.ConnectToDatabase();
			// Both tables are emptied so the counts below start from nothing.
			new OdbcCommand( "DELETE FROM vtasks", Session.Connection ).ExecuteNonQuery();
			new OdbcCommand( "DELETE FROM vsubtasks", Session.Connection ).ExecuteNonQuery();

			Document doc = new Document( new TaskNode( "Home" ) );
			TaskNode paint = Node( doc.Root, "Paint", Task.ePriority.High, "White, 'two' coats" );
			paint.Complete = true;
			Node( paint, "Buy brushes", Task.ePriority.Low );
			TaskNode tap = Node( doc.Root, "Fix tap", Task.ePriority.ASAP );
			Node( tap, "Washer", Task.ePriority.None );
			Assert.True( doc.SaveDatabase() );
			// Five rows: Home, Paint, Buy brushes, Fix tap and Washer, the root included.
			Assert.Equal( 5, Count( "vtasks" ) );

			// The empty root name is replaced by the stored one, Home, once ReadDatabase succeeds.
			Document read = new Document( new TaskNode( "" ) );
			Assert.True( read.ReadDatabase() );
			Assert.Equal( "Home", read.Root.Name );
			TaskNode back = (TaskNode)read.Root.Nodes[0];
			Assert.Equal( "Paint", back.Name );
			Assert.Equal( "White, 'two' coats", back.Notes );
			Assert.True( back.Complete );
			Assert.Equal( Task.ePriority.High, back.Priority );
			Assert.Equal( "Buy brushes", ( (TaskNode)back.Nodes[0] ).Name );
			Assert.Equal( Task.ePriority.Low, ( (TaskNode)back.Nodes[0] ).Priority );
			Assert.Equal( "Washer", read.Root.Nodes[1].Nodes[0].Text );
			Assert.Equal( Task.ePriority.ASAP, ( (TaskNode)read.Root.Nodes[1] ).Priority );

			// A write the server refuses (a name longer than its column) fails and stays modified.
			paint.Name = new string( 'x', 300 );
			Assert.False( doc.SaveDatabase() );
			Assert.True( doc.Modified );

			// Moving tap into Deleted is what makes the next save remove it and its subtask: five
			// rows less two leave three.
			doc.Root.Nodes.Remove( tap );
			doc.Deleted.Nodes.Add( tap );
			paint.Name = "Paint walls";
			Assert.True( doc.SaveDatabase() );
			Assert.Equal( 3, Count( "vtasks" ) );
			read = new Document( new TaskNode( "" ) );
			Assert.True( read.ReadDatabase() );
			Assert.Single( read.Root.Nodes );
			Assert.Equal( "Paint walls", read.Root.Nodes[0].Text );
		}
	}
}
