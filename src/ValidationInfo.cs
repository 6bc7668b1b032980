/*
 * Collects error, warning and log messages from validation in three separate lists. The lists are
 * exposed only as read-only views, and one ValidationInfo can be merged into another.
 */
using System.Collections.Generic;

public class ValidationInfo 
{
    private List<string> m_ErrorMessages = new List<string>();
    private List<string> m_WarningMessages = new List<string>();
    private List<string> m_LogMessages = new List<string>();

	/// <summary>
	/// AsReadOnly wraps the live list rather than copying it. A view held by a caller therefore
	/// shows messages added later, but the caller cannot add through it.
	/// </summary>
	public IList<string> ErrorMessages { get { return m_ErrorMessages.AsReadOnly(); } }
	public IList<string> WarningMessages { get { return m_WarningMessages.AsReadOnly(); } }
	public IList<string> LogMessages { get { return m_LogMessages.AsReadOnly(); } }

	public void Clear()
	{
		m_ErrorMessages.Clear();
		m_WarningMessages.Clear();
		m_LogMessages.Clear();
	}

	public void AddError( string message )
	{
		m_ErrorMessages.Add( message );
	}

	public void AddWarning( string message )
	{
		m_WarningMessages.Add( message );
	}

	public void AddLogMessage( string message )
	{
		m_LogMessages.Add( message );
	}

	public void Merge( ValidationInfo validationInfo )
	{
		// A null argument is ignored. Otherwise each message of the other object is appended in
		// order after this object's own, and duplicates are kept.
		if ( validationInfo == null )
		{
			return;
		}

		foreach ( string message in validationInfo.ErrorMessages )
		{
			AddError( message );
		}

		foreach ( string message in validationInfo.WarningMessages )
		{
			AddWarning( message );
		}

		foreach ( string message in validationInfo.LogMessages )
		{
			AddLogMessage( message );
		}
	}
}
