using C1.Phone.Gauge;
using Xunit;

namespace Phone.Tests
{
    /// <summary>
    /// The phone gauge's mark values (part 013): a mark at every interval from the start, none past
    /// the end, one mark for a zero interval, none for a falling range; ranges hold their ends in
    /// either order.
    /// </summary>
    public class GaugeMarkTests
    {
        [Fact]
        public void MarksStepFromTheStartAndStopBeforeAPartialStep()
        {
            Assert.Equal(new[] { 0.0, 30, 60, 90 }, DecoratorUtils.GenerateValues(0, 100, 30));
            Assert.Equal(new[] { 0.0, 2.5, 5, 7.5, 10 }, DecoratorUtils.GenerateValues(0, 10, 2.5));
            Assert.Equal(new[] { 20.0 }, DecoratorUtils.GenerateValues(20, 100, 0));
            Assert.Empty(DecoratorUtils.GenerateValues(100, 0, 10));
            Assert.True(10.0.IsInRange(10, 0));
            Assert.False(10.5.IsInRange(0, 10));
        }
    }
}
