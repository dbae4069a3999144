/*
 * Finance wrapper for one market; so far it only passes the market to LazadaBase.
 */
using Lazop.Api;
using UnionMallSync.Lazada.bean.product;
using Newtonsoft.Json;
using UnionMallBll;
using UnionMallSync.LazadaNew.Bean;

namespace UnionMallSync.LazadaNew
{
    public class LazadaFinance:LazadaBase
    { public LazadaFinance(string market):base(market)
        {
           

        }



     
     

       
    }

   







}
