using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using FinalProject;
using GalriLia;
using GamePads;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs a real game until its script returns false. The script runs after each update; Pixels
    /// holds the back buffer of the last frame drawn after Capture was set.
    /// </summary>
    public class Session : DrawableGameComponent
    {
        private const string ChildVariable = "TESTS_GAME_CHILD";

        private Func<Session, bool> myScript;
        private Exception myFailure;

        public int Frame;
        public bool Capture;
        public Color[] Pixels;
        public int Width;
        public int Height;
        public VirtualGamePads Pads;

        private Session(Game game, Func<Session, bool> script) : base(game)
        {
            myScript = script;
        }

        /// <summary>
        /// MonoGame runs one game per process: a test that starts one runs again, alone, in a
        /// process of its own, and passes when that process does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Alone(Action test)
        {
            if (Environment.GetEnvironmentVariable(ChildVariable) != null)
            {
                test();
                return;
            }
            MethodBase caller = new StackFrame(1).GetMethod();
            ProcessStartInfo start = new ProcessStartInfo("dotnet");
            start.ArgumentList.Add(Assembly.GetExecutingAssembly().Location);
            start.ArgumentList.Add(caller.DeclaringType.FullName);
            start.ArgumentList.Add(caller.Name);
            start.Environment[ChildVariable] = "1";
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process child = Process.Start(start))
            {
                // Both streams are read at once, so a full one cannot stall the child.
                System.Threading.Tasks.Task<string> errors = child.StandardError.ReadToEndAsync();
                string output = child.StandardOutput.ReadToEnd() + errors.Result;
                child.WaitForExit();
                Assert.True(child.ExitCode == 0, output);
            }
        }

        /// <summary>
        /// The child process: runs the one test named by its arguments.
        /// </summary>
        public static int Main(string[] args)
        {
            object test = Activator.CreateInstance(Type.GetType(args[0]));
            try
            {
                test.GetType().GetMethod(args[1]).Invoke(test, null);
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return 1;
            }
        }

        /// <summary>
        /// Game1 as the pad stand-in starts it, with both virtual pads attached.
        /// </summary>
        public static Session Play(Func<Session, bool> script)
        {
            Game1 game = new Game1();
            VirtualGamePads pads = new VirtualGamePads(game);
            game.Components.Add(pads);
            return Run(game, script, pads);
        }

        public static Session Run(Game game, Func<Session, bool> script, VirtualGamePads pads = null)
        {
            Session session = new Session(game, script);
            session.Pads = pads;
            game.Components.Add(session);
            game.Run();
            if (session.myFailure != null)
                throw new Exception("script failed", session.myFailure);
            return session;
        }

        public override void Update(GameTime gameTime)
        {
            Frame++;
            try
            {
                if (!myScript(this))
                    Game.Exit();
            }
            catch (Exception e)
            {
                myFailure = e;
                Game.Exit();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (Capture)
            {
                Width = GraphicsDevice.PresentationParameters.BackBufferWidth;
                Height = GraphicsDevice.PresentationParameters.BackBufferHeight;
                Pixels = new Color[Width * Height];
                GraphicsDevice.GetBackBufferData(Pixels);
                Capture = false;
            }
        }

        /// <summary>
        /// Whether a pixel within one of (x, y) has the colour: lines may land a pixel either way.
        /// </summary>
        public bool Near(int x, int y, Color color)
        {
            for (int dy = -1; dy <= 1; dy++)
                for (int dx = -1; dx <= 1; dx++)
                    if (x + dx >= 0 && x + dx < Width && y + dy >= 0 && y + dy < Height
                        && Pixels[(y + dy) * Width + x + dx] == color)
                        return true;
            return false;
        }

        public void Press(int player, string control, float value)
        {
            Pads.Enqueue(player + " " + control + " " + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Whether the game now reads the control as pressed.
        /// </summary>
        public bool Held(int player, string control)
        {
            GamePadState state = GamePad.GetState((PlayerIndex)(player - 1));
            return control == "LeftTrigger" ? state.Triggers.Left > 0 : state.Triggers.Right > 0;
        }

        public object Member(string name)
        {
            return Game.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
        }

        public GalriLia.Object[] Objects { get { return (GalriLia.Object[])Member("myObjects"); } }
        public Tank First { get { return (Tank)Objects[0]; } }
        public Tank Second { get { return (Tank)Objects[1]; } }
        public Display Display { get { return (Display)Member("myDisplay"); } }
        public bool Paused { get { return (bool)Member("myGamePaused"); } }
        public GraphicsDeviceManager Graphics { get { return (GraphicsDeviceManager)Member("myGraphics"); } }
    }
}
