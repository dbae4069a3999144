/*
 * Lists nine kinds of incremental update with explicit int codes from 0 to 8, so each code stays
 * the same if the members are reordered.
 */
namespace UnionMallSync.Taobao {
    public enum IncrementUpdateType : int {
        
        shop_same_style = 0,
        
        sell_points = 1,
        
        title = 2,
        
        wap_desc = 3,
        
        description = 4,
        
        vertical_image = 5,
        
        seller_cids = 6,
        
        after_sale_id = 7,
        
        sku = 8,
    }
}
