/*
 * Event arguments holding only a paging window, Offset and PageSize, both zero until set.
 */
using System;

namespace Galnetix.Online.EventArguments
{
    public class TopVideoArgs : EventArgs
    {
        public int Offset { get; set; }

        public int PageSize { get; set; }
    }
}
