using System;
using System.IO;
using CraftCards.Example;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CraftCards.Tests
{
    /// <summary>Loads one of the example's scenes, drives it through the example's commands and keeps what it prints.</summary>
    public abstract class SceneTest : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _output = new StringWriter();

        static SceneTest() => Scenes.Register(Path.Combine(AppContext.BaseDirectory, "cards.json"));

        protected SceneTest(string scene)
        {
            Console.SetOut(_output);
            PauseState.SetPaused(false);
            Scenes.Load(scene);
        }

        public virtual void Dispose()
        {
            PauseState.SetPaused(false);
            Console.SetOut(_console);
        }

        protected string Output => _output.ToString();

        protected static CardInteraction[] Cards => Commands.Cards();

        protected static void Run(params string[] commands)
        {
            foreach (var command in commands) Commands.Run(command);
        }

        protected static CardInteraction Card(string name) => Commands.Find(name).GetComponent<CardInteraction>();

        protected static Transform Part(Component card, string name) => Commands.Part<Transform>(card, name);
    }
}
