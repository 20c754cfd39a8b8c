/*
 * Fetches a show's video list, recommended search words, search suggestions and video search
 * results from a web API, all with the same pattern. A public ...Async method raises a Begin event
 * and starts a BackgroundWorker. Its DoWork handler builds the query URL and starts a WebClient
 * string download, and the download's completion handler parses the XML reply into result objects
 * and raises the matching Completed event. Each reported outcome carries a ResultState holding
 * either the server's own status, code and description, or -1 when starting the request throws, -2
 * when the download fails and -3 when the reply cannot be read. The only state the requests share
 * is UserLoginSession.userAgent, sent as the User-Agent header.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using Galnetix.Online.EventArguments;

namespace Galnetix.Online
{
    public partial class GalnetixService
    {
        # region Get Show Videos

        /// <summary>
        /// Returns at once; the result arrives later through GetShowVideosCompleted, raised by
        /// GetShowVideosHelper or by GetShowVideos if the request cannot be started.
        /// </summary>
        public void GetShowVideosAsync(ShowVideoArgs e)
        {
            // Begin is raised on the caller's thread before the worker starts, so subscribers see
            // it ahead of any Completed event for this call.
            InvokeEventHandler<ShowVideoArgs>(GetShowVideosBegin, e);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += GetShowVideos;
            worker.RunWorkerAsync(e);
        }

        /// <summary>
        /// Runs on the worker thread with the ShowVideoArgs passed to RunWorkerAsync; if the
        /// argument is null or of another type it returns without raising Completed, so a Begin
        /// event is then left without a matching Completed.
        /// </summary>
        private void GetShowVideos(object sender, DoWorkEventArgs e)
        {
            var showVideoArgs = e.Argument as ShowVideoArgs;
            if (showVideoArgs == null)
                return;
            // Paging values go into the query as given, unchecked; format 4 is the same value sent
            // by the suggestion and search requests.
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("pg", showVideoArgs.PageIndex);
            args.Add("pz", showVideoArgs.PageSize);
            args.Add("format", 4);
            // The ShowId is placed into the path segment, while page index and size travel as
            // query arguments built by BuidUrlWithArgs.
            string url = BuidUrlWithArgs(string.Format("http://api.3g.galnetix.com/openapi-wireless/shows/{0}/videos.xml", showVideoArgs.ShowId), args);
            WebClient downloadClient = new WebClient();
            downloadClient.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            // The handler is attached before the download starts so that a reply that completes
            // quickly cannot be missed.
            downloadClient.DownloadStringCompleted += GetShowVideosHelper;
            try
            {
                // new Uri is inside the try, so a malformed URL is reported as code -1 just like a
                // failure to start the download.
                downloadClient.DownloadStringAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                VideoItemResultArgs resultArgs = new VideoItemResultArgs();
                ResultState rs = new ResultState();
                resultArgs.State = rs;
                rs.Code = -1;
                rs.Success = false;
                rs.Description = ex.ToString();
                InvokeEventHandler<VideoItemResultArgs>(GetShowVideosCompleted, resultArgs);
            }
        }

        /// <summary>
        /// Builds one result object whatever happens and raises GetShowVideosCompleted exactly once
        /// at the end, after the success, server-failure, transport-failure or parse-failure branch
        /// has filled in the state.
        /// </summary>
        private void GetShowVideosHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs args = new VideoItemResultArgs();
            ResultState rs = new ResultState();
            args.State = rs;

            try
            {
                // A transport error such as a timeout or HTTP failure skips parsing entirely and
                // leaves Results unset.
                if (e.Error == null)
                {
                    // Malformed XML, or a reply without a status element, throws here and is
                    // reported as -3.
                    var xDocument = XDocument.Parse(e.Result);
                    var status = xDocument.Root.Element("status").Value;
                    // The status is compared after lower-casing, so "Success" and "SUCCESS" both
                    // count as success; any other text takes the failure branch.
                    if (string.Equals("success", status.ToLower()))
                        rs.Success = true;
                    else
                    {
                        // The items are still read after a failed status; a reply that has no
                        // results element gives an empty list, while incomplete items throw and
                        // the catch sets -3 in place of this code.
                        rs.Code = int.Parse(xDocument.Root.Element("code").Value);
                        rs.Success = false;
                        rs.Description = xDocument.Root.Element("desc").Value;
                    }
                    // The test is on the raw reply text, not per item: if any part of the reply
                    // contains show_videostage, every item is read through this branch, and an
                    // item lacking that element throws and turns the whole reply into -3.
                    if (e.Result.ToString().Contains("show_videostage"))
                    {
                        IEnumerable<VideoItemResult> range =
                        from results in xDocument.Root.Elements("results").Elements("item")
                        select
                            new VideoItemResult
                            {
                                // The reputation is read with a decimal point, whatever the phone's
                                // culture; a value it cannot read throws, and the whole reply is
                                // reported as -3.
                                Duration = results.Element("duration").Value,
                                PlayCount = results.Element("total_pv").Value,
                                Reputation = double.Parse(results.Element("reputation").Value, CultureInfo.InvariantCulture),
                                ThumbnailUrl = results.Element("img").Value,
                                Title = results.Element("title").Value,
                                VideoId = results.Element("videoid").Value,
                                Videostage = results.Element("show_videostage").Value,
                                Cats = results.Element("cats").Value
                            };
                        args.Results=range.ToArray();
                    }
                    else
                    {
                        // Replies without show_videostage anywhere set Videostage to an empty
                        // string for every item, so callers never see it null on this path.
                        IEnumerable<VideoItemResult> range =
                        from results in xDocument.Root.Elements("results").Elements("item")
                        select
                            new VideoItemResult
                            {
                                Duration = results.Element("duration").Value,
                                PlayCount = results.Element("total_pv").Value,
                                Reputation = double.Parse(results.Element("reputation").Value, CultureInfo.InvariantCulture),
                                ThumbnailUrl = results.Element("img").Value,
                                Title = results.Element("title").Value,
                                VideoId = results.Element("videoid").Value,
                                Videostage = "",
                                Cats = results.Element("cats").Value
                            };
                        args.Results = range.ToArray();
                    }
                }
                else
                {
                    // -2 marks a download error; the description holds only the exception message,
                    // not the full exception text used for -1 and -3.
                    rs.Code = -2;
                    rs.Success = false;
                    rs.Description = e.Error.Message;
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the reply lands here, including a missing element, a
                // non-numeric code or reputation, or malformed XML; results read before the throw
                // are discarded because ToArray never finished.
                rs.Code = -3;
                rs.Success = false;
                rs.Description = ex.ToString();
            }
            // Raised outside the try so that subscribers are notified on every path through the
            // method.
            InvokeEventHandler<VideoItemResultArgs>(GetShowVideosCompleted, args);
        }

        #endregion

        #region Get Search Recommend 

        public event EventHandler<EventArgs> GetSearchRecommendBegin;
        public event EventHandler<VideoItemResultArgs<SearchRecommendResult>> GetSearchRecommendCompleted;

        /// <summary>
        /// The argument is only forwarded to the Begin event and the worker; the request itself
        /// uses fixed parameters.
        /// </summary>
        public void GetSearchRecommendAsync(EventArgs e)
        {
            InvokeEventHandler<EventArgs>(GetSearchRecommendBegin, e);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += GetSearchRecommend;
            worker.RunWorkerAsync(e);
        }

        private void GetSearchRecommend(object sender, DoWorkEventArgs e)
        {
            // A fixed query of type phone and page size 8, so the reply holds at most as many
            // words as the server returns for that size.
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("type", "phone");
            args.Add("pz", 8);
            string url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/keywords/recommend.xml", args);
            WebClient downloadClient = new WebClient();
            downloadClient.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            downloadClient.DownloadStringCompleted += GetSearchRecommendHelper;
            try
            {
                downloadClient.DownloadStringAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                VideoItemResultArgs<SearchRecommendResult> resultArgs = new VideoItemResultArgs<SearchRecommendResult>();
                ResultState rs = new ResultState();
                resultArgs.State = rs;
                rs.Code = -1;
                rs.Success = false;
                rs.Description = ex.ToString();
                InvokeEventHandler<VideoItemResultArgs<SearchRecommendResult>>(GetSearchRecommendCompleted, resultArgs);
            }
        }

        /// <summary>
        /// Follows the same result-code rules as GetShowVideosHelper, reading each item's title as
        /// the recommended word and its weight as an integer.
        /// </summary>
        private void GetSearchRecommendHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs<SearchRecommendResult> args = new VideoItemResultArgs<SearchRecommendResult>();
            ResultState rs = new ResultState();
            args.State = rs;

            try
            {
                if (e.Error == null)
                {
                    var xDocument = XDocument.Parse(e.Result);
                    var status = xDocument.Root.Element("status").Value;
                    if (string.Equals("success", status.ToLower()))
                        rs.Success = true;
                    else
                    {
                        rs.Code = int.Parse(xDocument.Root.Element("code").Value);
                        rs.Success = false;
                        rs.Description = xDocument.Root.Element("desc").Value;
                    }

                    // Weight is parsed with int.Parse under the current culture; an empty or
                    // non-integer weight throws and the whole reply becomes -3.
                    IEnumerable<SearchRecommendResult> range =
                    from results in xDocument.Root.Elements("results").Elements("item")
                    select
                        new SearchRecommendResult
                        {
                            RecommendWord = results.Element("title").Value,
                            Weight = int.Parse(results.Element("weight").Value),
                        };
                    args.Results = range.ToArray();
                }
                else
                {
                    rs.Code = -2;
                    rs.Success = false;
                    rs.Description = e.Error.Message;
                }
            }
            catch (Exception ex)
            {
                rs.Code = -3;
                rs.Success = false;
                rs.Description = ex.ToString();
            }
            InvokeEventHandler<VideoItemResultArgs<SearchRecommendResult>>(GetSearchRecommendCompleted, args);
        }

        #endregion

        #region Get Search Suggestion 
        
        public event EventHandler<SearchSuggestionArgs> GetSearchSuggestionBegin;
        public event EventHandler<VideoItemResultArgs<SearchSuggestionResult>> GetSearchSuggestionCompleted;

        /// <summary>
        /// Raises GetSearchSuggestionBegin, then fetches suggestions for the given word on a worker
        /// thread; the result comes through GetSearchSuggestionCompleted.
        /// </summary>
        public void GetSearchSuggestionAsync(SearchSuggestionArgs e)
        {
            InvokeEventHandler<SearchSuggestionArgs>(GetSearchSuggestionBegin, e);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += GetSearchSuggestion;
            worker.RunWorkerAsync(e);
        }

        /// <summary>
        /// A null or mistyped argument returns without raising Completed, as in GetShowVideos.
        /// </summary>
        private void GetSearchSuggestion(object sender, DoWorkEventArgs e)
        {
            var searchSuggestion = e.Argument as SearchSuggestionArgs;
            if (searchSuggestion == null)
                return;
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("format", 4);
            // The search word is URL-encoded here before being handed to BuidUrlWithArgs with the
            // other values; a null word is passed straight to UrlEncode.
            args.Add("keywords", HttpUtility.UrlEncode(searchSuggestion.SearchWord));
            args.Add("pz", 8);
            string url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/keywords/suggest.xml", args);
            WebClient downloadClient = new WebClient();
            downloadClient.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            downloadClient.DownloadStringCompleted += GetSearchSuggestionHelper;
            try
            {
                downloadClient.DownloadStringAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                VideoItemResultArgs<SearchSuggestionResult> resultArgs = new VideoItemResultArgs<SearchSuggestionResult>();
                ResultState rs = new ResultState();
                resultArgs.State = rs;
                rs.Code = -1;
                rs.Success = false;
                rs.Description = ex.ToString();
                InvokeEventHandler<VideoItemResultArgs<SearchSuggestionResult>>(GetSearchSuggestionCompleted, resultArgs);
            }
        }

        /// <summary>
        /// Same status and error-code handling as the other helpers; each item becomes a
        /// SearchSuggestionResult from its keyword and count.
        /// </summary>
        private void GetSearchSuggestionHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs<SearchSuggestionResult> args = new VideoItemResultArgs<SearchSuggestionResult>();
            ResultState rs = new ResultState();
            args.State = rs;

            try
            {
                if (e.Error == null)
                {
                    var xDocument = XDocument.Parse(e.Result);
                    var status = xDocument.Root.Element("status").Value;
                    if (string.Equals("success", status.ToLower()))
                        rs.Success = true;
                    else
                    {
                        rs.Code = int.Parse(xDocument.Root.Element("code").Value);
                        rs.Success = false;
                        rs.Description = xDocument.Root.Element("desc").Value;
                    }

                    IEnumerable<SearchSuggestionResult> range =
                    from results in xDocument.Root.Elements("results").Elements("item")
                    select
                        new SearchSuggestionResult
                        {
                            // Count must be an integer; a missing keyword or count element, or a
                            // non-numeric count, throws and reports -3 for the whole reply.
                            SuggestWord = results.Element("keyword").Value,
                            Count = int.Parse(results.Element("count").Value)
                        };
                    args.Results = range.ToArray();
                }
                else
                {
                    rs.Code = -2;
                    rs.Success = false;
                    rs.Description = e.Error.Message;
                }
            }
            catch (Exception ex)
            {
                rs.Code = -3;
                rs.Success = false;
                rs.Description = ex.ToString();
            }
            InvokeEventHandler<VideoItemResultArgs<SearchSuggestionResult>>(GetSearchSuggestionCompleted, args);
        }

        #endregion

        #region Search Video
        
        public event EventHandler<SearchArgs> SearchVideoBegin;
        public event EventHandler<VideoItemResultArgs> SearchVideoCompleted;

        /// <summary>
        /// Raises SearchVideoBegin, then runs the search on a worker thread; results arrive through
        /// SearchVideoCompleted.
        /// </summary>
        public void SearchVideoAsnyc(SearchArgs e)
        {
            InvokeEventHandler<SearchArgs>(SearchVideoBegin, e);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += SearchVideo;
            worker.RunWorkerAsync(e);
        }

        /// <summary>
        /// A null or mistyped argument returns without raising Completed; a null SearchWord is sent
        /// as an empty segment.
        /// </summary>
        private void SearchVideo(object sender, DoWorkEventArgs e)
        {
            var search = e.Argument as SearchArgs;
            if (search == null)
                return;
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("format", 4);
            // PageOffset is sent under the same pg key that GetShowVideos fills with PageIndex.
            args.Add("pg", search.PageOffset);
            args.Add("pz", search.PageSize);
            // The search word goes into the path rather than through args, escaped so that a "/",
            // "?" or "#" in it stays part of the word.
            string url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/videos/search/" + Uri.EscapeDataString(search.SearchWord ?? string.Empty) + ".xml", args);
            WebClient downloadClient = new WebClient();
            downloadClient.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            downloadClient.DownloadStringCompleted += SearchVideoHelper;
            try
            {
                downloadClient.DownloadStringAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                VideoItemResultArgs resultArgs = new VideoItemResultArgs();
                ResultState rs = new ResultState();
                resultArgs.State = rs;
                rs.Code = -1;
                rs.Success = false;
                rs.Description = ex.ToString();
                InvokeEventHandler<VideoItemResultArgs>(SearchVideoCompleted, resultArgs);
            }
        }

        /// <summary>
        /// Reads the same fields as the show-video reply except Videostage and Cats, which are
        /// never set on search results.
        /// </summary>
        private void SearchVideoHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs args = new VideoItemResultArgs();
            ResultState rs = new ResultState();
            args.State = rs;

            try
            {
                if (e.Error == null)
                {
                    var xDocument = XDocument.Parse(e.Result);
                    var status = xDocument.Root.Element("status").Value;
                    if (string.Equals("success", status.ToLower()))
                        rs.Success = true;
                    else
                    {
                        rs.Code = int.Parse(xDocument.Root.Element("code").Value);
                        rs.Success = false;
                        rs.Description = xDocument.Root.Element("desc").Value;
                    }

                    // Reputation uses the invariant culture, so a reply value such as 4.5 parses
                    // as four and a half even on a phone whose culture uses a decimal comma.
                    IEnumerable<VideoItemResult> range =
                    from results in xDocument.Root.Elements("results").Elements("item")
                    select
                        new VideoItemResult
                        {
                            Duration = results.Element("duration").Value,
                            PlayCount = results.Element("total_pv").Value,
                            Reputation = double.Parse(results.Element("reputation").Value, CultureInfo.InvariantCulture),
                            ThumbnailUrl = results.Element("img").Value,
                            Title = results.Element("title").Value,
                            VideoId = results.Element("videoid").Value,
                        };
                    args.Results = range.ToArray();
                }
                else
                {
                    rs.Code = -2;
                    rs.Success = false;
                    rs.Description = e.Error.Message;
                }
            }
            catch (Exception ex)
            {
                // As in the other helpers, a parse failure on any single item discards the items
                // already read and reports the whole search as -3.
                rs.Code = -3;
                rs.Success = false;
                rs.Description = ex.ToString();
            }
            InvokeEventHandler<VideoItemResultArgs>(SearchVideoCompleted, args);
        }

        #endregion

        #region Get Filter Values

        public event EventHandler<FilterArgs> GetFilterValuesBegin;

        #endregion

    }
}
