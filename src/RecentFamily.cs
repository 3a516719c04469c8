/*
 * Shows a window of buttons for recently placed Revit families, stored in a recent.json file in
 * the module directory, and places an instance of the family whose button is clicked. The
 * constructor loads Config.RecentFamilyData, sorts its timestamp keys newest first and adds one
 * button per entry whose file is still on disk, filling two dictionaries keyed by fileId. A click
 * finds the family in the document or loads it from disk, inside an action given to an external
 * event handler. Once placement ends, RecordRecentFamily moves the used entry to a fresh timestamp
 * key, refreshes the two toolbar icons and rewrites the JSON. The static isRun flag turns away
 * clicks while a placement prompt is open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TechRevitPlugins
{
    public class RecentFamily : Form
    {
        /// <summary>
        /// Set true just before the placement prompt and false after it returns; being static, it
        /// is shared by every instance of the window.
        /// </summary>
        public static bool isRun = false;
        /// <summary>
        /// doc and uiDoc are read by the click handler and the queued action without a null check,
        /// so the caller sets them before any button is clicked.
        /// </summary>
        public Document doc;
        public UIDocument uiDoc;

        /// <summary>
        /// The click replaces ExecuteAction each time and then raises the event; if _externalEvent
        /// is null a click only runs the family search.
        /// </summary>
        public ExecuteEventHandler _executeEventHandler;
        public ExternalEvent _externalEvent;
        /// <summary>
        /// Written inside the queued action before placement, and read afterwards by
        /// RecordRecentFamily to find the entry to move.
        /// </summary>
        private string curFileId;
        /// <summary>
        /// Both dictionaries map fileId to file path and family name for each button built; a
        /// repeated fileId keeps the values of the later entry.
        /// </summary>
        Dictionary<string, string> dicFileId_Path = new Dictionary<string, string>();
        Dictionary<string, string> dicFileId_FamilyName = new Dictionary<string, string>();
        /// <summary>
        /// Cleared when the window closes.
        /// </summary>
        public static RecentFamily form = null;

        private System.ComponentModel.IContainer components = null;
        private FlowLayoutPanel flowLayoutPanel1;

        /// <summary>
        /// Reads recent.json into Config.RecentFamilyData before the window shows the list or a
        /// family is recorded.
        /// </summary>
        public static void ReadRecentFamilyData()
        {
            // Reads only while the data is empty, so a later window reuses the in-memory entries,
            // including those already reordered by RecordRecentFamily.
            if (Config.RecentFamilyData.Count == 0)
            {
                //读取Json文件
                string recentFilePath = Config.ModuleDirectory + "recent.json";
                if (File.Exists(recentFilePath))
                {
                    string jsonText = File.ReadAllText(recentFilePath);
                    // Each property value is reparsed as its own JObject, so every value in the
                    // file must be a JSON object.
                    JObject jobj = JsonConvert.DeserializeObject<JObject>(jsonText);
                    if (jobj != null)
                    {
                        foreach (JProperty jp in jobj.Properties())
                        {
                            Config.RecentFamilyData.Add(jp.Name, JObject.Parse(jp.Value.ToString()));
                        }
                    }
                }
                

            }
        }

        public RecentFamily()
        {
            InitializeComponent();
            ReadRecentFamilyData();

            List<string> keyList=new List<string>();
            foreach (string key in Config.RecentFamilyData.Keys)
            {
                keyList.Add(key);
                
            }
            // Keys are DateTime "s" strings, a sortable pattern, so descending string order puts
            // the newest entry first.
            keyList.Sort(delegate(string a, string b) { return b.CompareTo(a); });//字符串倒序
            
            for (int i = 0; i < keyList.Count; i++)
            {
                // Stops after index 20, so at most 21 entries are looked at, and entries skipped
                // for a missing file still use up an index.
                if (i > 20) { break; }
                
                JObject item = Config.RecentFamilyData[keyList[i]];
                string filePath = item["filePath"].ToString();
                // An empty path still gets a button; that click can place the family only if it is
                // already in the document.
                if (filePath != "")
                {
                    if (!File.Exists(filePath))
                    {
                        continue;
                    }
                }
                string prePicPath = item["prePicPath"].ToString();
                

                Button button = new Button();
                button.Margin = new Padding(1, 1, 1, 1);
                button.BackgroundImageLayout = ImageLayout.Stretch;
                
                flowLayoutPanel1.Controls.Add(button);
                button.Size = new Size(100, 100);
                if (prePicPath != "")
                {
                    if (File.Exists(prePicPath))
                    {
                        button.BackgroundImage = Image.FromFile(prePicPath);
                    }
                }
                // The Tag carries the fileId that the click uses to look up path and name.
                button.Tag = item["fileId"].ToString();
                dicFileId_Path[item["fileId"].ToString()] = filePath;
                dicFileId_FamilyName[item["fileId"].ToString()] = item["familyName"].ToString();
                button.Click += button_Click;
                // Tooltips are added to components so that Dispose releases them with the form.
                if (components == null)
                {
                    components = new System.ComponentModel.Container();
                }
                ToolTip toolTip1 = new ToolTip(components);
                toolTip1.SetToolTip(button, item["familyName"].ToString()+".rfa");
            }
        }
        
        private void button_Click(object sender, EventArgs e)
        {
            if (isRun)
            {
                MessageBox.Show(this.Parent, "命令正在执行，请先结束!", "提示");
                return;
            }
            Family newFamily = null;
            //载入族
            Button button = (Button)sender;
            string fileId = button.Tag.ToString();
            string fileFullName = dicFileId_Path[fileId];
            string curFamilyName=dicFileId_FamilyName[fileId];
            
            // Matching is by family name, so a same-named family already in the document is reused
            // instead of loading the file.
            FilteredElementCollector collector = new FilteredElementCollector(this.doc);
            collector.OfClass(typeof(Family));
            IList<Element> fList = collector.ToElements();
            for (int i = 0; i < fList.Count; i++)
            {
                Family fam=fList[i] as Family;
                if (fam != null)
                {
                    if (curFamilyName == fam.Name)
                    {
                        newFamily = fam;
                        break;
                    }
                }
            }
            

            if (_externalEvent != null)
            {
                // The lambda keeps fileId, fileFullName and newFamily from this click and runs
                // later, when Revit calls the handler.
                _executeEventHandler.ExecuteAction = (UIApplication app) =>
                {
                    //载入族
                    if (newFamily == null)
                    {
                        if (File.Exists(fileFullName))
                        {
                            // LoadFamily changes the model and needs an open transaction; if it
                            // loads nothing, newFamily stays null and the action returns without
                            // recording.
                            using (Transaction ts = new Transaction(this.doc))
                            {
                                ts.Start("载入族");
                                this.doc.LoadFamily(fileFullName, out newFamily);
                                ts.Commit();
                            }
                        }
                    }
                    if (newFamily == null) { return; }

                    // Only the first type of the family is placed; First throws if the family has
                    // no types.
                    ElementId symbol_id = newFamily.GetFamilySymbolIds().First();
                    FamilySymbol fs = this.doc.GetElement(symbol_id) as FamilySymbol;
                    try
                    {
                        
                        RecentFamily.isRun = true;
                        curFileId = fileId;
                        // The prompt lasts until the user ends it; the cancel exception and any
                        // other exception are caught, so isRun is reset and the entry recorded
                        // either way.
                        this.uiDoc.PromptForFamilyInstancePlacement(fs);
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        
                    }
                    catch (Exception)
                    {
                        
                    }
                    RecentFamily.isRun = false;
                    RecordRecentFamily();
                };
                _externalEvent.Raise();
            }
        }

        /// <summary>
        /// Moves the entry for curFileId to the current time and rewrites recent.json in
        /// newest-first order.
        /// </summary>
        private void RecordRecentFamily()
        {
            //将构件ID存储为时间记录
            DateTime time = DateTime.Now;
            // Two records within the same second share this key, and the second overwrites the
            // first.
            string key = time.ToString("s");
            string preKey = "";
            foreach (string iKey in Config.RecentFamilyData.Keys)
            {
                if(Config.RecentFamilyData[iKey]["fileId"].ToString() == curFileId)
                {
                    Config.RecentFamilyData[key] = Config.RecentFamilyData[iKey];
                    preKey = iKey;
                    break;
                }
            }
            // The old key is removed only after the loop, since changing the dictionary while
            // enumerating its keys throws.
            if (preKey!="")
            {
                Config.RecentFamilyData.Remove(preKey);
            }
            
            List<string> keyList=new List<string>();
            foreach (string item in Config.RecentFamilyData.Keys)
            {
                keyList.Add(item);
            }
            keyList.Sort(delegate (string a, string b) { return b.CompareTo(a); });//字符串倒序
            JObject newJson=new JObject();
            // newJson is filled in sorted order, so the file lists entries newest first.
            for (int i = 0; i < keyList.Count; i++)
            {
                newJson.Add(keyList[i], Config.RecentFamilyData[keyList[i]]);
                // The first two entries in the new order set the two toolbar icons, scaled to 34
                // by 34, where their preview file is still there.
                if (i == 0 && App.app.RecentFamilyBtn1 != null)
                {
                    string prePicPath = Config.RecentFamilyData[keyList[i]]["prePicPath"].ToString();
                    if (File.Exists(prePicPath))
                    {
                        System.Drawing.Bitmap bm = App.ResizeImage(new Bitmap(System.Drawing.Image.FromFile(prePicPath)), 34, 34);
                        App.app.RecentFamilyBtn1.Image = App.BitmapToBitmapImage(bm);
                        App.app.RecentFamilyBtn1.LargeImage = App.BitmapToBitmapImage(bm);
                    }
                }
                if (i == 1 && App.app.RecentFamilyBtn2 != null)
                {
                    string prePicPath = Config.RecentFamilyData[keyList[i]]["prePicPath"].ToString();
                    if (File.Exists(prePicPath))
                    {
                        System.Drawing.Bitmap bm = App.ResizeImage(new Bitmap(System.Drawing.Image.FromFile(prePicPath)), 34, 34);
                        App.app.RecentFamilyBtn2.Image = App.BitmapToBitmapImage(bm);
                        App.app.RecentFamilyBtn2.LargeImage = App.BitmapToBitmapImage(bm);
                    }
                }
                

            }
            string recentFilePath = Config.ModuleDirectory + "recent.json";
            // An existing file is deleted and recreated empty before WriteAllText replaces its
            // content.
            if (File.Exists(recentFilePath))
            {
                File.Delete(recentFilePath);
                FileStream textStream = new FileStream(recentFilePath,FileMode.Create, FileAccess.ReadWrite);
                textStream.Close();
            }
            File.WriteAllText(recentFilePath,JsonConvert.SerializeObject(newJson));

        }

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
        public static extern IntPtr GetActiveWindow();

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetActiveWindow")]
        public static extern IntPtr SetActiveWindow(IntPtr hwnd);

        /// <summary>
        /// Lets a later call build a fresh window instead of reusing the closed one.
        /// </summary>
        private void RecentFamily_FormClosed(object sender, FormClosedEventArgs e)
        {
            form = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The flow panel fills the 375-wide client area, so 100-pixel buttons with a 1-pixel
        /// margin take 102 each and three fit per row, since four would need 408.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecentFamily));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(375, 325);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // RecentFamily
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(375, 325);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RecentFamily";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "最近使用";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RecentFamily_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
