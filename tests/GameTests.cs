/*
 * Checks the screen layout of the game's four views and its HUD, in a real game run in a process
 * of its own. Each script sets Capture on a chosen frame and returns false once Pixels is filled,
 * so the game exits after that frame is drawn. The asserts then read the Display's viewports and
 * sample a few pixels of the captured back buffer. The second test resizes the back buffer first
 * and checks that the views and HUD move to match.
 */
using System;
using GalriLia;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
    public class GameTests
    {
        [Fact]
        public void StartLaysOutFourViewsAndDrawsTheHUD()
        {
            Session.Alone(() =>
            {
                Session s = Session.Play(session =>
                {
                    if (session.Frame == 3)
                        session.Capture = true;
                    return session.Pixels == null;
                });
                Display d = s.Display;
                int w = s.Width, h = s.Height;
                // The main views split the width into halves and take the full height. With w =
                // 800, each is 400 wide and the second starts at x = 400.
                Assert.Equal(new[] { 0, w / 2, w / 2, h }, new[] { d.FirstMainView.X, d.FirstMainView.Width, d.SecondMainView.X, d.SecondMainView.Height });
                // Each aux view is a square w/10 on a side, measured from the width, placed at the
                // top right corner of its half. With w = 800, that is 80 wide, at x = 320 and x =
                // 720.
                Assert.Equal(new[] { w / 10, w / 10, w / 2 - w / 10, 0, w - w / 10 },
                    new[] { d.FirstAuxView.Width, d.FirstAuxView.Height, d.FirstAuxView.X, d.FirstAuxView.Y, d.SecondAuxView.X });
                // Outlines: the aux views' left and bottom edges and the line between the halves;
                // crosshairs at the centre of each main view.
                Assert.True(s.Near(d.FirstAuxView.X, d.FirstAuxView.Height / 2, Color.White));
                // The midpoint of the second aux view's bottom edge.
                Assert.True(s.Near(d.SecondAuxView.X + d.SecondAuxView.Width / 2, d.SecondAuxView.Height, Color.White));
                // A point on the divider three quarters of the way down, below the aux views.
                Assert.True(s.Near(w / 2, h * 3 / 4, Color.White));
                // Points 4 pixels off each main view's centre, so they fall on the crosshair's
                // arms.
                Assert.True(s.Near(w / 4 + 4, h / 2, Color.White));
                Assert.True(s.Near(w * 3 / 4, h / 2 - 4, Color.White));
            });
        }

        [Fact]
        public void DeviceResetLaysTheViewsOutAgain()
        {
            Session.Alone(() =>
            {
                Session s = Session.Play(session =>
                {
                    if (session.Frame == 2)
                    {
                        // The resize happens at frame 2 and the capture at frame 4, so the frame
                        // that is captured is drawn after the device reset.
                        session.Graphics.PreferredBackBufferWidth = 800;
                        session.Graphics.PreferredBackBufferHeight = 600;
                        session.Graphics.ApplyChanges();
                    }
                    if (session.Frame == 4)
                        session.Capture = true;
                    return session.Pixels == null;
                });
                Display d = s.Display;
                // 800 × 600 gives main views 400 wide and 600 high, and aux views 80 wide at x =
                // 320 and x = 720.
                Assert.Equal(new[] { 400, 600, 400, 80, 720 },
                    new[] { d.FirstMainView.Width, d.FirstMainView.Height, d.SecondMainView.X, d.FirstAuxView.Width, d.SecondAuxView.X });
                // The far planes must still hold these values once the views are laid out again.
                Assert.Equal(new[] { 100000f, 10000f }, new[] { d.SecondMainView.FarPlane, d.SecondAuxView.FarPlane });
                // The HUD follows: the small view's outline and the crosshair at the new places.
                Assert.True(s.Near(320, 40, Color.White));
                // (204, 300) is 4 pixels right of the left main view's centre (800/4, 600/2), on
                // the crosshair.
                Assert.True(s.Near(204, 300, Color.White));
            });
        }
    }
}
