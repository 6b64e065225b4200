// Stand-in for the maker's PC-upgrade offers in TS.Common (outside code, shop server): no account is authorised and no goods are offered.
using System.Collections.Generic;
using LibcurlCLR;
using TS.Base;

namespace TS.Common.Helper
{
    public class GoodsAuthInfo
    {
        public GoodsAuth Auth_unit { get; set; }
    }

    /// <summary>One offer asked for: product id, goods id and campaign id.</summary>
    public class GoodsInfoParam
    {
        public int Pid { get; set; }
        public int Id { get; set; }
        public int Act_id { get; set; }
    }

    /// <summary>A goods item: its id and whether it is sold (TSConfig.json), its authorisation and price (shop).</summary>
    public class GoodsInfo
    {
        public int GoodsId { get; set; }
        public bool IsUsed { get; set; }
        public GoodsAuth AuthField { get; set; }
        public string Currency { get; set; }
        public string CurrencySymbol { get; set; }
        public string TotalPrice { get; set; }
        public string BuyLink { get; set; }
    }

    public class PCUpgradeHelper
    {
        public static PCUpgradeHelper Instance { get; } = new PCUpgradeHelper();

        /// <summary>The shop is not asked, so the request client and logger go unused.</summary>
        public void Init(IHttpRequestBase httpRequest, ILogBase log)
        {
        }

        public GoodsAuthInfo GetGoodsAuth(int[] pids, string email) => new GoodsAuthInfo { Auth_unit = GoodsAuth.None };

        public List<GoodsInfo> GetGoodsInfo(List<GoodsInfoParam> condition) => new List<GoodsInfo>();
    }
}
