/*
 * The scenes that the scripts load by name: Title, LoadingScreen, SelectScreen and one per stage
 * in StageList.json, each built with only what the scripts look up and what a user clicks.
 */
using System.IO;
using LorreNex.FinalSpike;
using UnityEngine;

namespace Example
{
    internal static partial class Scenes
    {
        public static void Register()
        {
            Host.RegisterScene("Title", Title);
            Host.RegisterScene("LoadingScreen", LoadingScreen);
            Host.RegisterScene("SelectScreen", SelectScreen);
            SimpleJSON.JSONNode stages = FileIOUtil.ReadJsonFromFile(Path.Combine(Application.streamingAssetsPath, "StageList.json"));
            for (int i = 0; i < stages.Count; i++)
            {
                string stage = stages[i.ToString()]["StageName"].Value;
                Host.RegisterScene(stage, () => Stage(stage));
            }
        }

        private static void LoadingScreen()
        {
            Kit.Obj("LoadScreenManager", null, typeof(LoadScreenManager));
            Kit.Obj("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        }
    }
}
