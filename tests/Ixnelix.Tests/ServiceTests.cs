/*
 * End-to-end tests of DallaVia.exe, each on a new Machine with a new user on the local web
 * service. They launch it, change the favorites or the server, and poll with Machine.Eventually
 * until the change arrives at the other side. Each test kills the process in finally, so none
 * outlives its test. The last test works the tray icon and status window by screen points.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Ixnelix.Tests
{
	public class ServiceTests
	{
		[Fact]
		public void ServiceSyncsEachChangeWithoutItsStatusWindow()
		{
			Machine machine = new Machine();
			string user = Machine.NewUser();
			machine.SetUser(user, "pw");
			Directory.CreateDirectory(machine.Favorites);
			using (Process service = machine.Launch("DallaVia.exe", ""))
			{
				try
				{
					// Gives the service time to start watching the Favorites folder before the
					// first change.
					Thread.Sleep(3000);
					machine.AddFavorite("First.url", "http://first.example/");
					Assert.True(Machine.Eventually(() => Machine.Stored(user).Contains("First")));
					Thread.Sleep(15000);                   // the sync is seen complete, then watching resumes
					machine.AddFavorite("Second.url", "http://second.example/");
					Assert.True(Machine.Eventually(() => Machine.Stored(user).Contains("Second")));
					Assert.False(service.HasExited);
				}
				finally
				{
					service.Kill();
				}
			}
		}

		[Fact]
		public void ServiceChecksTheServerEveryAutoSyncDelaySeconds()
		{
			string user = Machine.NewUser();
			Machine other = new Machine(), watched = new Machine();
			other.SetUser(user, "pw");
			// Only the watched machine gets a delay, of five seconds. It must pick up the other
			// machine's change by checking the server, since nothing changes in its own folder.
			watched.SetUser(user, "pw", 5);
			Directory.CreateDirectory(watched.Favorites);
			using (Process service = watched.Launch("DallaVia.exe", ""))
			{
				try
				{
					other.AddFavorite("Elsewhere.url", "http://elsewhere.example/");
					Assert.Equal(0, other.Client("/silent"));
					Assert.True(Machine.Eventually(() => File.Exists(Path.Combine(watched.Favorites, "Elsewhere.url"))));
				}
				finally
				{
					service.Kill();
				}
			}
		}

		[Fact]
		public void ServiceWithNoClientRegisteredKeepsWatchingUntilThereIsOne()
		{
			Machine machine = new Machine();
			string user = Machine.NewUser();
			machine.SetUser(user, "pw", 2);
			Directory.CreateDirectory(machine.Favorites);
			// Deleting this registry key leaves the service with no client registered to start.
			Directory.Delete(Path.Combine(machine.Home, ".mono", "registry", "CurrentUser", "software", "microsoft", "internet explorer"), true);
			using (Process service = machine.Launch("DallaVia.exe", ""))
			{
				try
				{
					Thread.Sleep(10000);                   // a forced sync finds no client to start
					Assert.False(service.HasExited);
					// Building a Machine on the same home runs the seeding script again, which
					// brings the key back.
					new Machine(machine.Home);             // the installer registers the client
					machine.AddFavorite("Later.url", "http://later.example/");
					Assert.True(Machine.Eventually(() => Machine.Stored(user).Contains("Later")));
				}
				finally
				{
					if (!service.HasExited)
						service.Kill();
				}
			}
		}

		[Fact]
		public void StatusWindowStopEndsTheServiceOnlyWhenConfirmed()
		{
			Machine machine = new Machine();
			machine.SetUser(Machine.NewUser(), "pw");
			Directory.CreateDirectory(machine.Favorites);
			// A tray panel is started so the service's icon has somewhere to dock; the panel
			// window is then found by its title, panel.
			using (Process tray = Process.Start(new ProcessStartInfo("trayer", "--edge top --align left --widthtype request --height 24") { UseShellExecute = false }))
			using (Process service = machine.Launch("DallaVia.exe", ""))
			{
				try
				{
					Thread.Sleep(5000);                            // the icon docks in the tray
					Machine.DoubleClick("panel", 12, 12);          // the tray icon opens the status window
					Machine.Click("Ixnelix Service", 345, 30);     // Stop
					Machine.Click("Ixnelix Service", 245, 66);     // No
					// Answering No must leave the service running.
					Assert.False(service.HasExited);
					Machine.Click("Ixnelix Service", 345, 30);     // Stop
					Machine.Click("Ixnelix Service", 153, 66);     // Yes
					Assert.True(Machine.Eventually(() => service.HasExited));
				}
				finally
				{
					if (!service.HasExited)
						service.Kill();
					tray.Kill();
				}
			}
		}
	}
}
