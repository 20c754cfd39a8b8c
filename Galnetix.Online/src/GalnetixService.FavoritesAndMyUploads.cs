/*
 * Runs logged-in user operations against the remote open API: listing favorite videos, adding and
 * removing a favorite, and listing the user's uploaded videos. Each public ...Async method raises
 * its Begin event and starts a BackgroundWorker. The worker's DoWork handler builds query
 * parameters from the args, attaches the session cookies from UserLoginSession and starts an
 * asynchronous HttpWebRequest. The response callback parses the XML reply into a ResultState, plus
 * an array of VideoItemResult and a total for the list calls, and raises the matching Completed
 * event. A login cookie must exist before any call, and failures are reported as negative Code
 * values in the state rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Galnetix.Online.EventArguments;
using System.Xml.Linq;
using System.Windows.Threading;
using System;
using System.Net;
using System.Security.Cryptography;
using System.Net.NetworkInformation;

namespace Galnetix.Online
{
    /// <summary>
    /// 优酷服务
    /// </summary>
    public partial class GalnetixService
    {

        #region 收藏视频

        /// <summary>
        /// DoWork handler that fetches one page of the user's favorite videos. It returns as soon
        /// as the request is started. GetFavoriteVideoCompleted is raised later from the response
        /// callback, or at once on an early failure, so the worker finishing does not mean the data
        /// has arrived.
        /// </summary>
        private void GetFavoriteVideo(object sender, DoWorkEventArgs e)
        {
            VideoItemResultArgs result = new VideoItemResultArgs();
            ResultState state = new ResultState();
            result.State = state;
            // Success starts false, so every path that does not reach the parsed-OK branch reports
            // failure; only that branch sets it to true.
            state.Success = false;

            // A null or wrong-typed argument and an absent login cookie take the same
            // not-logged-in path with Code -4, so a caller cannot tell them apart by code.
            FavoriteVideoArgs args = e.Argument as FavoriteVideoArgs;
            CookieCollection cookie = UserLoginSession.GetUserLoginCookie();
            if (args == null || cookie == null)
            {
                state.Code = -4;
                state.Description = "用户尚未登录";
                InvokeEventHandler(GetFavoriteVideoCompleted, result);
                return;
            }

            Dictionary<string, object> requestArgs = new Dictionary<string, object>();
            // Fields is sent only when it has visible characters; null, empty or whitespace-only
            // values leave the parameter out entirely.
            if (!string.IsNullOrWhiteSpace(args.Fields))
            {
                requestArgs.Add("fields", args.Fields);
            }
            // Offset is sent as pg and PageSize as pz, e.g. Offset 2 with PageSize 20 sends pg=2
            // and pz=20; neither is range-checked here, so the server decides what out-of-range
            // values return.
            requestArgs.Add("pg", args.Offset);
            requestArgs.Add("pz", args.PageSize);
            // The current tick count differs on each call, so two requests for the same page still
            // produce different URLs.
            requestArgs.Add("time", DateTime.Now.Ticks);
            string url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/user/favorites.xml", requestArgs);
            // This outer try covers only building and starting the request. Errors inside the
            // callback are handled by the callback's own catches, and anything caught here reports
            // Code -1.
            try
            {
                HttpWebRequest request = HttpWebRequest.Create(url) as HttpWebRequest;
                request.CookieContainer = new CookieContainer();
                // The session cookies are registered for the API host, so the container sends them
                // with this request.
                request.CookieContainer.Add(new Uri("http://api.3g.galnetix.com"), cookie);
                request.UserAgent = UserLoginSession.userAgent;
                request.Method = "GET";
                // The request object is passed as the async state and read back in the callback,
                // which runs on a thread-pool thread when the response or a failure arrives.
                request.BeginGetResponse(ar =>
                {
                    HttpWebRequest req = ar.AsyncState as HttpWebRequest;
                    HttpWebResponse response = null;
                    try
                    {

                        //do our request processing
                        response = req.EndGetResponse(ar) as HttpWebResponse;
                        // A non-200 status that does not throw leaves Success false and assigns no
                        // code in this branch; 400 and other error statuses normally arrive as a
                        // WebException instead.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            XDocument xDoc = XDocument.Load(response.GetResponseStream());

                            string status = xDoc.Root.Element("status").Value;
                            // The status text is lowered first, so success, Success and SUCCESS
                            // all count as success.
                            if (string.Equals("success", status.ToLower()))
                            {
                                // Reputation is parsed with the invariant culture, so text like
                                // 4.5 reads as 4.5 even on a machine whose locale uses a comma as
                                // the decimal separator.
                                var results = xDoc.Root.Element("results")
                                    .Elements("item")
                                    .Select(item => new VideoItemResult
                                    {
                                        //视频编号
                                        VideoId = item.Element("videoid").Value,
                                        //视频标题
                                        Title = item.Element("title").Value,
                                        //图片
                                        ThumbnailUrl = item.Element("img").Value,
                                        //评分
                                        //分值
                                        Reputation = double.Parse(item.Element("reputation").Value, CultureInfo.InvariantCulture),
                                        //总计
                                        PlayCount = item.Element("total_pv").Value
                                    }
                                    );
                                // Select is lazy, so the mapping runs here. A missing child
                                // element (Element returns null) or unparsable number throws at
                                // this point and is caught below as Code -3.
                                result.Results = results.ToArray();
                                // Total is read from the root's total element, separately from
                                // Results. If this parse fails, Results is already filled but
                                // Success stays false and Code becomes -3.
                                result.Total = int.Parse(xDoc.Root.Element("total").Value);
                                state.Success = true;
                            }
                            else
                            {
                                // The server answered 200 but with a non-success status; Code -2
                                // is set without any description.
                                state.Code = -2;
                            }
                        }
                        response.Close();
                    }
                    catch (WebException webEx)
                    {
                        // EndGetResponse throws WebException for error statuses, and the response,
                        // when there is one, hangs off the exception. Only a 400 reply is read as
                        // an XML body with code and desc.
                        HttpWebResponse httpRes = webEx.Response as HttpWebResponse;
                        if (httpRes != null && httpRes.StatusCode == HttpStatusCode.BadRequest)
                        {
                            try
                            {

                                XDocument xDoc = XDocument.Load(httpRes.GetResponseStream());

                                // The server's own code and desc are copied as they are, so Code
                                // here can share a value with this method's local codes such as -2
                                // or -4.
                                state.Code = int.Parse(xDoc.Root.Element("code").Value);
                                state.Description = xDoc.Root.Element("desc").Value;
                            }
                            catch (Exception ex)
                            {
                                // The 400 body was not readable XML, lacked code or desc, or code
                                // was not an integer; -5 with the exception text replaces anything
                                // set above.
                                state.Code = -5;
                                state.Description = ex.ToString();
                            }
                        }
                        else
                        {
                            // Connection failures and error statuses other than 400 all land here
                            // as -6 with the full exception text.
                            state.Code = -6;
                            state.Description = webEx.ToString();
                        }
                        // The error response is closed here because the finally block only closes
                        // the response variable, which is still null when EndGetResponse throws.
                        if (httpRes != null)
                            httpRes.Close();
                    }
                    catch (Exception ex)
                    {
                        // Any other failure in the callback, including XML or number parsing
                        // failures on a 200 reply, reports -3.
                        state.Code = -3;
                        state.Description = ex.ToString();
                    }
                    finally
                    {
                        if (response != null)
                            response.Close();
                    }
                    // Raised once per request after every path through the callback, success or
                    // failure, with the result object created at the top.
                    InvokeEventHandler(GetFavoriteVideoCompleted, result);
                }, request);
            }
            catch (Exception ex)
            {
                // Failure to create or start the request, such as a malformed URL, is reported on
                // the worker thread with Code -1, and no callback follows.
                state.Code = -1;
                state.Description = ex.ToString();
                InvokeEventHandler(GetFavoriteVideoCompleted, result);
                return;
            }
        }

        #endregion

        #region 收藏视频
        /// <summary>
        /// 收藏视频，调用该方法需要先调用登录方法
        /// </summary>
        public event EventHandler<AddOrRemoveVideoArgs> AddFavoriteVideoBegin;
        /// <summary>
        /// Raised with a VideoItemResultArgs&lt;object&gt; that carries only State; the add call
        /// never fills in Results.
        /// </summary>
        public event EventHandler<VideoItemResultArgs<object>> AddFavoriteVideoCompleted;
        /// <summary>
        /// 收藏视频
        /// </summary>
        /// <param name="e"></param>
        public void AddFavoriteVideoAsync(AddOrRemoveVideoArgs e)
        {
            // Begin is raised on the caller's thread before the worker starts, with the same args
            // object later handed to the DoWork handler.
            InvokeEventHandler(AddFavoriteVideoBegin, e);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(AddFavoriteVideo);
            worker.RunWorkerAsync(e);
        }
        /// <summary>
        /// DoWork handler that asks the server to add args.VideoId to the user's favorites. Its
        /// code table differs from the listing calls: -2 for not logged in, -5 for a non-success
        /// status and -7 for other callback errors.
        /// </summary>
        private void AddFavoriteVideo(object sender, DoWorkEventArgs e)
        {
            VideoItemResultArgs<object> result = new VideoItemResultArgs<object>();
            ResultState state = new ResultState();
            result.State = state;
            state.Success = false;

            // A null or wrong-typed argument and a missing cookie both report -2.
            AddOrRemoveVideoArgs args = e.Argument as AddOrRemoveVideoArgs;
            CookieCollection cookie = UserLoginSession.GetUserLoginCookie();
            if (args == null || cookie == null)
            {
                state.Code = -2;
                state.Description = "用户尚未登录";
                InvokeEventHandler(AddFavoriteVideoCompleted, result);
                return;
            }

            Dictionary<string, object> requestArgs = new Dictionary<string, object>();
            // VideoId is passed as it is; an empty or null id is not rejected here and is left to
            // the server.
            requestArgs.Add("vid", args.VideoId);
            string url = BuidUrlWithArgs(" http://api.3g.galnetix.com/openapi-wireless/user/favorites/add.xml", requestArgs);
            try
            {
                HttpWebRequest request = HttpWebRequest.Create(url) as HttpWebRequest;
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri("http://api.3g.galnetix.com"), cookie);
                request.UserAgent = UserLoginSession.userAgent;
                // POST is used without writing a request body, so only the URL and cookies carry
                // data.
                request.Method = "POST";
                request.BeginGetResponse(ar =>
                {
                    HttpWebRequest req = ar.AsyncState as HttpWebRequest;
                    HttpWebResponse response = null;
                    try
                    {

                        //do our request processing
                        response = req.EndGetResponse(ar) as HttpWebResponse;
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            XDocument xDoc = XDocument.Load(response.GetResponseStream());

                            string status = xDoc.Root.Element("status").Value;
                            if (string.Equals("success", status.ToLower()))
                            {
                                state.Success = true;
                            }
                            else
                            {
                                // A 200 reply whose status is not success reports -5, the same
                                // code used below for an unreadable 400 body; only the latter sets
                                // a Description.
                                state.Code = -5;
                            }
                        }
                        response.Close();
                    }
                    catch (WebException webEx)
                    {
                        HttpWebResponse httpRes = webEx.Response as HttpWebResponse;
                        if (httpRes != null && httpRes.StatusCode == HttpStatusCode.BadRequest)
                        {
                            try
                            {
                                XDocument xDoc = XDocument.Load(httpRes.GetResponseStream());

                                // The code is kept as text for the switch and also parsed to an
                                // integer. Text that is not an integer throws before the switch
                                // and becomes -5.
                                string errorCode = xDoc.Root.Element("code").Value;
                                state.Code = int.Parse(errorCode);
                                // Known server codes get a fixed description, e.g. -4 means the
                                // video is already a favorite. Any other code keeps its number
                                // with no description set.
                                switch (errorCode)
                                {
                                    case "-1":
                                        state.Description = "参数错误";
                                        break;
                                    case "-2":
                                        state.Description = "用户尚未登录";
                                        break;
                                    case "-3":
                                        state.Description = "视频不存在";
                                        break;
                                    case "-4":
                                        state.Description = "已收藏";
                                        break;
                                    case "-5":
                                        state.Description = "收藏失败";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                state.Code = -5;
                                state.Description = ex.ToString();
                            }
                        }
                        else
                        {
                            // Connection failures and non-400 error statuses report -6 with the
                            // exception text.
                            state.Code = -6;
                            state.Description = webEx.ToString();
                        }
                        if (httpRes != null)
                            httpRes.Close();
                    }
                    catch (Exception ex)
                    {
                        // -7 marks other errors in the add callback, such as a 200 reply with no
                        // status element.
                        state.Code = -7;
                        state.Description = ex.ToString();
                    }
                    finally
                    {
                        if (response != null)
                            response.Close();
                    }
                    // Raised once per request after every callback path, with Success true only
                    // when the server reported success.
                    InvokeEventHandler(AddFavoriteVideoCompleted, result);
                }, request);
            }
            catch (Exception ex)
            {
                // Failure to create or start the request reports -1 synchronously, and no callback
                // follows.
                state.Code = -1;
                state.Description = ex.ToString();
                InvokeEventHandler(AddFavoriteVideoCompleted, result);
                return;
            }
        }

        #endregion

        #region 取消收藏视频
        /// <summary>
        /// 取消收藏视频，调用该方法需要先调用登录方法
        /// </summary>
        public event EventHandler<AddOrRemoveVideoArgs> RemoveFavoriteVideoBegin;
        /// <summary>
        /// Raised with a VideoItemResultArgs&lt;object&gt; carrying only State.
        /// </summary>
        public event EventHandler<VideoItemResultArgs<object>> RemoveFavoriteVideoCompleted;
        /// <summary>
        /// 取消收藏视频
        /// </summary>
        /// <param name="e"></param>
        public void RemoveFavoriteVideoAsync(AddOrRemoveVideoArgs e)
        {
            // Same start pattern as the add call: Begin on the caller's thread, then the work on a
            // BackgroundWorker.
            InvokeEventHandler(RemoveFavoriteVideoBegin, e);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(RemoveFavoriteVideo);
            worker.RunWorkerAsync(e);
        }
        /// <summary>
        /// DoWork handler that removes args.VideoId from favorites by POST to the del endpoint.
        /// Unlike add, a readable 400 reply always yields Code -4, and the server's code only
        /// chooses the description.
        /// </summary>
        private void RemoveFavoriteVideo(object sender, DoWorkEventArgs e)
        {
            VideoItemResultArgs<object> result = new VideoItemResultArgs<object>();
            ResultState state = new ResultState();
            result.State = state;
            state.Success = false;

            AddOrRemoveVideoArgs args = e.Argument as AddOrRemoveVideoArgs;
            CookieCollection cookie = UserLoginSession.GetUserLoginCookie();
            // A null or wrong-typed argument and a missing cookie both report -2.
            if (args == null || cookie == null)
            {
                state.Code = -2;
                state.Description = "用户尚未登录";
                InvokeEventHandler(RemoveFavoriteVideoCompleted, result);
                return;
            }

            Dictionary<string, object> requestArgs = new Dictionary<string, object>();
            requestArgs.Add("vid", args.VideoId);
            string url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/user/favorites/del.xml", requestArgs);
            try
            {
                HttpWebRequest request = HttpWebRequest.Create(url) as HttpWebRequest;
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri("http://api.3g.galnetix.com"), cookie);
                request.UserAgent = UserLoginSession.userAgent;
                // POST without a request body; the id travels only in the URL built above.
                request.Method = "POST";
                request.BeginGetResponse(ar =>
                {
                    HttpWebRequest req = ar.AsyncState as HttpWebRequest;
                    HttpWebResponse response = null;
                    try
                    {

                        //do our request processing
                        response = req.EndGetResponse(ar) as HttpWebResponse;
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            XDocument xDoc = XDocument.Load(response.GetResponseStream());

                            string status = xDoc.Root.Element("status").Value;
                            if (string.Equals("success", status.ToLower()))
                            {
                                state.Success = true;
                            }
                            else
                            {
                                // A 200 reply with a non-success status reports -3. This path sets
                                // no Description, while the other -3 path below carries exception
                                // text.
                                state.Code = -3;
                            }
                        }
                        response.Close();
                    }
                    catch (WebException webEx)
                    {
                        HttpWebResponse httpRes = webEx.Response as HttpWebResponse;
                        if (httpRes != null && httpRes.StatusCode == HttpStatusCode.BadRequest)
                        {
                            try
                            {
                                // -4 is set before parsing, so a readable 400 body keeps -4
                                // whatever code it holds; if parsing throws, the catch below
                                // overwrites it with -5.
                                state.Code = -4;
                                XDocument xDoc = XDocument.Load(httpRes.GetResponseStream());

                                string errorCode = xDoc.Root.Element("code").Value;
                                // Server codes -1, -2 and -3 map to fixed descriptions; any other
                                // code leaves Description unset while Code stays -4.
                                switch (errorCode)
                                {
                                    case "-1":
                                        state.Description = "参数错误";
                                        break;
                                    case "-2":
                                        state.Description = "用户尚未登录";
                                        break;
                                    case "-3":
                                        state.Description = "删除失败";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The 400 body could not be loaded or had no code element.
                                state.Code = -5;
                                state.Description = ex.ToString();
                            }
                        }
                        else
                        {
                            // Connection failures and error statuses other than 400 report -6 with
                            // the exception text.
                            state.Code = -6;
                            state.Description = webEx.ToString();
                        }
                        if (httpRes != null)
                            httpRes.Close();
                    }
                    catch (Exception ex)
                    {
                        // -3 here shares its value with the non-success status code above; the two
                        // differ only in that this one carries exception text.
                        state.Code = -3;
                        state.Description = ex.ToString();
                    }
                    finally
                    {
                        if (response != null)
                            response.Close();
                    }
                    // Raised once per request after every callback path.
                    InvokeEventHandler(RemoveFavoriteVideoCompleted, result);
                }, request);
            }
            catch (Exception ex)
            {
                state.Code = -1;
                state.Description = ex.ToString();
                InvokeEventHandler(RemoveFavoriteVideoCompleted, result);
                return;
            }
        }

        #endregion

        #region 获取用户已上传的视频
        /// <summary>
        /// 获取用户已经上传的视频，调用该方法需要先调用登录方法
        /// </summary>
        public event EventHandler<UploadVideoArgs> GetUploadVideoBegin;
        /// <summary>
        /// Carries the page of uploaded videos in Results and the server's total in Total when
        /// Success is true.
        /// </summary>
        public event EventHandler<VideoItemResultArgs> GetUploadVideoCompleted;
        /// <summary>
        /// 获取用户已经上传的视频
        /// </summary>
        /// <param name="e"></param>
        public void GetUploadVideoAsync(UploadVideoArgs e)
        {
            // Begin fires on the caller's thread before the background work starts.
            InvokeEventHandler(GetUploadVideoBegin, e);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(GetUploadVideo);
            worker.RunWorkerAsync(e);
        }
        /// <summary>
        /// DoWork handler that fetches one page of the user's uploaded videos. Parameters, parsing
        /// and result codes follow the favorites listing; only the endpoint and the cookie
        /// registration differ.
        /// </summary>
        private void GetUploadVideo(object sender, DoWorkEventArgs e)
        {
            VideoItemResultArgs result = new VideoItemResultArgs();
            ResultState state = new ResultState();
            result.State = state;
            state.Success = false;

            UploadVideoArgs args = e.Argument as UploadVideoArgs;
            CookieCollection cookie = UserLoginSession.GetUserLoginCookie();
            if (args == null || cookie == null)
            {
                // -4 covers both a null or wrong-typed argument and a missing login cookie.
                state.Code = -4;
                state.Description = "用户尚未登录";
                InvokeEventHandler(GetUploadVideoCompleted, result);
                return;
            }

            Dictionary<string, object> requestArgs = new Dictionary<string, object>();
            // Fields is sent only when it has visible characters.
            if (!string.IsNullOrWhiteSpace(args.Fields))
            {
                requestArgs.Add("fields", args.Fields);
            }
            requestArgs.Add("pg", args.Offset);
            requestArgs.Add("pz", args.PageSize);
            // A tick count that differs per call, so repeated requests for the same page use
            // distinct URLs.
            requestArgs.Add("time", DateTime.Now.Ticks);
            string url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/user/uploads.xml", requestArgs);
            try
            {
                HttpWebRequest request = HttpWebRequest.Create(url) as HttpWebRequest;
                request.CookieContainer = new CookieContainer();
                // Cookies are registered for the full request URL here, rather than the bare host
                // used by the other calls.
                request.CookieContainer.Add(new Uri(url), cookie);
                request.UserAgent = UserLoginSession.userAgent;
                request.Method = "GET";
                request.BeginGetResponse(ar =>
                {
                    HttpWebRequest req = ar.AsyncState as HttpWebRequest;
                    HttpWebResponse response = null;
                    try
                    {

                        //do our request processing
                        response = req.EndGetResponse(ar) as HttpWebResponse;
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            XDocument xDoc = XDocument.Load(response.GetResponseStream());

                            string status = xDoc.Root.Element("status").Value;
                            if (string.Equals("success", status.ToLower()))
                            {
                                // Reputation is parsed with the invariant culture, so text like
                                // 4.5 reads the same on any locale.
                                var results = xDoc.Root.Element("results")
                                    .Elements("item")
                                    .Select(item => new VideoItemResult
                                    {
                                        //视频编号
                                        VideoId = item.Element("videoid").Value,
                                        //视频标题
                                        Title = item.Element("title").Value,
                                        //图片
                                        ThumbnailUrl = item.Element("img").Value,
                                        //评分
                                        //分值
                                        Reputation = double.Parse(item.Element("reputation").Value, CultureInfo.InvariantCulture),
                                        //总计
                                        PlayCount = item.Element("total_pv").Value
                                    }
                                    );
                                // The lazy Select runs here, so a missing element or bad number
                                // throws now and ends up as Code -3.
                                result.Results = results.ToArray();
                                // If total is missing or not a number, Results stays filled but
                                // Success stays false.
                                result.Total = int.Parse(xDoc.Root.Element("total").Value);
                                state.Success = true;
                            }
                            else
                            {
                                // Non-success status on a 200 reply reports -2 with no
                                // description.
                                state.Code = -2;
                            }
                        }
                        response.Close();
                    }
                    catch (WebException webEx)
                    {
                        HttpWebResponse httpRes = webEx.Response as HttpWebResponse;
                        if (httpRes != null && httpRes.StatusCode == HttpStatusCode.BadRequest)
                        {
                            try
                            {
                                XDocument xDoc = XDocument.Load(httpRes.GetResponseStream());

                                // A 400 body supplies the server's own code and desc.
                                state.Code = int.Parse(xDoc.Root.Element("code").Value);
                                state.Description = xDoc.Root.Element("desc").Value;
                            }
                            catch (Exception ex)
                            {
                                state.Code = -5;
                                state.Description = ex.ToString();
                            }
                        }
                        else
                        {
                            // Connection failures and non-400 error statuses report -6.
                            state.Code = -6;
                            state.Description = webEx.ToString();
                        }
                        if (httpRes != null)
                            httpRes.Close();
                    }
                    catch (Exception ex)
                    {
                        // Any other callback failure, including parsing errors on a 200 reply,
                        // reports -3.
                        state.Code = -3;
                        state.Description = ex.ToString();
                    }
                    finally
                    {
                        if (response != null)
                            response.Close();
                    }
                    // Raised once per request after every callback path.
                    InvokeEventHandler(GetUploadVideoCompleted, result);
                }, request);
            }
            catch (Exception ex)
            {
                // Failure to create or start the request reports -1 synchronously, and no callback
                // follows.
                state.Code = -1;
                state.Description = ex.ToString();
                InvokeEventHandler(GetUploadVideoCompleted, result);
                return;
            }
        }
        #endregion
    }
}
