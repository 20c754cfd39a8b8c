/*
 * Queries a remote XML API for a channel's videos, a channel's shows and a show's video count, and
 * parses the reply to a channel list request. Each public Async method raises its Begin event,
 * then starts a new BackgroundWorker whose DoWork handler builds a query URL and starts a
 * WebClient download. The download's completion handler parses the XML into result args carrying a
 * ResultState, then raises the matching Completed event. Calls share only the events and
 * UserLoginSession.userAgent; every call creates its own worker and client. Failures are reported
 * as negative codes: -1 when starting the request throws, -2 for a reported transport error, -3
 * for a parse exception, and -911 for a cancelled WebException.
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
    /// <summary>
    /// 提供调用优酷服务的方法.
    /// </summary>
    public partial class GalnetixService
    {
        /// <summary>
        /// Occurs when [get channel videos begin]起始的获取频道视频内容.
        /// </summary>
        public event EventHandler<ChannelVideoArgs> GetChannelVideosBegin;
        /// <summary>
        /// Occurs when [get channel videos completed]获取频道视频内容的完成事件.
        /// </summary>
        public event EventHandler<VideoItemResultArgs> GetChannelVideosCompleted;
        /// <summary>
        /// Occurs when [get channel shows begin]起始的获取频道剧集内容.
        /// </summary>
        public event EventHandler<ChannelShowArgs> GetChannelShowsBegin;
        /// <summary>
        /// Occurs when [get channel shows completed]获取频道剧集内容的完成事件.
        /// </summary>
        public event EventHandler<VideoItemResultArgs<ShowItemResult>> GetChannelShowsCompleted;
        /// <summary>
        /// Occurs when [get show videos begin count]开始的获取剧集视频内容.
        /// </summary>
        public event EventHandler<ShowVideoArgs> GetShowVideosBeginCount;
        /// <summary>
        /// Occurs when [get show videos completed count]获取剧集视频统计的完成事件.
        /// </summary>
        public event EventHandler<VideoItemResultArgs> GetShowVideosCompletedCount;
        /// <summary>
        /// Occurs when [get show videos begin]开始的获取剧集视频内容.
        /// </summary>
        public event EventHandler<ShowVideoArgs> GetShowVideosBegin;
        /// <summary>
        /// Occurs when [get show videos completed]获取剧集视频内容的完成事件.
        /// </summary>
        public event EventHandler<VideoItemResultArgs> GetShowVideosCompleted;
        /// <summary>
        /// Gets the channel list helper.帮助获取频道列表
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Net.DownloadStringCompletedEventArgs"/> instance containing the event data.</param>
        private void GetChannelListHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            // The args and state are created and linked before any parsing, so every path below,
            // including the catch, raises Completed with a non-null State.
            VideoItemResultArgs<ChannelItemResult> args = new VideoItemResultArgs<ChannelItemResult>();
            ResultState state = new ResultState();
            args.State = state;

            try
            {
                // A null Error means the download itself succeeded and Result holds the reply
                // text; reading Result when Error is set would throw instead.
                if (e.Error == null)
                {
                    //使用XML来解析返回的结果
                    XDocument xDoc = XDocument.Parse(e.Result);
                    // A reply without a root or status element throws NullReferenceException here,
                    // which the catch reports as -3.
                    string status = xDoc.Root.Element("status").Value;
                    // The status is lowercased before the comparison, so "Success" and "SUCCESS"
                    // both count as success; any other value, including an empty one, is a
                    // failure.
                    if (string.Equals("success", status.ToLower()))
                    {
                        state.Success = true;
                    }
                    else
                    {
                        // The service code must parse as an integer; a value such as "E12" throws
                        // FormatException, and the catch then overwrites code and description with
                        // -3 and the exception text.
                        state.Code = int.Parse(xDoc.Root.Element("code").Value);
                        state.Success = false;
                        state.Description = xDoc.Root.Element("desc").Value;
                    }

                    // Results are read even when the status is not success. If such a reply lacks
                    // a results element, the list is empty and the service code and description
                    // are kept.
                    var items = from item in xDoc.Root.Elements("results").Elements("item")
                                select new ChannelItemResult
                                {
                                    // Every item needs both id and name; one item lacking either
                                    // makes ToArray throw, so no partial list is returned, Results
                                    // stays unset and the state becomes -3.
                                    ChannelId = item.Element("id").Value,
                                    ChannelName = item.Element("name").Value
                                };

                    // The query is lazy, so the elements are read only here at ToArray, still
                    // inside the try.
                    args.Results = items.ToArray();
                }
                else
                {
                    // -2 marks a transport failure reported by WebClient; Description holds only
                    // the error message, while -3 stores the exception's full ToString text.
                    state.Code = -2;
                    state.Success = false;
                    state.Description = e.Error.Message;
                }
            }
            catch (Exception ex)
            {
                // -3 covers any exception thrown while parsing, including missing elements and
                // non-numeric values.
                state.Code = -3;
                state.Success = false;
                state.Description = ex.ToString();
            }

            // Completed is raised once per call to this handler, after the try/catch, whatever the
            // outcome.
            InvokeEventHandler<VideoItemResultArgs<ChannelItemResult>>(this.GetChannelListCompleted, args);
        }
        /// <summary>
        /// 异步的获取频道里的收藏视频列表.
        /// </summary>
        /// <param name="e">The <see cref="ChannelVideoArgs"/> instance containing the event data.</param>
        public void GetChannelVideosAsync(ChannelVideoArgs e)
        {
            // Begin is raised synchronously on the caller's thread before any work is queued, with
            // the same args object that is then handed to the worker.
            this.InvokeEventHandler<ChannelVideoArgs>(this.GetChannelVideosBegin, e);

            // A new worker is made for each call and only DoWork is wired; the worker's own
            // completion is not observed, because the result arrives later through the WebClient's
            // event.
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(GetChannelVideos);
            bgWorker.RunWorkerAsync(e);
        }

        /// <summary>
        /// Gets the channel videos.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void GetChannelVideos(object sender, DoWorkEventArgs e)
        {
            // The as-cast yields null for any argument of another type, which is handled like a
            // null argument.
            ChannelVideoArgs arg = e.Argument as ChannelVideoArgs;
            if (arg == null)
            {
                // Returning here raises no Completed event, so a caller that already received
                // Begin gets no matching Completed.
                return;
            }
            Dictionary<string, object> paramenters = new Dictionary<string, object>();
            // The dictionary keys become the query-string names; values are passed as objects to
            // BuidUrlWithArgs, which builds the final URL.
            paramenters.Add("pg", arg.PageIndex);
            paramenters.Add("pz", arg.PageSize);
            paramenters.Add("ob", arg.OrderBy);
            paramenters.Add("cid", arg.ChannelId);
            paramenters.Add("format", 4);
            // Ticks changes on every call, so two requests for the same page and channel produce
            // different URLs.
            paramenters.Add("time", DateTime.Now.Ticks);
            string url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/videos/hot.xml", paramenters);

            // The completion handler is subscribed before the download starts, so the completion
            // cannot be raised before a handler is attached.
            WebClient client = new WebClient();
            //增加UA头信息
            client.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            client.DownloadStringCompleted += GetChannelVideosHelper;
            try
            {
                // DownloadStringAsync returns at once and the reply reaches
                // GetChannelVideosHelper; the Uri is built inside the try, so a malformed URL also
                // lands in the catch.
                client.DownloadStringAsync(new Uri(url));
            }
            catch (Exception ioex)
            {
                VideoItemResultArgs args = new VideoItemResultArgs();
                ResultState state = new ResultState();
                args.State = state;
                // -1 separates a request that could not be started from failures reported after it
                // ran (-2, -3, -911).
                state.Code = -1;
                state.Success = false;
                state.Description = ioex.ToString();
                InvokeEventHandler<VideoItemResultArgs>(this.GetChannelVideosCompleted, args);
            }
        }

        /// <summary>
        /// Gets the channel videos helper.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Net.DownloadStringCompletedEventArgs"/> instance containing the event data.</param>
        private void GetChannelVideosHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs args = new VideoItemResultArgs();
            ResultState state = new ResultState();
            args.State = state;

            try
            {
                if (e.Error == null)
                {
                    //使用XML来解析返回的结果
                    XDocument xDoc = XDocument.Parse(e.Result);
                    string status = xDoc.Root.Element("status").Value;
                    if (string.Equals("success", status.ToLower()))
                    {
                        state.Success = true;
                    }
                    else
                    {
                        state.Code = int.Parse(xDoc.Root.Element("code").Value);
                        state.Success = false;
                        state.Description = xDoc.Root.Element("desc").Value;
                    }

                    var items = from item in xDoc.Root.Elements("results").Elements("item")
                                select new VideoItemResult
                                {
                                    // Duration and PlayCount stay strings; reputation is parsed
                                    // with the invariant culture, so "4.75" gives 4.75 whatever
                                    // decimal separator the device's culture uses.
                                    Duration = item.Element("duration").Value,
                                    PlayCount = item.Element("total_pv").Value,
                                    Reputation = double.Parse(item.Element("reputation").Value, CultureInfo.InvariantCulture),
                                    ThumbnailUrl = item.Element("img").Value,
                                    Title = item.Element("title").Value,
                                    VideoId = item.Element("videoid").Value
                                };

                    // Any item missing one of the six elements makes ToArray throw, leaving
                    // Results unset and the state at -3.
                    args.Results = items.ToArray();
                    // Total is read after Results has been assigned, and only on success. A
                    // missing or non-numeric total therefore leaves Results filled while the state
                    // reports -3.
                    args.Total = state.Success ? int.Parse(xDoc.Root.Element("total").Value) : 0;
                }
                else if (e.Cancelled && e.Error is WebException)
                {
                    // This branch is taken only when the reply reports both cancellation and a
                    // WebException; the code is -911 and Description is left unset.
                    state.Code = -911;
                    state.Success = false;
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

            InvokeEventHandler<VideoItemResultArgs>(this.GetChannelVideosCompleted, args);
        }

        /// <summary>
        /// 异步的获取频道里的电视剧列表.
        /// </summary>
        /// <param name="e">The <see cref="ChannelShowArgs"/> instance containing the event data.</param>
        public void GetChannelShowsAsync(ChannelShowArgs e)
        {
            this.InvokeEventHandler<ChannelShowArgs>(this.GetChannelShowsBegin, e);

            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(GetChannelShows);
            bgWorker.RunWorkerAsync(e);
        }

        /// <summary>
        /// Gets the channel shows.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void GetChannelShows(object sender, DoWorkEventArgs e)
        {
            ChannelShowArgs arg = e.Argument as ChannelShowArgs;
            if (arg == null)
            {
                return;
            }
            Dictionary<string, object> paramenters = new Dictionary<string, object>();
            paramenters.Add("pg", arg.PageIndex);
            paramenters.Add("pz", arg.PageSize);
            paramenters.Add("ob", arg.OrderBy);
            paramenters.Add("cid", arg.ChannelId);
            paramenters.Add("filter", arg.Filter);
            paramenters.Add("format", 4);
            // Unlike the channel video request, this one adds a filter value and no time value.
            string url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/shows.xml", paramenters);

            WebClient client = new WebClient();
            //增加UA头信息
            client.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            client.DownloadStringCompleted += GetChannelShowsHelper;
            try
            {
                client.DownloadStringAsync(new Uri(url));
            }
            catch (Exception ioex)
            {
                VideoItemResultArgs<ShowItemResult> args = new VideoItemResultArgs<ShowItemResult>();
                ResultState state = new ResultState();
                args.State = state;
                state.Code = -1;
                state.Success = false;
                state.Description = ioex.ToString();
                InvokeEventHandler<VideoItemResultArgs<ShowItemResult>>(this.GetChannelShowsCompleted, args);
            }
        }

        /// <summary>
        /// Gets the channel shows helper.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Net.DownloadStringCompletedEventArgs"/> instance containing the event data.</param>
        private void GetChannelShowsHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs<ShowItemResult> args = new VideoItemResultArgs<ShowItemResult>();
            ResultState state = new ResultState();
            args.State = state;

            try
            {
                if (e.Error == null)
                {
                    //使用XML来解析返回的结果
                    XDocument xDoc = XDocument.Parse(e.Result);
                    string status = xDoc.Root.Element("status").Value;
                    if (string.Equals("success", status.ToLower()))
                    {
                        state.Success = true;
                    }
                    else
                    {
                        state.Code = int.Parse(xDoc.Root.Element("code").Value);
                        state.Success = false;
                        state.Description = xDoc.Root.Element("desc").Value;
                    }

                    // An explicit loop is used because items take one of two shapes, with or
                    // without a vertical thumbnail.
                    IEnumerable<XElement> items = xDoc.Root.Elements("results").Elements("item");
                    List<ShowItemResult> resultItems = new List<ShowItemResult>();
                    foreach (var item in items)
                    {
                        // The test searches the item's serialized XML text, element names and
                        // values alike, for the string show_vthumburl.
                        if (item.ToString().Contains("show_vthumburl"))
                        {
                            ShowItemResult result = new ShowItemResult();
                            result.LastEpisodeNumber = item.Element("episode_last").Value;
                            result.EpisodeTotalNumber = item.Element("episode_total").Value;
                            result.LastVideoId = item.Element("lastepisode_videoid").Value;
                            result.FirstVideoId = item.Element("firstepisode_videoid").Value;
                            result.Reputation = double.Parse(item.Element("reputation").Value, CultureInfo.InvariantCulture);
                            result.ShowId = item.Element("showid").Value;
                            result.ThumbnailUrl = item.Element("show_thumburl").Value;
                            // Setting Vthumburl is the only difference between the two branches;
                            // in the else branch it keeps its default value.
                            result.Vthumburl = item.Element("show_vthumburl").Value;
                            result.ShowName = item.Element("showname").Value;
                            result.PlayCount = item.Element("showtotal_vv").Value;
                            // The show length is parsed as a double with the invariant culture, so
                            // "45.5" gives 45.5.
                            result.ShowLength = double.Parse(item.Element("showlength").Value, CultureInfo.InvariantCulture);
                            resultItems.Add(result);
                            
                        }
                        else
                        {
                            ShowItemResult result = new ShowItemResult();
                            result.LastEpisodeNumber = item.Element("episode_last").Value;
                            result.EpisodeTotalNumber = item.Element("episode_total").Value;
                            result.LastVideoId = item.Element("lastepisode_videoid").Value;
                            result.FirstVideoId = item.Element("firstepisode_videoid").Value;
                            result.Reputation = double.Parse(item.Element("reputation").Value, CultureInfo.InvariantCulture);
                            result.ShowId = item.Element("showid").Value;
                            result.ThumbnailUrl = item.Element("show_thumburl").Value;
                            result.ShowName = item.Element("showname").Value;
                            result.PlayCount = item.Element("showtotal_vv").Value;
                            result.ShowLength = double.Parse(item.Element("showlength").Value, CultureInfo.InvariantCulture);
                            resultItems.Add(result);
                        }
                    }
                    // One malformed item throws inside the loop, so the list built so far is
                    // discarded, Results stays unset and the state becomes -3.
                    args.Results = resultItems.ToArray();
                    // The total comes from the reply's total element on success and is 0
                    // otherwise; a missing or non-numeric total on success ends in -3 with Results
                    // already set.
                    args.Total = state.Success ? int.Parse(xDoc.Root.Element("total").Value) : 0;
                }
                else if (e.Cancelled && e.Error is WebException)
                {
                    state.Code = -911;
                    state.Success = false;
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

            InvokeEventHandler<VideoItemResultArgs<ShowItemResult>>(this.GetChannelShowsCompleted, args);
        }

        /// <summary>
        /// 异步的获取剧集里的视频列表.
        /// </summary>
        /// <param name="e">The <see cref="ShowVideoArgs"/> instance containing the event data.</param>
        public void GetShowVideosAsyncCount(ShowVideoArgs e)
        {
            // The count request has its own pair of events, GetShowVideosBeginCount and
            // GetShowVideosCompletedCount, so subscribers of the channel events are not notified.
            this.InvokeEventHandler<ShowVideoArgs>(this.GetShowVideosBeginCount, e);

            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(GetShowVideosCount);
            bgWorker.RunWorkerAsync(e);
        }

        /// <summary>
        /// Gets the show videos.仅仅取统计，不取数据内容
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void GetShowVideosCount(object sender, DoWorkEventArgs e)
        {
            ShowVideoArgs arg = e.Argument as ShowVideoArgs;
            if (arg == null)
            {
                return;
            }
            // Only paging and format are sent; there is no order, channel, filter or time value.
            Dictionary<string, object> paramenters = new Dictionary<string, object>();
            paramenters.Add("pg", arg.PageIndex);
            paramenters.Add("pz", arg.PageSize);
            paramenters.Add("format", 4);
            // The show id is put into the path as it stands, so ShowId "abc" yields
            // .../shows/abc/videos.xml.
            string url = BuidUrlWithArgs(string.Format("http://api.3g.galnetix.com/openapi-wireless/shows/{0}/videos.xml", arg.ShowId), paramenters);

            WebClient client = new WebClient();
            //增加UA头信息
            client.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            client.DownloadStringCompleted += GetShowVideosHelperCount;
            try
            {
                client.DownloadStringAsync(new Uri(url));
            }
            catch (Exception ioex)
            {
                VideoItemResultArgs args = new VideoItemResultArgs();
                ResultState state = new ResultState();
                args.State = state;
                state.Code = -1;
                state.Success = false;
                state.Description = ioex.ToString();
                // A request that fails to start is reported on the count event with code -1, like
                // the other request methods.
                InvokeEventHandler<VideoItemResultArgs>(this.GetShowVideosCompletedCount, args);
            }
        }

        /// <summary>
        /// Gets the show videos helper count.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Net.DownloadStringCompletedEventArgs"/> instance containing the event data.</param>
        private void GetShowVideosHelperCount(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs args = new VideoItemResultArgs();
            ResultState state = new ResultState();
            args.State = state;

            try
            {
                if (e.Error == null)
                {
                    //使用XML来解析返回的结果
                    XDocument xDoc = XDocument.Parse(e.Result);
                    // The status is handled exactly as in the other helpers: lowercased, then
                    // compared to "success".
                    string status = xDoc.Root.Element("status").Value;
                    if (string.Equals("success", status.ToLower()))
                    {
                        state.Success = true;
                    }
                    else
                    {
                        state.Code = int.Parse(xDoc.Root.Element("code").Value);
                        state.Success = false;
                        state.Description = xDoc.Root.Element("desc").Value;
                    }
                    // Total is read only on success, so an error reply without a total element
                    // keeps the service's own code.
                    args.Total = state.Success ? int.Parse(xDoc.Root.Element("total").Value) : 0;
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

            // Results is never assigned by this handler; subscribers get only State and Total,
            // which is 0 on any failure.
            InvokeEventHandler<VideoItemResultArgs>(this.GetShowVideosCompletedCount, args);
        }

    }
}
