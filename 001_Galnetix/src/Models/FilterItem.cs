namespace Galnetix.Models
{
    /// <summary>
    /// One value of a channel's filter, e.g. the value "大陆" of the category "area".
    /// </summary>
    public class FilterItem
    {
        public string Value { get; set; }

        /// <summary>
        /// The category the value belongs to (the server's cat).
        /// </summary>
        public string Filter { get; set; }
    }
}
