/*
 * Groups an item's product picture array with its per-colour picture list. The default array has
 * eight empty slots; the constructor keeps the caller's own array and list references.
 */
using System.Collections.Generic;

namespace UnionMallSync.DangDang
{
    /// <summary>
    /// 图片类6
    /// </summary>
    public class DangDangItemPic
    {

        public string[] productPic = new string[8];
        public List<DangDangColrPic> specialPicInfo;
        public DangDangItemPic() { }
        public DangDangItemPic(string[] pic, List<DangDangColrPic> colrPicList) {
            this.productPic = pic;
            this.specialPicInfo = colrPicList;
        }
    }
}
