using C1.Phone.Gauge;
using Xunit;

namespace Phone.Tests
{
    /// <summary>
    /// The phone gauge's repeated decorators (part 013): at each value only the decorator that
    /// comes first in the gauge's Decorators draws, and the next one takes over when it leaves.
    /// </summary>
    public class GaugeRepeaterTests
    {
        [Fact]
        public void OnlyTheFirstDecoratorDrawsAtAValue()
        {
            var gauge = new C1Gauge();
            var context = new GaugeDrawingContext { Gauge = gauge };
            var first = new C1GaugeDecorator();
            var second = new C1GaugeDecorator { Values = { 0, 10, 20 } };
            gauge.Decorators.Add(first);
            gauge.Decorators.Add(second);
            var manager = new DecoratorRepeaterManager();

            manager.OnDecoratorChanged(context, second, UpdateLayoutReason.DefinitionChanged);
            first.Values.Add(10);
            manager.OnDecoratorChanged(context, first, UpdateLayoutReason.DefinitionChanged);
            Assert.Equal(new[] { 10.0 }, first.Shown);
            Assert.Equal(new[] { 0.0, 20 }, second.Shown);

            manager.RemoveDecorator(context, first);
            Assert.Empty(first.Shown);
            Assert.Equal(new[] { 0.0, 10, 20 }, second.Shown);
        }
    }
}
