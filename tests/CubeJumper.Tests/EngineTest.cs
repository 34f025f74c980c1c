/*
 * Gives every test a freshly reset Host and its own temporary save folder, and resets and deletes
 * both on Dispose. Parallel runs are disabled because Host and Application.persistentDataPath are
 * shared statics.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CubeJumper.Tests
{
    /// <summary>Each test starts on a fresh player with its own save folder.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "cubejumper-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Host.Reset();
            Application.persistentDataPath = DataPath;
        }

        public void Dispose()
        {
            Host.Reset();
            if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        }
    }
}
