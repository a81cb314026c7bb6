// example/ does the part of a scene that holds the account services: it puts the AccountManager on an
// object, logs NAME in, loads the gem rewards, adds GEMS and prints the total the handler shows, running
// the engine's frames until each answer arrives. Run: dotnet run --project example -- NAME PASSWORD GEMS
using System;
using System.IO;
using DRANEVIK;
using Stubs;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 3)
			{
				Console.Error.WriteLine("usage: dotnet run --project example -- NAME PASSWORD GEMS");
				return 2;
			}
			// The engine prints every log line itself; the example prints only the answer.
			TextWriter stdout = Console.Out;
			Console.SetOut(TextWriter.Null);
			new GameObject("Account", typeof(AccountManager));
			bool loggedIn = false, failed = false, loaded = false;
			AccountManager.Instance.LogIn(args[0], args[1], () => loggedIn = true, () => failed = true);
			RunUntil(() => loggedIn || failed);
			if (loggedIn)
			{
				GemRewardsHandler.dataLoadedEvent += () => loaded = true;
				GemRewardsHandler.Instance.Load();
				RunUntil(() => loaded);
			}
			if (!loaded)
			{
				stdout.WriteLine(Engine.Logs.FindLast(l => l.StartsWith("Error: ")));
				return 1;
			}
			GemRewardsHandler.Instance.AddReward(int.Parse(args[2]));
			Engine.RunFrames(3);	// the cloud save is pushed from AccountManager.LateUpdate and answers a frame later
			stdout.WriteLine(GemRewardsHandler.Instance.GetDisplayReward());
			return 0;
		}

		/// <summary>Runs frames until DONE, for at most ten seconds.</summary>
		static void RunUntil(Func<bool> done)
		{
			for (int i = 0; i < 600 && !done(); i++) Engine.RunFrame();
		}
	}
}
