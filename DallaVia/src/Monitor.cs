/*
 * Watches the favorites folder tree for .url files being created, renamed or deleted, and batches
 * these changes into client sync runs. SyncIfReady is called by a five-second timer and by each
 * event. It starts a run once the batch's first change is old enough, or once the forced interval
 * since the last run has passed. Watching stays off during a run until SyncComplete turns it back
 * on.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;

namespace Ixnelix
{
	public class Monitor
	{
		private FileSystemWatcher _fsw;
		private int _currentCount = 0;
		private DateTime _lastChange = DateTime.MinValue;
		public DateTime _lastSync = DateTime.MinValue;
		private int _delaySeconds;
		public int _forceSyncDelaySeconds;
		private System.Threading.Timer _timer;
		private int _timerDelay = 5000; // 5 seconds
		private bool _watching = true;

		public Monitor(int delaySeconds, int forceSyncDelaySeconds)
		{
			_delaySeconds = delaySeconds;
			_forceSyncDelaySeconds = forceSyncDelaySeconds;
			_lastSync = DateTime.Now;
			// The timer fires at once and then every five seconds, and its callback also drives
			// MainForm.UpdateSyncStatus.
			_timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnTimer), null, 0, _timerDelay);
			Logger.Log.Info("Monitor Constructor");
			_fsw = new System.IO.FileSystemWatcher();

			_fsw.Path = MainForm.GetFavsFolder();
			_fsw.Filter = "*.url";
			_fsw.Created += new System.IO.FileSystemEventHandler(this.fsw_Created);
			_fsw.Renamed += new System.IO.RenamedEventHandler(this.fsw_Renamed);
			_fsw.Deleted += new System.IO.FileSystemEventHandler(this.fsw_Deleted);
			_fsw.IncludeSubdirectories = true;
			_fsw.EnableRaisingEvents = true;
			MainForm.SyncComplete += new MainForm.OnSyncComplete(MainForm_SyncComplete);
		}

		public void OnTimer(Object stateInfo)
		{
			SetStatus("Current Changes : " + _currentCount.ToString());
			SyncIfReady();
			MainForm.UpdateSyncStatus();
		}

		public void fsw_Created(object sender, FileSystemEventArgs e)
		{
			SetStatus("Created:" + e.Name);
			HandleChange();
			SyncIfReady();
		}

		private void fsw_Renamed(object sender, RenamedEventArgs e)
		{
			SetStatus("Renamed:" + e.Name);
			HandleChange();
			SyncIfReady();
		}

		private void fsw_Deleted(object sender, FileSystemEventArgs e)
		{
			SetStatus("Deleted:" + e.Name);
			HandleChange();
			SyncIfReady();
		}

		private void HandleChange()
		{
			if(_watching == false)
				return;

			SetStatus("HandleChange:" + _lastChange.ToShortTimeString());
			// Only the first change after a run sets the timestamp, so the delay counts from the
			// start of a batch, not from the latest change.
			if(_currentCount <= 0)
			{
				_lastChange = DateTime.Now;
			}
			_currentCount++;
		}

		private void SyncIfReady()
		{
			if(_watching == false)
				return;

			TimeSpan elapsedLastSync = DateTime.Now.Subtract(_lastSync);
			// For example, with forceSyncDelaySeconds set to 600, a run starts 600 seconds after
			// the previous one even when nothing has changed.
			bool forceSync = elapsedLastSync.TotalSeconds >= _forceSyncDelaySeconds;
			// _lastChange stays MinValue until the first change, so before then only a forced run
			// can start.
			if(_lastChange == DateTime.MinValue && !forceSync)
				return;

			TimeSpan elapsed = DateTime.Now.Subtract(_lastChange);
			if(forceSync || (_currentCount > 0 && elapsed.TotalSeconds >= _delaySeconds))
			{
				_currentCount = 0;
				StartSync(forceSync);
			}
		}

		private void StartSync(bool forceSync)
		{
			_lastSync = DateTime.Now;
			// With watching off, HandleChange and SyncIfReady do nothing until SyncComplete runs.
			_watching = false;
			if(forceSync)
				SetStatus("Checking server for changes");
			else
				SetStatus("Syncing");
			MainForm.KickApp(" /silent");
		}

		public void SetStatus(string status)
		{
			if(Program.App != null)
				Program.App.SetStatus(status);
		}

		private void MainForm_SyncComplete()
		{
			System.Threading.Thread.Sleep(5000);
			// wait a bit in case some threads are still stuck
			_watching = true;
		}
	}
}
