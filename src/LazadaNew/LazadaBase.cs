/*
 * Shared base for the market-specific Lazada API wrappers. It keeps the market code given at
 * construction. Each read of Client builds a new HMAC-signed LazopClient for that market's
 * endpoint, and each read of AccessToken fetches the market's token through LazadaSetting.
 * Subclasses pass both values to Execute on every call.
 */
using System.Runtime.CompilerServices;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using UnionMallBll;
using UnionMallEntity;
using Lazop.Api;

namespace UnionMallSync.LazadaNew
{
    public class LazadaBase
    {
        protected string Market
        {
            get { return _market; }
        }

        protected string _market = string.Empty;



        public LazadaBase(string market)
        {
            _market = market;
        }




        protected LazopClient Client
        {
            get
            {
                string url = LazadaSetting.Instance.GetLazadaUrlByMarket(_market);

                LazopClient client = new LazopClient(url, LazadaSetting.Instance.AppKey, LazadaSetting.Instance.AppSecret);
                client.SetSignMethod("hmac");

                return client;
            }
        }
        protected string AccessToken
        { get { return LazadaSetting.Instance.GetAccessTokenByDB(_market); ; } }
    }

}
