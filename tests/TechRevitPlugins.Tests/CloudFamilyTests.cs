/*
 * Drives the library window against the server and checks what it lists: the tenant box, each
 * lane's category tree, the cards of a category, search filtering, the tenant remembered between
 * openings and the favourites tab. It also covers a server that returns empty data. Part of a tree
 * fills at once and part comes from worker threads. So a test either reads straight after opening
 * or pumps messages until a node or card count is reached.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TechRevitPlugins.Tests
{
    public class CloudFamilyTests
    {
        /// <summary>
        /// Counts nodes at every depth: each node adds one plus its subtree, so a root with one
        /// child that has one child counts 3.
        /// </summary>
        static int Count(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().Sum(n => 1 + Count(n.Nodes));
        }

        /// <summary>
        /// Opens the library and waits for the workers that fill the file lane's category subtree.
        /// </summary>
        static TreeView OpenTree(CloudFamily form)
        {
            TreeView tree = Host.Find<TreeView>(form, "m_cateTree");
            // Nine is the count once the workers finish: 5 roots, plus 建筑 and 结构 under 企业族库, 门窗
            // under 建筑 and 木门 under 门窗. Reading earlier could see a partial tree.
            Host.Pump(() => Count(tree.Nodes) == 9);
            return tree;
        }

        [Fact]
        public void LibraryListsTenantsWithARoleAndBuildsTheCategoryTrees()
        {
            using (Host host = new Host())
            {
                // 0 runs the library command; 1 would run the favourites command.
                CloudFamily form = host.OpenLibrary(0);
                TreeView tree = OpenTree(form);

                // 监理公司 gives the user no role, so it is left out.
                Assert.Equal(new[] { "第一建设公司", "第二建设公司" }, Host.Find<ComboBox>(form, "m_cmbTenant").Items.Cast<object>().Select(i => i.ToString()));
                // Root order is checked as well as membership; the file lane's root comes first.
                Assert.Equal(new[] { "企业族库", "房建", "道路", "桥涵", "施工" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // 结构说明 has another treeType, so the tree skips it.
                Assert.Equal(new[] { "建筑", "结构" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                // 结构 has no children, while 建筑 reaches two levels down to 木门.
                Assert.Empty(Host.Node(tree, "企业族库/结构").Nodes);
                Assert.NotNull(Host.Node(tree, "企业族库/建筑/门窗/木门"));
            }
        }

        [Fact]
        public void LibraryAndFavoritesOpenWhenTheServerGivesNoData()
        {
            // The handler below returns null for every other request, so those go on to the main
            // server. The organisation check is emptied only when the tenant header is t2.
            using (Host host = new Host())
            {
                // No organisation id for 第二建设公司's check, no categories for 企业族库, no page for 道路.
                Config.ServiceUrl = Host.Serve(request =>
                    request.Url.AbsolutePath.EndsWith("/org/all") && request.Headers["x-tenant-id"] == "t2" ? "{\"data\":{}}"
                    : request.Url.AbsolutePath.EndsWith("/categorys") || request.Url.AbsolutePath.EndsWith("/craft/media/list") ? "{\"data\":null}"
                    : null);
                CloudFamily form = host.OpenLibrary(0);
                // Both tenants are still listed, even though the second one's organisation reply
                // is empty.
                Assert.Equal(new[] { "第一建设公司", "第二建设公司" }, Host.Find<ComboBox>(form, "m_cmbTenant").Items.Cast<object>().Select(i => i.ToString()));

                TreeView tree = Host.Find<TreeView>(form, "m_cateTree");
                // Setting SelectedNode raises the tree's selection handling synchronously, so the
                // card panel can be read on the next line; the empty page gives no cards.
                tree.SelectedNode = Host.Node(tree, "道路");
                Assert.Empty(Host.Cards(form, "flowLayoutPanel1"));

                // Moving to the second tab loads favourites; with null categories the favourites
                // tree stays empty and the window keeps working.
                Host.Find<TabControl>(form, "tabControl1").SelectedIndex = 1;
                Assert.Empty(Host.Find<TreeView>(form, "m_cateTree1").Nodes);
            }
        }

        [Fact]
        public void LibraryPreselectsTheLastChosenTenant()
        {
            using (Host host = new Host())
            {
                CloudFamily form = host.OpenLibrary(0);
                // Choosing the second tenant and closing the window is what the next opening must
                // remember. That opening must preselect the second tenant and load its tree, whose
                // first root differs from the first tenant's.
                Host.Find<ComboBox>(form, "m_cmbTenant").SelectedIndex = 1;
                form.Close();

                form = host.OpenLibrary(0);
                Assert.Equal("第二建设公司", Host.Find<ComboBox>(form, "m_cmbTenant").SelectedItem.ToString());
                Assert.Equal("项目族库", Host.Find<TreeView>(form, "m_cateTree").Nodes[0].Text);
            }
        }

        [Fact]
        public void CategoryShowsACardPerFamilyFileAndSearchFiltersThem()
        {
            using (Host host = new Host())
            {
                CloudFamily form = host.OpenLibrary(0);
                TreeView tree = OpenTree(form);
                TreeNode doors = Host.Node(tree, "企业族库/建筑/门窗/木门");
                tree.SelectedNode = doors;
                // The first page comes in at once, less 说明.pdf; the other two pages come from workers.
                Assert.Equal(9, Host.Cards(form, "flowLayoutPanel1").Length);
                // All 25 doors arrive once the worker pages land. The names are sorted before
                // comparing because the pages can arrive in any order.
                Host.Pump(() => Host.Cards(form, "flowLayoutPanel1").Length == 25);
                Assert.Equal(Enumerable.Range(1, 25).Select(i => "WoodDoor" + i.ToString("00") + ".rfa"), Host.Names(form, "flowLayoutPanel1").OrderBy(n => n));
                // Every card, including those added by workers, ends up with a thumbnail image.
                Assert.All(Host.Cards(form, "flowLayoutPanel1"), card => Assert.NotNull(card.GetThumb().BackgroundImage));

                tree.SelectedNode = Host.Node(tree, "企业族库/结构");
                Assert.Equal(new[] { "Column.rfa" }, Host.Names(form, "flowLayoutPanel1"));
                // Coming back to the doors shows all 25 at once, with no pump in between.
                tree.SelectedNode = doors;
                Assert.Equal(25, Host.Cards(form, "flowLayoutPanel1").Length);

                TextBox search = Host.Find<TextBox>(form, "textBoxSearch");
                // Search matches part of the file name: Door2 keeps WoodDoor20 to WoodDoor25, 6 of
                // the 25.
                search.Text = "Door2";
                Assert.Equal(new[] { "WoodDoor20.rfa", "WoodDoor21.rfa", "WoodDoor22.rfa", "WoodDoor23.rfa", "WoodDoor24.rfa", "WoodDoor25.rfa" }, Host.Names(form, "flowLayoutPanel1").OrderBy(n => n));
                // A search of only whitespace counts as no search and restores the full list.
                search.Text = " ";
                Assert.Equal(25, Host.Cards(form, "flowLayoutPanel1").Length);
            }
        }

        [Fact]
        public void FavoritesTreeHoldsOnlyCategoriesWithFavorites()
        {
            using (Host host = new Host())
            {
                // 1 runs the favourites command, which opens the window on the favourites tab.
                CloudFamily form = host.OpenLibrary(1);
                TreeView tree = Host.Find<TreeView>(form, "m_cateTree1");
                Assert.Equal("我的收藏", Host.Find<TabControl>(form, "tabControl1").SelectedTab.Text);
                // Only the branches leading to favourites are kept: 企业族库, 建筑, 门窗 and 木门 make 4
                // nodes.
                Assert.Equal(4, Count(tree.Nodes));

                tree.SelectedNode = Host.Node(tree, "企业族库/建筑/门窗");
                Assert.Equal(new[] { "Window.rfa", "WoodDoor03.rfa" }, Host.Names(form, "flowLayoutPanel2").OrderBy(n => n));
                Host.Find<TextBox>(form, "textBoxSearch1").Text = "Wood";
                // The search text filters the favourites panel in the same way as the library one.
                Assert.Equal(new[] { "WoodDoor03.rfa" }, Host.Names(form, "flowLayoutPanel2"));
                tree.SelectedNode = Host.Node(tree, "企业族库/建筑/门窗/木门");
                // The search text stays applied when the selection changes, so 木门 still shows only
                // the matching file.
                Assert.Equal(new[] { "WoodDoor03.rfa" }, Host.Names(form, "flowLayoutPanel2"));
            }
        }
    }
}
