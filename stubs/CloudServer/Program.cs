// Stand-in of the add-in's cloud family-library server: answers the requests that the add-in makes,
// each computed from data.json, the stored files in files/ and the request. Sign-in is a plain
// stand-in: users and passwords sit in data.json.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public static class Program
    {
        static readonly string folder = AppDomain.CurrentDomain.BaseDirectory;
        static readonly JObject data = JObject.Parse(File.ReadAllText(Path.Combine(folder, "data.json")));
        static readonly ConcurrentDictionary<string, JToken> tokens = new ConcurrentDictionary<string, JToken>();

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            Start(port);
            Console.WriteLine("Cloud server stand-in listening on http://localhost:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    try
                    {
                        Handle(context);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        context.Response.StatusCode = 500;
                    }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static JToken Find(string list, string key, string value)
        {
            return data[list].FirstOrDefault(item => (string)item[key] == value);
        }

        static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            NameValueCollection query = request.QueryString;
            string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            JObject body = text == "" ? new JObject() : JObject.Parse(text);
            if (path == "/pop/pc/login")
            {
                JToken found = data["users"].FirstOrDefault(u => (string)u["username"] == (string)body["username"] && (string)u["password"] == (string)body["password"]);
                if (found == null)
                {
                    Reply(context, new JObject { ["success"] = false, ["errorMsg"] = "身份认证失败：账号或密码错误" });
                    return;
                }
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = found;
                Reply(context, new JObject { ["success"] = true, ["data"] = new JObject { ["cloudToken"] = token, ["realName"] = found["realName"], ["userId"] = found["userId"], ["id"] = found["id"] } });
                return;
            }
            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || !tokens.TryGetValue(authorization.Substring(7), out JToken user))
            {
                context.Response.StatusCode = 401;
                return;
            }
            if (path.StartsWith("/files/"))
            {
                SendFile(context, Path.GetFileName(path));
                return;
            }
            string root = request.Url.GetLeftPart(UriPartial.Authority) + "/files/";
            JToken org = Find("orgs", "id", query["orgId"]);
            Match match;
            JToken answer;
            if (path == "/pop/pc/product/tenants/get")
            {
                answer = new JArray(user["tenants"].Select(id => Find("tenants", "id", (string)id)).Select(t => new JObject { ["id"] = t["id"], ["name"] = t["name"] }));
            }
            else if (path == "/bim5d-tech/api/tech-basis/v4/org/all")
            {
                string tenantId = request.Headers["x-tenant-id"];
                JToken tenant = user["tenants"].Any(id => (string)id == tenantId) ? Find("tenants", "id", tenantId) : null;
                JToken found = tenant == null ? null : Find("orgs", "id", (string)tenant["orgId"]);
                answer = found == null ? null : new JObject { ["id"] = found["id"], ["name"] = found["name"] };
            }
            else if (path == "/bim5d-tech/api/tech-basis/v4/user/roles")
            {
                answer = org?["roles"][query["userId"]] ?? new JArray();
            }
            else if (path == "/bim5d-tech/api/tech-manage/v4/page/lane")
            {
                answer = new JArray(org["lanes"].Select(l => new JObject { ["id"] = l["id"], ["name"] = l["name"], ["pageLaneType"] = l["pageLaneType"] }));
            }
            else if ((match = Regex.Match(path, "^/bim5d-tech/api/tech-manage/v4/orgs/([^/]+)/pageLane/catalog/([^/]+)/categorys$")).Success)
            {
                JToken lane = Find("orgs", "id", match.Groups[1].Value)["lanes"].First(l => (string)l["id"] == match.Groups[2].Value);
                answer = new JObject { ["categoryIds"] = lane["categoryIds"] };
            }
            else if ((match = Regex.Match(path, "^/bim5d-tech/api/tech-manage/v4/orgs/([^/]+)/attachmentCategory/catalog/list$")).Success)
            {
                answer = Find("orgs", "id", match.Groups[1].Value)["categories"];
            }
            else if (path == "/bim5d-tech/api/tech-manage/v4/viewFileManage/page/list")
            {
                var files = data["files"].Where(f => (string)f["orgId"] == query["orgId"]
                    && body["auditStateList"].Any(s => (string)s == (string)f["auditState"])
                    && (body["catalogId"] == null || (string)body["catalogId"] == (string)f["catalogId"])
                    && (body["viewPageLaneId"] == null || (string)body["viewPageLaneId"] == (string)f["viewPageLaneId"])
                    && ((bool?)body["hasCollection"] != true || user["favorites"].Any(id => (string)id == (string)f["fileId"])));
                answer = Page(files.Select(f => new JObject { ["fileId"] = f["fileId"], ["fileName"] = f["fileName"], ["thumbUrl"] = root + data["thumbnail"], ["catalogId"] = f["catalogId"], ["viewPageLaneId"] = f["viewPageLaneId"] }), query);
            }
            else if (path == "/bim5d-tech/api/tech-basis/v4/craft/media/list")
            {
                var media = data["media"].Where(m => body["auditStates"].Any(s => (string)s == (string)m["auditState"]) && body["categoryKeys"].Any(k => (string)k == (string)m["categoryKey"]));
                answer = Page(media.Select(m => new JObject { ["fileKey"] = m["fileKey"], ["fileName"] = m["fileName"], ["thumbnail"] = root + data["thumbnail"] }), query);
            }
            else if (path == "/bim5d-tech/api/tech-manage/v4/viewFileManage/file/download/url/get")
            {
                answer = root + Find("files", "fileId", query["fileId"])["file"];
            }
            else if (path == "/bim5d-tech/api/tech-basis/v4/craft/media/download")
            {
                SendFile(context, (string)Find("media", "fileKey", query["key"])["file"]);
                return;
            }
            else
            {
                context.Response.StatusCode = 404;
                return;
            }
            Reply(context, new JObject { ["data"] = answer });
        }

        static JObject Page(System.Collections.Generic.IEnumerable<JObject> records, NameValueCollection query)
        {
            int pageSize = int.Parse(query["pageSize"]);
            int currentPage = int.Parse(query["currentPage"]);
            JObject[] all = records.ToArray();
            return new JObject { ["totalPage"] = (all.Length + pageSize - 1) / pageSize, ["records"] = new JArray(all.Skip((currentPage - 1) * pageSize).Take(pageSize)) };
        }

        static void Reply(HttpListenerContext context, JObject json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json.ToString());
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        static void SendFile(HttpListenerContext context, string name)
        {
            string file = Path.Combine(folder, "files", name);
            if (!File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            byte[] bytes = File.ReadAllBytes(file);
            context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + name + "\"");
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
