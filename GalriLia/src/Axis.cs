using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



namespace GalriLia
{
    /// <summary>
    /// UI Element that displays four axis labels in 3d space, 'x+', 'x-', 'z+', and 'z-'
    /// </summary>
    public class Axis
    {
        private string myXpStr = "X+";
        private string myXnStr = "X-";
        private string myZpStr = "Z+";
        private string myZnStr = "Z-";
        private Vector3 myXpPos;
        private Vector3 myXnPos;
        private Vector3 myZpPos;
        private Vector3 myZnPos;
        private SpriteBatch mySpriteBatch;
        private SpriteFont myFont;
        private Vector3 myCameraPos;

        /// <summary>
        /// Instantiate the axis UI Element
        /// </summary>
        /// <param name="graphicsDevice">The GraphicsDevice we're drawing to</param>
        /// <param name="worldMax">The outer boundary of where the UI Elements are drawn</param>
        /// <param name="worldMin">The inner boundary of where the UI Elements are drawn</param>
        public Axis(GraphicsDevice graphicsDevice, Vector3 worldMax, Vector3 worldMin)
        {
            mySpriteBatch = new SpriteBatch(graphicsDevice);
            myXpPos = Vector3.UnitX * worldMax.X;
            myXnPos = Vector3.UnitX * worldMin.X;
            myZpPos = Vector3.UnitZ * worldMax.Z;
            myZnPos = Vector3.UnitZ * worldMin.Z;
        }

        /// <summary>
        /// Draws all of the axis labels as seen from the given view
        /// </summary>
        /// <param name="currentView">The view we're drawing to</param>
        public void Draw(View currentView)
        {
            mySpriteBatch.Begin();
            // The camera's world position is needed for the distance fade in drawAxis.
            myCameraPos = Vector3.Transform(currentView.PositionOriginal, currentView.Transform);

            drawAxis(currentView, myXpPos, myXpStr);
            drawAxis(currentView, myXnPos, myXnStr);
            drawAxis(currentView, myZpPos, myZpStr);
            drawAxis(currentView, myZnPos, myZnStr);

            mySpriteBatch.End();
        }

        private void drawAxis(View currentView, Vector3 position, string str)
        {
            // get the transformed projection position in screen space
            Vector3 projection = currentView.Project(position);

            // check if this UI element is in the screen bounds first
            if (projection.Z < 0.0f || projection.Z > 1.0f)
            {
                return;
            }

            // fade the letters the further away they are
            float dist = (position - myCameraPos).Length();
            // Linear fade: at half the far-plane distance, opacity is 0.5. It is applied to the
            // text scale, so labels shrink with distance.
            float opacity = (currentView.FarPlane - dist) / currentView.FarPlane;

            Vector2 drawPos2d = new Vector2(projection.X, projection.Y);

            // Centres the text on the projected point.
            Vector2 origin = myFont.MeasureString(str) / 2;

            mySpriteBatch.DrawString(myFont, str, drawPos2d, Color.Black, 0.0f, origin, 1.0f * opacity, SpriteEffects.None, 0.5f);
        }

        /// <summary>
        /// The SpriteFont to use for the axis characters
        /// </summary>
        public SpriteFont Font { get { return myFont;  } set { myFont = value;  } }
    }

    /// <summary>
    /// Represents an infinite plane in space
    /// </summary>
    public struct Intersection
    {
        /// <summary>
        /// Normal of the plane
        /// </summary>
        public Vector3 normal; // normal of the plane you collided with

        /// <summary>
        /// The closest distance from the origin of the plane to the point of intersection
        /// </summary>
        public float distance; // the closest distance to the point of collision

        /// <summary>
        /// Wraps the constructor to instantiate the Intersection object
        /// </summary>
        /// <param name="newNormal">Normal of the plane</param>
        /// <param name="newDistance">The closest distance to the point of collision</param>
        public Intersection(Vector3 newNormal, float newDistance)
        {
            normal = newNormal;
            distance = newDistance;
        }
    }
}
