/*
 * Named default values for gauge properties: doubles and two ints as compile-time constants, plus
 * a hatch style, a text and two colors. The radial gauge reads the radius, pointer origin and
 * angle defaults from here. It uses them both to set its starting field values and as the
 * fallbacks and defaults for its XML attributes, so one constant keeps the two in step. It also
 * takes its point tolerance and angle conversion factors from here.
 */
namespace C1.Shared.Design.C1Gauge
{
    using System.Drawing;

    using C1.Win.C1Gauge;

    internal static class GaugeDefaults
    {
        internal const double MinimumStep = 0.1d;
        internal const double MaximumValue = 10d;
        internal const double DefaultUnit = 1d;
        internal const double ZeroOffsetD = 0d;
        internal const double ZeroOffsetE = 0d;
        internal const double ZeroOffsetF = 0d;
        internal const double DefaultTickLength = 5d;
        internal const double UnitOne = 1d;
        internal const double DefaultThirtyUnits = 30d;
        internal const double DefaultTenUnits = 10d;
        internal const double ZeroOffsetK = 0d;
        internal const double DefaultHundred = 100d;
        internal const double ZeroOffsetM = 0d;
        internal const double HalfValueA = 0.5d;
        internal const double HalfValueO = 0.5d;
        internal const double ZeroOffsetP = 0d;
        internal const double UnitQ = 1d;
        internal const double ZeroOffsetR = 0d;
        internal const double ZeroOffsetS = 0d;
        internal const double UnitT = 1d;
        internal const double DefaultSixtyFive = 65d;
        internal const double ZeroOffsetV = 0d;
        internal const double ZeroOffsetW = 0d;
        internal const double UnitX = 1d;
        internal const double ZeroOffsetY = 0d;
        internal const double DefaultNinetenths = 0.9d;
        internal const double DefaultFivePercent = 0.05d;
        internal const double DefaultEightTwo = 0.82d;
        internal const double DefaultNinePercent = 0.09d;
        internal const double ZeroOffsetAd = 0d;
        internal const double ZeroOffsetAe = 0d;
        internal const double ZeroOffsetAf = 0d;
        internal const double ZeroOffsetAg = 0d;
        internal const double ZeroOffsetAh = 0d;
        internal const double UnitAi = 1d;
        internal const double ZeroOffsetAj = 0d;
        internal const double DefaultNine = 9d;
        /// <summary>
        /// Starting value for both pointerOriginX and pointerOriginY of the radial gauge, and the
        /// fallback when either XML attribute is absent.
        /// </summary>
        internal const double HalfValueAl = 0.5d;
        /// <summary>
        /// Starting radius of the radial gauge and the default for its "radius" attribute.
        /// </summary>
        internal const double DefaultRadius = 0.46d;
        /// <summary>
        /// With DefaultSweepAngle this gives a scale from -140 to -140 + 280 = 140 degrees.
        /// </summary>
        internal const double DefaultStartAngle = -140d;
        /// <summary>
        /// A positive sweep runs the scale from the start angle toward larger angles; IsOffScale
        /// flips the sign when the gauge is reversed.
        /// </summary>
        internal const double DefaultSweepAngle = 280d;
        internal const double DefaultFortyFive = 45d;
        internal const double DefaultTwelve = 12d;
        internal const double UnitAr = 1d;
        internal const double ZeroOffsetAs = 0d;
        internal const double DefaultTen = 10d;
        internal const double ZeroOffsetAu = 0d;
        internal const double DefaultMinusTwenty = -20d;
        internal const double DefaultOneHundred = 100d;
        internal const double ZeroOffsetAx = 0d;
        internal const double DefaultFortyFiveB = 45d;
        internal const double ZeroOffsetAz = 0d;
        internal const double DefaultHundredB = 100d;
        internal const double DefaultMinusOneTwenty = -120d;
        internal const double DefaultTwoForty = 240d;
        internal const double HalfValueA3 = 0.5d;
        internal const double ZeroOffsetA4 = 0d;
        internal const double UnitMinusOne = -1d;
        internal const double ZeroOffsetA6 = 0d;
        internal const double ZeroOffsetA7 = 0d;
        internal const double UnitA8 = 1d;
        internal const double ZeroOffsetA9 = 0d;
        internal const double DefaultNinety = 90d;
        internal const double DefaultMinusTwentyB = -20d;
        internal const double DefaultTwenty = 20d;
        internal const double DefaultTenB = 10d;
        internal const double DefaultFourteen = 14d;
        internal const double DefaultEightyFive = 85d;
        internal const double DefaultFiveB = 5d;
        internal const int DefaultIntFive = 5;
        internal const int DefaultIntTenThousand = 10000;
        internal const double DefaultTwoSeventy = 270d;
        internal const double NegativeLimit = -1.0E33d;
        /// <summary>
        /// Tolerance for treating a point as lying on the pointer origin, where no angle can be
        /// taken from Atan2.
        /// </summary>
        internal const double Epsilon = 0.00000000001d;
        /// <summary>
        /// Equals 180 / π; multiplying by it turns the radian result of Math.Atan2 into degrees.
        /// </summary>
        internal const double RadiansToDegrees = 57.29577951308232d;
        /// <summary>
        /// Equals π / 180; Draw multiplies by it before passing the angle to Math.Cos and Math.Sin.
        /// </summary>
        internal const double DegreesToRadians = 0.017453292519943295d;
        /// <summary>
        /// These two are computed from System.Math.PI, which is itself a constant, so they can
        /// still be declared const.
        /// </summary>
        internal const double HalfPi = System.Math.PI / 2;
        internal const double TwoPi = System.Math.PI * 2;
        internal const float DefaultFloatPointOne = 0.1F;
        /// <summary>
        /// An enum value, so it can be a compile-time constant like the numbers above.
        /// </summary>
        internal const C1GaugeHatchStyle DefaultHatchStyle = C1GaugeHatchStyle.Percent50;
        internal const double DefaultPointSix = 0.6d;
        internal static readonly string DefaultGaugeText = "G";
        /// <summary>
        /// Color is a struct and cannot be declared const, so the two colors are static readonly
        /// fields instead.
        /// </summary>
        internal static readonly Color DefaultYellow = Color.Yellow;
        internal static readonly Color DefaultFuchsia = Color.Fuchsia;
    }
}
