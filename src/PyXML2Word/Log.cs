/*
 * Offers two logging helpers. Log.AddEntry appends timestamped lines to pyxml2wd.log in the
 * startup folder, only when the ini file turned on CommonClass.doLog, and ignores any write error.
 * AppLog.WriteEntry writes an Information entry to the Windows Application event log under the
 * source PyXML2Word and registers that source first when needed.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace PyXML2Word
{
    public class Log 
    {
        public static void AddEntry(string msg)
        {
            if (!CommonClass.doLog)
                return;
            try
            {
                using (StreamWriter w = File.AppendText(CommonClass.appPath + "pyxml2wd.log"))
                    w.WriteLine(DateTime.Now + " " + msg);
            }
            catch
            {
            }
        }
    }

	// Lägg in meddelande i windows applications log
	public class AppLog
	{
		public static void WriteEntry(string message)
		{
			string sSource = "PyXML2Word";
			string sLog = "Application";

			try
			{
				if (!EventLog.SourceExists(sSource))
					EventLog.CreateEventSource(sSource, sLog);

				using (EventLog ELog = new EventLog("Application"))
				{
					ELog.Source = sSource;
					ELog.WriteEntry(message, EventLogEntryType.Information);
				}
			}
			catch (System.Security.SecurityException)
			{
				// Utan rätt att läsa eller registrera källan skrivs inget i loggen
			}
		}
	}
}
