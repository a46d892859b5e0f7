using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    /// <summary>
    /// 曜日マスタ
    /// </summary>
    [DataContract]
    public class YoubiMasterEntity
    {
        #region 列
        /// <summary>
        /// 曜日ID
        /// </summary>
        [DataMember(Name = "youbi_id")]
        public string YoubiID { get; set; }
        /// <summary>
        /// 曜日名
        /// </summary>
        [DataMember(Name = "youbi_name")]
        public string YoubiName { get; set; }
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
