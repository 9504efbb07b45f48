/*
 * Runs the game in a console: Main starts the game server on the port taken from settings.json,
 * builds the game scene, runs one frame and then reads commands from standard input until end of
 * input or quit. Run dispatches each command to Host, which feeds frames, touches, clicks and key
 * presses, while Show prints the active panels, the non-empty texts and a status line read from
 * the game controller. On exit the player prefs are saved first and the server is stopped after.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using AlreNor.Libs.JSON;
using AlreNor.Services.CustomUserData;
using RSG;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game as the engine would: the game-server stand-in, the scene load, then frames and
/// input read from standard input, one command a line.
/// </summary>
public static class Program
{
    const string Help = "commands: frames N | drag x1 y1 x2 y2 | click <object name> | key escape | show | quit";

    /// <summary>Pass "--data &lt;folder&gt;" to keep the saved game in that folder from one run to the next.</summary>
    public static void Main(string[] args)
    {
        // Any other argument list, including --data without a folder, is ignored and Host's data
        // path is left as it is.
        if (args.Length == 2 && args[0] == "--data") Host.SetDataPath(args[1]);
        Promise.UnhandledException += (sender, e) => Console.WriteLine("unhandled promise rejection: " + e.Exception.Message);
        var settings = JSON.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "settings.json")));
        // Only the port of api_url is used, and the port returned by Start is the one printed.
        int port = GameServer.Server.Start(new Uri(settings["api_url"].Value).Port);
        Console.WriteLine("game server on port " + port);
        GameScene.Build();
        // One frame runs before the first prompt, so the scene's first-frame code has run before
        // any command.
        Host.RunFrame();
        Console.WriteLine(Help);
        string line;
        // The loop stops at end of input or when Run returns false for quit; the split drops the
        // empty entries left by repeated spaces.
        while ((line = Console.ReadLine()) != null && Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries))) { }
        // As the engine does when the application quits.
        PlayerPrefs.Save();
        GameServer.Server.Stop();
    }

    static bool Run(string[] args)
    {
        // A blank line does nothing and keeps the loop going.
        if (args.Length == 0) return true;
        switch (args[0])
        {
            // The when guards send malformed commands, such as frames with a non-number, to the
            // default case, which prints the help.
            case "frames" when args.Length == 2 && int.TryParse(args[1], out int n):
                Host.RunFrames(n);
                break;
            case "drag" when args.Length == 5:
                // Coordinates parse with the invariant culture, so 1.5 is written with a point,
                // and text that is not a number throws here.
                var p = args.Skip(1).Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
                Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
                break;
            case "click" when args.Length == 2:
                // Shop slots are named by their product id.
                var button = GameObject.Find(args[1])?.GetComponent<Button>()
                    ?? MyShopController.Instance.Slots.FirstOrDefault(s => s && s.Product.ProductId == args[1] && s.gameObject.activeInHierarchy)?.GetComponent<Button>();
                // Host.Click's result tells a clicked button from one that is not interactable,
                // and one frame then runs so the click takes effect.
                Console.WriteLine(button == null ? "no active button " + args[1] : Host.Click(button) ? "clicked " + args[1] : args[1] + " is not interactable");
                Host.RunFrame();
                break;
            case "key" when args.Length == 2 && args[1] == "escape":
                Host.PressKey(KeyCode.Escape);
                Host.RunFrame();
                break;
            case "show":
                Show();
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine(Help);
                break;
        }
        return true;
    }

    /// <summary>Finger down at from, moved to to over five frames, then lifted.</summary>
    public static void Drag(Vector2 from, Vector2 to)
    {
        // A drag takes seven frames: one after the press, five moves and one after the lift; the
        // moves land at 20%, 40% and so on up to 100% of the way, e.g. from x 0 to 10 they give 2,
        // 4, 6, 8, 10.
        Host.FingerDown(from);
        Host.RunFrame();
        for (int i = 1; i <= 5; i++)
        {
            Host.FingerMove(Vector2.Lerp(from, to, i / 5f));
            Host.RunFrame();
        }
        Host.FingerUp();
        Host.RunFrame();
    }

    static void Show()
    {
        var canvas = GameObject.Find("Canvas");
        // Only direct children of Canvas whose own active flag is set count as panels.
        var panels = Enumerable.Range(0, canvas.transform.childCount).Select(i => canvas.transform.GetChild(i).gameObject).Where(g => g.activeSelf);
        Console.WriteLine("panels: " + string.Join(", ", panels.Select(g => g.name)));
        // Both TextMeshPro and legacy Text are listed; GetComponentsInChildren skips inactive
        // objects, so hidden panels' texts are left out.
        var texts = canvas.GetComponentsInChildren<TextMeshProUGUI>().Select(t => (t.name, t.text))
            .Concat(canvas.GetComponentsInChildren<Text>().Select(t => (t.name, t.text)))
            .Where(t => !string.IsNullOrEmpty(t.text));
        Console.WriteLine("texts: " + string.Join(", ", texts.Select(t => t.name + "=\"" + t.text + "\"")));
        var game = MyGameController.Instance;
        if (game == null) return;
        var stage = game._myStageController;
        // _gameMode is private, so it is read by reflection.
        var mode = typeof(MyGameController).GetField("_gameMode", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
        var best = UserDataSaver.AddModule<ScoreSaveModule>("score").GetBestScore("infinite");
        var player = game._playerController.transform.position;
        var theme = GameObject.Find("Background").GetComponent<SpriteRenderer>().sprite.name;
        // CurrentStage is printed plus one, so the first stage shows as 1.
        Console.WriteLine($"mode: {mode}, stage: {stage.CurrentStage + 1}, score: {stage.CurrentInfiniteScore} (best {best}), skin: {game._playerSkinController.EquipedSkinId}, player: ({player.x:0.0}, {player.y:0.0}), theme: {theme}");
    }
}
