// The start: plays the Unity player's part on an Android phone and reads the player's commands.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		/// <summary>Game time run after a tap or the back key, so the screen settles.</summary>
		private const float SettleTime = 1f;

		public static int Main(string[] args)
		{
			var data = System.IO.Path.Combine(AppContext.BaseDirectory, "data");
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
				{
					data = System.IO.Path.GetFullPath(args[++i]);
				}
			}
			Game.Boot(data);
			Game.Wait(5f);

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
				{
					continue;
				}
				switch (words[0])
				{
					case "quit":
						return 0;
					case "tap" when words.Length == 2:
						if (!Game.Tap(words[1]))
						{
							Console.WriteLine("nothing to tap named {0}{1}", words[1], Game.InputEnabled ? "" : " (input is off)");
						}
						Game.Wait(SettleTime);
						break;
					case "swipe" when words.Length == 4:
						if (!Game.Swipe(words[1], Number(words[2]), Number(words[3])))
						{
							Console.WriteLine("nothing to swipe named {0}", words[1]);
						}
						Game.Wait(SettleTime);
						break;
					case "back":
						Game.Back();
						Game.Wait(SettleTime);
						break;
					case "wait" when words.Length == 2:
						Game.Wait(Number(words[1]));
						break;
					case "screen":
						Console.Write(Game.ScreenText());
						break;
					default:
						Console.WriteLine("commands: tap NAME, swipe NAME DX DY, back, wait S, screen, quit");
						break;
				}
				if (Application.QuitRequested)
				{
					// The game asked to quit, as the phone would end it.
					return 0;
				}
			}
			return 0;
		}

		private static float Number(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}
	}
}
