/*
 * Plays the real game through the virtual pads and checks how the tanks respond. Each test runs
 * alone through Session. Its script queues pad values with Press on chosen frames and returns
 * false to end the game; the asserts then read the tanks' state. The tanks start at (0, 0, -3000)
 * and at (0, 0, 3000) turned by π, facing each other. At the game's 60 updates a second, frame
 * counts stand for time.
 */
using System;
using GalriLia;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game played through the virtual pads of the stand-in.
    /// </summary>
    public class PlayTests
    {
        [Fact]
        public void LeftStickDrivesAndSteersOnlyWhileMoving()
        {
            Session.Alone(() =>
            {
                Session s = Session.Play(x =>
                {
                    if (x.Frame == 1)
                    {
                        // Player 1 pushes the stick forward and to the side, while player 2 only
                        // steers.
                        x.Press(1, "LeftStickY", 1);
                        x.Press(1, "LeftStickX", 1);
                        x.Press(2, "LeftStickX", 1);
                    }
                    return x.Frame < 90;
                });
                // After 90 frames the first tank has left its start by more than 500, has moved
                // sideways, and has turned.
                Assert.True(Vector3.Distance(new Vector3(0, 0, -3000), s.First.Translation) > 500);
                Assert.NotEqual(0, s.First.Translation.X);
                Assert.NotEqual(Quaternion.Identity, s.First.RotationQ);
                // Steering alone does not turn a tank that stands still.
                Assert.Equal(new Vector3(0, 0, 3000), s.Second.Translation);
                Assert.Equal(Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.Pi), s.Second.RotationQ);
            });
        }

        [Fact]
        public void RightStickTurnsTheTurretAndTiltsTheCannonWithTheViewFollowing()
        {
            Session.Alone(() =>
            {
                Matrix view = Matrix.Identity;
                Session s = Session.Play(x =>
                {
                    if (x.Frame == 1)
                    {
                        view = x.Display.FirstMainView.ViewMatrix;
                        x.Press(1, "RightStickX", 1);
                        x.Press(1, "RightStickY", 1);
                    }
                    return x.Frame < 40;
                });
                // Tilting up takes the cannon below zero, so the wrapped tilt lies just under 2π.
                Assert.InRange(s.First.CannonTilt, 5.7f, MathHelper.TwoPi);
                // The first main view follows the turret, so its view matrix changes.
                Assert.NotEqual(view, s.Display.FirstMainView.ViewMatrix);
                Assert.Equal(0, s.Second.CannonTilt);
            });
        }

        [Fact]
        public void RightTriggerFiresAShellThatFallsToTheGround()
        {
            Session.Alone(() =>
            {
                Ammo shell = null;
                float firstFall = 0;
                Session s = Session.Play(x =>
                {
                    if (x.Frame == 1)
                    {
                        // The tilt is set directly, inside the range of about 0.3 that the cannon
                        // allows.
                        x.First.CannonTilt = 0.29f;
                        x.Press(1, "RightTrigger", 1);
                    }
                    // A shell counts as fired on the first frame it is visible. The trigger is
                    // then released, so only one shell leaves.
                    if (shell == null && x.First.Ammo[0].Visible)
                    {
                        x.Press(1, "RightTrigger", 0);
                        shell = x.First.Ammo[0];
                        // The shell starts near the first tank, which is at z = -3000.
                        Assert.InRange(shell.Translation.Z, -3000, -2500);
                        firstFall = shell.Velocity.Y;
                    }
                    // Gravity only pulls the shell down, so its vertical speed never rises above
                    // its value at launch.
                    if (shell != null && shell.Visible)
                        Assert.True(shell.Velocity.Y <= firstFall);
                    // The run ends once the shell has landed and turned invisible, or after 120
                    // frames.
                    return x.Frame < 120 && (shell == null || shell.Visible);
                });
                Assert.NotNull(shell);
                Assert.False(shell.Visible);
                // One of ten shells is used, and the other tank is not hit.
                Assert.Equal(9, s.First.AmmoCount);
                Assert.Equal(100, s.Second.Armor);
            });
        }

        [Fact]
        public void TracerCarriesTheSmallViewUntilItLands()
        {
            Session.Alone(() =>
            {
                Matrix birdsEye = Matrix.Identity;
                bool rode = false;
                Session s = Session.Play(x =>
                {
                    if (x.Frame == 1)
                    {
                        birdsEye = x.Display.FirstAuxView.ViewMatrix;
                        x.Press(1, "LeftTrigger", 1);
                    }
                    Ammo tracer = x.First.Tracer[0];
                    if (tracer.Visible)
                    {
                        x.Press(1, "LeftTrigger", 0);
                        // While the tracer flies it carries the first aux view, whose matrix
                        // changes at least once.
                        Assert.Same(x.Display.FirstAuxView, tracer.View);
                        rode |= birdsEye != x.Display.FirstAuxView.ViewMatrix;
                    }
                    // TracerCount drops to 0 when the tracer fires, so the run ends once the
                    // tracer has landed.
                    return x.Frame < 150 && (x.First.TracerCount == 1 || tracer.Visible);
                });
                Assert.True(rode);
                Assert.Null(s.First.Tracer[0].View);
                // Once the tracer lands it drops the view, which returns to its bird's-eye matrix.
                // No refill has come yet, because the run is shorter than five seconds.
                Assert.Equal(birdsEye, s.Display.FirstAuxView.ViewMatrix);
                Assert.Equal(0, s.First.TracerCount);
            });
        }

        [Fact]
        public void AShellHittingTheOtherTankTakesFiveArmor()
        {
            Session.Alone(() =>
            {
                Session s = Session.Play(x =>
                {
                    if (x.Frame == 1)
                        x.Press(1, "RightTrigger", 1);
                    // Releasing the trigger after the first shell keeps it to one shot.
                    if (x.First.AmmoCount == 9)
                        x.Press(1, "RightTrigger", 0);
                    // The run ends as soon as armor changes, which happens when the default aim
                    // hits.
                    return x.Frame < 150 && x.Second.Armor == 100;
                });
                Assert.Equal(95, s.Second.Armor);
                // The shell that hit the other tank is hidden.
                Assert.False(s.First.Ammo[0].Visible);
            });
        }

        [Fact]
        public void TanksMeetingStopButCanBackAway()
        {
            Session.Alone(() =>
            {
                float met = 0;
                Session s = Session.Play(x =>
                {
                    if (x.Frame == 1)
                    {
                        // Both tanks drive toward each other from 6000 apart.
                        x.Press(1, "LeftStickY", 1);
                        x.Press(2, "LeftStickY", 1);
                    }
                    if (x.Frame == 200)
                    {
                        Assert.Equal(Vector3.Zero, x.First.Velocity);
                        Assert.True(x.First.Collision);
                        met = x.First.Translation.Z;
                        // They stopped short of each other, with a gap of more than 0 and less
                        // than 1500.
                        Assert.InRange(x.Second.Translation.Z - met, 1, 1500);
                        // Reversing moves the first tank away from the other, which a collision
                        // does not block.
                        x.Press(1, "LeftStickY", -1);
                    }
                    return x.Frame < 240;
                });
                // In the 40 frames after frame 200, the first tank backs off by more than 300.
                Assert.True(s.First.Translation.Z < met - 300);
            });
        }

        [Fact]
        public void StartPausesAndResumesOncePerPressAndBackExits()
        {
            Session.Alone(() =>
            {
                bool pausedStill = false;
                Session s = Session.Play(x =>
                {
                    switch (x.Frame)
                    {
                        // Start is held from frame 1 to frame 30 and again from 60 to 90. Each
                        // press toggles the pause once, however many frames it is held.
                        case 1: x.Press(1, "Start", 1); break;
                        // Driving input sent while paused must not move the tank.
                        case 30: x.Press(1, "Start", 0); x.Press(1, "LeftStickY", 1); break;
                        case 60:
                            pausedStill = x.Paused && x.First.Translation == new Vector3(0, 0, -3000);
                            x.Press(1, "Start", 1);
                            break;
                        case 90: x.Press(1, "Start", 0); break;
                        // Back exits the game, so the run ends soon after frame 120 rather than at
                        // 300.
                        case 120: x.Press(1, "Back", 1); break;
                    }
                    return x.Frame < 300;
                });
                Assert.True(pausedStill);
                Assert.False(s.Paused);
                Assert.True(s.First.Translation.Z > -3000);
                // The game ended between frames 120 and 200, so Back worked.
                Assert.InRange(s.Frame, 120, 200);
            });
        }
    }
}
