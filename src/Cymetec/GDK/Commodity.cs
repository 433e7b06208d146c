/*
 * Holds one purchasable store entry as plain public fields and derives content-download details
 * from its Metadata dictionary on demand. The first get or set of ContentUrl or
 * HasDownloadableContent serializes Metadata to JSON, parses it into a CommodityMeta that is then
 * kept, and copies its URL and download flag into private fields. After that first access, later
 * changes to Metadata are not seen. The copy constructor also copies the load flag and cached
 * meta, so a copy of an already loaded commodity never derives them again.
 */
using System;
using System.Collections.Generic;
using Cymetec.GDK.Extensions;

namespace Cymetec.GDK {
    public class Commodity {
        public string Sku = "InvalidSKU";
        public decimal Price = 1;
        public int Quantity;
        public string LocalizedPrice = "LocalizedPrice";
        public string Name = "InvalidName";

        public string DenominationCommodityKey = "InvalidDenominationComodityKey";
        public string DenominationCommodityName = "InvalidDenominationComodityName";
        public int DenonimationCommodityId;

        public CommodityCreditItem[] Credits;
        public int SortOrder;

        public string CommodityKey = "InvalidCommodityKey";
        public string CommodityCategoryName = "InvalidCommodityCategoryName";
        public int CommodityCategoryId;

        public int CommodityId;
        public int CommodityPriceId;
        public int ItemType;
        public string IAPSku = "InvalidIAPSku";
        public int PriceCategoryId;
        /// <summary>
        /// The path to the bundle named with 'Content_{CategoryName}' that
        /// should be downloaded. This is null if the item doesn't have
        /// any content to download.
        /// </summary>
        public string ContentPath;
        public Dictionary<string,object> Metadata;
        /*
         * Derived/Computed Values
         */
        private String _ContentUrl;
        /// <summary>
        /// Null until the first population; after it this always holds a value, which the cast in
        /// the HasDownloadableContent getter relies on.
        /// </summary>
        private bool? _HasDownloadableContent;


        /*
         * Internal
         */
        private bool _IsCommodityMetaLoaded = false;
        private CommodityMeta _CommodityMeta;


        public Commodity( )
		{
		}

		/// <summary>
		/// Reference fields such as Credits, Metadata and the cached meta are copied as references,
		/// so the copy shares those objects with the source.
		/// </summary>
		public Commodity( Commodity commodity )
		{
			Quantity = commodity.Quantity;
			Sku = commodity.Sku;
			LocalizedPrice = commodity.LocalizedPrice;
			Price = commodity.Price;
			Name = commodity.Name;
			DenominationCommodityKey = commodity.DenominationCommodityKey;
			DenominationCommodityName = commodity.DenominationCommodityName;
			DenonimationCommodityId = commodity.DenonimationCommodityId;
			Credits = commodity.Credits;
			SortOrder = commodity.SortOrder;
			CommodityKey = commodity.CommodityKey;
			CommodityCategoryName = commodity.CommodityCategoryName;
			CommodityCategoryId = commodity.CommodityCategoryId;
			CommodityId = commodity.CommodityId;
			CommodityPriceId = commodity.CommodityPriceId;
			ItemType = commodity.ItemType;
            IAPSku = commodity.IAPSku;
            PriceCategoryId = commodity.PriceCategoryId;
            ContentPath = commodity.ContentPath;
            Metadata = commodity.Metadata;
            Credits = commodity.Credits;

            _ContentUrl = commodity._ContentUrl;
            _HasDownloadableContent = commodity._HasDownloadableContent;

            _IsCommodityMetaLoaded = commodity._IsCommodityMetaLoaded;
            _CommodityMeta = commodity._CommodityMeta;
		}

        public string ContentUrl
        {
            get
            {
                if (!this._IsCommodityMetaLoaded)
                {
                    PopulateFromCommodityMeta();
                    this._IsCommodityMetaLoaded = true;
                }
                return this._ContentUrl;
            }
            set
            {
                // Population runs before the assignment so that the value set here is not
                // overwritten by a later first read.
                if (!this._IsCommodityMetaLoaded)
                {
                    PopulateFromCommodityMeta();
                    this._IsCommodityMetaLoaded = true;
                }
                this._ContentUrl = value;
            }
        }

        public bool HasDownloadableContent
        {
            get
            {
                if (!this._IsCommodityMetaLoaded)
                {
                    PopulateFromCommodityMeta();
                    this._IsCommodityMetaLoaded = true;
                }
                return (bool)this._HasDownloadableContent;
            }
            set
            {
                if (!this._IsCommodityMetaLoaded)
                {
                    PopulateFromCommodityMeta();
                    this._IsCommodityMetaLoaded = true;
                }
                this._HasDownloadableContent = value;
            }
        }

        /// <summary>
        /// Populates the Computed Values setup from meta data, if meta data is
        /// valid.  Valid computed fields from meta data are:
        /// 
        /// [ Computed value ] -> [ Meta data corresponding key ]
        /// Core_ContentUrl      -> ContentUrl with _ContentUrl
        /// HasDownloadableContent -> Computed from Core_ContentUrl
        /// </summary>
        private void PopulateFromCommodityMeta()
        {
            // The parsed meta is built once and reused; an empty serialization gives a default
            // meta, whose URL is null and whose flag is false.
            if (this._CommodityMeta == null)
            {
                string metaJSON = this.Metadata.Serialize();
                if (!string.IsNullOrEmpty(metaJSON))
                    this._CommodityMeta = new CommodityMeta(metaJSON);
                else
                    this._CommodityMeta = new CommodityMeta();
            }
			this._ContentUrl = this._CommodityMeta.Core_ContentUrl;
			this._HasDownloadableContent = this._CommodityMeta.HasDownloadableContent;

        }



        /// <summary>
        /// Splits ContentUrl on '/' and returns the first segment that parses as an Int32, or -1 if
        /// the URL is null, empty or has no numeric segment. For example, bundles/ios/12/hats
        /// yields 12, and a signed segment such as -3 also parses. Reading ContentUrl here can
        /// trigger the first population.
        /// </summary>
        public int GetContentUrlVersion()
        {
            if (!string.IsNullOrEmpty(this.ContentUrl))
            {
                foreach (string s in this.ContentUrl.Split('/'))
                {
                    int val;
                    if (Int32.TryParse(s, out val))
                        return val;
                }
            }
            return -1;
        }
    }
}
