using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays a scene of the example with its typed commands; the engine is one for the whole run.
/// </summary>
public abstract class Play
{
    private StringWriter output = new StringWriter();

    protected Play()
    {
        PlayerPrefs.DeleteAll();
        Console.SetOut(output);
    }
    protected string Start(string scene = "Level1")
    {
        return Program.Load(scene);
    }
    /// <summary>
    /// Runs the commands and returns the last status line.
    /// </summary>
    protected string Run(params string[] lines)
    {
        string status = null;
        foreach (string line in lines)
        {
            status = Program.Run(line);
        }
        return status;
    }
    /// <summary>
    /// The ad lines printed since the last call.
    /// </summary>
    protected string Ads()
    {
        string ads = output.ToString().Replace(Environment.NewLine, "; ");
        output.GetStringBuilder().Clear();
        return ads;
    }
}
