/*
 * Event arguments bundling a feedback submission with device and client details; every property is
 * a string with no default, so any value left unset stays null.
 */
using System;

namespace Galnetix.Online.EventArguments
{
    public class FeedbackArgs : EventArgs
    {
        public string FeedbackItems { get; set; }
        public string Guid { get; set; }
        public string IMEI { get; set; }
        public string MAC { get; set; }
        public string DeviceId { get; set; }
        public string UUId { get; set; }
        public string Description { get; set; }
        public string ContactInfo { get; set; }
        public string Brand { get; set; }
        public string BType { get; set; }
        public string OS { get; set; }
        /// <summary>
        /// Width and Height are strings rather than numbers, so a caller must convert them before
        /// using them as numbers.
        /// </summary>
        public string Width { get; set; }
        public string Height { get; set; }
        public string Mobile { get; set; }
        public string Operator { get; set; }
        public string Version { get; set; }
        public string ClientActiveTime { get; set; }
        public string UserName { get; set; }
    }
}
