using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    /// <summary>
    /// 特集
    /// </summary>
    [DataContract]
    public class TokusyuEntity : ITemplate
    {
        #region 列

        /// <summary>
        /// 店舗ID
        /// </summary>
        [DataMember(Name = "shop_id")]
        public long ShopID { get; set; }
        /// <summary>
        /// サブコンテンツID
        /// 特集ID
        /// </summary>
        [DataMember(Name = "sub_content_id")]
        public string SubContentID { get; set; }
        /// <summary>
        /// テンプレートID
        /// TEMPLATE_TOKUSYU_001
        /// TEMPLATE_TOKUSYU_002
        /// </summary>
        [DataMember(Name = "template_id")]
        public int TemplateID { get; set; }
        /// <summary>
        /// テンプレート名
        /// "特集１"
        /// "特集２"
        /// </summary>
        [DataMember(Name = "template_name")]
        public string TemplateName { get; set; }
        /// <summary>
        /// アイコンID
        /// </summary>
        [DataMember(Name = "icon_id")]
        public string IconID { get; set; }
        /// <summary>
        /// キャッチコピー
        /// </summary>
        [DataMember(Name = "catchcopy")]
        public string CatchCopy { get; set; }
        /// <summary>
        /// メイン画像
        /// base64
        /// </summary>
        [DataMember(Name = "main_image")]
        public string MainImage { get; set; }
        /// <summary>
        /// PR
        /// </summary>
        [DataMember(Name = "pr")]
        public string PR { get; set; }
        /// <summary>
        /// Spイメージ左
        /// base64
        /// </summary>
        [DataMember(Name = "sp_image_left")]
        public string ImageLeftSP { get; set; }
        /// <summary>
        /// Spイメージ中央
        /// base64
        /// </summary>
        [DataMember(Name = "sp_image_center")]
        public string ImageCenterSP { get; set; }
        /// <summary>
        /// Spイメージ右
        /// base64
        /// </summary>
        [DataMember(Name = "sp_image_right")]
        public string ImageRightSP { get; set; }
        /// <summary>
        /// Sp説明文左
        /// </summary>
        [DataMember(Name = "sp_caption_left")]
        public string CaptionLeftSP { get; set; }
        /// <summary>
        /// Sp説明文中央
        /// </summary>
        [DataMember(Name = "sp_caption_center")]
        public string CaptionCenterSP { get; set; }
        /// <summary>
        /// Sp説明文右
        /// </summary>
        [DataMember(Name = "sp_caption_right")]
        public string CaptionRightSP { get; set; }
        /// <summary>
        /// ボックス名
        /// </summary>
        [DataMember(Name = "box_name")]
        public string BoxName { get; set; }
        /// <summary>
        /// 画像５(テンプレ２のみ使用)
        /// base64
        /// </summary>
        [DataMember(Name = "image_5")]
        public string Image5 { get; set; }
        /// <summary>
        /// 画像６(テンプレ２のみ使用)
        /// base64
        /// </summary>
        [DataMember(Name = "image_6")]
        public string Image6 { get; set; }
        /// <summary>
        /// 画像７(テンプレ２のみ使用)
        /// base64
        /// </summary>
        [DataMember(Name = "image_7")]
        public string Image7 { get; set; }
        /// <summary>
        /// 画像８(テンプレ２のみ使用)
        /// base64
        /// </summary>
        [DataMember(Name = "image_8")]
        public string Image8 { get; set; }
        /// <summary>
        /// 画像９(テンプレ２のみ使用)
        /// base64
        /// </summary>
        [DataMember(Name = "image_9")]
        public string Image9 { get; set; }
        /// <summary>
        /// 画像１０(テンプレ２のみ使用)
        /// base64
        /// </summary>
        [DataMember(Name = "image_10")]
        public string Image10 { get; set; }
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
