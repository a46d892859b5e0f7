using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    /// <summary>
    /// 更新回数
    /// </summary>
    [DataContract]
    public class UpdateCountEntity
    {
        #region 列
        /// <summary>
        /// 店舗ID
        /// </summary>
        [DataMember(Name = "shop_id")]
        public long ShopID { get; set; }
        /// <summary>
        /// コンテンツID
        /// </summary>
        [DataMember(Name = "content_id")]
        public string ContentID { get; set; }
        /// <summary>
        /// 更新回数
        /// </summary>
        [DataMember(Name = "update_count")]
        public int Count { get; set; }
        /// <summary>
        /// 登録日
        /// </summary>
        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }
        /// <summary>
        /// 更新日
        /// </summary>
        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
        #endregion
    }
}
