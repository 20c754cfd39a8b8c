/*
 * Fetches video play URLs, video details, show details and the channel list from an XML web API,
 * and reports each outcome through a pair of public events. Each public Async method raises its
 * Begin event through InvokeEventHandler. A BackgroundWorker then runs a private method that
 * builds the request URL and starts a WebClient download. The DownloadStringCompleted helper
 * parses the reply with LINQ to XML into result objects and raises the matching Completed event.
 * Each result carries a ResultState where Code -1 marks a download that failed to start, -2 a
 * transport error and -3 an exception during parsing. For play URLs, the first URL is requested
 * again without following redirects, so a 302 target can replace it before Completed is raised.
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
        /// Handles the play-URL reply. Completed is raised from one of two places: from the
        /// redirect probe's callback when at least one item was parsed, or at the end of this
        /// method otherwise.
        /// </summary>
        private void GetVideoPlayUrlsHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs<VideoPlayUrlResult> result = new VideoItemResultArgs<VideoPlayUrlResult>();
            ResultState resultState = new ResultState();
            // The same object is reachable as resultState and as result.State, so the callback
            // below can change it through either reference and the handler sees the change.
            result.State = resultState;

            // Set just before the redirect probe is built; from then on, raising Completed is left
            // to that probe's callback and not to the end of this method.
            bool isGetVideoUrl = false;
            try
            {
                if (e.Error == null)
                {
                    // Element names in XML cannot start with a digit, so the "3gphd" tag would
                    // make XDocument.Parse throw. Only its start and end tags are renamed, so
                    // values such as URLs keep their text. The query below depends on the new
                    // "format3gphd" name.
                    string newXml = e.Result.Replace("<3gphd", "<format3gphd").Replace("</3gphd", "</format3gphd");
                    XDocument xmlDoc = XDocument.Parse(newXml);

                    // A missing status element throws here and ends in the catch below with code
                    // -3.
                    string status = xmlDoc.Root.Element("status").Value;
                    // The comparison ignores case, so "Success" or "SUCCESS" also count as
                    // success.
                    if (string.Equals("success", status.ToLower()))
                    {
                        resultState.Success = true;
                        // "200" marks success in PlayCode; it is overwritten with "-999" at the
                        // end if no item was parsed.
                        resultState.PlayCode = "200";
                    }
                    else
                    {
                        // On failure the server's code is kept twice, parsed as an int in Code and
                        // as text in PlayCode; a non-numeric code makes int.Parse throw, and the
                        // result ends as -3.
                        resultState.Code = int.Parse(xmlDoc.Root.Element("code").Value);
                        resultState.PlayCode = xmlDoc.Root.Element("code").Value;
                        resultState.Success = false;
                        resultState.Description = xmlDoc.Root.Element("desc").Value;
                    }

                    // If there is no "results" or "format3gphd" element, the list is empty, so a
                    // failure reply keeps the server's code and description.
                    var querys = from resultSet in
                                     xmlDoc.Root.Elements("results").Elements("format3gphd").Elements("item")
                                 select new VideoPlayUrlResult()
                                 {
                                     // Seconds and Size parse with the current culture. An item
                                     // missing seconds, url or size throws during ToArray, so the
                                     // whole reply becomes a -3 failure and no partial list is
                                     // assigned.
                                     Seconds = int.Parse(resultSet.Element("seconds").Value),
                                     VideoUrl = resultSet.Element("url").Value,
                                     Size = int.Parse(resultSet.Element("size").Value)
                                 };

                    // ToArray runs the deferred query right here, so parse errors surface inside
                    // this try.
                    result.Results = querys.ToArray();

                    // Only the first item's URL is probed; with three items, the second and third
                    // keep the URLs from the XML.
                    if (result.Results.Count() > 0)
                    {
                        isGetVideoUrl = true;
                        HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(result.Results[0].VideoUrl);
                        request.UserAgent = UserLoginSession.userAgent;
                        // Redirects are not followed, so the 302 response itself, with its
                        // Location header, comes back to the callback instead of the target's
                        // content.
                        request.AllowAutoRedirect = false;
                        // The request is passed as the async state so the callback can recover it
                        // from ar.AsyncState and call EndGetResponse on it.
                        request.BeginGetResponse((ar) =>
                        {
                            HttpWebRequest req = (HttpWebRequest)ar.AsyncState;
                            HttpWebResponse resp = null;

                            try
                            {
                                // Get the HTTPWebResponse
                                resp = (HttpWebResponse)req.EndGetResponse(ar);
                                // Only a 302 updates the URL; any other status that returns
                                // normally, including other redirect codes such as 301, leaves it
                                // as the API returned it.
                                if (resp.StatusCode == HttpStatusCode.Redirect)  // 302
                                {

                                    // Get the Redirect Url
                                    string redirectedUrl = resp.Headers["Location"];

                                    // Assign result
                                    if (redirectedUrl != null)
                                    {
                                        // A 302 without a Location header keeps the original URL.
                                        result.Results[0].VideoUrl = redirectedUrl;
                                    }
                                }

                                // Close the response
                                resp.Close();
                            }
                            catch (WebException webEx)
                            {
                                // Close the response
                                if (webEx.Response != null)
                                {
                                    // HttpWebRequest throws WebException for error statuses such
                                    // as 404; closing the attached response releases its
                                    // connection before the failure is recorded.
                                    webEx.Response.Close();
                                }
                                // A probe failure marks the whole result failed even though
                                // Results already holds the parsed items, and it replaces the
                                // "200" or server code set earlier.
                                result.State.Code = -2;
                                resultState.PlayCode = "-999";
                                resultState.Success = false;
                                result.State.Description = webEx.ToString();
                            }
                            catch (Exception ex)
                            {
                                result.State.Code = -3;
                                resultState.PlayCode = "-999";
                                resultState.Success = false;
                                result.State.Description = ex.ToString();
                            }

                            // Reached after the success path and after both catch blocks, so a
                            // probe that runs to its callback produces one Completed event.
                            InvokeEventHandler(GetVideoPlayUrlsCompleted, result);
                        }, request);

                    }
                }
                else
                {
                    // Transport errors keep only the short message, unlike the -3 path, which
                    // stores the full exception text.
                    resultState.Code = -2;
                    resultState.PlayCode = "-999";
                    resultState.Success = false;
                    resultState.Description = e.Error.Message;
                }
            }
            catch (Exception ex)
            {
                resultState.Code = -3;
                resultState.PlayCode = "-999";
                resultState.Success = false;
                resultState.Description = ex.ToString();
            }

            // Runs when no probe was started: a transport error, a parse failure, or a reply with
            // no items. PlayCode is forced to "-999", so even a "success" status with zero items
            // reports "-999".
            if (isGetVideoUrl == false)
            {
                resultState.PlayCode = "-999";
                InvokeEventHandler(GetVideoPlayUrlsCompleted, result);
            }
        }

        #region Events

        #region GetVideoDetailsAsync

        /// <summary>
        /// 通知GetVideoDetailsAsync开始的回调函数
        /// </summary>
        public event EventHandler<VideoDetailArgs> GetVideoDetailsBegin;
        /// <summary>
        /// 通知GetVideoDetailsAsync完成的回调函数
        /// </summary>
        public event EventHandler<VideoItemResultArgs<VideoDetailResult>> GetVideoDetailsCompleted;
        /// <summary>
        /// 获取视频详细
        /// </summary>
        public void GetVideoDetailsAsync(VideoDetailArgs e)
        {
            // Begin is raised before the worker starts, so handlers see it before any Completed
            // for this request.
            this.InvokeEventHandler<VideoDetailArgs>(this.GetVideoDetailsBegin, e);
            // DoWork only starts the download and returns, and the rest runs in WebClient. No
            // RunWorkerCompleted handler is attached, so results arrive only through
            // GetVideoDetailsCompleted.
            BackgroundWorker bw = new BackgroundWorker();
            // attach a method to the Dowork event
            bw.DoWork += new DoWorkEventHandler(GetVideoDetails);
            bw.RunWorkerAsync(e);
        }

        /// <summary>
        /// Builds the URL from the video id inserted as is, so id "abc" gives .../videos/abc.xml,
        /// and passes an empty argument dictionary.
        /// </summary>
        private void GetVideoDetails(object sender, DoWorkEventArgs e)
        {
            VideoDetailArgs arg = e.Argument as VideoDetailArgs;
            // A missing argument, or one of another type, ends here silently: no Completed event
            // is raised for this call.
            if (arg == null)
            {
                return;
            }

            Dictionary<string, object> newDic = new Dictionary<string, object>();
            string fullUrl = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/videos/" + arg.VideoId + ".xml", newDic);

            WebClient webClient = new WebClient();
            webClient.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            // The handler is attached before the download starts, so the completion cannot fire
            // before it is subscribed.
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(GetVideoDetailsHelper);
            try
            {
                // Only synchronous failures are caught here, such as a URL the Uri constructor
                // rejects; they are reported at once with code -1.
                webClient.DownloadStringAsync(new System.Uri(fullUrl));
            }
            catch (Exception ex)
            {
                VideoItemResultArgs<VideoDetailResult> result = new VideoItemResultArgs<VideoDetailResult>();
                ResultState resultState = new ResultState();
                result.State = resultState;
                resultState.Code = -1;
                resultState.Success = false;
                resultState.Description = ex.ToString();
                this.InvokeEventHandler<VideoItemResultArgs<VideoDetailResult>>(this.GetVideoDetailsCompleted, result);
            }
        }

        /// <summary>
        /// Parses the detail reply into VideoDetailResult items and raises GetVideoDetailsCompleted
        /// once at the end. This happens whether parsing succeeded, the server reported an error,
        /// or an exception was caught.
        /// </summary>
        private void GetVideoDetailsHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs<VideoDetailResult> result = new VideoItemResultArgs<VideoDetailResult>();
            ResultState resultState = new ResultState();
            result.State = resultState;
            try
            {
                if (e.Error == null)
                {
                    // Unlike the play-URL reply, no tags are renamed here, so an element name
                    // starting with a digit fails to parse and ends with code -3.
                    XDocument xmlDoc = XDocument.Parse(e.Result);

                    string status = xmlDoc.Root.Element("status").Value;
                    // The status handling matches the play-URL helper, except that PlayCode is not
                    // set here.
                    if (string.Equals("success", status.ToLower()))
                    {
                        resultState.Success = true;
                    }
                    else
                    {
                        resultState.Code = int.Parse(xmlDoc.Root.Element("code").Value);
                        resultState.Success = false;
                        resultState.Description = xmlDoc.Root.Element("desc").Value;
                    }

                    // The substring search covers the whole serialized document. So "showid"
                    // anywhere, even inside a title or description, selects the first branch,
                    // which then needs a showid element in every results entry or throws.
                    if (xmlDoc.ToString().Contains("showid"))
                    {
                        // Dates and integers parse with the current culture, while reputation and
                        // duration use the invariant culture, so "4.5" reads as 4.5 even where a
                        // comma is the decimal separator.
                        var querys = from results in
                                         xmlDoc.Root.Elements("results")
                                     select new VideoDetailResult()
                                     {
                                         // A description of "None", in any letter case, is
                                         // replaced with a fixed placeholder text; desc is read
                                         // once for the test and again for the value.
                                         Description = results.Element("desc").Value.Equals("None", StringComparison.OrdinalIgnoreCase)?"暂无视频介绍":results.Element("desc").Value,
                                         ImageHDSource = results.Element("img_hd").Value,
                                         PlayCount = results.Element("total_pv").Value,
                                         PublishDate = DateTime.Parse(results.Element("pubdate").Value),
                                         TotalDown = int.Parse(results.Element("total_down").Value),
                                         TotalFavorites = int.Parse(results.Element("total_fav").Value),
                                         TotalUp = int.Parse(results.Element("total_up").Value),
                                         ID = results.Element("videoid").Value,
                                         Title = results.Element("title").Value,
                                         Reputation = Double.Parse(results.Element("reputation").Value, CultureInfo.InvariantCulture),
                                         Duration = Double.Parse(results.Element("duration").Value, CultureInfo.InvariantCulture),
                                         ShowId = results.Element("showid").Value
                                     };

                        result.Results = querys.ToArray();
                    }
                    else
                    {
                        // Same mapping as above except that ShowId is not set, for replies whose
                        // text has no "showid".
                        var querys = from results in
                                         xmlDoc.Root.Elements("results")
                                     select new VideoDetailResult()
                                     {
                                         Description = results.Element("desc").Value.Equals("None", StringComparison.OrdinalIgnoreCase) ? "暂无视频介绍" : results.Element("desc").Value,
                                         ImageHDSource = results.Element("img_hd").Value,
                                         PlayCount = results.Element("total_pv").Value,
                                         PublishDate = DateTime.Parse(results.Element("pubdate").Value),
                                         TotalDown = int.Parse(results.Element("total_down").Value),
                                         TotalFavorites = int.Parse(results.Element("total_fav").Value),
                                         TotalUp = int.Parse(results.Element("total_up").Value),
                                         ID = results.Element("videoid").Value,
                                         Title = results.Element("title").Value,
                                         Reputation = Double.Parse(results.Element("reputation").Value, CultureInfo.InvariantCulture),
                                         Duration = Double.Parse(results.Element("duration").Value, CultureInfo.InvariantCulture)
                                     };

                        result.Results = querys.ToArray();

                    }


                }
                else
                {
                    // The download itself failed, so no XML was read and Results is not assigned.
                    resultState.Code = -2;
                    resultState.Success = false;
                    resultState.Description = e.Error.Message;
                }
            }
            catch (Exception ex)
            {
                resultState.Code = -3;
                resultState.Success = false;
                resultState.Description = ex.ToString();
            }

            // Raised on every path, including failures; Results is assigned only when the query
            // completed without throwing.
            InvokeEventHandler(this.GetVideoDetailsCompleted, result);
        }

        #endregion GetVideoDetailsAsync

        #region GetShowDetailsAsync

        /// <summary>
        /// 通知GetShowDetailsAsync开始的回调函数
        /// </summary>
        public event EventHandler<ShowDetailArgs> GetShowDetailsBegin;
        /// <summary>
        /// 通知GetShowDetailsAsync完成的回调函数
        /// </summary>
        public event EventHandler<VideoItemResultArgs<ShowDetailResult>> GetShowDetailsCompleted;
        /// <summary>
        /// 获取节目详细
        /// </summary>
        public void GetShowDetailsAsync(ShowDetailArgs e)
        {
            this.InvokeEventHandler<ShowDetailArgs>(this.GetShowDetailsBegin, e);
            BackgroundWorker bw = new BackgroundWorker();
            // attach a method to the Dowork event
            bw.DoWork += new DoWorkEventHandler(GetShowDetails);
            bw.RunWorkerAsync(e);
        }

        /// <summary>
        /// Same flow as GetVideoDetails but keyed by show id, so id "xyz" gives .../shows/xyz.xml.
        /// </summary>
        private void GetShowDetails(object sender, DoWorkEventArgs e)
        {
            ShowDetailArgs arg = e.Argument as ShowDetailArgs;
            // A missing or wrong-type argument returns without raising GetShowDetailsCompleted.
            if (arg == null)
            {
                return;
            }

            Dictionary<string, object> newDic = new Dictionary<string, object>();
            string fullUrl = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/shows/" + arg.ShowId + ".xml", newDic);

            WebClient webClient = new WebClient();
            webClient.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(GetShowDetailsHelper);
            try
            {
                // Only synchronous failures, such as an invalid URL, are caught here and reported
                // at once with code -1.
                webClient.DownloadStringAsync(new System.Uri(fullUrl));
            }
            catch (Exception ex)
            {
                VideoItemResultArgs<ShowDetailResult> result = new VideoItemResultArgs<ShowDetailResult>();
                ResultState resultState = new ResultState();
                result.State = resultState;
                resultState.Code = -1;
                resultState.Success = false;
                resultState.Description = ex.ToString();
                this.InvokeEventHandler<VideoItemResultArgs<ShowDetailResult>>(this.GetShowDetailsCompleted, result);
            }
        }

        /// <summary>
        /// Maps a show reply into ShowDetailResult using show-prefixed element names. Every mapped
        /// element must exist, or the whole reply becomes a -3 failure; GetShowDetailsCompleted is
        /// raised once at the end on every path.
        /// </summary>
        private void GetShowDetailsHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs<ShowDetailResult> result = new VideoItemResultArgs<ShowDetailResult>();
            ResultState resultState = new ResultState();
            result.State = resultState;
            try
            {
                if (e.Error == null)
                {
                    XDocument xmlDoc = XDocument.Parse(e.Result);

                    string status = xmlDoc.Root.Element("status").Value;
                    if (string.Equals("success", status.ToLower()))
                    {
                        resultState.Success = true;
                    }
                    else
                    {
                        resultState.Code = int.Parse(xmlDoc.Root.Element("code").Value);
                        resultState.Success = false;
                        resultState.Description = xmlDoc.Root.Element("desc").Value;
                    }

                    // Counts, comment totals and CreateTime parse with the current culture, while
                    // reputation and showlength use the invariant culture. Episode numbers and
                    // video ids stay as text.
                    var querys = from results in
                                     xmlDoc.Root.Elements("results")
                                 select new ShowDetailResult()
                                 {
                                     // Applies the same "None" placeholder rule as for video
                                     // descriptions, here to showdesc.
                                     Description = results.Element("showdesc").Value.Equals("None", StringComparison.OrdinalIgnoreCase) ? "暂无视频介绍" : results.Element("showdesc").Value,
                                     ImageHDSource = results.Element("show_thumburl").Value,
                                     PlayCount = results.Element("showtotal_vv").Value,
                                     TotalDown = int.Parse(results.Element("showtotal_down").Value),
                                     TotalFavorites = int.Parse(results.Element("showtotal_fav").Value),
                                     TotalUp = int.Parse(results.Element("showtotal_up").Value),
                                     ID = results.Element("showid").Value,
                                     Title = results.Element("showname").Value,
                                     Reputation = Double.Parse(results.Element("reputation").Value, CultureInfo.InvariantCulture),
                                     EpisodeTotalNumber = results.Element("episode_total").Value,
                                     FirstVideoId = results.Element("firstepisode_videoid").Value,
                                     LastEpisodeNumber = results.Element("episode_last").Value,
                                     LastVideoId = results.Element("lastepisode_videoid").Value,
                                     CreateTime = DateTime.Parse(results.Element("showcreatetime").Value),
                                     ShowTotalComment = int.Parse(results.Element("showtotal_comment").Value),
                                     ShowLength = Double.Parse(results.Element("showlength").Value, CultureInfo.InvariantCulture)
                                 };

                    result.Results = querys.ToArray();


                }
                else
                {
                    // A transport error keeps only the short message, and Results is left
                    // unassigned.
                    resultState.Code = -2;
                    resultState.Success = false;
                    resultState.Description = e.Error.Message;
                }
            }
            catch (Exception ex)
            {
                resultState.Code = -3;
                resultState.Success = false;
                resultState.Description = ex.ToString();
            }

            // Raised after both the success and failure paths, so each started download yields one
            // Completed event.
            InvokeEventHandler(this.GetShowDetailsCompleted, result);
        }

        #endregion GetShowDetailsAsync

        #region GetChannelListAsync

        /// <summary>
        /// 通知GetChannelListAsync开始的回调函数
        /// </summary>
        public event EventHandler<EventArgs> GetChannelListBegin;
        /// <summary>
        /// 通知GetChannelListAsync完成的回调函数
        /// </summary>
        public event EventHandler<VideoItemResultArgs<ChannelItemResult>> GetChannelListCompleted;
        /// <summary>
        /// 获取频道列表
        /// </summary>
        public void GetChannelListAsync()
        {
            // Begin is raised with null arguments, so GetChannelListBegin handlers cannot rely on
            // the args.
            EventArgs e = null;
            this.InvokeEventHandler<EventArgs>(this.GetChannelListBegin, e);
            BackgroundWorker bw = new BackgroundWorker();
            // attach a method to the Dowork event
            bw.DoWork += new DoWorkEventHandler(GetChannelList);
            // No argument is passed because GetChannelList takes none.
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Requests the fixed channels URL and hands the reply to GetChannelListHelper. Only a
        /// failure to start the download is reported from here, with code -1.
        /// </summary>
        private void GetChannelList(object sender, DoWorkEventArgs e)
        {
            Dictionary<string, object> newDic = new Dictionary<string, object>();
            string fullUrl = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/channels.xml", newDic);

            WebClient webClient = new WebClient();
            webClient.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(GetChannelListHelper);
            try
            {
                webClient.DownloadStringAsync(new System.Uri(fullUrl));
            }
            catch (Exception ex)
            {
                VideoItemResultArgs<ChannelItemResult> result = new VideoItemResultArgs<ChannelItemResult>();
                ResultState resultState = new ResultState();
                result.State = resultState;
                resultState.Code = -1;
                resultState.Success = false;
                resultState.Description = ex.ToString();
                this.InvokeEventHandler<VideoItemResultArgs<ChannelItemResult>>(this.GetChannelListCompleted, result);
            }
        }

        #endregion GetChannelListAsync


        #endregion Events 
    }
}
