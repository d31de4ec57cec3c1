using System.Drawing;
using System.Globalization;
using CommonData;
using NewPocketControls;
using Xunit;

namespace TDA9.Tests
{
    // A norm chosen for a spectral parameter is a TMASK; MetPar puts its curve into the result
    // that the norm check reads.
    public class ChartNormTests
    {
        [Fact]
        public void SpectralResultTakesItsUpperNormFromTheMask()
        {
            TMASK mask = new TMASK("АЧХ", "300;3400;", "-10;-20;", 2, Color.LightBlue, true, CultureInfo.InvariantCulture);
            MeasParam param = new MeasParam(null, 1, mask, null, 1, 1, "");
            param.type_param = 1;
            param.Size_Param = 3;
            param.List_Attr[84] = new MeasParam.Attr { idx = 84 };
            param.List_Attr[238] = new MeasParam.Attr { idx = 238 };

            ResultParam res = MetPar.NewResult(param, false);

            Assert.Equal(2, res.sz_Norm_H);
            Assert.Equal(new float[] { 300, 3400 }, res.Norm_H_X);
            Assert.Equal(new float[] { -10, -20 }, res.Norm_H);
            Assert.Equal(3, res.Nrm.Length);
        }
    }
}
