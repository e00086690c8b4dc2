/*
 * What the tests share: one game at a time (the engine's state is global), a clean streaming
 * assets folder, and the host's session driven by the same commands a user types.
 */
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class GameTest
    {
        protected GameTest()
        {
            File.Delete(Path.Combine(Application.streamingAssetsPath, "MatchSettings.json"));
            File.Delete(Path.Combine(Application.streamingAssetsPath, "Preferences.json"));
        }

        /// Opens a scene as the host does and runs the commands; returns what the last `show` printed.
        protected static string Play(string scene, params string[] commands)
        {
            Session.Start(scene);
            return Run(commands);
        }

        protected static string Run(params string[] commands)
        {
            string shown = "";
            foreach (string c in commands)
            {
                string output = Session.Do(c);
                if (c.StartsWith("show")) shown = output;
            }
            return shown;
        }

        /// A fresh engine with no scene, for tests that build their own objects.
        protected static void Empty()
        {
            Host.RegisterScene("Empty", () => { });
            Host.Reset(1);
            Host.LoadScene("Empty");
        }

        protected static void Frames(int n) { Session.Wait(n); }
    }
}
