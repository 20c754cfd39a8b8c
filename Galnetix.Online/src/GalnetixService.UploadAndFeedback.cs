/*
 * Runs three network jobs on background workers and reports each outcome through events: finishing
 * a video upload, deleting an uploaded video and sending feedback. Each public Async method starts
 * a fresh BackgroundWorker whose DoWork handler builds and starts the request, and the matching
 * Completed event carries a ResultState holding Success, a negative Code and a Description. For
 * uploads, SuperUploadServerConnector first streams the file, and a finish request then confirms
 * it with the server. The result objects are created before the asynchronous callbacks run and are
 * filled in by them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Galnetix.Online.EventArguments;

namespace Galnetix.Online
{
    public partial class GalnetixService
    {
        #region  上传

        public event EventHandler<VideoUploadArgs> UploadVideoBegin;

        public event EventHandler<UploadVideoProgressChangedArgs> UploadVideoProgressChanged;

        public event EventHandler<VideoUploadResult> UploadVideoCompleted;

        /// <summary>
        /// Hands arg to a new worker. Unlike the delete and feedback methods, it raises no Begin
        /// event here.
        /// </summary>
        public void UploadVideoAsync(VideoUploadArgs arg)
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(UploadVideoProc);
            bw.RunWorkerAsync(arg);
        }

        public void ResumeUploadVideoAsync(VideoUploadResult arg)
        {
            // A null argument returns silently, so no UploadVideoCompleted event follows.
            if (arg == null)
                return;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(ResumeUploadVideoProc);
            bw.RunWorkerAsync(arg);
        }

        /// <summary>
        /// Sends the binary again for an earlier result, reusing its Sid, file ID, MD5 value and
        /// stream. Failures raised before UploadBinary starts its finish request, such as a
        /// malformed Upload_Server or a null login cookie rejected by CookieContainer.Add, are
        /// reported as Code -1.
        /// </summary>
        void ResumeUploadVideoProc(object sender, DoWorkEventArgs e)
        {
            VideoUploadResult preResult = (e.Argument as VideoUploadResult);
            if (preResult == null)
                return;
            try
            {
                Uri serverUri = new Uri(Upload_Server);
                CookieContainer uploadCookie = new CookieContainer();
                // The cookie is scoped to the upload server URI so that the finish request in
                // UploadBinary carries the login session.
                uploadCookie.Add(serverUri, UserLoginSession.GetUserLoginCookie());

                UploadBinary(preResult, uploadCookie);
            }
            catch (Exception ex)
            {
                preResult.State.Code = -1;
                preResult.State.Description = ex.ToString();
                InvokeEventHandler(UploadVideoCompleted, preResult);
            }
        }

        /// <summary>
        /// Works in two stages: it streams the file, then asks the server to verify it. The shared
        /// result is mutated in place, and UploadVideoCompleted is raised either on stream failure
        /// or from the finish-request callback.
        /// </summary>
        void UploadBinary(VideoUploadResult result, CookieContainer uploadCookie)
        {
            string uploadServerName = null;
            bool isSuccess;
            // The connector is disposed once streaming ends, before the finish request is built.
            using (var baiduFileStream = new SuperUploadServerConnector())
            {
                UploadVideoProgressChangedArgs upArgs = new UploadVideoProgressChangedArgs();

                // Returns the host that received the data, which is later sent as hostname. The
                // callback maps the connector's 0–100 progress into a 10–90 band. For example, 50
                // gives 10 + 80*50/100 = 50. The single upArgs instance is reused for every
                // report, so a handler that keeps it will see later values.
                uploadServerName = baiduFileStream.UploadStream(result, result.SuperUploadServerName, 80,
                                               result.VideoStream, result.UploadFileID,  
                                               out isSuccess,
                                               (upPer) =>
                                                   {
                                                       upArgs.Percent = 10 + 80 * upPer / 100;
                                                       InvokeEventHandler(UploadVideoProgressChanged, upArgs);
                                                   });
            }
            // If streaming failed, the result gets Code -9 and no finish request is sent.
            if (!isSuccess)
            {
                result.State.Code = -9;
                result.State.Description = "上传文件失败";
                InvokeEventHandler(UploadVideoCompleted, result);
                return;
            }
            // The query text is appended directly to Upload_Server and its values are appended as
            // they are. fileorgname and extension are fixed, and filesize is the stream length.
            var builderFinish = new StringBuilder(Upload_Server);
            builderFinish.Append("finish?");
            builderFinish.Append("sid=");
            builderFinish.Append(result.Sid);
            builderFinish.Append("&md5=");
            builderFinish.Append(result.FileMD5Value);
            builderFinish.Append("&fileid=");
            builderFinish.Append(result.UploadFileID);
            builderFinish.Append("&fileorgname=testing");
            builderFinish.Append("&extension=mp4&hostname=");
            builderFinish.Append(uploadServerName);
            builderFinish.Append("&partnerid=YOUR_PARTNER_ID&filesize=");
            builderFinish.Append(result.VideoStream.Length);

            // POST with no body; the cookie container from the upload step carries the session.
            var webRequestFinish = (HttpWebRequest)WebRequest.Create(new Uri(builderFinish.ToString(), UriKind.Absolute));
            webRequestFinish.UserAgent = UserLoginSession.userAgent;
            webRequestFinish.Method = "POST";

            webRequestFinish.CookieContainer = uploadCookie;

            // Runs when the server answers. A body starting with "false" gives Code -10. Any other
            // body is stored whole, trimmed, as VideoPKResult and marks success. A non-OK status
            // that does not throw leaves State as it was.
            webRequestFinish.BeginGetResponse((ar) =>
            {
                var finishRequest = (HttpWebRequest)ar.AsyncState;

                HttpWebResponse rsp = null;
                try
                {
                    rsp = (HttpWebResponse)finishRequest.EndGetResponse(ar);
                    if (rsp.StatusCode == HttpStatusCode.OK)
                    {
                        using (var readStream = new System.IO.StreamReader(rsp.GetResponseStream()))
                        {
                            var finishResult = readStream.ReadToEnd().Trim();

                            if (finishResult.StartsWith("false"))
                            {
                                result.State.Code = -10;
                                result.State.Description = "文件校验失败";
                            }
                            else
                            {
                                result.VideoPKResult = finishResult;
                                result.State.Success = true;
                            }
                        }
                    }
                    rsp.Close();
                }
                catch (WebException ex)
                {
                    // The error response is closed before recording Code -4. Any other exception
                    // becomes Code -3.
                    if (ex.Response != null)
                        ex.Response.Close();
                    result.State.Code = -4;
                    result.State.Description = ex.ToString();
                }
                catch (Exception ex)
                {
                    result.State.Code = -3;
                    result.State.Description = ex.ToString();
                }
                // Reached on every path of the callback, so Completed is raised exactly once per
                // finish request.
                InvokeEventHandler(UploadVideoCompleted, result);
            }, webRequestFinish);

            // Reported as soon as the request is started, not when it finishes, so a fast response
            // can deliver Completed before this 98 percent update.
            UploadVideoProgressChangedArgs args = new UploadVideoProgressChangedArgs();
            args.Percent = 98;
            InvokeEventHandler(UploadVideoProgressChanged, args);
        }

        #endregion

        #region 修改

        public event EventHandler<AddOrRemoveVideoArgs> DeleteUploadVideoBegin;

        public event EventHandler<VideoItemResultArgs<object>> DeleteUploadVideoCompleted;

        /// <summary>
        /// The Begin event is raised on the calling thread before any background work starts.
        /// </summary>
        public void DeleteUploadVideoAsync(AddOrRemoveVideoArgs e)
        {
            InvokeEventHandler(DeleteUploadVideoBegin, e);
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(DeleteUploadVideo);
            bw.RunWorkerAsync(e);
        }

        void DeleteUploadVideo(object sender, DoWorkEventArgs e)
        {
            // Result and state are created up front so that both the synchronous catch and the
            // response callback fill and raise the same object.
            VideoItemResultArgs<object> result = new VideoItemResultArgs<object>();
            ResultState state = new ResultState();
            result.State = state;
            state.Success = false;

            var addArgs = e.Argument as AddOrRemoveVideoArgs;
            var cookie = UserLoginSession.GetUserLoginCookie();
            // A missing argument or a missing login cookie both give Code -10 and end the call
            // before any request is made.
            if (addArgs == null || cookie == null)
            {
                state.Code = -10;
                state.Description = "用户尚未登录";
                InvokeEventHandler(DeleteUploadVideoCompleted, result);
                return;
            }
            var builder = new Dictionary<string, object>();
            builder.Add("vid", addArgs.VideoId);
            // Uses the current local tick count, so every request URL differs.
            builder.Add("time", DateTime.Now.Ticks);

            string url = BuidUrlWithArgs("http://api.mobile-video.example/openapi-wireless/user/uploads/del.xml", builder);
            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.CookieContainer = new CookieContainer();
                // The login cookie is scoped to the API host so that it accompanies the delete
                // request.
                webRequest.CookieContainer.Add(new Uri("http://api.mobile-video.example"), cookie);
                webRequest.UserAgent = UserLoginSession.userAgent;
                webRequest.Method = "POST";

                webRequest.BeginGetResponse((ar) =>
                {
                    var webPostRequest = (HttpWebRequest)ar.AsyncState;

                    HttpWebResponse response = null;
                    try
                    {
                        response = (HttpWebResponse)webPostRequest.EndGetResponse(ar);
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            // The status element of the XML root is compared with "success"
                            // ignoring case; any other value gives Code -3. A missing element
                            // throws and is caught below as -3 with the exception text.
                            var doc = XDocument.Load(response.GetResponseStream());
                            var xElementResult = doc.Root.Element("status").Value;
                            if (string.Equals("success", xElementResult.ToLower()))
                            {
                                state.Success = true;
                            }
                            else
                            {
                                state.Code = -3;
                            }
                        }
                        response.Close();
                    }
                    catch (WebException ex)
                    {
                        var exresp = (HttpWebResponse)ex.Response;
                        // A 400 response carries an XML error code. Its Code is -4, and known
                        // codes map to descriptions. An unlisted code leaves Description unset,
                        // and an unreadable body gives Code -5.
                        if (exresp != null && exresp.StatusCode == HttpStatusCode.BadRequest)
                        {
                            try
                            {
                                state.Code = -4;
                                var doc = XDocument.Load(exresp.GetResponseStream());
                                var xElementResult = doc.Root.Element("code").Value;
                                switch (xElementResult)
                                {
                                    case "0":
                                        state.Description = "其他错误";
                                        break;
                                    case "-1":
                                        state.Description = "删除失败";
                                        break;
                                    case "-2":
                                        state.Description = "无权限删除";
                                        break;
                                    case "-3":
                                        state.Description = "该视频在PK擂台中";
                                        break;
                                    case "-4":
                                        state.Description = "该视频被youku网编辑推荐至首页或频道页,不允许删除";
                                        break;
                                }
                            }
                            catch (Exception err)
                            {
                                state.Code = -5;
                                state.Description = err.ToString();
                            }
                        }
                        else
                        {
                            // Web errors without a 400 response, such as timeouts or other
                            // statuses, become Code -6.
                            state.Code = -6;
                            state.Description = ex.ToString();
                        }
                        if (exresp != null)
                            exresp.Close();
                    }
                    catch (Exception ex)
                    {
                        state.Code = -3;
                        state.Description = ex.ToString();
                    }
                    finally
                    {
                        if (response != null)
                            response.Close();
                        // The finally block raises Completed exactly once for each response,
                        // whether or not it succeeded.
                        InvokeEventHandler(DeleteUploadVideoCompleted, result);
                    }
                }, webRequest);
            }
            catch (Exception ex)
            {
                // Covers failures that happen before the callback is registered, such as request
                // creation or adding the cookie.
                state.Code = -1;
                state.Description = ex.ToString();
                InvokeEventHandler(DeleteUploadVideoCompleted, result);
            }
        }

        #endregion

        #region 意见反馈

        public event EventHandler<FeedbackArgs> SendFeedbackBegin;

        public event EventHandler<VideoItemResultArgs<object>> SendFeedbackCompleted;

        /// <summary>
        /// As with delete, the Begin event fires on the caller's thread before the worker starts.
        /// </summary>
        public void SendFeedbackAsync(FeedbackArgs e)
        {
            InvokeEventHandler(SendFeedbackBegin, e);
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(SendFeedback);
            bw.RunWorkerAsync(e);
        }

        void SendFeedback(object sender, DoWorkEventArgs e)
        {
            FeedbackArgs arg = e.Argument as FeedbackArgs;
            // A null argument returns without raising SendFeedbackCompleted.
            if (arg == null)
            {
                return;
            }
            var builder = new Dictionary<string, object>();
            // Only the free-text description is HTML-encoded, then URL-encoded. Items and guid are
            // passed as given.
            builder.Add("feedback_other", HttpUtility.UrlEncode(HttpUtility.HtmlEncode(arg.Description)));
            builder.Add("feedback_items", arg.FeedbackItems);
            builder.Add("guid", arg.Guid);

            string url = this.BuidUrlWithArgs("http://api.mobile-video.example/openapi-wireless/feedback.xml", builder);
            // All data travels in the query string; UploadStringAsync posts an empty body, and
            // SendFeedbackHelper handles the reply.
            var webPostRequest = new WebClient();
            webPostRequest.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            webPostRequest.UploadStringCompleted += new UploadStringCompletedEventHandler(SendFeedbackHelper);
            try
            {
                // Only exceptions thrown while starting the upload are caught here, as Code -1.
                // Later errors reach SendFeedbackHelper through e.Error.
                webPostRequest.UploadStringAsync(new Uri(url), string.Empty);
            }
            catch (Exception ex)
            {
                VideoItemResultArgs<object> result = new VideoItemResultArgs<object>();
                ResultState state = new ResultState();
                result.State = state;
                state.Code = -1;
                state.Success = false;
                state.Description = ex.ToString();
                InvokeEventHandler(SendFeedbackCompleted, result);
            }
        }

        /// <summary>
        /// Turns the WebClient completion into a ResultState and raises SendFeedbackCompleted from
        /// finally, so the event fires exactly once. e.Result is read only when Error is null,
        /// because reading it after a failure throws.
        /// </summary>
        void SendFeedbackHelper(object sender, UploadStringCompletedEventArgs e)
        {
            VideoItemResultArgs<object> result = new VideoItemResultArgs<object>();
            ResultState state = new ResultState();
            result.State = state;
            try
            {
                if (e.Error == null)
                {
                    // On success only Success is set, and Code keeps its default.
                    var doc = XDocument.Parse(e.Result);
                    var xElementResult = doc.Root.Element("status").Value;
                    if (string.Equals("success", xElementResult.ToLower()))
                    {
                        state.Success = true;
                    }
                    else
                    {
                        // Takes the server's own code and description. For example, a code element
                        // of "-5" gives Code -5. A non-numeric or missing element throws and is
                        // reported as Code -3.
                        state.Code = int.Parse(doc.Root.Element("code").Value);
                        state.Success = false;
                        state.Description = doc.Root.Element("desc").Value;
                    }
                }
                else
                {
                    // Transport errors keep only the exception message, not the full exception
                    // text.
                    state.Code = -2;
                    state.Success = false;
                    state.Description = e.Error.Message;
                }
            }
            catch (Exception ex)
            {
                state.Code = -3;
                state.Success = false;
                state.Description = ex.ToString();
            }
            finally
            {
                InvokeEventHandler(SendFeedbackCompleted, result);
            }
        }

        #endregion
    }
}
