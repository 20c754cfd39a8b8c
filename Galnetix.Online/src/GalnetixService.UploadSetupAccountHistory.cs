/*
 * Runs the video-upload handshake and the account calls (login, registration, play history) on
 * background workers, each reporting back through paired Begin and Completed events. Every worker
 * builds a ResultState with Success false, sends an HTTP request with the shared user agent, and
 * fills the state from the asynchronous response callback before raising its Completed event. The
 * upload worker chains three GET requests (server name, video info, file ID) through one
 * ManualResetEvent. Each step depends on the value the previous one returned, and at the end the
 * filled result goes to UploadBinary with the same cookies. Negative codes tell the failure points
 * apart. Login stores the parsed cookie values in UserLoginSession, which the upload and history
 * calls later require.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using Galnetix.Online.EventArguments;


namespace Galnetix.Online
{
    /// <summary>
    /// 优酷API服务接口
    /// </summary>
    public partial class GalnetixService
    {
        /// <summary>
        /// 视频上传数据代理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UploadVideoProc(object sender, DoWorkEventArgs e)
        {
            // Runs as a DoWork handler; an argument of any other type ends the work without
            // raising UploadVideoCompleted.
            VideoUploadArgs args = e.Argument as VideoUploadArgs;

            if (args == null)
                return;

            UploadVideoProgressChangedArgs progressArgs = new UploadVideoProgressChangedArgs();

            // One result object travels through every step and is what UploadVideoCompleted
            // receives; it shares the caller's PauseEvent, so a pause set elsewhere blocks this
            // worker.
            VideoUploadResult result = new VideoUploadResult();
            ResultState resultState = new ResultState();
            result.State = resultState;
            result.PauseEvent = args.PauseEvent;
            // Success starts false and nothing in this method sets it, so every early exit reports
            // failure with the code set just before it.
            resultState.Success = false;

            // Code -11: a null or zero-length stream is rejected before login is checked or any
            // request is made.
            if (args.VideoStream == null || args.VideoStream.Length == 0)
            {
                resultState.Code = -11;
                resultState.Description = "参数错误，没有供上传的视频";
                InvokeEventHandler<VideoUploadResult>(UploadVideoCompleted, result);
                return;
            }

            result.VideoStream = args.VideoStream;

            // Code -12: the cookies for every request come from the login session, so without one
            // the upload stops here.
            if (!UserLoginSession.CheckIsUserLogin())
            {
                resultState.Code = -12;
                resultState.Description = "请先登陆，再来上传视频";
                InvokeEventHandler<VideoUploadResult>(UploadVideoCompleted, result);
                return;
            }

            // Blocks for as long as the pause event is reset; once it is set, a non-blocking poll
            // of the exit event ends the worker silently, with no Completed event.
            result.PauseEvent.WaitOne();
            //检查退出信号，若是则不进行下去
            if (SuperUploadServerConnector.ExitApplicationEvent.WaitOne(0))
                return;

            string urlApiBase;
            Uri urlUri;
            CookieContainer cookieContainer;
            HttpWebRequest webRequest;

            // Anything thrown in this block, including failures creating requests or hashing the
            // stream, lands in the outer catch as code -1.
            try
            {
                urlApiBase = Upload_Server;
                urlUri = new Uri(urlApiBase);
                cookieContainer = new CookieContainer();
                // One cookie container, filled once from the login cookies for the upload server's
                // URI, is reused by all three requests.
                cookieContainer.Add(urlUri, UserLoginSession.GetUserLoginCookie());

                // Shared by the three request steps: each callback sets it in its finally block,
                // the worker waits on it, then Reset rearms it before the next request.
                var  syncObj = new ManualResetEvent(false);

                webRequest = null;

                // The MD5 of the whole stream is computed here, before any request is sent, and
                // carried on the result.
                result.FileMD5Value = MD5Core.GetHashString(args.VideoStream);
                var superServerName=string.Empty;

                // Step one, init: the response body names the upload server to use.
                webRequest=(HttpWebRequest)WebRequest.Create(urlApiBase + "init");
                webRequest.UserAgent = UserLoginSession.userAgent;
                webRequest.Method = "GET";
                webRequest.CookieContainer = cookieContainer;
                webRequest.BeginGetResponse(ar =>
                {
                    HttpWebRequest request = ar.AsyncState as HttpWebRequest;
                    HttpWebResponse response = null;

                    try
                    {
                        response = request.EndGetResponse(ar) as HttpWebResponse;
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                            {
                                // Strips surrounding quotes and NUL characters, so a body of "s1"
                                // becomes s1; the callback writes the captured local that the
                                // worker reads after its wait.
                                superServerName = sr.ReadToEnd().Trim(new char[] { '"', '\0' });
                            }
                        }

                        response.Close();
                    }
                    catch (WebException ex)
                    {
                        if (ex.Response != null)
                            ex.Response.Close();
                        // Code -4 for web errors and -3 for other exceptions are set here, but the
                        // empty-name check after the wait replaces both with -5.
                        resultState.Code = -4;
                        resultState.Description = ex.ToString();
                    }
                    catch (Exception ex)
                    {
                        resultState.Code = -3;
                        resultState.Description = ex.ToString();
                    }
                    finally
                    {
                        syncObj.Set();
                    }
                }, webRequest);

                // The 5 percent value is only raised as an event after the server name arrives; on
                // failure no progress is reported at all.
                progressArgs.Percent = 5;
                // Waits up to ten seconds; a response that has not arrived by then leaves
                // superServerName empty, which counts as failure.
                syncObj.WaitOne(10 * 1000);
                // Code -5 covers a timeout, a non-OK status, an empty body and the callback's
                // exceptions alike.
                if (string.IsNullOrEmpty(superServerName))
                {
                    resultState.Code = -5;
                    resultState.Description = "获取超级上传服务器失败";
                    InvokeEventHandler<VideoUploadResult>(UploadVideoCompleted, result);
                    return;
                }

                InvokeEventHandler<UploadVideoProgressChangedArgs>(UploadVideoProgressChanged, progressArgs);
                result.SuperUploadServerName = superServerName;
                // Rearms the event so the next wait blocks until the addInfo callback signals.
                syncObj.Reset();

                string sid = null;
                //添加视频信息字符串
                var builder = new StringBuilder(urlApiBase);
                builder.Append("addInfo?");
                builder.Append("title=");
                builder.Append(HttpUtility.UrlEncode(args.title));
                if (!string.IsNullOrEmpty(args.memo))
                {
                    builder.Append("&memo=");
                    builder.Append(HttpUtility.UrlEncode(args.memo));
                }
                builder.Append("&tags=");
                builder.Append(HttpUtility.UrlEncode(args.tags));
                builder.Append("&catIds=");
                builder.Append(args.catIds);
                builder.Append("&partnerid=YOUR_PARTNER_ID");

                webRequest = (HttpWebRequest)WebRequest.Create(builder.ToString());
                webRequest.UserAgent = UserLoginSession.userAgent;
                webRequest.Method = "GET";
                webRequest.CookieContainer = cookieContainer;
                webRequest.BeginGetResponse(ar =>
                {
                    HttpWebRequest request = ar.AsyncState as HttpWebRequest;
                    HttpWebResponse response = null;

                    try
                    {
                        response = request.EndGetResponse(ar) as HttpWebResponse;
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                            {
                                string str = sr.ReadToEnd();
                                // Only the first match of sidRegx is used; its errorcode group
                                // must parse as an integer, or the exception is caught as code -3.
                                var rs = sidRegx.Matches(str);
                                if (rs.Count > 0)
                                {
                                    int errorCode = int.Parse(rs[0].Groups["errorcode"].Value);
                                    // An error code below 1 means success and yields the sid;
                                    // codes 1 to 4 set code -6 with a matching message.
                                    if (errorCode < 1)
                                    {
                                        sid = rs[0].Groups["sid"].Value;
                                    }
                                    else
                                    {
                                        resultState.Code = -6;
                                        switch (errorCode)
                                        {
                                            case 1: resultState.Description = "标题无效"; break;
                                            case 2: resultState.Description = "标签无效"; break;
                                            case 3: resultState.Description = "过多未完成任务"; break;
                                            case 4: resultState.Description = "简介无效"; break;
                                            // An unknown error code resets Code to 0, so the check
                                            // after the wait replaces it with -7; for example
                                            // errorcode 9 ends as -7 with the submit-failed
                                            // message.
                                            default: resultState.Code = 0; break;
                                        }
                                    }
                                }
                            }
                        }

                        response.Close();
                    }
                    catch (WebException ex)
                    {
                        if (ex.Response != null)
                            ex.Response.Close();
                        resultState.Code = -4;
                        resultState.Description = ex.ToString();
                    }
                    catch (Exception ex)
                    {
                        resultState.Code = -3;
                        resultState.Description = ex.ToString();
                    }
                    finally
                    {
                        syncObj.Set();
                    }
                }, webRequest);

                // Progress 8 is reported right after the request is sent, before its answer is
                // known.
                progressArgs.Percent = 8;
                InvokeEventHandler<UploadVideoProgressChangedArgs>(UploadVideoProgressChanged, progressArgs);

                syncObj.WaitOne(10 * 1000);

                if (string.IsNullOrEmpty(sid))
                {
                    // Only a zero code is replaced with -7, so a -6, -4 or -3 set by the callback
                    // survives into the Completed result.
                    if (resultState.Code == 0)
                    {
                        resultState.Code = -7;
                        resultState.Description = "提交上传信息失败";
                    }
                    InvokeEventHandler<VideoUploadResult>(UploadVideoCompleted, result);
                    return;
                }
                // Stored on the result, which UploadBinary later receives.
                result.Sid = sid;
                syncObj.Reset();

                //获取上传文件ID
                string uploadFileID = null;
                // Step three, genFileID: the body, trimmed like the init body, is the ID for the
                // file.
                webRequest = (HttpWebRequest)WebRequest.Create(urlApiBase + "genFileID");
                webRequest.UserAgent = UserLoginSession.userAgent;
                webRequest.Method = "GET";
                webRequest.CookieContainer = cookieContainer;
                webRequest.BeginGetResponse(ar =>
                    {
                        HttpWebRequest request = ar.AsyncState as HttpWebRequest;
                        HttpWebResponse response = null;

                        try
                        {
                            response = request.EndGetResponse(ar) as HttpWebResponse;
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                                {
                                    uploadFileID = sr.ReadToEnd().Trim(new char[] { '"', '\0' });
                                }
                            }

                            response.Close();
                        }
                        catch (WebException ex)
                        {
                            if (ex.Response != null)
                                ex.Response.Close();
                            resultState.Code = -4;
                            resultState.Description = ex.ToString();
                        }
                        catch (Exception ex)
                        {
                            resultState.Code = -3;
                            resultState.Description = ex.ToString();
                        }
                        finally
                        {
                            syncObj.Set();
                        }
                    }, webRequest);

                // Progress 10 is reported before the file-ID answer arrives.
                progressArgs.Percent = 10;
                InvokeEventHandler<UploadVideoProgressChangedArgs>(UploadVideoProgressChanged, progressArgs);

                syncObj.WaitOne(10 * 1000);

                // Code -8 covers a timeout or any callback failure, overwriting a -4 or -3 set
                // there.
                if (string.IsNullOrEmpty(uploadFileID))
                {
                    resultState.Code = -8;
                    resultState.Description = "获取上传文件ID失败";
                    InvokeEventHandler<VideoUploadResult>(UploadVideoCompleted, result);
                    return;
                }

                result.UploadFileID = uploadFileID;

                // Server name, sid and file ID are all set at this point, and the same cookie
                // container goes on to UploadBinary; this method raises no Completed event on this
                // path.
                UploadBinary(result, cookieContainer);
            }
            catch (Exception ex)
            {
                // Code -1: the result still carries whatever fields the earlier steps filled in.
                resultState.Code = -1;
                resultState.Description = ex.ToString();
                InvokeEventHandler<VideoUploadResult>(UploadVideoCompleted,result);
            }
        }
        /// <summary>
        /// 用户登陆开始异步事件
        /// </summary>
        public event EventHandler<UserLoginArgs> LoginUserBegin;
        /// <summary>
        /// 用户登陆结束异步事件
        /// </summary>
        public event EventHandler<UserLoginResult> LoginUserCompleted;
        /// <summary>
        /// 异步开始用户登陆
        /// </summary>
        /// <param name="arg"></param>
        public void LoginUserAsync(UserLoginArgs arg)
        {
            // LoginUserBegin is raised on the calling thread before the worker starts; the
            // Completed event later comes from the response callback.
            this.InvokeEventHandler<UserLoginArgs>(this.LoginUserBegin, arg);
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(this.LoginUserWorkProc);
            bw.RunWorkerAsync(arg);
        }
        /// <summary>
        /// 用户登陆代理工作器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginUserWorkProc(object sender, DoWorkEventArgs e)
        {
            // A null or mismatched argument ends the work with no LoginUserCompleted, even though
            // LoginUserBegin has already been raised.
            UserLoginArgs args = e.Argument as UserLoginArgs;
            if (args == null)
            {
                return;
            }

            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("uname", HttpUtility.UrlEncode(args.uname));

            // The password is sent as its MD5 hash, while the user name is URL-encoded.
            string md5Password=MD5Core.GetHashString(args.pwd);
            dictionary.Add("pwd", md5Password);
            string url = this.BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/user/login.xml", dictionary);
            UserLoginResult result = new UserLoginResult();
            // Until a login succeeds, k and u hold the entered password and name; success replaces
            // them with the cookie values.
            result.k = args.pwd;
            result.u = args.uname;
            ResultState state = new ResultState();
            result.State = state;
            state.Success = false;
            try
            {
                HttpWebRequest httpwebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpwebRequest.UserAgent = UserLoginSession.userAgent;
                httpwebRequest.Method = "POST";
                // The worker returns once the request is started; the callback alone decides the
                // state and raises LoginUserCompleted, whatever the outcome.
                httpwebRequest.BeginGetResponse(delegate (IAsyncResult ar)
                {
                    HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
                    HttpWebResponse httpWebResponse = null;
                    try
                    {
                        httpWebResponse = (HttpWebResponse)request.EndGetResponse(ar);
                        if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                        {
                            // Success needs all four cookie values (v, the last u, the session id
                            // and k) in the Set-Cookie header; any missing or empty one leaves
                            // Success false with code 0.
                            object setCookie = httpWebResponse.Headers["Set-Cookie"];
                            if (setCookie != null)
                            {
                                string cookieText = setCookie.ToString();
                                int vIndex = cookieText.IndexOf("v=");
                                // LastIndexOf picks the last u= in the header, while the other
                                // names take their first occurrence.
                                int uIndex = cookieText.LastIndexOf("u=");
                                int sessionIdIndex = cookieText.IndexOf("YOUKUSESSID=");
                                int kIndex = cookieText.IndexOf("k=");
                                if (vIndex >= 0)
                                {
                                    int vEnd = cookieText.IndexOf(";", vIndex + 2);
                                    if (uIndex >= 0)
                                    {
                                        int uEnd = cookieText.IndexOf(";", uIndex + 2);
                                        if (sessionIdIndex >= 0)
                                        {
                                            int sessionIdEnd = cookieText.IndexOf(";", sessionIdIndex);
                                            if (kIndex >= 0)
                                            {
                                                int kEnd = cookieText.IndexOf(";", kIndex + 2);
                                                // Each end index is the next semicolon moved back by
                                                // two, which makes the lengths below come out right.
                                                // Worked: in v=abc; the name starts at 0 and the
                                                // semicolon is at 5, so vEnd becomes 3 and
                                                // Substring(2, 3) yields abc. A missing semicolon
                                                // gives -1, then -3, which the greater-than-zero
                                                // checks reject.
                                                vEnd -= 2;
                                                uEnd -= 2;
                                                kEnd -= 2;
                                                sessionIdEnd -= 2;
                                                if (vEnd > 0)
                                                {
                                                    string vValue = cookieText.Substring(vIndex + 2, vEnd - vIndex);
                                                    if (uEnd > 0)
                                                    {
                                                        string uValue = cookieText.Substring(uIndex + 2, uEnd - uIndex);
                                                        if (sessionIdEnd > 0)
                                                        {
                                                            // The session cookie name plus its equals sign is 12
                                                            // characters, so the value starts 12 in and its
                                                            // length is the semicolon index minus the name index
                                                            // minus 12, written here as end minus index minus 10
                                                            // after the shift by two.
                                                            string sessionId = cookieText.Substring(sessionIdIndex + 12, sessionIdEnd - sessionIdIndex - 10);
                                                            if (kEnd > 0)
                                                            {
                                                                string kValue = cookieText.Substring(kIndex + 2, kEnd - kIndex);
                                                                if (!string.IsNullOrEmpty(vValue))
                                                                {
                                                                    result.v = vValue;
                                                                    if (!string.IsNullOrEmpty(uValue))
                                                                    {
                                                                        result.u = uValue;
                                                                        if (!string.IsNullOrEmpty(sessionId))
                                                                        {
                                                                            result.y = sessionId;
                                                                            if (!string.IsNullOrEmpty(kValue))
                                                                            {
                                                                                result.k = kValue;
                                                                                result.State.Success = true;
                                                                                // Logs out of any earlier session before the new u,
                                                                                // k, v and y values are stored in the login session.
                                                                                UserLoginSession.UserLogout();
                                                                                UserLoginSession.RefreshLoginSession(result.u, result.k, result.v, result.y);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        httpWebResponse.Close();
                    }
                    catch (WebException ex)
                    {
                        // A failing response with a non-empty body is reported as code -4, wrong
                        // user name or password; a failure with no body, or with no response at
                        // all, is code -2.
                        if (ex.Response != null && ex.Response.ContentLength > 0L)
                        {
                            state.Code = -4;
                            state.Description = "用户名或密码错误";
                        }
                        else
                        {
                            state.Code = -2;
                            state.Description = ex.ToString();
                        }
                        if (ex.Response != null)
                            ex.Response.Close();
                    }
                    catch (Exception ex)
                    {
                        state.Code = -3;
                        state.Description = ex.ToString();
                    }
                    // Raised from the callback thread on success, on a missing cookie value and on
                    // error alike.
                    this.InvokeEventHandler<UserLoginResult>(this.LoginUserCompleted, result);
                }, httpwebRequest);
            }
            catch (Exception ex)
            {
                // Code -1 when the request cannot be created or started; in this case the
                // Completed event is raised on the worker thread.
                state.Code = -1;
                state.Description = ex.ToString();
                this.InvokeEventHandler<UserLoginResult>(this.LoginUserCompleted, result);
            }
        }
        /// <summary>
        /// 用户注册开始异步事件
        /// </summary>
        public event EventHandler<UserRegArgs> RegisterUserBegin;
        /// <summary>
        /// 用户注册结束异步事件
        /// </summary>
        public event EventHandler<UserRegResult> RegisterUserCompleted;
        /// <summary>
        /// 异步开始用户注册
        /// </summary>
        /// <param name="arg"></param>
        public void RegisterUserAsync(UserRegArgs arg)
        {
            this.InvokeEventHandler<UserRegArgs>(this.RegisterUserBegin, arg);
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(this.RegisterUserWorkProc);
            bw.RunWorkerAsync(arg);
        }
        /// <summary>
        /// 用户注册代理工作器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RegisterUserWorkProc(object sender, DoWorkEventArgs e)
        {
            // As with login, a bad argument returns silently after RegisterUserBegin has been
            // raised.
            UserRegArgs args = e.Argument as UserRegArgs;

            if (args == null)
            {
                return;
            }
            
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("puid", HttpUtility.UrlEncode(args.puid));
            dictionary.Add("email", HttpUtility.UrlEncode(args.email));
            // Unlike login, the password is sent URL-encoded rather than hashed; the MD5 hash only
            // goes into the result's v.
            dictionary.Add("pwd", HttpUtility.UrlEncode(args.pwd));
            string url = this.BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/user/register.xml", dictionary);
            UserRegResult result = new UserRegResult();
            ResultState state = new ResultState();
            result.State = state;
            // u and k both start as the puid.
            result.u = args.puid;
            result.k = args.puid;
            result.v = MD5Core.GetHashString(args.pwd);
            state.Success = false;
            try
            {
                HttpWebRequest httpwebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpwebRequest.UserAgent = UserLoginSession.userAgent;
                httpwebRequest.Method = "POST";
                httpwebRequest.BeginGetResponse(delegate(IAsyncResult ar)
                {
                    HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
                    HttpWebResponse httpWebResponse = null;
                    try
                    {
                        httpWebResponse = (HttpWebResponse)request.EndGetResponse(ar);
                        if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                        {
                            // An OK answer is XML whose root has a status element; success is
                            // compared case-insensitively, and anything else is code -6 with no
                            // description.
                            XDocument resultDoc = XDocument.Load(httpWebResponse.GetResponseStream());
                            string resStatus = resultDoc.Root.Element("status").Value;
                            if (string.Equals("success", resStatus.ToLower()))
                            {
                                state.Success = true;
                            }
                            else
                            {
                                state.Code = -6;
                            }
                        }
                        httpWebResponse.Close();
                    }
                    catch (WebException ex)
                    {
                        HttpWebResponse res = ex.Response as HttpWebResponse;
                        // A 400 response carries an XML code element: 0 means an illegal name or
                        // email, 1 a name already taken, 2 an email already taken, 3 an unknown
                        // error. Each is code -4; any other code leaves -4 with no description,
                        // and unreadable XML becomes -5.
                        if (res != null && res.StatusCode == HttpStatusCode.BadRequest)
                        {
                            try
                            {
                                state.Code = -4;
                                XDocument resultDoc = XDocument.Load(res.GetResponseStream());
                                string errCode = resultDoc.Root.Element("code").Value;
                                switch(errCode)
                                {
                                    case "0": 
                                        state.Description="用户名或email非法";
                                        break;
                                    case "1":
                                        state.Description = "用户名存在";
                                        break;
                                    case "2":
                                        state.Description="email存在";
                                        break;
                                    case "3":
                                        state.Description="未知错误";
                                        break;
                                    default: break;
                                }
                            }
                            catch (Exception eu)
                            {
                                state.Code = -5;
                                state.Description = eu.ToString();
                            }
                        }
                        else
                        {
                            // Any other web failure, including one with no response, is code -2
                            // with the exception text.
                            state.Code = -2;
                            state.Description = ex.ToString();
                        }
                        if (res != null)
                            res.Close();
                    }
                    catch (Exception ex)
                    {
                        state.Code = -3;
                        state.Description = ex.ToString();
                    }
                    finally
                    {
                        if (httpWebResponse != null)
                            httpWebResponse.Close();
                    }

                    // Raised once for every outcome of the request, after the finally block closes
                    // the response.
                    this.InvokeEventHandler<UserRegResult>(this.RegisterUserCompleted, result);
                }, httpwebRequest);
            }
            catch (Exception ex)
            {
                state.Code = -1;
                state.Description = ex.ToString();
                this.InvokeEventHandler<UserRegResult>(this.RegisterUserCompleted, result);
            }
        }
        /// <summary>
        /// 播放历史开始异步事件
        /// </summary>
        public event EventHandler<PlayHistoryArgs> PlayHistoryBegin;
        /// <summary>
        /// 播放历史结束异步事件
        /// </summary>
        public event EventHandler<PlayHistoryArgsResult> PlayHistoryCompleted;
        /// <summary>
        /// 异步开始播放历史
        /// </summary>
        /// <param name="arg"></param>
        public void PlayHistoryAsync(PlayHistoryArgs arg)
        {
            this.InvokeEventHandler<PlayHistoryArgs>(this.PlayHistoryBegin, arg);
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(this.PlayHistoryWorkProc);
            bw.RunWorkerAsync(arg);
        }
        /// <summary>
        /// 播放历史代理工作器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayHistoryWorkProc(object sender, DoWorkEventArgs e)
        {
            PlayHistoryArgs args = e.Argument as PlayHistoryArgs;
            if (args == null)
            {
                return;
            }
            // Without a login session the call does nothing and no Completed event is raised.
            if (!UserLoginSession.CheckIsUserLogin())
            {
                return;
            }
            CookieCollection cookies = UserLoginSession.GetUserLoginCookie();

            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("vid", args.Vid);
            string url = this.BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/user/history/add", dictionary);
   
            PlayHistoryArgsResult result = new PlayHistoryArgsResult();
            ResultState state = new ResultState();
            state.Success = false;
            try
            {
                HttpWebRequest httpwebRequest = (HttpWebRequest)WebRequest.Create(url);
                // The login cookies are bound to the history URL, so the request carries the
                // session.
                httpwebRequest.CookieContainer = new CookieContainer();
                httpwebRequest.CookieContainer.Add(new Uri(url), cookies);
                httpwebRequest.UserAgent = UserLoginSession.userAgent;
                httpwebRequest.Method = "POST";
                httpwebRequest.BeginGetResponse(delegate(IAsyncResult ar)
                {
                    HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
                    HttpWebResponse httpWebResponse = null;
                    try
                    {
                        httpWebResponse = (HttpWebResponse)request.EndGetResponse(ar);
                        httpWebResponse.Close();
                    }
                    catch
                    {
                        // Any error while getting the response returns before
                        // PlayHistoryCompleted, so only successful posts are reported.
                        return;
                    }

                    // The result is sent as created, with no response data read into it.
                    this.InvokeEventHandler<PlayHistoryArgsResult>(this.PlayHistoryCompleted, result);
                }, httpwebRequest);
            }
            catch
            {
            }

        }
        /// <summary>
        /// Starts a background worker that hands arg to wo_VvPush and returns at once, raising no
        /// Begin event.
        /// </summary>
        public void VvPushInterface(PlayHistoryArgs arg)//vv 推送接口
        {
            BackgroundWorker wo = new BackgroundWorker();
            wo.DoWork += new DoWorkEventHandler(this.wo_VvPush);
            wo.RunWorkerAsync(arg);
        }
    }
}
