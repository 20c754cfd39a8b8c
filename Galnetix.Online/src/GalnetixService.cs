/*
 * Exposes remote video queries (hot-video ranking, the signed-in user's play history and
 * favorites) as asynchronous calls. Each call raises a Begin event, runs its work on a new
 * BackgroundWorker and reports back through a Completed event. The ranking and history workers
 * build a parameter dictionary, turn it into a query URL with BuidUrlWithArgs, parse the XML reply
 * into VideoItemResult arrays and record the outcome in a ResultState. Request and parsing
 * failures become negative codes: -1 setup threw, -2 transport or status failure, -3 parse error,
 * -4 no login cookie, -5 unreadable 400 body, -6 other web error. History reads its cookie from
 * UserLoginSession, so it succeeds only after a login.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using Galnetix.Online.EventArguments;
using System.Xml.Linq;
using System.IO;
using System.Security.Cryptography;

namespace Galnetix.Online
{
    public partial class GalnetixService
    {
        private  const string Upload_Server = "http://gupload.galnetix.com/QUpload/~ajax/";

        #region Ranking 视频排行 WebService请求

        /// <summary>
        /// 视频排行榜- -开始调用
        /// </summary>
        public event EventHandler<RankingVideoArgs> GetRankingVideoBegin;

        /// <summary>
        /// 视频排行榜--完成回调
        /// </summary>
        public event EventHandler<VideoItemResultArgs> GetRankingVideoCompleted;

        /// <summary>
        /// The Begin event fires synchronously on the caller's thread before any work starts. Each
        /// call gets its own BackgroundWorker, so overlapping calls do not wait on one another.
        /// </summary>
        public void GetRankingVideoAsync(RankingVideoArgs e)
        {
            this.InvokeEventHandler(GetRankingVideoBegin, e);
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(GetRankingVideo);
            bw.RunWorkerAsync(e);
        }

        private void GetRankingVideo(object sender, DoWorkEventArgs e)
        {
            var arg = e.Argument as RankingVideoArgs;
            if (arg == null)
            {
                return;
            }
            var dictionary = new Dictionary<string, object>();

            // Blank or whitespace-only Fields and Period are left out of the query rather than
            // sent empty. The pg, pz and ob parameters are always sent.
            if (!string.IsNullOrWhiteSpace(arg.Fields))
            {
                dictionary.Add("fields", arg.Fields);
            }
            dictionary.Add("pg", arg.Offset);
            dictionary.Add("pz", arg.PageSize);
            dictionary.Add("format", 4);

            dictionary.Add("ob", arg.OrderBy);

            if (!string.IsNullOrWhiteSpace(arg.Period))
            {
                dictionary.Add("period", arg.Period);
            }

            var url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/videos/hot.xml", dictionary);

            WebClient webClient = new WebClient();
            // The user agent comes from UserLoginSession, the same value the history request sets
            // on its HttpWebRequest.
            webClient.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            // The handler is subscribed before the download starts, so the completion cannot be
            // missed.
            webClient.DownloadStringCompleted += GetRankingVideoHelper;
            try
            {
                // DownloadStringAsync returns at once and the reply arrives in
                // GetRankingVideoHelper. The catch only sees synchronous failures, such as a
                // malformed address rejected by new Uri, and reports them as -1.
                webClient.DownloadStringAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                VideoItemResultArgs eventArgs = new VideoItemResultArgs();
                ResultState state = new ResultState()
                {
                    Code = -1,
                    Success = false,
                    Description = ex.ToString(),
                };
                eventArgs.State = state;
                this.InvokeEventHandler(GetRankingVideoCompleted, eventArgs);
            }
        }

        private void GetRankingVideoHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            // The state is attached before the try, so every branch, including the catch, fills in
            // and sends the same object.
            VideoItemResultArgs eventArgs = new VideoItemResultArgs();
            ResultState state = new ResultState();
            eventArgs.State = state;

            try
            {
                // Result is read only when Error is null, because reading Result after a failed
                // download throws.
                if (e.Error == null)
                {
                    var document = XDocument.Parse(e.Result);
                    var statusVal = document.Root.Element("status").Value;
                    // ToLower makes the comparison ignore case, so "Success" and "SUCCESS" both
                    // count as success.
                    if (string.Equals("success", statusVal.ToLower()))
                    {
                        state.Success = true;

                    }
                    else
                    {
                        // A non-numeric code makes int.Parse throw, and the catch then replaces
                        // this with -3 and the exception text.
                        state.Code = int.Parse(document.Root.Element("code").Value);
                        state.Success = false;
                        state.Description = document.Root.Element("desc").Value;
                    }

                    // Items are parsed whatever the status said. A reply with no results element
                    // gives an empty array. A missing child such as duration makes Value throw
                    // when ToArray runs the query, which ends in -3.
                    var videos = from results in document.Root.Elements("results").Elements("item")
                                 select new VideoItemResult
                                    {
                                        VideoId = results.Element("videoid").Value,
                                        Title = results.Element("title").Value,
                                        Reputation = Convert.ToDouble(results.Element("reputation").Value, CultureInfo.InvariantCulture),
                                        Duration = results.Element("duration").Value,
                                        ThumbnailUrl = results.Element("img").Value,
                                        PlayCount = results.Element("total_pv").Value,
                                    };
                    eventArgs.Results = videos.ToArray();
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
            // Raised once per completed download, after whichever branch set the state.
            this.InvokeEventHandler(GetRankingVideoCompleted, eventArgs);
        }
        #endregion

        #region Play History 播放历史 WebService请求
        /// <summary>
        /// 获得用户最近播放历史--开始调用
        /// </summary>
        public event EventHandler<FavoriteVideoArgs> GetPlayListVideoBegin;

        /// <summary>
        /// 获得用户最近播放历史--完成回调
        /// </summary>
        public event EventHandler<VideoItemResultArgs> GetPlayListVideoCompleted;

        public void GetPlayListVideoAsync(FavoriteVideoArgs e)
        {
            this.InvokeEventHandler(GetPlayListVideoBegin, e);
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(GetPlayListVideo);
            bw.RunWorkerAsync(e);
        }

        private void GetPlayListVideo(object sender, DoWorkEventArgs e)
        {
            var result = new VideoItemResultArgs();
            var state = new ResultState();
            result.State = state;
            // Failure is the default, so every exit that does not reach the success branch reports
            // Success as false.
            state.Success = false;
            var arg = e.Argument as FavoriteVideoArgs;
            var cookie = UserLoginSession.GetUserLoginCookie();
            // With no argument or no login cookie, no request is made and Completed is raised
            // straight from the worker thread with -4.
            if (arg == null || cookie == null)
            {
                state.Code = -4;
                state.Description = "用户尚未登录";
                this.InvokeEventHandler(GetPlayListVideoCompleted, result);
                return;
            }
            var dictionary = new Dictionary<string, object>();

            if (!string.IsNullOrWhiteSpace(arg.Fields))
            {
                dictionary.Add("fields", arg.Fields);
            }
            dictionary.Add("pz", arg.PageSize);
            // The tick count makes every request URL differ from the one before it.
            dictionary.Add("time", DateTime.Now.Ticks);
            var url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/user/history.xml", dictionary);
            //请求数据
            try
            {


                HttpWebRequest httpRequest = WebRequest.Create(url) as HttpWebRequest;
                httpRequest.CookieContainer = new CookieContainer();
                // The cookie is registered for the API host, so it goes out with the request.
                // CookieContainer.Add throws a CookieException when the cookie's domain does not
                // match that host, which the outer catch reports as -1.
                httpRequest.CookieContainer.Add(new Uri("http://api.3g.galnetix.com"), cookie);
                httpRequest.UserAgent = UserLoginSession.userAgent;
                httpRequest.Method = "GET";

                // The request travels as the async state and is recovered inside the callback. The
                // callback runs on a thread chosen by the networking stack, not the worker thread.
                httpRequest.BeginGetResponse(
                  delegate(IAsyncResult ar)
                  {
                      HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
                      HttpWebResponse response = null;
                      try
                      {
                          response = (HttpWebResponse)request.EndGetResponse(ar);
                          // A non-OK status that does not throw skips parsing, leaving Success
                          // false and setting no code here.
                          if (response.StatusCode == HttpStatusCode.OK)
                          {
                              var document = XDocument.Load(response.GetResponseStream());
                              var statusVal = document.Root.Element("status").Value;
                              if (string.Equals("success", statusVal.ToLower()))
                              {

                                  // Unlike the ranking query, this uses Element. A reply without
                                  // results makes Element return null, and calling Elements on it
                                  // throws, which ends in -3. Duration is not read here.
                                  var videos = from results in document.Root.Element("results").Elements("item")
                                               select new VideoItemResult
                                               {
                                                   VideoId = results.Element("videoid").Value,
                                                   Title = results.Element("title").Value,
                                                   Reputation = Convert.ToDouble(results.Element("reputation").Value, CultureInfo.InvariantCulture),
                                                   ThumbnailUrl = results.Element("img").Value,
                                                   PlayCount = results.Element("total_pv").Value,

                                               };
                                  result.Results = videos.ToArray();
                                  // Total is parsed after the items. A missing or non-numeric
                                  // total throws to the general catch, and Results stays set while
                                  // Success stays false.
                                  result.Total = Convert.ToInt32(document.Root.Element("total").Value);
                                  state.Success = true;
                              }
                              else
                              {
                                  // A non-success status gives -2 with no description. The reply's
                                  // code and desc are read only from 400 responses.
                                  state.Code = -2;
                              }
                          }
                          response.Close();
                      }
                      catch (WebException ex)
                      {
                          HttpWebResponse err_webResponse = ex.Response as HttpWebResponse;
                          // Only a 400 response body is parsed for code and desc. Any other web
                          // failure gives -6 with the exception text.
                          if (err_webResponse != null && err_webResponse.StatusCode == HttpStatusCode.BadRequest)
                          {
                              try
                              {
                                  var document = XDocument.Load(err_webResponse.GetResponseStream());
                                  state.Code = int.Parse(document.Root.Element("code").Value);
                                  state.Description = document.Root.Element("desc").Value;
                              }
                              catch (Exception execp)
                              {
                                  // Reached when the 400 body is not the expected XML, or lacks
                                  // code or desc.
                                  state.Code = -5;
                                  state.Description = execp.ToString();
                              }
                          }
                          else
                          {
                              state.Code = -6;
                              state.Description = ex.ToString();
                          }
                          if (err_webResponse != null)
                              err_webResponse.Close();
                      }
                      catch (Exception exception)
                      {
                          state.Code = -3;
                          state.Description = exception.ToString();
                      }
                      finally
                      {
                          // The finally closes the response on every path, including exceptions
                          // thrown after EndGetResponse succeeded.
                          if (response != null)
                              response.Close();
                      }

                      // Raised once per request, after whichever branch set the state.
                      this.InvokeEventHandler(GetPlayListVideoCompleted, result);
                  }, httpRequest);
            }
            catch (Exception ex)
            {
                // Reached when creating or starting the request throws. The callback then never
                // runs, so Completed is raised here instead.
                state.Code = -1;
                state.Description = ex.ToString();
                this.InvokeEventHandler(GetPlayListVideoCompleted, result);
            }

        }
        #endregion

        #region 收藏列表 Favorite 相关 WebService请求
        /// <summary>
        /// 获得用户视频收藏列表--开始调用
        /// </summary>
        public event EventHandler<FavoriteVideoArgs> GetFavoriteVideoBegin;

        /// <summary>
        /// 获得用户视频收藏列表--完成回调
        /// </summary>
        public event EventHandler<VideoItemResultArgs> GetFavoriteVideoCompleted;

        public void GetFavoriteVideoAsync(FavoriteVideoArgs e)
        {
            this.InvokeEventHandler(GetFavoriteVideoBegin, e);
            BackgroundWorker bw = new BackgroundWorker();
            // The favorites request runs in GetFavoriteVideo on the worker thread, started the
            // same way as the other two queries.
            bw.DoWork += new DoWorkEventHandler(GetFavoriteVideo);
            bw.RunWorkerAsync(e);
        }
        #endregion
    }
}
