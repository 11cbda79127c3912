/*
 * Fixed-layout sample record: a 100-character sample key, an int test-type code and a long save
 * time, packed with no padding.
 */
using System;
using System.Runtime.InteropServices;

namespace LandeTo
{
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CollSampleInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string strSampleKey;     // 標本號

        // 檢查項目，1-Normal/2-CBC/3-Body/4-CBC+Body */ 
        public int nTestType;
        // 保存標本時間
        public long nSaveDate;
    }
}
