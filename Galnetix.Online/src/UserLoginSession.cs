/*
 * Keeps the login session and the device UUID in IsolatedStorageSettings.ApplicationSettings. A
 * login is four values written together by RefreshLoginSession. CheckIsUserLogin, GetUserName and
 * GetUserLoginCookie read them only when all four exist, and UserLogout removes them. GetUuid
 * sends one registration request per call and stores the returned guid under "UUID", which
 * BuidUrlWithArgs later adds to requests. userAgent is built once when the class initializes and
 * is sent with both this registration and the filter download.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Net;
using System.Xml.Linq;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;

namespace Galnetix.Online
{
    /// <summary>
    /// 用户登录会话
    /// </summary>
    public static class UserLoginSession
    {
        /// <summary>
        /// Settings keys for the four stored login values. CheckIsUserLogin counts a user as logged
        /// in only when all four keys are present, so every write path must keep them together.
        /// </summary>
        private const string u_Key = "9FB82F69-6E09-499B-B529-966577F3F29B";
        private const string k_Key = "642699D7-652E-4660-8F37-7814971332B5";
        private const string v_Key = "CEC676E8-09F5-4928-9153-0BB1ADE5D57B";
        private const string y_Key = "GalneTixSessionId";

        /// <summary>
        /// 判断用户是否已经登录
        /// </summary>
        /// <returns></returns>
        public static bool CheckIsUserLogin()
        {
            IsolatedStorageSettings Settings = IsolatedStorageSettings.ApplicationSettings;
            // Only presence is checked, not content, so stored empty strings still count as a
            // login.
            if (Settings.Contains(u_Key)
                && Settings.Contains(k_Key)
                && Settings.Contains(v_Key)
                && Settings.Contains(y_Key))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        public static void UserLogout()
        {
            IsolatedStorageSettings Settings = IsolatedStorageSettings.ApplicationSettings;
            Settings.Remove(u_Key);
            Settings.Remove(k_Key);
            Settings.Remove(v_Key);
            Settings.Remove(y_Key);
        }

        /// <summary>
        /// 获取当前登录用户名
        /// </summary>
        /// <returns></returns>
        public static string GetUserName()
        {
            IsolatedStorageSettings Setting = IsolatedStorageSettings.ApplicationSettings;
            if (CheckIsUserLogin() == true)
            {
                // The stored u value is URL-decoded before it is returned, so "%20" comes back as
                // a space. An incomplete login gives an empty string.
                return System.Net.HttpUtility.UrlDecode(Setting[u_Key].ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取用户登录后的Cookie
        /// </summary>
        /// <returns></returns>
        public static CookieCollection GetUserLoginCookie()
        {
            // Returns null rather than an empty collection when any of the four values is missing,
            // so callers must check for null before attaching cookies.
            if (CheckIsUserLogin() == false)
                return null;
            IsolatedStorageSettings Setting = IsolatedStorageSettings.ApplicationSettings;

            CookieCollection cookies = new CookieCollection();
            // The four cookies carry the values RefreshLoginSession stored. No domain or path is
            // set on them here.
            cookies.Add(new Cookie("u", Setting[u_Key].ToString()));
            cookies.Add(new Cookie("k", Setting[k_Key].ToString()));
            cookies.Add(new Cookie("v", Setting[v_Key].ToString()));
            cookies.Add(new Cookie("YOUKUSESSID", Setting[y_Key].ToString()));
            return cookies;
        }

        /// <summary>
        /// 更新登录会话
        /// </summary>
        /// <param name="u"></param>
        /// <param name="k"></param>
        /// <param name="v"></param>
        /// <param name="y"></param>
        public static void RefreshLoginSession(string u, string k, string v, string y)
        {
            IsolatedStorageSettings Settings = IsolatedStorageSettings.ApplicationSettings;
            // Each value is overwritten if present and added otherwise, so a new login replaces
            // the previous session.
            if (Settings.Contains(u_Key))
                Settings[u_Key] = u;
            else
                Settings.Add(u_Key, u);
            if (Settings.Contains(k_Key))
                Settings[k_Key] = k;
            else
                Settings.Add(k_Key, k);
            if (Settings.Contains(v_Key))
                Settings[v_Key] = v;
            else
                Settings.Add(v_Key, v);
            if (Settings.Contains(y_Key))
                Settings[y_Key] = y;
            else
                Settings.Add(y_Key, y);
        }

        /// <summary>
        /// 更新登录会话
        /// </summary>
        /// <param name="u"></param>
        /// <param name="k"></param>
        /// <param name="v"></param>
        public static void RefreshLoginSession(string u, string k, string v)
        {
            // The session id is left untouched. After a logout, this overload alone cannot make
            // CheckIsUserLogin true, because y_Key stays missing.
            IsolatedStorageSettings Settings = IsolatedStorageSettings.ApplicationSettings;
            if (Settings.Contains(u_Key))
                Settings[u_Key] = u;
            else
                Settings.Add(u_Key, u);
            if (Settings.Contains(k_Key))
                Settings[k_Key] = k;
            else
                Settings.Add(k_Key, k);
            if (Settings.Contains(v_Key))
                Settings[v_Key] = v;
            else
                Settings.Add(v_Key, v);
        }

        /// <summary>
        /// 更新用户唯一标识
        /// </summary>
        public static void GetUuid()
        {
            string id;
            byte[] deviceId = null;
            object value;
            if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out value))
                deviceId = (byte[])value;
            // The raw device id bytes are base64-encoded into the deviceid parameter; a phone that
            // gives no device id sends it empty.
            id = deviceId == null ? string.Empty : Convert.ToBase64String(deviceId);
            // The query carries fixed pid, version and OS fields plus device details with spaces
            // stripped. Only deviceid is URL-encoded, because base64 can contain '+', '/' and '='.
            string url = "http://api.3g.galnetix.com/openapi-wireless/initial.xml?pid=YOUR_PARTNER_ID&ver=1.3.1&os=WindowsPhone&os_ver=" + Environment.OSVersion.Version.ToString().Replace(" ", "") + "&brand=" + DeviceStatus.DeviceManufacturer.Replace(" ", "") + "&btype=" + DeviceStatus.DeviceName.Replace(" ", "") + "&deviceid=" + HttpUtility.UrlEncode(id);
            if (DeviceNetworkInformation.CellularMobileOperator != "" && DeviceNetworkInformation.CellularMobileOperator != null)
            {
                url += "&operator=" + DeviceNetworkInformation.CellularMobileOperator.Replace(" ", "");
            }
            if (DeviceNetworkInformation.IsWiFiEnabled)
            {
                url += "&network=wifi";
            }
            else
            {
                url += "&network=mobile";
            }
            // Errors while creating or starting the request fall into the empty outer catch, so
            // the method returns with nothing stored.
            try
            {
                HttpWebRequest Request = (HttpWebRequest)HttpWebRequest.Create(url);
                Request.UserAgent = UserLoginSession.userAgent;
                Request.Method = "POST";
                // The request is sent as a POST with no body. The request itself is passed as the
                // state object so the callback can end it.
                Request.BeginGetResponse(ar =>
                {
                    HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
                    HttpWebResponse response = null;
                    try
                    {
                        response = (HttpWebResponse)request.EndGetResponse(ar);
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            var xdoc = XDocument.Load(response.GetResponseStream());
                            string uuid = xdoc.Root.Element("guid").Value;
                            // A guid is stored only when none exists yet, so the first successful
                            // registration wins and later calls change nothing.
                            if (!IsolatedStorageSettings.ApplicationSettings.Contains("UUID"))
                            {
                                IsolatedStorageSettings.ApplicationSettings["UUID"] = uuid;
                            }
                        }
                        response.Close();
                    }
                    catch
                    {
                        // Any failure here, such as a body that is not XML or a missing guid
                        // element, is dropped after the response is closed. Nothing is stored and
                        // no retry is made, so BuidUrlWithArgs sends no guid until a later call
                        // succeeds.
                        if (response != null)
                            response.Close();
                    }
                }, Request);
            }
            catch { }
        }

        /// <summary>
        /// 自定义用户代理
        /// </summary>
        //GalneTix;1.3.1;WindowsPhone;8.0.10211.0;NokiaLumia920
        public static string userAgent = "GalneTix" + ";" + "1.3.1" + ";" + "WindowsPhone" + ";" + Environment.OSVersion.Version.ToString().Replace(" ", "") + ";" + DeviceStatus.DeviceManufacturer.Replace(" ", "") + DeviceStatus.DeviceName.Replace(" ", "");
    }
}
