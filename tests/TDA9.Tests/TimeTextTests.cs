using NewPocketControls;
using Xunit;

namespace TDA9.Tests
{
    // The tree shows time parameters (start interval, phase timers) through ConvertTime.
    public class TimeTextTests
    {
        [Fact]
        public void LargestUnitTakesTheRemainder()
        {
            Assert.Equal("1 ч 2 м", ConvertTime.ConvertValue("{0} ч {1} м", 3725));
            Assert.Equal("1 д 1 ч 1 м 1 с", ConvertTime.ConvertValue("{0} д {1} ч {2} м {3} с", 90061));
            // The word for seconds holds the day letter.
            Assert.Equal("1 ч 2 минут 5 секунд", ConvertTime.ConvertValue("{0} ч {1} минут {2} секунд", 3725));
        }
    }
}
