/*
 * Event-argument types that carry string ids, plus a title, for detail-page updates and deleted
 * videos.
 */
using System;

namespace Galnetix.Models
{
    public class DetailPageUpdateArgs : EventArgs
    {
        public string ShowId { get; set; }
        public string VideoId { get; set; }
        public string VideoTitle { get; set; }
    }

    public class MyVideoDeleteArgs : EventArgs
    {
        public string VideoId { get; set; }
    }
}
