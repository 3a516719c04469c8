/*
 * Calls the Request helpers directly against the server. Sign-in fills the user fields in Config
 * and throws with the server's message when the password is wrong. HttpRequest sends GET and POST,
 * HttpDownload names files and replaces older ones, and httpUpload posts multipart data carrying
 * the bearer token. Each test opens a Host only for its setup and cleanup.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TechRevitPlugins.Tests
{
    public class RequestTests
    {
        [Fact]
        public void SignInSetsTheUserAndAWrongPasswordIsRefused()
        {
            using (new Host())
            {
                // Clears the user fields so that the assertions see only what this sign-in writes.
                Config.UserToken = Config.UserName = Config.UserID = Config.ID = "";
                Assert.True(Request.HttpLogin(Host.ServiceUrl + "/pop/pc/login", "zhangsan", "123456"));
                Assert.NotEqual("", Config.UserToken);
                Assert.Equal(new[] { "张三", "u1001", "1001" }, new[] { Config.UserName, Config.UserID, Config.ID });

                // A refused sign-in throws instead of returning false, and the exception carries
                // the server's text.
                Exception ex = Assert.Throws<Exception>(() => Request.HttpLogin(Host.ServiceUrl + "/pop/pc/login", "zhangsan", "654321"));
                Assert.Equal("账号密码错误，请重新输入！", ex.Message);
                Assert.True(Request.HttpLogout());
            }
        }

        [Fact]
        public async Task HttpRequestGetsAndPosts()
        {
            using (new Host())
            {
                // Set before the call, since the organisation reply checked below is the one for
                // tenant t1.
                Config.TenantID = "t1";
                dynamic org = await Request.HttpRequest(null, RequestType.Get, Host.ServiceUrl + "/bim5d-tech/api/tech-basis/v4/org/all?product=BIM_TECH_VIEW");
                Assert.Equal("o1", (string)org["data"]["id"]);

                JObject input = new JObject { ["auditStateList"] = new JArray("PASS"), ["catalogId"] = "c2" };
                // The body filters by audit state PASS and catalog c2; Column.rfa is the first
                // record of that page.
                dynamic page = await Request.HttpRequest(input, RequestType.Post, Host.ServiceUrl + "/bim5d-tech/api/tech-manage/v4/viewFileManage/page/list?orgId=o1&currentPage=1&pageSize=10");
                Assert.Equal("Column.rfa", (string)page["data"]["records"][0]["fileName"]);
            }
        }

        [Fact]
        public async Task HttpDownloadNamesTheFileByContentDispositionAndReplacesAnOlderOne()
        {
            using (new Host())
            {
                // A file with the same name is placed in the target folder first, so the test can
                // show that the download replaces it.
                File.WriteAllText(Config.ModuleDirectory + "Column.rfa", "an older download");
                string path = await Request.HttpDownload(Host.ServiceUrl + "/bim5d-tech/api/tech-basis/v4/craft/media/download?orgId=o1&key=CRAFT_NODE_MODEL/m01.rfa&moduleCode=CRAFT_NODE_MODEL", Config.ModuleDirectory);

                Assert.Equal(Config.ModuleDirectory + "Column.rfa", path);
                // The file now holds the served content, not the older text.
                Assert.StartsWith("Placeholder", File.ReadAllText(path));

                // Without Content-Disposition the name is the address's file name, less its query; a
                // download that cannot be moved into place gives no path.
                string url = Host.Serve(request => "door bytes");
                Assert.Equal(Config.ModuleDirectory + "Door.rfa", await Request.HttpDownload(url + "/files/Door.rfa?key=1", Config.ModuleDirectory));
                // The folder missing/ does not exist, so the move fails and the result is the
                // empty string. Either way, the temp folder is left empty.
                Assert.Equal("", await Request.HttpDownload(url + "/files/Door.rfa", Config.ModuleDirectory + "missing/"));
                Assert.Empty(Directory.GetFiles(Config.BIMTempPath));
            }
        }

        [Fact]
        public async Task HttpUploadSendsTheFileAsMultipartAndReturnsTheReply()
        {
            using (new Host())
            {
                string file = Config.ModuleDirectory + "Door.rfa";
                File.WriteAllText(file, "door bytes");
                string request = "";
                string url = Host.Serve(r =>
                {
                    // Captures the Authorization header and the raw body for the asserts below.
                    request = r.Headers["Authorization"] + "\n" + new StreamReader(r.InputStream).ReadToEnd();
                    return "{\"data\":\"ok\"}";
                });

                dynamic result = await Request.httpUpload(url + "/upload/", file);

                Assert.Equal("ok", (string)result["data"]);
                Assert.StartsWith("Bearer " + Config.UserToken, request);
                Assert.Contains("filename=Door.rfa", request);
                // The file's content sits between the part's blank header line and the next
                // boundary.
                Assert.Contains("\r\n\r\ndoor bytes\r\n--", request);
            }
        }
    }
}
