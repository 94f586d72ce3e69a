using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GalriLia {
	/// <summary>
	/// RectanglePrimitive Class. Derived from Primitive class.  This is a 
	/// Fan Unordered Triangle list. It is designed to be a rectagle, but
	/// the handler only takes in a start and end point. The other two 
	/// cornor points are calculated. 
	/// </summary>
	public class RectanglePrimitive : Primitive {

		/// <summary>
		/// Constructor for the rectangle primitive. Can be reused to create
		/// as many rectangles as you wish. 
		/// </summary>
		/// <param name="newGraphics">GraphicsDevice Manager passed on to 
		/// the generic constructor</param>
		public RectanglePrimitive(GraphicsDeviceManager newGraphics)
			: base(newGraphics) {

			// Sets the properties for a rectangle which is a data structure
			// to handle the draw calls and culling.
			this.NumPrimitives = 4;
			// Five points: index 0 is the center and 1 to 4 are the corners. The four triangles
			// fan around the center.
			this.NumPoints = 5;
			this.NumIndices = (this.NumPrimitives * 3);
			for (int i = 0; i < this.NumPrimitives; i++) {
				// Triangle i is 0, i+1, i+2. For example, i=0 gives 0,1,2 and i=3 gives 0,4,5.
				this.Indices[i * 3] = 0;
				this.Indices[i * 3 + 1] = (short)(i + 1);
				this.Indices[i * 3 + 2] = (short)(i + 2);
			}
			// Point 5 does not exist, so the last index wraps to 1. This closes the fan as
			// triangle 0,4,1 within the 12 indices.
			this.Indices[this.NumPrimitives * 3 - 1] = 1;
		}


		/// <summary>
		/// The Start getter setter for the Rectangle class. Calculates the points
		/// relevant to the start point and end in respects to drawing a rectangle
		/// upon start.
		/// </summary>
		public override Vector3 Start {
			get {
				return base.Start;
			}
			set {
				base.Start = value;
				// All five points collapse onto the start, so the shape draws nothing visible
				// until End is set. The center vertex takes the shading color and the corners take
				// the fill color.
				PointList[0] = new VertexPositionColor(base.Start, base.ShadingColor);
				for (int i = 1; i < this.NumPoints; i++) {
					PointList[i] = new VertexPositionColor(base.Start, base.FillColor);
				}
			}
		}

		/// <summary>
		/// End getter setter method for the Rectangle class. Takes in a new point
		/// then uses the start and end point to calculate some values for the mid
		/// point to be using in the translation matrix. 
		/// </summary>
		public override Vector3 End {
			get {
				return base.End;
			}
			set {
				base.End = value;

				// calculate the translation value
				Vector3 xlate = base.Start - base.End;
				// Half the start-to-end distance. Normalizing is skipped at zero length so that
				// equal start and end points still give a usable center.
				float xlateMagnitude = (xlate.Length()/2);
				if (xlateMagnitude > 0) {
					xlate.Normalize();
				}

				// set the xlation value to center of the primitve
				base.Center = base.Start - (xlate * xlateMagnitude);
				PointList[0] = new VertexPositionColor(base.Center, base.ShadingColor);
				PointList[1] = new VertexPositionColor(base.Start, base.FillColor);
				// Corners 2 and 4 keep Start.Y, so the rectangle spans X and Z. End.Y reaches only
				// corner 3.
				PointList[2] = new VertexPositionColor(
					new Vector3(base.Start.X,
						base.Start.Y,
						base.End.Z),
					base.FillColor);
				PointList[3] = new VertexPositionColor(base.End, base.FillColor);
				PointList[4] = new VertexPositionColor(
					new Vector3(
						base.End.X,
						base.Start.Y,
						base.Start.Z),
					base.FillColor);
			}
		}

		/// <summary>
		/// FillColor getter setter method. Sets the rectangle primitive
		/// so that it uses the new color for the fill
		/// </summary>
		public override Color FillColor {
			get {
				return base.FillColor;
			}
			set {
				base.FillColor = value;
				// Starts at 1 so that the center vertex keeps its shading color.
				for (int i = 1; i < this.NumPoints; i++) {
					PointList[i] = new VertexPositionColor(PointList[i].Position,
						base.FillColor);
				}
			}
		}


		/// <summary>
		/// ShaingColor getter setter method that allows the color for
		/// shading to be changed. 
		/// </summary>
		public override Color ShadingColor {
			get {
				return base.ShadingColor;
			}
			set {
				base.ShadingColor = value;
				updateShadingColor();
			}
		}

		/// <summary>
		/// Getter setter shading method that allows the shading to be 
		/// turned on or off for the rectangle primitive. 
		/// </summary>
		public override bool Shading {
			get {
				return base.Shading;
			}
			set {
				base.Shading = value;
				updateShadingColor();
			}
		}

		/// <summary>
		/// Update Method which updates the Shading Color. 
		/// </summary>
		private void updateShadingColor() {
				// Only the center vertex carries the shading color. The GPU blends it toward the
				// corners, which gives the shaded look.
				PointList[0] = new VertexPositionColor(PointList[0].Position,
					base.ShadingColor);
		}
	}
}
