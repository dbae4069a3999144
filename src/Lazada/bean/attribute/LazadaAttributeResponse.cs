/*
 * Models the reply to a product-attribute query. The wrapper is filled as either a SuccessResponse
 * or an ErrorResponse. A SuccessResponse holds a Head and a list of BodyItem attributes, each with
 * Option objects. An ErrorResponse holds a Head carrying the error code, message and type. Unlike
 * AttributeBody, options here are objects with a name field rather than plain strings. The error
 * Body is typed as object, so whatever JSON arrives there is kept without a fixed shape.
 */
using System.Collections.Generic;

namespace UnionMallSync.Lazada.bean.attribute
{
    /// <summary>
    /// 属性返回实体
    /// </summary>
    public class LazadaAttributeResponse
    {
        /// <summary>
        /// 成功返回
        /// </summary>
        public SuccessResponse SuccessResponse { get; set; }

        /// <summary>
        /// 错误返回
        /// </summary>
        public ErrorResponse ErrorResponse { get; set; }
    }

    /// <summary>
    /// 成功返回的Head
    /// </summary>
    public class SuccessResponseHead
    {
        public string RequestAction { get; set; }
        public string RequestId { get; set; }
        public string ResponseType { get; set; }
        public string Timestamp { get; set; }
    }

    /// <summary>
    /// 错误或者成功返回的Head
    /// </summary>
    public class ErrorResponseHead
    {

        /// <summary>
        /// These error fields exist only on the error head; the success head has none of them.
        /// </summary>
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorType { get; set; }
        public string RequestAction { get; set; }

    }

    /// <summary>
    /// 成功返回的body
    /// </summary>
    public class BodyItem
    {

        /// <summary>
        /// 属性类型 普通或sku
        /// </summary>
        public string attributeType { get; set; }
        public string inputType { get; set; }
        /// <summary>
        /// Read as an integer flag rather than a bool, so the JSON value must be numeric.
        /// </summary>
        public int isMandatory { get; set; }//是否必填
        public string label { get; set; }
        public string name { get; set; }//属性名称
        public List<Option> options { get; set; }
    }

    /// <summary>
    /// 成功返回body中属性实体类
    /// </summary>
    public class Option
    {
        /// <summary>
        /// 属性说明
        /// </summary>
        public string name { get; set; }
    }

    /// <summary>
    /// 成功返回实体类
    /// </summary>
    public class SuccessResponse
    {
        public SuccessResponseHead Head { get; set; }
        public List<BodyItem> Body { get; set; }
    }

    /// <summary>
    /// 错误返回实体类
    /// </summary>
    public class ErrorResponse
    {
        public object Body { get; set; }
        public ErrorResponseHead Head { get; set; }
    }
}
