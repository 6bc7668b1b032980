// The host's part (Unity's player, not rebuilt): loads the first scene (a GameObject carrying the game's
// start class, AppLauncher), pumps frames, and reads commands on standard input, one a line:
//   frames N | action KEY [name=value ...] | send OBJECT METHOD [ARG] | objects | back | quit
// After each command it prints the top view's key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
  const int FRAMES_AFTER_COMMAND = 1;

  public static int Main(string[] args)
  {
    new GameObject("AppLauncher").AddComponent<AppLauncher>();
    EngineLoop.RunFrames(10);
    PrintTop();
    string line;
    while ((line = Console.ReadLine()) != null)
    {
      string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0) continue;
      if (words[0] == "quit")
      {
        Quit();
        return 0;
      }
      try
      {
        Run(words);
      }
      catch (Exception e)
      {
        // The game's code threw while handling the command: logged as Unity logs it, and the player goes on.
        Debug.LogException(e);
      }
      PrintTop();
    }
    Quit();
    return 0;
  }

  static void Run(string[] words)
  {
    switch (words[0])
    {
      case "frames":
        EngineLoop.RunFrames(words.Length > 1 ? int.Parse(words[1], CultureInfo.InvariantCulture) : 1);
        break;
      case "action":
        Dictionary<string, object> parameters = words.Skip(2).Select(w => w.Split(new[] { '=' }, 2))
          .ToDictionary(kv => kv[0], kv => (object)(kv.Length > 1 ? kv[1] : ""));
        Console.WriteLine("triggered: " + FlowManager.Instance.TriggerAction(words[1], parameters.Count > 0 ? parameters : null));
        EngineLoop.RunFrames(FRAMES_AFTER_COMMAND);
        break;
      case "send":
        GameObject target = GameObject.Find(words[1]);
        if (target == null) Console.WriteLine("no object " + words[1]);
        else if (words.Length > 3) target.SendMessage(words[2], words[3]);
        else target.SendMessage(words[2]);
        EngineLoop.RunFrames(FRAMES_AFTER_COMMAND);
        break;
      case "objects":
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
          PrintObject(go, 0);
        break;
      case "back":
        Input.Press(KeyCode.Escape);
        EngineLoop.RunFrames(FRAMES_AFTER_COMMAND);
        break;
      default:
        Console.WriteLine("unknown command " + words[0]);
        break;
    }
  }

  static void PrintObject(GameObject go, int depth)
  {
    Console.WriteLine(new string(' ', depth * 2) + go.name + " [" + string.Join(", ", go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name)) + "]");
    foreach (Transform child in go.transform)
      if (child.gameObject.activeSelf) PrintObject(child.gameObject, depth + 1);
  }

  static void PrintTop()
  {
    View top = FlowManager.IsInstanceNull ? null : FlowManager.Instance.CurrentView;
    Console.WriteLine("top: " + (top == null ? "(none)" : top.Key));
  }

  /// <summary>The application quits: OnApplicationQuit to every script, as Unity sends it.</summary>
  static void Quit()
  {
    EngineLoop.SendToAll("OnApplicationQuit");
    PlayerPrefs.Save();
  }
}
