/*
 * A MonoGame game that shows one camera View, a flat rectangle at height zero and labelled axes,
 * and writes two intersection results to the console. Initialize sets up the View and the
 * rectangle, wires the four events to the rectangle's handlers and raises each one once, so the
 * rectangle's fill mode, colours and shading are set before anything is drawn. LoadContent then
 * creates the BasicEffect and the Axis, which need the GraphicsDevice. Each Draw clears to white,
 * feeds the View's matrices to the effect, and draws the rectangle and the axis.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GalriLia;

namespace GalriLiaExample
{
    /// <summary>
    /// The library's example: one View that draws a RectanglePrimitive, coloured through
    /// Primitive's handlers subscribed to events of the CSS450Events delegate types, and the Axis
    /// labels; it prints what Primitive.Intersects returns for one sphere and one ray.
    /// </summary>
    public class Example : Game
    {
        private GraphicsDeviceManager myGraphics;
        private View myView;
        private RectanglePrimitive myRectangle;
        private BasicEffect myEffect;
        private Axis myAxis;

        public event FillModeEventHandler FillModeChanged;
        public event ColorEventHandler FillColorChanged;
        public event ColorEventHandler ShadingColorChanged;
        public event BoolEventHandler ShadingChanged;

        public Example()
        {
            myGraphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            myView = new View();
            myView.Init(myGraphics, Matrix.Identity);
            myView.PositionOriginal = new Vector3(0, 150, 150);
            myView.FarPlane = 1000;
            myView.Update(Matrix.Identity);

            myRectangle = new RectanglePrimitive(myGraphics);
            myRectangle.Start = new Vector3(-50, 0, -50);
            myRectangle.End = new Vector3(50, 0, 50);
            // Center is the midpoint of Start and End, here the origin. This one sphere of radius
            // 50 therefore reaches the middle of each edge but not the corners, which lie about
            // 70.7 away.
            myRectangle.BoundingSphereArr = new BoundingSphere[] { new BoundingSphere(myRectangle.Center, 50) };

            FillModeChanged += myRectangle.FillModeChanged;
            FillColorChanged += myRectangle.FillColorChanged;
            ShadingColorChanged += myRectangle.ShadingColorChanged;
            ShadingChanged += myRectangle.ShadingChanged;
            // Each event is raised only after its handler is added, because raising an event with
            // no subscriber throws NullReferenceException. The four calls give the rectangle a
            // solid fill, SteelBlue corners and an Orange centre before the first draw.
            FillModeChanged(this, new FillModeEventArgs(FillMode.Solid));
            FillColorChanged(this, new ColorEventArgs(Color.SteelBlue));
            ShadingColorChanged(this, new ColorEventArgs(Color.Orange));
            ShadingChanged(this, new BoolEventArgs(true));

            // The centres are 80 apart and the radii add up to 90, so the spheres overlap. As
            // LibraryTests checks, the result is then the unit vector from the rectangle's sphere
            // toward the probe, here (1, 0, 0).
            Vector3? normal = myRectangle.Intersects(new BoundingSphere(new Vector3(80, 0, 0), 40), Matrix.Identity);
            Console.WriteLine("sphere at (80, 0, 0): " + (normal == null ? "no hit" : "normal " + normal));
            // The ray starts 200 from the origin and points at it. By the rule LibraryTests checks
            // (10 − 2 − 0.5 = 7.5), the distance printed is 200 − 50 − 5 = 145.
            Intersection? hit = myRectangle.Intersects(new BoundingSphere(Vector3.Zero, 5),
                new Ray(new Vector3(-200, 0, 0), Vector3.UnitX));
            Console.WriteLine("ray from (-200, 0, 0) along X: "
                + (hit == null ? "no hit" : "normal " + hit.Value.normal + ", distance " + hit.Value.distance));

            // base.Initialize calls LoadContent, so myEffect and myAxis are only set from this
            // point on.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            myEffect = new BasicEffect(GraphicsDevice);
            myEffect.VertexColorEnabled = true;
            // The axis runs from (100, 0, 100) to (-100, 0, -100), across the rectangle's
            // diagonal. Its font comes from the "Content" root set in the constructor.
            myAxis = new Axis(GraphicsDevice, new Vector3(100, 0, 100), new Vector3(-100, 0, -100));
            myAxis.Font = Content.Load<SpriteFont>("Font");
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.White);
            myView.Apply();
            myEffect.View = myView.ViewMatrix;
            myEffect.Projection = myView.ProjectionMatrix;
            myEffect.CurrentTechnique.Passes[0].Apply();
            myRectangle.Draw(Matrix.Identity);
            myAxis.Draw(myView);
            base.Draw(gameTime);
        }
    }
}
