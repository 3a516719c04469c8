/*
 * Sends authenticated HTTP calls to a JSON web service and moves files to and from it. HttpLogin
 * posts credentials, stores the returned token and user fields in Config, and then builds a shared
 * client. The GET, POST, download and upload methods each build their own client and read the
 * token and tenant ID from Config at call time, so they depend on a login having stored them
 * first. The JSON calls throw on any status other than 200, while the download methods return an
 * empty string on failure.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TechRevitPlugins
{
    public static class Request
    {
        /// <summary>
        /// Shared client that carries the token from the most recent login. initClient creates it
        /// and HttpLogout disposes it and sets it back to null.
        /// </summary>
        static HttpClient httpClient;
        /// <summary>
        /// http请求
        /// </summary>
        /// <param name="data"></param>
        /// <param name="methodtype"></param>
        /// <returns></returns>
        public static async Task<dynamic> HttpRequest(JObject data, RequestType methodtype, string url)
        {
            JObject retVal = null;
            // A request type other than Get or Post matches neither case, so null is returned. Get
            // ignores data, and Post sends it as the body.
            switch (methodtype)
            {
                case RequestType.Get:
                    // HttpGet returns dynamic, so assigning it here converts it to JObject at run
                    // time, and the response body must be a JSON object.
                    retVal = await HttpGet(url);
                    break;
                case RequestType.Post:
                    retVal =  await HttpPost(data ,url) ;
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Get请求方式
        /// </summary>
        /// <param name="url"></param>
        /// <param name="tenantID"></param>
        /// <returns></returns>
        public static async Task<dynamic> HttpGet(string url, string tenantID="")
        {
            // An empty tenantID, which is the default, falls back to Config.TenantID. Any other
            // value overrides it for this call only.
            if (tenantID=="")
            {
                tenantID = Config.TenantID;
            }

            dynamic retVal = null;
            // Each call creates and disposes its own client, so these headers apply to this
            // request only and the token is read fresh from Config.
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Config.UserToken);
                client.DefaultRequestHeaders.Add("x-tenant-id", tenantID);
                client.DefaultRequestHeaders.Add("endpoint", "PC");
                // .Result blocks the calling thread until the response arrives; only the body read
                // below is awaited.
                var response = client.GetAsync(url).Result;
                // Only 200 counts as success, so even 201 or 204 throws. The message joins the
                // status name and reason phrase with no separator, e.g. "NotFoundNot Found".
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // With no target type, DeserializeObject yields a JToken, which dynamic
                    // callers can index by key.
                    retVal = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    throw new Exception(response.StatusCode.ToString() + response.ReasonPhrase);
                }
            }

            return retVal;

        }
        /// <summary>
        /// Post请求方式
        /// </summary>
        /// <param name="input"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static async Task<JObject> HttpPost(JObject input, string url)
        {
            dynamic retVal = null;
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Config.UserToken);
                // Unlike HttpGet, this always uses Config.TenantID and sends no endpoint header.
                client.DefaultRequestHeaders.Add("x-tenant-id", Config.TenantID);
                // The body is the JObject's JSON text sent as UTF-8 application/json. A null input
                // throws here, before any request is sent.
                var content = new StringContent(input.ToString(), Encoding.UTF8, "application/json");
                var response = client.PostAsync(url, content).Result;
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    retVal = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    throw new Exception(response.StatusCode.ToString() + response.ReasonPhrase);
                }
            }
            // The dynamic result is converted to JObject on return, so a response that is not a
            // JSON object throws at this point.
            return retVal;
        }
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="url"></param>
        /// <param name="strUser"></param>
        /// <param name="strPass"></param>
        /// <returns></returns>
        public static bool HttpLogin(string url, string strUser, string strPass)
        {
            // Any shared client from an earlier session is disposed first, so a login that fails
            // leaves no shared client at all.
            HttpLogout();

            JObject data = new JObject();
            data.Add("username", strUser);
            data.Add("password", strPass);
            // machineId is a fixed value that every login sends.
            data.Add("machineId", "1111");
            var content = new StringContent(data.ToString(), Encoding.UTF8, "application/json");


            using (var client = new HttpClient())
            {

                // The login request carries no Authorization or tenant header, because it is the
                // call that obtains the token.
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("endpoint", "PC");

                var response = client.PostAsync(url, content).Result;
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string result = response.Content.ReadAsStringAsync().Result;
                    dynamic retVal = JsonConvert.DeserializeObject(result);
                    // A 200 response can still report failure: a success field set to false throws
                    // the server's errorMsg. A body with no success field passes this check.
                    if (retVal["success"] != null && !retVal["success"].ToObject<bool>())
                    {
                        string strMsg = retVal["errorMsg"].ToString();
                        // A server message that contains the authentication-failure phrase is
                        // replaced with a prompt to re-enter the account and password. Any other
                        // message is thrown unchanged.
                        if (strMsg.Contains("身份认证失败"))
                        {
                            strMsg = "账号密码错误，请重新输入！";
                        }
                        throw new Exception(strMsg);
                    }
                    // These fields are read from the data object one at a time. If a later field
                    // is missing, the call throws after the earlier fields have already been
                    // written to Config.
                    Config.UserToken = retVal["data"]["cloudToken"].ToString();
                    Config.UserName = retVal["data"]["realName"].ToString();
                    Config.UserID = retVal["data"]["userId"].ToString();
                    Config.ID = retVal["data"]["id"].ToString();
                }
                else
                {
                    // For a non-200 status, only the reason phrase is thrown.
                    throw new Exception(response.ReasonPhrase);
                }
            }

            // The shared client is built only after the token is stored, so it carries the new
            // token. The method either returns true or throws.
            initClient();
            return true;
        }
        /// <summary>
        /// 退出登录
        /// </summary>
        /// <returns></returns>
        public static bool HttpLogout()
        {
            // With no client open, nothing happens and true is still returned. Config.UserToken is
            // left as it is, so the per-call methods keep sending it.
            if (httpClient != null)
            {
                httpClient.Dispose();
                httpClient = null;
            }

            return true;
        }
        /// <summary>
        /// GET下载方式
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileDir"></param>
        /// <returns></returns>
        public static async Task<string> HttpDownload(string url, string fileDir)
        {
            // The body is first written to a .temp file with a GUID name and then moved into
            // place. BIMTempPath is joined by plain concatenation, so it needs a trailing
            // separator.
            Directory.CreateDirectory(Config.BIMTempPath);
            string strNewFile = "";
            string tempFile = Config.BIMTempPath + Guid.NewGuid().ToString() + ".temp";
            File.Delete(tempFile);
            string strFileName = "";

            // Append mode creates the file if it is missing. This open sits outside the try, so a
            // failure here reaches the caller instead of returning "".
            FileStream fileStream = new FileStream(tempFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Accept.Add(
                       new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Config.UserToken);
                    httpClient.DefaultRequestHeaders.Add("endpoint", "office");
                    // The timeout is one minute. A timeout throws inside the try, so the method
                    // returns "".
                    httpClient.Timeout = new TimeSpan(0, 1, 0);
                    var response = await httpClient.GetAsync(url);
                    // A non-200 status skips the write and the move and leaves strNewFile as "",
                    // so the method returns "" without throwing.
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        var resultStream = response.Content.ReadAsStreamAsync().Result;

                        if (response.Content.Headers.ContentDisposition != null)
                        {
                            // The header's file name may arrive in quotes. The quotes are stripped
                            // and GetFileName drops any directory part, so "\"dir/a.rvt\"" becomes
                            // "a.rvt".
                            strFileName = response.Content.Headers.ContentDisposition.FileName;
                            strFileName = strFileName.Replace("\"", "");
                            strFileName = Path.GetFileName(strFileName);
                        }
                        else
                        {
                            // The address's path, less any query, names the file.
                            strFileName = Path.GetFileName(new Uri(url).AbsolutePath);
                        }


                        // GetAsync buffers the whole body by default, so the stream knows its
                        // Length and this buffer holds the entire file.
                        byte[] bs = new byte[resultStream.Length];
                        resultStream.Read(bs, 0, bs.Length);
                        await fileStream.WriteAsync(bs, 0, bs.Length);
                        // The temp file is closed here because it must be released before MoveTo
                        // can move it.
                        fileStream.Close();
                        strNewFile = fileDir;
                        // A fileDir without an extension is treated as a folder, and the server's
                        // file name is appended with no separator added. So "C:\\out\\" plus
                        // "a.rvt" gives "C:\\out\\a.rvt", while "C:\\out\\b.rvt" is used unchanged
                        // as the full path.
                        if (String.IsNullOrEmpty(Path.GetExtension(fileDir)))
                        {
                            strNewFile = fileDir + strFileName;
                        }

                        FileInfo TempInfo = new FileInfo(tempFile);

                        // An existing file of that name is replaced, as HttpDownloadFile does.
                        File.Delete(strNewFile);
                        TempInfo.MoveTo(strNewFile);
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure, a failed move into place included, returns "", as a non-OK status
                // does.
                return "";
            }
            finally
            {
                // Closing an already closed stream does nothing, so this does not clash with the
                // close after the write.
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                // A moved temp file is gone already; one left by a failure is removed.
                File.Delete(tempFile);
            }

            // The result is the full destination path, or "" when the status was not 200.
            return strNewFile;
        }
        /// <summary>
        ///下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static async Task<string> HttpDownloadFile(string url,string fileName)
        {
            string strFilePath = "";
            // The file goes into a TechRevit folder under Config.ModuleDirectory, with no temp
            // file or move, and FileMode.Create overwrites any file of the same name.
            string tempPath = Config.ModuleDirectory + "TechRevit/";
            Directory.CreateDirectory(tempPath);
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Accept.Add(
                       new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Config.UserToken);
                    httpClient.DefaultRequestHeaders.Add("x-tenant-id", Config.TenantID);
                    httpClient.Timeout = new TimeSpan(0, 1, 0);
                    // With ConfigureAwait(false), the code after this await may run on a pool
                    // thread rather than the caller's thread.
                    var response = await httpClient.GetAsync(url).ConfigureAwait(false);
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        var resultStream = response.Content.ReadAsStreamAsync().Result;
                        // fileName is joined to the folder as given, so a name that contains a
                        // folder part lands in that subfolder.
                        strFilePath = tempPath+fileName;
                        var fileStream = new FileStream(strFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);

                        byte[] bs = new byte[resultStream.Length];
                        resultStream.Read(bs, 0, bs.Length);
                        await fileStream.WriteAsync(bs, 0, bs.Length).ConfigureAwait(false);
                        fileStream.Close();

                    }
                    else
                    {
                        // This exception is caught below, so callers only ever see "" and never
                        // the status text.
                        throw new Exception((int)response.StatusCode + "," + response.RequestMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a timeout, a bad name or a non-200 status, returns "".
                return "";
            }

            return strFilePath;
        }
        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static async Task<string> HttpDownloadImage(string url)
        {
            // Each image gets a new GUID name ending in .png whatever its actual format, so
            // repeated calls never overwrite each other.
            string strFilePath = "";
            string tempPath = Config.ModuleDirectory + "TechRevit/";
            Directory.CreateDirectory(tempPath);
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Accept.Add(
                       new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Config.UserToken);
                    httpClient.DefaultRequestHeaders.Add("x-tenant-id",Config.TenantID);
                    httpClient.Timeout = new TimeSpan(0, 1, 0);
                    var response = await httpClient.GetAsync(url).ConfigureAwait(false);
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string strFileName = "";
                        var resultStream = response.Content.ReadAsStreamAsync().Result;
                        strFileName =  Guid.NewGuid().ToString() + ".png";
                        strFilePath = tempPath + strFileName;
                        var fileStream = new FileStream(strFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
              
                        byte[] bs = new byte[resultStream.Length];
                        resultStream.Read(bs, 0, bs.Length);
                        await fileStream.WriteAsync(bs, 0, bs.Length).ConfigureAwait(false);
                        // FileStream.Name holds the full path the stream resolved, and it replaces
                        // the concatenated path as the return value.
                        strFilePath = fileStream.Name;
                        fileStream.Close();

                    }
                    else
                    {
                        throw new Exception((int)response.StatusCode + "," + response.RequestMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // As in HttpDownloadFile, any failure returns "" rather than throwing.
                return "";
            }

            return strFilePath;
        }
        /// <summary>
        /// POST上传方式
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static async Task<dynamic> httpUpload(string url, string filePath)
        {
            // The boundary is the current tick count written in hex, e.g. 255 ticks would give
            // "ff". It marks the start and end of the single file part.
            string boundary = DateTime.Now.Ticks.ToString("x");
            Uri myUri = new Uri(url);

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(myUri);
            request.Method = "POST";
            string auth = string.Format("Bearer {0}", Config.UserToken);
            request.Headers.Add("Authorization", auth);
            request.Headers.Add("CLIENTVERSION", "V1");
            // With write buffering off, ContentLength must be set before the request stream opens,
            // and exactly that many bytes must then be written.
            request.AllowWriteStreamBuffering = false;
            request.Timeout = 10000;
            request.ContentType = "multipart/form-data; boundary=" + boundary;

            // The file is opened outside the try, so a missing file throws to the caller instead
            // of being logged.
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(fs);

            string projectID = Config.ProjectID;
            // The part header is encoded in UTF-8, so a non-ASCII file name counts by its UTF-8
            // byte length in the total below.
            string headTemplet = string.Format("--" + boundary
                    + "\r\nContent-Disposition: form-data; name={0};filename={1};projectID={2}\r\nContent-Type:application/octet-stream\r\n\r\n",
                    "file", Path.GetFileName(filePath), projectID);
            byte[] headerBytes = Encoding.UTF8.GetBytes(headTemplet);
            byte[] endBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            // The declared length is file plus header plus trailer. For example, a 1,000-byte file
            // with a 120-byte header and a 23-byte trailer declares 1,143 bytes.
            long length = fs.Length + headerBytes.Length + endBytes.Length;
            request.ContentLength = length;
            string responseToken = "";
            try
            {
                // The file is copied in 409,600-byte chunks. The first chunk is read before the
                // stream opens, and the loop ends when Read returns 0, so an empty file sends only
                // the header and the trailer.
                int bufferLength = 409600;
                byte[] buffer = new byte[bufferLength];
                int size = r.Read(buffer, 0, bufferLength);
                Stream postStream = request.GetRequestStream();
                postStream.Write(headerBytes, 0, headerBytes.Length);
                while (size > 0)
                {
                    postStream.Write(buffer, 0, size);
                    size = r.Read(buffer, 0, bufferLength);
                }
                postStream.Write(endBytes, 0, endBytes.Length);
                postStream.Close();
                //发送请求并获取相应回应数据
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    responseToken = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Failures, including a non-success status that GetResponse raises as a
                // WebException, are only written to the console. responseToken then stays "",
                // which deserialises to null, so null is returned.
                Console.WriteLine("文件传输异常：" + ex.ToString());
            }
            finally
            {
                fs.Close();
                r.Close();
            }

            // A response body that is not a JSON object makes this cast throw.
            JObject retVal = (JObject)JsonConvert.DeserializeObject(responseToken);
            return retVal;
        }
        #region 断点续传下载
        /// <summary>
        /// Sends a plain GET with no authorization and reads Content-Length from a 200 response.
        /// Any other status or any exception gives 0, and a response with no Content-Length header
        /// reports -1.
        /// </summary>
        private static long GetHttpLength(string url)
        {
            long fileSize = 0;
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                if (rsp.StatusCode == HttpStatusCode.OK)
                {
                    fileSize = rsp.ContentLength;
                }
                rsp.Close();
                return fileSize;
            }
            catch
            {
                return fileSize;
            }
        }
        #endregion
        #region private
        /// <summary>
        /// This does nothing while a shared client exists, which is why HttpLogin calls HttpLogout
        /// first so each login builds a fresh client with the new token.
        /// </summary>
        private static void initClient()
        {
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Accept.Add(
                   new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Config.UserToken);
            }
        }
        #endregion

    }

}
