using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using Xunit;

// The device stand-in, the host's statics and the plug-in's statics are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RuntimeDeployTool.Tests
{
    /// <summary>Loads the plug-in into the host stand-in once, as the host example does.</summary>
    internal static class TestHost
    {
        private static bool loaded;

        public static void Load()
        {
            if (loaded)
                return;
            // The delivery folders, as the host example takes them: HOST_ROOT_FOLDER or /tmp/rdt-root.
            string root = System.Environment.GetEnvironmentVariable("HOST_ROOT_FOLDER") ?? "/tmp/rdt-root";
            System.IO.Directory.CreateDirectory(root);
            PELTELOR.ElreVia.Core.Components.ComponentManager.Singleton.RootFolder = root;
            PELTELOR.ElreVia.Host.Host.Load(typeof(MainEditor).Assembly);
            loaded = true;
        }

        public static IEnumerable<T> Find<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (T found in Find<T>(child))
                    yield return found;
            }
        }
    }
}
