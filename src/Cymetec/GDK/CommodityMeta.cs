/*
 * Parses a commodity's metadata JSON for its content URL and derives from it whether there is
 * content to download.
 */
using System;
using Cymetec.GDK;
using Cymetec.GDK.Extensions;

namespace Cymetec.GDK
{
    public class CommodityMeta
    {

        public String Core_ContentUrl;
        public bool HasDownloadableContent;

        public CommodityMeta() { }

        public CommodityMeta(String metaData)
        {
            try
            {
                // Empty input and the JSON literal null both leave the fields at their defaults.
                if (!String.IsNullOrEmpty(metaData) && metaData != "null")
                {
                    CommodityMeta cMeta = metaData.Deserialize<CommodityMeta>();
                    this.Core_ContentUrl = cMeta.Core_ContentUrl;
                    // The flag comes from the URL, not from the JSON: any non-empty URL sets it.
                    this.HasDownloadableContent = !String.IsNullOrEmpty(this.Core_ContentUrl);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                Logger.LogError(string.Format("CommodityMeta: failed to parse meta data:\n{0}", metaData), Logger.Channel.DEBUG);
            }
        }

    }
}
