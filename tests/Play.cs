using System.IO;
using UnityEngine;

// starts each test on a fresh engine with its own saved-data folder, and drives scenes as the host does
public static class Play
{
	public static void NewEngine()
	{
		Engine.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		Engine.PersistentDataPath = dir;
	}
}
