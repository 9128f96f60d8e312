// The start (the engine host's part): settings, the bootstrap scene and the frame loop.
using System;
using System.Threading;
using UnityEngine;

// Options (command line, or the env var in brackets):
//   --tablet [HOST_TABLET=1]       a tablet screen (2048 x 1536 at 264 dpi) instead of the phone default
//   --data <dir> [HOST_DATA]       Application.persistentDataPath
//   --lang <SystemLanguage> [HOST_LANG]   Application.systemLanguage, e.g. French
//   --quiet [HOST_QUIET=1]         no engine log on stderr
//   --device <model> [HOST_DEVICE] SystemInfo.deviceModel, e.g. iPad2,5 (a low quality device)
//   --debug [HOST_DEBUG=1]         the debug scene's test buttons and the bundle readout
// Commands on standard input: see Commands.
static class Program
{
	static int Main(string[] args)
	{
		bool tablet = Environment.GetEnvironmentVariable("HOST_TABLET") == "1";
		string data = Environment.GetEnvironmentVariable("HOST_DATA");
		string lang = Environment.GetEnvironmentVariable("HOST_LANG");
		string device = Environment.GetEnvironmentVariable("HOST_DEVICE");
		EngineHost.Quiet = Environment.GetEnvironmentVariable("HOST_QUIET") == "1";
		SceneBuilder.DebugScene = Environment.GetEnvironmentVariable("HOST_DEBUG") == "1";
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--tablet": tablet = true; break;
				case "--quiet": EngineHost.Quiet = true; break;
				case "--data": data = args[++i]; break;
				case "--lang": lang = args[++i]; break;
				case "--device": device = args[++i]; break;
				case "--debug": SceneBuilder.DebugScene = true; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		if (tablet)
		{
			Screen.width = 2048;
			Screen.height = 1536;
			Screen.dpi = 264f;
		}
		if (!string.IsNullOrEmpty(data))
		{
			Application.persistentDataPath = System.IO.Path.GetFullPath(data);
		}
		if (!string.IsNullOrEmpty(device))
		{
			SystemInfo.deviceModel = device;
		}
		if (!string.IsNullOrEmpty(lang))
		{
			Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), lang, true);
		}

		Commands commands = new Commands();
		SceneBuilder.RegisterScenes();
		EngineHost.BuildScene(SceneBuilder.BuildBootstrap);
		while (commands.RunNext())
		{
			EngineHost.Step();
			Thread.Sleep(15);
		}
		EngineHost.Quit();
		return 0;
	}
}
