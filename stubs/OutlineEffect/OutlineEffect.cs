// Stand-in for the outline effect's camera component (cakeslice OutlineEffect, not available here): only the two line colours the scripts read.
using UnityEngine;

namespace cakeslice
{
    public class OutlineEffect : MonoBehaviour
    {
        public Color lineColor0 = Color.red, lineColor1 = Color.green;
    }
}
