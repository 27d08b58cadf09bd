// The start: does the host's part of Unity for the main scene (the objects the scene would hold,
// built from the prefab Main, and App with its fields set), then runs the player loop at 30 frames
// a second and takes typed commands from standard input, one a line, between frames.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

namespace Launcher
{
    public static class Program
    {
        public const string MainBundle = "StreamingAssets/prefabs/main.bundle";

        /// <summary>
        /// Builds the scene from the prefab Main and adds App, whose Awake starts the game.
        /// </summary>
        public static App Boot()
        {
            var bundle = AssetBundle.LoadFromFile(Path.Combine(Application.dataPath, MainBundle));
            var scene = (GameObject)UnityEngine.Object.Instantiate(bundle.LoadAsset("Main", typeof(GameObject)));
            scene.name = "Main";
            Transform root = scene.transform;

            var host = new GameObject("App");
            host.SetActive(false);
            var app = host.AddComponent<App>();
            app.UIRoot = root.FindChild("UIRoot").GetComponent<Canvas>();
            app.MainCam = root.FindChild("MainCamera").GetComponent<Camera>();
            app.UICam = root.FindChild("UICamera").GetComponent<Camera>();
            app.GameRoot = root.FindChild("GameRoot").gameObject;
            Transform ui = app.UIRoot.transform;
            app.LoadingFrame = ui.FindChild("LoadingFrame").GetComponent<Game.LoadingFrame>();
            app.Dialog = ui.FindChild("Dialog").GetComponent<Game.Dialog>();
            app.ErrorTip = ui.FindChild("ErrorTip").GetComponent<Game.ErrorTip>();
            app.GameTip = ui.FindChild("GameTip").GetComponent<GameTip>();
            app.Connecting = ui.FindChild("Connecting").GetComponent<ConnectingFrame>();
            host.SetActive(true);
            return app;
        }

        static void Main(string[] args)
        {
            var app = Boot();
            Transform ui = app.UIRoot.transform;
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            float resumeAt = 0;
            PlayerLoop.Run(30, () =>
            {
                while (Time.time >= resumeAt && lines.TryTake(out string line))
                {
                    float wait;
                    string output = UICommands.Execute(ui, line, out wait);
                    if (output != null) Console.WriteLine(output);
                    resumeAt = Time.time + wait;
                }
                // End of input ends the run once the last wait is over.
                return !(lines.IsCompleted && Time.time >= resumeAt);
            });
        }
    }
}
