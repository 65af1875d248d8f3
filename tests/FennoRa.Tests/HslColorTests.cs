/*
 * Checks C1HslColor's arithmetic in HSL space, calling its methods by name through the Internal
 * helper and reading the components back.
 */
using System;
using Xunit;

namespace FennoRa.Tests
{
    /// <summary>
    /// The HSL arithmetic of C1HslColor (the conversions to and from RGB go through the
    /// presentation framework's Color and are left to a platform that has it).
    /// </summary>
    public class HslColorTests
    {
        private static C1HslColor Call(C1HslColor color, string method, object percent)
        {
            return (C1HslColor)Internal.Call(color, method, percent);
        }

        [Fact]
        public void LighterAndDarkerMoveTheLuminanceTowardItsEnds()
        {
            var color = new C1HslColor(0.25f, 0.5f, 0.4f);
            // Lighter 50 moves L = 0.4 halfway to 1, giving 0.7, and Darker 50 moves it halfway to
            // 0, giving 0.2. A negative percent darkens, and the hue stays put.
            Assert.Equal(0.7f, Call(color, "Lighter", 50).Luminance, 5);
            Assert.Equal(0.2f, Call(color, "Darker", 50).Luminance, 5);
            Assert.Equal(0.2f, Call(color, "Lighter", -50).Luminance, 5);
            Assert.Equal(0.25f, Call(color, "Lighter", 50).Hue, 5);
        }

        [Fact]
        public void ModifyingKeepsTheAlphaAndRefusesPercentsOutOfRange()
        {
            var color = new C1HslColor(128, 0.25f, 0.2f, 0.4f);
            // ModifySaturation 0.5 lifts S = 0.2 halfway to 1: 0.2 + 0.5 × 0.8 = 0.6.
            // ModifyLuminance −0.5 halves L = 0.4 to 0.2. A hue change of 1.5 is out of range and
            // throws.
            var modified = Call(color, "ModifySaturation", 0.5f);
            Assert.Equal(0.6f, modified.Saturation, 5);
            Assert.Equal(128, modified.Alpha);
            Assert.Equal(0.2f, Call(color, "ModifyLuminance", -0.5f).Luminance, 5);
            Assert.Throws<ArgumentException>(() => Call(color, "ModifyHue", 1.5f));
        }

        [Fact]
        public void ThePropertiesKeepTheComponentsBetweenZeroAndOne()
        {
            // The setters clamp: a hue of 1.5 becomes 1 and a saturation of −0.2 becomes 0.
            var color = new C1HslColor(0.5f, 0.5f, 0.5f) { Hue = 1.5f, Saturation = -0.2f, Luminance = 0.3f };
            Assert.Equal(1f, color.Hue);
            Assert.Equal(0f, color.Saturation);
            Assert.Equal(0.3f, color.Luminance);
        }
    }
}
