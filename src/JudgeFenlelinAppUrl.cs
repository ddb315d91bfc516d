using System.Net.Http;
using static TelbeLia.DomainListModel;

namespace TelbeLia
{
    /// <summary>
    /// Result of checking an entered address: Message says how the check ended, and Model holds the
    /// app's entry when it was added.
    /// </summary>
    public class JudgeFenlelinAppUrlResult
    {
        public CreateFenlelinWebAppMessage Message { get; set; }
        /// <summary>
        /// Expected to be set only when Message is WebAppAddedSucceed.
        /// </summary>
        public DomainListModel Model { get; set; }
    }

    /// <summary>
    /// Exactly one of these describes each check outcome.
    /// </summary>
    public enum CreateFenlelinWebAppMessage
    {
        /// <summary>
        /// APP不是Fenlelin创建的
        /// </summary>
        AppIsNotCreatedByFenlelin,

        /// <summary>
        /// Fenlelin服务端未运行
        /// </summary>
        FenlelinServerIsNotStarted,

        /// <summary>
        /// 需要更新服务端
        /// </summary>
        UpdateFenlelinServer,

        /// <summary>
        /// 应用添加成功
        /// </summary>
        WebAppAddedSucceed,

        /// <summary>
        /// 网络超时
        /// </summary>
        ConnectTimeOut,

        /// <summary>
        /// Url无效
        /// </summary>
        InvalidUrl,

        /// <summary>
        /// 无效的Url格式
        /// </summary>
        InvalidUrlFormat,

        /// <summary>
        /// 地址为空
        /// </summary>
        EmptyAddress
    }
}
