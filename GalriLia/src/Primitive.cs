using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace GalriLia {
	/// <summary>
	/// This Primitive class describes the behavior for all primitive(triangle, 
	/// rectangle, etc) type object. This class defines all operations that
	/// can be done on a primitive type.
	/// </summary>
	public class Primitive {

		// Vatiables that stay consistant between basic and non basic primitives.
		private Vector3 myCenter;
		/// <summary>
		/// Index order is read against the point list, so every entry must stay below NumPoints.
		/// </summary>
		private short[] myIndices; 
		private int myNumPrimitives; 
		/// <summary>
		/// Model-space points. Draw never writes to them, so repeated draws do not compound the
		/// transform.
		/// </summary>
		private VertexPositionColor[] myPointList; 
		/// <summary>
		/// Scratch buffer that Draw refills every frame. NumPoints sizes it together with the point
		/// list, so both keep the same length.
		/// </summary>
		private VertexPositionColor[] myDrawPointList;  
		private RasterizerState myRasterizerState; 
		private Color myFillColor; 
		private Color myShadingColor;
		private Color myOrigShadingColor;
		private bool myShading;
		private int myNumPoints;
		private int myNumIndices;
		private Vector3 myStart;
		private Vector3 myEnd;
		private PrimitiveType myPrimitiveType;
		private GraphicsDeviceManager myGraphics;
	
		// Access the xform to get to the overall transformation
		private XformInfo myXform; 

		// Bounding sphere array to get to the boudning 
		private BoundingSphere[] myBSphereArr; 

		/// <summary>
		/// Constructor method for Primitive class. It sets the intial
		/// culling, filling, and primitive type that the constructor should
		/// start out with as a standard primitive.
		/// </summary>
		/// <param name="newGraphics">
		/// The graphics information that will be used to draw. 
		/// </param>
		public Primitive(GraphicsDeviceManager newGraphics) {

			// Initialize variables.
			this.myGraphics = newGraphics;
			// Each primitive owns its own transform, which Scale, RotationAxis, RotationAngle and
			// Translation pass through to.
			this.myXform = new XformInfo();
			this.myRasterizerState = new RasterizerState();
			this.myRasterizerState.FillMode = FillMode.Solid;
			// Culling is off so both faces of a flat shape show from either side. The FillMode
			// setter keeps this.
			this.myRasterizerState.CullMode = CullMode.None;
			this.myPrimitiveType = PrimitiveType.TriangleList;
			// Shading color starts black and comes back whenever shading is turned on before any
			// ShadingColor is set.
			this.myOrigShadingColor = Color.Black;
		}

		/// <summary>
		/// Draw method. Takes in the parentMatrix, then combines that
		/// with its own translation and rotation matrix to create a draw matrix
		/// that can be used to move the draw points to the right position. 
		/// </summary>
		/// <param name="parentMatrix"></param>
		public void Draw(Matrix parentMatrix) {
			// Combine passed in parentMatrix with its own transformation for
			// drawing.
			Matrix drawMatrix = myXform.Transform * parentMatrix;


			// Apply the draw matrix to all the points and create a new drawPointList
			for (int i = 0; i < myPointList.Count(); i++) {
				// XNA multiplies row vectors, so the own transform applies first and the parent's
				// second. The result goes into the draw list, leaving the model-space points
				// untouched.
				myDrawPointList[i] = new VertexPositionColor(Vector3.Transform(
					myPointList[i].Position, drawMatrix),
					myPointList[i].Color);
			}

			// Set the rasterizer state
			myGraphics.GraphicsDevice.RasterizerState = myRasterizerState;

			// Draw using the new drawPointList
			myGraphics.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(
				myPrimitiveType,
				myDrawPointList, 
				0, 
				myDrawPointList.Length, 
				myIndices, 
				0, 
				myNumPrimitives);


		}

		/// <summary>
		/// Update method for the primitive. It updates the XFormInfo which takes 
		/// a delta for scale, rotation, and translation
		/// </summary>
		public void Update() {
			// Advances the per-frame deltas held in the transform. Nothing is redrawn here; the
			// new transform takes effect on the next Draw.
			myXform.Update();
		}
		/// <summary>
		/// Intersects method that checks if another bounding sphere
		/// intersects this one. Since the spheres directions are normalized,
		/// it can return the orthoganal vector to be used for reflections. 
		/// </summary>
		/// <param name="otherBSphere">The other bounding sphere</param>
		/// <param name="parentMatrix">The parent model matrix</param>
		/// <returns>the orthogonal contained in a Vector3?</returns>
		public Vector3? Intersects(BoundingSphere otherBSphere, Matrix parentMatrix) {
			// Get the correct xform
			Matrix tempXform = myXform.Transform * parentMatrix;
			// Only each center is moved into the parent space. Radii stay as stored, so a scale in
			// either matrix does not grow or shrink the spheres.
			BoundingSphere tempBSphere;
			Vector3 orthogonal;

			// Compare to each BSphere and if theyre in range
			// return the vector to this bsphere
			for (int i = 0; i < myBSphereArr.Length; i++) {
				tempBSphere = myBSphereArr[i];

				// BoundingSphere is a struct, so changing this copy leaves the stored array as it
				// was.
				tempBSphere.Center = Vector3.Transform(
					myBSphereArr[i].Center,tempXform);

				// The first sphere in array order that overlaps decides the result, and later
				// spheres are not tested.
				if (tempBSphere.Intersects(otherBSphere) == true) {
					// Points from this sphere's center toward the other sphere and is made unit
					// length, ready for use as a reflection normal.
					orthogonal = otherBSphere.Center - tempBSphere.Center;
					orthogonal.Normalize();
					return orthogonal;
				}
			}

			// Null means no sphere overlapped, including when the array is empty.
			return null;
		}

		/// <summary>
		/// Intersects method that takes in another bounding sphere and a ray
		/// to check if this primitive intersects the other bounding sphere.
		/// It returns an Intersections struct so it can get the orthogonal
		/// vector as well as the distance to calculate on impact where 
		/// the cannonball needs to impact the mesh to give the 
		/// illusion that the cannonballs have mass. 
		/// </summary>
		/// <param name="otherBSphere">other bounding sphere to check collision</param>
		/// <param name="otherRay">The ray of the cannonball</param>
		/// <returns>Intersection struct containing orthogonal vector and distance
		/// or null. </returns>
		public Intersection? Intersects(BoundingSphere otherBSphere, Ray otherRay) {

			// This overload uses only the primitive's own transform with no parent matrix, so it
			// fits only when this primitive is not nested.
			BoundingSphere tempBSphere; // To store the Bounding Spheres.
			// Vector from the ray origin to a sphere center. Once normalized, it is the direction
			// returned to the caller.
			Vector3 rayToCenter;
			// A positive value means the center lies ahead of the ray origin. Zero or negative
			// means beside or behind it, and that sphere is skipped even if the ray starts inside
			// it.
			float rayDotRayToCenter;
			
			// Test all bounding spheres
			for (int i = 0; i < myBSphereArr.Length; i++) {
				tempBSphere = myBSphereArr[i];

				// Transform bsphere center for accurate intersection detection
				tempBSphere.Center = Vector3.Transform(
					myBSphereArr[i].Center, myXform.Transform);

				// Holds the difference between the bSpheres and the ray position
				rayToCenter = tempBSphere.Center - otherRay.Position;

				// Dottin Ray Direction and Ray to Center. we only check objects
				// in that direction. 
				rayDotRayToCenter = Vector3.Dot(otherRay.Direction, rayToCenter);

				// Only get collisions that are in the direction of the Ray
				if (rayDotRayToCenter > 0) {

					//Grow bounding sphere by other bounding sphere radius 
					// to compensate for collisions with the bounding sphere
					// border. 
					tempBSphere.Radius += otherBSphere.Radius;
					// Widening this sphere by the other's radius lets a plain ray test stand in
					// for a moving sphere. For example, radii 2 and 0.5 give a test against 2.5,
					// so contact is found where the surfaces first touch rather than where the ray
					// meets the sphere center. The distance is measured along the ray from its
					// origin.
					float? distance = otherRay.Intersects(tempBSphere);

					// If there was an intersection
					if (distance != null) {

						// Normalize the Orthogonal vector for the reflection vector. 
						rayToCenter.Normalize();

						// Return an intersection with the ray position - the looked at 
						// point and the distance it is from it so that the mesh can be
						// rendered a bit away.  Gives a bounce feel. 
						return new Intersection(rayToCenter, (float)distance);
					}
				}
			}
			// Null when no sphere lies ahead or none is hit.
			return null;
		}

		/// <summary>
		/// Method to resize the bounding sphere according to the parent
		/// matrix. Returns a modified BoundingSphere set of equal size
		/// of the original. It returns a copy so that the xform does
		/// not actually modify the original
		/// </summary>
		/// <param name="parentMatrix">The parent matrix to 
		/// transform the bounding sphere with</param>
		/// <returns>The modified bounding spheres</returns>
		public BoundingSphere[] ModifiedBoundingSpheres(Matrix parentMatrix) {
			// Calculate whole transform
			Matrix tempXform = myXform.Transform * parentMatrix;

			// BSphere array to hold the modified BSpheres
			BoundingSphere[] modBSphereArr = 
				new BoundingSphere[this.myBSphereArr.Length];

			// Do transformation on each bsphere and add it to the 
			// modified array.
			for (int i = 0; i < myBSphereArr.Length; i++) {
				// The new array starts zeroed, and each slot gets a moved center with its radius
				// copied unscaled. The stored spheres are not altered.
				modBSphereArr[i].Center = Vector3.Transform(
					myBSphereArr[i].Center, tempXform);
				modBSphereArr[i].Radius = myBSphereArr[i].Radius;
			}

			return modBSphereArr;
		}

		// Getters and Setters below
		
		/// <summary>
		/// Get or set the bounding spheres
		/// </summary>
		public BoundingSphere[] BoundingSphereArr {
			// Returns and accepts the array itself, so changes made through it affect the hit
			// tests directly.
			get { return myBSphereArr; }
			set { myBSphereArr = value; }
		}

		/// <summary>
		/// Get or set the point list
		/// </summary>
		public VertexPositionColor[] PointList {
			// Same array that Draw reads. Its length must match the draw list that NumPoints
			// allocated.
			get { return myPointList; }
			set { myPointList = value; }
		}

		/// <summary>
		/// Get or set the indices
		/// </summary>
		public short[] Indices {
			get { return myIndices; }
			set { myIndices = value; }
		}

		/// <summary>
		/// Get or set the amount of indices. This can even create a new 
		/// array for indices when set and since indices vary but follow 
		/// a mathematical pattern, they should never change once set. 
		/// </summary>
		public int NumIndices {
			get { return myNumIndices; }
			set {
				// Setting this replaces Indices with a fresh zero-filled array and discards any
				// earlier entries, so set it before filling Indices.
				myNumIndices = value;
				myIndices = new short[myNumIndices];
			}
		}

		/// <summary>
		/// Get or set the number of points. Since the points will almost
		/// never change, once set, the draw points list is set too.
		/// </summary>
		public int NumPoints {
			get { return myNumPoints; }
			set {
				// Replaces both the point list and the draw list with fresh zeroed arrays, so set
				// it before writing any points.
				myNumPoints = value;
				myPointList = new VertexPositionColor[myNumPoints];
				myDrawPointList = new VertexPositionColor[myNumPoints];
			}
		}

		/// <summary>
		/// Get or set the number of Primitives. 
		/// </summary>
		public int NumPrimitives {
			get { return myNumPrimitives; }
			// Sets how many primitives Draw renders from Indices. For a triangle list, that is
			// three indices each.
			set { myNumPrimitives = value; }
		}

		// Other getters and setters which follow a general pattern and
		// work for all types of primitives in this library.

		/// <summary>
		/// getter for Fill Mode
		/// </summary>
		public virtual FillMode FillMode {
			get {
				return myRasterizerState.FillMode;
			}
			set {
				// XNA rasterizer states can no longer be changed once bound to the device, so a
				// new one is built instead of editing the current one. Culling is set to None
				// again to match the constructor.
				myRasterizerState = new RasterizerState();
				myRasterizerState.CullMode = CullMode.None;
				myRasterizerState.FillMode = value;
			}
		}

		/// <summary>
		/// FillModeChanged method. To be used in events
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">The event contents</param>
		public void FillModeChanged(object sender, FillModeEventArgs e) {
			// These handlers go through the properties so that overrides in derived shapes also
			// recolor their vertices.
			FillMode = e.FillMode;
		}

		/// <summary>
		/// FillColorChanged method. To be used in events
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">The event contents</param>
		public void FillColorChanged(object sender, ColorEventArgs e) {
			FillColor = e.Color;
		}

		/// <summary>
		/// ShadingColorChanged method. To be used in events
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">The event contents</param>
		public void ShadingColorChanged(object sender, ColorEventArgs e) {
			ShadingColor = e.Color;
		}

		/// <summary>
		/// ShadingChanged method. To be used in events
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">The event contents</param>
		public void ShadingChanged(object sender, BoolEventArgs e) {
			Shading = e.Bool;
		}

		/// <summary>
		/// Get or set the fillcolor
		/// </summary>
		public virtual Color FillColor {
			get { return myFillColor; }
			set { myFillColor = value; }
		}


		/// <summary>
		/// Get or set the shading color. The original shading color is
		/// remembered as well.
		/// </summary>
		public virtual Color ShadingColor {
			get { return myShadingColor; }
			set { 
				myShadingColor = value;
				// The value is also remembered, so turning shading off and on again brings back
				// this color instead of the fill color.
				myOrigShadingColor = myShadingColor;
			}
		}

		/// <summary>
		/// Get or set the shading. 
		/// </summary>
		public virtual Boolean Shading {
			get { return myShading; }
			set { 
				myShading = value;
				// With shading off, the shading color copies the fill color so the shaded vertex
				// blends in. A later FillColor change is not copied until Shading is set again.
				if (myShading) {
					myShadingColor = myOrigShadingColor;
				} else {
					myShadingColor = myFillColor;
				}
			}
		}

		/// <summary>
		/// Get or set the center of the primitive. If it changes, all of the 
		/// points will be updated accordingly.
		/// </summary>
		public virtual Vector3 Center {
			get { return myCenter; }
			set {
				// Points move by the difference between centers. For example, going from (0,0,0)
				// to (1,2,0) adds (1,2,0) to every point. This edits model-space points and is
				// separate from Translation.
				Vector3 tempCenter = value - myCenter;
				for (int i = 0; i < this.myPointList.Length; i++) {
					this.myPointList[i].Position += tempCenter;
				}
				this.myCenter = value;
			}
		}

		/// <summary>
		/// Get or set the primitive type
		/// </summary>
		public PrimitiveType PrimitiveType {
			get { return myPrimitiveType; }
			set { myPrimitiveType = value; }
		}

		/// <summary>
		/// Get or set the start point
		/// </summary>
		public virtual Vector3 Start {
			get { return myStart; }
			set { myStart = value; }
		}

		/// <summary>
		/// Get or set the end point
		/// </summary>
		public virtual Vector3 End {
			get { return myEnd; }
			set { myEnd = value; }
		}

		/// <summary>
		///Set or get the scale factor
		/// </summary>
		public Vector3 Scale {
			// Scale, rotation and translation live in the transform and act only at draw and
			// hit-test time, never on the stored points.
			set { this.myXform.Scale = value; }
			get { return this.myXform.Scale; }
		}

		/// <summary>
		/// set or get the rotation axis
		/// </summary>
		public Vector3 RotationAxis {
			set { myXform.RotationAxis = value; }
			get { return myXform.RotationAxis; }
		}

		/// <summary>
		/// Set or get the rotation angle
		/// </summary>
		public float RotationAngle {
			set { myXform.RotationAngle = value; }
			get { return myXform.RotationAngle; }
		}

		/// <summary>
		/// Set or get the translation position
		/// </summary>
		public Vector3 Translation {
			set { myXform.Translation = value; }
			get { return myXform.Translation; }
		}
	}

}
