/*
 * Checks that booting on a fresh data folder reaches the menu's title, writes the first save,
 * extracts one wav per effect, and leaves input enabled without errors.
 */
using System.IO;
using MIRAVIK;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests : World
	{
		[Fact]
		public void BootReachesTheTitleWithAFreshSaveAndTheSoundFiles()
		{
			Boot();

			Assert.Equal("Menu", Engine.ActiveSceneName);
			Assert.Equal("Title", State);
			Assert.True(File.Exists(System.IO.Path.Combine(Data, "save0.dat")));
			Assert.Equal(AudioIndex.SeNum, Directory.GetFiles(System.IO.Path.Combine(Data, "SE"), "*.wav").Length);
			Assert.True(Host.Game.InputEnabled);
			Assert.Empty(Engine.Errors);
		}
	}
}
