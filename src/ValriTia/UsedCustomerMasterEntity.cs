using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    /// <summary>
    /// 利用顧客マスタ
    /// </summary>
    [DataContract]
    public class UsedCustomerMasterEntity
    {
        #region 列
        /// <summary>
        /// BelmeniaID
        /// </summary>
        [DataMember(Name = "belmenia_id")]
        public string BelmeniaID { get; set; }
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
