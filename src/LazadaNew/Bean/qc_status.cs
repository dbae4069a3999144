/*
 * Field-only classes for the quality-check status of each seller SKU, and for a response that
 * carries image entries (url and hash code) and field-level errors.
 */
using System.Collections.Generic;

namespace UnionMallSync.LazadaNew.Bean
{
    public class LazadaQcStatus
    {
        public string seller_sku;
        public string status;
        public string data_changed;
        public string reason;
    }

    public class LazadaResponse
    {
        public List<ResponseImage> images;
        public List<ResponseError> errors;
    }

    public class ResponseImage
    {
        public string url;
        public string hash_code;
    }

    public class ResponseError
    {
        public string field;
        public string msg;
    }
}
