/*
 * Runs installutil on the install utilities assembly while the player process is up. It then finds
 * the setup prompt with xdotool, quits the player and clicks Retry. Setup is expected to finish
 * with a commit and no rollback.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
	public class InstallerTests
	{
		[Fact]
		public void WhileITunesRunsSetupAsksAndRetryGoesOnOnceItHasQuit()
		{
			string dir = Repo.NewFolder("install");
			File.Copy(Path.Combine(Repo.Root, "MIVITRAInstallUtilities/bin/Debug/net48/MIVITRAInstallUtilities.dll"), Path.Combine(dir, "MIVITRAInstallUtilities.dll"));
			StandInProcess iTunes = StandInProcess.ITunes();
			ProcessStartInfo info = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe MIVITRAInstallUtilities.dll");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.WorkingDirectory = dir;
			Process setup = Process.Start(info);
			try {
				// The prompt: its Retry button is the middle one along its bottom edge.
				Process find = Process.Start(new ProcessStartInfo("xdotool", "search --sync --name \"NotifyTunes Setup\" getwindowgeometry --shell") { UseShellExecute = false, RedirectStandardOutput = true });
				// The search uses --sync, so it blocks until the prompt appears; after 20 seconds
				// it is killed and the test fails.
				bool found = find.WaitForExit(20000);
				if (!found)
					find.Kill();
				Assert.True(found, "no prompt while iTunes runs");
				string[] geometry = find.StandardOutput.ReadToEnd().Split('\n');
				// getwindowgeometry --shell prints lines such as WINDOW=, X=100, Y=50, WIDTH=400
				// and HEIGHT=150, so each value is read after its prefix. With these numbers the
				// click lands at 300, 178.
				int x = int.Parse(geometry[1].Substring(2)), y = int.Parse(geometry[2].Substring(2));
				int width = int.Parse(geometry[3].Substring(6)), height = int.Parse(geometry[4].Substring(7));
				// The player must have quit before Retry is pressed; the second Dispose in finally
				// finds it exited and does nothing.
				iTunes.Dispose();
				Process.Start("xdotool", "mousemove " + (x + width / 2) + " " + (y + height - 22) + " click 1").WaitForExit();
				Assert.True(setup.WaitForExit(20000), "setup still waits after Retry");
			} finally {
				iTunes.Dispose();
				if (!setup.HasExited)
					setup.Kill();
			}
			string output = setup.StandardOutput.ReadToEnd();
			Assert.Equal(0, setup.ExitCode);
			Assert.Contains("OnCommitted", output);
			Assert.DoesNotContain("Rollback", output);
		}
	}
}
