namespace Galnetix
{
    /// <summary>
    /// Gives XAML the AppResources strings ({Binding LocalizedResources.Key, Source={StaticResource
    /// LocalizedStrings}}): the AppResources constructor is internal, so XAML cannot create one.
    /// </summary>
    public class LocalizedStrings
    {
        private static readonly AppResources localizedResources = new AppResources();

        public AppResources LocalizedResources
        {
            get { return localizedResources; }
        }
    }
}
