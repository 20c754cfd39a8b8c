namespace Galnetix.Pattern
{
    /// <summary>
    /// The locator abstract class.
    /// </summary>
    public abstract class Locator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Locator"/> class.
        /// </summary>
        public Locator()
        {
            // Runs the override before a derived constructor body, so it must not rely on state
            // that body sets.
            CreateViewModels();
        }

        /// <summary>
        /// The CreateViewModels method, should be called in the constructor of this class.
        /// </summary>
        public virtual void CreateViewModels()
        {
        }
    }
}
