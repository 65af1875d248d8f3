/*
 * Checks the internal drag and zoom arithmetic through the Internal reflection helper, which names
 * types, methods, constants and enum values as strings, so a renamed member fails only when its
 * test runs. The tests cover the drag direction taken from the first move, the start threshold,
 * how a mode constrains moves and chooses devices, inertia decay, speed tracking and zoom scales.
 * They share no state.
 */
using System;
using System.Windows;
using Xunit;

namespace FennoRa.Tests
{
    /// <summary>
    /// The drag helper's and zoom helper's gesture arithmetic.
    /// </summary>
    public class GestureArithmeticTests
    {
        private static object Direction(double x, double y)
        {
            return Internal.Call("C1GestureArithmetic", "GetDirection", new Vector(x, y));
        }

        private static Vector Constrain(C1DragHelperMode mode, string direction, double x, double y)
        {
            return (Vector)Internal.Call("C1GestureArithmetic", "Constrain", mode, Internal.Enum("C1DragDirection", direction), new Vector(x, y));
        }

        [Fact]
        public void TheFirstMoveGivesTheDirectionOfTheDrag()
        {
            // The larger component decides: (-10, 3) is horizontal and (2, 9) vertical, while (5,
            // -4), with components of similar size, is diagonal; a zero move has no direction.
            Assert.Equal(Internal.Enum("C1DragDirection", "Horizontal"), Direction(-10, 3));
            Assert.Equal(Internal.Enum("C1DragDirection", "Vertical"), Direction(2, 9));
            Assert.Equal(Internal.Enum("C1DragDirection", "Diagonal"), Direction(5, -4));
            Assert.Equal(Internal.Enum("C1DragDirection", "None"), Direction(0, 0));
        }

        [Fact]
        public void ADragStartsPastTheThresholdOnly()
        {
            // (3, 4) has length exactly 5, which already counts as beyond a threshold of 5, while
            // (3, 3.9), at about 4.96, does not.
            Assert.True((bool)Internal.Call("C1GestureArithmetic", "IsBeyondThreshold", new Vector(3, 4), 5.0));
            Assert.False((bool)Internal.Call("C1GestureArithmetic", "IsBeyondThreshold", new Vector(3, 3.9), 5.0));
        }

        [Fact]
        public void TheModeLimitsTheMovesToItsAxesAndRails()
        {
            var railed = C1DragHelperMode.TranslateXY | C1DragHelperMode.TranslateRailX | C1DragHelperMode.TranslateRailY;
            // With both rails a horizontal drag loses its Y and a vertical one its X, while a
            // diagonal drag keeps both.
            Assert.Equal(new Vector(5, 0), Constrain(railed, "Horizontal", 5, 3));
            Assert.Equal(new Vector(0, 3), Constrain(railed, "Vertical", 5, 3));
            Assert.Equal(new Vector(5, 3), Constrain(railed, "Diagonal", 5, 3));
            // a rail holds only a drag along its own axis
            Assert.Equal(new Vector(5, 3), Constrain(C1DragHelperMode.TranslateXY | C1DragHelperMode.TranslateRailX, "Vertical", 5, 3));
            // DragHorizontal keeps only X and DragUpDownEvents keeps only Y, whichever way the
            // drag went.
            Assert.Equal(new Vector(5, 0), Constrain(C1DragHelperMode.DragHorizontal, "Vertical", 5, 3));
            Assert.Equal(new Vector(0, 3), Constrain(C1DragHelperMode.DragUpDownEvents, "Horizontal", 5, 3));
            // a mode that names only devices moves freely
            Assert.Equal(new Vector(5, 3), Constrain(C1DragHelperMode.TouchOrMouse, "Horizontal", 5, 3));
        }

        [Fact]
        public void TheModeChoosesTheDevicesThatDrag()
        {
            Func<C1DragHelperMode, C1PointerDeviceType, bool> accepts = (mode, device) => (bool)Internal.Call("C1GestureArithmetic", "AcceptsDevice", mode, device);
            Assert.True(accepts(C1DragHelperMode.TranslateXY, C1PointerDeviceType.Pen));
            Assert.True(accepts(C1DragHelperMode.TouchOrMouse, C1PointerDeviceType.Mouse));
            Assert.False(accepts(C1DragHelperMode.TouchOrMouse, C1PointerDeviceType.Pen));
            Assert.True(accepts(C1DragHelperMode.Manipulation, C1PointerDeviceType.Touch));
            // Manipulation alone accepts touch, yet joined with TranslateX it refuses the mouse.
            Assert.False(accepts(C1DragHelperMode.Manipulation | C1DragHelperMode.TranslateX, C1PointerDeviceType.Mouse));
        }

        [Fact]
        public void InertiaSlowsDownAndCoversTheDistanceOfItsSpeed()
        {
            double timeConstant = (double)Internal.Constant("C1GestureArithmetic", "InertiaTimeConstant");
            double minimum = (double)Internal.Constant("C1GestureArithmetic", "MinInertiaVelocity");
            var velocity = new Vector(1000, -500);
            var start = velocity;
            var covered = new Vector();
            int steps = 0;
            while (velocity.Length >= minimum)
            {
                // The null slot is InertiaStep's out parameter; Invoke writes the step's
                // displacement back into args[2].
                var args = new object[] { velocity, 0.016, null };
                var next = (Vector)typeof(C1OrderedSet).Assembly.GetType("FennoRa.C1GestureArithmetic")
                    .GetMethod("InertiaStep", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, args);
                Assert.True(next.Length < velocity.Length);
                covered += (Vector)args[2];
                velocity = next;
                steps++;
            }
            // At 0.016 s per step, a range of 10 to 200 steps loosely bounds how fast the decay
            // runs.
            Assert.InRange(steps, 10, 200);
            // the steps add up to the distance of the exponential decay from the start speed
            var expected = (start - velocity) * timeConstant;
            Assert.Equal(expected.X, covered.X, 6);
            Assert.Equal(expected.Y, covered.Y, 6);
        }

        [Fact]
        public void TheSpeedFollowsTheMovesAndIgnoresAnEmptyInterval()
        {
            // A 10-unit move over 0.01 s is 1000 units/s on its own, yet from rest the expected
            // speed is 600, so the update takes in only part of a new sample.
            var moving = (Vector)Internal.Call("C1GestureArithmetic", "UpdateVelocity", new Vector(0, 0), new Vector(10, 0), 0.01);
            Assert.Equal(600, moving.X, 6);
            // A zero interval returns the speed unchanged instead of dividing by zero.
            var kept = (Vector)Internal.Call("C1GestureArithmetic", "UpdateVelocity", moving, new Vector(10, 0), 0.0);
            Assert.Equal(moving, kept);
        }

        [Fact]
        public void TheWheelAndThePinchGiveTheZoomScale()
        {
            // 120 is one standard wheel notch, giving 1.1. −240, two notches back, gives 1/1.1² =
            // 1/1.21, so notches compound.
            Assert.Equal(1.1, (double)Internal.Call("C1GestureArithmetic", "GetWheelScale", 120), 9);
            Assert.Equal(1 / 1.21, (double)Internal.Call("C1GestureArithmetic", "GetWheelScale", -240), 9);
            // The expected 4 equals √(2·8), the geometric mean of the two axis scales.
            Assert.Equal(4.0, (double)Internal.Call("C1GestureArithmetic", "GetUniformScale", new Vector(2, 8)), 9);
        }
    }
}
