using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Clears the engine's scene and the event table that every test shares.
public abstract class Fresh
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test; with parallel
    /// runs off, no two tests touch the shared scene or table at once.
    /// </summary>
    protected Fresh()
    {
        Host.Reset();
        MessengerInternal.eventTable.Clear();
    }

    // What the scripts log to the console while run runs.
    protected static string Logged(Action run)
    {
        // The console is restored in the finally block even when run throws, so later tests don't
        // write into this test's writer.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}

public class EventBusTests : Fresh
{
    [Fact]
    public void ListenersOfZeroToThreeArgumentsHearBroadcastsUntilRemoved()
    {
        string heard = "";
        Callback none = () => heard += "0";
        Callback<int> one = a => heard += a;
        Callback<int, string> two = (a, b) => heard += a + b;
        Callback<int, string, bool> three = (a, b, c) => heard += a + b + c;
        Messenger.AddListener("none", none);
        Messenger<int>.AddListener("one", one);
        Messenger<int, string>.AddListener("two", two);
        Messenger<int, string, bool>.AddListener("three", three);

        Messenger.Broadcast("none");
        Messenger<int>.Broadcast("one", 1);
        Messenger<int, string>.Broadcast("two", 2, "b");
        Messenger<int, string, bool>.Broadcast("three", 3, "c", true);
        // The concatenation shows each listener ran once, in broadcast order: "0", 1, 2 and "b",
        // 3, "c", and true printed as True.
        Assert.Equal("012b3cTrue", heard);

        Messenger.RemoveListener("none", none);
        Messenger<int>.RemoveListener("one", one);
        Messenger<int, string>.RemoveListener("two", two);
        Messenger<int, string, bool>.RemoveListener("three", three);
        // Removing the last listener of a name drops its entry, so the table ends empty.
        Assert.Empty(MessengerInternal.eventTable);
    }

    [Fact]
    public void ABroadcastNeedsAListenerUnlessToldNot()
    {
        Assert.Throws<InvalidOperationException>(() => Messenger<int>.Broadcast("nobody", 1));
        Messenger<int>.Broadcast("nobody", 1, MessengerMode.DONT_REQUIRE_LISTENER);

        // An entry emptied by a removal is dropped, so the name has no listener again.
        Callback listener = () => { };
        Messenger.AddListener("once", listener);
        Messenger.RemoveListener("once", listener);
        Assert.Throws<InvalidOperationException>(() => Messenger.Broadcast("once"));
    }

    [Fact]
    public void MismatchedArgumentTypesAndRemovingWhatWasNeverAddedAreErrors()
    {
        Messenger<int>.AddListener("typed", a => { });
        // A broadcast with other argument types throws InvalidOperationException, but adding a
        // listener of another type fails as a cast.
        Assert.Throws<InvalidOperationException>(() => Messenger<string>.Broadcast("typed", "x"));
        Assert.Throws<InvalidCastException>(() => Messenger<string>.AddListener("typed", a => { }));
        Assert.Throws<InvalidOperationException>(() => Messenger.RemoveListener("never", () => { }));
    }

    [Fact]
    public void TheDefaultLevelLogsUpToDebug()
    {
        string log = Logged(() =>
        {
            TieredLogger logger = TieredLogger.Instance;
            logger.Fatal("fatal");
            logger.Error("error");
            logger.Info("info");
            logger.Debug("debug");
            logger.Verbose1("verbose1");
            logger.Verbose2("verbose2");
        });
        // Both verbose levels stay silent. The trailing empty string is what follows the last
        // newline.
        Assert.Equal(new[] { "fatal", "error", "info", "debug", "" }, log.Split(Environment.NewLine));
    }
}
