/*
 * Fetches video lists, home-page posters and comments from the Galnetix wireless API, and reports
 * video plays. Each public Async method raises its Begin event if it has one, then hands its
 * argument to a new BackgroundWorker. The worker builds a query with BuidUrlWithArgs and starts a
 * WebClient download, and a matching Helper parses the XML reply. Every Helper path and every
 * failure to start the download ends by raising the Completed event with a ResultState. Its codes
 * are -1 when the download cannot start, -2 for a transport error, -3 for any exception while
 * parsing, and otherwise the server's own code. The play report is fire-and-forget and raises no
 * event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows;
using System.Xml.Linq;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;

using Galnetix.Online.EventArguments;

using System;

using System.Collections.Generic;

using System.IO;

using System.Security.Cryptography;




namespace Galnetix.Online

{
    public partial class GalnetixService

    {

        /// <summary>
        /// DoWork handler that reports the start of a play for one video. A null or other argument
        /// type ends it silently, and no result or error ever reaches the caller.
        /// </summary>
        private void wo_VvPush(object sender, DoWorkEventArgs e)
        {
            if (!(e.Argument is PlayHistoryArgs))
                return;

            var Para = new Dictionary<string, object>();
            // The UUID in application settings feeds both the session id and the guid parameter,
            // so repeat plays from one device share a guid.
            if (IsolatedStorageSettings.ApplicationSettings.Contains("UUID"))
            {
                // The hash input is the 12-digit local time down to the second, then "000", the
                // UUID and the video id. Two reports of the same video within one second therefore
                // hash to the same session id.
                Para.Add("sessionid", MD5Core.GetHashString(DateTime.Now.ToString("yyMMddHHmmss") + "000" + IsolatedStorageSettings.ApplicationSettings["UUID"].ToString() + (e.Argument as PlayHistoryArgs).Vid));
                Para.Add("guid", IsolatedStorageSettings.ApplicationSettings["UUID"].ToString());
            }
            else
            {
                // With no stored UUID, a fresh Guid stands in, so the id differs on every call. The
                // session id is hashed from the same Guid that is sent as guid.
                string guid = Guid.NewGuid().ToString();
                Para.Add("sessionid", MD5Core.GetHashString(DateTime.Now.ToString("yyMMddHHmmss") + "000" + guid + (e.Argument as PlayHistoryArgs).Vid));
                Para.Add("guid", guid);
            }
            // Besides the two ids, the report carries the video id, the fixed type "begin" and the
            // play type and code from the argument.
            Para.Add("id", (e.Argument as PlayHistoryArgs).Vid);
            Para.Add("type", "begin");
            Para.Add("play_types", (e.Argument as PlayHistoryArgs).PlayType);
            Para.Add("play_codes", (e.Argument as PlayHistoryArgs).PlayCode);
            string yoku_Url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/statis/vv", Para);
            try
            {
                // Both the request setup and the start of the call sit inside a try whose catch is
                // empty, so a malformed URL is dropped without notice.
                HttpWebRequest request = WebRequest.Create(yoku_Url) as HttpWebRequest;
                request.UserAgent = UserLoginSession.userAgent;
                request.Method = "POST";
                // The request itself is passed as the async state so that the callback can end the
                // call on it.
                request.BeginGetResponse((ar) =>
                {
                    HttpWebRequest req = ar.AsyncState as HttpWebRequest;
                    HttpWebResponse rsp = null;
                    try
                    {
                        rsp = req.EndGetResponse(ar) as HttpWebResponse;
                        // The response is closed without being read, and the empty catch drops any
                        // HTTP or network error.
                        rsp.Close();
                    }
                    catch
                    {

                    }
                }, request);
            }
            catch
            {
            }
        }

        #region Get Top

        /// <summary>
        /// Raised on the caller's thread before any work starts, with the same arguments that go to
        /// the worker.
        /// </summary>
        public event EventHandler<TopVideoArgs> GetTopVideoBegin;

        /// <summary>
        /// Raised once per download attempt, either from the catch in GetTopVideos or at the end of
        /// GetTopVideosHelper.
        /// </summary>
        public event EventHandler<VideoItemResultArgs> GetTopVideoCompleted;

        /// <summary>
        /// Returns at once. The results arrive only through GetTopVideoCompleted.
        /// </summary>
        public void GetTopVideosAsync(TopVideoArgs e)
        {
            InvokeEventHandler(GetTopVideoBegin, e);
            var worker = new BackgroundWorker();
            worker.DoWork += GetTopVideos;
            worker.RunWorkerAsync(e);
        }

        /// <summary>
        /// DoWork handler for the top-videos list. A null argument fails the type test and returns
        /// without raising Completed.
        /// </summary>
        private void GetTopVideos(object sender, DoWorkEventArgs e)
        {
            if (!(e.Argument is TopVideoArgs))
                return;

            var param = new Dictionary<string, object>();
            // Offset is sent as pg and PageSize as pz.
            param.Add("pg", (e.Argument as TopVideoArgs).Offset);
            param.Add("pz", (e.Argument as TopVideoArgs).PageSize);
            param.Add("format", 4); //指定 XML 格式
            string yoku_Url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/videos/top.xml", param);
            // Each call gets its own WebClient with the shared user agent, so parallel requests do
            // not share a client.
            var client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            client.DownloadStringCompleted += GetTopVideosHelper;
            try
            {
                client.DownloadStringAsync(new Uri(yoku_Url));
            }
            catch (Exception ex)
            {
                // Only errors thrown while starting the download land here. These include a URL
                // that Uri rejects, and they are reported with code -1.
                var resultArgs = new VideoItemResultArgs();
                var resultdesc = new ResultState()
                {
                    Code = -1,
                    Success = false,
                    Description = ex.ToString()
                };
                resultArgs.State = resultdesc;
                InvokeEventHandler(GetTopVideoCompleted, resultArgs);
            }
        }

        /// <summary>
        /// Builds a single result object whose State is filled in as parsing goes. It raises
        /// GetTopVideoCompleted exactly once, whatever happens.
        /// </summary>
        private void GetTopVideosHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            var resultex = new VideoItemResultArgs();
            var resultdesc = new ResultState();
            resultex.State = resultdesc;
            try
            {
                if (e.Error == null)
                {
                    // A reply that is not well-formed XML, or that lacks a status element, throws
                    // here and is reported as -3.
                    var xdoc = XDocument.Parse(e.Result);
                    string status = xdoc.Root.Element("status").Value;
                    // The status is compared after ToLower, so "Success" and "SUCCESS" both count
                    // as success.
                    if (string.Equals("success", status.ToLower()))
                    {
                        resultdesc.Success = true;
                    }
                    else
                    {
                        // A failed status still falls through to parse results. A reply without a
                        // results element gives an empty list and keeps this code.
                        resultdesc.Code = int.Parse(xdoc.Root.Element("code").Value);
                        resultdesc.Success = false;
                        resultdesc.Description = xdoc.Root.Element("desc").Value;
                    }
                    // The query is deferred and runs only at ToArray below, so errors in the items
                    // are still caught by the surrounding try. Such an error replaces an earlier
                    // Success = true with the -3 state, and no Results are assigned.
                    var Results = from results in xdoc.Root.Elements("results").Elements("item")
                                  select new VideoItemResult
                                      {
                                          // Every field must be present in each item. A missing
                                          // element or an unparsable reputation fails the whole
                                          // list. The reputation is read with a decimal point, whatever the device's culture.
                                          Duration = results.Element("duration").Value,
                                          PlayCount = results.Element("total_pv").Value,
                                          Reputation = double.Parse(results.Element("reputation").Value, CultureInfo.InvariantCulture),
                                          ThumbnailUrl = results.Element("img").Value,
                                          Title = results.Element("title").Value,
                                          VideoId = results.Element("videoid").Value
                                      };
                    resultex.Results = Results.ToArray<VideoItemResult>();
                }
                else
                {
                    // The WebClient reported an error, so e.Result is not read. The error message
                    // becomes the description under code -2.
                    resultdesc.Code = -2;
                    resultdesc.Success = false;
                    resultdesc.Description = e.Error.Message;
                }

            }
            catch (Exception ex)
            {
                // ToString keeps the exception type and stack trace in the description, not just
                // the message.
                resultdesc.Code = -3;
                resultdesc.Success = false;
                resultdesc.Description = ex.ToString();
            }
            InvokeEventHandler(GetTopVideoCompleted, resultex);

        }

        #endregion
        #region Get Posters 主页上的图片海报

        public event EventHandler<PosterArgs> GetPostersBegin;

        public event EventHandler<VideoItemResultArgs<PosterResult>> GetPostersCompleted;

        /// <summary>
        /// Same flow as GetTopVideosAsync, for the main-page poster banner.
        /// </summary>
        public void GetPostersAsync(PosterArgs e)
        {
            InvokeEventHandler(GetPostersBegin, e);
            var worker = new BackgroundWorker();
            worker.DoWork += GetPosters;
            worker.RunWorkerAsync(e);
        }

        /// <summary>
        /// The PosterArgs carry no query values. Only the type test uses them, and the request
        /// sends just format = 4.
        /// </summary>
        private void GetPosters(object sender, DoWorkEventArgs e)
        {
            if (!(e.Argument is PosterArgs))
                return;
            var param = new Dictionary<string, object>();
            param.Add("format", 4); //指定 XML 格式
            string yoku_Url = BuidUrlWithArgs("http://api.3g.galnetix.com/layout/phone2/main.xml", param);
            var client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            client.DownloadStringCompleted += GetPostersHelper;
            try
            {
                client.DownloadStringAsync(new Uri(yoku_Url));
            }
            catch (Exception ex)
            {
                var resultArgs = new VideoItemResultArgs<PosterResult>();
                var resultdesc = new ResultState()
                {
                    Code = -1,
                    Success = false,
                    Description = ex.ToString()
                };
                resultArgs.State = resultdesc;
                InvokeEventHandler(GetPostersCompleted, resultArgs);
            }
        }

        private void GetPostersHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            var resultex = new VideoItemResultArgs<PosterResult>();
            var resultdesc = new ResultState();
            resultex.State = resultdesc;
            try
            {
                if (e.Error == null)
                {
                    var xdoc = XDocument.Parse(e.Result);
                    // Status is handled exactly as in GetTopVideosHelper. A non-success status
                    // keeps its code even when the banner items then parse.
                    string status = xdoc.Root.Element("status").Value;
                    if (string.Equals("success", status.ToLower()))
                    {
                        resultdesc.Success = true;
                    }
                    else
                    {
                        resultdesc.Code = int.Parse(xdoc.Root.Element("code").Value);
                        resultdesc.Success = false;
                        resultdesc.Description = xdoc.Root.Element("desc").Value;
                    }
                    // Only item elements directly under banner elements of the root are read. Each
                    // item needs img, tid, type, vid and title, or the whole list fails with -3.
                    var Results = from results in xdoc.Root.Elements("banner").Elements("item")
                                  select new PosterResult
                                  {
                                      // Unlike the image and ids, the title is HTML-decoded, so an
                                      // entity such as &amp; in a title shows as &.
                                      ImageSource = results.Element("img").Value,
                                      TId = results.Element("tid").Value,
                                      Type = results.Element("type").Value,
                                      VideoId = results.Element("vid").Value,
                                      VideoTitle = System.Net.HttpUtility.HtmlDecode(results.Element("title").Value)
                                  };
                    resultex.Results = Results.ToArray<PosterResult>();

                }
                else
                {
                    resultdesc.Code = -2;
                    resultdesc.Success = false;
                    resultdesc.Description = e.Error.Message;
                }
            }
            catch (Exception ex)
            {
                resultdesc.Code = -3;
                resultdesc.Success = false;
                resultdesc.Description = ex.ToString();
            }
            InvokeEventHandler(GetPostersCompleted, resultex);

        }

        #endregion

        #region Get NewPosters 新主页上的图片海报

        public event EventHandler GetNewPostersBegin;

        public event EventHandler<VideoItemResultArgs<PosterResultItems>> GetNewPostersCompleted;

        /// <summary>
        /// Starts the newer main-page poster fetch. It takes no arguments and raises no Begin event
        /// before the worker runs.
        /// </summary>
        public void GetNewPostersAsync()
        {
            var worker = new BackgroundWorker();
            worker.DoWork += GetNewPosters;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// There is no argument to check, so every run goes straight to building the request.
        /// </summary>
        private void GetNewPosters(object sender, DoWorkEventArgs e)
        {

            var param = new Dictionary<string, object>();
            // The parameter dictionary is empty, so unlike the other requests no format value is
            // added.
            string yoku_Url = BuidUrlWithArgs("http://api.3g.galnetix.com/layout/wp1_3/main.xml", param);
            var client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            client.DownloadStringCompleted += GetNewPostersHelper;
            try
            {
                client.DownloadStringAsync(new Uri(yoku_Url));
            }
            catch (Exception ex)
            {
                var resultArgs = new VideoItemResultArgs<PosterResultItems>();
                var resultdesc = new ResultState()
                {
                    Code = -1,
                    Success = false,
                    Description = ex.ToString()
                };
                resultArgs.State = resultdesc;
                InvokeEventHandler(GetNewPostersCompleted, resultArgs);
            }
        }

        /// <summary>
        /// Same state handling and codes as GetPostersHelper, with GetNewPostersCompleted raised
        /// once at the end.
        /// </summary>
        private void GetNewPostersHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            var resultex = new VideoItemResultArgs<PosterResultItems>();
            var resultdesc = new ResultState();
            resultex.State = resultdesc;
            try
            {
                if (e.Error == null)
                {
                    var xdoc = XDocument.Parse(e.Result);
                    string status = xdoc.Root.Element("status").Value;
                    if (string.Equals("success", status.ToLower()))
                    {
                        resultdesc.Success = true;
                    }
                    else
                    {
                        resultdesc.Code = int.Parse(xdoc.Root.Element("code").Value);
                        resultdesc.Success = false;
                        resultdesc.Description = xdoc.Root.Element("desc").Value;
                    }
                    // Walks root/datalist/item/result/item and flattens the result items of every
                    // datalist entry into one array. For example, two datalist entries with three
                    // and two results give five posters, in document order.
                    var Results = from results in xdoc.Root.Elements("datalist").Elements("item").Elements("result").Elements("item")
                                  select new PosterResultItems
                                  {
                                      // Each item must carry img, tid, type, title and pv. The
                                      // play count pv is kept as the raw string.
                                      ImageSource = results.Element("img").Value,
                                      TId = results.Element("tid").Value,
                                      Type = results.Element("type").Value,
                                      VideoId = results.Element("tid").Value,
                                      VideoTitle = System.Net.HttpUtility.HtmlDecode(results.Element("title").Value),
                                      PlayView = results.Element("pv").Value,
                                  };
                    resultex.Results = Results.ToArray<PosterResultItems>();

                }
                else
                {
                    resultdesc.Code = -2;
                    resultdesc.Success = false;
                    resultdesc.Description = e.Error.Message;
                }
            }
            catch (Exception ex)
            {
                resultdesc.Code = -3;
                resultdesc.Success = false;
                resultdesc.Description = ex.ToString();
            }
            InvokeEventHandler(GetNewPostersCompleted, resultex);

        }

        #endregion

        #region Get Comment 留言数据

        public event EventHandler<CommentArgs> GetCommentsBegin;

        public event EventHandler<VideoItemResultArgs<CommentResult>> GetCommentsCompleted;

        /// <summary>
        /// Raises GetCommentsBegin with the caller's arguments, then fetches one page of comments
        /// for a video on a background worker.
        /// </summary>
        public void GetCommentsAsync(CommentArgs e)
        {
            InvokeEventHandler(GetCommentsBegin, e);
            var worker = new BackgroundWorker();
            worker.DoWork += GetComments;
            worker.RunWorkerAsync(e);
        }

        /// <summary>
        /// DoWork handler. A null argument returns without any Completed event.
        /// </summary>
        private void GetComments(object sender, DoWorkEventArgs e)
        {
            if (!(e.Argument is CommentArgs))
                return;
            // The single cast here is reused for the paging values and for the video id.
            var e_info = e.Argument as CommentArgs;
            var param = new Dictionary<string, object>();
            param.Add("pg", e_info.Offset);
            param.Add("pz", e_info.PageSize);
            param.Add("format", 4); //指定 XML 格式
            // The video id is put into the URL path as it stands, and the page values go into the
            // query.
            string yoku_Url = BuidUrlWithArgs(string.Format(@"http://api.3g.galnetix.com/openapi-wireless/videos/{0}/comments.xml", e_info.VideoId), param);
            var client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            // The reply is handled by GetCommentsHelper, which delivers the result.
            client.DownloadStringCompleted += GetCommentsHelper;
            try
            {
                client.DownloadStringAsync(new Uri(yoku_Url));
            }
            catch (Exception ex)
            {
                // As with the other lists, a failure to start the download is reported at once
                // through GetCommentsCompleted with code -1.
                var resultArgs = new VideoItemResultArgs<CommentResult>();
                var resultdesc = new ResultState()
                {
                    Code = -1,
                    Success = false,
                    Description = ex.ToString()
                };
                resultArgs.State = resultdesc;
                InvokeEventHandler(GetCommentsCompleted, resultArgs);
            }
        }
        #endregion



    }
}
