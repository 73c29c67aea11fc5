// Stands in for the Unity player: the program that starts the game and reads the player's typed commands.
// Setting: the environment variable PLAYER_SDK names the SDK_TYPE the game logs in through (CommonParam.UseSDKType;
// unset: the build's own, TW_ANDROID, through the SDK stand-in; NONE: the game's account login).
// Commands, one a line, from standard input or from the file named as the argument:
//   show                 prints the screen: each active object that shows something (label, input, sprite, toggle, slider)
//   click NAME           clicks that object as a touch would (NAME: a name or a path window/child/...; NAME#N: the N-th)
//   type NAME TEXT       sets that input's text (or that slider's value, 0..1)
//   drag NAME NAME       drags the first object onto the second
//   drag NAME X,Y SECONDS drags the object by that screen offset and holds it there that long (the town's joystick)
//   key KEY              presses that device key (a KeyCode name: Escape is Android's back key) for the next frame
//   wait SECONDS         runs the frames of that much game time
//   quit
// The game's log (LOG, which writes only when CommonParam.LogToFile says so) goes to standard error.
using System;
using System.Globalization;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        CommonParam.LogToFile = true;
        string sdk = Environment.GetEnvironmentVariable("PLAYER_SDK");
        if (!string.IsNullOrEmpty(sdk))
        {
            CommonParam.UseSDKType = (SDK_TYPE)Enum.Parse(typeof(SDK_TYPE), sdk, true);
        }
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;

        Host.LoadStartScene();
        string line;
        while ((line = input.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            bool done;
            switch (words[0])
            {
                case "show":
                    Console.Write(Host.Show());
                    done = true;
                    break;
                case "click":
                    done = words.Length == 2 && Host.Click(words[1]);
                    break;
                case "type":
                    done = words.Length >= 2 && Host.Type(words[1], words.Length == 3 ? words[2] : string.Empty);
                    break;
                case "key":
                    done = words.Length == 2 && Host.Key(words[1]);
                    break;
                case "drag":
                    words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    string[] offset = words.Length == 4 ? words[2].Split(',') : new string[0];
                    float x, y, hold;
                    if (offset.Length == 2 && float.TryParse(offset[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                        && float.TryParse(offset[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                        && float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out hold))
                    {
                        done = Host.Drag(words[1], new UnityEngine.Vector2(x, y), hold);
                    }
                    else
                    {
                        done = words.Length == 3 && Host.Drag(words[1], words[2]);
                    }
                    break;
                case "wait":
                    float seconds = 0f;
                    done = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
                    if (done)
                    {
                        Host.Wait(seconds);
                    }
                    break;
                case "quit":
                    return 0;
                default:
                    done = false;
                    break;
            }
            if (!done)
            {
                Console.WriteLine("? " + line.Trim());
            }
        }
        return 0;
    }
}
