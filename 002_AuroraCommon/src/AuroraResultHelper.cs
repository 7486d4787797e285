/*
 * Classifies AuroraResult codes by numeric range, turns known codes into readable messages and
 * writes them to the Windows event log. Codes below 100 count as success, 100 to 999 as warnings
 * and above 999 as errors. LogAuroraResult uses that split to pick the entry type, builds the
 * message from the text, the number and any extra info, and writes it under the source "Aurora"
 * through one shared static EventLog.
 */
using System;
using System.Diagnostics;


namespace Aurora.Common
{
	public class AuroraResultHelper
	{
        private static EventLog eventLog = new EventLog();
        

        /// <summary>
        /// The three ranges don't overlap: 1000 is an error, 999 a warning and 99 a success.
        /// </summary>
        public static bool IsError(AuroraResult aResult)
        {
            if ((int)aResult > 999)
                return true;
            return false;
        }

        public static bool IsWarning(AuroraResult aResult)
        {
            if ((int)aResult >= 100 && (int)aResult < 1000)
                return true;
            return false;
        }

        public static bool IsSuccess(AuroraResult aResult)
        {
            if ((int)aResult < 100)
                return true;
            return false;
        }
        /// <summary>
        /// Any code without a case here throws, including ones the range checks would classify, so
        /// LogAuroraResult throws before writing anything for such a code.
        /// </summary>
        public static string ErrorSringFromAResult(AuroraResult aResult)
		{
            switch (aResult)
            {
                case AuroraResult.Success:
                    return "Operation Completed Successfully";
                case AuroraResult.False:
                    return "Operation was false";
                case AuroraResult.ItemNotFound:
                    return "The requested item was not found";
                case AuroraResult.ItemOutOfRange:
                    return ("The requested index was out of range");
                case AuroraResult.ItemIsEmpty:
                    return ("The item was unexpectedly empty");
                case AuroraResult.Failed:
                    return ("Operation Failed");
                case AuroraResult.InvalidParameters:
                    return ("An invalid parameter was passed");
                default:
                    throw new Exception("Unknown AResult");
            }
        }

        public static void LogAuroraResult(AuroraResult aResult, object ExtraInfo)
        {
            if (eventLog.Source != "Aurora")
                eventLog.Source = "Aurora";

            EventLogEntryType eType = EventLogEntryType.Information;

            if (AuroraResultHelper.IsError(aResult))
                eType = EventLogEntryType.Error;
            else if (AuroraResultHelper.IsWarning(aResult))
                eType = EventLogEntryType.Warning;

            String sAResult = ErrorSringFromAResult(aResult);

            // Appends the number in parentheses and a colon; a code of 1000 adds "(1000) : "
            // before any extra info.
            sAResult += ("("  + ((int)aResult).ToString() + ")" +  " : " );

            if (ExtraInfo != null)
                sAResult += ExtraInfo.ToString();

            

            try
            {
                eventLog.WriteEntry(sAResult, eType, (int)aResult);
            }
            catch (Exception xe)
            {
                // A full log is recognised only by this exact message text; the log is cleared and
                // the entry is not retried, so this one result is never written.
                if (xe.Message == "The event log file is full")
                {
                    eventLog.Clear();
                }
                else 
                {
                    throw xe;
                }
            }
        }
	}
}
