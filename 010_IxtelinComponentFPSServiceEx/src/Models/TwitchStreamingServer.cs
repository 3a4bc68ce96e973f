/*
 * Describes one streaming server as a data-contract object: id, name, URL, whether it is selected
 * and available, and ping results. AveragePing is kept as a string, while Jitter is a double and
 * Count is an int.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    [System.Runtime.Serialization.DataContract]
    public class TwitchStreamingServer
    {
        /// <summary>
        /// IsSelected is stored on each server, so nothing here stops several servers from being
        /// marked selected at once.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool IsSelected { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }


        /// <summary>
        /// 此服务器是否可用?
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool Availability { get; set; }


        /// <summary>
        /// 服务器Url
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Url { get; set; }

        /// <summary>
        /// 延迟计算/平均值
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string AveragePing { get; set; }


        /// <summary>
        /// 计算几次
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Count { get; set; }


        /// <summary>
        /// Jitter-抖动 毫秒
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public double Jitter { get; set; }

    }
}
