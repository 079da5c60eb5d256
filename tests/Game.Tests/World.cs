using System;
using System.Collections.Generic;
using System.IO;
using MIRAVIK;
using Xunit;
using Host;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>A game booted by the host's builders on an emptied engine and a new data folder.</summary>
	public abstract class World : IDisposable
	{
		protected readonly string Data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected World()
		{
			Host.Game.Out = _ => { };
			UnityEngine.Debug.Sink = _ => { };
		}

		/// <summary>Boots and runs until the menu's title has settled.</summary>
		protected void Boot()
		{
			Host.Game.Boot(Data);
			Host.Game.Wait(5f);
		}

		protected static void Tap(string name)
		{
			Xunit.Assert.True(Host.Game.Tap(name), "no active " + name + " to tap");
			Host.Game.Wait(1f);
		}

		/// <summary>Boots, lets the save be prepared, and starts the stage (Little Red's unless named)
		/// from stage select.</summary>
		protected void StartRace(Action<ApplicationData> save = null, string stage = "LittleRed")
		{
			Boot();
			ApplicationManager.Instance.AppData.FinishTutorial();
			save?.Invoke(ApplicationManager.Instance.AppData);
			Tap("Start");
			Assert.True(Host.Game.Tap(stage));
			WaitFor("Opening");
			while (!Host.Game.InputEnabled)
			{
				Host.Game.Frame();
			}
		}

		/// <summary>Runs frames until the race reaches the state; the states passed on the way.</summary>
		protected static List<string> WaitFor(string state, float seconds = 20f)
		{
			var passed = new List<string>();
			for (float t = 0f; t < seconds && State != state; t += Host.Game.FrameTime)
			{
				Host.Game.Frame();
				if (passed.Count == 0 || passed[passed.Count - 1] != State)
				{
					passed.Add(State);
				}
			}
			Assert.Equal(state, State);
			return passed;
		}

		protected static string State
		{
			get { return Host.Game.State; }
		}

		public void Dispose()
		{
			UnityEngine.Debug.Sink = _ => { };
			if (Directory.Exists(Data))
			{
				Directory.Delete(Data, true);
			}
		}
	}
}
