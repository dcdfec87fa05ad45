// Harness.cs
//
// What the tests share: a throwaway registry, a UI thread of each test's own, the main form
// reached as the program joins it, and answers to the modal dialogs it opens.

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ToDo.Tests
{
	/// <summary>
	/// Each test starts from a registry and a Session of its own; both are thrown away after it.
	/// </summary>
	public abstract class FreshRegistry : IDisposable
	{
		protected const string Product = @"Software\Britero Software Studio";

		protected FreshRegistry()
		{
			// The registry lives under HOME: the tests refuse to touch the user's own.
			if( !Environment.GetFolderPath( Environment.SpecialFolder.Personal ).StartsWith( Path.GetTempPath().TrimEnd( '/' ) ) )
				throw new InvalidOperationException( "Run the tests with HOME in a temporary folder, as the README says." );
			Session.CloseConnection();
			Registry.CurrentUser.DeleteSubKeyTree( Product, false );
			object[,] defaults = { { "_instance", null }, { "_registry", null }, { "_document", null },
				{ "_bAutoSaveExtension", true }, { "_nAutoSavePeriod", 1 }, { "_bAutoSaveOnShutdown", true },
				{ "_bStartupLoadLast", false }, { "_bBrandNewKeys", false }, { "_sDBConnection", "" } };
			for( int i = 0; i < defaults.GetLength( 0 ); i++ )
				typeof( Session ).GetField( (string)defaults[i, 0], BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, defaults[i, 1] );
			Folder = Path.Combine( Path.GetTempPath(), "todo-test-" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( Folder );
		}

		/// <summary>A folder of the test's own for the files it writes.</summary>
		protected string Folder { get; private set; }

		protected static RegistryKey Key( string sPath )
		{
			return Registry.CurrentUser.OpenSubKey( Product + @"\ToDo\" + sPath );
		}

		public virtual void Dispose()
		{
			Session.CloseConnection();
			Registry.CurrentUser.DeleteSubKeyTree( Product, false );
			// A failed load leaves the current directory in the file's folder.
			Directory.SetCurrentDirectory( Path.GetTempPath() );
			Directory.Delete( Folder, true );
		}

		/// <summary>
		/// Runs the body on a UI thread of its own, with the main form built from this registry.
		/// </summary>
		protected static void WithMain( Action<MainForm> body )
		{
			OnUiThread( () =>
			{
				using( MainForm main = new MainForm() )
					body( main );
			} );
		}

		/// <summary>
		/// Starts the program at Main with the arguments; the step runs inside its message loop
		/// and must end the program.
		/// </summary>
		protected static void StartProgram( string[] args, Action<MainForm> step )
		{
			OnUiThread( () =>
			{
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 200;
				timer.Tick += delegate
				{
					timer.Stop();
					step( new MainForm( Application.OpenForms.OfType<FormMain>().Single() ) );
				};
				timer.Start();
				typeof( FormMain ).GetMethod( "Main", BindingFlags.NonPublic | BindingFlags.Static ).Invoke( null, new object[] { args } );
			} );
		}

		protected static void OnUiThread( Action body )
		{
			Exception error = null;
			Thread thread = new Thread( () =>
			{
				try
				{
					body();
				}
				catch( Exception e )
				{
					error = e;
				}
			} );
			thread.SetApartmentState( ApartmentState.STA );
			thread.Start();
			thread.Join();
			if( error != null )
				throw new Exception( error.Message, error );
		}
	}

	/// <summary>
	/// FormMain, shown, with its private handlers and fields reached by name.
	/// </summary>
	public class MainForm : IDisposable
	{
		public readonly FormMain Form;

		public MainForm()
		{
			Form = new FormMain();
			Form.Show();
			Application.DoEvents();
		}

		public MainForm( FormMain form )
		{
			Form = form;
		}

		public T Get<T>( string sField )
		{
			return (T)typeof( FormMain ).GetField( sField, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( Form );
		}

		public object Call( string sMethod, params object[] args )
		{
			return typeof( FormMain ).GetMethod( sMethod, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( Form, args );
		}

		/// <summary>Clicks a menu item, as the user would.</summary>
		public void Click( string sMenuItem )
		{
			Get<MenuItem>( sMenuItem ).PerformClick();
			Application.DoEvents();
		}

		public TreeView Tree
		{
			get { return Get<TreeView>( "tvTaskExplorer" ); }
		}

		public Document Doc
		{
			get { return Session.Document; }
		}

		public TaskNode Current
		{
			get { return Get<TaskNode>( "_currentTaskNode" ); }
		}

		/// <summary>Selects a task in the tree, which makes it current.</summary>
		public void Select( TaskNode node )
		{
			Tree.SelectedNode = node;
			Application.DoEvents();
		}

		/// <summary>Adds a task under the current one, named, as Edit > New Task and a rename do.</summary>
		public TaskNode Add( string sName, Task.ePriority priority = Task.ePriority.None )
		{
			Call( "AddNewTask" );
			TaskNode node = Current;
			Call( "tvTaskExplorer_AfterLabelEdit", Tree, new NodeLabelEditEventArgs( node, sName ) );
			node.Priority = priority;
			return node;
		}

		/// <summary>
		/// Drives the X pointer and keys with xdotool, as a user would, while the form runs.
		/// </summary>
		public void Xdo( string sArgs )
		{
			Process xdo = Process.Start( new ProcessStartInfo( "xdotool", sArgs ) { UseShellExecute = false } );
			while( !xdo.HasExited )
				Pump( 10 );
			Pump( 300 );
		}

		/// <summary>Where a task stands on the screen, as "x y".</summary>
		public string At( TreeNode node, int nDown = 0 )
		{
			System.Drawing.Point p = Tree.PointToScreen( new System.Drawing.Point( node.Bounds.X + 4, node.Bounds.Y + node.Bounds.Height / 2 + nDown ) );
			return p.X + " " + p.Y;
		}

		public static void Pump( int nMilliseconds )
		{
			DateTime end = DateTime.Now.AddMilliseconds( nMilliseconds );
			do
			{
				Application.DoEvents();
				Thread.Sleep( 5 );
			} while( DateTime.Now < end );
		}

		/// <summary>
		/// Answers the next modal dialog: fill sees it first, then it closes with the result.
		/// </summary>
		public static void Answer( DialogResult result, Action<Form> fill = null )
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault( f => f.Modal );
				if( dialog == null )
					return;
				timer.Stop();
				if( fill != null )
					fill( dialog );
				if( dialog.Visible )
					dialog.DialogResult = result;
			};
			timer.Start();
		}

		/// <summary>
		/// Answers the next file dialog: the file name is typed in and its Open or Save pressed.
		/// </summary>
		public static void AnswerFile( string sFile )
		{
			Answer( DialogResult.OK, f =>
			{
				f.Controls.OfType<ComboBox>().First( c => c.DropDownStyle == ComboBoxStyle.DropDown ).Text = sFile;
				f.Controls.OfType<Button>().First( b => b.Text == "Open" || b.Text == "Save" ).PerformClick();
			} );
		}

		public void Dispose()
		{
			Get<FormTaskDetails>( "_formTaskDetails" ).Dispose();
			Form.Dispose();
		}
	}
}
