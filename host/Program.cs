// host/ is the start of the app: a console program that builds the app's scene in code (Scene), plays it
// from typed commands read one a line on standard input (Session) and prints its logs, pop-ups and,
// on `show`, the screen as text (Show). Run: dotnet run --project host
using System;
using System.IO;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// The engine prints every log line itself; the start prints them once, in order, with its notes.
			TextWriter stdout = Console.Out;
			Console.SetOut(TextWriter.Null);
			Session session = Session.Start();
			stdout.Write(session.StartOutput);
			stdout.Flush();
			string line;
			while (!session.Ended && (line = Console.In.ReadLine()) != null)
			{
				stdout.Write(session.Execute(line));
				stdout.Flush();
			}
			return 0;
		}
	}
}
