using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh engine with an empty save folder for each test.
public abstract class EngineTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		Directory.CreateDirectory(DataPath);
		EngineHost.PersistentDataPath = DataPath;
		EngineHost.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Directory.Delete(DataPath, true);
	}
}
