/*
 * Sets up and tears down each test's surroundings and holds the helpers the tests share. The
 * constructor points Config at the local cloud server, signs in when no token is held, makes a
 * fresh module directory, and clears the registry key, the recent data and the placement flag. It
 * then starts a timer that records and closes every message box. Dispose closes the add-in windows
 * and stops both timers. Tests run one at a time because Config, the forms and isRun are static.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using TechRevitPlugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TechRevitPlugins.Tests
{
    /// <summary>
    /// Does the host's part for a test: one open document, the raised external events, and the user's
    /// answer to each message box the add-in shows; the cloud server stand-in runs on a free port.
    /// </summary>
    public class Host : IDisposable
    {
        /// <summary>
        /// Started once, when the class is first used; every Host and every Serve server forwards
        /// to this address.
        /// </summary>
        public static readonly string ServiceUrl = StartCloudServer();
        public Document Doc = new Document();
        public UIDocument UIDoc;
        public UIApplication UIApp;
        public string Messages = "";
        /// <summary>
        /// Message boxes are modal and block the test's UI thread. This UI-thread timer keeps
        /// ticking inside their message loop, which lets it answer them.
        /// </summary>
        System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };
        System.Threading.Timer watchdog;

        public Host()
        {
            // A UI thread that waits for ever, as a hung host does, fails the test instead.
            Thread ui = Thread.CurrentThread;
            // Fires once after 60 seconds. Interrupt throws ThreadInterruptedException on the UI
            // thread when that thread is blocked or next blocks.
            watchdog = new System.Threading.Timer(state => ui.Interrupt(), null, 60000, Timeout.Infinite);
            UIDoc = new UIDocument(Doc);
            UIApp = new UIApplication(UIDoc);
            Config.ServiceUrl = ServiceUrl;
            // The token is static and kept between tests, so only a Host that finds it empty signs
            // in again.
            if (Config.UserToken == "")
            {
                Request.HttpLogin(ServiceUrl + "/pop/pc/login", "zhangsan", "123456");
            }
            // A new GUID-named folder per test keeps downloads and recent.json from one test away
            // from the next.
            Config.ModuleDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Config.ModuleDirectory);
            Config.BIMTempPath = Config.ModuleDirectory + "temp" + Path.DirectorySeparatorChar;
            // Passing false means a missing key raises no error.
            Registry.CurrentUser.DeleteSubKeyTree("TechRevitPasswordKey", false);
            Config.RecentFamilyData.Clear();
            FamilyPanel.isRun = false;
            closer.Tick += (s, e) =>
            {
                // Boxes are found by their type name, and their text is read by reflection from
                // the private msgbox_text field. ToList copies the list first because Close
                // changes OpenForms.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    Messages += box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box) + "\n";
                    box.Close();
                }
            };
            closer.Start();
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read back and then released for
            // the caller to use.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// A server that gives answer's reply to a request, or the cloud server stand-in's reply where
        /// answer gives null.
        /// </summary>
        public static string Serve(Func<HttpListenerRequest, string> answer)
        {
            string url = "http://localhost:" + FreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            // Requests are handled one at a time on an endless background thread, which does not
            // keep the process alive.
            new Thread(() =>
            {
                HttpClient client = new HttpClient();
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    string reply = answer(context.Request);
                    if (reply == null)
                    {
                        // Forwarding keeps the method, path and query, the Authorization and
                        // x-tenant-id headers and any body; other headers are not passed on.
                        HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), ServiceUrl + context.Request.Url.PathAndQuery);
                        message.Headers.TryAddWithoutValidation("Authorization", context.Request.Headers["Authorization"]);
                        message.Headers.TryAddWithoutValidation("x-tenant-id", context.Request.Headers["x-tenant-id"]);
                        if (context.Request.HasEntityBody)
                        {
                            message.Content = new StreamContent(context.Request.InputStream);
                        }
                        HttpResponseMessage response = client.SendAsync(message).Result;
                        // A forwarded reply keeps the main server's status code; a reply from
                        // answer keeps the listener's default of 200.
                        context.Response.StatusCode = (int)response.StatusCode;
                        reply = response.Content.ReadAsStringAsync().Result;
                    }
                    // Every reply is written as UTF-8 bytes, with no content type set.
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return url;
        }

        static string StartCloudServer()
        {
            int port = FreePort();
            CloudServer.Program.Start(port);
            return "http://localhost:" + port;
        }

        /// <summary>
        /// Runs a command over the open document as the host does on a click of its ribbon button.
        /// </summary>
        public Result Run(IExternalCommand command)
        {
            string message = "";
            return command.Execute(new ExternalCommandData { Application = UIApp }, ref message, new ElementSet());
        }

        public CloudFamily OpenLibrary(int collect)
        {
            // 0 runs the library command and any other value runs the favourites command; both
            // leave their window in CloudFamily.form.
            Run(collect == 0 ? new CloudFamilyCommand() : (IExternalCommand)new CollectFamilyCommand());
            return CloudFamily.form;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants and takes the first match. A missing name throws
            // IndexOutOfRangeException and a wrong type throws InvalidCastException.
            return (T)parent.Controls.Find(name, true)[0];
        }

        public static FamilyPanel[] Cards(Control form, string panel)
        {
            // The cast fails if the panel holds anything other than cards.
            return Find<FlowLayoutPanel>(form, panel).Controls.Cast<FamilyPanel>().ToArray();
        }

        public static string[] Names(Control form, string panel)
        {
            return Cards(form, panel).Select(c => c.fileName).ToArray();
        }

        public static TreeNode Node(TreeView tree, string path)
        {
            TreeNodeCollection nodes = tree.Nodes;
            TreeNode node = null;
            foreach (string text in path.Split('/'))
            {
                // Takes one path segment per level. Single throws if a level has no node with that
                // text, or more than one. For "企业族库/建筑" it finds the root first, then its child.
                node = nodes.Cast<TreeNode>().Single(n => n.Text == text);
                nodes = node.Nodes;
            }
            return node;
        }

        /// <summary>
        /// Runs the raised external events as the host does on its UI thread.
        /// </summary>
        public void RunRaised()
        {
            // Runs on the caller's thread, the test's UI thread, as the host's timer tick does.
            ExternalEvent.RunRaised(UIApp);
        }

        public static void Pump(Func<bool> until)
        {
            // Gives up with a failed assert after 30 seconds. Between checks, DoEvents handles
            // pending UI messages so that work posted to the UI thread can run.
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
            // Returns the open document's elements of class T, such as Family or FamilyInstance.
            return new FilteredElementCollector(Doc).OfClass(typeof(T)).ToElements().Cast<T>().ToArray();
        }

        public void Dispose()
        {
            CloudFamily.form?.Close();
            // A window whose load failed closes without raising FormClosed.
            CloudFamily.form = null;
            RecentFamily.form?.Close();
            // Disposing both timers stops this Host from closing a later test's message boxes or
            // interrupting its thread.
            closer.Dispose();
            watchdog.Dispose();
        }
    }
}
