using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test begins on an empty engine with no Game.Instance, and builds the start's scene.</summary>
public class SceneTests
{
    private readonly Game game;
    private readonly StringWriter output = new StringWriter();

    public SceneTests()
    {
        typeof(Game).GetProperty("Instance").SetValue(null, null);
        Input.axes.Clear();
        Input.mousePosition = new Vector3(400, 300, 0);
        Console.SetOut(output);
        game = Program.Build();
    }

    private static void Run(float seconds)
    {
        for (int i = (int)Math.Round(seconds / Program.FRAME); i > 0; i--)
        {
            Engine.Step(Program.FRAME);
        }
    }

    [Fact]
    public void StartBuildsTheSceneAndAFrameFiresTheFirstVolley()
    {
        Run(Program.FRAME);

        Assert.Same(game, Game.Instance);
        Assert.Equal(30, Program.Live<Projectile>().Count());
    }
}
