/*
 * Keeps one camera: a viewport rectangle plus view and projection matrices. Init must run first;
 * it copies the device viewport, derives the far plane and builds the initial view matrix. Each
 * Update combines the XformInfo's transform with a parent matrix, moves the original position and
 * look-at point through it and rebuilds the view matrix. Changing the far plane, width or height
 * rebuilds the projection. Project and Unproject convert between world and screen space with the
 * current matrices.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalriLia {
    public class View {
        private GraphicsDeviceManager myGraphics;
        private Viewport myViewport;
        private Matrix myWorldMatrix;
        private Matrix myViewMatrix;
        private Matrix myProjectionMatrix;
        private float myFarPlane;
        private Vector3 myPosition;    //--Position of the view in World space.
        /// <summary>
        /// Position and look-at in the view's own frame. Update always transforms these originals,
        /// never the previous frame's results, so movement does not compound.
        /// </summary>
        private Vector3 myPositionOriginal;
        private Vector3 myLookAt;
        private Vector3 myLookAtOriginal;
        private Vector3 myUp;
        private float myFOV;
        private XformInfo myXform;

        public View() {
            myPosition = Vector3.Zero;
            myPositionOriginal = myPosition;
            myLookAt = Vector3.Zero;
            myLookAtOriginal = myLookAt;
            myUp = Vector3.Up;
            // A 90-degree field of view, used by every projection rebuild.
            myFOV = MathHelper.PiOver2;
            myXform = new XformInfo();
        }

        public void Init(GraphicsDeviceManager newGraphics, Matrix newWorldMatrix) {
            myGraphics = newGraphics;
            myViewport = myGraphics.GraphicsDevice.Viewport;
            WorldMatrix = newWorldMatrix;
            // setFarPlane assigns through FarPlane, which also builds the projection matrix, so
            // Init leaves both matrices ready.
            setFarPlane();
            setViewMatrix();
        }

        public void Update(Matrix parentMatrix) {
            myXform.Update();

            // The view's own transform is applied first and the parent's second, so the view moves
            // with whatever matrix it is given.
            Matrix _transformMatrix = myXform.Transform * parentMatrix;

            //-- Update myLookAt and myPosition based on the rotation and translation.
            myLookAt = Vector3.Transform(myLookAtOriginal, _transformMatrix);
            myPosition = Vector3.Transform(myPositionOriginal, _transformMatrix);
            setViewMatrix();
        }

        public void Apply() {
            // Only the viewport is pushed to the device here; the matrices are not.
            myGraphics.GraphicsDevice.Viewport = myViewport;
        }

        public Vector3 Unproject(float X, float Y, float Z) {
            return myViewport.Unproject(new Vector3(X, Y, Z),
                ProjectionMatrix, ViewMatrix, WorldMatrix);
        }

        public Vector3 Project(Vector3 point) {
            return myViewport.Project(point, ProjectionMatrix, ViewMatrix, WorldMatrix);
        }

        //-- Attributes to translate, rotate, scale the view.
        public Vector3 LookAtOriginal {
            get { return myLookAtOriginal; }
            set { myLookAtOriginal = value; }
        }

        public Vector3 PositionOriginal {
            get { return myPositionOriginal; }
            set { myPositionOriginal = value; }
        }

        public Vector3 PivotPoint {
            get { return myXform.PivotPoint; }
            set { myXform.PivotPoint = value; }
        }

        public Vector3 Translation {
            get { return myXform.Translation; }
            set { myXform.Translation = value; }
        }

        public Vector3 Scale {
            get { return myXform.Scale; }
            set { myXform.Scale = value; }
        }

        public float RotationAngle {
            get { return myXform.RotationAngle; }
            set { myXform.RotationAngle = value; }
        }

        public Vector3 RotationAxis {
            get { return myXform.RotationAxis; }
            set { myXform.RotationAxis = value; }
        }

        public float SlerpAmount {
            get { return myXform.SlerpAmount; }
            set { myXform.SlerpAmount = value; }
        }

        public Matrix Transform {
            get {
                return myXform.Transform;
            }
        }

        //-- Attributes for the view port.
        public int X {
            get { return myViewport.X; }
            // Moving the viewport does not change its aspect ratio, so unlike Width and Height no
            // projection rebuild is needed.
            set { myViewport.X = value; }
        }

        public int Y {
            get { return myViewport.Y; }
            set { myViewport.Y = value; }
        }
        public Rectangle TitleSafeArea {
            get { return myViewport.TitleSafeArea; }
        }

        public float FarPlane {
            get { return myFarPlane; }
            set {
                myFarPlane = value;
                setProjectionMatrix();
            }
        }

        public Vector3 Up {
            get { return myUp; }
            // Normalized on assignment; Update passes it to the view matrix without rotating it by
            // the transform.
            set {
                myUp = value;
                myUp.Normalize();
            }
        }

        public int Width {
            get { return myViewport.Width; }
            set {
                myViewport.Width = value;
                setProjectionMatrix();
            }
        }

        public int Height {
            get { return myViewport.Height; }
            set {
                myViewport.Height = value;
                setProjectionMatrix();
            }
        }

        public float AspectRatio {
            get { return myViewport.AspectRatio; }
        }

        public Matrix WorldMatrix {
            get { return myWorldMatrix; }
            set { myWorldMatrix = value; }
        }

        public Matrix ViewMatrix {
            get { return myViewMatrix; }
            set { myViewMatrix = value; }
        }

        public Matrix ProjectionMatrix {
            get { return myProjectionMatrix; }
        }

        //---private functions
        //--Private functions to set up the View matrix and Projection Matrix

        private void setViewMatrix() {
            myViewMatrix = Matrix.CreateLookAt(myPosition, myLookAt, myUp);
        }

        private void setProjectionMatrix() {
            // The near plane is fixed at 0.01, and the aspect ratio is read from the current
            // viewport.
            myProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(myFOV, myViewport.AspectRatio, 0.01f,
                myFarPlane);
        }

        private float wcWidth() {
            // Depth 1 unprojects onto the far plane, so this is the far plane's world-space width
            // along the viewport's top edge.
            Vector3 _left = Unproject(myViewport.X, myViewport.Y, 1.0f);
            Vector3 _right = Unproject(myViewport.X + myViewport.Width, myViewport.Y, 1.0f);

            return (_left - _right).Length();
        }

        private float wcHeight() {
            // Same as wcWidth but along the left edge, giving the far plane's world-space height.
            Vector3 _bottom = Unproject(myViewport.X, myViewport.Y, 1.0f);
            Vector3 _top = Unproject(myViewport.X, myViewport.Y + myViewport.Height, 1.0f);

            return (_bottom - _top).Length();
        }

        private void setFarPlane() {
            // The far plane is half the larger viewport side divided by tan(π/4), which is about
            // 1, with integer halving first: a 1280 by 720 viewport gives about 640.
            if (Width > Height) {
                FarPlane = (float)(Width / 2 / Math.Tan(MathHelper.PiOver4));
            }
            else {
                FarPlane = (float)(Height / 2 / Math.Tan(MathHelper.PiOver4));
            }
        }
    }
}
