/*
 * Tests the collision helpers against one horizontal segment from (-50,0) to (50,0). For a circle
 * moving by one step, CircleVLineContinuous gives the first-contact time as a fraction of that
 * step, the contact's position along the segment as a fraction from p1 to p2, and the touch point.
 * For an overlapping circle it reports time 0 whatever the direction. CircleVLine tests static
 * overlap, and Line.Intersects tests segment crossing.
 */
using OpenTK;
using Xunit;

namespace solleRen.Tests
{
    public class GeometryTests
    {
        static readonly Line wall = new Line(new Vector2(-50, 0), new Vector2(50, 0));

        [Fact]
        public void ASweptCircleStopsWhereItFirstTouchesTheSegment()
        {
            float distance, along;
            Vector2 point;

            // Onto the face: half of the step closes the 10 left past the radius.
            Assert.True(Calc.CircleVLineContinuous(new Circle(new Vector2(0, -20), 10), wall, new Vector2(0, 20), out distance, out along, out point));
            Assert.Equal(0.5f, distance, 4);
            // x 0 lies halfway from -50 to 50, so along is 0.5, and the touch point is the origin.
            Assert.Equal(0.5f, along, 4);
            Stage.AssertNear(Vector2.Zero, point);

            // Onto an end, from beyond it.
            Assert.True(Calc.CircleVLineContinuous(new Circle(new Vector2(70, 0), 10), wall, new Vector2(-20, 0), out distance, out along, out point));
            Assert.Equal(0.5f, distance, 4);
            Assert.Equal(1, along, 4);
            Stage.AssertNear(new Vector2(50, 0), point);

            // Out of this step's reach, and passing by the end.
            Assert.False(Calc.CircleVLineContinuous(new Circle(new Vector2(0, -40), 10), wall, new Vector2(0, 20), out distance, out along, out point));
            // Here the circle's centre stays 20 units past the end, more than its radius of 10, so
            // it slides by without touching.
            Assert.False(Calc.CircleVLineContinuous(new Circle(new Vector2(70, -20), 10), wall, new Vector2(0, 40), out distance, out along, out point));
        }

        [Fact]
        public void AnOverlappingCircleIsStoppedAtOnceWhateverItsDirection()
        {
            float distance, along;
            Vector2 point;
            // The centre is 5 from the line with radius 10, so the circle already overlaps by 5
            // and the touch point is the foot (10,0).
            Circle touching = new Circle(new Vector2(10, -5), 10);

            // The velocities point into the wall, away from it and along it; all of them must give
            // time 0.
            foreach (Vector2 velocity in new[] { new Vector2(0, 2), new Vector2(0, -2), new Vector2(2, 0) })
            {
                Assert.True(Calc.CircleVLineContinuous(touching, wall, velocity, out distance, out along, out point));
                Assert.Equal(0, distance);
                Stage.AssertNear(new Vector2(10, 0), point);
            }
        }

        [Fact]
        public void ACircleOverlapsASegmentWithinItsRadius()
        {
            Vector2 perp;
            Vector2? touch;

            // The perpendicular foot (55,0) lies beyond the end, so the touch point is clamped to
            // (50,0). The distance to it, about 7.07, is under the radius.
            Assert.True(Calc.CircleVLine(new Circle(new Vector2(55, 5), 10), wall, out perp, out touch));
            Stage.AssertNear(new Vector2(55, 0), perp);
            Stage.AssertNear(new Vector2(50, 0), touch.Value);

            // The nearest end (50,0) is about 11.3 away, more than 10, so there is no overlap and
            // touch stays null.
            Assert.False(Calc.CircleVLine(new Circle(new Vector2(58, 8), 10), wall, out perp, out touch));
            Assert.Null(touch);
        }

        [Fact]
        public void SegmentsIntersectOnlyWhereBothPass()
        {
            Vector2 point;

            Assert.True(wall.Intersects(new Line(new Vector2(10, -10), new Vector2(30, 10)), out point));
            // The crossing line goes from y -10 to 10 over x 10 to 30, so it meets y 0 at x 20.
            Stage.AssertNear(new Vector2(20, 0), point);

            // The lines cross at (60,0), beyond the wall's end; parallel lines never cross.
            Assert.False(wall.Intersects(new Line(new Vector2(60, -10), new Vector2(60, 10)), out point));
            Assert.False(wall.Intersects(new Line(new Vector2(-50, 5), new Vector2(50, 5)), out point));
        }
    }
}
