/*
 * Describes one entry of a Commodity's Credits array: a commodity identified by key, id and
 * category, with an item type, a mapped value and a quantity.
 */
namespace Cymetec.GDK {
    public class CommodityCreditItem {
        public string CommodityKey = "InvalidCommodityKey";

        public string CommodityCategoryName = "InvalidCommodityCategoryName";
        /// <summary>
        /// Every int field here starts at -1 rather than 0.
        /// </summary>
        public int CommodityCategoryId = -1;

        public string Name = "InvalidName";
        public int CommodityId = -1;

        public int ItemType = -1;

        public int MappedValue = -1;
        public int Quantity = -1;

        public CommodityCreditItem() {
        }

        /// <summary>
        /// Copies all eight fields; they are strings and ints, so the copy shares no mutable state
        /// with the source.
        /// </summary>
        public CommodityCreditItem(CommodityCreditItem commodityCreditItem) {
            MappedValue = commodityCreditItem.MappedValue;
            Quantity = commodityCreditItem.Quantity;
            CommodityKey = commodityCreditItem.CommodityKey;
            ItemType = commodityCreditItem.ItemType;
            CommodityId = commodityCreditItem.CommodityId;
            CommodityCategoryName = commodityCreditItem.CommodityCategoryName;
            Name = commodityCreditItem.Name;
            CommodityCategoryId = commodityCreditItem.CommodityCategoryId;
        }
    }
}
