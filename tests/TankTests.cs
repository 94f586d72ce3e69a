/*
 * Checks the tank's rules for aim, ammunition, armor and collision. Tilt is checked on a bare
 * Tank, with no game running. The other tests run a real game alone through Session. Their scripts
 * call Tank.Update directly with whole seconds, so the reload and respawn timers pass without
 * waiting frames. Frames and pad presses are used only to fire and to release triggers.
 */
using System;
using System.Reflection;
using GalriLia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tank's rules of aim, fire, reload, armor and collision; time is moved on by calling
    /// Tank.Update with the seconds that a wait would take.
    /// </summary>
    public class TankTests
    {
        [Fact]
        public void CannonTiltWrapsAndKeepsWithinAboutThreeTenthsOfLevel()
        {
            Tank tank = new Tank();
            tank.CannonTilt = -0.1f;
            // The setter wraps the tilt into [0, 2π): -0.1 becomes 2π − 0.1, and 2π + 0.25 becomes
            // 0.25.
            Assert.Equal(MathHelper.TwoPi - 0.1f, tank.CannonTilt, 4);
            tank.CannonTilt = MathHelper.TwoPi + 0.25f;
            Assert.Equal(0.25f, tank.CannonTilt, 4);
            tank.CannonTilt = 1;
            // 1 and 5 both lie outside about 0.3 of level on either side, so both are ignored and
            // the tilt stays at 0.25.
            tank.CannonTilt = 5;
            Assert.Equal(0.25f, tank.CannonTilt, 4);
        }

        [Fact]
        public void ShellsWaitHalfASecondThenDryFireAndRefillFiveSecondsAfterTheLast()
        {
            Session.Alone(() =>
            {
                int shot = 0;
                Session s = Session.Play(x =>
                {
                    GalriLia.Object[] objects = x.Objects;
                    if (x.Frame == 1)
                        x.Press(1, "RightTrigger", 1);
                    // The frame on which the count first drops to 9 marks the first shot.
                    if (shot == 0 && x.First.AmmoCount == 9)
                        shot = x.Frame;
                    // With the trigger held, the next shell waits half a second: 30 frames.
                    if (shot > 0 && x.Frame == shot + 28)
                        Assert.Equal(9, x.First.AmmoCount);
                    // At shot + 28 the count is still 9 and by shot + 32 it is 8, which fits a
                    // half-second wait at 60 frames a second.
                    if (shot > 0 && x.Frame == shot + 32)
                    {
                        Assert.Equal(8, x.First.AmmoCount);
                        // Nine steps of 0.51 s each, with the trigger held, fire the remaining 8
                        // shells; the ninth finds the magazine empty.
                        for (int i = 0; i < 9; i++)
                            x.First.Update(0.51, ref objects);
                        Assert.Equal(0, x.First.AmmoCount);
                        x.Press(1, "RightTrigger", 0);
                    }
                    // Held reads GamePad.GetState. The release only reaches the pad on the next
                    // update, so the timing checks wait for it.
                    if (shot > 0 && x.Frame > shot + 32 && !x.Held(1, "RightTrigger") && x.First.AmmoCount == 0)
                    {
                        // A 4 s step leaves the magazine empty, and 1 s more, 5 s in all, refills
                        // it to 10.
                        x.First.Update(4, ref objects);
                        Assert.Equal(0, x.First.AmmoCount);
                        x.First.Update(1, ref objects);
                        Assert.Equal(10, x.First.AmmoCount);
                    }
                    // The run ends once the refill is seen.
                    return x.Frame < 200 && (shot == 0 || x.First.AmmoCount != 10);
                });
                Assert.Equal(10, s.First.AmmoCount);
                Assert.NotEqual(0, shot);
            });
        }

        [Fact]
        public void TheTracerRefillsFiveSecondsAfterItIsFired()
        {
            Session.Alone(() =>
            {
                bool refilled = false;
                Session.Play(x =>
                {
                    GalriLia.Object[] objects = x.Objects;
                    if (x.Frame == 1)
                        x.Press(1, "LeftTrigger", 1);
                    if (x.First.TracerCount == 0)
                        x.Press(1, "LeftTrigger", 0);
                    if (x.First.TracerCount == 0 && !x.Held(1, "LeftTrigger"))
                    {
                        // 4.5 s is not enough; with 0.6 s more, 5.1 s in all, the tracer comes
                        // back.
                        x.First.Update(4.5, ref objects);
                        Assert.Equal(0, x.First.TracerCount);
                        x.First.Update(0.6, ref objects);
                        Assert.Equal(1, x.First.TracerCount);
                        refilled = true;
                    }
                    return x.Frame < 200 && !refilled;
                });
                Assert.True(refilled);
            });
        }

        [Fact]
        public void ArmorStopsAtZeroThenTheTankIgnoresInputForFiveSeconds()
        {
            Session.Alone(() =>
            {
                Vector3 hit = Vector3.Zero;
                Session s = Session.Play(x =>
                {
                    GalriLia.Object[] objects = x.Objects;
                    if (x.Frame == 1)
                        x.Press(2, "LeftStickY", 1);
                    // Destroyed while driving: it stops there, with its engine.
                    if (x.Frame == 5)
                    {
                        x.Second.Armor = 3;
                        // Armor of 3 minus 5 stops at 0 instead of going negative.
                        x.Second.Armor -= 5;
                        Assert.Equal(0, x.Second.Armor);
                        hit = x.Second.Translation;
                    }
                    if (x.Frame == 10)
                    {
                        // Five frames later, with the stick still pushed forward, the destroyed
                        // tank has not moved.
                        Assert.Equal(hit, x.Second.Translation);
                        SoundEffectInstance engine = (SoundEffectInstance)typeof(Tank)
                            .GetField("myEngineSoundInstance", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(x.Second);
                        Assert.Equal(SoundState.Paused, engine.State);
                        // The tank stays destroyed after 4 s. With 1 s more it recovers, and by
                        // frame 12 its armor is back to 100.
                        x.Second.Update(4, ref objects);
                        Assert.Equal(0, x.Second.Armor);
                        x.Second.Update(1, ref objects);
                    }
                    if (x.Frame == 12)
                        Assert.Equal(100, x.Second.Armor);
                    return x.Frame < 60;
                });
                // After it recovers it keeps driving toward -Z, because it faces the first tank.
                Assert.True(s.Second.Translation.Z < hit.Z);
            });
        }

        [Fact]
        public void ACollidingTankStopsOnlyWhenMovingTowardTheOther()
        {
            Session.Alone(() =>
            {
                Session.Play(x =>
                {
                    // The first tank is at z = -3000 and the second at +3000, so moving toward -Z
                    // leads away from the other tank and keeps its velocity.
                    x.First.Velocity = new Vector3(0, 0, -20);
                    x.First.HandleCollision(x.Second);
                    Assert.Equal(new Vector3(0, 0, -20), x.First.Velocity);
                    x.First.Velocity = new Vector3(0, 0, 20);
                    // A collision with the tank's own shell does not stop it.
                    x.First.HandleCollision(x.First.Ammo[0]);
                    Assert.Equal(new Vector3(0, 0, 20), x.First.Velocity);
                    // Moving toward +Z heads at the other tank, so its velocity is set to zero.
                    x.First.HandleCollision(x.Second);
                    Assert.Equal(Vector3.Zero, x.First.Velocity);
                    // Returning false makes these checks run once, on the first update.
                    return false;
                });
            });
        }
    }
}
