/*
 * Checks that a spectrum given to Calc.SetResult is marked point by point against the two masks of
 * its parameter. The parameter is registered under id 7 in the global Setting.MeasParamValues and
 * bound to the result name in MetPar.Val, and the flags are then read back from that same Result.
 */
using System.Collections;
using System.Drawing;
using System.Globalization;
using CommonData;
using Meter;
using NewPocketControls;
using Xunit;

namespace TDA9.Tests
{
    // The norms chosen for a spectral parameter are TMASKs. MetPar puts their curves into the
    // result, and the meter's norm check marks the points of a spectrum against them.
    public class ChartNormTests
    {
        [Fact]
        public void PointsAboveTheUpperMaskOrBelowTheLowerFailTheNorm()
        {
            TMASK upper = new TMASK("АЧХ", "300;3400;", "-10;-20;", 2, Color.LightBlue, true, CultureInfo.InvariantCulture);
            TMASK lower = new TMASK("Мин", "300;3400;", "-40;-40;", 2, Color.LightPink, false, CultureInfo.InvariantCulture);
            MeasParam param = new MeasParam(null, 1, upper, lower, 1, 1, "");
            param.type_param = 1;
            param.Size_Param = 4;
            param.List_Attr[84] = new MeasParam.Attr { idx = 84 };
            param.List_Attr[85] = new MeasParam.Attr { idx = 85 };
            param.List_Attr[238] = new MeasParam.Attr { idx = 238 };
            Setting.bStartScn = false;
            Setting.MeasParamValues = new Hashtable();
            Setting.MeasParamValues[7] = param;
            // MetPar.Val is static, so results left by other tests are cleared first.
            MetPar.Val.Clear();
            MetPar.Val["Spectr_dBm_25Hz"] = new Result { id_param = 7, Res = MetPar.NewResult(param, false) };

            // Between its -10 and -20 points the upper curve lies below 0 dB and above -20, so 0
            // dB at 2000 Hz is over it while -30 at 1000 Hz and -20 at 2500 Hz are under it. -45
            // at 3000 Hz lies under the flat -40 lower mask.
            Calc.SetResult("Spectr_dBm_25Hz", "", new float[] { -30, 0, -20, -45 }, new float[] { 1000, 2000, 2500, 3000 });

            ResultParam res = ((Result)MetPar.Val["Spectr_dBm_25Hz"]).Res;
            Assert.Equal(new[] { NORM.NORM_OK, NORM.NORM_FAIL, NORM.NORM_OK, NORM.NORM_FAIL }, res.Nrm);
            // One failing point fails the whole result.
            Assert.Equal(NORM.NORM_FAIL, res.Nrm_All);
        }
    }
}
