/*
 * Tests VersionChecker by writing a product file to a fresh folder and serving it with the update
 * server process on a free port. Web requests reach that port through the default proxy. Check
 * makes one IsNewVersionAvailable call while the server is up and returns the checker after the
 * server stops. Later calls therefore rely on what the first call kept in memory and under the
 * test's own registry key.
 */
using System;
using System.IO;
using System.Net;
using Microsoft.Win32;
using Solrenex.Utilities;
using Xunit;

namespace Tests
{
	/// <summary>VersionChecker against the update server stand-in, each test under a key of its own.</summary>
	public class VersionCheckerTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own key, folder and
		/// port.
		/// </summary>
		private string key = @"Software\NotifyTunesTests\" + Guid.NewGuid().ToString("N");
		private string folder = Repo.NewFolder(Guid.NewGuid().ToString("N"));
		private int port = Repo.FreePort();

		public VersionCheckerTests()
		{
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
		}

		private VersionChecker Check(string xml)
		{
			File.WriteAllText(Path.Combine(folder, "testproduct.xml"), xml);
			using (StandInProcess server = StandInProcess.UpdateServer(folder, port)) {
				VersionChecker checker = new VersionChecker("testproduct", key, new Version(1, 0, 0));
				checker.IsNewVersionAvailable();
				return checker;
			}
		}

		[Fact]
		public void ANewerVersionOnTheServerIsFoundAndKept()
		{
			VersionChecker checker = Check("<root><application product=\"testproduct\" version=\"2.1.0\" url=\"http://www.solrenex.example/get\"><notes>Faster popups.</notes></application></root>");
			Assert.Equal(new Version(2, 1, 0), checker.LatestVersion.CurrentVersion);
			Assert.Equal("http://www.solrenex.example/get", checker.LatestVersion.LocationURL);
			Assert.Equal("Faster popups.", checker.LatestVersion.Notes);
			// The server has stopped by now, so this answer comes from the version found earlier.
			Assert.True(checker.IsNewVersionAvailable());
			Assert.True((DateTime.Now - checker.LastChecked).TotalMinutes < 1);
			RegistryKey stored = Registry.LocalMachine.OpenSubKey(key + @"\UpdateCheck");
			foreach (string name in new string[] { "Check", "Freq", "Active", "Version", "Location", "Desc" })
				Assert.NotNull(stored.GetValue(name));
			Assert.Equal("2.1.0", stored.GetValue("Version"));
		}

		[Fact]
		public void TheProgramsOwnVersionIsNotNewer()
		{
			Assert.False(Check("<root><application version=\"1.0.0\"/></root>").IsNewVersionAvailable());
		}

		/// <summary>
		/// The rows are: no application element, an application with no version, notes holding a
		/// child element, and text that is not XML. A missing version reads as 0.0, and notes with
		/// markup read as empty.
		/// </summary>
		[Theory]
		[InlineData("<root><other version=\"2.0\"/></root>", "0.0", "")]
		[InlineData("<root><application url=\"u\"><notes>n</notes></application></root>", "0.0", "n")]
		[InlineData("<root><application version=\"2.0\"><notes>a<b/>c</notes></application></root>", "2.0", "")]
		[InlineData("not xml", "0.0", "")]
		public void OnlyAnApplicationElementWithAVersionAndPlainNotesCounts(string xml, string version, string notes)
		{
			VersionChecker checker = Check(xml);
			Assert.Equal(new Version(version), checker.LatestVersion.CurrentVersion);
			Assert.Equal(notes, checker.LatestVersion.Notes);
		}

		[Theory]
		[InlineData(0, VersionChecker.CheckInterval.Daily)]
		[InlineData(10, VersionChecker.CheckInterval.Weekly)]
		[InlineData(30, VersionChecker.CheckInterval.Monthly)]
		[InlineData(45, VersionChecker.CheckInterval.Monthly)]
		public void AStoredIntervalSnapsDownOnLoad(int stored, VersionChecker.CheckInterval expected)
		{
			// The stored Freq is read when the checker is built: 0 gives Daily, 10 gives Weekly,
			// and 30 or 45 give Monthly.
			Registry.LocalMachine.CreateSubKey(key + @"\UpdateCheck").SetValue("Freq", stored);
			Assert.Equal(expected, new VersionChecker("testproduct", key, new Version(1, 0)).Interval);
		}

		[Fact]
		public void AnInactiveCheckerAsksNothing()
		{
			Registry.LocalMachine.CreateSubKey(key + @"\UpdateCheck").SetValue("Active", 0);
			VersionChecker checker = Check("<root><application version=\"9.0\"/></root>");
			// With Active at 0 the check stamps nothing and finds no version; turning it on writes
			// 1 back.
			Assert.False(checker.CheckForUpdates);
			Assert.Equal(DateTime.MinValue, checker.LastChecked);
			Assert.True(checker.LatestVersion.IsEmpty);
			checker.CheckForUpdates = true;
			Assert.Equal(1, Registry.LocalMachine.OpenSubKey(key + @"\UpdateCheck").GetValue("Active"));
		}

		[Fact]
		public void AFailedRequestStillStampsTheCheckAndWaitsItsInterval()
		{
			// No server listens on this test's port yet, so the request fails, yet the check time
			// is still set and stored.
			VersionChecker checker = new VersionChecker("testproduct", key, new Version(1, 0));
			Assert.False(checker.IsNewVersionAvailable());
			Assert.True((DateTime.Now - checker.LastChecked).TotalMinutes < 1);
			Assert.NotNull(Registry.LocalMachine.OpenSubKey(key + @"\UpdateCheck").GetValue("Check"));

			// With the server up and a newer version there, the next check waits for its day.
			Assert.False(Check("<root><application version=\"9.0\"/></root>").IsNewVersionAvailable());
		}
	}
}
