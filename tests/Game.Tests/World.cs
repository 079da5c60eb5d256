using System;
using System.IO;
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
