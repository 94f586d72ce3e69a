/*
 * Drives a tank from one gamepad each frame: the sticks steer, throttle, swivel the turret and
 * tilt the cannon, and the triggers fire from a pool of ten shells or a single tracer that can
 * carry an auxiliary camera. All shots share a half-second cooldown, and an emptied pool refills
 * five seconds after its last round. Losing armor plays an impact sound and a short rumble; at
 * zero the tank explodes, stops, rumbles hard for five seconds and then returns with full armor.
 * Update stores rotations in XformInfo objects and the steer angle, and PrepareDraw then
 * multiplies them onto the rest transforms of the model's bones before Draw renders the rounds and
 * the tank.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace GalriLia {
    public class Tank : Object {
        /// <summary>
        /// Cannon pitch in radians, which CannonTilt keeps within [0, 0.3] or [5.7, 2π).
        /// </summary>
        private float myCannonTilt;
        private ModelBone myCannonBone;
        /// <summary>
        /// Rest transforms are captured when Model is set, and each frame's rotation is multiplied
        /// onto them rather than onto the bone's current transform, so rotations do not compound
        /// across frames.
        /// </summary>
        private Matrix myCannonOriginalTransform;

        private ModelBone myTurretBone;
        private Matrix myTurretOriginalTransform;
        private XformInfo myTurretXform;
        /// <summary>
        /// Multiplies the right stick's X value, so a fully deflected stick gives a turret
        /// RotationAngle of -3 or 3.
        /// </summary>
        private float myTurretRotationSpeed = 3;

        private float mySteerAngle;
        private XformInfo mySteerXform;
        private ModelBone myLeftFrontSteerBone;
        private Matrix myLeftFrontSteerOriginalTransform;
        private ModelBone myRightFrontSteerBone;
        private Matrix myRightFrontSteerOriginalTransform;

        //-- wheels index 0 = left_front, 1=left_back, 2=right_front, 3 = right_back
        private ModelBone[] myWheelBones;
        private Matrix[] myWheelOriginalTransforms;
        private XformInfo myWheelsXform;

        private Ammo[] myAmmo;
        private int myAmmoIndex;
        /// <summary>
        /// Reload and cooldown timers are null while idle and count elapsed seconds up from 0 once
        /// started; each is cleared after it passes its wait time.
        /// </summary>
        private double? myAmmoTimeout = null;
        private double myAmmoWaitTime = 5;
        private Ammo[] myTracer;
        private int myTracerIndex;
        private double? myTracerTimeout = null;
        private double myTracerWaitTime = 5;
        private double? myLastFireTimeout= null;
        /// <summary>
        /// Shared by shells and the tracer: after any fire attempt, no other attempt can happen
        /// until this passes 0.5 seconds.
        /// </summary>
        private double? myLastFireWaitTime = .5;

        private int myArmor = 100;
        /// <summary>
        /// Started at 0 by the Armor setter on damage (small) and by Update on destruction (large);
        /// each keeps the rumble going for its wait time.
        /// </summary>
        private double? mySmallVibrationTimeout = null;
        private double mySmallVibrationWaitTime = .5;
        private double? myLargeVibrationTimeout = null;
        private double myLargeVibrationWaitTime = 5;

        private View myAuxView;

        private SoundEffect myCannonSound;
        private SoundEffect myDryFireSound;
        private SoundEffect myImpactSound;
        private SoundEffect myExplosionSound;
        private SoundEffect myEngineSound;
        private SoundEffectInstance myEngineSoundInstance;
        /// <summary>
        /// Set after the impact sound plays in HandleCollision and cleared in Update once Collision
        /// is false, so one continuing contact plays the sound only once.
        /// </summary>
        private bool myCollisionSoundPlayed;
        /// <summary>
        /// True from the frame armor reaches zero until the five-second wreck period ends; it makes
        /// the explosion effects run once.
        /// </summary>
        private bool myDisabled;

        private PlayerIndex myPlayer;

        public Tank() {
            myTurretXform = new XformInfo();
            mySteerXform = new XformInfo();
            myWheelsXform = new XformInfo();
            myWheelsXform.RotationAxis = Vector3.UnitX;
            mySteerXform.SlerpAmount = .5f;
            SlerpAmount = .03f;
            Speed = 20;
            Visible = true;
            ViewUp = 500;
            ViewPosition = 1100;
            ViewLookAt = 4000;

            // Every round is created up front with this tank as Parent, which Ammo's reset needs
            // in order to move hidden rounds back to the tank.
            myAmmo = new Ammo[10];
            for (int i = 0; i < myAmmo.Length; i++) {
                myAmmo[i] = new Ammo();
                myAmmo[i].Parent = this;
            }

            myTracer = new Ammo[1];
            for (int i = 0; i < myTracer.Length; i++) {
                myTracer[i] = new Ammo();
                myTracer[i].Parent = this;
            }
        }

        public override void Update(double elapsedSeconds, ref Object[] objects) {
            GamePadState _padState = GamePad.GetState(myPlayer);

            // With no rumble timer running, the motors are stopped every frame.
            if (mySmallVibrationTimeout == null && myLargeVibrationTimeout == null) {
                GamePad.SetVibration(myPlayer, 0, 0);
            }
            if (mySmallVibrationTimeout != null) {
                if (mySmallVibrationTimeout > mySmallVibrationWaitTime && mySmallVibrationTimeout != null) {
                    mySmallVibrationTimeout = null;
                    GamePad.SetVibration(myPlayer, 0, 0);
                }
                else {
                    // While the timer is under 0.5 seconds, the left motor runs at half strength
                    // and the timer advances, so a hit rumbles for about half a second.
                    GamePad.SetVibration(myPlayer, .5f, 0);
                    mySmallVibrationTimeout += elapsedSeconds;
                }
            }

            // Destroyed branch: input, firing, reloading, movement and round updates are all
            // skipped, and only the turret transform and the base update run before the early
            // return.
            if (myArmor <= 0) {
                if (!myDisabled) {
                    myExplosionSound.Play(1, 0, 0);
                    myLargeVibrationTimeout = 0;
                    myDisabled = true;
                    // The tank stops where it was hit, and its engine with it.
                    Velocity = Vector3.Zero;
                    myEngineSoundInstance.Pause();
                }
                // Full left-motor rumble is set again every frame while destroyed, overriding the
                // zero set above.
                GamePad.SetVibration(myPlayer, 1, 0);
                if (myLargeVibrationTimeout != null) {
                    // After five seconds the tank revives: rumble off, disabled cleared, and armor
                    // restored to 100 through the field, so the Armor setter's damage effects do
                    // not fire.
                    if (myLargeVibrationTimeout > myLargeVibrationWaitTime
                        && myLargeVibrationTimeout != null) {
                        myLargeVibrationTimeout = null;
                        GamePad.SetVibration(myPlayer, 0, 0);
                        myDisabled = false;
                        myArmor = 100;
                    }
                    else {
                        myLargeVibrationTimeout += elapsedSeconds;
                    }
                }
                myTurretXform.Update();
                base.Update(elapsedSeconds, ref objects);
                return;
            }

            // Fire cooldown counts up after each fire attempt and clears once past 0.5 seconds,
            // which lets fireCannon run again.
            if(myLastFireTimeout != null) {
                myLastFireTimeout += elapsedSeconds;
                if (myLastFireTimeout > myLastFireWaitTime) {
                    myLastFireTimeout = null;
                }
            }
            // Each pool's reload timer runs only after its last round is fired; when it exceeds
            // five seconds the index returns to 0, restoring the full count.
            reload(ref myTracerTimeout, elapsedSeconds, myTracerWaitTime, ref myTracerIndex);
            reload(ref myAmmoTimeout, elapsedSeconds, myAmmoWaitTime, ref myAmmoIndex);

            // Speed stays 0 without a connected pad, so move still runs and brings the tank to
            // rest.
            float _speed = 0f;
            if (_padState.IsConnected) {
                myTurretXform.RotationAngle = _padState.ThumbSticks.Right.X * -myTurretRotationSpeed;
                // Cannon pitch changes by up to 0.05 radians per frame; pushing the stick up
                // lowers the stored tilt, which wraps through 2π and is limited by CannonTilt.
                CannonTilt -= (_padState.ThumbSticks.Right.Y * .05f);
                steer(-_padState.ThumbSticks.Left.X);
                // Throttle is the left stick's Y scaled by Speed (20), so full forward gives 20
                // and full back gives -20.
                _speed = Speed * _padState.ThumbSticks.Left.Y;

                // The left trigger takes priority: with both triggers past 0.7, only the tracer is
                // fired.
                if (_padState.Triggers.Left > .7f) {
                    fireTracer();
                }
                else if (_padState.Triggers.Right > .7f) {
                    fireAmmo();
                }
            }

            myTurretXform.Update();
            mySteerXform.Update();
            move(_speed);

            // Rounds are updated only while the tank is alive, after the tank's own movement for
            // this frame.
            for (int i = 0; i < myAmmo.Length; i++) {
                myAmmo[i].Update(elapsedSeconds, ref objects);
            }
            for (int i = 0; i < myTracer.Length; i++) {
                myTracer[i].Update(elapsedSeconds, ref objects);
            }

            // The looping engine sound follows motion, paused at zero velocity and resumed
            // otherwise, so EngineSound must be set before the first Update.
            if (Velocity == Vector3.Zero) {
                if (myEngineSoundInstance.State == SoundState.Playing) {
                    myEngineSoundInstance.Pause();
                }
            }
            else {
                if (myEngineSoundInstance.State != SoundState.Playing) {
                    myEngineSoundInstance.Play();
                }
            }

            if (!Collision) {
                myCollisionSoundPlayed = false;
            }
            base.Update(elapsedSeconds, ref objects);
        }

        public override void PrepareDraw() {
            //-- Rotate an object with the give bone's original reference frame.
            Matrix _cannonMat = Matrix.CreateRotationX(myCannonTilt);
            // Pitch is a rotation about X applied in the bone's local frame before its rest
            // transform, so the cannon tilts around its own pivot.
            myCannonBone.Transform = _cannonMat * myCannonOriginalTransform;

            myTurretBone.Transform = myTurretXform.Transform * myTurretOriginalTransform;

            myLeftFrontSteerBone.Transform = mySteerXform.Transform * myLeftFrontSteerOriginalTransform;
            myRightFrontSteerBone.Transform = mySteerXform.Transform * myRightFrontSteerOriginalTransform;

            // All four wheels share one rotation, indexed as in the field comment.
            for (int i = 0; i < myWheelBones.Length; i++) {
                myWheelBones[i].Transform = myWheelsXform.Transform * myWheelOriginalTransforms[i];
            }

            // Rounds are prepared together with the tank so Draw can render them in the same pass.
            for (int i = 0; i < myAmmo.Length; i++) {
                myAmmo[i].PrepareDraw();
            }

            for (int i = 0; i < myTracer.Length; i++) {
                myTracer[i].PrepareDraw();
            }

            base.PrepareDraw();
        }

        public override void Draw(View currentView) {
            for (int i = 0; i < myAmmo.Length; i++) {
                myAmmo[i].Draw(currentView);
            }
            for (int i = 0; i < myTracer.Length; i++) {
                myTracer[i].Draw(currentView);
            }
            base.Draw(currentView);
        }

        public override void HandleCollision(Object obj) {
            // Only objects whose runtime type is exactly GalriLia.Tank are checked; other objects
            // go straight to the base handler.
            if (obj.GetType().ToString() == "GalriLia.Tank") {
                // Direction from the other tank to this one. A negative dot product with this
                // tank's velocity means it is driving toward the other, so it is stopped, while
                // backing away is allowed. Example: other at the origin, this at (10,0,0) moving
                // (-5,0,0) gives dot -50, so velocity is zeroed.
                Vector3 _dirColliding = this.Translation - obj.Translation;

                float dot = Vector3.Dot(Velocity, _dirColliding);

                if (dot < 0) {
                    Velocity = Vector3.Zero;

                    if (!myCollisionSoundPlayed) {
                        myImpactSound.Play(1, -1, 0);
                        myCollisionSoundPlayed = true;
                    }
                }
            }
            base.HandleCollision(obj);
        }

        public override Model Model {
            get {
                return base.Model;
            }
            set {
                base.Model = value;
                // The model must contain each of these named bones, and it must be assigned before
                // PrepareDraw runs, since the rest transforms are captured here.
                myCannonBone = Model.Bones["canon_geo"];
                myCannonOriginalTransform = myCannonBone.Transform;

                myTurretBone = Model.Bones["turret_geo"];
                myTurretOriginalTransform = myTurretBone.Transform;

                myLeftFrontSteerBone = Model.Bones["l_steer_geo"];
                myLeftFrontSteerOriginalTransform = myLeftFrontSteerBone.Transform;
                myRightFrontSteerBone = Model.Bones["r_steer_geo"];
                myRightFrontSteerOriginalTransform = myRightFrontSteerBone.Transform;

                //--Setup wheels and their orignal transforms.
                myWheelBones = new ModelBone[4];
                myWheelOriginalTransforms = new Matrix[4];
                myWheelBones[0] = Model.Bones["l_front_wheel_geo"];
                myWheelBones[1] = Model.Bones["l_back_wheel_geo"];
                myWheelBones[2] = Model.Bones["r_front_wheel_geo"];
                myWheelBones[3] = Model.Bones["r_back_wheel_geo"];
                myWheelOriginalTransforms[0] = myWheelBones[0].Transform;
                myWheelOriginalTransforms[1] = myWheelBones[1].Transform;
                myWheelOriginalTransforms[2] = myWheelBones[2].Transform;
                myWheelOriginalTransforms[3] = myWheelBones[3].Transform;

                CannonTilt = 0;

                // A view attached to this tank follows the cannon bone.
                ViewBone = myCannonBone;
            }
        }

        #region Property
        public Ammo[] Ammo {
            get { return myAmmo; }
            set { myAmmo = value; }
        }
        public int AmmoCount {
            // Rounds left: 10 shells with index 3 gives 7.
            get { return myAmmo.Length - myAmmoIndex; }
        }
        public Ammo[] Tracer {
            get { return myTracer; }
            set { myTracer = value; }
        }
        public int TracerCount {
            get { return myTracer.Length - myTracerIndex; }
        }
        public Model AmmoModel {
            get { return myAmmo[0].Model; }
            // Must be assigned after construction and before rounds are drawn; every shell and the
            // tracer share this model and start hidden.
            set {
                for (int i = 0; i < myAmmo.Length; i++) {
                    myAmmo[i].Model = value;
                    myAmmo[i].Visible = false;
                }                
                for (int i = 0; i < myTracer.Length; i++) {
                    myTracer[i].Model = value;
                    myTracer[i].Visible = false;
                    // The tracer's ViewBone is the model root, so a view attached to it follows
                    // the round itself.
                    myTracer[i].ViewBone = myTracer[i].Model.Root;
                }
            }
        }

        public float CannonTilt {
            get { return myCannonTilt; }
            set {
                // Wraps the angle into [0, 2π), then accepts it only if it lies in [0, 0.3] or
                // [5.7, 2π); any other value leaves the tilt unchanged. Example: 0 minus 0.1
                // becomes about 6.18 and is accepted, while 0.35 is rejected.
                float _newValue = value;
                while (_newValue >= MathHelper.TwoPi) {
                    _newValue -= MathHelper.TwoPi;
                }
                while (_newValue < 0) {
                    _newValue += MathHelper.TwoPi;
                }
                if (myCannonTilt != _newValue) {
                    if (_newValue >= 5.7 || (_newValue <= .3 && _newValue >= 0)){
                        myCannonTilt = _newValue;
                    }
                }
            }
        }

        public View AuxView {
            get { return myAuxView; }
            set { myAuxView = value; }
        }

        public SoundEffect CannonSound {
            get { return myCannonSound; }
            set { myCannonSound = value; }
        }
        public SoundEffect DryFireSound {
            get { return myDryFireSound; }
            set { myDryFireSound = value; }
        }
        public SoundEffect ImpactSound {
            get { return myImpactSound; }
            set { myImpactSound = value; }
        }
        public SoundEffect ExplosionSound {
            get { return myExplosionSound; }
            set { myExplosionSound = value; }
        }
        public SoundEffect EngineSound {
            get { return myEngineSound; }
            set {
                myEngineSound = value;
                // Creates the looping instance that Update plays and pauses, with volume fixed at
                // 0.3.
                myEngineSoundInstance = myEngineSound.CreateInstance();
                myEngineSoundInstance.IsLooped = true;
                myEngineSoundInstance.Volume = .3f;
            }
        }
        public int Armor {
            get { return myArmor; }
            set {
                // Clamps at 0, and any decrease plays the impact sound and starts the half-second
                // small rumble. Example: armor 3 hit for 5 becomes 0, which triggers destruction
                // in the next Update.
                if (value < 0) {
                    value = 0;
                }
                if (value < myArmor){
                    myImpactSound.Play();
                    mySmallVibrationTimeout = 0;
                }
                myArmor = value;
            }
        }
        public PlayerIndex PlayerIndex {
            get { return myPlayer; }
            set { myPlayer = value; }
        }
        #endregion

        #region private function
        private void spinWheels(float speed) {
            // Direction sets an angle of 1 or -1, and the slerp amount scales with throttle: full
            // speed gives 0.15, half gives 0.075, and standstill gives 0 while keeping the last
            // direction.
            if (speed > 0) {
                myWheelsXform.RotationAngle = 1;
            }
            else if (speed < 0) {
                myWheelsXform.RotationAngle = -1;
            }

            myWheelsXform.SlerpAmount = Math.Abs(speed / Speed * .15f);
            myWheelsXform.Update();
        }

        private void move(float speed) {
            // Turning scales with throttle, so a stopped tank cannot turn and reversing turns the
            // other way. Example: steer 0.5 at speed -10 of 20 gives RotationAngle -0.25.
            RotationAngle = mySteerAngle *(speed/Speed);
            // Velocity runs along negated Forward, the same sign convention fireCannon uses for
            // shell velocity.
            Velocity = -1f * (Transform.Forward * speed);

            spinWheels(speed);
        }

        private void steer(float angle) {
            // Acts only when the stick value changes; the steer transform is reset and then given
            // the new angle, and a zero angle just resets it.
            if (angle != mySteerAngle) {
                if (angle == 0) {
                    mySteerXform.ResetRotation();
                }
                else {
                    mySteerXform.ResetRotation();
                    mySteerXform.Update();
                    mySteerXform.RotationAngle = angle;
                }
                mySteerAngle = angle;
            }
        }

        /// <summary>
        /// The ref parameters let one routine advance either pool's timer and index.
        /// </summary>
        private void reload (ref double? timeout, double elapsedSeconds, double waitTime, ref int index) {
            if (timeout != null) {
                timeout += elapsedSeconds;
                if (timeout > waitTime) {
                    index = 0;
                    timeout = null;
                }
            }
        }

        private void fireAmmo() {
            fireCannon(ref myAmmo, ref myAmmoIndex, ref myAmmoTimeout);
        }

        private void fireTracer() {
            if (fireCannon(ref myTracer, ref myTracerIndex, ref myTracerTimeout)) {
                // fireCannon has already advanced the index, so index - 1 is the round just
                // launched; attaching the auxiliary view lets that camera follow the tracer until
                // Ammo's reset clears it.
                myTracer[myTracerIndex - 1].View = myAuxView;
            }
        }

        private bool fireCannon(ref Ammo[] ammo, ref int index, ref double? timeout) {
            // Any attempt, including a dry fire, starts the shared 0.5 second cooldown, so the
            // dry-fire sound repeats at most twice a second while a trigger is held.
            if (myLastFireTimeout != null) {
                return false;
            }
            myLastFireTimeout = 0;
            if (index >= ammo.Length) {
                myDryFireSound.Play(.3f, 0, 0);
                return false;
            }
            ammo[index].Visible = true;
            // The cannon bone's transform from BoneTransforms supplies both the starting position
            // and the orientation of the round.
            Matrix _cannon = BoneTransforms[myCannonBone.Index];
            ammo[index].Translation = _cannon.Translation;
            ammo[index].Transform = _cannon * ammo[index].Transform;
            // Launch speed is 100 along negated Forward, matching the driving direction used in
            // move.
            ammo[index].Velocity = _cannon.Forward * -100;
            myCannonSound.Play(.3f, 0, 0);
            myLastFireTimeout = 0;
            index++;
            // Firing the last round starts this pool's reload timer.
            if (index >= ammo.Length) {
                timeout = 0;
            }
            return true;
        }
        #endregion
    }
}
