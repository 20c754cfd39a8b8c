/*
 * Runs a video web API's calls to rate a video, post a comment, list related videos and request
 * play URLs, and turns the comment-list reply into results. Each public ...Async method raises its
 * Begin event and then runs the request method on a BackgroundWorker. That method builds a URL
 * with BuidUrlWithArgs and starts a WebClient or HttpWebRequest call. The completion handler reads
 * the XML reply's status, and code and desc on failure, into a ResultState and raises the matching
 * Completed event. Local negative codes mark the stage that failed: -1 when the call cannot start,
 * -2 for an errored download or upload, -3 for a parse or other exception, and -4 to -6 when
 * posting comments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Galnetix.Online.EventArguments;
namespace Galnetix.Online
{
    public partial class GalnetixService
    {
        /// <summary>
        /// Completion handler for a comment-list download. A fresh result and state are made on
        /// each call and raised once at the end, whatever path is taken.
        /// </summary>
        private void GetCommentsHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs<CommentResult> result = new VideoItemResultArgs<CommentResult>();
            ResultState state = new ResultState();
            result.State = state;
            try
            {
                if (e.Error == null)
                {
                    // Any missing element makes .Value throw a NullReferenceException, which the
                    // catch below reports as -3 with the exception text.
                    var xDoc = XDocument.Parse(e.Result);
                    string status = xDoc.Root.Element("status").Value;
                    // ToLower makes the match case-insensitive, so "Success" or "SUCCESS" also
                    // count as success.
                    if (string.Equals("success", status.ToLower()))
                        state.Success = true;
                    else
                    {
                        // If code is not an integer, int.Parse throws and the -3 catch replaces
                        // the server's code and desc.
                        state.Code = int.Parse(xDoc.Root.Element("code").Value);
                        state.Success = false;
                        state.Description = xDoc.Root.Element("desc").Value;
                    }

                    // Total is read only when status is success. A failed reply without results
                    // gives an empty list, so the server's code and desc are kept.
                    int commentTotal = state.Success ? int.Parse(xDoc.Root.Element("total").Value) : 0;

                    // The query is deferred and only runs at ToArray below, inside the try. One
                    // item missing any of these elements therefore fails the whole list with -3;
                    // it is not skipped.
                    var comments = from results in xDoc.Root.Elements("results").Elements("item")
                                   select new CommentResult
                                   {
                                       // The same page-wide total is copied into every item, so
                                       // subscribers can read it from any element.
                                       CommentTotal = commentTotal,
                                       CommentId = results.Element("id").Value,
                                       Content = results.Element("content").Value,
                                       Name = results.Element("name").Value,
                                       CommentSource = results.Element("post_source").Value,
                                       Time = results.Element("time").Value,
                                       UserId = results.Element("uid").Value
                                   };

                    result.Results = comments.ToArray();
                }
                else
                {
                    // -2 marks a transport failure reported by WebClient, and the description is
                    // only the error's message.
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

            // Subscribers get Results as null whenever an error or exception stopped the code
            // before the array was assigned.
            InvokeEventHandler(GetCommentsCompleted, result);
        }

        public event EventHandler<EvaluateVideoArgs> EvaluateVideoBegin;

        public event EventHandler<VideoItemResultArgs<object>> EvaluateVideoCompleted;

        public void EvaluateVideoAsync(EvaluateVideoArgs e)
        {
            // Begin is raised on the caller's thread before the worker starts, so subscribers see
            // it before any Completed event.
            InvokeEventHandler(EvaluateVideoBegin, e);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(EvaluateVideo);
            worker.RunWorkerAsync(e);
        }

        private void EvaluateVideo(object sender, DoWorkEventArgs e)
        {
            EvaluateVideoArgs evaluateVideoArgs = e.Argument as EvaluateVideoArgs;
            // A wrong argument type makes the method return quietly, and no EvaluateVideoCompleted
            // is raised.
            if (evaluateVideoArgs == null)
                return;

            Dictionary<string, object> httpArgs = new Dictionary<string, object>();
            // The option's enum name, lower-cased, becomes a path segment: a member named Good
            // gives "good". httpArgs is empty, so only what BuidUrlWithArgs adds by itself goes
            // into the URL.
            string url = BuidUrlWithArgs(string.Format(@"http://api.3g.galnetix.com/openapi-wireless/videos/{0}/evaluation/{1}.xml", evaluateVideoArgs.VideoId, evaluateVideoArgs.EvaluateOption.ToString().ToLower()), httpArgs);

            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            // The handler is attached before the upload starts so that a fast completion is not
            // missed.
            client.UploadStringCompleted += new UploadStringCompletedEventHandler(EvaluateVideoHelper);

            try
            {
                // WebClient.UploadString uses POST by default, so this sends an empty-bodied POST
                // to the evaluation URL.
                client.UploadStringAsync(new Uri(url),string.Empty);
            }
            catch (Exception ex)
            {
                // Only failures that throw while starting the upload, such as a malformed Uri,
                // arrive here. They are reported as -1 through the same Completed event.
                VideoItemResultArgs<object> result = new VideoItemResultArgs<object>();
                ResultState state = new ResultState();
                result.State = state;
                state.Code = -1;
                state.Success = false;
                state.Description = ex.ToString();
                
                InvokeEventHandler(EvaluateVideoCompleted, result);
            }

        }

        /// <summary>
        /// Reads only status, code and desc from the evaluation reply. Results stays null on every
        /// path.
        /// </summary>
        private void EvaluateVideoHelper(object sender, UploadStringCompletedEventArgs e)
        {
            VideoItemResultArgs<object> result = new VideoItemResultArgs<object>();
            ResultState state = new ResultState();
            result.State = state;

            try
            {
                if (e.Error == null)
                {
                    var xDoc = XDocument.Parse(e.Result);
                    string status = xDoc.Root.Element("status").Value;
                    if (string.Equals("success", status.ToLower()))
                        state.Success = true;
                    else
                    {
                        state.Code = int.Parse(xDoc.Root.Element("code").Value);
                        state.Success = false;
                        state.Description = xDoc.Root.Element("desc").Value;
                    }
                }
                else
                {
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

            InvokeEventHandler(EvaluateVideoCompleted, result);
        }

        public event EventHandler<NewCommentArgs> NewCommentBegin;

        public event EventHandler<NewCommentResultArgs> NewCommentCompleted;

        public void NewCommentAsync(NewCommentArgs e)
        {
            InvokeEventHandler(NewCommentBegin, e);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(NewComment);
            worker.RunWorkerAsync(e);
        }

        private void NewComment(object sender, DoWorkEventArgs e)
        {
            // The result is built before validation so that each early exit can still report
            // through NewCommentCompleted. Success stays false unless the server's status is
            // success.
            NewCommentResultArgs result = new NewCommentResultArgs();
            ResultState state = new ResultState();
            result.State = state;
            state.Success = false;

            NewCommentArgs newCommentArgs = e.Argument as NewCommentArgs;
            if (newCommentArgs == null)
            {
                // -4 covers both bad input and a missing login. Only the fixed Description tells
                // the two apart.
                state.Code = -4; //传入参数有误
                state.Description = "传入非法参数";
                InvokeEventHandler(NewCommentCompleted, result);
                return;
            }
            // These request fields are echoed back so subscribers can match the result to the
            // pending comment, for example by CommentTempId.
            result.VideoId = newCommentArgs.VideoId;
            result.Content = newCommentArgs.Content;
            result.CommentTempId = newCommentArgs.CommentTempId;

            var cookies = UserLoginSession.GetUserLoginCookie();
            // A null cookie collection means no login session, so no request is sent.
            if (cookies == null)
            {
                state.Code = -4;
                state.Description = "尚未登录";
                InvokeEventHandler(NewCommentCompleted, result);
                return;
            }

            Dictionary<string, object> httpArgs = new Dictionary<string, object>();
            // The content is URL-encoded and sent only through the URL built by BuidUrlWithArgs,
            // because the POST has no body.
            httpArgs.Add("content", HttpUtility.UrlEncode(newCommentArgs.Content));
            string url = BuidUrlWithArgs(string.Format(@"http://api.3g.galnetix.com/openapi-wireless/videos/{0}/comments/add.xml", newCommentArgs.VideoId), httpArgs);

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // A new container scoped to the request Uri carries the login cookies. Without it
                // the server would not see the logged-in user.
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(url), cookies);
                request.UserAgent = UserLoginSession.userAgent;
                request.Method = "POST";

                // The request object is passed as AsyncState and read back inside the callback.
                // The callback writes into the captured state and result objects.
                request.BeginGetResponse(ar =>
                {
                    HttpWebRequest req = (HttpWebRequest)ar.AsyncState;
                    HttpWebResponse res = null;
                    try
                    {
                        res = (HttpWebResponse)req.EndGetResponse(ar);
                        // EndGetResponse throws WebException for 4xx and 5xx replies. A
                        // non-throwing status other than 200 falls through, leaving Success false
                        // and Code 0.
                        if (res.StatusCode == HttpStatusCode.OK)
                        {
                            var xDoc = XDocument.Load(res.GetResponseStream());
                            string status = xDoc.Root.Element("status").Value;
                            if (string.Equals("success", status.ToLower()))
                                state.Success = true;
                            else
                                state.Code = -2;
                        }
                        res.Close();
                    }
                    catch (WebException webEx)
                    {
                        HttpWebResponse webResponse = webEx.Response as HttpWebResponse;
                        // Only a 400 reply has its body parsed. A null Response, as in a
                        // connection failure, or any other HTTP status becomes -6.
                        if (webResponse != null && webResponse.StatusCode == HttpStatusCode.BadRequest)
                        {
                            try
                            {
                                state.Code = -4;
                                var xDoc = XDocument.Load(webResponse.GetResponseStream());
                                // The server's code and desc replace the preset. If loading or
                                // parsing fails, the catch below sets -5.
                                state.Code = int.Parse(xDoc.Root.Element("code").Value);
                                state.Description = xDoc.Root.Element("desc").Value;
                                // Listed server codes get fixed local descriptions. Any other code
                                // keeps the server's desc, and -999 is rewritten to a generic
                                // message that includes the code.
                                switch (state.Code)
                                {
                                    case -400:
                                        state.Description = "评论重复";
                                        break;
                                    case -401:
                                        state.Description = "内容过长";
                                        break;
                                    case -103:
                                        state.Description = "数据库错误";
                                        break;
                                    case -105:
                                        state.Description = "超出缓存上限";
                                        break;
                                    case -104:
                                        state.Description = "页参数错误";
                                        break;
                                    case -106:
                                        state.Description = "参数错误";
                                        break;
                                    case -999:
                                        state.Description = string.Format("未知错误，代码 {0}", state.Code);
                                        break;
                                }
                            }
                            catch (Exception)
                            {
                                state.Code = -5;
                                state.Description = string.Format("未知错误，代码 {0}", state.Code);
                            }
                        }
                        else
                        {
                            state.Code = -6;
                            state.Description = string.Format("请检查您的网络连接");
                        }

                        if (webResponse != null)
                        {
                            webResponse.Close();
                        }
                    }
                    catch (Exception)
                    {
                        state.Code = -3;
                        state.Description = string.Format("未知错误，代码 {0}", state.Code);
                    }
                    finally
                    {
                        // This closes the response when an exception skipped the Close call above.
                        if (res != null)
                            res.Close();
                    }
                    // This is raised from the response callback, not the worker thread, after
                    // every path through the try.
                    InvokeEventHandler(NewCommentCompleted, result);
                }
                    , request);
            }
            catch (Exception)
            {
                // This catches exceptions thrown while creating or starting the request, such as a
                // malformed URL. In that case the callback never runs, so the event is raised
                // here.
                state.Code = -1;
                state.Description = string.Format("未知错误，代码 {0}", state.Code);
                InvokeEventHandler(NewCommentCompleted, result);
            }


        }
        public event EventHandler<RelatedVideoArgs> GetRelatedVideosBegin;

        public event EventHandler<VideoItemResultArgs> GetRelatedVideosCompleted;

        public void GetRelatedVideosAsync(RelatedVideoArgs e)
        {
            InvokeEventHandler(GetRelatedVideosBegin, e);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(GetRelatedVideos);
            worker.RunWorkerAsync(e);
        }

        private void GetRelatedVideos(object sender, DoWorkEventArgs e)
        {
            RelatedVideoArgs relatedVideoArgs = e.Argument as RelatedVideoArgs;
            // A wrong argument type returns without raising GetRelatedVideosCompleted.
            if (relatedVideoArgs == null)
                return;

            Dictionary<string, object> httpArgs = new Dictionary<string, object>();
            // The pg parameter takes the Offset property; pz is the page size, and format is
            // always sent as 4.
            httpArgs.Add("pg", relatedVideoArgs.Offset);
            httpArgs.Add("pz", relatedVideoArgs.PageSize);
            httpArgs.Add("format", 4);
            string url = BuidUrlWithArgs(string.Format(@"http://api.3g.galnetix.com/openapi-wireless/videos/{0}/related.xml", relatedVideoArgs.VideoId), httpArgs);

            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(GetRelatedVideosHelper);

            try
            {
                client.DownloadStringAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                VideoItemResultArgs result = new VideoItemResultArgs();
                ResultState state = new ResultState();
                result.State = state;
                state.Code = -1;
                state.Success = false;
                state.Description = ex.ToString();

                // This reports a failure to start the download as -1 on the same Completed event
                // used by GetRelatedVideosHelper.
                InvokeEventHandler(GetRelatedVideosCompleted, result);
            }
        }

        private void GetRelatedVideosHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs result = new VideoItemResultArgs();
            ResultState state = new ResultState();
            result.State = state;

            try
            {
                if (e.Error == null)
                {
                    var xDoc = XDocument.Parse(e.Result);
                    string status = xDoc.Root.Element("status").Value;
                    if (string.Equals("success", status.ToLower()))
                        state.Success = true;
                    else
                    {
                        state.Code = int.Parse(xDoc.Root.Element("code").Value);
                        state.Success = false;
                        state.Description = xDoc.Root.Element("desc").Value;
                    }

                    // A failed status reply without a results element still yields an empty array.
                    // Any item missing one of these elements fails the whole list with -3 when
                    // ToArray runs.
                    var query = from results in xDoc.Root.Elements("results").Elements("item")
                                select new VideoItemResult
                                {
                                    Duration = results.Element("duration").Value,
                                    PlayCount = results.Element("total_pv").Value,
                                    Reputation = Double.Parse(results.Element("reputation").Value, CultureInfo.InvariantCulture),
                                    ThumbnailUrl = results.Element("img").Value,
                                    Title = results.Element("title").Value,
                                    VideoId = results.Element("videoid").Value
                                };
                    result.Results = query.ToArray();
                }
                else
                {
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

            InvokeEventHandler(GetRelatedVideosCompleted, result);
        }

        public event EventHandler<VideoPlayUrlArgs> GetVideoPlayUrlsBegin;

        public event EventHandler<VideoItemResultArgs<VideoPlayUrlResult>> GetVideoPlayUrlsCompleted;

        public void GetVideoPlayUrlsAsync(VideoPlayUrlArgs e)
        {
            InvokeEventHandler(GetVideoPlayUrlsBegin, e);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(GetVideoPlayUrls);
            worker.RunWorkerAsync(e);
        }
        
        private void GetVideoPlayUrls(object sender, DoWorkEventArgs e)
        {
            VideoPlayUrlArgs videoPlayUrlArgs = e.Argument as VideoPlayUrlArgs;
            // A wrong argument type returns without raising GetVideoPlayUrlsCompleted.
            if (videoPlayUrlArgs == null)
                return;

            Dictionary<string, object> httpArgs = new Dictionary<string, object>();
             httpArgs.Add("format", 4);
             // The video id is joined in by concatenation and not formatted in, which gives the
             // same path shape as the other calls.
             string url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/videos/" + videoPlayUrlArgs.VideoId + "/playurl.xml", httpArgs);

            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(GetVideoPlayUrlsHelper);

            try
            {
                client.DownloadStringAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                // Only start failures are reported here; the reply itself is handled in
                // GetVideoPlayUrlsHelper.
                VideoItemResultArgs<VideoPlayUrlResult> result = new VideoItemResultArgs<VideoPlayUrlResult>();
                ResultState state = new ResultState();
                result.State = state;
                state.Code = -1;
                state.Success = false;
                state.Description = ex.ToString();

                InvokeEventHandler(GetVideoPlayUrlsCompleted, result);
            }
        }
    }
}
