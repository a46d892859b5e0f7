/*
 * Holds one customer account as a data contract: login credentials, contact details, staff names,
 * shop counts and a chain of lifecycle dates, each bound to a snake_case serialized name. Besides
 * the parameterless constructor, the class offers a copy constructor and a field-by-field Equals.
 * Together they let a caller snapshot a record and later test whether anything in it changed. Both
 * walk the same thirty-three properties, so a property added to the class must be added to both,
 * or copies will drop it and comparisons will ignore it.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class CustomerMasterEntity
    {
        /// <summary>
        /// GroupMasterEntity and LogTableEntity carry a member with the same belmenia_id name.
        /// </summary>
        [DataMember(Name = "belmenia_id")]
        public string BelmeniaID { get; set; }

        [DataMember(Name = "belmenia_password")]
        public string BelmeniaPassword { get; set; }

        [DataMember(Name = "customer_name")]
        public string CustomerName { get; set; }

        /// <summary>
        /// ShopNum and ChangeShopNum are plain ints, so a missing value reads as 0, not null.
        /// </summary>
        [DataMember(Name = "shop_num")]
        public int ShopNum { get; set; }

        [DataMember(Name = "order_date")]
        public DateTime OrderDate { get; set; }

        [DataMember(Name = "change_shop_num")]
        public int ChangeShopNum { get; set; }

        [DataMember(Name = "customer_tantou_name")]
        public string CustomerTantouName { get; set; }

        [DataMember(Name = "customer_address")]
        public string CustomerAddress { get; set; }

        [DataMember(Name = "customer_tel")]
        public string CustomerTel { get; set; }

        [DataMember(Name = "customer_mail")]
        public string CustomerMail { get; set; }

        [DataMember(Name = "eigyo_tantou_name")]
        public string EigyoTantouName { get; set; }

        [DataMember(Name = "dairiten_name")]
        public string DairitenName { get; set; }

        /// <summary>
        /// The date properties are non-nullable DateTime, so an unset date is DateTime.MinValue and
        /// cannot be told apart from a stored minimum value.
        /// </summary>
        [DataMember(Name = "dounyu_date")]
        public DateTime DounyuDate { get; set; }

        [DataMember(Name = "kakunin_date")]
        public DateTime KakuninDate { get; set; }

        [DataMember(Name = "otameshi_end_date")]
        public DateTime OtameshiEndDate { get; set; }

        [DataMember(Name = "kakin_date")]
        public DateTime KakinDate { get; set; }

        [DataMember(Name = "touketsu_date")]
        public DateTime TouketsuDate { get; set; }

        [DataMember(Name = "ochi_date")]
        public DateTime OchiDate { get; set; }

        [DataMember(Name = "delete_date")]
        public DateTime DeleteDate { get; set; }

        [DataMember(Name = "ochi_tantou_name")]
        public string OchiTantouName { get; set; }

        [DataMember(Name = "delete_tantou_name")]
        public string DeleteTantouName { get; set; }

        [DataMember(Name = "pref_id")]
        public string PrefId { get; set; }

        [DataMember(Name = "eigyo_status")]
        public string EigyoStatus { get; set; }

        [DataMember(Name = "jyuchu_id")]
        public string JyuchuId { get; set; }

        [DataMember(Name = "next_end_date")]
        public DateTime NextEndDate { get; set; }

        [DataMember(Name = "houjin_name")]
        public string HoujinName { get; set; }

        /// <summary>
        /// The contact time bounds are kept as strings, so nothing here checks their format or that
        /// the start comes before the end.
        /// </summary>
        [DataMember(Name = "renraku_time_start")]
        public string RenrakuTimeStart { get; set; }

        [DataMember(Name = "renraku_time_end")]
        public string RenrakuTimeEnd { get; set; }

        [DataMember(Name = "syoukai_code")]
        public string SyoukaiCode { get; set; }

        [DataMember(Name = "oem_code")]
        public string OemCode { get; set; }

        [DataMember(Name = "csv_code")]
        public string CsvCode { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }

        public CustomerMasterEntity()
        {
        }

        /// <summary>
        /// Every property is either a string, which is immutable, or a value type, so the copy
        /// shares no mutable state with the source. A null argument throws NullReferenceException
        /// on the first assignment.
        /// </summary>
        public CustomerMasterEntity(CustomerMasterEntity prmCustomerInfo)
        {
            BelmeniaID = prmCustomerInfo.BelmeniaID;
            BelmeniaPassword = prmCustomerInfo.BelmeniaPassword;
            CustomerName = prmCustomerInfo.CustomerName;
            ShopNum = prmCustomerInfo.ShopNum;
            OrderDate = prmCustomerInfo.OrderDate;
            ChangeShopNum = prmCustomerInfo.ChangeShopNum;
            CustomerTantouName = prmCustomerInfo.CustomerTantouName;
            CustomerAddress = prmCustomerInfo.CustomerAddress;
            CustomerTel = prmCustomerInfo.CustomerTel;
            CustomerMail = prmCustomerInfo.CustomerMail;
            EigyoTantouName = prmCustomerInfo.EigyoTantouName;
            DairitenName = prmCustomerInfo.DairitenName;
            DounyuDate = prmCustomerInfo.DounyuDate;
            KakuninDate = prmCustomerInfo.KakuninDate;
            OtameshiEndDate = prmCustomerInfo.OtameshiEndDate;
            KakinDate = prmCustomerInfo.KakinDate;
            TouketsuDate = prmCustomerInfo.TouketsuDate;
            OchiDate = prmCustomerInfo.OchiDate;
            DeleteDate = prmCustomerInfo.DeleteDate;
            OchiTantouName = prmCustomerInfo.OchiTantouName;
            DeleteTantouName = prmCustomerInfo.DeleteTantouName;
            PrefId = prmCustomerInfo.PrefId;
            EigyoStatus = prmCustomerInfo.EigyoStatus;
            JyuchuId = prmCustomerInfo.JyuchuId;
            NextEndDate = prmCustomerInfo.NextEndDate;
            HoujinName = prmCustomerInfo.HoujinName;
            RenrakuTimeStart = prmCustomerInfo.RenrakuTimeStart;
            RenrakuTimeEnd = prmCustomerInfo.RenrakuTimeEnd;
            SyoukaiCode = prmCustomerInfo.SyoukaiCode;
            OemCode = prmCustomerInfo.OemCode;
            CsvCode = prmCustomerInfo.CsvCode;
            RegistDate = prmCustomerInfo.RegistDate;
            UpdateDate = prmCustomerInfo.UpdateDate;
        }

        /// <summary>
        /// Strings are compared with != by ordinal, case-sensitive value, and two nulls count as
        /// equal. DateTime values are compared by ticks only, so dates that differ only in Kind
        /// count as equal. For example, two copies that differ only in CustomerTel return false. A
        /// null argument throws. This overload does not override object.Equals or GetHashCode, so
        /// collections still use reference equality.
        /// </summary>
        public bool Equals(CustomerMasterEntity prmCustomerInfo)
        {
            bool isSame = true;

            if (BelmeniaID != prmCustomerInfo.BelmeniaID
                || BelmeniaPassword != prmCustomerInfo.BelmeniaPassword
                || CustomerName != prmCustomerInfo.CustomerName
                || ShopNum != prmCustomerInfo.ShopNum
                || OrderDate != prmCustomerInfo.OrderDate
                || ChangeShopNum != prmCustomerInfo.ChangeShopNum
                || CustomerTantouName != prmCustomerInfo.CustomerTantouName
                || CustomerAddress != prmCustomerInfo.CustomerAddress
                || CustomerTel != prmCustomerInfo.CustomerTel
                || CustomerMail != prmCustomerInfo.CustomerMail
                || EigyoTantouName != prmCustomerInfo.EigyoTantouName
                || DairitenName != prmCustomerInfo.DairitenName
                || DounyuDate != prmCustomerInfo.DounyuDate
                || KakuninDate != prmCustomerInfo.KakuninDate
                || OtameshiEndDate != prmCustomerInfo.OtameshiEndDate
                || KakinDate != prmCustomerInfo.KakinDate
                || TouketsuDate != prmCustomerInfo.TouketsuDate
                || OchiDate != prmCustomerInfo.OchiDate
                || DeleteDate != prmCustomerInfo.DeleteDate
                || OchiTantouName != prmCustomerInfo.OchiTantouName
                || DeleteTantouName != prmCustomerInfo.DeleteTantouName
                || PrefId != prmCustomerInfo.PrefId
                || EigyoStatus != prmCustomerInfo.EigyoStatus
                || JyuchuId != prmCustomerInfo.JyuchuId
                || NextEndDate != prmCustomerInfo.NextEndDate
                || HoujinName != prmCustomerInfo.HoujinName
                || RenrakuTimeStart != prmCustomerInfo.RenrakuTimeStart
                || RenrakuTimeEnd != prmCustomerInfo.RenrakuTimeEnd
                || SyoukaiCode != prmCustomerInfo.SyoukaiCode
                || OemCode != prmCustomerInfo.OemCode
                || CsvCode != prmCustomerInfo.CsvCode
                || RegistDate != prmCustomerInfo.RegistDate
                || UpdateDate != prmCustomerInfo.UpdateDate)
            {
                isSame = false;
            }

            return isSame;
        }
    }
}
