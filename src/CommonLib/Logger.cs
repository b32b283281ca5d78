using System;
using System.Diagnostics;

namespace IxmeZo.Utility.SANConfig.CommonLib
{
	/// <summary>
	/// Writes the SAN configuration server's messages to the event log.
	/// </summary>
	public class Logger
	{
		public enum EventSeverity
		{
			Information,
			Error,
			fatal
		}

		private string m_source = string.Empty;

		/// <summary>
		/// Makes name the source of the entries, created in the Application log when missing.
		/// </summary>
		public void CreateLog(string name)
		{
			m_source = name;
			try
			{
				if (!EventLog.SourceExists(m_source))
					EventLog.CreateEventSource(m_source, "Application");
			}
			catch (Exception)
			{
				// no right to create the source: logging must never break a call
			}
		}

		public void Write(string message)
		{
			Write(message, EventSeverity.Information);
		}

		public void Write(string message, EventSeverity severity)
		{
			EventLogEntryType type = (severity == EventSeverity.Information) ? EventLogEntryType.Information : EventLogEntryType.Error;
			try
			{
				EventLog.WriteEntry(m_source, message, type);
			}
			catch (Exception)
			{
				// the event log is full or can't be reached
			}
		}
	}
}
