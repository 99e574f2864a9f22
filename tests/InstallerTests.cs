using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
	public class InstallerTests
	{
		[Fact]
		public void InstallUtilRunsTheProcessCheckAndCompletesWhenNeitherProgramRuns()
		{
			string dir = Path.Combine(Path.GetTempPath(), "notifytunes-install-test");
			Directory.CreateDirectory(dir);
			string dll = Path.Combine(dir, "MIVITRAInstallUtilities.dll");
			File.Copy(Path.Combine(Repo.Root, "001_MIVITRAInstallUtilities/bin/Debug/net48/MIVITRAInstallUtilities.dll"), dll, true);
			ProcessStartInfo info = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe MIVITRAInstallUtilities.dll");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.WorkingDirectory = dir;
			Process p = Process.Start(info);
			// A running NotifyTunes or iTunes would bring up the prompt instead.
			if (!p.WaitForExit(30000))
				p.Kill();
			string output = p.StandardOutput.ReadToEnd();
			Assert.Equal(0, p.ExitCode);
			Assert.Contains("OnAfterInstall", output);
			Assert.Contains("OnCommitted", output);
			Assert.DoesNotContain("Rollback", output);
		}
	}
}
