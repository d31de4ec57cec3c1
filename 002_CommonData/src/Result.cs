using System;

namespace CommonData
{
    /// <summary>
    /// One result of a measured parameter; isNew marks it as not yet consumed.
    /// </summary>
    public struct Result
    {
        public int id_param;
        public bool isNew;
        public ResultParam Res;
    }

    public struct ResultParam
    {
        /// <summary>
        /// Object fields hold arrays of untyped element type; each paired sz_ field gives its
        /// element count.
        /// </summary>
        public object ViewVal;
        public int sz_X;
        public Object X;
        public int sz_Val;
        public Object Val;

        public int sz_Norm_L;
        public Object Norm_L_X;
        public Object Norm_L;
        public Object Norm_H_X;
        public int sz_Norm_H;
        public Object Norm_H;

        /// <summary>
        /// Count of entries in Nrm, one norm status per value.
        /// </summary>
        public int sz_Norm;
        public NORM[] Nrm;

        public int sz_SKO;
        public Object SKO;
        public int sz_MO;
        public Object MO;

        public int sz_Dopusk_Up;
        public Object Dopusk_Up;
        public int sz_Dopusk_Dn;
        public Object Dopusk_Dn;

        public NORM Nrm_All_R;
        public NORM Nrm_All;
        public int Class_All;
        public int Class_All_R;
        public Object Cnt;

    }
}
