namespace Galnetix.Pattern
{
    /// <summary>
    /// The cleanup interface which is used by the view model.
    /// </summary>
    internal interface ICleanup
    {
        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        void Cleanup();
    }
}
