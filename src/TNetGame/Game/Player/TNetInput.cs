/*
 * Static input fields holding four key flags, joystick use, direction and intensity, and the
 * control mode; there is one copy for the whole process, not one per player.
 */
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player
{
    public class TNetInput
    {
        public static bool              KEY_UP;
        public static bool              KEY_DOWN;
        public static bool              KEY_LEFT;
        public static bool              KEY_RIGHT;

        public static bool              IS_JOYSTICK_CONTROL;
        public static Vector3           JOYSTICK_DIRECTION;
        public static float             JOYSTICK_INTENSITY;

        public static ControlMode       CONTROL_MODE    = ControlMode.Keyboard;

        /// <summary>
        /// Sets all keys to released and joystick use, direction and intensity to false and zero;
        /// CONTROL_MODE is left unchanged.
        /// </summary>
        public static void Rest()
        {
            KEY_RIGHT = KEY_LEFT = KEY_DOWN = KEY_UP = false;

            IS_JOYSTICK_CONTROL = false;
            JOYSTICK_DIRECTION  = Vector3.zero;
            JOYSTICK_INTENSITY  = 0f;
        }
    }
}
