using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Ixnelix;

// The GUI tests share one display and the in-process tests one user data folder.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Ixnelix.Tests
{
	/// <summary>
	/// A home folder with its own Favorites folder, seeded registry and settings file, as a user's
	/// machine; the client runs there as a process. The web service stand-in is started once.
	/// </summary>
	public class Machine
	{
		public static readonly string Root = FindRoot();
		public static readonly string Bin = Path.Combine(Root, "bin");
		public const string ServiceUrl = "http://127.0.0.1:8650/";
		static Process standIn;

		public readonly string Home;
		public readonly string Favorites;
		public readonly string DataPath;

		/// <summary>
		/// Each machine gets a new folder under the temp path, named by a GUID, so tests never
		/// share Favorites, registry or settings.
		/// </summary>
		public Machine() : this(Path.Combine(Path.GetTempPath(), "ixnelix-tests", Guid.NewGuid().ToString("N")))
		{
		}

		public Machine(string home)
		{
			Home = home;
			Favorites = Path.Combine(home, "Favorites");
			// This settings folder sits under .config in Home, so the client finds it once HOME is
			// set to Home.
			DataPath = Path.Combine(home, ".config", "Ixnelix", "Ixnelix", "1.0.0");
			Directory.CreateDirectory(DataPath);
			// The script is given the Favorites folder and bin, each quoted so that paths with
			// spaces stay one argument; Start runs it with HOME set to Home.
			Run("sh", Path.Combine(Root, "stubs", "seed-registry.sh") + " \"" + Favorites + "\" \"" + Bin + "\"");
			// Started once per test process; later machines find it already answering.
			StartStandIn();
		}

		/// <summary>
		/// Walks up from the test assembly's folder to the first one that holds both
		/// bin/Ixnelix.exe and a stubs folder.
		/// </summary>
		static string FindRoot()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "bin", "Ixnelix.exe")) || !Directory.Exists(Path.Combine(dir, "stubs")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return dir;
		}

		public static void StartStandIn()
		{
			lock (typeof(Machine))
			{
				// A service already answering on the port, even one from an earlier run, is used
				// as it is and is never killed here.
				if (standIn != null || Answers())
					return;
				standIn = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "IxnelixService.exe") + "\" " + ServiceUrl) { UseShellExecute = false });
				AppDomain.CurrentDomain.DomainUnload += delegate { standIn.Kill(); };
				// Waits at most 100 × 100 ms = 10 s; no error is raised if it never answers, so
				// later requests fail instead.
				for (int i = 0; i < 100 && !Answers(); i++)
					Thread.Sleep(100);
			}
		}

		static bool Answers()
		{
			try
			{
				// Any successful reply counts, even for an empty user; a refused connection or an
				// HTTP error status throws WebException.
				new WebClient().DownloadString(ServiceUrl + "?user=");
				return true;
			}
			catch (WebException)
			{
				return false;
			}
		}

		/// <summary>A user name the stand-in has not seen.</summary>
		public static string NewUser()
		{
			// "u" and 32 hex digits, so the name needs no URL escaping.
			return "u" + Guid.NewGuid().ToString("N");
		}

		/// <summary>The stand-in's store of a user, as XML.</summary>
		public static string Stored(string user)
		{
			// The user is put into the query unescaped, so only names like those from NewUser are
			// expected.
			return new WebClient().DownloadString(ServiceUrl + "?user=" + user);
		}

		public void AddFavorite(string relativePath, string url)
		{
			string path = Path.Combine(Favorites, relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// Writes an Internet Shortcut file with CRLF line endings; it overwrites any file of
			// the same name.
			File.WriteAllText(path, "[InternetShortcut]\r\nURL=" + url + "\r\n");
		}

		public void SetUser(string user, string password, int autoSyncDelaySeconds = 0)
		{
			Settings settings = new Settings();
			Settings.MainRow row = settings.Main.NewMainRow();
			row.UserName = user;
			// The password is stored encrypted, just as SettingsTests checks the client saves it.
			row.Password = Security.Encrypt(password);
			// Starting at revision 0 lets tests see that a sync finished once the number rises.
			row.RevisionNumber = 0;
			row.LastSyncDate = DateTime.Now;
			row.AutoUpdates = false;
			// Only a positive delay is written; otherwise the column stays unset.
			if (autoSyncDelaySeconds > 0)
				row.AutoSyncDelaySeconds = autoSyncDelaySeconds;
			settings.Main.AddMainRow(row);
			settings.WriteXml(Path.Combine(DataPath, "Ixnelix.config"), System.Data.XmlWriteMode.IgnoreSchema);
		}

		public Settings.MainRow ReadSettings()
		{
			Settings settings = new Settings();
			settings.ReadXml(Path.Combine(DataPath, "Ixnelix.config"), System.Data.XmlReadMode.IgnoreSchema);
			// Throws if the file is missing, holds no row, or is half written; SyncTests catches
			// that while the client writes.
			return settings.Main[0];
		}

		/// <summary>Runs Ixnelix.exe with the arguments on this machine; returns its exit code.</summary>
		public int Client(string args)
		{
			using (Process process = Launch("Ixnelix.exe", args))
			{
				return WaitForExit(process);
			}
		}

		/// <summary>Starts one of the programs of bin/ on this machine.</summary>
		public Process Launch(string exe, string args)
		{
			// The exe path is quoted; args are passed on unchanged.
			return Start("mono", "\"" + Path.Combine(Bin, exe) + "\" " + args);
		}

		Process Start(string file, string args)
		{
			ProcessStartInfo info = new ProcessStartInfo(file, args) { UseShellExecute = false, WorkingDirectory = Bin };
			// With HOME moved, the client's Mono registry (.mono/registry), its .config data and
			// its Favorites all resolve inside this machine.
			info.EnvironmentVariables["HOME"] = Home;
			// Mono then maps Windows-style paths, with backslashes and any letter case, onto the
			// file system.
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			return Process.Start(info);
		}

		public static int WaitForExit(Process process)
		{
			// 120000 ms = 2 minutes; a hung program is killed, and the exception names its
			// arguments.
			if (!process.WaitForExit(120000))
			{
				process.Kill();
				throw new TimeoutException(process.StartInfo.Arguments);
			}
			return process.ExitCode;
		}

		int Run(string file, string args)
		{
			using (Process process = Start(file, args))
			{
				return WaitForExit(process);
			}
		}

		// The topmost shown window of that title (xdotool lists them bottom first), as a message box over
		// its window of the same title; a minute at most, as a busy machine may show it late.
		static string Window(string title)
		{
			// 300 tries × 200 ms = one minute.
			for (int i = 0; i < 300; i++)
			{
				Thread.Sleep(200);
				// The title goes into a whole-name pattern anchored by ^ and $, so a longer title
				// does not match.
				Process search = Process.Start(new ProcessStartInfo("xdotool", "search --onlyvisible --name \"^" + title + "$\"") { UseShellExecute = false, RedirectStandardOutput = true });
				string window = search.StandardOutput.ReadToEnd().Trim();
				// With one line, or none, LastIndexOf gives -1 and the whole output is kept, so ""
				// means no window.
				window = window.Substring(window.LastIndexOf('\n') + 1);
				search.WaitForExit();
				if (window != "")
				{
					// A half-second pause before any input reaches the window it found.
					Thread.Sleep(500);
					return window;
				}
			}
			throw new TimeoutException("No window " + title);
		}

		// Runs xdotool again while it fails, as when the display did not take its connection.
		static void Xdotool(string args)
		{
			// At most 20 tries, 500 ms apart, about 10 s in all.
			for (int i = 0; i < 20; i++)
			{
				using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
				{
					xdotool.WaitForExit();
					if (xdotool.ExitCode == 0)
						return;
				}
				Thread.Sleep(500);
			}
			throw new InvalidOperationException("xdotool " + args);
		}

		/// <summary>Types keys into the window of that title, as a person at the keyboard (xdotool).</summary>
		public static void Keys(string title, params string[] keys)
		{
			string window = Window(title);
			foreach (string key in keys)
			{
				// Focus is set again before each key, as a key may open or close a window.
				Xdotool("windowfocus " + window);
				Xdotool("key " + key);    // to the focused window: one that a key closes cannot take a key-up sent to it
				Thread.Sleep(500);
			}
		}

		/// <summary>Types text into the window of that title.</summary>
		public static void Type(string title, string text)
		{
			string window = Window(title);
			Xdotool("windowfocus " + window);
			Xdotool("type --window " + window + " " + text);
			Thread.Sleep(500);
		}

		/// <summary>Clicks each point (x, y pairs) of the window of that title.</summary>
		public static void Click(string title, params int[] points)
		{
			string window = Window(title);
			// Points are read in pairs, so the count must be even.
			for (int i = 0; i < points.Length; i += 2)
			{
				Xdotool("mousemove --window " + window + " " + points[i] + " " + points[i + 1] + " click 1");
				Thread.Sleep(500);
			}
		}

		/// <summary>Double-clicks a point of the window of that title.</summary>
		public static void DoubleClick(string title, int x, int y)
		{
			Xdotool("mousemove --window " + Window(title) + " " + x + " " + y + " click --repeat 2 --delay 100 1");
			Thread.Sleep(500);
		}

		/// <summary>Waits until the condition holds, at most a minute.</summary>
		public static bool Eventually(Func<bool> condition)
		{
			// 240 × 250 ms = one minute; it returns false rather than throwing, so the caller's
			// assertion reports it.
			for (int i = 0; i < 240; i++)
			{
				if (condition())
					return true;
				Thread.Sleep(250);
			}
			return false;
		}
	}
}
