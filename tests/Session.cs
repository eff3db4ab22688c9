using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine and data folder for each test.
/// </summary>
public abstract class Session : IDisposable
{
	protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected Session()
	{
		Engine.Reset();
		Engine.DataPath = DataDir;
		Directory.CreateDirectory(DataDir);
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(DataDir, true);
	}
}
