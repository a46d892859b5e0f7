/*
 * Holds the three values of a template information request, and the Newtonsoft.Json JsonProperty
 * attributes write them under the keys shop_id, sub_content_id and template_id when the object is
 * serialized.
 */
using System.Web;

using Newtonsoft.Json;

namespace ValriTia
{
    /// <summary>
    /// テンプレート情報リクエストJSONシリアライズ用
    /// </summary>
    public class TemplateRequestData
    {
        /// <summary>
        /// shop_id
        /// </summary>
        [JsonProperty(PropertyName = "shop_id")]
        public long ShopID { get; set; }

        /// <summary>
        /// sub_content_id
        /// </summary>
        [JsonProperty(PropertyName = "sub_content_id")]
        public string SubContentID { get; set; }

        /// <summary>
        /// template_id
        /// </summary>
        [JsonProperty(PropertyName = "template_id")]
        public int TemplateID { get; set; }

        /// <summary>
        /// TemplateRequestData
        /// </summary>
        /// <param name="prmShopId">shop_id</param>
        /// <param name="prmSubContentId">sub_content_id</param>
        /// <param name="prmTemplateId">template_id</param>
        public TemplateRequestData(long prmShopId, string prmSubContentId, int prmTemplateId)
        {
            // The constructor copies the values unchanged; a null prmSubContentId stays null and
            // is written as a JSON null under the default serializer settings.
            this.ShopID = prmShopId;
            this.SubContentID = prmSubContentId;
            this.TemplateID = prmTemplateId;
        }
    }
}
