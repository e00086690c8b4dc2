// Stand-in for UnityEngine's Color, Color32 and Gradient (Unity engine, not available here): only the members the game's scripts call.
using System;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color green { get { return new Color(0, 1, 0, 1); } }
        public static Color blue { get { return new Color(0, 0, 1, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color yellow { get { return new Color(1, 235 / 255f, 4 / 255f, 1); } }
        public static Color magenta { get { return new Color(1, 0, 1, 1); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }

        // H, S and V between 0 and 1.
        public static void RGBToHSV(Color rgb, out float H, out float S, out float V)
        {
            float max = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b)), d = max - Math.Min(rgb.r, Math.Min(rgb.g, rgb.b));
            V = max;
            S = max > 0 ? d / max : 0;
            if (d <= 0)
            {
                H = 0;
                return;
            }
            H = max == rgb.r ? (rgb.g - rgb.b) / d : max == rgb.g ? 2 + (rgb.b - rgb.r) / d : 4 + (rgb.r - rgb.g) / d;
            H /= 6;
            H = H < 0 ? H + 1 : H;
        }

        public static Color HSVToRGB(float H, float S, float V)
        {
            float h = (H - (float)Math.Floor(H)) * 6;
            int i = (int)h % 6;
            float f = h - (int)h, p = V * (1 - S), q = V * (1 - S * f), t = V * (1 - S * (1 - f));
            switch (i)
            {
                case 0: return new Color(V, t, p, 1);
                case 1: return new Color(q, V, p, 1);
                case 2: return new Color(p, V, t, 1);
                case 3: return new Color(p, q, V, 1);
                case 4: return new Color(t, p, V, 1);
                default: return new Color(V, p, q, 1);
            }
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey { color = Color.white, time = 0 } };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey { alpha = 1, time = 0 } };

        // Blends linearly between the keys around time (keys in time order); outside them the end key holds.
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            float a = 1;
            for (int i = 0; i < colorKeys.Length; i++)
            {
                GradientColorKey k = colorKeys[i];
                if (i == 0 || time >= k.time)
                {
                    c = k.color;
                }
                else
                {
                    GradientColorKey p = colorKeys[i - 1];
                    float f = p.time < time ? (time - p.time) / (k.time - p.time) : 0;
                    c = new Color(c.r + (k.color.r - c.r) * f, c.g + (k.color.g - c.g) * f, c.b + (k.color.b - c.b) * f, 1);
                    break;
                }
            }
            for (int i = 0; i < alphaKeys.Length; i++)
            {
                GradientAlphaKey k = alphaKeys[i];
                if (i == 0 || time >= k.time)
                {
                    a = k.alpha;
                }
                else
                {
                    GradientAlphaKey p = alphaKeys[i - 1];
                    a += (k.alpha - a) * (p.time < time ? (time - p.time) / (k.time - p.time) : 0);
                    break;
                }
            }
            return new Color(c.r, c.g, c.b, a);
        }
    }
}
