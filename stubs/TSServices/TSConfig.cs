// Stand-in for the maker's product-config library (TS.Common.Helper.TSConfig): reads the goods of the main product and of a sub-product from TSConfig.json with Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TS.Common.Helper.TSConfig
{
    /// <summary>The goods of one language: product id, currency, description and goods ids.</summary>
    public class GoodsConfigInfo
    {
        public string Language { get; set; }
        public int PID { get; set; }
        public string Currency { get; set; }
        public string Description { get; set; }
        public List<GoodsInfo> GoodsInfos { get; set; }
    }

    public static class TSConfig
    {
        /// <summary>The main product's goods: the GoodsConfigInfos at the top of TSConfig.json.</summary>
        public class MainProductGoodsConfig
        {
            public List<GoodsConfigInfo> GoodsConfigInfos { get; set; }

            /// <summary>Null when the file is missing or is not JSON of this shape.</summary>
            public static MainProductGoodsConfig ParseJson(string path)
            {
                try
                {
                    return File.Exists(path) ? JsonConvert.DeserializeObject<MainProductGoodsConfig>(File.ReadAllText(path)) : null;
                }
                catch (JsonException)
                {
                    return null;
                }
            }
        }
    }

    /// <summary>A sub-product's name and goods, kept in TSConfig.json under the sub-product's key.</summary>
    public class SubProductGoodsConfig
    {
        public string ProductName { get; set; }
        public List<GoodsConfigInfo> GoodsConfigInfos { get; set; }
    }

    public class TsConfigSubProductService
    {
        public SubProductGoodsConfig ReadSubProductConfigByKey(string path, string key) =>
            JObject.Parse(File.ReadAllText(path))[key]?.ToObject<SubProductGoodsConfig>();
    }
}
