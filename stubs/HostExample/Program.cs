// Stand-in for the host IDE's start: loads the plug-in, runs a command by its batch words
// (default: update "Deploy Control SL", the main editor) once the main window is shown, and
// prints the plug-in's messages on standard output until the window is closed.
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Host
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string[] words = args.Length > 0 ? args : new[] { "update", "Deploy Control SL" };
            ComponentManager.Singleton.RootFolder = Setting("RootFolder", "HOST_ROOT_FOLDER");
            string plugIn = Setting("PlugIn", "HOST_PLUG_IN");
            if (string.IsNullOrEmpty(plugIn))
                plugIn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RuntimeDeployTool.dll");
            Host.Load(Assembly.LoadFrom(plugIn));

            Form window = Host.Engine.MainFrame.Window;
            window.Shown += (sender, e) => Host.RunBatch(words);
            Application.Run(window);
            return 0;
        }

        private static string Setting(string name, string environmentVariable)
        {
            return Environment.GetEnvironmentVariable(environmentVariable) ?? ConfigurationManager.AppSettings[name];
        }
    }
}
