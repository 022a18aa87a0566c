using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NowhereProphet.Tests
{
    // Each test starts from an empty engine, with PlayerPrefs in a folder of its own.
    public abstract class EngineTestBase : IDisposable
    {
        readonly string data;

        protected EngineTestBase()
        {
            data = Path.Combine(Path.GetTempPath(), "nwp-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("NWP_DATA_PATH", data);
            EngineHost.Reset();
        }

        public void Dispose()
        {
            EngineHost.Reset();
            Directory.Delete(data, true);
        }
    }
}
