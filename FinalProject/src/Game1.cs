/*
 * Runs a two-player tank game split across four views. LoadContent starts a looping background
 * sound and places two tanks that face each other, and it must run before Update or Draw because
 * it fills myObjects. Each frame, Update reads the first gamepad for exit and pause and then,
 * unless paused, advances every object with the frame's elapsed seconds. Draw prepares every
 * object once, draws all of them into each of the four views, and then draws a HUD overlay for
 * both tanks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using GalriLia;

namespace FinalProject
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        private GraphicsDeviceManager myGraphics;
        private Display myDisplay;
        /// <summary>
        /// Slots 0 and 1 hold the two tanks, and Draw casts both back to Tank for the HUD.
        /// </summary>
        private Object[] myObjects;
        private SoundEffect mySong;
        private SoundEffectInstance mySongInstance;
        private bool myGamePaused;
        /// <summary>
        /// Start-button state from the previous Update, used to act only on the frame the button
        /// goes down.
        /// </summary>
        private bool myStartPressed;
        /// <summary>
        /// Seconds since the last update, handed to every object; for example, 60 updates a second
        /// give about 0.0167.
        /// </summary>
        private double mySecondsElapsed;

        //Constructor
        public Game1()
        {
            myGraphics = new GraphicsDeviceManager(this);
            myDisplay = new Display();           
            Content.RootDirectory = "Content";
        }
        
        protected override void Initialize()
        {
            // The back buffer matches the current display mode, so a 1920x1080 desktop gives a
            // 1920x1080 buffer.
            myGraphics.PreferredBackBufferWidth = myGraphics.GraphicsDevice.DisplayMode.Width;
            myGraphics.PreferredBackBufferHeight = myGraphics.GraphicsDevice.DisplayMode.Height;
            // Asked for once the device exists, so it takes the most samples the device offers.
            myGraphics.PreferMultiSampling = true;
            myGraphics.ApplyChanges();
            // Runs after ApplyChanges, so the manager it receives already carries the new
            // back-buffer size.
            myDisplay.Init(myGraphics);
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // The SpriteBatch is created here because it needs the GraphicsDevice.
            myDisplay.SpriteBatch = new SpriteBatch(GraphicsDevice);
            myDisplay.Font = Content.Load<SpriteFont>("Miramonte");

            mySong = Content.Load<SoundEffect>("Sounds\\kickstarter");
            mySongInstance = mySong.CreateInstance();
            mySongInstance.IsLooped = true;
            mySongInstance.Volume = 0.3f;
            mySongInstance.Play();


            myObjects = new Object[2];

            myObjects[0] = new Tank();
            setupTank((Tank) myObjects[0], myDisplay.FirstMainView, myDisplay.FirstAuxView);
            ((Tank) myObjects[0]).PlayerIndex = PlayerIndex.One;
            // The tanks start 6000 units apart on Z, and the second is turned by pi about Y so the
            // two face each other.
            myObjects[0].Translation = new Vector3(0.0f, 0.0f, -3000.0f);

            myObjects[1] = new Tank();
            setupTank((Tank) myObjects[1], myDisplay.SecondMainView, myDisplay.SecondAuxView);
            ((Tank) myObjects[1]).PlayerIndex = PlayerIndex.Two;
            myObjects[1].Translation = new Vector3(0.0f, 0.0f, 3000.0f);
            myObjects[1].RotationQ = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.Pi);

        }

        protected override void UnloadContent()
        {
            
        }

        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();

            // The pause flag flips only on the frame Start goes down, so one press is one change.
            bool startPressed = GamePad.GetState(PlayerIndex.One).Buttons.Start == ButtonState.Pressed;
            // Holding Start for three frames toggles only on the first, because myStartPressed is
            // true for the next two.
            if (startPressed && !myStartPressed)
            {
                if (myGamePaused)
                    myGamePaused = false;
                else
                    myGamePaused = true;
            }
            myStartPressed = startPressed;

            // Paused frames skip object updates, but the pad is read above, so Start can still
            // unpause.
            if (myGamePaused)
            {
                base.Update(gameTime);
                return;
            }

            mySecondsElapsed = gameTime.ElapsedGameTime.TotalSeconds;

            foreach (Object obj in myObjects)
                obj.Update(mySecondsElapsed, ref myObjects);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Opaque blending and default depth testing are reset every frame before the 3D
            // passes.
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // Preparation runs once per object per frame rather than once per view.
            foreach (Object obj in myObjects)
                obj.PrepareDraw();

            GraphicsDevice.Clear(Color.CornflowerBlue);
            
            // Every object is drawn in all four views, so each tank is rendered four times a
            // frame.
            myDisplay.FirstMainView.Apply();
            drawObjects(myDisplay.FirstMainView);

            myDisplay.FirstAuxView.Apply();
            drawObjects(myDisplay.FirstAuxView);

            myDisplay.SecondMainView.Apply();
            drawObjects(myDisplay.SecondMainView);

            myDisplay.SecondAuxView.Apply();
            drawObjects(myDisplay.SecondAuxView);

            // The overlay comes last so the HUD sits on top of all four views.
            myDisplay.Overlay.Apply();
            myDisplay.DrawHUD((Tank) myObjects[0], (Tank) myObjects[1]);
           
            base.Draw(gameTime);
        }

        private void setupTank(Tank currentTank, View mainView, View auxView)
        {
            // ContentManager caches assets by name, so both tanks share the same loaded model and
            // sounds.
            currentTank.Model = Content.Load<Model>("Models\\tank\\tank");
            currentTank.View = mainView;
            currentTank.AuxView = auxView;

            // load the projectile model
            currentTank.AmmoModel = Content.Load<Model>("Models\\ammo");

            // load the projectile weapon fired sound
            currentTank.CannonSound = Content.Load<SoundEffect>("Sounds\\Cannon");

            // load the empty weapon clip fired sound
            currentTank.DryFireSound = Content.Load<SoundEffect>("Sounds\\DryFire");

            // load the target hit sound
            currentTank.ImpactSound = Content.Load<SoundEffect>("Sounds\\Impact");

            // load the target destroyed sound
            currentTank.ExplosionSound = Content.Load<SoundEffect>("Sounds\\Explosion");

            // load the tank engine rumble sound
            currentTank.EngineSound = Content.Load<SoundEffect>("Sounds\\TankEngine");
        }

        private void drawObjects(View currentView)
        {
            foreach (Object obj in myObjects)
                obj.Draw(currentView);
        }
    }
}
