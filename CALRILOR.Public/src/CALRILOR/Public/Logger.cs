/*
 * Writes leveled messages to a text log beside the executing assembly, named after the app domain,
 * and keeps up to three older copies. Every public method funnels into LogMessage, which filters
 * by level, then under one lock opens or rolls over the file and writes a timestamped,
 * tab-separated line with the thread hash. Settings are static and process-wide, and any failure
 * opening the file disables logging for good.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace CALRILOR.Public
{
	public class Logger
	{
		static TraceSwitch traceSwitch = new TraceSwitch("General","General logging");

		const int FATAL		= 0;
		const int ERROR		= 1;
		const int WARNING	= 2;
        const int INFO      = 3;
        const int DEBUG     = 4;

		/// <summary>
		/// Lower numbers are more severe; a message is written only when its level is at most this
		/// value, so DEBUG (4) lets everything through.
		/// </summary>
		private static int loggingLevel = DEBUG;
		private static bool loggerDisabled = false;
		private static bool activelyFlush = false;

		private static StreamWriter logFile = null;
		/// <summary>
		/// Zero means no size limit, so rollover never triggers.
		/// </summary>
		private static int maxLogFileSize = 0;
		/// <summary>
		/// Counts only message text lengths, not timestamps or labels, so the file on disk is
		/// larger than this value.
		/// </summary>
		private static long currentLogFileSize = 0;
		private static DateTime lastRollOverCheckTimestamp = DateTime.Now;
		private Logger(){}

		private static String forLockingPurposes = "lock";

		public static void SetMaxLogfileSize(int maxSize)
		{
			maxLogFileSize = maxSize;
		}
		public static void ActivelyFlushLog()
		{
			activelyFlush = true;
		}

		/// <summary>
		/// Any value other than info or error, in any case, yields DEBUG, and a null argument
		/// throws.
		/// </summary>
		public static void SetLogLevel(string logLevel)
		{
			loggingLevel = Logger.DEBUG;
			logLevel = logLevel.ToLower();
			if (logLevel == "info")
			{
				loggingLevel = Logger.INFO;
			}
			if (logLevel == "error")
			{
				loggingLevel = Logger.ERROR;
			}
		}
		
		private static void LogMessage(int level, string message)
		{
			if (loggerDisabled)
				return;

			if (level > loggingLevel)
				return;

			lock(Logger.forLockingPurposes)
			{
				// Re-open the logfile if the filesize has been passed
				bool doingRollOver = false;
 
				// Example: with a limit of 1000 and 1005 counted characters, the next call writes
				// a rollover note, closes the file and reopens it below.
				if (maxLogFileSize > 0 && logFile != null && currentLogFileSize > maxLogFileSize)
				{
					String logLine = DateTime.Now.ToString("G") + "." + DateTime.Now.Millisecond.ToString("000");
					logLine += "\tINFO\t[" + Thread.CurrentThread.GetHashCode() + "]\t";
					logLine += "Rolling over log file";
					logFile.WriteLine(logLine);

					logFile.Close();
					logFile = null;
					doingRollOver = true;
				}

				if (logFile == null)
				{
					string myExeName = AppDomain.CurrentDomain.FriendlyName;
					try
					{
						string logFileDir = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
						logFileDir = logFileDir.Substring(0,logFileDir.LastIndexOf(Path.DirectorySeparatorChar));

						try
						{
							// Shifts older logs down one slot: deletes -3, then renames -2, -1 and
							// the current log; each step ignores its own failure, such as a
							// missing file.
							System.IO.File.Delete(logFileDir + @"\" + myExeName + "-3.log");
						}
						catch (Exception){}
				
						try
						{
							System.IO.File.Move(logFileDir + @"\" + myExeName + "-2.log",logFileDir + @"\" + myExeName + "-3.log");
						}
						catch (Exception){}

						try
						{
							System.IO.File.Move(logFileDir + @"\" + myExeName + "-1.log",logFileDir + @"\" + myExeName + "-2.log");
						}
						catch (Exception){}
				
						try
						{
							System.IO.File.Move(logFileDir + @"\" + myExeName + ".log",logFileDir + @"\" + myExeName + "-1.log");
						}
						catch (Exception){}

						string logFilePath = logFileDir + @"\" + myExeName + ".log";
					
						// CreateText overwrites any existing file.
						logFile = File.CreateText(logFilePath);
						if (doingRollOver)
						{
							logFile.WriteLine("Rollover complete...");
						}
					}
					catch (Exception)
					{
						// Set a flag to stop trying to log - something is wrong.
						Logger.loggerDisabled = true;
						return;
					}
					Logger.lastRollOverCheckTimestamp = DateTime.Now;
					Logger.currentLogFileSize = 0;                    
				}

                // Create final log message
				string logMessage = DateTime.Now.ToString("G") + "." + DateTime.Now.Millisecond.ToString("000");
				// FATAL has no case, so a level-0 line would carry no label; no public method logs
				// at that level.
				switch (level)
				{
					case ERROR:
						logMessage += "\tERROR\t";
						break;
					case WARNING:
						logMessage += "\tWARNING\t";
						break;
					case INFO:
						logMessage += "\tINFO\t";
						break;
					case DEBUG:
						logMessage += "\tVERBOSE\t";
						break;
				}
				logMessage += "[" + Thread.CurrentThread.GetHashCode() + "]\t";
				logMessage += message;
				currentLogFileSize += message.Length;
				logFile.WriteLine(logMessage);
				if (Logger.activelyFlush)
				{
					logFile.Flush();  // This is the only way to guarantee that the data is written to disk when the application exits
				}
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(logMessage);
                }
			}
		}

		public static void Error(string message)
		{
			LogMessage(ERROR,message);
		}

		public static void Warning(string message)
		{
			LogMessage(WARNING,message);
		}

		public static void Info(string message)
		{
			LogMessage(INFO,message);
		}

		public static void Verbose(string message)
		{
            // Verbose maps to DEBUG but is labeled VERBOSE in the file.
            LogMessage(DEBUG, message);
		}
	}
}
