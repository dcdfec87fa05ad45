// RegistryHelper.cs
//
// Keys of the program's own part of the registry.

using Microsoft.Win32;

namespace ToDo
{
///////////////////////////////////////////////////////////////////////////////
// RegistryHelper
/// <summary>
/// Opens keys below HKEY_CURRENT_USER\Software\&lt;name&gt;.
/// </summary>
public class RegistryHelper
{
	private string	m_sRoot		= "";

	/// <summary>
	/// Create a helper for the given company\product name.
	/// </summary>
	public RegistryHelper( string sName )
	{
		m_sRoot = @"Software\" + sName;
	}

	/// <summary>
	/// Get the key at the given path, creating it when it is missing.
	/// </summary>
	public RegistryKey Key( string sPath )
	{
		return Registry.CurrentUser.CreateSubKey( m_sRoot + @"\" + sPath );
	}
}
}
