/*
 * Checks the two buttons on a family card. button1 downloads the file into a folder named by its
 * id or key, loads it into the document and records it in recent.json. button2 places the family's
 * first type and records it. Each test opens the library, picks a card by file name, clicks it,
 * then runs the raised external events, which is where the document work happens. Further cases
 * cover a family that is already loaded, one deleted and placed again, and a placement that is
 * already running.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TechRevitPlugins.Tests
{
    public class FamilyPanelTests
    {
        /// <summary>
        /// Opens the library on a category and clicks a button of the card of that file.
        /// </summary>
        static void Click(Host host, string category, string fileName, string button)
        {
            CloudFamily form = host.OpenLibrary(0);
            TreeView tree = Host.Find<TreeView>(form, "m_cateTree");
            // Waits only for the five roots and the first root's two children, which is less than
            // OpenTree's full count of 9.
            Host.Pump(() => tree.Nodes.Count == 5 && tree.Nodes[0].Nodes.Count == 2);
            tree.SelectedNode = Host.Node(tree, category);
            // Single fails the test if the shown cards lack the file or hold it twice.
            FamilyPanel card = Host.Cards(form, "flowLayoutPanel1").Single(c => c.fileName == fileName);
            Host.Find<Button>(card, button).PerformClick();
            // The click only raises an external event; the download or placement reaches the
            // document when RunRaised runs it, as the host's timer would.
            host.RunRaised();
        }

        static JObject Recent()
        {
            // Host makes a fresh module directory for each test, so this reads only the current
            // test's recent.json.
            return JObject.Parse(File.ReadAllText(Config.ModuleDirectory + "recent.json"));
        }

        [Fact]
        public void DownloadCachesTheFileLoadsItAndRecordsIt()
        {
            using (Host host = new Host())
            {
                // Used in an earlier run; the recent families window has not been opened in this one.
                File.WriteAllText(Config.ModuleDirectory + "recent.json", new JObject { ["2026-01-01T08:00:00"] = new JObject { ["fileId"] = "f09" } }.ToString());

                Click(host, "企业族库/建筑/门窗/木门", "WoodDoor01.rfa", "button1");

                Assert.Equal("加载成功!\n", host.Messages);
                // The download lands in TechRevit/<fileId>/ under the module directory, which is
                // f01 for WoodDoor01.
                Assert.True(File.Exists(Config.ModuleDirectory + "TechRevit/f01/WoodDoor01.rfa"));
                Assert.Equal("WoodDoor01", host.Elements<Family>().Single().Name);
                // The new f01 entry comes before the earlier f09 entry. f09 survives even though
                // the recent window never loaded it into Config.RecentFamilyData.
                Assert.Equal(new[] { "f01", "f09" }, Recent().Properties().Select(p => (string)p.Value["fileId"]));
            }
        }

        [Fact]
        public void PublicLaneDownloadsByKey()
        {
            using (Host host = new Host())
            {
                // 房建 is a public-lane category; its file is fetched by key, so its folder is m01.
                Click(host, "房建", "Foundation.rfa", "button1");

                Assert.Equal("加载成功!\n", host.Messages);
                Assert.True(File.Exists(Config.ModuleDirectory + "TechRevit/m01/Foundation.rfa"));
                Assert.Equal("Foundation", host.Elements<Family>().Single().Name);
            }
        }

        [Fact]
        public void DownloadOfAFamilyAlreadyInTheModelSaysSo()
        {
            using (Host host = new Host())
            {
                // Loads a family with the card's file name, minus the extension, straight into the
                // document before the click.
                string file = Config.ModuleDirectory + "WoodDoor02.rfa";
                File.WriteAllText(file, "rfa");
                using (Transaction ts = new Transaction(host.Doc))
                {
                    ts.Start("载入族");
                    host.Doc.LoadFamily(file, out Family family);
                    ts.Commit();
                }

                Click(host, "企业族库/建筑/门窗/木门", "WoodDoor02.rfa", "button1");

                Assert.Equal("此族已加载!\n", host.Messages);
                // With no f02 folder present, the already-loaded check must come before any
                // download.
                Assert.False(Directory.Exists(Config.ModuleDirectory + "TechRevit/f02"));
            }
        }

        [Fact]
        public void PlaceFetchesTheFamilyPlacesItsFirstTypeAndRecordsIt()
        {
            using (Host host = new Host())
            {
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                // zh-CN is set only around the click; finally restores the culture so that later
                // tests are not affected.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
                try
                {
                    Click(host, "企业族库/结构", "Column.rfa", "button2");
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }

                Assert.Equal("Column", host.Elements<FamilyInstance>().Single().Name);
                // isRun is false again once the placement ends, so the next placement is not
                // refused.
                Assert.False(FamilyPanel.isRun);
                JProperty recent = Recent().Properties().Single();
                Assert.Equal("f31", (string)recent.Value["fileId"]);
                // Keyed by the sortable text of the time, whatever the user's culture, so that the
                // newest sorts first as text.
                Assert.Equal(recent.Name, DateTime.ParseExact(recent.Name, "s", CultureInfo.InvariantCulture).ToString("s"));
            }
        }

        [Fact]
        public void PlaceAfterTheFamilyWasDeletedFromTheModelLoadsItAgain()
        {
            using (Host host = new Host())
            {
                Click(host, "企业族库/结构", "Column.rfa", "button2");
                using (Transaction ts = new Transaction(host.Doc))
                {
                    ts.Start("删除");
                    host.Doc.Delete(host.Elements<Family>().Single().Id);
                    ts.Commit();
                }

                // The second click must load the family again, not reuse the Family from the first
                // click, which is gone from the model.
                Click(host, "企业族库/结构", "Column.rfa", "button2");

                Assert.Equal("Column", host.Elements<FamilyInstance>().Single().Name);
            }
        }

        [Fact]
        public void PlaceWhileAPlacementRunsSaysSo()
        {
            using (Host host = new Host())
            {
                // Setting the static flag by hand acts as a placement in progress; Host resets it
                // for the next test.
                FamilyPanel.isRun = true;
                Click(host, "企业族库/结构", "Column.rfa", "button2");

                Assert.Equal("命令正在执行，请先结束!\n", host.Messages);
                // Nothing was loaded, so the refusal comes before any download or load.
                Assert.Empty(host.Elements<Family>());
            }
        }
    }
}
