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
                StreamWriter w;
                w = File.AppendText(CommonClass.appPath + "pyxml2wd.log");
                w.WriteLine(DateTime.Now + " " + msg);
                w.Close();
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

			if (!EventLog.SourceExists(sSource))
				EventLog.CreateEventSource(sSource, sLog);

			EventLog ELog = new EventLog("Application");
			ELog.Source = sSource;
			ELog.WriteEntry(message, EventLogEntryType.Information);
		}
	}
}
