/*
 * Builds one table row of display strings, X, Y, norm, MO and SKO, from position i of a
 * ResultParam's arrays. Each number is formatted with the Russian culture, using a format string
 * looked up in the fmt hashtable under a fixed integer key. An array value equal to -1e+08f is
 * shown as Setting.strNoMeters instead. The two simpler constructors accept ready values and set
 * only X and Y.
 */
namespace CommonData
{
    public class TGraphParamToTable
    {
        private string _strX;
        private string _strY;
        private string _strNorm;
        private string _strMO;
        private string _strSKO;

        /// <summary>
        /// Each array that is read is cast to float[], so a differently typed array throws here. A
        /// missing fmt key also throws, because the Hashtable returns null and ToString is called
        /// on it. NORM, MO and SKO stay null when their size field is zero.
        /// </summary>
        public TGraphParamToTable(ResultParam param, int i, System.Collections.Hashtable fmt)
        {
            string strFormat;

            // X
            strFormat = fmt[240].ToString();
            _strX = ((float[])param.X)[i].ToString(strFormat, Setting.cultureRus);

            // Y
            if (param.sz_Dopusk_Dn > 0)
            {
                strFormat = fmt[509].ToString();
                if (((float[])param.Dopusk_Dn)[i] == -1e+08f)
                {
                    _strY = Setting.strNoMeters;
                }
                else
                {
                    _strY = ((float[])param.Dopusk_Dn)[i].ToString(strFormat, Setting.cultureRus);
                }
            }
            else if (param.sz_Dopusk_Up > 0)
            {
                strFormat = fmt[507].ToString();
                if (((float[])param.Dopusk_Up)[i] == -1e+08f)
                {
                    _strY = Setting.strNoMeters;
                }
                else
                {
                    _strY = ((float[])param.Dopusk_Up)[i].ToString(strFormat, Setting.cultureRus);
                }
            }
            else
            {
                strFormat = fmt[86].ToString();
                if (((float[])param.Val)[i] == -1e+08f)
                {
                    _strY = Setting.strNoMeters;
                }
                else
                {
                    _strY = ((float[])param.Val)[i].ToString(strFormat, Setting.cultureRus);
                }
            }

            // Norm
            if (param.sz_Norm > 0)
            {
                // The norm entry maps three ways: a value of zero gives the no-data text,
                // NORM.IsOk gives Setting.strnorma, and any other value gives Setting.strNOnorma.
                if ((int)param.Nrm[i] == 0)
                {
                    _strNorm = Setting.strNoMeters;
                }
                else if (param.Nrm[i] == CommonData.NORM.IsOk)
                {
                    _strNorm = Setting.strnorma;
                }
                else
                {
                    _strNorm = Setting.strNOnorma;
                }
            }

            // MO
            if (param.sz_MO > 0)
            {
                strFormat = fmt[241].ToString();
                if (((float[])param.MO)[i] == -1e+08f)
                {
                    _strMO = Setting.strNoMeters;
                }
                else
                {
                    _strMO = ((float[])param.MO)[i].ToString(strFormat, Setting.cultureRus);
                }
            }

            // SKO
            if (param.sz_SKO > 0)
            {
                strFormat = fmt[242].ToString();
                if (((float[])param.SKO)[i] == -1e+08f)
                {
                    _strSKO = Setting.strNoMeters;
                }
                else
                {
                    _strSKO = ((float[])param.SKO)[i].ToString(strFormat, Setting.cultureRus);
                }
            }
        }

        /// <summary>
        /// Only X and Y are set here, so NORM, MO and SKO return null.
        /// </summary>
        public TGraphParamToTable(float X, string fmt_X, float Y, string fmt_Y)
        {
            _strX = X.ToString(fmt_X, Setting.cultureRus);
            _strY = Y.ToString(fmt_Y, Setting.cultureRus);
        }

        /// <summary>
        /// The strings are stored unchanged, with no formatting or sentinel check.
        /// </summary>
        public TGraphParamToTable(string X, string Y)
        {
            _strX = X;
            _strY = Y;
        }

        /// <summary>
        /// X and Y can be overwritten after construction. NORM, MO and SKO are read-only.
        /// </summary>
        public string x
        {
            get => _strX;
            set => _strX = value;
        }

        public string y
        {
            get => _strY;
            set => _strY = value;
        }

        public string NORM => _strNorm;
        public string MO => _strMO;
        public string SKO => _strSKO;
    }
}
