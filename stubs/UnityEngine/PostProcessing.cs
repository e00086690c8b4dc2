// Stand-in for Unity's post-processing stack v2 (PostProcessVolume, profile, ColorGrading; package not available here): holds the settings scripts change.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }

    public class PostProcessProfile : Object
    {
        private readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        /// <summary>
        /// Adding a second settings of one type is allowed here, unlike the package, which throws.
        /// </summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            T s = new T();
            settings.Add(s);
            return s;
        }
        public T GetSetting<T>() where T : PostProcessEffectSettings { return settings.OfType<T>().FirstOrDefault(); }
    }

    public class PostProcessEffectSettings { }

    public class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter saturation = new FloatParameter();
    }

    public class FloatParameter
    {
        public float value;
    }
}
