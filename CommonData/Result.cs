/*
 * Pairs a parameter id and a newness flag with its ResultParam value.
 */
using System;

namespace CommonData
{
    public struct Result
    {
        public int id_param;
        public bool isNew;
        public ResultParam Res;
    }
}
