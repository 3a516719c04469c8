// Stand-in of Revit, the host program: loads the add-in assembly named on the command line, starts
// its IExternalApplication, shows a button per ribbon push button, runs a button's command over one
// open document, and runs the raised external events on its UI thread.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // As Revit does, the add-in's own folder serves the assemblies it depends on, whatever their version.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            Assembly addin = Assembly.LoadFrom(args[0]);
            IExternalApplication app = (IExternalApplication)Activator.CreateInstance(addin.GetTypes().First(t => typeof(IExternalApplication).IsAssignableFrom(t)));
            UIControlledApplication application = new UIControlledApplication();
            app.OnStartup(application);

            UIApplication uiApp = new UIApplication(new UIDocument(new Document()));
            Form window = new Form { Text = "Revit", Width = 640, Height = 100 };
            FlowLayoutPanel ribbon = new FlowLayoutPanel { Dock = DockStyle.Fill };
            window.Controls.Add(ribbon);
            foreach (PushButton item in application.GetRibbonPanels().SelectMany(panel => panel.GetItems()))
            {
                Button button = new Button { Text = item.ItemText, AutoSize = true };
                button.Click += (sender, e) =>
                {
                    IExternalCommand command = (IExternalCommand)Assembly.LoadFrom(item.AssemblyName).CreateInstance(item.ClassName);
                    string message = "";
                    Console.WriteLine("Revit: " + item.ClassName + " " + command.Execute(new ExternalCommandData { Application = uiApp }, ref message, new ElementSet()));
                };
                ribbon.Controls.Add(button);
            }
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                ExternalEvent.RunRaised(uiApp);
                timer.Start();
            };
            timer.Start();
            Application.Run(window);
            app.OnShutdown(application);
        }
    }
}
