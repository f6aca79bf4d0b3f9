using UnityEngine;

namespace DWTD4.Extensions
{
    /// <summary>
    /// Vector helpers of the DWTD4 code; the general ones are EdUtils'.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Divides component by component, undoing Vector3.Scale: Vector3.one.InverseScale(s) is the
        /// local scale that cancels a parent's scale s.
        /// </summary>
        public static Vector3 InverseScale(this Vector3 _v, Vector3 _scale)
        {
            return new Vector3(_v.x / _scale.x, _v.y / _scale.y, _v.z / _scale.z);
        }

        public static Vector2 InvertX(this Vector2 _v)
        {
            return new Vector2(-_v.x, _v.y);
        }
    }
}
