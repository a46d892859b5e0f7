using System;

namespace ValriTia
{
    /// <summary>
    /// テンプレートの共通インターフェース
    /// </summary>
    public interface ITemplate
    {
        /// <summary>
        /// ショップID
        /// </summary>
        long ShopID { get; set; }
        /// <summary>
        /// サブコンテンツID
        /// </summary>
        string SubContentID { get; set; }
        /// <summary>
        /// テンプレートID
        /// </summary>
        int TemplateID { get; set; }
        /// <summary>
        /// テンプレート名
        /// </summary>
        string TemplateName { get; set; }
        /// <summary>
        /// 登録日
        /// </summary>
        DateTime RegistDate { get; set; }
        /// <summary>
        /// 更新日
        /// </summary>
        DateTime UpdateDate { get; set; }
    }
}
