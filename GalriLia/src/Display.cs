/*
 * Lays out a two-player split screen and draws its HUD: a full-screen overlay view, two
 * side-by-side main views, and a small square auxiliary view in the top-right corner of each half.
 * The outlines and crosshairs are screen rectangles and crosses that are unprojected through the
 * overlay into world-space line lists, so they can be drawn with the overlay's BasicEffect. Init
 * must run before DrawHUD, and Font and SpriteBatch must be assigned through their properties,
 * since nothing here creates them. A device reset recomputes the layout and HUD geometry but keeps
 * each view's far plane.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalriLia
{
    /// <summary>
    /// Controls the Display that the game takes place on.
    /// </summary>
    public class Display
    {
        private GraphicsDeviceManager myGraphics;
        private View myOverlay;
        private View myFirstMainView;
        private View myFirstAuxView;
        private View mySecondMainView;
        private View mySecondAuxView;
        private Matrix myWorldMatrix;
        private VertexPositionColor[] myFirstMainOutline;
        private VertexPositionColor[] myFirstAuxOutline;

        private VertexPositionColor[] mySecondMainOutline;
        private VertexPositionColor[] mySecondAuxOutline;

        private short[] myFirstMainOutlineIndices;
        private short[] myFirstAuxOutlineIndices;
        private short[] mySecondMainOutlineIndices;
        private short[] mySecondAuxOutlineIndices;

        private VertexPositionColor[] myFirstCrosshairs;
        private VertexPositionColor[] mySecondCrosshairs;

        private short[] myFirstCrosshairsIndices;
        private short[] mySecondCrosshairsIndices;

        private BasicEffect myOverlayEffect;
        private SpriteBatch mySpriteBatch;
        private SpriteFont myFont;

        /// <summary>
        /// Instantiates the Display.
        /// </summary>
        public Display()
        {
            // Identity world matrix, shared by every view's Init and Update call and by the
            // overlay effect.
            myWorldMatrix = Matrix.Identity;
            myOverlay = new View();
            myFirstAuxView = new View();
            myFirstMainView = new View();
            mySecondAuxView = new View();
            mySecondMainView = new View();

            myFirstMainOutline = new VertexPositionColor[4];
            // Four corners joined by four lines in a LineList need two indices per line, so 4 * 2
            // = 8 indices.
            myFirstMainOutlineIndices = new short[myFirstMainOutline.Length * 2];

            myFirstAuxOutline = new VertexPositionColor[4];
            // Sized from the first main outline's length; every outline has 4 corners, so each
            // still gets 8 indices.
            myFirstAuxOutlineIndices = new short[myFirstMainOutline.Length * 2];

            mySecondMainOutline = new VertexPositionColor[4];
            mySecondMainOutlineIndices = new short[myFirstMainOutline.Length * 2];


            mySecondAuxOutline = new VertexPositionColor[4];
            mySecondAuxOutlineIndices = new short[myFirstMainOutline.Length * 2];

            myFirstCrosshairs = new VertexPositionColor[4];
            // The two crosshair strokes are two lines, so 2 * 2 = 4 indices, one per vertex.
            myFirstCrosshairsIndices = new short[myFirstCrosshairs.Length];

            mySecondCrosshairs = new VertexPositionColor[4];
            mySecondCrosshairsIndices = new short[myFirstCrosshairs.Length];
        }

        /// <summary>
        /// Called when all game objects should be initied.
        /// </summary>
        /// <param name="newGraphics">GraphicsDeviceManager that will be used to draw.</param>
        public void Init(GraphicsDeviceManager newGraphics)
        {
            myGraphics = newGraphics;

            myOverlayEffect = new BasicEffect(myGraphics.GraphicsDevice);

            // Views must be initialised against the device before the overlay position is set and
            // before createSplitScreen reads the overlay's size and title safe area.
            initViews();

            // initialize overhead view
            myOverlay.PositionOriginal = new Vector3(0, 0, 10);
            myOverlay.Update(myWorldMatrix);

            // Layout must come before the outlines and crosshairs are built, because those
            // unproject each view's final X, Y, Width and Height.
            createSplitScreen();

            setupTankThirdPersonView(myFirstMainView);
            setupTankThirdPersonView(mySecondMainView);

            setupTankBirdsEyeView(myFirstAuxView);
            setupTankBirdsEyeView(mySecondAuxView);

            initHUD();

            updateOutlines();

            // resubscribe to the DeviceReset event so we can update any UI when the
            // device changes, e.g. during full screen toggling
            myGraphics.DeviceReset += new EventHandler<EventArgs>(Graphics_DeviceReset);
        }

        private void Graphics_DeviceReset(object sender, EventArgs e)
        {
            // initViews fits each far plane to its viewport; the tank views keep their own.
            float mainFarPlane = myFirstMainView.FarPlane;
            // The first-player views are read as the reference; both players are then given these
            // same values.
            float auxFarPlane = myFirstAuxView.FarPlane;
            initViews();
            createSplitScreen();
            // Restoring after createSplitScreen puts back the values set in
            // setupTankThirdPersonView and setupTankBirdsEyeView.
            myFirstMainView.FarPlane = mySecondMainView.FarPlane = mainFarPlane;
            myFirstAuxView.FarPlane = mySecondAuxView.FarPlane = auxFarPlane;
            // Outline and crosshair vertices depend on the new viewport sizes, so they are rebuilt
            // here.
            initHUD();
        }

        public void DrawHUD(Tank tank1, Tank tank2)
        {
            // The outline and crosshair vertices are in the overlay's space, so they are drawn
            // with the overlay transform applied to the world matrix.
            Matrix worldMatrix = myOverlay.Transform * myWorldMatrix;

            myOverlay.Apply();
            myOverlayEffect.View = myOverlay.ViewMatrix;
            myOverlayEffect.World = worldMatrix;
            myOverlayEffect.Projection = myOverlay.ProjectionMatrix;
            // Applying the first pass before the line draws makes drawOutlines and drawCrosshairs
            // render with the overlay's matrices.
            myOverlayEffect.CurrentTechnique.Passes[0].Apply();

            drawOutlines();
            drawCrosshairs();

            mySpriteBatch.Begin();

            Vector2 drawPos = new Vector2(myFirstMainView.TitleSafeArea.X + 5, myFirstMainView.TitleSafeArea.Y);

            drawStatus(tank1, drawPos);

            // Unlike the first player, the second status block starts from the view's X rather
            // than its title safe X.
            drawPos.X = mySecondMainView.X + 5;
            drawPos.Y = mySecondMainView.TitleSafeArea.Y;

            drawStatus(tank2, drawPos);


            mySpriteBatch.End();

        }

        /// <summary>
        /// The world transformation matrix.
        /// </summary>
        public Matrix WorldMatrix { get { return myWorldMatrix; } }


        public View Overlay { get { return myOverlay; } }
        public View FirstMainView { get { return myFirstMainView; } }
        public View FirstAuxView { get { return myFirstAuxView; } }
        public View SecondMainView { get { return mySecondMainView; } }
        public View SecondAuxView { get { return mySecondAuxView; } }
        public SpriteFont Font { get { return myFont; } set { myFont = value; } }
        public SpriteBatch SpriteBatch { get { return mySpriteBatch; } set { mySpriteBatch = value; } }

        private void drawStatus(Tank tank, Vector2 startPos)
        {
            // Each call returns the position one line lower, which stacks Armor, Ammo and Tracer
            // vertically.
            startPos = drawStatusLine("Armor: ", startPos, tank.Armor, 25);
            startPos = drawStatusLine("Ammo: ", startPos, tank.AmmoCount, 4);
            startPos = drawStatusLine("Tracer: ", startPos, tank.TracerCount, 1);
        }

        /// <summary>
        /// Draws a label, then the value directly after the label's measured width; the value is
        /// red when it is below min, e.g. armor 20 against min 25 is red while 25 is white.
        /// </summary>
        private Vector2 drawStatusLine(string str, Vector2 startPos, int val, int min)
        {
            mySpriteBatch.DrawString(myFont, str, startPos, Color.White);
            Vector2 len = myFont.MeasureString(str);
            Vector2 pos = new Vector2(startPos.X + len.X, startPos.Y);

            Color valColor;
            if (val < min)
            {
                valColor = Color.Red;
            }
            else
            {
                valColor = Color.White;
            }

            mySpriteBatch.DrawString(myFont, val.ToString(), pos, valColor);

            // The row advances by the label's height, not the value's.
            startPos.Y += len.Y;

            return startPos;
        }


        private void initViews()
        {
            myOverlay.Init(myGraphics, myWorldMatrix);
            myFirstAuxView.Init(myGraphics, myWorldMatrix);
            myFirstMainView.Init(myGraphics, myWorldMatrix);
            mySecondAuxView.Init(myGraphics, myWorldMatrix);
            mySecondMainView.Init(myGraphics, myWorldMatrix);
        }

        private void setupTankThirdPersonView(View currentView)
        {
            // Places the camera behind and above the origin looking forward along +Z, turning
            // about the Y axis around a pivot raised 700 units.
            currentView.PositionOriginal = new Vector3(0, 500, -1000);
            currentView.LookAtOriginal = new Vector3(0, 0, 1500);
            currentView.PivotPoint = new Vector3(0, 700, 0);
            currentView.RotationAxis = Vector3.UnitY;
            currentView.FarPlane = 100000;
            currentView.Update(myWorldMatrix);
        }


        private void setupTankBirdsEyeView(View currentView)
        {
            // The camera sits straight up the Y axis; Up is given along Z, which is perpendicular
            // to that offset.
            currentView.PositionOriginal = new Vector3(0, 10000, 0);
            currentView.FarPlane = 10000;
            currentView.Up = Vector3.UnitZ;
            currentView.Update(myWorldMatrix);
        }

        private void initHUD()
        {
            // Rebuilds the vertex arrays in place; it allocates nothing, so it can run again on
            // every device reset.
            updateOutlines();
            updateCrosshairs();
        }


        /// <summary>
        /// Initializes the split screen views based on the overlay view's titlesafearea.
        /// </summary>
        private void createSplitScreen()
        {
            // left, main view
            myFirstMainView.X = myOverlay.X;
            myFirstMainView.Y = myOverlay.Y;
            // TitleSafeArea.Center.X is an absolute screen coordinate: for a 1280-wide overlay at
            // X 0 with a centred safe area, the left view is 640 wide and the right view starts at
            // 640.
            myFirstMainView.Width = myOverlay.TitleSafeArea.Center.X;
            myFirstMainView.Height = myOverlay.Height;


            // left, aux view, scalar of the screen size
            // use 1/10 of width of screen as the height is then
            //  1/10 of the screen * aspect ratio of the screen
            myFirstAuxView.Width = myOverlay.TitleSafeArea.Width / 10;
            // The auxiliary view is square; a 1152-pixel safe area width gives 1152 / 10 = 115
            // each way.
            myFirstAuxView.Height = myFirstAuxView.Width;
            // Right-aligns the inset inside the left main view's title safe area, touching its top
            // edge.
            myFirstAuxView.X = myFirstMainView.TitleSafeArea.X + myFirstMainView.TitleSafeArea.Width - myFirstAuxView.Width;
            myFirstAuxView.Y = myFirstMainView.TitleSafeArea.Y;


            // right, main view
            mySecondMainView.X = myFirstMainView.X + myFirstMainView.Width;
            mySecondMainView.Y = myOverlay.Y;
            mySecondMainView.Width = myFirstMainView.Width;
            mySecondMainView.Height = myFirstMainView.Height;


            // right, aux view
            mySecondAuxView.Width = myFirstAuxView.Width;
            mySecondAuxView.Height = mySecondAuxView.Width;
            // Right-aligned against the overlay's title safe area rather than the right main
            // view's own.
            mySecondAuxView.X = myOverlay.TitleSafeArea.X + myOverlay.TitleSafeArea.Width - mySecondAuxView.Width;
            mySecondAuxView.Y = mySecondMainView.TitleSafeArea.Y;
        }


        private void updateOutlines()
        {
            updateOutline(myFirstMainView, ref myFirstMainOutline, ref myFirstMainOutlineIndices);
            updateOutline(myFirstAuxView, ref myFirstAuxOutline, ref myFirstAuxOutlineIndices);
            updateOutline(mySecondMainView, ref mySecondMainOutline, ref mySecondMainOutlineIndices);
            updateOutline(mySecondAuxView, ref mySecondAuxOutline, ref mySecondAuxOutlineIndices);
        }

        private void updateOutline(View currentView, ref VertexPositionColor[] corners, ref short[] indices)
        {
            // get bounding box coords and unproject them to get the world coordinates, halfway
            // into the depth range, since points on the near plane are clipped
            Vector3 topLeft = myOverlay.Unproject(currentView.X, currentView.Y, 0.5f);
            // Both corners are unprojected at the same depth, so the four corners below share
            // topLeft's Z and form a flat rectangle.
            Vector3 bottomRight = myOverlay.Unproject(currentView.X + currentView.Width, currentView.Y + currentView.Height, 0.5f);


            // Corners run top-left, top-right, bottom-right, bottom-left, so consecutive indices
            // trace the rectangle's edges.
            corners[0].Position = topLeft;
            corners[1].Position = new Vector3(bottomRight.X, topLeft.Y, topLeft.Z);
            corners[2].Position = bottomRight;
            corners[3].Position = new Vector3(topLeft.X, bottomRight.Y, topLeft.Z);


            for (int i = 0; i < corners.Length; ++i)
            {
                // Builds pairs (0,1), (1,2), (2,3) and (3,4); index 4 is past the corners and is
                // overwritten next.
                indices[i * 2] = (short)(i);
                indices[i * 2 + 1] = (short)(i + 1);
            }

            // Replacing the final 4 with 0 turns the last pair into (3,0), closing the rectangle.
            indices[indices.Length - 1] = 0;
        }

        private void drawOutlines()
        {
            drawOutline(ref myFirstMainOutline, ref myFirstMainOutlineIndices);
            drawOutline(ref myFirstAuxOutline, ref myFirstAuxOutlineIndices);
            drawOutline(ref mySecondMainOutline, ref mySecondMainOutlineIndices);
            drawOutline(ref mySecondAuxOutline, ref mySecondAuxOutlineIndices);
        }

        private void drawOutline(ref VertexPositionColor[] corners, ref short[] indices)
        {
            // The primitive count is corners.Length, i.e. four line segments from eight indices.
            myGraphics.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.LineList, corners, 0,
                corners.Length, indices, 0, corners.Length);
        }

        private void updateCrosshairs()
        {
            updateCrosshair(myFirstMainView, ref myFirstCrosshairs, ref myFirstCrosshairsIndices);
            updateCrosshair(mySecondMainView, ref mySecondCrosshairs, ref mySecondCrosshairsIndices);
        }

        private void updateCrosshair(View currentView, ref VertexPositionColor[] edges, ref short[] indices)
        {
            // Half-length of each crosshair stroke in screen pixels.
            float offset = 5;

            // compute center point
            float middleX = currentView.X + currentView.Width / 2;
            float middleY = currentView.Y + currentView.Height / 2;

            // use the overlay's unproject method to build a box in 2d screen space innto 3d world space
            // which we will use with the overlay's world matrix to create our outline
            Vector3 left = myOverlay.Unproject(middleX - offset, middleY, 0.5f);
            // With offset 5 and a centre of 320, the horizontal stroke runs from pixel 315 to 326;
            // the vertical stroke uses the same +1 on its far end.
            Vector3 right = myOverlay.Unproject(middleX + offset + 1, middleY, 0.5f);
            Vector3 top = myOverlay.Unproject(middleX, middleY - offset, 0.5f);
            Vector3 bottom = myOverlay.Unproject(middleX, middleY + offset + 1, 0.5f);

            // Vertices 0-1 form the horizontal stroke and 2-3 the vertical one, matching the
            // identity indices below.
            edges[0].Position = left;
            edges[1].Position = right;
            edges[2].Position = top;
            edges[3].Position = bottom;

            for (int i = 0; i < edges.Length; ++i)
            {
                indices[i] = (short)i;
            }
        }

        private void drawCrosshairs()
        {
            drawCrosshair(ref myFirstCrosshairs, ref myFirstCrosshairsIndices);
            drawCrosshair(ref mySecondCrosshairs, ref mySecondCrosshairsIndices);
        }

        private void drawCrosshair(ref VertexPositionColor[] edges, ref short[] indices)
        {
            // Two line segments: four vertices divided by two per line.
            myGraphics.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.LineList, edges, 0,
                edges.Length, indices, 0, edges.Length / 2);
        }
    }
}
