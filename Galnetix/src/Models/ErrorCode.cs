namespace Galnetix.Models
{
    /// <summary>
    /// Codes of ResultState.Code that the view models tell apart.
    /// </summary>
    public enum ErrorCode
    {
        Disconnect = -2,    //网络连接错误
        Other = -1          //请求未能发出
    }
}
