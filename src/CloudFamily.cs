/*
 * Shows a two-tab dialog that lists .rfa family files from a remote service. The first tab browses
 * categories for a tenant, and the second shows the user's favorites. CloudFamily_Load checks
 * tenants on pool threads and fills both tenant combos with the same items, so an index means the
 * same tenant in each. Choosing a tenant rebuilds that tab's tree. A library category loads page
 * one on the UI thread, and pool threads pass later pages to CreatePanel through Invoke.
 * Config.TenantID and Config.OrgId are shared by all requests, and the dirty flag makes a tab
 * switch reload the tab just shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading; //引入线程类 
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;


using System.Collections.Concurrent;

namespace TechRevitPlugins
{
    public class CloudFamily : System.Windows.Forms.Form
    {
        /// <summary>
        /// Pairs a key with a display value for the tenant combo boxes. ToString returns only
        /// Value, so the list shows the tenant name while the handlers read Key as the tenant id.
        /// </summary>
        public struct ComboBoxItem<TKey, TValue>
        {
            TKey key;
            TValue value;
            public ComboBoxItem(TKey key, TValue value)
            {
                this.key = key;
                this.value = value;
            }
            public TKey Key
            {
                get { return key; }
            }
            public TValue Value
            {
                get { return value; }
            }
            public override string ToString()
            {
                return Value.ToString();
            }
        }
        /// <summary>
        /// Stored in the Tag of every node in both trees. Id joined with LaneId forms the key used
        /// by dicCatePanel, dicCatePanelCollect and dicTreeNodeCollect, so the same category id in
        /// two lanes gets two distinct keys. Lane roots have Id equal to LaneId and ParentId "". In
        /// the library tree, a first-level category's ParentId is the lane id, and every deeper
        /// category's ParentId is its first-level ancestor.
        /// </summary>
        public struct TreeNodeData
        {
            string id;
            string name;
            string type;
            string laneId;
            string laneName;
            string parentId;
            public TreeNodeData(string id, string name, string type, string laneId, string laneName, string parentId)
            {
                this.id = id;
                this.name = name;
                this.type = type;
                this.laneId = laneId;
                this.laneName = laneName;
                this.parentId = parentId;
            }
            public string Id
            {
                get { return id; }
            }
            public string Name
            {
                get { return name; }
            }
            public string Type
            {
                get { return type; }
            }
            public string LaneId
            {
                get { return laneId; }
            }
            public string LaneName
            {
                get { return laneName; }
            }
            public string ParentId
            {
                get { return parentId; }
            }
        }

        /// <summary>
        /// These four fields are copied onto each FamilyPanel when it is created, by CreatePanel,
        /// m_cateTree_AfterSelect and m_cmbTenant1_SelectedIndexChanged. They need their values
        /// before any panels load, because a panel keeps whatever these fields held at that moment.
        /// </summary>
        public Document doc;
        public UIDocument uiDoc;
        public ExecuteEventHandler _executeEventHandler;
        public ExternalEvent _externalEvent;
        /// <summary>
        /// Set by either tenant handler once it passes its tab check.
        /// tabControl1_SelectedIndexChanged reads it to decide whether the tab just shown must be
        /// reloaded, then clears it.
        /// </summary>
        public bool dirty = false;
        /// <summary>
        /// Only the value 1 is acted on: CloudFamily_Load then opens on the second tab, and any
        /// other value leaves the first tab selected.
        /// </summary>
        private int collect;

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();
        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(IntPtr hwnd);

        /// <summary>
        /// Holds every tenant the service returned, in service order. CloudFamily_Load copies only
        /// those absent from listIgnoreTenant into both combos, in this same order, so an index in
        /// one combo points at the same tenant in the other.
        /// </summary>
        List<ComboBoxItem<string, string>> listTenant = new List<ComboBoxItem<string, string>>();//所有租户
        /// <summary>
        /// Written by concurrent ThreadMethodTenant workers, so each Add runs under a lock on the
        /// list itself. It is read only after every worker's event has been waited on.
        /// </summary>
        List<string> listIgnoreTenant = new List<string>();//非组织租户
        /// <summary>
        /// Also serves as the page stride: the worker for page p queues page p + threadNumber. With
        /// 20 pages, the select handler queues pages 2 to 9, and the chains run 2, 10, 18; 3, 11,
        /// 19; 4, 12, 20; 5, 13 and so on up to 9, 17, reaching every page once.
        /// </summary>
        int threadNumber = 8;//线程数
        /// <summary>
        /// Records per request in the library tab. The favorites tab does not use it and asks for
        /// everything in one request.
        /// </summary>
        int pageSize = 10;
        /// <summary>
        /// Caches panels under a library node's Id+LaneId. The list is created when page one
        /// arrives and keeps growing as pool threads add later pages through CreatePanel.
        /// Re-selecting a node shows what has arrived without refetching.
        /// </summary>
        Dictionary<string, List<FamilyPanel>> dicCatePanel = new Dictionary<string, List<FamilyPanel>>();
        /// <summary>
        /// Favorite panels grouped by the record's catalogId+viewPageLaneId, which matches the
        /// Id+LaneId keys of dicTreeNodeCollect. Emptied and refilled on each run of
        /// m_cmbTenant1_SelectedIndexChanged.
        /// </summary>
        Dictionary<string, List<FamilyPanel>> dicCatePanelCollect = new Dictionary<string, List<FamilyPanel>>();

        /// <summary>
        /// Category data for the favorites tree, keyed by id+laneId, with lane roots under
        /// laneId+laneId. It is a ConcurrentDictionary because one ThreadMethodCateCollect worker
        /// per lane writes to it at the same time.
        /// </summary>
        ConcurrentDictionary<string, TreeNodeData> dicTreeNodeCollect = new ConcurrentDictionary<string, TreeNodeData>();

        /// <summary>
        /// Control.FromHandle returns null when no Windows Forms control wraps the process's main
        /// window handle, and in that case the form has no owner.
        /// </summary>
        public CloudFamily(int collect)
        {
            Owner = (System.Windows.Forms.Form)System.Windows.Forms.Control.FromHandle(Process.GetCurrentProcess().MainWindowHandle);
            InitializeComponent();
            this.collect = collect;//0为族库，1为收藏
        }
        /// <summary>
        /// Runs on a pool thread for one tenant and decides whether CloudFamily_Load keeps it. The
        /// tenant is dropped when its first organization returns an empty role list for the user,
        /// or when the role request throws. If the organization request throws or returns no data,
        /// nothing is added and the tenant stays listed. Each concurrent worker also writes its own
        /// id to the shared Config.TenantID.
        /// </summary>
        private void ThreadMethodTenant(object obj)
        {
            ParamThreadTenantData data = (ParamThreadTenantData)obj;
            try
            {
                Config.TenantID = data.tenantID;
                string url = string.Format("{0}/org/all?product=BIM_TECH_VIEW", Config.ServiceUrl + "/bim5d-tech/api/tech-basis/v4");
                dynamic json = Request.HttpGet(url, data.tenantID).ConfigureAwait(false).GetAwaiter().GetResult();
                //只要此租户下能获取到组织的构件库权限，此租户即为可用租户
                dynamic list = json["data"];
                if (list != null)
                {
                    string orgId = list["id"].ToString();//取第一个组织ID查角色
                    url = string.Format("{0}/user/roles?product=BIM_TECH_VIEW&orgId={1}&userId={2}", Config.ServiceUrl + "/bim5d-tech/api/tech-basis/v4", orgId, Config.ID);
                    try
                    {
                        json = Request.HttpGet(url, data.tenantID).ConfigureAwait(false).GetAwaiter().GetResult();
                        dynamic roles = json["data"];
                        // Only an empty list excludes the tenant here. A data value with no Count
                        // makes the dynamic call throw, and the catch below then excludes the
                        // tenant.
                        if (roles.Count == 0)
                        {
                            lock (listIgnoreTenant)
                            {
                                listIgnoreTenant.Add(data.tenantID);
                            }
                        }
                    }
                    catch
                    {
                        lock (listIgnoreTenant)
                        {
                            listIgnoreTenant.Add(data.tenantID);
                        }
                    }
                }
            }
            catch
            {

            }
            finally
            {
                // CloudFamily_Load waits on this event before it fills the combos, so it is set
                // even when a request fails.
                data.mre.Set();
            }
        }
        /// <summary>
        /// Blocks the UI thread until every tenant check is done, then fills both combos and
        /// selects the last-used tenant, or else the first. Setting SelectedIndex on both combos
        /// starts the real load. The handler for the tab that is showing fetches data, and the
        /// other handler returns at its tab check.
        /// </summary>
        private void CloudFamily_Load(object sender, EventArgs e)
        {
            progressBar.Visible = false;
            if (collect == 1)
            {
                tabControl1.SelectedIndex = 1;
            }
            string tenantIDLast = "";
            try
            {
                // OpenSubKey returns null when the key is absent. On first use the GetValue call
                // then throws, the catch swallows it, and tenantIDLast stays "", which matches no
                // tenant.
                RegistryKey root = Registry.CurrentUser;
                RegistryKey software = root.OpenSubKey("TechRevitPasswordKey", true);
                if (software.GetValue("UserTenantID") != null)
                {
                    tenantIDLast = software.GetValue("UserTenantID").ToString();
                }

                //关闭注册表
                software.Close();
                root.Close();
            }
            catch (Exception ex)
            {

            }

            // The tenant list is requested with an empty tenant argument and awaited synchronously
            // on the UI thread.
            dynamic tenants = Request.HttpGet(string.Format("{0}/product/tenants/get", Config.ServiceUrl + "/pop/pc"), "").ConfigureAwait(false).GetAwaiter().GetResult();

            JArray tenantsData = tenants["data"];
            int tenantIndex = -1;
            // Checks run in batches of threadNumber: after every eighth queued tenant, the loop
            // waits on all pending events. With 20 tenants it waits after 8 and after 16, and the
            // loop below waits for the last 4.
            List<ManualResetEvent> listmre = new List<ManualResetEvent>();//线程开关
            if (tenantsData != null)
            {
                foreach (JToken token in tenantsData)
                {
                    string tenantName = token["name"].ToString();
                    string tenantID = token["id"].ToString();
                    listTenant.Add(new ComboBoxItem<string, string>(tenantID, tenantName));
                    ParamThreadTenantData data = new ParamThreadTenantData();
                    data.name = tenantName;
                    data.tenantID = tenantID;
                    //开启子线程
                    ManualResetEvent mre = new ManualResetEvent(false);
                    listmre.Add(mre);
                    data.mre = mre;

                    ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadMethodTenant), data);
                    if (listmre.Count == threadNumber)
                    {
                        foreach (ManualResetEvent m in listmre)
                        {
                            m.WaitOne();
                        }
                        listmre.Clear();
                    }
                }
                foreach (ManualResetEvent m in listmre)
                {
                    m.WaitOne();
                }
            }
            // Both combos get the same filtered items in the same order, so one index selects the
            // same tenant in each.
            foreach (ComboBoxItem<string, string> item in listTenant)
            {
                if (!listIgnoreTenant.Contains(item.Key))
                {
                    m_cmbTenant.Items.Add(new ComboBoxItem<string, string>(item.Key, item.Value));
                    m_cmbTenant1.Items.Add(new ComboBoxItem<string, string>(item.Key, item.Value));
                    if (tenantIDLast == item.Key)
                    {
                        tenantIndex = m_cmbTenant.Items.Count - 1;

                    }
                }
            }
            // When the remembered tenant is not among the kept ones, the first item is used. Both
            // combos stay unselected when every tenant was dropped.
            if (tenantIndex == -1)
            {
                if (m_cmbTenant.Items.Count > 0)
                {
                    tenantIndex = 0;

                }
            }
            if (tenantIndex != -1)
            {
                m_cmbTenant.SelectedIndex = tenantIndex;
                m_cmbTenant1.SelectedIndex = tenantIndex;
            }
        }
        /// <summary>
        /// Pool-thread worker for one page of the public repository. For each .rfa record it
        /// downloads the thumbnail on this thread and passes the data to CreatePanel through
        /// Invoke. It then queues the page threadNumber further on, if that page exists. Any
        /// exception is swallowed and ends this chain, so the later pages in its stride are never
        /// requested.
        /// </summary>
        private void ThreadMethodPublicFamily(object obj)
        {
            try
            {
                ParamThreadFamilyData data = (ParamThreadFamilyData)obj;
                string url = Config.ServiceUrl + "/bim5d-tech/api/tech-basis/v4";
                string fullUrl = string.Format("{0}/craft/media/list?orgId={1}&currentPage={2}&pageSize={3}", url, Config.OrgId, data.currentPage, pageSize);
                dynamic json = Request.HttpPost(data.input, fullUrl).ConfigureAwait(false).GetAwaiter().GetResult();
                dynamic list = json["data"];
                if (list != null)
                {
                    JArray array = list["records"];
                    if (array != null)
                    {
                        for (int index = 0; index < array.Count; index++)
                        {
                            string thumbUrl = array[index]["thumbnail"].ToString();
                            string fileName = array[index]["fileName"].ToString();
                            // Keeps names of at least three characters that end in "rfa" in any
                            // case. familyName then drops the last four characters, so "Door.rfa"
                            // gives "Door".
                            if (fileName.Length >= 3 && fileName.ToLower().EndsWith("rfa"))
                            {
                                stPanelData pd = new stPanelData();
                                if (thumbUrl != "")
                                {
                                    pd.thumbUrl = thumbUrl;
                                    pd.prePicPath = Request.HttpDownloadImage(thumbUrl).ConfigureAwait(false).GetAwaiter().GetResult();
                                }

                                pd.fileName = array[index]["fileName"].ToString();
                                pd.fileKey = array[index]["fileKey"].ToString();
                                pd.familyName = pd.fileName.Substring(0, pd.fileName.Length - 4);
                                pd.fileId = "";
                                pd.owner = data.owner;
                                // fileId is the part of fileKey after the first '/', cut at the
                                // first '.', so "abc/123.rfa" gives "123". Without a '/', fileId
                                // stays "" and the second cut finds nothing.
                                int pos = pd.fileKey.IndexOf('/');
                                if (pos >= 0)
                                {

                                    pd.fileId = pd.fileKey.Substring(pos + 1);
                                }
                                pos = pd.fileId.IndexOf('.');
                                if (pos >= 0)
                                {

                                    pd.fileId = pd.fileId.Substring(0, pos);
                                }
                                pd.pageLaneType = "PUBLIC_REPOSITORY";
                                CreatePanelDelegate cpd = new CreatePanelDelegate(CreatePanel);
                                // Invoke blocks this worker until CreatePanel has run on the UI
                                // thread, so a page's panels are added in record order.
                                Invoke(cpd, pd);
                            }
                        }
                    }
                }
                data.mre.Set();
                ParamThreadFamilyData data1 = new ParamThreadFamilyData();
                data1.input = data.input;
                // The next page in this worker's stride; threadNumber describes how the strides
                // cover all pages.
                data1.currentPage = data.currentPage + threadNumber;
                data1.totalPage = data.totalPage;
                data1.owner = data.owner;
                if (data1.currentPage <= data.totalPage)
                {
                    ManualResetEvent mre = new ManualResetEvent(false);
                    data1.mre = mre;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadMethodPublicFamily), data1);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Same paging and chaining as ThreadMethodPublicFamily, but for a file repository catalog.
        /// The thumbnail comes from thumbUrl, fileId is read directly from the record, and fileKey
        /// is left unset.
        /// </summary>
        private void ThreadMethodFamily(object obj)
        {
            try
            {
                ParamThreadFamilyData data = (ParamThreadFamilyData)obj;
                string url = Config.ServiceUrl + "/bim5d-tech/api/tech-manage/v4";
                string fullUrl = string.Format("{0}/viewFileManage/page/list?orgId={1}&thumb=true&pixel=512&currentPage={2}&pageSize={3}", url, Config.OrgId, data.currentPage, pageSize);
                dynamic json = Request.HttpPost(data.input, fullUrl).ConfigureAwait(false).GetAwaiter().GetResult();
                dynamic list = json["data"];
                if (list != null)
                {
                    JArray array = list["records"];
                    if (array != null)
                    {
                        for (int index = 0; index < array.Count; index++)
                        {
                            string thumbUrl = array[index]["thumbUrl"].ToString();
                            string fileName = array[index]["fileName"].ToString();
                            if (fileName.Length >= 3 && fileName.ToLower().EndsWith("rfa"))
                            {
                                stPanelData pd = new stPanelData();
                                if (thumbUrl != "")
                                {
                                    pd.thumbUrl = thumbUrl;
                                    pd.prePicPath = Request.HttpDownloadImage(thumbUrl).ConfigureAwait(false).GetAwaiter().GetResult();
                                }

                                pd.fileName = array[index]["fileName"].ToString();
                                pd.familyName = pd.fileName.Substring(0, pd.fileName.Length - 4);
                                pd.fileId = array[index]["fileId"].ToString();
                                pd.pageLaneType = "FILE_REPOSITORY";
                                pd.owner = data.owner;
                                CreatePanelDelegate cpd = new CreatePanelDelegate(CreatePanel);
                                Invoke(cpd, pd);
                            }
                        }
                    }
                }
                data.mre.Set();

                ParamThreadFamilyData data1 = new ParamThreadFamilyData();
                data1.input = data.input;
                data1.currentPage = data.currentPage + threadNumber;
                data1.totalPage = data.totalPage;
                data1.owner = data.owner;
                if (data1.currentPage <= data.totalPage)
                {
                    ManualResetEvent mre = new ManualResetEvent(false);
                    data1.mre = mre;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadMethodFamily), data1);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Lets pool threads hand an stPanelData to CreatePanel through Control.Invoke, so panels
        /// and dicCatePanel are touched only on the UI thread.
        /// </summary>
        public delegate void CreatePanelDelegate(stPanelData data);
        /// <summary>
        /// Passed by value from a worker to the UI thread. owner is the Id+LaneId key of the node
        /// whose request produced the record.
        /// </summary>
        public struct stPanelData
        {
            public string fileName;
            public string fileKey;
            public string familyName;
            public string pageLaneType;
            public string prePicPath;
            public string thumbUrl;
            public string fileId;
            public string owner;
        }
        /// <summary>
        /// Runs on the UI thread. The panel is always cached under its owner but shown only if that
        /// owner's node is still selected. A page that arrives after the user moved on appears the
        /// next time that node is selected.
        /// </summary>
        private void CreatePanel(stPanelData data)
        {
            FamilyPanel fp = new FamilyPanel();
            if (!string.IsNullOrEmpty(data.prePicPath))
            {

                System.Drawing.Image ima = System.Drawing.Image.FromFile(data.prePicPath);
                fp.GetThumb().BackgroundImage = ima;
                fp.prePicPath = data.prePicPath;
            }
            fp.SetName(data.fileName);
            fp.fileName = data.fileName;
            fp.fileKey = data.fileKey;
            fp.familyName = data.familyName;
            fp.fileId = data.fileId;
            fp.pageLaneType = data.pageLaneType;
            fp.doc = doc;
            fp.uiDoc = uiDoc;
            fp._executeEventHandler = _executeEventHandler;
            fp._externalEvent = _externalEvent;
            // The list under owner must already exist. m_cateTree_AfterSelect adds it to
            // dicCatePanel before it queues any page worker.
            dicCatePanel[data.owner].Add(fp);
            TreeNode tn = m_cateTree.SelectedNode;
            if (tn != null)
            {
                TreeNodeData tnd = (TreeNodeData)tn.Tag;
                if (tnd.Id + tnd.LaneId == data.owner)
                {
                    flowLayoutPanel1.Controls.Add(fp);
                }
            }
        }
        /// <summary>
        /// Serves a node from dicCatePanel when it is cached. Otherwise it requests page one on the
        /// UI thread, builds and shows its panels, caches the list, then queues later pages to pool
        /// threads. Nodes of any other type load nothing and are not cached. A node whose response
        /// has no data is not cached either, so both are retried on the next selection.
        /// </summary>
        private void m_cateTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode tn = m_cateTree.SelectedNode;
            if (tn == null)
            {
                return;
            }
            flowLayoutPanel1.Controls.Clear();
            TreeNodeData data = (TreeNodeData)tn.Tag;
            if (dicCatePanel.ContainsKey(data.Id + data.LaneId))
            {
                List<FamilyPanel> cells = dicCatePanel[data.Id + data.LaneId];
                for (int i = 0; i < cells.Count; i++)
                {
                    flowLayoutPanel1.Controls.Add(cells[i]);
                }
                return;
            }
            List<FamilyPanel> listFamily = new List<FamilyPanel>();
            // For a lane root, Id equals LaneId, so catalogId is then the lane id itself.
            if (data.Type == "FILE_REPOSITORY")
            {
                string url = Config.ServiceUrl + "/bim5d-tech/api/tech-manage/v4";
                string fullUrl = string.Format("{0}/viewFileManage/page/list?orgId={1}&thumb=true&pixel=512&currentPage=1&pageSize={2}&product=BIM_TECH_VIEW", url, Config.OrgId, pageSize);

                JObject input = new JObject();
                JArray jarray = new JArray();
                jarray.Add("PASS");
                input.Add("auditStateList", jarray);
                input.Add("catalogId", data.Id);
                input.Add("viewPageLaneId", data.LaneId);
                dynamic json = Request.HttpPost(input, fullUrl).ConfigureAwait(false).GetAwaiter().GetResult();
                dynamic list = json["data"];
                List<ManualResetEvent> listmre = new List<ManualResetEvent>();//线程开关
                if (list != null)
                {
                    // totalPage from page one bounds every later request; a value of 1 or less
                    // queues no workers.
                    int totalPage = Convert.ToInt32(list["totalPage"].ToString());
                    JArray array = list["records"];
                    if (array != null)
                    {
                        for (int index = 0; index < array.Count; index++)
                        {
                            string thumbUrl = array[index]["thumbUrl"].ToString();
                            string fileName = array[index]["fileName"].ToString();
                            if (fileName.Length >= 3 && fileName.ToLower().EndsWith("rfa"))
                            {
                                string localFilePath = "";
                                FamilyPanel fp = new FamilyPanel();
                                if (thumbUrl != "")
                                {
                                    localFilePath = Request.HttpDownloadImage(thumbUrl).ConfigureAwait(false).GetAwaiter().GetResult();
                                }
                                // Without a thumbnail URL, the panel keeps its default image and
                                // prePicPath stays "".
                                if (localFilePath != "")
                                {
                                    System.Drawing.Image ima = System.Drawing.Image.FromFile(localFilePath);
                                    fp.GetThumb().BackgroundImage = ima;
                                }
                                fp.SetName(array[index]["fileName"].ToString());
                                fp.fileName = array[index]["fileName"].ToString();
                                fp.familyName = fp.fileName.Substring(0, fp.fileName.Length - 4);
                                fp.fileId = array[index]["fileId"].ToString();
                                fp.prePicPath = localFilePath;
                                fp.pageLaneType = "FILE_REPOSITORY";
                                fp.doc = doc;
                                fp.uiDoc = uiDoc;
                                fp._executeEventHandler = _executeEventHandler;
                                fp._externalEvent = _externalEvent;
                                listFamily.Add(fp);
                                flowLayoutPanel1.Controls.Add(fp);
                            }
                        }
                    }
                    // Added before any worker is queued, because CreatePanel looks up this key.
                    // Add cannot collide, since the cache check above already returned for
                    // existing keys.
                    dicCatePanel.Add(data.Id + data.LaneId, listFamily);
                    // Queues at most threadNumber pages, and each worker queues its own successor.
                    // With totalPage 3, only pages 2 and 3 are queued.
                    for (int currentPage = 2; currentPage <= totalPage; currentPage++)
                    {
                        ParamThreadFamilyData data1 = new ParamThreadFamilyData();
                        data1.input = input;
                        data1.currentPage = currentPage;
                        data1.totalPage = totalPage;
                        data1.owner = data.Id + data.LaneId;

                        ManualResetEvent mre = new ManualResetEvent(false);
                        data1.mre = mre;
                        listmre.Add(mre);
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadMethodFamily), data1);
                        if (listmre.Count >= threadNumber)
                        {
                            break;
                        }

                    }
                }
            }
            else if (data.Type == "PUBLIC_REPOSITORY")
            {
                // Public repository records carry thumbnail and fileKey instead of thumbUrl and
                // fileId, so fileId is derived from fileKey below, as in ThreadMethodPublicFamily.
                string url = Config.ServiceUrl + "/bim5d-tech/api/tech-basis/v4";
                string fullUrl = string.Format("{0}/craft/media/list?orgId={1}&currentPage=1&pageSize={2}", url, Config.OrgId, pageSize);
                JObject input = new JObject();
                JArray jarray = new JArray();
                jarray.Add("PASS");
                JArray jarrayCategoryKeys = new JArray();
                jarrayCategoryKeys.Add(data.Name);
                input.Add("auditStates", jarray);
                input.Add("categoryKeys", jarrayCategoryKeys);
                input.Add("moduleCode", "CRAFT_NODE_MODEL");
                input.Add("orderKey", "sys_create_time");
                input.Add("pixel", 512);
                input.Add("thumb", true);

                dynamic json = Request.HttpPost(input, fullUrl).ConfigureAwait(false).GetAwaiter().GetResult();
                dynamic list = json["data"];

                List<ManualResetEvent> listmre = new List<ManualResetEvent>();//线程开关
                if (list != null)
                {
                    int totalPage = Convert.ToInt32(list["totalPage"].ToString());
                    JArray array = list["records"];
                    if (array != null)
                    {
                        for (int index = 0; index < array.Count; index++)
                        {
                            string thumbUrl = array[index]["thumbnail"].ToString();
                            string fileName = array[index]["fileName"].ToString();
                            if (fileName.Length >= 3 && fileName.ToLower().EndsWith("rfa"))
                            {
                                string localFilePath = "";
                                FamilyPanel fp = new FamilyPanel();
                                if (thumbUrl != "")
                                {
                                    localFilePath = Request.HttpDownloadImage(thumbUrl).ConfigureAwait(false).GetAwaiter().GetResult();
                                }
                                if (localFilePath != "")
                                {
                                    System.Drawing.Image ima = System.Drawing.Image.FromFile(localFilePath);
                                    fp.GetThumb().BackgroundImage = ima;
                                }
                                fp.SetName(array[index]["fileName"].ToString());
                                fp.fileName = array[index]["fileName"].ToString();
                                fp.fileKey = array[index]["fileKey"].ToString();
                                fp.familyName = fp.fileName.Substring(0, fp.fileName.Length - 4);
                                int pos = fp.fileKey.IndexOf('/');
                                if (pos >= 0)
                                {

                                    fp.fileId = fp.fileKey.Substring(pos + 1);
                                }

                                pos = fp.fileId.IndexOf('.');
                                if (pos >= 0)
                                {

                                    fp.fileId = fp.fileId.Substring(0, pos);
                                }
                                fp.pageLaneType = "PUBLIC_REPOSITORY";
                                fp.prePicPath = localFilePath;
                                fp.doc = doc;
                                fp.uiDoc = uiDoc;
                                fp._executeEventHandler = _executeEventHandler;
                                fp._externalEvent = _externalEvent;
                                listFamily.Add(fp);
                                flowLayoutPanel1.Controls.Add(fp);
                            }
                        }
                    }
                    dicCatePanel.Add(data.Id + data.LaneId, listFamily);
                    for (int currentPage = 2; currentPage <= totalPage; currentPage++)
                    {
                        ParamThreadFamilyData data1 = new ParamThreadFamilyData();
                        data1.input = input;
                        data1.currentPage = currentPage;
                        data1.totalPage = totalPage;
                        data1.owner = data.Id + data.LaneId;

                        ManualResetEvent mre = new ManualResetEvent(false);
                        data1.mre = mre;
                        listmre.Add(mre);
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadMethodPublicFamily), data1);
                        if (listmre.Count >= threadNumber)
                        {
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// After each splitter drag, focus moves to label1, the one-pixel divider label at the left
        /// edge of the right panel.
        /// </summary>
        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            label1.Focus();
        }
        /// <summary>
        /// Workers call CreateNode through Invoke so that nodes are added on the UI thread. Invoke
        /// returns the new node as an object.
        /// </summary>
        public delegate TreeNode CreateNodeDelegate(TreeNodeCollection nodes, string name);
        private TreeNode CreateNode(TreeNodeCollection nodes, string name)
        {
            return nodes.Add(name);
        }
        /// <summary>
        /// Pool-thread worker that fills one file-repository lane under the root node the UI thread
        /// created for it. It reads the lane's root category ids and the organization's category
        /// list, then indexes the list by parent and by id. It then adds the subtree under each
        /// root breadth-first, creating each node through Invoke. Any exception stops the build for
        /// this lane and keeps the nodes already added.
        /// </summary>
        private void ThreadMethodCate(object obj)
        {
            try
            {
                ParamThreadData data = (ParamThreadData)obj;
                string pageLaneType = data.pageLaneType;
                string laneId = data.laneId;
                string laneName = data.laneName;
                if (pageLaneType == "FILE_REPOSITORY")
                {
                    CreateNodeDelegate cnd = new CreateNodeDelegate(CreateNode);

                    TreeNode node1 = data.rootNode;
                    TreeNodeData tndRoot = new TreeNodeData(laneId, laneName, pageLaneType, laneId, laneName, "");
                    // The lane root is tagged with Id equal to LaneId, so its key is
                    // laneId+laneId.
                    node1.Tag = tndRoot;


                    string url = Config.ServiceUrl + "/bim5d-tech/api/tech-manage/v4";
                    string fullUrl = string.Format("{0}/orgs/{1}/pageLane/catalog/{2}/categorys", url, Config.OrgId, laneId);
                    dynamic json = Request.HttpGet(fullUrl, "").ConfigureAwait(false).GetAwaiter().GetResult();
                    dynamic list = json["data"];
                    JArray rootCate = list["categoryIds"];
                    fullUrl = string.Format("{0}/orgs/{1}/attachmentCategory/catalog/list", url, Config.OrgId, laneId);
                    json = Request.HttpGet(fullUrl, "").ConfigureAwait(false).GetAwaiter().GetResult();
                    JArray cateArray = (JArray)json["data"];

                    Dictionary<string, List<string>> dicChild = new Dictionary<string, List<string>>();
                    Dictionary<string, string> dicName = new Dictionary<string, string>();
                    // Decided before the loop. When the lane names no roots, every kept top-level
                    // entry (parentId "0") becomes a root and is appended to rootCate as the loop
                    // reaches it.
                    bool readRoot = rootCate.Count == 0;

                    for (int index = 0; index < cateArray.Count; index++)
                    {
                        Object o = cateArray[index]["treeType"];
                        // Only entries with no treeType or with treeType "1" enter the tree.
                        // dicChild maps a parentId to its child ids in list order, and dicName
                        // keeps the first name seen for an id. Each child id added to dicChild is
                        // added to dicName in the same step, so the name lookups in the walk below
                        // cannot miss.
                        if (o == null || cateArray[index]["treeType"].ToString() == "1")
                        {
                            if (!dicChild.ContainsKey(cateArray[index]["parentId"].ToString()))
                            {
                                List<string> list1 = new List<string>();
                                list1.Add(cateArray[index]["id"].ToString());
                                dicChild.Add(cateArray[index]["parentId"].ToString(), list1);
                            }
                            else
                            {
                                dicChild[cateArray[index]["parentId"].ToString()].Add(cateArray[index]["id"].ToString());
                            }
                            if (!dicName.ContainsKey(cateArray[index]["id"].ToString()))
                            {
                                dicName.Add(cateArray[index]["id"].ToString(), cateArray[index]["name"].ToString());
                            }
                            if (readRoot && cateArray[index]["parentId"].ToString() == "0")
                            {
                                rootCate.Add(cateArray[index]["id"].ToString());
                            }

                        }
                    }


                    Dictionary<string, TreeNode> dicTn = new Dictionary<string, TreeNode>();
                    //先创建第一层
                    for (int index = 0; index < rootCate.Count; index++)
                    {
                        string s = rootCate[index].ToString();
                        // A root id that is not among the kept entries is skipped.
                        if (dicName.ContainsKey(s))
                        {
                            string name = dicName[s];

                            TreeNode node = (TreeNode)Invoke(cnd, node1.Nodes, name);
                            dicTn.Add(s, node);
                            TreeNodeData tnd = new TreeNodeData(s, name, pageLaneType, laneId, laneName, laneId);
                            node.Tag = tnd;

                            List<string> listChild = new List<string>();
                            listChild.Add(s);
                            // listChild grows while it is read, which gives a breadth-first walk:
                            // each child found is queued so its own children are added later.
                            // Every node below the first level gets ParentId s, the first-level
                            // root, not its direct parent. A category reached twice makes
                            // dicTn.Add throw, and the catch ends this lane's build.
                            for (int i = 0; i < listChild.Count; i++)
                            {
                                if (dicChild.ContainsKey(listChild[i]))
                                {
                                    TreeNode rootNode = dicTn[listChild[i]];
                                    List<string> listC = dicChild[listChild[i]];
                                    for (int j = 0; j < listC.Count; j++)
                                    {
                                        listChild.Add(listC[j]);
                                        name = dicName[listC[j]];
                                        node = (TreeNode)Invoke(cnd, rootNode.Nodes, name);
                                        dicTn.Add(listC[j], node);
                                        tnd = new TreeNodeData(listC[j], name, pageLaneType, laneId, laneName, s);
                                        node.Tag = tnd;
                                    }
                                }
                            }
                        }
                    }
                }
                data.mre.Set();
            }
            catch
            {
            }

        }
        /// <summary>
        /// Reloads the library tab for the chosen tenant. It saves the tenant in the registry,
        /// looks up its organization into Config.OrgId, and rebuilds m_cateTree from the
        /// organization's lanes. It returns without waiting for the lane workers, so
        /// file-repository subtrees fill in afterwards. Panels are cleared even when the handler
        /// returns at the tab check.
        /// </summary>
        private void m_cmbTenant_SelectedIndexChanged(object sender, EventArgs e)
        {
            flowLayoutPanel1.Controls.Clear();
            if (tabControl1.SelectedIndex != 0)
            {
                return;
            }
            dirty = true;
            if (m_cmbTenant.SelectedItem == null)
            {
                return;
            }
            // The handler is detached while the second combo is synced, so the sync does not run
            // the favorites load.
            m_cmbTenant1.SelectedIndexChanged -= m_cmbTenant1_SelectedIndexChanged;
            m_cmbTenant1.SelectedIndex = m_cmbTenant.SelectedIndex;
            m_cmbTenant1.SelectedIndexChanged += m_cmbTenant1_SelectedIndexChanged;

            ComboBoxItem<string, string> item = (ComboBoxItem<string, string>)m_cmbTenant.SelectedItem;
            Config.TenantID = item.Key;
            try
            {
                RegistryKey root = Registry.CurrentUser;
                // CreateSubKey opens the key or creates it, so the write also works on first use.
                // A failure is swallowed and only loses the remembered tenant.
                RegistryKey software = root.CreateSubKey("TechRevitPasswordKey");
                software.SetValue("UserTenantID", Config.TenantID);
                //关闭注册表
                software.Close();
                root.Close();
            }
            catch (Exception ex)
            {

            }

            string url = string.Format("{0}/org/all?product=BIM_TECH_VIEW", Config.ServiceUrl + "/bim5d-tech/api/tech-basis/v4");
            dynamic json = Request.HttpGet(url, "").ConfigureAwait(false).GetAwaiter().GetResult();

            dynamic list = json["data"];
            m_cateTree.Nodes.Clear();
            List<ManualResetEvent> listmre = new List<ManualResetEvent>();//线程开关

            if (list != null)
            {
                // Only data.id is read, so the organization is read as a single object.
                Config.OrgId = list["id"].ToString();
                url = string.Format("{0}/page/lane?orgId={1}", Config.ServiceUrl + "/bim5d-tech/api/tech-manage/v4", Config.OrgId);
                json = Request.HttpGet(url, "").ConfigureAwait(false).GetAwaiter().GetResult();
                JArray array = (JArray)json["data"];

                if (array != null)
                {
                    foreach (JToken token in array)
                    {
                        string pageLaneType = token["pageLaneType"].ToString();
                        string laneId = token["id"].ToString();
                        string laneName = token["name"].ToString();
                        // Each file-repository lane gets an empty root node now and its subtree
                        // later from ThreadMethodCate. Every other lane adds four fixed top-level
                        // nodes and no lane node of its own.
                        if (pageLaneType == "FILE_REPOSITORY")
                        {
                            ParamThreadData data = new ParamThreadData();
                            data.pageLaneType = token["pageLaneType"].ToString();
                            data.laneId = token["id"].ToString();
                            data.laneName = token["name"].ToString();
                            TreeNode node1 = m_cateTree.Nodes.Add(laneName);
                            data.rootNode = node1;
                            //开启子线程
                            ManualResetEvent mre = new ManualResetEvent(false);
                            listmre.Add(mre);
                            data.mre = mre;

                            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadMethodCate), data);
                        }
                        else
                        {
                            Func<string, string, string, string> func = delegate (string id, string name, string type)
                            {
                                TreeNode node1 = m_cateTree.Nodes.Add(name);
                                // The category code passed as type is stored as Name, and the
                                // display text as LaneName. m_cateTree_AfterSelect sends Name as
                                // the categoryKeys filter, so Name must keep the code.
                                TreeNodeData tnd = new TreeNodeData(id, type, pageLaneType, laneId, name, "");
                                node1.Tag = tnd;
                                return "";
                            };
                            // Each call adds one node with an Id from "1" to "4" and the lane's id
                            // as LaneId, so its cache key is that digit followed by the lane id.
                            // The returned "" is discarded.
                            func("1", "房建", "HOUSING_CONSTRUCTION");
                            func("2", "道路", "ROAD");
                            func("3", "桥涵", "BRIDGE_AND_CULVERT");
                            func("4", "施工", "CONSTRUCTION");
                        }

                    }
                }

            }
        }

        /// <summary>
        /// After a tenant change has set dirty, the first switch to the other tab reloads it by
        /// calling its handler directly. That handler sets dirty again, and the line below clears
        /// it, so later switches reload nothing until the next tenant change.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!dirty)
            {
                return;
            }
            if (tabControl1.SelectedIndex == 1)
            {
                m_cmbTenant1_SelectedIndexChanged(null, null);
            }
            else
            {
                m_cmbTenant_SelectedIndexChanged(null, null);
            }
            dirty = false;
        }
        /// <summary>
        /// Arguments for ThreadMethodCate. rootNode is created on the UI thread before the worker
        /// is queued.
        /// </summary>
        public struct ParamThreadData
        {
            public ManualResetEvent mre;
            public string pageLaneType;
            public string laneId;
            public string laneName;
            public TreeNode rootNode;
        }
        /// <summary>
        /// Arguments for one page worker. input is the same request body for every page of a node,
        /// and owner is the node's cache key.
        /// </summary>
        public struct ParamThreadFamilyData
        {
            public ManualResetEvent mre;
            public JObject input;
            public int currentPage;
            public int totalPage;
            public FamilyPanel familyp;
            public string owner;
        }

        /// <summary>
        /// Arguments for ThreadMethodTenant; mre is the event CloudFamily_Load waits on.
        /// </summary>
        public struct ParamThreadTenantData
        {
            public ManualResetEvent mre;
            public string tenantID;
            public string name;
        }
        /// <summary>
        /// Pool-thread worker that records one lane's categories in dicTreeNodeCollect without
        /// creating tree nodes. Entries whose treeType is present and not "1" are skipped when
        /// parents are resolved. Each parent climbs through them to the nearest other ancestor, and
        /// parentId "0" becomes the lane id so it points at the lane root. Example: A (parent 0,
        /// type 1), B (parent A, type 2) and C (parent B, type 1) give C the parent A, and give A
        /// the lane id.
        /// </summary>
        private void ThreadMethodCateCollect(object obj)
        {
            ParamNodeData data = (ParamNodeData)obj;
            try
            {
                string pageLaneType = data.pageLaneType;
                string laneId = data.laneId;
                string laneName = data.laneName;
                if (pageLaneType == "FILE_REPOSITORY")
                {

                    TreeNodeData tndRoot = new TreeNodeData(laneId, laneName, pageLaneType, laneId, laneName, "");



                    string url = Config.ServiceUrl + "/bim5d-tech/api/tech-manage/v4";
                    string fullUrl = string.Format("{0}/orgs/{1}/pageLane/catalog/{2}/categorys", url, Config.OrgId, laneId);
                    dynamic json = Request.HttpGet(fullUrl, "").ConfigureAwait(false).GetAwaiter().GetResult();
                    dynamic list = json["data"];
                    JArray rootCate = list["categoryIds"];
                    // The lane root key is laneId+laneId, with ParentId "", which ends the upward
                    // walk in m_cmbTenant1_SelectedIndexChanged.
                    dicTreeNodeCollect[laneId + laneId] = tndRoot;
                    // The format string has no slot for laneId. Every lane worker therefore
                    // receives the same organization-wide list and stores each category once per
                    // lane under id+laneId.
                    fullUrl = string.Format("{0}/orgs/{1}/attachmentCategory/catalog/list", url, Config.OrgId, laneId);
                    json = Request.HttpGet(fullUrl, "").ConfigureAwait(false).GetAwaiter().GetResult();
                    JArray cateArray = (JArray)json["data"];

                    Dictionary<string, string> dicParent = new Dictionary<string, string>();

                    bool readRoot = rootCate.Count == 0;

                    for (int index = 0; index < cateArray.Count; index++)
                    {
                        Object o = cateArray[index]["treeType"];
                        if (o != null && cateArray[index]["treeType"].ToString() != "1")
                        {
                            dicParent[cateArray[index]["id"].ToString()] = cateArray[index]["parentId"].ToString();
                        }
                        else
                        {
                            if (readRoot && cateArray[index]["parentId"].ToString() == "0")
                            {
                                rootCate.Add(cateArray[index]["id"].ToString());
                            }
                        }
                    }

                    // Every entry is stored, including the skipped kind, so a favorite filed
                    // directly under one still finds its data.
                    for (int index = 0; index < cateArray.Count; index++)
                    {
                        string id = cateArray[index]["id"].ToString();
                        string parentid = cateArray[index]["parentId"].ToString();
                        while (dicParent.ContainsKey(parentid))
                        {
                            parentid = dicParent[parentid];
                        }
                        if (parentid == "0")
                        {
                            parentid = laneId;
                        }
                        string name = cateArray[index]["name"].ToString();
                        tndRoot = new TreeNodeData(id, name, pageLaneType, laneId, laneName, parentid);
                        dicTreeNodeCollect[id + laneId] = tndRoot;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // The favorites handler waits on this event, so it is set even when a request fails.
                data.mre.Set();
            }
        }

        /// <summary>
        /// Arguments for ThreadMethodCateCollect; unlike ParamThreadData, it carries no tree node.
        /// </summary>
        public struct ParamNodeData
        {
            public ManualResetEvent mre;
            public string pageLaneType;
            public string laneId;
            public string laneName;
        }
        /// <summary>
        /// Reloads the favorites tab. It finds the organization and records every file-repository
        /// lane's categories in parallel, waiting for all of them on the UI thread. It then fetches
        /// every favorite in one request, groups the panels by category, and builds m_cateTree1
        /// from the categories that hold favorites plus their ancestors. The wait comes first
        /// because the tree build looks up parents in dicTreeNodeCollect.
        /// </summary>
        private void m_cmbTenant1_SelectedIndexChanged(object sender, EventArgs e)
        {
            flowLayoutPanel2.Controls.Clear();
            if (tabControl1.SelectedIndex != 1)
            {
                return;
            }

            if (m_cmbTenant1.SelectedItem == null)
            {
                return;
            }
            ComboBoxItem<string, string> item = (ComboBoxItem<string, string>)m_cmbTenant1.SelectedItem;
            Config.TenantID = item.Key;
            string url = string.Format("{0}/org/all?product=BIM_TECH_VIEW", Config.ServiceUrl + "/bim5d-tech/api/tech-basis/v4");
            dynamic json = Request.HttpGet(url, "").ConfigureAwait(false).GetAwaiter().GetResult();

            dynamic list = json["data"];
            if (list != null)
            {
                Config.OrgId = list["id"].ToString();

            }

            dirty = true;
            dicCatePanelCollect.Clear();
            m_cateTree1.Nodes.Clear();
            // Detached while the first combo is synced, so the sync does not reload the library
            // tab.
            m_cmbTenant.SelectedIndexChanged -= m_cmbTenant_SelectedIndexChanged;
            m_cmbTenant.SelectedIndex = m_cmbTenant1.SelectedIndex;
            m_cmbTenant.SelectedIndexChanged += m_cmbTenant_SelectedIndexChanged;
            url = string.Format("{0}/page/lane?orgId={1}", Config.ServiceUrl + "/bim5d-tech/api/tech-manage/v4", Config.OrgId);
            json = Request.HttpGet(url, "").ConfigureAwait(false).GetAwaiter().GetResult();
            JArray array = (JArray)json["data"];

            if (array != null)
            {
                List<ManualResetEvent> listmre = new List<ManualResetEvent>();//线程开关
                foreach (JToken token in array)
                {
                    string pageLaneType = token["pageLaneType"].ToString();
                    string laneId = token["id"].ToString();
                    string laneName = token["name"].ToString();
                    if (pageLaneType == "FILE_REPOSITORY")
                    {
                        ParamNodeData data = new ParamNodeData();
                        data.pageLaneType = token["pageLaneType"].ToString();
                        data.laneId = token["id"].ToString();
                        data.laneName = token["name"].ToString();
                        //开启子线程
                        ManualResetEvent mre = new ManualResetEvent(false);
                        listmre.Add(mre);
                        data.mre = mre;

                        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadMethodCateCollect), data);
                    }

                }
                // Blocks the UI thread until every lane's categories are recorded. With no
                // file-repository lanes, nothing is waited on.
                foreach (ManualResetEvent m in listmre)
                {
                    m.WaitOne();
                }


            }


            url = Config.ServiceUrl + "/bim5d-tech/api/tech-manage/v4";

            // pageSize 1000000 asks for all favorites at once, and no later pages are requested.
            string fullUrl = string.Format("{0}/viewFileManage/page/list?orgId={1}&thumb=true&pixel=512&currentPage=1&pageSize=1000000", url, Config.OrgId);
            JObject input = new JObject();
            JArray jarray = new JArray();
            jarray.Add("PASS");
            input.Add("auditStateList", jarray);
            input.Add("hasCollection", true);
            json = Request.HttpPost(input, fullUrl).ConfigureAwait(false).GetAwaiter().GetResult();
            list = json["data"];
            if (list != null)
            {
                array = list["records"];
                if (array != null)
                {

                    progressBar.Visible = true;
                    // The bar runs from 0 to count - 1 while records are processed, then hides.
                    // With no records the loop never runs.
                    progressBar.Maximum = array.Count;
                    for (int index = 0; index < array.Count; index++)
                    {
                        progressBar.Value = index;
                        string thumbUrl = array[index]["thumbUrl"].ToString();
                        string fileName = array[index]["fileName"].ToString();
                        // Same .rfa filter and four-character trim as the library tab. Other
                        // records are skipped, although the bar still advances for them.
                        if (fileName.Length >= 3 && fileName.ToLower().EndsWith("rfa"))
                        {
                            string localFilePath = "";
                            if (thumbUrl != "")
                            {
                                localFilePath = Request.HttpDownloadImage(thumbUrl).ConfigureAwait(false).GetAwaiter().GetResult();
                            }
                            FamilyPanel fp = new FamilyPanel();
                            if (localFilePath != "")
                            {
                                System.Drawing.Image ima = System.Drawing.Image.FromFile(localFilePath);
                                fp.GetThumb().BackgroundImage = ima;
                            }
                            fp.SetName(array[index]["fileName"].ToString());
                            fp.fileName = array[index]["fileName"].ToString();
                            fp.familyName = fp.fileName.Substring(0, fp.fileName.Length - 4);
                            fp.fileId = array[index]["fileId"].ToString();
                            fp.prePicPath = localFilePath;
                            fp.pageLaneType = "FILE_REPOSITORY";
                            fp.doc = doc;
                            fp.uiDoc = uiDoc;
                            fp._executeEventHandler = _executeEventHandler;
                            fp._externalEvent = _externalEvent;

                            string catalogId = array[index]["catalogId"].ToString();
                            string viewPageLaneId = array[index]["viewPageLaneId"].ToString();
                            //收藏列表分类
                            //无论分类是否存在，都要添加进来


                            if (!dicCatePanelCollect.ContainsKey(catalogId + viewPageLaneId))
                            {
                                List<FamilyPanel> listP = new List<FamilyPanel>();
                                listP.Add(fp);
                                dicCatePanelCollect.Add(catalogId + viewPageLaneId, listP);

                            }
                            else
                            {
                                dicCatePanelCollect[catalogId + viewPageLaneId].Add(fp);
                            }
                        }
                    }
                    progressBar.Visible = false;
                }
            }
            // With no favorites, the tree stays empty.
            if (dicCatePanelCollect.Count == 0)
            {
                return;
            }
            Dictionary<string, TreeNode> dicTn = new Dictionary<string, TreeNode>();


            foreach (KeyValuePair<string, List<FamilyPanel>> kv in dicCatePanelCollect)
            {
                // Groups whose key has no category data are skipped, so their panels never appear
                // in the tree.
                if (!dicTreeNodeCollect.ContainsKey(kv.Key))
                {
                    continue;
                }
                TreeNodeData data = dicTreeNodeCollect[kv.Key];
                string parentID = data.ParentId;
                string laneID = data.LaneId;
                // A category that an earlier group put in the tree as an ancestor is there already.
                if (dicTn.ContainsKey(kv.Key))
                {
                    continue;
                }
                // Example: favorites in C, under A, in lane L. C's node is wrapped by a new A
                // node, which is wrapped by L's root node. The walk ends at L's ParentId "", and
                // the root joins the tree below. A later favorite in D under A finds A in dicTn,
                // attaches D, sees that A is already in the tree and stops.
                TreeNode node = new TreeNode(data.Name);
                node.Tag = data;
                dicTn[kv.Key] = node;
                // Walks up ParentId and wraps the node in each ancestor in turn. dicTn reuses
                // ancestors, so favorites in sibling categories share one parent node. The walk
                // ends at a lane root, whose ParentId is "", at an unknown key, or at an ancestor
                // already in the tree.
                while (parentID != "")
                {
                    string key = parentID + laneID;
                    if (!dicTreeNodeCollect.ContainsKey(key))
                    {
                        break;
                    }
                    TreeNodeData d1 = dicTreeNodeCollect[key];
                    TreeNode n1 = null;
                    if (!dicTn.ContainsKey(key))
                    {
                        n1 = new TreeNode(d1.Name);
                        n1.Tag = d1;
                        dicTn[key] = n1;
                    }
                    else
                    {
                        n1 = dicTn[key];
                    }
                    n1.Nodes.Add(node);
                    node = n1;
                    if (node.TreeView != null)
                    {
                        break;
                    }
                    parentID = d1.ParentId;
                }
                // Reached when the walk ended on a node not yet in the tree. This is usually a
                // lane root, or the topmost node found before a key with no data, which then
                // becomes a root itself.
                if (node.TreeView == null)
                {
                    m_cateTree1.Nodes.Add(node);

                }

            }
            m_cateTree1.ExpandAll();

        }

        /// <summary>
        /// Shows the favorites of the selected node and of every node below it. listTN grows while
        /// it is read, which gives a breadth-first walk of the subtree. Selecting a lane root
        /// therefore shows every favorite in that lane that found a place in the tree.
        /// </summary>
        private void m_cateTree1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode tn = m_cateTree1.SelectedNode;
            if (tn == null)
            {
                return;
            }
            flowLayoutPanel2.Controls.Clear();

            List<TreeNode> listTN = new List<TreeNode>();
            listTN.Add(tn);
            for (int i = 0; i < listTN.Count; i++)
            {
                // Each node's key is its Id+LaneId, the same key under which its favorites were
                // grouped.
                TreeNodeData data = (TreeNodeData)listTN[i].Tag;
                string id = data.Id + data.LaneId;

                if (dicCatePanelCollect.ContainsKey(id))
                {
                    List<FamilyPanel> cells = dicCatePanelCollect[id];
                    for (int index = 0; index < cells.Count; index++)
                    {
                        flowLayoutPanel2.Controls.Add(cells[index]);
                    }
                }
                for (int j = 0; j < listTN[i].Nodes.Count; j++)
                {
                    listTN.Add(listTN[i].Nodes[j]);
                }
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {

        }

        private void button2_Click(object sender, EventArgs e)
        {

        }

        private void CloudFamily_FormClosed(object sender, FormClosedEventArgs e)
        {

            form = null;

        }
        /// <summary>
        /// Static, so it is shared by every instance; it is set to null when a form of this class
        /// closes.
        /// </summary>
        public static CloudFamily form = null;

        /// <summary>
        /// Filters the selected library node's cached panels by fileName; empty or blank text
        /// restores the full list. Only the node's own panels are searched, not its children's.
        /// Panels that arrive later from page workers are added by CreatePanel whatever the search
        /// text.
        /// </summary>
        private void textBoxSearch_TextChanged(object sender, EventArgs e)
        {
            TreeNode tn = m_cateTree.SelectedNode;
            if (tn == null)
            {
                return;
            }
            flowLayoutPanel1.Controls.Clear();

            TreeNodeData data = (TreeNodeData)tn.Tag;
            string text = textBoxSearch.Text.Trim();
            if (text == "")
            {
                if (dicCatePanel.ContainsKey(data.Id + data.LaneId))
                {
                    List<FamilyPanel> cells = dicCatePanel[data.Id + data.LaneId];
                    for (int i = 0; i < cells.Count; i++)
                    {
                        flowLayoutPanel1.Controls.Add(cells[i]);
                    }
                    return;
                }
            }

            else
            {
                if (dicCatePanel.ContainsKey(data.Id + data.LaneId))
                {
                    List<FamilyPanel> cells = dicCatePanel[data.Id + data.LaneId];
                    for (int i = 0; i < cells.Count; i++)
                    {
                        // string.Contains is ordinal and case-sensitive, so "door" does not match
                        // "Door.rfa".
                        if (cells[i].fileName.Contains(text))
                        {
                            flowLayoutPanel1.Controls.Add(cells[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same filter for the favorites tab, but applied to the selected node and all its
        /// descendants, walked as in m_cateTree1_AfterSelect.
        /// </summary>
        private void textBoxSearch1_TextChanged(object sender, EventArgs e)
        {
            TreeNode tn = m_cateTree1.SelectedNode;//树节点
            if (tn == null)
            {
                return;
            }
            flowLayoutPanel2.Controls.Clear();

            string text = textBoxSearch1.Text.Trim();//用户输入的构件名

            List<TreeNode> listTN = new List<TreeNode>();//树节点列表

            listTN.Add(tn);

            for (int i = 0; i < listTN.Count; i++)
            {
                TreeNodeData data = (TreeNodeData)listTN[i].Tag;
                if (dicCatePanelCollect.ContainsKey(data.Id + data.LaneId))//如果字典中包含指定的键值
                {
                    if (text == "")//如果输入空值
                    {
                        if (dicCatePanelCollect.ContainsKey(data.Id + data.LaneId))
                        {
                            List<FamilyPanel> cells = dicCatePanelCollect[data.Id + data.LaneId];
                            for (int index = 0; index < cells.Count; index++)
                            {
                                flowLayoutPanel2.Controls.Add(cells[index]);//向界面添加构件
                            }
                        }
                    }

                    else//如果输入的不是空值
                    {   //建立构件库列表cells
                        if (dicCatePanelCollect.ContainsKey(data.Id + data.LaneId))
                        {
                            List<FamilyPanel> cells = dicCatePanelCollect[data.Id + data.LaneId];

                            for (int index = 0; index < cells.Count; index++)
                            {
                                if (cells[index].fileName.Contains(text))//构件名称包含用户输入的文字
                                {
                                    flowLayoutPanel2.Controls.Add(cells[index]);//向界面添加构件
                                }
                            }
                        }
                    }
                }
                for (int j = 0; j < listTN[i].Nodes.Count; j++)
                {
                    listTN.Add(listTN[i].Nodes[j]);
                }
            }

        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container when one exists, then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds two tabs with the same layout: a tenant combo above a category tree on the left,
        /// and a search box above a flow panel of family panels on the right. The progress bar sits
        /// below both tabs. The search buttons start disabled, and each search box accepts at most
        /// 30 characters.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CloudFamily));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.所有构件 = new System.Windows.Forms.TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.m_cateTree = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.m_cmbTenant = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.textBoxSearch = new System.Windows.Forms.TextBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.我的收藏 = new System.Windows.Forms.TabPage();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.m_cateTree1 = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.m_cmbTenant1 = new System.Windows.Forms.ComboBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.button2 = new System.Windows.Forms.Button();
            this.textBoxSearch1 = new System.Windows.Forms.TextBox();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.label4 = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.tabControl1.SuspendLayout();
            this.所有构件.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.我的收藏.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.panel3.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.所有构件);
            this.tabControl1.Controls.Add(this.我的收藏);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(999, 640);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // 所有构件
            // 
            this.所有构件.Controls.Add(this.splitContainer1);
            this.所有构件.Location = new System.Drawing.Point(4, 22);
            this.所有构件.Name = "所有构件";
            this.所有构件.Padding = new System.Windows.Forms.Padding(3);
            this.所有构件.Size = new System.Drawing.Size(991, 614);
            this.所有构件.TabIndex = 0;
            this.所有构件.Text = "所有构件";
            this.所有构件.UseVisualStyleBackColor = true;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.AutoScroll = true;
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Panel2.Controls.Add(this.label1);
            this.splitContainer1.Size = new System.Drawing.Size(985, 608);
            this.splitContainer1.SplitterDistance = 314;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.m_cateTree, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(314, 608);
            this.tableLayoutPanel2.TabIndex = 4;
            // 
            // m_cateTree
            // 
            this.m_cateTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_cateTree.Font = new System.Drawing.Font("宋体", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_cateTree.HideSelection = false;
            this.m_cateTree.Location = new System.Drawing.Point(3, 33);
            this.m_cateTree.Name = "m_cateTree";
            this.m_cateTree.Size = new System.Drawing.Size(308, 572);
            this.m_cateTree.TabIndex = 1;
            this.m_cateTree.TabStop = false;
            this.m_cateTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_cateTree_AfterSelect);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_cmbTenant, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(1);
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(308, 24);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(2, 2);
            this.label2.Margin = new System.Windows.Forms.Padding(1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "组织：";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // m_cmbTenant
            // 
            this.m_cmbTenant.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_cmbTenant.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbTenant.FormattingEnabled = true;
            this.m_cmbTenant.Location = new System.Drawing.Point(52, 2);
            this.m_cmbTenant.Margin = new System.Windows.Forms.Padding(1);
            this.m_cmbTenant.Name = "m_cmbTenant";
            this.m_cmbTenant.Size = new System.Drawing.Size(254, 20);
            this.m_cmbTenant.TabIndex = 0;
            this.m_cmbTenant.SelectedIndexChanged += new System.EventHandler(this.m_cmbTenant_SelectedIndexChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tableLayoutPanel3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(1, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(666, 608);
            this.panel1.TabIndex = 1;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.panel2, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.flowLayoutPanel1, 0, 1);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(666, 608);
            this.tableLayoutPanel3.TabIndex = 4;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.button1);
            this.panel2.Controls.Add(this.textBoxSearch);
            this.panel2.Location = new System.Drawing.Point(3, 3);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.panel2.Size = new System.Drawing.Size(195, 29);
            this.panel2.TabIndex = 5;
            // 
            // button1
            // 
            this.button1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.button1.Enabled = false;
            this.button1.FlatAppearance.BorderSize = 0;
            this.button1.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.button1.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Image = global::TechRevitPlugins.Properties.Resources.search;
            this.button1.Location = new System.Drawing.Point(155, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(37, 17);
            this.button1.TabIndex = 5;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxSearch.Location = new System.Drawing.Point(5, 0);
            this.textBoxSearch.MaxLength = 30;
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new System.Drawing.Size(190, 21);
            this.textBoxSearch.TabIndex = 4;
            this.textBoxSearch.TextChanged += new System.EventHandler(this.textBoxSearch_TextChanged);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 35);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(666, 573);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(1, 608);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            // 
            // 我的收藏
            // 
            this.我的收藏.Controls.Add(this.splitContainer2);
            this.我的收藏.Location = new System.Drawing.Point(4, 22);
            this.我的收藏.Name = "我的收藏";
            this.我的收藏.Padding = new System.Windows.Forms.Padding(3);
            this.我的收藏.Size = new System.Drawing.Size(991, 614);
            this.我的收藏.TabIndex = 1;
            this.我的收藏.Text = "我的收藏";
            this.我的收藏.UseVisualStyleBackColor = true;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(3, 3);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.AutoScroll = true;
            this.splitContainer2.Panel1.Controls.Add(this.tableLayoutPanel4);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.panel3);
            this.splitContainer2.Panel2.Controls.Add(this.label4);
            this.splitContainer2.Size = new System.Drawing.Size(985, 608);
            this.splitContainer2.SplitterDistance = 279;
            this.splitContainer2.TabIndex = 1;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 1;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.Controls.Add(this.m_cateTree1, 0, 1);
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel5, 0, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 2;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(279, 608);
            this.tableLayoutPanel4.TabIndex = 4;
            // 
            // m_cateTree1
            // 
            this.m_cateTree1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_cateTree1.Font = new System.Drawing.Font("宋体", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_cateTree1.Location = new System.Drawing.Point(3, 33);
            this.m_cateTree1.Name = "m_cateTree1";
            this.m_cateTree1.Size = new System.Drawing.Size(273, 572);
            this.m_cateTree1.TabIndex = 1;
            this.m_cateTree1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_cateTree1_AfterSelect);
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.ColumnCount = 2;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.m_cmbTenant1, 1, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.Padding = new System.Windows.Forms.Padding(1);
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(273, 24);
            this.tableLayoutPanel5.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Location = new System.Drawing.Point(2, 2);
            this.label3.Margin = new System.Windows.Forms.Padding(1);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 20);
            this.label3.TabIndex = 1;
            this.label3.Text = "租户：";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // m_cmbTenant1
            // 
            this.m_cmbTenant1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_cmbTenant1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbTenant1.FormattingEnabled = true;
            this.m_cmbTenant1.ItemHeight = 12;
            this.m_cmbTenant1.Location = new System.Drawing.Point(52, 2);
            this.m_cmbTenant1.Margin = new System.Windows.Forms.Padding(1);
            this.m_cmbTenant1.Name = "m_cmbTenant1";
            this.m_cmbTenant1.Size = new System.Drawing.Size(219, 20);
            this.m_cmbTenant1.TabIndex = 0;
            this.m_cmbTenant1.SelectedIndexChanged += new System.EventHandler(this.m_cmbTenant1_SelectedIndexChanged);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.tableLayoutPanel6);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(1, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(701, 608);
            this.panel3.TabIndex = 1;
            // 
            // tableLayoutPanel6
            // 
            this.tableLayoutPanel6.ColumnCount = 1;
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel6.Controls.Add(this.panel4, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.flowLayoutPanel2, 0, 1);
            this.tableLayoutPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel6.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 2;
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel6.Size = new System.Drawing.Size(701, 608);
            this.tableLayoutPanel6.TabIndex = 4;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.button2);
            this.panel4.Controls.Add(this.textBoxSearch1);
            this.panel4.Location = new System.Drawing.Point(3, 3);
            this.panel4.Name = "panel4";
            this.panel4.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.panel4.Size = new System.Drawing.Size(195, 29);
            this.panel4.TabIndex = 5;
            // 
            // button2
            // 
            this.button2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.button2.Enabled = false;
            this.button2.FlatAppearance.BorderSize = 0;
            this.button2.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.button2.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.Image = global::TechRevitPlugins.Properties.Resources.search;
            this.button2.Location = new System.Drawing.Point(155, 3);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(37, 17);
            this.button2.TabIndex = 5;
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // textBoxSearch1
            // 
            this.textBoxSearch1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxSearch1.Location = new System.Drawing.Point(5, 0);
            this.textBoxSearch1.MaxLength = 30;
            this.textBoxSearch1.Name = "textBoxSearch1";
            this.textBoxSearch1.Size = new System.Drawing.Size(190, 21);
            this.textBoxSearch1.TabIndex = 4;
            this.textBoxSearch1.TextChanged += new System.EventHandler(this.textBoxSearch1_TextChanged);
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoScroll = true;
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 35);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(701, 573);
            this.flowLayoutPanel2.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label4.Dock = System.Windows.Forms.DockStyle.Left;
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(1, 608);
            this.label4.TabIndex = 0;
            this.label4.Text = "label4";
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(0, 617);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(999, 23);
            this.progressBar.TabIndex = 1;
            // 
            // CloudFamily
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(999, 640);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "CloudFamily";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "构件";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CloudFamily_FormClosed);
            this.Load += new System.EventHandler(this.CloudFamily_Load);
            this.tabControl1.ResumeLayout(false);
            this.所有构件.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.我的收藏.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.tableLayoutPanel6.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Controls created by InitializeComponent. m_cateTree, m_cmbTenant, textBoxSearch and
        /// flowLayoutPanel1 belong to the first tab, and m_cateTree1, m_cmbTenant1, textBoxSearch1
        /// and flowLayoutPanel2 belong to the second.
        /// </summary>
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage 所有构件;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TabPage 我的收藏;
        private System.Windows.Forms.TreeView m_cateTree;
        private System.Windows.Forms.ComboBox m_cmbTenant;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textBoxSearch;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.TreeView m_cateTree1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox m_cmbTenant1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TextBox textBoxSearch1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ProgressBar progressBar;

    }
}
