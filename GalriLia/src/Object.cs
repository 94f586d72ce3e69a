using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalriLia
{
    /// <summary>
    /// Represents a 3d transformation matrix with individual transformation objects
    /// </summary>
    class XformInfo
    {
        /// <summary>
        /// Fields set through the properties below only mark the transform dirty; myTransform is
        /// rebuilt in Update(), or right away through ResetRotation and RotationQ.
        /// </summary>
        private Vector3 myScale;
        private Vector3 myRotationAxis;
        private float myRotationAngle;
        private float mySlerpAmount;
        private Vector3 myTranslation;
        private Vector3 myPivotPoint;
        private bool myPropertiesChanged;
        private Matrix myScaleM;
        private Matrix myTranslationM;
        private Matrix myPivotM;
        private Matrix myNegatedPivotM;
        private Matrix myTransform;
        private Quaternion myRotationQ;

        /// <summary>
        /// Instantiate the XformInfo with default properties
        /// </summary>
        public XformInfo()
        {
            // Every setter here fills its cached matrix, so all of scale, pivot and translation
            // are set before the first Update() builds myTransform from them.
            PivotPoint = Vector3.Zero;

            RotationAngle = 0;
            RotationAxis = Vector3.UnitY;
            Scale = Vector3.One;
            Translation = Vector3.Zero;
            // Rotation is eased in: each Update() moves only this fraction of the way toward the
            // requested turn.
            mySlerpAmount = 0.01f;

            myRotationQ = Quaternion.Identity;

            // The setters above flagged a change and RotationAngle is 0, so this builds the
            // identity-rotation transform.
            Update();
        }

        /// <summary>
        /// Only acts when a property changed since the last call. RotationAngle is a one-shot
        /// delta, cleared after use, so each frame must set it again to keep turning.
        /// </summary>
        public void Update()
        {
            if (myPropertiesChanged)
            {
                Quaternion nextRotationQ = Quaternion.CreateFromAxisAngle(myRotationAxis, myRotationAngle);
                // Multiplying onto the current orientation makes the turn relative to the current
                // orientation, not absolute.
                Quaternion currentQ = myRotationQ * nextRotationQ;

                // With SlerpAmount 0.01, a requested 90 degree turn yields about 0.9 degrees this
                // frame, and the remainder is dropped because the angle resets below.
                myRotationQ = Quaternion.Slerp(myRotationQ, currentQ, mySlerpAmount);

                update();

                myPropertiesChanged = false;
                myRotationAngle = 0;
            }
        }

        /// <summary>
        /// Rebuilds the matrix at once without waiting for Update(), so the reset shows even if
        /// nothing else changed.
        /// </summary>
        public void ResetRotation()
        {
            myRotationQ = Quaternion.Identity;
            update();
        }

        /// <summary>
        /// Setting this bypasses the component fields; the next update() overwrites it with a
        /// matrix rebuilt from scale, rotation, pivot and translation.
        /// </summary>
        public Matrix Transform
        {
            get { return myTransform; }
            set { myTransform = value; }
        }

        public Vector3 Scale
        {
            get { return myScale; }

            set
            {
                myScale = value;
                myScaleM = Matrix.CreateScale(myScale);
                myPropertiesChanged = true;
            }
        }

        public Vector3 RotationAxis
        {
            get { return myRotationAxis; }

            set
            {
                myRotationAxis = value;
                myRotationAxis.Normalize();
                myPropertiesChanged = true;
            }
        }

        public float RotationAngle
        {
            get { return myRotationAngle; }

            set
            {
                myRotationAngle = value;
                myPropertiesChanged = true;
            }
        }

        public Quaternion RotationQ
        {
            get { return myRotationQ; }

            // Applied immediately, not slerped, and leaves the dirty flag untouched.
            set
            {
                myRotationQ = value;
                update();
            }
        }

        public float SlerpAmount
        {
            get { return mySlerpAmount; }
            // Also marks dirty, so the next Update() slerps with angle 0 and rebuilds the matrix.
            set { mySlerpAmount = value; myPropertiesChanged = true; }
        }

        public Vector3 Translation
        {
            get { return myTranslation; }

            set
            {
                myTranslation = value;
                myTranslationM = Matrix.CreateTranslation(myTranslation);
                myPropertiesChanged = true;
            }
        }

        /// <summary>
        /// Scale and rotation happen about this point rather than the model origin.
        /// </summary>
        public Vector3 PivotPoint
        {
            get { return myPivotPoint; }

            set
            {
                myPivotPoint = value;
                myPivotM = Matrix.CreateTranslation(myPivotPoint);
                myNegatedPivotM = Matrix.CreateTranslation(Vector3.Negate(myPivotPoint));
                myPropertiesChanged = true;
            }
        }

        /// <summary>
        /// The forward vector of the current transform
        /// </summary>
        public Vector3 Forward { get { return myTransform.Forward; } }

        /// <summary>
        /// The backward vector of the current transform
        /// </summary>
        public Vector3 Backward { get { return myTransform.Backward; } }

        /// <summary>
        /// The up vector of the current transform
        /// </summary>
        public Vector3 Up { get { return myTransform.Up; } }

        /// <summary>
        /// Order is: shift pivot to origin, scale, rotate, shift back, then translate. Changing the
        /// order moves the pivot or scales the translation.
        /// </summary>
        private void update()
        {
            myTransform = myNegatedPivotM * myScaleM;
            myTransform = myTransform * Matrix.CreateFromQuaternion(myRotationQ);
            myTransform = myTransform * myPivotM * myTranslationM;
        }
    }

    /// <summary>
    /// An Object that can be drawn on screen
    /// </summary>
    public class Object
    {
        private Model myModel;
        private Matrix myRootOriginalTransform;
        private Matrix[] myBoneTransforms;
        private BoundingSphere myBSphere;
        private XformInfo myXform;
        private float mySpeed;
        private View myView;
        private ModelBone myViewBone;
        private bool myVisible;
        private Vector3 myVelocity = Vector3.Zero;
        private Vector3 myViewOriginalPosition;
        private Vector3 myViewOriginalLookAt;
        private Vector3 myViewOriginalUp;
        private float myViewUp = 100;
        private float myViewPosition = 100;
        private float myViewLookAt = 100;
        private Object myParent;
        private bool myCollision;

        /// <summary>
        /// Initializes a new Object.
        /// </summary>
        public Object()
        {
            myXform = new XformInfo();
        }

        /// <summary>
        /// Updates the Object based on the elapsed seconds
        /// </summary>
        /// <param name="elapsedSeconds">The number of seconds elapsed since the last call to Update</param>
        /// <param name="objects">Array of objects to check collisions against</param>
        public virtual void Update(double elapsedSeconds, ref Object[] objects)
        {
            // first check for collisions with other objects
            bool collided = false;
            // The sphere is copied as a value, so only the copy moves into world space; myBSphere
            // stays in model space.
            BoundingSphere bSphereXform = myBSphere;
            bSphereXform.Center = Vector3.Transform(myBSphere.Center, myXform.Transform);
            // Every object is tested, so HandleCollision can fire several times in one frame, once
            // per object hit.
            foreach (Object obj in objects)
            {
                // check that we're not comparing ourselves to ourselves,
                // and ignore our parent since we are most likely in motion 
                // relative to them
                if (obj != this && obj != myParent)
                {
                    // check if we collide with this other object
                    if (obj.CheckCollision(bSphereXform))
                    {
                        collided = true;
                        HandleCollision(obj);
                    }
                }
            }

            // The flag reflects this frame's check only, made before this frame's movement is
            // applied.
            myCollision= collided;

            // Velocity is a per-call step; elapsedSeconds is not applied, so speed depends on
            // frame rate.
            myXform.Translation += myVelocity;
            myXform.Update();
        }

        /// <summary>
        /// Prepare this object for draw. 
        /// 
        /// This should be called once every frame prior to draw.
        /// </summary>
        public virtual void PrepareDraw()
        {
            // Hidden objects skip the bone update, so an attached view also stops following until
            // visible again.
            if (!myVisible)
            {
                return;
            }


            // The model's own root transform, kept from when the Model was assigned, comes first,
            // so a scaled or turned root does not scale or turn the object's placement.
            myModel.Root.Transform = myRootOriginalTransform * myXform.Transform;
            myModel.CopyAbsoluteBoneTransformsTo(myBoneTransforms);
            if (myView != null)
            {
                // The view follows the chosen bone's absolute transform, so Model and ViewBone
                // must be set before a View is used here.
                myView.Update(myBoneTransforms[myViewBone.Index]);
            }
        }

        /// <summary>
        /// Draws the Object using a third person camera view.
        /// </summary>
        /// <param name="currentView">Which view to use when drawing this object</param>
        public virtual void Draw(View currentView)
        {            
            if (!myVisible)
            {
                return;
            }

            // for each mesh that makes up this Object
            foreach (ModelMesh mesh in myModel.Meshes)
            {
                // for each effect in the mesh
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // Uses the bone array from PrepareDraw, so PrepareDraw must run first in each
                    // frame.
                    effect.World = myBoneTransforms[mesh.ParentBone.Index];
                    effect.View = currentView.ViewMatrix;
                    effect.Projection = currentView.ProjectionMatrix;
                    effect.EnableDefaultLighting();
                }

                // have to draw each mesh manually since the above default lighting doesn't
                // extend to the rest of the model if we're using multiple meshes
                mesh.Draw();
            }
        }

        /// <summary>
        /// Checks if the bounding sphere around this object intersects
        /// the given one.
        /// </summary>
        /// <param name="bSphere">The bounding sphere to test against</param>
        /// <returns>True if they collide</returns>
        public bool CheckCollision(BoundingSphere bSphere)
        {
            // transform the one model's sphere so we're comparing in the same space
            BoundingSphere myBSphereXform = myBSphere;
            // Only the centre is transformed; the radius is not scaled, so Scale other than one
            // leaves the sphere size unchanged.
            myBSphereXform.Center = Vector3.Transform(myBSphere.Center, myXform.Transform);

            if (bSphere.Intersects(myBSphereXform))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method called when this object has collided with the provided object
        /// </summary>
        /// <param name="obj">The object we collided with</param>
        public virtual void HandleCollision(Object obj)
        {
            // stub, child classes should override this if they need
            // to handle collisions
        }

        /// <summary>
        /// Model of this Object.
        /// </summary>
        public virtual Model Model
        {
            get { return myModel; }
            set {
                myModel = value;
                // Bone array and root transform are captured once per assignment; PrepareDraw
                // relies on both.
                myBoneTransforms = new Matrix[myModel.Bones.Count];
                myRootOriginalTransform = myModel.Root.Transform;

                // check that we have multiple meshes for this object, as the
                // bounding sphere for the model is only updated when using a single mesh
                if (myModel.Meshes.Count > 1)
                {
                    // merge all of the bounding spheres from each mesh together if we need to
                    myBSphere = BoundingSphere.CreateMerged(myModel.Meshes[0].BoundingSphere, myModel.Meshes[1].BoundingSphere);
                    // Merging starts from meshes 0 and 1, so this branch needs at least two
                    // meshes; a model with no meshes fails in the else branch.
                    for (int i = 2; i < myModel.Meshes.Count; ++i)
                    {
                        myBSphere = BoundingSphere.CreateMerged(myBSphere, myModel.Meshes[i].BoundingSphere);
                    }
                }
                else
                {
                    myBSphere = myModel.Meshes[0].BoundingSphere;
                }
            }
        }

        /// <summary>
        /// Parent of this this Object.
        /// </summary>
        public Object Parent
        {
            get { return myParent; }
            set { myParent = value; }
        }

        /// <summary>
        /// The View that should be used with this Object.
        /// </summary>
        public View View
        {
            get { return myView; }
            set {
                // Detaching restores the settings saved when the view was attached and resets it
                // to the world origin.
                if (value == null && myView != null)
                {
                    myView.LookAtOriginal = myViewOriginalLookAt;
                    myView.PositionOriginal = myViewOriginalPosition;
                    myView.Up = myViewOriginalUp;
                    myView.Update(Matrix.Identity);
                }
                else if (value != null)
                {
                    // Saves the view's own settings so they can be restored when it is detached.
                    myViewOriginalLookAt = value.LookAtOriginal;
                    myViewOriginalPosition = value.PositionOriginal;
                    myViewOriginalUp = value.Up;

                    // The offsets use the current transform's axes and the ViewLookAt,
                    // ViewPosition and ViewUp distances, so those must be set before attaching.
                    // With the defaults of 100, the camera sits 100 forward and 100 up, looking
                    // 100 back.
                    value.LookAtOriginal = myXform.Backward * myViewLookAt;
                    value.PositionOriginal = myXform.Forward * myViewPosition;
                    value.PositionOriginal += myXform.Up * myViewUp;
                    value.Up = myXform.Up;
                }

                // Replacing one view with another restores nothing on the first one.
                myView = value;
            }
        }

        /// <summary>
        /// The ModelBone of this object to apply this object's view to.
        /// </summary>
        public ModelBone ViewBone
        {
            get { return myViewBone; }
            set { myViewBone = value; }
        }

        /// <summary>
        /// Distances used only when a View is attached; changing them later has no effect until
        /// reattached.
        /// </summary>
        public float ViewUp
        {
            get { return myViewUp; }
            set { myViewUp = value; }
        }
        public float ViewPosition
        {
            get { return myViewPosition; }
            set { myViewPosition = value; }
        }
        public float ViewLookAt
        {
            get { return myViewLookAt; }
            set { myViewLookAt = value; }
        }

        public bool Visible
        {
            get { return myVisible; }
            set { myVisible = value; }
        }

        public Vector3 Translation
        {
            get { return myXform.Translation; }
            set { myXform.Translation = value; }
        }


        public float RotationAngle
        {
            get { return myXform.RotationAngle; }
            set { myXform.RotationAngle = value; }
        }

        /// <summary>
        /// Velocity of the Object when moving.
        /// </summary>
        public Vector3 Velocity
        {
            get { return myVelocity; }
            set { myVelocity = value; }
        }

        public Matrix Transform
        {
            get { return myXform.Transform; }
            set { myXform.Transform = value; }
        }

        public float SlerpAmount
        {
            get { return myXform.SlerpAmount; }
            set { myXform.SlerpAmount = value; }
        }
        
        public Quaternion RotationQ
        {
            get { return myXform.RotationQ; }
            set { myXform.RotationQ = value; }
        }

        public bool Collision
        {
            get { return myCollision; }
        }

        /// <summary>
        /// Speed of the Object.
        /// </summary>
        protected float Speed
        {
            get { return mySpeed; }
            set { mySpeed = value; }
        }

        /// <summary>
        /// The current forward direction this object is pointed at
        /// </summary>
        protected Vector3 Forward { get { return myXform.Forward;  } }

        /// <summary>
        /// The array of current bone transforms of this object
        /// </summary>
        protected Matrix[] BoneTransforms { get { return myBoneTransforms; } }
    }
}
