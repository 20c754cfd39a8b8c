/*
 * Event arguments carrying a single Guid string and nothing else.
 */
using System;

namespace Galnetix.Online.EventArguments
{
    public class PosterArgs : EventArgs
    {
        public string Guid { get; set; }
    }
}
