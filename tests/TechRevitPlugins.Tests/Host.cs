using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TechRevitPlugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TechRevitPlugins.Tests
{
    /// <summary>
    /// Does the host's part for a test: one open document, the raised external events, and the user's
    /// answer to each message box the add-in shows.
    /// </summary>
    public class Host : IDisposable
    {
        public Document Doc = new Document();
        public UIDocument UIDoc;
        public UIApplication UIApp;
        public ExecuteEventHandler Handler = new ExecuteEventHandler();
        public ExternalEvent Event;
        public string Messages = "";
        System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };

        public Host()
        {
            UIDoc = new UIDocument(Doc);
            UIApp = new UIApplication(UIDoc);
            Event = ExternalEvent.Create(Handler);
            Config.ModuleDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Config.ModuleDirectory);
            Config.RecentFamilyData.Clear();
            FamilyPanel.isRun = false;
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    Messages += box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box) + "\n";
                    box.Close();
                }
            };
            closer.Start();
        }

        /// <summary>
        /// Runs the raised external events as the host does on its UI thread.
        /// </summary>
        public void RunRaised()
        {
            ExternalEvent.RunRaised(UIApp);
        }

        public static void Pump(Func<bool> until)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!until())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public T[] Elements<T>()
        {
            return new FilteredElementCollector(Doc).OfClass(typeof(T)).ToElements().Cast<T>().ToArray();
        }

        public void Dispose()
        {
            closer.Dispose();
        }
    }
}
