/*
 * Event arguments carrying a paging window (Offset and PageSize) plus a Fields string.
 */
using System;

namespace Galnetix.Online.EventArguments
{
    public class FavoriteVideoArgs : EventArgs
    {
        public string Fields { get; set; }

        public int Offset { get; set; }

        public int PageSize { get; set; }
    }
}
