/*
 * Writes three recent entries to recent.json, runs the recent families command and checks its
 * window. An entry whose file is missing is dropped. The rest become buttons, newest first, each
 * with the file id in Tag, its thumbnail as background when one is given, and the file name as
 * tooltip. Clicking one loads and places that family once the raised events run.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TechRevitPlugins.Tests
{
    public class RecentFamilyTests
    {
        static JObject Entry(string fileId, string filePath, string prePicPath)
        {
            // Builds one recent.json value; the family name is the file name minus its extension,
            // so Door.rfa gives Door.
            return new JObject { ["filePath"] = filePath, ["prePicPath"] = prePicPath, ["fileId"] = fileId, ["familyName"] = Path.GetFileNameWithoutExtension(filePath) };
        }

        [Fact]
        public void ShowsRecentFamiliesNewestFirstAndPlacesTheClickedOne()
        {
            using (Host host = new Host())
            {
                string thumb = Config.ModuleDirectory + "thumb.png";
                new Bitmap(8, 8).Save(thumb);
                string door = Config.ModuleDirectory + "Door.rfa", window = Config.ModuleDirectory + "Window.rfa";
                File.WriteAllText(door, "rfa");
                File.WriteAllText(window, "rfa");
                JObject recent = new JObject
                {
                    ["2026-12-01T10:00:00"] = Entry("door", door, thumb),
                    ["2026-12-02T10:00:00"] = Entry("window", window, ""),
                    ["2026-12-03T10:00:00"] = Entry("gone", Config.ModuleDirectory + "Gone.rfa", "")
                };
                // The keys are sortable time text. The window entry's key is later than the door
                // entry's. The latest entry, gone, points at a file that does not exist.
                File.WriteAllText(Config.ModuleDirectory + "recent.json", recent.ToString());

                host.Run(new RecentFamilyCommand());
                RecentFamily form = RecentFamily.form;
                Button[] buttons = form.Controls.Find("flowLayoutPanel1", true)[0].Controls.Cast<Button>().ToArray();
                // gone is dropped and window, being newer, comes first.
                Assert.Equal(new[] { "window", "door" }, buttons.Select(b => (string)b.Tag));
                // Only the door entry has a thumbnail path.
                Assert.NotNull(buttons[1].BackgroundImage);
                // The tooltips live in the form's private components container, read here by
                // reflection; the i-th tooltip belongs to the i-th button.
                ToolTip[] tips = ((System.ComponentModel.IContainer)typeof(RecentFamily).GetField("components", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form)).Components.OfType<ToolTip>().ToArray();
                Assert.Equal(new[] { "Window.rfa", "Door.rfa" }, tips.Select((tip, i) => tip.GetToolTip(buttons[i])));

                buttons[1].PerformClick();
                // The click only raises the event; running it loads Door and places one instance.
                host.RunRaised();

                Assert.Equal("Door", host.Elements<Family>().Single().Name);
                Assert.Equal("Door", host.Elements<FamilyInstance>().Single().Name);
            }
        }
    }
}
