using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GalriLia {
	#region MouseEventArgs

	/// <summary>
	/// Enum Mouse Buttons for readability
	/// </summary>
	public enum MouseButton { LMB, RMB }


	// Class MouseEventArgs. Takes in space representations in three
	// different ways. 
	public class MouseEventArgs : EventArgs {

		// Required Variables
		private Vector2 myHardwarePosition;
		/// <summary>
		/// Nullable because a mouse event may have no viewport position, no world ray or no button.
		/// </summary>
		private Vector2? myViewPortPosition;
		private Ray? myWorldRay;
		private String myViewPortName;
		/// <summary>
		/// Null means no button is tied to this event.
		/// </summary>
		private MouseButton? myButton;

		/// <summary>
		/// The constructor for the MouseEventArgs class. 
		/// </summary>
		/// <param name="newHardwarePosition">Hardware position (screen) of the mouse. </param>
		/// <param name="newViewPortPosition">Viewport representation of mouse position</param>
		/// <param name="newWorldPosition">World Representation of Mouse position</param>
		/// <param name="newViewPortName">The viewport</param>
		/// <param name="newButton">Left Mouse Button or Right Mouse Button</param>
		public MouseEventArgs(
			Vector2 newHardwarePosition,
			Vector2? newViewPortPosition,
			Ray? newWorldPosition,
			String newViewPortName,
			MouseButton? newButton) {

			// Initialization of local variables.
			myHardwarePosition = newHardwarePosition;
			myViewPortPosition = newViewPortPosition;
			myWorldRay = newWorldPosition;
			myViewPortName = newViewPortName;
			myButton = newButton;
		}

		/// <summary>
		/// Hardware(Screen) representation Mouse getter
		/// </summary>
		public Vector2 HardwarePosition { get { return myHardwarePosition; } }

		/// <summary>
		/// Viewport representation of mouse getter
		/// </summary>
		public Vector2? ViewPortPosition { get { return myViewPortPosition; } }

		/// <summary>
		/// World Representation of mouse getter
		/// </summary>
		public Ray? WorldRay { get { return myWorldRay; } }

		/// <summary>
		/// ViewPort Name of the viewport you are in getter
		/// </summary>
		public String ViewPortName { get { return myViewPortName; } }

		/// <summary>
		/// Button pressed. LMB or RMB
		/// </summary>
		public MouseButton? Button { get { return myButton; } }
	}
	#endregion

	#region Vector3EventArgs

	/// <summary>
	/// Vector3 class so it can be used with events
	/// </summary>
	public class Vector3EventArgs : EventArgs {
		// Variables
		private Vector3 myVector3;

		/// <summary>
		/// Constructor for the Vector3EventArgs class. 
		/// </summary>
		/// <param name="newVector3">Initialization for the 
		/// Vector3EventArgs class.</param>
		public Vector3EventArgs(Vector3 newVector3) {
			// Event argument classes expose getters only, so handlers cannot change the value for
			// other subscribers.
			myVector3 = newVector3;
		}

		/// <summary>
		/// Vector3 getter. 
		/// </summary>
		public Vector3 Vector3 { get { return myVector3; } }
	}
	#endregion

	#region Vector2EventArgs

	/// <summary>
	/// Vector2 class so it can be used with events
	/// </summary>
	public class Vector2EventArgs : EventArgs {
		// Variables
		private Vector2 myVector2;

		/// <summary>
		/// Constructor for the Vector2EventArgs class. 
		/// </summary>
		/// <param name="newVector2">Initialization for the 
		/// Vector2EventArgs class.</param>
		public Vector2EventArgs(Vector2 newVector2) {
			myVector2 = newVector2;
		}

		/// <summary>
		/// Vector2 getter. 
		/// </summary>
		public Vector2 Vector2 { get { return myVector2; } }
	}
	#endregion

	#region BoolEventArgs
	/// <summary>
	/// Bool class so it can be used with events.
	/// </summary>
	public class BoolEventArgs : EventArgs {
		// Variables
		private Boolean myBool;

		/// <summary>
		/// Constructor for the BoolEventArgs class. 
		/// </summary>
		/// <param name="newBool">Initialization for the 
		/// BoolEventArgs class.</param>
		public BoolEventArgs(Boolean newBool) {
			myBool = newBool;
		}

		/// <summary>
		/// Bool getter. 
		/// </summary>
		public Boolean Bool { get { return myBool; } }
	}
	#endregion

	#region FloatEventArgs
	/// <summary>
	/// Float class so it can be used with events
	/// </summary>
	public class FloatEventArgs : EventArgs {

		// Variables
		private float myFloat;

		/// <summary>
		/// Constructor for the FloatEventArgs class. 
		/// </summary>
		/// <param name="newFloat">Initialization for the 
		/// FloatEventArgs class.</param>
		public FloatEventArgs(float newFloat) {
			myFloat = newFloat;
		}

		/// <summary>
		/// Float getter. 
		/// </summary>
		public float Float { get { return myFloat; } }
	}
	#endregion

	#region IntEventArgs
	/// <summary>
	/// Int class so it can be used with events
	/// </summary>
	public class IntEventArgs : EventArgs {

		// Variables
		private Int32 myInt;

		/// <summary>
		/// Constructor for the IntEventArgs class. 
		/// </summary>
		/// <param name="newInt">Initialization for the IntEventArgs 
		/// class.</param>
		public IntEventArgs(Int32 newInt) {
			myInt = newInt;
		}

		/// <summary>
		/// Int getter. 
		/// </summary>
		public Int32 Int { get { return myInt; } }
	}
	#endregion

	#region StringEventArgs
	/// <summary>
	/// String class so it can be used with events
	/// </summary>
	public class StringEventArgs : EventArgs {

		// Variables
		private String myString;

		/// <summary>
		/// Constructor for the StringEventArgs class. 
		/// </summary>
		/// <param name="newString">Initialization for the StringEventArgs 
		/// class.</param>
		public StringEventArgs(String newString) {
			myString = newString;
		}

		/// <summary>
		/// String getter. 
		/// </summary>
		public String String { get { return myString; } }
	}
	#endregion

	#region GameTimeEventArgs
	/// <summary>
	/// GameTime class so it can be used with events.
	/// </summary>
	public class GameTimeEventArgs : EventArgs {
		// Variables
		private GameTime myGameTime;

		/// <summary>
		/// Constructor for the GameTimeEventArgs class. 
		/// </summary>
		/// <param name="newGameTime">Initialization for the 
		/// GameTimeEventArgs class.</param>
		public GameTimeEventArgs(GameTime newGameTime) {
			myGameTime = newGameTime;
		}

		/// <summary>
		/// GameTime getter. 
		/// </summary>
		public GameTime GameTime { get { return myGameTime; } }
	}
#endregion

	#region FillModeEventArgs
	/// <summary>
	/// FillMode class so it can be used with events.
	/// </summary>
	public class FillModeEventArgs : EventArgs {
		// Variables
		private FillMode myFillMode;

		/// <summary>
		/// Constructor for the FillModeEventArgs class. 
		/// </summary>
		/// <param name="newFillMode">Initialization for the 
		/// FillModeEventArgs class.</param>
		public FillModeEventArgs(FillMode newFillMode) {
			myFillMode = newFillMode;
		}

		/// <summary>
		/// FillMode getter. 
		/// </summary>
		public FillMode FillMode { get { return myFillMode; } }
	}
#endregion

	#region ColorEventArgs
	/// <summary>
	/// Color class so it can be used with events.
	/// </summary>
	public class ColorEventArgs : EventArgs {
		// Variables
		private Color myColor;

		/// <summary>
		/// Constructor for the ColorEventArgs class. 
		/// </summary>
		/// <param name="newColor">Initialization for the 
		/// ColorEventArgs class.</param>
		public ColorEventArgs(Color newColor) {
			myColor = newColor;
		}

		/// <summary>
		/// Color getter. 
		/// </summary>
		public Color Color { get { return myColor; } }
	}
#endregion

	#region MatrixEventArgs

	/// <summary>
	/// MatrixEventArgs so it can be used with events.
	/// </summary>
	public class MatrixEventArgs : EventArgs {
		// Variables
		private Matrix myMatrix;

		/// <summary>
		/// Constructor for the MatrixEventArgs class. 
		/// </summary>
		/// <param name="newMatrix">Initialization for the 
		/// MatrixEventArgs class.</param>
		public MatrixEventArgs(Matrix newMatrix) {
			myMatrix = newMatrix;
		}

		/// <summary>
		/// Matrix getter. 
		/// </summary>
		public Matrix Matrix { get { return myMatrix; } }
	}
	#endregion

	#region Event Handlers
	/// <summary>
	/// Each delegate pairs a sender with one of the argument types above. The Primitive handlers
	/// such as FillModeChanged match these signatures.
	/// </summary>
	public delegate void MouseEventHandler(object sender, MouseEventArgs e);
	public delegate void StringEventHandler(object sender, StringEventArgs e);
	public delegate void IntEventHandler(object sender, IntEventArgs e);
	public delegate void Vector3EventHandler(object sender, Vector3EventArgs e);
	public delegate void Vector2EventHandler(object sender, Vector2EventArgs e);
	public delegate void FloatEventHandler(object sender, FloatEventArgs e);
	public delegate void BoolEventHandler(object sender, BoolEventArgs e);
	public delegate void GameTimeEventHandler(object sender, GameTimeEventArgs e);
	public delegate void FillModeEventHandler(object sender, FillModeEventArgs e);
	public delegate void ColorEventHandler(object sender, ColorEventArgs e);
	public delegate void MatrixEventHandler(object sender, MatrixEventArgs e);
#endregion
}
