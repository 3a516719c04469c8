/*
 * Shows one downloadable family as a card with a thumbnail, a name, a download button and a place
 * button, and loads that family into the open Revit document on demand. Both buttons first look
 * for an already loaded family whose Name equals familyName. The rest of the work goes to an
 * external event, and the transaction, load and placement run there. downloadRfa saves the .rfa
 * into a folder per fileId, reusing a copy already on disk, and sets filePath. After a load or a
 * placement, recordRecentFamily merges this card into the recent list kept in recent.json.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using TechRevitPlugins.Properties;
using System.Collections;
using Autodesk.Revit.Exceptions;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace TechRevitPlugins
{
    public partial class FamilyPanel : UserControl
    {
        /// <summary>
        /// Used as the download folder name under TechRevit and as the key that removes older
        /// recent-list entries for the same file.
        /// </summary>
        public string fileId = null;
        public string fileKey = null;
        public string fileName = null;
        public string filePath = "";
        /// <summary>
        /// Selects the download source in downloadRfa; only "FILE_REPOSITORY" and
        /// "PUBLIC_REPOSITORY" start a download.
        /// </summary>
        public string pageLaneType = null;
        public string prePicPath = null;
        /// <summary>
        /// Compared exactly with Family.Name of each family in doc to decide whether the family is
        /// already loaded.
        /// </summary>
        public string familyName = null;
        public Document doc;
        public UIDocument uiDoc;
        /// <summary>
        /// Cached family, filled either by the name lookup or by LoadFamily's out parameter, and
        /// reused across clicks.
        /// </summary>
        private Family family = null;
        public ExecuteEventHandler _executeEventHandler;
        public ExternalEvent _externalEvent;
        /// <summary>
        /// Static, so a placement still in progress blocks the place button on every panel, not
        /// only this one.
        /// </summary>
        public static bool isRun = false;

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(IntPtr hwnd);

        public FamilyPanel()
        {
            InitializeComponent();
        }

        public System.Windows.Forms.Panel GetThumb()
        {
            return thumb;
        }

        public void SetName(string value)
        {
            // The tooltip holds the bare value, so a name cut short by AutoEllipsis can still be
            // read in full.
            name.Text = "名称：" + value;
            nameToolTip.SetToolTip(name, value);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // A family deleted from the model since it was loaded is looked up again.
            if (family != null && !family.IsValidObject)
            {
                family = null;
            }
            if(family != null)
            {
                MessageBox.Show(Parent, "此族已加载!", "提示");
                return;
            }
            // Linear search over all families; the first exact Name match is taken.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Family));
            IList<Element> fams = collector.ToElements();
            for (int i = 0; i < fams.Count; i++)
            {
                Family value = fams[i] as Family;
                if (value != null && value.Name == familyName)
                {
                    family = value;
                    break;
                }
            }
            if (family != null)
            {
                MessageBox.Show(Parent, "此族已加载!", "提示");
                return;
            }
            // With no external event assigned, the click ends here after the lookup and nothing is
            // loaded.
            if (_externalEvent != null)
            {
                // The lambda is stored, not run here; it reads doc, family and the card's fields
                // only when the external event executes.
                _executeEventHandler.ExecuteAction = (UIApplication app) =>
                {
                    string downloadpath = downloadRfa();
                    if (downloadpath != "")
                    {
                        bool b;
                        using (Transaction ts = new Transaction(doc))
                        {
                            ts.Start("载入族");
                            // A false result is reported as already loaded or cancelled. The
                            // recent list is still updated whenever the out family is non-null.
                            b = doc.LoadFamily(downloadpath, out family);
                            ts.Commit();
                        }
                        if (!b)
                        {
                            MessageBox.Show(Parent, "此族已加载或者已取消加载!", "提示");
                        }else
                        {
                            MessageBox.Show(Parent, "加载成功!", "提示");
                        }
                        if (family != null)
                        {
                            recordRecentFamily();
                        }
                    }
                };
                _externalEvent.Raise();
            }
        }

        private string downloadRfa()
        {
            // The target is ModuleDirectory + "TechRevit/" + fileId + "/" + fileName, so fileId
            // "42" with "door.rfa" gives ".../TechRevit/42/door.rfa". Both folders are created
            // first so the download has somewhere to go.
            Directory.CreateDirectory(Config.ModuleDirectory + "TechRevit");
            Directory.CreateDirectory(Config.ModuleDirectory + "TechRevit/" + fileId);
            string path = Config.ModuleDirectory + "TechRevit/" + fileId + "/" + fileName;
            if (pageLaneType == "FILE_REPOSITORY")
            {
                string bim5dUrl = Config.ServiceUrl + "/bim5d-tech/api/tech-manage/v4";
                // 请求下载地址
                var result = Request.HttpGet(string.Format("{0}/viewFileManage/file/download/url/get?orgId={1}&fileId={2}", bim5dUrl, Config.OrgId, fileId), "").ConfigureAwait(false).GetAwaiter().GetResult();
                // The "data" value of the response is used as the URL to download from.
                string downloadPath = result["data"].ToString();

                // A local copy that already exists is reused, so a second load of the same fileId
                // makes no download.
                if (!File.Exists(path))
                {
                    // The download is awaited synchronously, so the external event's execution
                    // waits for it to finish.
                    path = Request.HttpDownloadFile(downloadPath, fileId + "/" + fileName).ConfigureAwait(false).GetAwaiter().GetResult();
                }
                filePath = path;
            }
            else if(pageLaneType == "PUBLIC_REPOSITORY")
            {
                //公共族库，直接请求下载地址
                string bim5dUrl = Config.ServiceUrl + "/bim5d-tech/api/tech-basis/v4";
                // Public library files are addressed by fileKey rather than fileId, and the URL is
                // built directly with no lookup request.
                string downloadPath = string.Format("{0}/craft/media/download?orgId={1}&key={2}&moduleCode=CRAFT_NODE_MODEL", bim5dUrl, Config.OrgId, fileKey);
                filePath = downloadPath;
                if (!File.Exists(path))
                {
                    path = Request.HttpDownloadFile(downloadPath, fileId + "/" + fileName).ConfigureAwait(false).GetAwaiter().GetResult();
                }
                filePath = path;
            }
            
            // An empty path from a download is reported here and still returned; both callers skip
            // loading on "". For any other pageLaneType, the local path is returned without a
            // check.
            if (path == "")
            {
                MessageBox.Show(Parent, "文件下载失败!", "提示");
            }
            return path;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Stops a second placement while PromptForFamilyInstancePlacement from an earlier
            // click is still running.
            if (isRun)
            {
                MessageBox.Show(Parent, "命令正在执行，请先结束!", "提示");
                return;
            }

            if (family != null && !family.IsValidObject)
            {
                family = null;
            }
            if(family == null)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.OfClass(typeof(Family));
                IList<Element> fams = collector.ToElements();
                for (int i = 0; i < fams.Count; i++)
                {
                    Family value = fams[i] as Family;
                    if (value != null && value.Name == familyName)
                    {
                        family = value;
                        break;
                    }
                }
            }

            if (_externalEvent != null)
            {
                _executeEventHandler.ExecuteAction = (UIApplication app) =>
                {
                    // The download and load run only when neither the cache nor the lookup found
                    // the family. The load's return value is ignored; a null family alone ends the
                    // action.
                    if(family == null)
                    {
                        string downLoadPath = downloadRfa();
                        if (downLoadPath != "")
                        {
                            using (Transaction ts = new Transaction(doc))
                            {
                                ts.Start("载入族");
                                doc.LoadFamily(downLoadPath, out family);
                                ts.Commit();
                            }
                        }
                    }
                    if(family == null)
                    {
                        return;
                    }
                    // The family's first symbol is the one placed; First throws if the family has
                    // no symbols.
                    ElementId fsId = family.GetFamilySymbolIds().First();
                    FamilySymbol fs = doc.GetElement(fsId) as FamilySymbol;

                    // Cancelling placement and any other failure are both swallowed, so isRun is
                    // always cleared and the family is recorded as recent afterwards.
                    try
                    {
                        isRun = true;
                        uiDoc.PromptForFamilyInstancePlacement(fs);
                    }catch(Autodesk.Revit.Exceptions.OperationCanceledException)
                    {

                    }catch (System.Exception)
                    {

                    }
                    isRun = false;
                    recordRecentFamily();
                };
                _externalEvent.Raise();
            }
        }

        /// <summary>
        /// Rewrites recent.json from Config.RecentFamilyData, read first from recent.json, keyed by
        /// the current time's sortable text.
        /// </summary>
        private void recordRecentFamily()
        {
            RecentFamily.ReadRecentFamilyData();
            JObject data = new JObject();
            data.Add("filePath", filePath);
            data.Add("prePicPath", prePicPath);
            data.Add("fileId", fileId);
            data.Add("familyName", familyName);
            
            // The "s" format gives yyyy-MM-ddTHH:mm:ss, whose string order follows time order. Two
            // records made in the same second share a key, so the older one is replaced below.
            string key = DateTime.Now.ToString("s");
            // Entries with the same fileId are dropped so each file appears once, under its newest
            // key. Keys are copied with ToList so that removing entries inside the loop is
            // allowed.
            foreach(string k in Config.RecentFamilyData.Keys.ToList())
            {
                JObject item = Config.RecentFamilyData[k];
                if (item["fileId"].ToString()==fileId)
                {
                    Config.RecentFamilyData.Remove(k);
                }
            }
            if(Config.RecentFamilyData.ContainsKey(key))
            {
                Config.RecentFamilyData.Remove(key);
            }
            Config.RecentFamilyData.Add(key, data);
            List<string> sortList = new List<string>();
            foreach(string k in Config.RecentFamilyData.Keys)
            {
                sortList.Add(k);
            }
            // Keys are ordered by descending string comparison, and the first twenty entries are
            // written.
            sortList.Sort((string a, string b) => {
                return b.CompareTo(a);
            });
            JObject top20List = new JObject();
            // With 25 keys, the 20 newest are written and the 5 oldest are left out of the file,
            // though they stay in Config.RecentFamilyData in memory.
            for(int i = 0; i < sortList.Count; i++)
            {
                if(i >= 20)
                {
                    break;
                }
                top20List.Add(sortList[i], Config.RecentFamilyData[sortList[i]]);
            }
            string filepath = Config.ModuleDirectory + "recent.json";
            // An existing file is deleted and recreated empty before WriteAllText replaces its
            // content with the kept entries.
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
                FileStream file = new FileStream(filepath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                file.Close();
            }
            File.WriteAllText(filepath, JsonConvert.SerializeObject(top20List));
        }
    }
}
