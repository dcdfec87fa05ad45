/*
 * Keeps a tree of TaskNode objects and moves it to and from either an XML file or the vtasks and
 * vsubtasks tables reached through Session.Connection. ReadXML and ReadDatabase fill the root
 * passed to the constructor, while SaveXML and SaveDatabase write whatever Root returns. Setting
 * FilterPriority or FilterStatus rebuilds a separate copy of the tree holding only matching tasks
 * and their ancestors, and Root returns that copy while Filtered is true. Modified state lives in
 * each node's Modified flag plus a cached m_bModified, and each successful load or save resets
 * both through ClearModified. Tasks placed under Deleted are removed from the database on the next
 * SaveDatabase.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Data.Odbc;


namespace ToDo
{
///////////////////////////////////////////////////////////////////////////////
// Doc

/// <summary>
/// A ToDo document.
/// </summary>
public class Document
{
	private static string	CURRENT_VERSION	= "0.0.1.0";

	public bool Filtered
	{
		get
		{
			// True when either filter differs from its default, so one filter alone filters Root.
			return _eFilterCompleted != eFilterCompleted.All
				|| _eFilterPriority != Task.ePriority.Last;
		}
	}

	public TaskNode Root
	{
		get
		{
			// The filter copy is rebuilt only when a filter setter runs, so tasks added to the
			// main tree later do not appear in it until a filter is set again.
			return Filtered ? m_taskFilterRootNode : m_taskRootNode;
		}
	}

	public Task.ePriority FilterPriority
	{
		get
		{
			return _eFilterPriority;
		}
		set
		{
			// The filter is rebuilt even when the value is unchanged; restoring Last and All makes
			// Filtered false and ApplyFilter drops the copy.
			_eFilterPriority = value;
			ApplyFilter();
		}
	}

	public eFilterCompleted FilterStatus
	{
		get
		{
			return _eFilterCompleted;
		}
		set
		{
			_eFilterCompleted = value;
			ApplyFilter();
		}
	}

	private TaskNode	m_taskRootNode				= null;
	private TaskNode	m_taskFilterRootNode		= null;
	private string		m_sFilename					= "";
	private TaskNode	m_taskDeleted				= null;
	private bool		m_bModified					= false;
	private Task.ePriority	_eFilterPriority				= Task.ePriority.Last;
	private eFilterCompleted _eFilterCompleted				= eFilterCompleted.All;

	/// <summary>
	/// Construct a document instance.
	/// </summary>
	public Document( TaskNode rootNode )
	{
		_eFilterCompleted = eFilterCompleted.All;
		_eFilterPriority = Task.ePriority.Last;
		m_taskRootNode = rootNode;
		// A plain holder node whose children wait for a DELETE on the next SaveDatabase, after
		// which it is replaced by a fresh node.
		m_taskDeleted = new TaskNode( "Deleted" );
	}

	
	public bool Modified
	{
		get
		{
			// Once true, the cached flag stays true until ClearModified, while false each read
			// walks the whole main tree, never the filter copy.
			if( m_bModified == false )
				m_bModified = IsModified( m_taskRootNode );

			return m_bModified;
		}
	}

	public TaskNode Deleted
	{
		get
		{
			return m_taskDeleted;
		}
	}

	public string Filename
	{
		get
		{
			return m_sFilename;
		}
	}

	/// <summary>
	/// Filter status enumerator.
	/// </summary>
	public enum eFilterCompleted
	{
		/// <summary>
		/// IsFilterMatch narrows only on Open and Closed, so All and Last both match every status.
		/// </summary>
		Open,
		Closed,
		All,
		Last
	};


	/// <summary>
	/// Sanitize string output for XML safety.
	/// </summary>
	private string MakeStringXMLSafe( string s )
	{
		// Returns its input unchanged; XmlTextWriter's WriteAttributeString and WriteString escape
		// markup characters themselves.
		return s;
	}

	/// <summary>
	/// Search the given node recursively for any change to a modified flag.
	/// </summary>
	/// <param name="task">Task tree node to begin search with.</param>
	/// <returns>True if any node is modified, false if none are.</returns>
	private bool IsModified( TaskNode task )
	{
		// Depth-first search that stops at the first modified node.
		if( task.Modified == true )
			return true;

		foreach( TaskNode cur in task.Nodes )
		{
			if( IsModified( cur ) )
				return true;
		}

		return false;
	}

	/// <summary>
	/// Expects the reader on a task start element and consumes up to its own end tag, returning
	/// true there or at once for an empty element, and false if input ends first; a malformed
	/// progress, priority, start or duration throws up to ReadXML.
	/// </summary>
	private bool ParseTask( XmlTextReader xml, TaskNode newTask )
	{
		string	attr;

		attr = xml.GetAttribute( "name" );
		if( attr != null ) newTask.Name = attr;

		attr = xml.GetAttribute( "progress" );
		if( attr != null ) newTask.Progress = Int32.Parse( attr );

		attr = xml.GetAttribute( "priority" );
		if( attr != null )
			newTask.Priority	= (Task.ePriority)Enum.Parse( typeof(Task.ePriority), attr );

		attr = xml.GetAttribute( "start" );
		if( attr != null )
			newTask.Start = DateTime.Parse( attr );
		
		attr = xml.GetAttribute( "duration" );
		if( attr != null )
			newTask.Duration = Int32.Parse( attr );

		// Read now because attributes are only reachable while the reader sits on the start
		// element.
		string	sIsOpen			= xml.GetAttribute( "expand" );

		// A self-closing task has no end tag, so it returns immediately, without UpdateTaskNode or
		// expansion.
		if( xml.IsEmptyElement == false )
			while( xml.Read() )
				switch( xml.NodeType )
				{
					case XmlNodeType.Element:
						if( xml.Name == "notes" )
							newTask.Notes = xml.ReadString();
						else if( Task.IsToken( xml.Name ) )
						{
							// Each nested task is parsed into a fresh node, which consumes its own
							// end tag, so the first task end tag seen at this level belongs to
							// this task.
							TaskNode	cur			= new TaskNode( "" );

							if( ParseTask( xml, cur ) )
								newTask.Nodes.Add( cur );
						}
						break;

					case XmlNodeType.EndElement:
						if( Task.IsToken( xml.Name ) )
						{
							newTask.UpdateTaskNode( false );
							// Only the exact string "true" expands; WriteTask writes IsExpanded
							// lowercased, giving "true" or "false".
							if( sIsOpen != null && sIsOpen == "true" )
								newTask.Expand();
							return true;
						}
						break;
				}
		else
			return true;

		// Input ended before the end tag, so the caller discards this node.
		return false;
	}

	/// <summary>
	/// Writes the task, then an always present notes element, then its children nested inside,
	/// clearing each written node's Modified flag.
	/// </summary>
	private void WriteTask( XmlTextWriter xml, TaskNode task )
	{
		xml.WriteStartElement( Task.Token );

		xml.WriteAttributeString( "name", MakeStringXMLSafe( task.Name ) );
		xml.WriteAttributeString( "progress", task.Progress.ToString() );
		xml.WriteAttributeString( "priority", task.Priority.ToString() );
		xml.WriteAttributeString( "expand", task.IsExpanded.ToString().ToLower() );
		// The short date string uses the current culture and drops the time, and ReadXML parses it
		// with DateTime.Parse in the culture current at that time.
		xml.WriteAttributeString( "start", task.Start.ToShortDateString() );
		xml.WriteAttributeString( "duration", task.Duration.ToString() );

		xml.WriteStartElement( "notes" );
		xml.WriteString( MakeStringXMLSafe( task.Notes ) );
		xml.WriteEndElement();

		foreach( TaskNode cur in task.Nodes )
			WriteTask( xml, cur );

		xml.WriteEndElement();

		task.Modified			= false;
	}

	/// <summary>
	/// Read an XML/TODO file.
	/// </summary>
	/// <param name="sFile">File to read</param>
	public bool ReadXML( string sFile )
	{
		// Cleared first, so any failed read leaves Filename empty.
		m_sFilename			= "";

		if( m_taskRootNode != null )
		{
			XmlTextReader		xml			= null;

			try
			{
				xml			=
					new XmlTextReader( sFile );
				string				version		= "";

				if( xml != null )
				{
					// With no resolver, external resources such as a DTD are not fetched.
					xml.XmlResolver = null;

					while( xml.Read() )
						switch( xml.NodeType )
						{
							case XmlNodeType.Element:
								string	name			= xml.Name.ToLower();
								if( name == "todo" )
									version			= xml.GetAttribute( "version" );
								else if( Task.IsToken( xml.Name ) )								
								{
									switch( version )
									{
									default:
										// Tasks are parsed into the existing root, so their
										// attributes overwrite the root's and their children are
										// appended to any it already holds.
										ParseTask( xml, m_taskRootNode );
										break;
									}
								}
								break;

							case XmlNodeType.EndElement:
								if( xml.Name == "todo" )
								{
									m_sFilename = sFile;
									xml.Close();
									ClearModified();
									return true;
								}
								break;
						}
					xml.Close();
				}
			}
			catch( Exception e )
			{
				if( xml != null )
					xml.Close();
				Console.WriteLine( "Could not read file:" );
				Console.WriteLine( e.Message );
			}
		}

		return false;
	}

	/// <summary>
	/// Save the todo document (XML format)
	/// </summary>
	/// <param name="sFile">If empty, will save to last file</param>
	public bool SaveXML( string sFile )
	{
		// With no name and no previous Filename, the writer constructor throws, and the catch
		// returns false.
		if( sFile.Length == 0 )
			sFile			= Filename;

		try
		{
			XmlTextWriter	xml			=
				new XmlTextWriter( sFile, System.Text.Encoding.UTF8 );

			xml.Formatting = Formatting.Indented;
			xml.WriteStartDocument();
			xml.WriteStartElement( "todo" );
			xml.WriteAttributeString( "version", CURRENT_VERSION );
			// Root is the filter copy while Filtered is true.
			WriteTask( xml, Root );
			xml.WriteEndElement();
			xml.WriteEndDocument();
			xml.Close();
			ClearModified();
			return true;
		}
		catch( Exception e )
		{
			Console.WriteLine( "Could not write to  file:" );
			Console.WriteLine( e.Message );
		}

		return false;
	}

	/// <summary>
	/// Read Task from DB and update task.
	/// </summary>
	/// <param name="task">Task; ID must be set properly</param>
	private void ReadDatabaseTask( TaskNode task )
	{
		// Fills the task from its vtasks row, adds a child node holding only an ID for each
		// vsubtasks link, then recurses so each child fills itself; an OdbcException is logged and
		// rethrown.
		string			sQuery		= "";
		OdbcCommand		cmd			= null;
		OdbcDataReader	reader		= null;

		try
		{
			sQuery		= String.Format(
				"SELECT * FROM vtasks WHERE task_id = {0}",
				task.ID );

			cmd			= new OdbcCommand( sQuery, Session.Connection );
			reader		= cmd.ExecuteReader();

			// With no matching row, the task's fields stay as they were, though its children are
			// still loaded.
			if( reader.Read() )
			{
				task.Name		=
					reader.GetString( reader.GetOrdinal( "name" ) );
				task.Progress	=
					reader.GetInt32( reader.GetOrdinal( "progress" ) );
				// The stored integer is cast straight to the enum, matching WriteDatabaseTask,
				// which stores (int)task.Priority.
				task.Priority	=
					(Task.ePriority)
					reader.GetInt32( reader.GetOrdinal( "priorityid" ) );
				task.Notes		=
					reader.GetString( reader.GetOrdinal( "notes" ) );
			}

			reader.Close();


			sQuery		= String.Format(
				"SELECT * FROM vtasksubtasks WHERE parenttaskid = {0} ;",
				task.ID );

			cmd			= new OdbcCommand( sQuery, Session.Connection );
			reader		= cmd.ExecuteReader();

			while( reader.Read() )
			{
				TaskNode	child		= new TaskNode( "" );

				child.ID		=
					reader.GetInt32( reader.GetOrdinal( "childtaskid" ) );

				task.Nodes.Add( child );		// Do not mark as modified
			}

			reader.Close();


			foreach( TaskNode cur in task.Nodes )
				ReadDatabaseTask( cur );

			cmd				= null;
			reader			= null;

			// Cleared after UpdateTaskNode so that loading does not count as an edit.
			task.UpdateTaskNode( false );
			task.Modified	= false;
		}
		catch( OdbcException e )
		{
			if( reader != null )
				reader.Close();
			Console.WriteLine( String.Format( "{0} - {1}",
				e.Source, e.Message ) );
			// ReadDatabase then returns false.
			throw;
		}
	}

	/// <summary>
	/// Write task to DB
	/// </summary>
	/// <param name="task">Task to write</param>
	private void WriteDatabaseTask( TaskNode task )
	{
		// Each statement is printed to the console before it runs.
		bool			log			= true;
		string			sQuery		= "";
		OdbcCommand		cmd			= null;
		OdbcDataReader	reader		= null;

		try
		{
			// A negative ID marks a task with no stored row yet.
			if( task.ID >= 0 )							// Update an existing record
			{
				if( task.Modified )																// Only update if need to
				{
					try
					{
						sQuery		=
							String.Format( "UPDATE vtasks " +
							"SET name = ?, notes = ?, progress = {0}, priorityid = {1} " +
							"WHERE task_id = {2} ;" ,
							task.Progress < 0 ? 0 : task.Progress, (int)task.Priority,
							task.ID );
						if( log )
							Console.WriteLine( sQuery );
						cmd			= new OdbcCommand( sQuery, Session.Connection );
						cmd.Parameters.AddWithValue( "name", task.Name );
						cmd.Parameters.AddWithValue( "notes", task.Notes );
						cmd.ExecuteNonQuery();
					}
					catch( OdbcException e )
					{
						Console.WriteLine( String.Format( "{0} - {1}",
							e.Source, e.Message ) );
						throw;
					}
				}
			}
			else														// Must make a new record
			{
				sQuery		=
					String.Format( "INSERT INTO vtasks (name, notes, progress, priorityid) " +
					"VALUES (?, ?, {0}, {1}) ;",
					task.Progress < 0 ? 0 : task.Progress, (int)task.Priority );
				if( log )
					Console.WriteLine( sQuery );
				cmd			= new OdbcCommand( sQuery, Session.Connection );
				cmd.Parameters.AddWithValue( "name", task.Name );
				cmd.Parameters.AddWithValue( "notes", task.Notes );
				cmd.ExecuteNonQuery();

				// Returns the key generated on this connection by the preceding INSERT, so the
				// task then updates instead of inserting on later saves.
				sQuery		= "SELECT LAST_INSERT_ID()";
				cmd			= new OdbcCommand( sQuery, Session.Connection );
				reader		= cmd.ExecuteReader();

				try
				{
					if( reader.Read() )
					{
						task.ID		= reader.GetInt32( 0 );
					}
				}
				catch( OdbcException e )
				{
					Console.WriteLine( String.Format( "{0} - {1}",
						e.Source, e.Message ) );
					throw;
				}
				finally
				{
					reader.Close();
				}
			}

			task.Modified				= false;

			if( task.Parent != null )			// Add connection
			{
				TaskNode	parent		= (TaskNode)task.Parent;

				// The parent is written before its children, so it already has an ID here; a node
				// with no Parent gets no link.
				if( parent.ID >= 0 && task.ID >= 0 )
				{
					sQuery		=
						String.Format( "SELECT COUNT(*) FROM vsubtasks " +
						"WHERE parenttaskid = {0} AND childtaskid = {1} ;",
						parent.ID, task.ID );
					if( log )
						Console.WriteLine( sQuery );
					cmd			= new OdbcCommand( sQuery, Session.Connection );
					reader		= cmd.ExecuteReader();

					// Inserts the link only when it is missing. Example: parent 3 and child 7
					// already linked count 1, and nothing is inserted.
					if( reader.Read() && reader.GetInt32( 0 ) == 0 )
					{
						reader.Close();
						sQuery		=
							String.Format( "INSERT INTO vsubtasks (parenttaskid, childtaskid) " +
							"VALUES ({0}, {1}) ;",
							parent.ID, task.ID );
						if( log )
							Console.WriteLine( sQuery );
						cmd			= new OdbcCommand( sQuery, Session.Connection );
						cmd.ExecuteNonQuery();
					}

					reader.Close();
				}
			}

			reader		= null;
			cmd			= null;

			// Children are written after this task's row and link, so they can find this task's
			// ID.
			foreach( TaskNode cur in task.Nodes )
				WriteDatabaseTask( cur );
		}
		catch( OdbcException e )
		{
			Console.WriteLine( String.Format( "{0} - {1}",
				e.Source, e.Message ) );
			throw;
		}
	}

	/// <summary>
	/// Deletes the task's row, then the links naming it as child, then recurses; a task with a
	/// negative ID is skipped along with its whole subtree.
	/// </summary>
	private void DeleteDatabaseTask( TaskNode task )
	{
		bool		log			= true;
		string		sQuery		= "";
		OdbcCommand	cmd			= null;
		
		try
		{
			if( task.ID >= 0 )
			{
				try
				{
					sQuery		=
						String.Format( "DELETE FROM vtasks WHERE task_id = {0} ;", task.ID );
					if( log )
						Console.WriteLine( sQuery );
					cmd			= new OdbcCommand( sQuery, Session.Connection );
					cmd.ExecuteNonQuery();
				}
				catch( OdbcException e )
				{
					Console.WriteLine( String.Format( "{0} - {1}",
						e.Source, e.Message ) );
					throw;
				}

				sQuery		=
					String.Format( "DELETE FROM vsubtasks WHERE childtaskid = {0} ;", task.ID );
				if( log )
					Console.WriteLine( sQuery );

				try
				{
					cmd			= new OdbcCommand( sQuery, Session.Connection );
					cmd.ExecuteNonQuery();
				}
				catch( OdbcException e )
				{
					Console.WriteLine( String.Format( "{0} - {1}",
						e.Source, e.Message ) );
					throw;
				}

				cmd			= null;

				foreach( TaskNode cur in task.Nodes )
					DeleteDatabaseTask( cur );
			}
		}
		catch( OdbcException e )
		{
			Console.WriteLine( String.Format( "{0} - {1}",
				e.Source, e.Message ) );
			throw;
		}
	}

	public bool SaveDatabase()
	{
		try
		{
			// Deletions run before writes, and the holder is then replaced so each deletion runs
			// only once. A failed query returns false at once, so a failed deletion stays in the
			// holder and a task not written stays modified.
			foreach( TaskNode cur in Deleted.Nodes )
				DeleteDatabaseTask( cur );

			m_taskDeleted			= new TaskNode( "Deleted" );

			WriteDatabaseTask( Root );
			ClearModified();

			return true;
		}
		catch( OdbcException )
		{
		}

		return false;
	}

	/// <summary>
	/// Read Tasks from DB.
	/// </summary>
	public bool ReadDatabase()
	{
		// The root is a vtasks row that no vsubtasks link names as a child; if several exist, the
		// first row read is used, and if none exist, Root keeps its current ID.
		string		sQuery		= "";

		try
		{
			// Get root
			//
			sQuery		= "SELECT task_id FROM vtasks " +
						  "WHERE (SELECT COUNT(*) FROM vsubtasks " +
						  "WHERE childtaskid = vtasks.task_id) = 0 ;";

			OdbcCommand	cmd			= new OdbcCommand( sQuery, Session.Connection );
			OdbcDataReader	reader		= cmd.ExecuteReader();

			if( reader.Read() )
			{
				Root.ID					= reader.GetInt32( 0 );
			}

			reader.Close();


			// Build task tree
			//
			ReadDatabaseTask( Root );

			ClearModified();
			return true;
		}
		catch( OdbcException e )
		{
			Console.WriteLine( String.Format( "{0} - {1}",
				e.Source, e.Message ) );
		}

		return false;
	}

	public void RecoverAutoSave()
	{
		m_sFilename		= m_sFilename.Replace( ".todo.autosave", ".todo" );
	}

	/// <summary>
	/// Build the filter tree: a copy of the root holding the tasks that match both filters and
	/// the tasks on the path to each match. The copies share each task's BaseTask.
	/// </summary>
	private void ApplyFilter()
	{
		// When not filtered the copy becomes null, and Root falls back to the main tree.
		m_taskFilterRootNode = Filtered ? FilterTask( m_taskRootNode ) : null;
	}

	private TaskNode FilterTask( TaskNode task )
	{
		// The copy of the node passed in is always returned whether or not it matches; the caller
		// decides whether to keep it.
		TaskNode	copy		= new TaskNode( task.Text );

		copy.SetTask( task.BaseTask );

		foreach( TaskNode cur in task.Nodes )
		{
			TaskNode	sub			= FilterTask( cur );

			// A child is kept if it matches or if any descendant was kept. Example: an unmatched
			// parent with one matching child keeps the parent copy holding that child.
			if( sub.Nodes.Count > 0 || IsFilterMatch( cur ) )
				copy.Nodes.Add( sub );
		}

		return copy;
	}

	/// <summary>
	/// Last as the priority filter means any priority; Open means not complete, Closed complete.
	/// </summary>
	private bool IsFilterMatch( TaskNode task )
	{
		// A priority mismatch rejects the task before status is checked.
		if( _eFilterPriority != Task.ePriority.Last && task.Priority != _eFilterPriority )
			return false;

		if( _eFilterCompleted == eFilterCompleted.Open )
			return !task.Complete;
		if( _eFilterCompleted == eFilterCompleted.Closed )
			return task.Complete;

		return true;
	}

	private void ClearModified( TaskNode task )
	{
		task.Modified		= false;

		foreach( TaskNode cur in task.Nodes )
			ClearModified( cur );
	}

	private void ClearModified()
	{
		// The cache is reset first, then every node under Root, which while Filtered is the filter
		// copy.
		m_bModified		= false;

		ClearModified( Root );
	}
}

}
