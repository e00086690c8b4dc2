// Stand-in for TextMeshPro's TMP_Text (TextMesh Pro package, not available here): a UI text with its colour and alpha.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";

        public float alpha { get { return color.a; } set { color.a = value; } }
    }
}
