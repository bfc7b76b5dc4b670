using UnityEngine;

namespace BravoVio.StackEyes.Extensions
{
    public static class Vector3Extensions
    {
        //the same vector with another x
        public static Vector3 SetX(this Vector3 vector, float x)
        {
            return new Vector3(x, vector.y, vector.z);
        }

        //the same vector with another z
        public static Vector3 SetZ(this Vector3 vector, float z)
        {
            return new Vector3(vector.x, vector.y, z);
        }
    }
}
