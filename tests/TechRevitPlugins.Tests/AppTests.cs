/*
 * Checks what the add-in does at startup and when its library command runs. Startup must put the
 * ribbon push buttons in a fixed order and keep the App instance in App.app. The library command,
 * run with no token, must show the sign-in dialog and keep it open after a refused password. Once
 * a second try succeeds, it must open the library window on the open document.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Xunit;

namespace TechRevitPlugins.Tests
{
    public class AppTests
    {
        /// <summary>
        /// Starts the app on a fresh UIControlledApplication and flattens every panel's items into
        /// one array, panel by panel, so tests can pick buttons by position.
        /// </summary>
        static PushButton[] Start(App app)
        {
            UIControlledApplication application = new UIControlledApplication();
            Assert.Equal(Result.Succeeded, app.OnStartup(application));
            return application.GetRibbonPanels().SelectMany(panel => panel.GetItems()).ToArray();
        }

        [Fact]
        public void StartupPutsTheFiveButtonsOnTheRibbon()
        {
            App app = new App();
            PushButton[] buttons = Start(app);

            Assert.Same(app, App.app);
            // Only the last segment of each class name is compared. The three recent-family
            // buttons share one command class, and the app keeps the buttons at indexes 3 and 4 as
            // fields.
            Assert.Equal(new[] { "CloudFamilyCommand", "CollectFamilyCommand", "RecentFamilyCommand", "RecentFamilyCommand", "RecentFamilyCommand" }, buttons.Select(b => b.ClassName.Split('.').Last()));
            Assert.Same(buttons[3], app.RecentFamilyBtn1);
            Assert.Same(buttons[4], app.RecentFamilyBtn2);
        }

        [Fact]
        public void CommandSignsInFirstAndAWrongPasswordKeepsTheDialogOpen()
        {
            using (Host host = new Host())
            {
                PushButton library = Start(new App())[0];
                // Host's constructor signs in whenever the token is empty, so the token is cleared
                // here, after construction, to make the command ask for a sign-in first.
                Config.UserToken = "";
                string[] passwords = { "654321", "123456" };
                int tries = 0;
                bool openAfterFailure = false;
                // This UI-thread timer plays the user while Run waits in the modal dialog. Each
                // tick waits until the login form is visible, fills in the next password and
                // clicks the sign-in button. On the first visit tries is 0, so the wrong password
                // goes in and tries becomes 1. The second visit sees tries == 1 and sets
                // openAfterFailure, proving the dialog stayed open.
                Timer user = new Timer { Interval = 100 };
                user.Tick += (sender, e) =>
                {
                    LoginForm login = Application.OpenForms.OfType<LoginForm>().SingleOrDefault();
                    if (login == null || !login.Visible)
                    {
                        return;
                    }
                    // Stopping before the click keeps a second tick from filling the form while
                    // the click is still being handled; the timer restarts afterwards for the next
                    // try.
                    user.Stop();
                    openAfterFailure = tries == 1;
                    Host.Find<TextBox>(login, "textBoxUser").Text = "zhangsan";
                    Host.Find<TextBox>(login, "textBoxPassword").Text = passwords[tries++];
                    Host.Find<Button>(login, "buttonLogin").PerformClick();
                    user.Start();
                };
                user.Start();

                Assert.Equal(Result.Succeeded, host.Run((IExternalCommand)Assembly.LoadFrom(library.AssemblyName).CreateInstance(library.ClassName)));
                user.Dispose();

                // The refused password shows exactly one message box, which Host's closer recorded
                // and closed.
                Assert.Equal("账号密码错误，请重新输入！\n", host.Messages);
                Assert.True(openAfterFailure);
                Assert.NotEqual("", Config.UserToken);
                Assert.Same(host.Doc, CloudFamily.form.doc);
                Assert.Same(host.UIDoc, CloudFamily.form.uiDoc);
                Assert.NotNull(CloudFamily.form._externalEvent);
                Assert.True(CloudFamily.form.Visible);
            }
        }
    }
}
