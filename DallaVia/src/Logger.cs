/*
 * Shared log4net logger; an exception logs its message as an error and its stack trace as info.
 */
using System;
using log4net;

namespace Ixnelix
{
	public class Logger
	{
		public static readonly ILog Log = LogManager.GetLogger("DebugLogger");

		public static void Exception(Exception e)
		{
			Log.Error(e.Message);
			Log.Info(e.StackTrace);
		}
	}
}
