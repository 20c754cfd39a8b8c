/*
 * Navigation options: first-load flag and pivot index.
 */
namespace Galnetix.ViewModels
{
    public class UserProfilePageViewModelArgs
    {
        public bool IsFirstLoadVideo { get; set; }

        public int PivotIndex { get; set; }
    }
}
