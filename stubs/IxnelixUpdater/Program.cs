// STAND-IN for IxnelixUpdater.exe, the maker's updater that WebUpdate starts beside Ixnelix.exe
// with /silent or /checknow, in Ixnelix.exe's folder. It checks nothing: it appends the arguments
// it got, with the time, to IxnelixUpdater.log in its working folder (that one) and exits.
using System;
using System.IO;

class IxnelixUpdater
{
	static void Main(string[] args)
	{
		string log = Path.Combine(Environment.CurrentDirectory, "IxnelixUpdater.log");
		File.AppendAllText(log, DateTime.Now.ToString("s") + " " + string.Join(" ", args) + Environment.NewLine);
	}
}
