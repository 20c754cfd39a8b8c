/*
 * Fetches filter definitions from the web API and hands them to listeners, and provides the
 * event-dispatch and URL-building helpers the service's calls share. GetFilterValuesAsync raises
 * the begin event. GetFilterValues then runs on a BackgroundWorker thread, builds the URL through
 * BuidUrlWithArgs and starts a WebClient download. GetFilterValuesHelper turns the XML reply or
 * the failure into a VideoItemResultArgs with a ResultState code and raises
 * GetFilterValuesCompleted. Both events go through InvokeEventHandler, which posts them to the UI
 * dispatcher, so listeners run on the UI thread rather than on the worker or download thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using System.Text;
using System.Net;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Phone.Net.NetworkInformation;
using Galnetix.Online.EventArguments;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Phone.Info;

namespace Galnetix.Online
{
    public partial class GalnetixService
    {
        /// <summary>
        /// Raised once for each call that passes the argument check, whether it succeeded or
        /// failed. Result is filled only when the download had no error and the XML parsed.
        /// </summary>
        public event EventHandler<VideoItemResultArgs<FilterItemResult>> GetFilterValuesCompleted;

        public void GetFilterValuesAsync(FilterArgs e)
        {
            this.InvokeEventHandler(GetFilterValuesBegin, e);
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(GetFilterValues);
            bw.RunWorkerAsync(e);
        }

        //Get Filter Values
        private void GetFilterValues(object sender, DoWorkEventArgs e)
        {
            FilterArgs args = e.Argument as FilterArgs;
            // An argument that is not a FilterArgs ends the work with no completion event at all,
            // not even a failure.
            if (args == null)
                return;
            Dictionary<string, object> requestArgs = new Dictionary<string, object>();
            requestArgs.Add("type", args.Type);
            requestArgs.Add("cid", args.Cid);
            string url = BuidUrlWithArgs("http://api.3g.galnetix.com/openapi-wireless/filters.xml", requestArgs);
            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = UserLoginSession.userAgent;
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(GetFilterValuesHelper);
            try
            {
                // Only a failure to start the download lands in this catch, as code -1. Network
                // and server failures arrive later in GetFilterValuesHelper.
                client.DownloadStringAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                VideoItemResultArgs<FilterItemResult> result = new VideoItemResultArgs<FilterItemResult>();
                ResultState state = new ResultState();
                result.State = state;
                state.Code = -1;
                state.Success = false;
                state.Description = ex.ToString();
                this.InvokeEventHandler(GetFilterValuesCompleted, result);
            }
        }

        private void GetFilterValuesHelper(object sender, DownloadStringCompletedEventArgs e)
        {
            VideoItemResultArgs<FilterItemResult> result = new VideoItemResultArgs<FilterItemResult>();
            FilterItemResult filterResult = new FilterItemResult();
            ResultState state = new ResultState();
            result.State = state;
            try
            {
                if (e.Error == null)
                {
                    XDocument xdoc = XDocument.Parse(e.Result);
                    // A missing status, code or desc element throws on .Value and is reported
                    // through the -3 branch below; a missing results element gives no values.
                    string status = xdoc.Root.Element("status").Value;
                    // Any status other than success, in any letter case, reads code and desc. A
                    // non-numeric code makes int.Parse throw into the -3 branch. Values and titles
                    // are still parsed for a failed status.
                    if (string.Equals("success", status.ToLower()))
                    {
                        state.Success = true;
                    }
                    else
                    {
                        state.Code = int.Parse(xdoc.Root.Element("code").Value);
                        state.Success = false;
                        state.Description = xdoc.Root.Element("desc").Value;
                    }
                    // Values of all filter items are flattened into one array in document order.
                    // Each title's ValueCount lets a consumer split that array back: items with 3
                    // and 2 values give 5 entries, and the first 3 belong to the first title.
                    var values = from results in xdoc.Root.Elements("results").Elements("item").Elements("items").Elements("item")
                                 select new FilterValueResult()
                                 {
                                     Value = results.Element("title").Value
                                 };
                    filterResult.Value = values.ToArray();
                    var titles = from results in xdoc.Root.Elements("results").Elements("item")
                                 select new FilterTitleResult()
                                 {
                                     Title = results.Element("title").Value,
                                     Cat = results.Element("cat").Value,
                                     ValueCount = results.Elements("items").Elements("item").Count()
                                 };
                    filterResult.Title = titles.ToArray();
                    result.Result = filterResult;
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
            // Raised on every path through this handler, so check State.Success before reading
            // Result.
            this.InvokeEventHandler(GetFilterValuesCompleted, result);
        }

        /// <summary>
        /// Queues the raise on the UI dispatcher instead of calling the handler directly, so
        /// handlers may touch UI elements. The delegate is read at call time, so a handler
        /// subscribed after this call misses this raise.
        /// </summary>
        private void InvokeEventHandler<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    handler(this, e);
                });
            }
        }

        private string BuidUrlWithArgs(string url, Dictionary<string, object> args)
        {
            StringBuilder builder = new StringBuilder(url);
            if (args != null)
            {
                // The query starts with the partner id, then adds the caller's pairs in dictionary
                // order, each value in its ToString form.
                builder.Append("?" + "pid=YOUR_PARTNER_ID&");
                foreach (KeyValuePair<string, object> pair in args)
                {
                    builder.Append(pair.Key);
                    builder.Append('=');
                    builder.Append(pair.Value);
                    builder.Append('&');
                }

                // The UUID stored by UserLoginSession.GetUuid is added only when the text "guid"
                // appears nowhere in the URL so far, including the base URL, keys and values.
                // Until GetUuid has stored one, the parameter is left out.
                if (!builder.ToString().Contains("guid") && IsolatedStorageSettings.ApplicationSettings.Contains("UUID"))
                {
                    builder.Append("guid=");
                    builder.Append(IsolatedStorageSettings.ApplicationSettings["UUID"].ToString() + "&");
                }
                builder.Append("ver=");
                builder.Append("1.3.1" + "&");
                // Operator, OS version, manufacturer and device name have their spaces stripped.
                // network is wifi whenever IsWiFiEnabled is true, else mobile.
                if (DeviceNetworkInformation.CellularMobileOperator != "" && DeviceNetworkInformation.CellularMobileOperator != null)
                {
                    builder.Append("operator=");
                    builder.Append(DeviceNetworkInformation.CellularMobileOperator.Replace(" ", "") + "&");
                }
                if (DeviceNetworkInformation.IsWiFiEnabled)
                {
                    builder.Append("network=");
                    builder.Append("wifi" + "&");
                }
                else
                {
                    builder.Append("network=");
                    builder.Append("mobile" + "&");
                }
                builder.Append("os=");
                builder.Append("WindowsPhone" + "&");
                builder.Append("os_ver=");
                builder.Append(Environment.OSVersion.Version.ToString().Replace(" ", "") + "&");
                builder.Append("brand=");
                builder.Append(DeviceStatus.DeviceManufacturer.Replace(" ", "") + "&");
                builder.Append("btype=");
                builder.Append(DeviceStatus.DeviceName.Replace(" ", "") + "&");
            }

            // Every part ends with '&', so removing the last character drops the trailing one.
            // With type=a and cid=b the URL runs "...&type=a&cid=b&...&btype=" followed by the
            // device name, with no '&' at the end.
            builder.Remove(builder.Length - 1, 1);
            return builder.ToString();
        }

        /// <summary>
        /// Matches a brace followed by sid and errorcode integers, with optional quotes around the
        /// keys. For "{\"sid\":12, \"errorcode\":-1," the sid group holds 12 and the errorcode
        /// group holds -1.
        /// </summary>
        private static Regex sidRegx = new Regex("\\{\"?sid\"?:\\s*(?<sid>-?\\d+),\\s*\"?errorcode\"?:\\s*(?<errorcode>-?\\d+),");
    }
}
