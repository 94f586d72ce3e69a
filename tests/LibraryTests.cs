/*
 * Drives the library's rectangle, intersection and object code directly, and checks the example's
 * rendering in a live game. The rectangle tests need no graphics device. They build a 2 by 4
 * rectangle on the XZ plane and check its point list, its event handlers, and sphere and ray
 * intersection against known numbers. The model test and the example test each start a game alone
 * through Session. The model test checks the transform built for drawing. The example test checks
 * the example's projected label and the colour at its centre.
 */
using System;
using GalriLia;
using GalriLiaExample;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The library's classes as a caller uses them.
    /// </summary>
    public class LibraryTests
    {
        private static RectanglePrimitive rectangle()
        {
            // The rectangle is built with a null GraphicsDeviceManager; the checks that follow
            // only read its points and intersections.
            RectanglePrimitive rectangle = new RectanglePrimitive(null);
            rectangle.Start = new Vector3(0, 0, 0);
            rectangle.End = new Vector3(2, 0, 4);
            return rectangle;
        }

        [Fact]
        public void RectangleSpansStartToEndAndCenterMovesItsPoints()
        {
            RectanglePrimitive r = rectangle();
            // PointList holds the centre first, then the four corners: Start, (Start.X, End.Z),
            // End, (End.X, Start.Z).
            Assert.Equal(new[] { new Vector3(1, 0, 2), new Vector3(0, 0, 0), new Vector3(0, 0, 4), new Vector3(2, 0, 4), new Vector3(2, 0, 0) },
                Array.ConvertAll(r.PointList, point => point.Position));
            // Moving Center from (1, 0, 2) to (2, 1, 3) shifts every point by (1, 1, 1). For
            // example, corner (0, 0, 0) moves to (1, 1, 1) and (2, 0, 4) moves to (3, 1, 5).
            r.Center = new Vector3(2, 1, 3);
            Assert.Equal(new Vector3(1, 1, 1), r.PointList[1].Position);
            Assert.Equal(new Vector3(3, 1, 5), r.PointList[3].Position);
        }

        [Fact]
        public void HandlersSubscribedToTheEventDelegatesSetFillModeColoursAndShading()
        {
            RectanglePrimitive r = rectangle();
            // The handlers are bound as delegates of the event types, just as they are when added
            // to an event.
            ColorEventHandler fill = r.FillColorChanged;
            ColorEventHandler shade = r.ShadingColorChanged;
            BoolEventHandler shading = r.ShadingChanged;
            FillModeEventHandler fillMode = r.FillModeChanged;
            fill(this, new ColorEventArgs(Color.Red));
            shade(this, new ColorEventArgs(Color.Blue));
            // The centre point takes the shading colour and the four corners take the fill colour.
            Assert.Equal(new[] { Color.Blue, Color.Red, Color.Red, Color.Red, Color.Red }, Array.ConvertAll(r.PointList, point => point.Color));
            // Shading off gives the centre the fill colour; on again brings the shading colour back.
            shading(this, new BoolEventArgs(false));
            Assert.Equal(Color.Red, r.PointList[0].Color);
            shading(this, new BoolEventArgs(true));
            Assert.Equal(Color.Blue, r.PointList[0].Color);
            fillMode(this, new FillModeEventArgs(FillMode.WireFrame));
            Assert.Equal(FillMode.WireFrame, r.FillMode);
        }

        [Fact]
        public void IntersectsASphereGivesTheUnitNormalTowardItOrNull()
        {
            RectanglePrimitive r = rectangle();
            r.BoundingSphereArr = new[] { new BoundingSphere(Vector3.Zero, 1) };
            // The parent translation moves the sphere from the origin to (10, 0, 0) before the
            // test is made.
            Matrix parent = Matrix.CreateTranslation(10, 0, 0);
            // The probe is 1.5 above the moved centre, closer than the radii sum of 2, so it hits
            // and the normal points straight up.
            Assert.Equal(Vector3.UnitY, r.Intersects(new BoundingSphere(new Vector3(10, 1.5f, 0), 1), parent));
            // Measured from the untranslated origin this probe would hit; since it is about 10.1
            // from the moved centre, it misses. This shows that the parent matrix is applied.
            Assert.Null(r.Intersects(new BoundingSphere(new Vector3(0, 1.5f, 0), 1), parent));
            // ModifiedBoundingSpheres returns moved copies, and the stored sphere stays at the
            // origin.
            BoundingSphere moved = r.ModifiedBoundingSpheres(parent)[0];
            Assert.Equal(new BoundingSphere(new Vector3(10, 0, 0), 1), moved);
            Assert.Equal(Vector3.Zero, r.BoundingSphereArr[0].Center);
        }

        [Fact]
        public void IntersectsARayOnlyForSpheresAheadOfIt()
        {
            RectanglePrimitive r = rectangle();
            r.BoundingSphereArr = new[] { new BoundingSphere(new Vector3(10, 0, 0), 2) };
            BoundingSphere shell = new BoundingSphere(Vector3.Zero, 0.5f);
            Intersection? hit = r.Intersects(shell, new Ray(Vector3.Zero, Vector3.UnitX));
            Assert.Equal(Vector3.UnitX, hit.Value.normal);
            // The distance is the centre distance minus both radii: 10 − 2 − 0.5 = 7.5.
            Assert.Equal(7.5f, hit.Value.distance);
            // A ray along Y passes beside the sphere, and a ray that starts at x = 20 has the
            // sphere behind it, so both miss.
            Assert.Null(r.Intersects(shell, new Ray(Vector3.Zero, Vector3.UnitY)));
            Assert.Null(r.Intersects(shell, new Ray(new Vector3(20, 0, 0), Vector3.UnitX)));
        }

        [Fact]
        public void AnObjectIsPlacedAfterItsModelsOwnRootTransform()
        {
            Session.Alone(() =>
            {
                Session.Play(x =>
                {
                    // The shell model is taken from a running game, because loading a Model needs
                    // the game's content and device.
                    Model model = x.First.AmmoModel;
                    model.Root.Transform = Matrix.CreateScale(2);
                    GalriLia.Object shell = new GalriLia.Object();
                    shell.Model = model;
                    shell.Visible = true;
                    shell.Translation = new Vector3(100, 0, 0);
                    GalriLia.Object[] objects = { shell };
                    // One Update followed by PrepareDraw is enough to write the object's transform
                    // onto the model's root bone.
                    shell.Update(0, ref objects);
                    shell.PrepareDraw();
                    // In XNA's row-vector order, the model's own scale of 2 is applied first and
                    // then the object's translation.
                    Assert.Equal(Matrix.CreateScale(2) * Matrix.CreateTranslation(100, 0, 0), model.Root.Transform);
                    // Returning false ends the game after this first update.
                    return false;
                });
            });
        }

        [Fact]
        public void TheExampleDrawsTheRectangleAndTheAxisLabelsWhereItsViewProjectsThem()
        {
            Session.Alone(() =>
            {
                Session s = Session.Run(new Example(), x =>
                {
                    if (x.Frame == 2)
                        x.Capture = true;
                    return x.Pixels == null;
                });
                // myView is private to Example, so Member reads it by reflection.
                View view = (View)s.Member("myView");
                Vector3 label = view.Project(new Vector3(100, 0, 0));
                // Projecting and then unprojecting a point must land within one unit of where it
                // started.
                Assert.InRange(Vector3.Distance(new Vector3(100, 0, 0), view.Unproject(label.X, label.Y, label.Z)), 0, 1);
                // The label's text is drawn in black at the projected end of the axis, or up to
                // two pixels to its right.
                Assert.True(s.Near((int)label.X, (int)label.Y, Color.Black) || s.Near((int)label.X + 2, (int)label.Y, Color.Black));
                Vector3 centre = view.Project(Vector3.Zero);
                Color middle = s.Pixels[(int)centre.Y * s.Width + (int)centre.X];
                // The centre vertex is Orange (strong red, little blue), so the middle pixel must
                // lean that way and not toward the SteelBlue corners.
                Assert.True(middle.R > 200 && middle.B < 100, middle.ToString());
            });
        }
    }
}
