using System;
using System.Diagnostics;
using System.IO;
using System.Text;

// A second player for the jobs that two players share (friends, troops, guilds, ...): the Player program in its own
// process, the game's statics being one a process. Its data folder names the same game server as the shared game's
// (its update server list), and it logs in through the SDK stand-in as the account it is given. It runs the Player's
// typed commands; while it does, the shared game runs its frames, so that the in-process server answers both.
public class SecondPlayer : IDisposable
{
    Process mProcess;
    StringBuilder mOutput = new StringBuilder();
    /// <summary>
    /// A fresh folder for each instance, so two second players never share files. Dispose deletes
    /// it.
    /// </summary>
    string mDataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    int mMarkCount = 0;

    public SecondPlayer(string account)
    {
        // The data folder takes the last part of this process's persistentDataPath as its name,
        // below the folder the Player starts in.
        string dataPath = Path.Combine(mDataDir, Path.GetFileName(UnityEngine.Application.persistentDataPath));
        Directory.CreateDirectory(dataPath);
        foreach (string file in new string[] { "ServerList.list", Core.ResourceManager.RESOURCES_LIST_FILE })
        {
            File.Copy(GameCommon.MakeGamePathFileName(file), Path.Combine(dataPath, file));
        }
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"");
        start.WorkingDirectory = mDataDir;
        start.Environment["SDK_ACCOUNT"] = account;
        // The Environment starts as a copy of this process's variables, so PLAYER_SDK is taken out
        // to keep it from passing on.
        start.Environment.Remove("PLAYER_SDK");
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        start.UseShellExecute = false;
        mProcess = new Process();
        mProcess.StartInfo = start;
        mProcess.OutputDataReceived += (sender, line) => { lock (mOutput) { mOutput.Append(line.Data).Append('\n'); } };
        // Standard error is read and dropped; a redirected stream that nobody reads can fill and
        // stall the Player.
        mProcess.ErrorDataReceived += (sender, line) => { };
        mProcess.Start();
        mProcess.BeginOutputReadLine();
        mProcess.BeginErrorReadLine();
    }

    // runs the commands and returns what they printed (the screens of its shows), or null when it is not done in
    // a minute; the Player answers an unknown command with "? " and the command, which marks where they end
    public string Run(params string[] commands)
    {
        // Each Run has its own mark, so a late "? mark1" from a Run that timed out is never taken
        // as the end of a later one.
        string mark = "mark" + (++mMarkCount).ToString();
        foreach (string command in commands)
        {
            mProcess.StandardInput.WriteLine(command);
        }
        mProcess.StandardInput.WriteLine(mark);
        mProcess.StandardInput.Flush();
        Stopwatch time = Stopwatch.StartNew();
        while (time.Elapsed.TotalSeconds < 60)
        {
            // Waiting runs the shared game's frames, so the in-process server answers the Player
            // while it works.
            Host.Wait(Host.FrameTime);
            lock (mOutput)
            {
                string output = mOutput.ToString();
                int end = output.IndexOf("? " + mark + "\n");
                if (end >= 0)
                {
                    // The 3 is "? " plus the newline. A mark "mark2" found at 40 removes 48
                    // characters, and whatever follows stays for the next Run.
                    mOutput.Remove(0, end + mark.Length + 3);
                    return output.Substring(0, end);
                }
            }
        }
        return null;
    }

    // logs in, creates a role of that name and enters the town: the town's screen, or null
    public string EnterTown(string roleName)
    {
        // its game time runs ahead of the shared game's: it waits long for the server's answers
        Run("wait 10", "click login_button", "wait 10");
        string screen = Run("type name_input " + roleName, "click creat_role_ok_button", "wait 20", "show");
        // Also null when a Run timed out.
        return screen != null && screen.Contains("main_window") ? screen : null;
    }

    // quits the Player (a test may do so before its end, as a player who leaves the game)
    public void Dispose()
    {
        if (mProcess == null)
        {
            return;
        }
        if (!mProcess.HasExited)
        {
            mProcess.StandardInput.WriteLine("quit");
            // The Player gets 5 seconds to quit on its own before it is killed.
            if (!mProcess.WaitForExit(5000))
            {
                mProcess.Kill();
            }
        }
        mProcess.Dispose();
        mProcess = null;
        // Deleted only after the process has exited.
        Directory.Delete(mDataDir, true);
    }
}
