/*
 * Models a fired round. While visible it falls under a constant downward acceleration. It is
 * hidden and sent back to its parent's position when it drops below Y = 0 or hits anything, and
 * hitting a Tank removes 5 armor.
 */
using System;
using Microsoft.Xna.Framework;

namespace GalriLia {
    public class Ammo : Object {
        public override void Update(double elapsedSeconds, ref Object[] objects) {
            if (!Visible) {
                return;
            }
            if (Translation.Y < 0) {
                reset();
            }
            // Gravity is 9.8 units per second squared, so a 0.02 second frame lowers the Y
            // velocity by 0.196.
            Velocity = Velocity - new Vector3(0f, (float)(9.8 * elapsedSeconds), 0f);
            base.Update(elapsedSeconds, ref objects);
        }

        public override void HandleCollision(Object obj) {
            // Compares the exact runtime type name, so only objects whose type is exactly
            // GalriLia.Tank lose armor.
            if (obj.GetType().ToString() == "GalriLia.Tank") {
                ((Tank)obj).Armor -= 5;
            }
            reset();
            base.HandleCollision(obj);
        }

        #region private
        private void reset() {
            this.Velocity = Vector3.Zero;
            Visible = false;
            Translation = Parent.Translation;
            if (this.View != null) {
                this.View = null;
            }
        }
        #endregion
    }
}
