/*
 * A plain argument holder with a single pivot index property.
 */
using Galnetix.Models;

namespace Galnetix.ViewModels
{
    public class LocalVideoPageViewModelArgs
    {
        /// <summary>
        /// 控制pivot切换
        /// </summary>
        public int PivotIndex { get; set; }
    }
}
