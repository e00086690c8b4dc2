// Stand-in for UnityEngine.Audio's AudioMixer, AudioMixerGroup and AudioMixerSnapshot (Unity engine, not available here): exposed floats, groups by path, current snapshot.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> groups;
        private readonly List<AudioMixerSnapshot> snapshots;

        // Host-facing: group paths like "Master/SFX"; the first snapshot is the one the mixer starts in.
        public AudioMixer(string name, string[] groupPaths, string[] snapshotNames)
        {
            this.name = name;
            groups = groupPaths.Select(p => new AudioMixerGroup { name = p.Split('/').Last(), path = p }).ToList();
            snapshots = snapshotNames.Select(n => new AudioMixerSnapshot { name = n, mixer = this }).ToList();
            currentSnapshot = snapshots.FirstOrDefault();
        }

        // Host-facing: the snapshot last transitioned to.
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value) { exposed[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return exposed.TryGetValue(name, out value); }

        // A group matches when the sub-path names it or one of its ancestors, from the root or from any level.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.Where(g => ("/" + g.path + "/").Contains("/" + subPath.Trim('/') + "/")).ToArray();
        }
        public AudioMixerSnapshot FindSnapshot(string name) { return snapshots.FirstOrDefault(s => s.name == name); }
    }

    public class AudioMixerGroup : Object
    {
        internal string path;
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixer mixer;

        public void TransitionTo(float timeToReach) { mixer.currentSnapshot = this; }
    }
}
