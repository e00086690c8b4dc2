/*
 * Adds a depth-first search by name over all of a transform's descendants and returns the
 * requested component from the first match.
 */
using UnityEngine;

namespace LorreNex.FinalSpike
{
    public static class TransformExtensions
    {
        public static T FindAnyChild<T>(this Transform trans, string name) where T : Component
        {
            for (int i = 0; i < trans.childCount; i++)
            {
                if (trans.GetChild(i).childCount > 0)
                {
                    // Each child's subtree is searched before that child's own name is checked, so
                    // a deeper match under an earlier child beats a later direct child.
                    Transform x = FindAnyChild<Transform>(trans.GetChild(i), name);
                    if (x != null)
                    {
                        // A named descendant ends the search even when it lacks a T, and null is
                        // returned.
                        return x.GetComponent<T>();
                    }
                }
                if (trans.GetChild(i).name == name)
                {
                    return trans.GetChild(i).GetComponent<T>();
                }
            }
            return null;
        }
    }
}
