/*
 * Checks what the save file carries across a Boot. Saved values come back and their settings are
 * applied, while a save the master tables reject, or a truncated or corrupt file, gives fresh data
 * with no logged errors.
 */
using System.Reflection;
using MIRAVIK;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ProgressTests : World
	{
		private static ApplicationData AppData
		{
			get { return ApplicationManager.Instance.AppData; }
		}

		private static float MixerValue(string name)
		{
			AudioManager.Instance.Mixer.GetFloat(name, out var value);
			return value;
		}

		[Fact]
		public void WhatTheGameSavedIsBackAtTheNextStart()
		{
			Boot();
			AppData.AddCoin(123);
			AppData.AddScore(4567);
			AppData.Config.DisableBgm = true;
			AppData.Save();

			Boot();

			Assert.Equal(123, AppData.CoinNum);
			Assert.Equal(4567, AppData.TotalScore);
			Assert.True(AppData.Config.DisableBgm);
			// -80 on the mixer is the muted level that the reloaded DisableBgm flag sets.
			Assert.Equal(-80f, MixerValue("BGMVolume"), 3);
		}

		[Theory]
		[InlineData("version_", 2)]
		[InlineData("ball", 99)]
		public void ASaveTheTablesRejectGivesFreshData(string change, int value)
		{
			Boot();
			AppData.AddCoin(123);
			if (change == "ball")
			{
				AppData.GetBall(1).Id = value;
			}
			else
			{
				// version_ is private, so it is changed by reflection.
				typeof(ApplicationData).GetField(change, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(AppData, value);
			}
			// CheckFormat must already fail before saving, so the reboot goes through the
			// rejection path.
			Assert.False(AppData.CheckFormat(MasterTableObject.Instance));
			AppData.Save();

			Boot();

			Assert.Equal(0, AppData.CoinNum);
			Assert.True(AppData.CheckFormat(MasterTableObject.Instance));
		}

		[Theory]
		[InlineData(2)]
		[InlineData(-1)]
		public void ADamagedSaveGivesFreshData(int length)
		{
			Boot();
			AppData.AddCoin(123);
			AppData.Save();
			string path = System.IO.Path.Combine(Data, "save0.dat");
			byte[] bytes = System.IO.File.ReadAllBytes(path);
			if (length < 0)
			{
				// The length header one short: the cipher text ends inside a block.
				System.BitConverter.GetBytes(bytes.Length - 5).CopyTo(bytes, 0);
			}
			else
			{
				// Cut to two bytes, the file cannot even hold its four-byte length header.
				System.Array.Resize(ref bytes, length);
			}
			System.IO.File.WriteAllBytes(path, bytes);

			Boot();

			Assert.Empty(Engine.Errors);
			Assert.Equal(0, AppData.CoinNum);
		}
	}
}
