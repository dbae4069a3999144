/*
 * Logistics class with only an empty constructor; it does not derive from LazadaBase.
 */
using Lazop.Api;
using UnionMallSync.Lazada.bean.product;
using Newtonsoft.Json;
using UnionMallBll;
using UnionMallSync.LazadaNew.Bean;

namespace UnionMallSync.LazadaNew
{
    class LazadaLogistics
    {
        public LazadaLogistics()
        { 
           

        }






    }

   







}
