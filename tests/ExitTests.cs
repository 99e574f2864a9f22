/*
 * Checks the exit menu handler through the shared ProgramFixture. With a track playing and its
 * artwork file present, exit must store DisplayTime in the registry, leave NowPlaying disconnected
 * and delete that file.
 */
using System;
using System.IO;
using Microsoft.Win32;
using tnpApp;
using Xunit;

namespace Tests
{
	public class ExitTests : IClassFixture<ProgramFixture>
	{
		private ProgramFixture f;

		public ExitTests(ProgramFixture fixture)
		{
			f = fixture;
		}

		[Fact]
		public void ExitSavesTheSettingsDisconnectsAndDeletesTheArtworkFile()
		{
			f.Play(1, "Morning Light");
			Assert.True(File.Exists(NowPlaying.Instance.ArtworkPath));
			Settings.Instance.DisplayTime = 11;
			f.Click("exitMI_Click");
			Assert.Equal(11, Registry.CurrentUser.OpenSubKey(Settings.regKey).GetValue("DisplayTime"));
			Assert.False(NowPlaying.Instance.IsConnected);
			Assert.False(File.Exists(NowPlaying.Instance.ArtworkPath));
		}
	}
}
