/*
 * Holds the HiTao mall ID used for its mail-role lookups.
 */
using System;

namespace UnionMallSync.HiTao
{
    public class HiTaoSetting
    {
        public static String UNION_MALL_ID = "HiTao";
    }
}
