using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using RSG;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a reset engine (new data folder, no objects) and from the static state
/// of the game, the SDK and the stand-ins as it is at start-up.
/// </summary>
public abstract class GameTestBase : IDisposable
{
    protected GameTestBase()
    {
        ResetStatics(typeof(UnityEngine.Object).Assembly);
        ResetStatics(typeof(MyGameController).Assembly);
        StandIn.Host.Reset();
    }

    /// <summary>A restart of the game: its static state as at start-up, the saved data kept.</summary>
    protected static void ResetStatics(Assembly assembly)
    {
        foreach (var type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters && !t.Name.StartsWith("<")))
            ResetStatics(type);
    }

    private static void ResetStatics(Type type)
    {
        foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, null);
            else if (!field.IsLiteral && field.GetValue(null) is IDictionary dictionary) dictionary.Clear();
            else if (!field.IsLiteral && field.GetValue(null) is IList list && !list.IsFixedSize) list.Clear();
        if (type.TypeInitializer == null) return;
        // Invoking the static constructor through reflection does not run it again; a call from emitted code does.
        var init = new DynamicMethod("init", null, Type.EmptyTypes, type.Module, true);
        var il = init.GetILGenerator();
        il.Emit(OpCodes.Call, type.TypeInitializer);
        il.Emit(OpCodes.Ret);
        init.Invoke(null, null);
    }

    /// <summary>Runs frames until done, or fails; answers from the server arrive on other threads.</summary>
    protected static void RunUntil(Func<bool> done, int maxFrames = 600)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            StandIn.Host.RunFrame();
            Thread.Sleep(2);
        }
        Assert.True(done(), "condition not reached in " + maxFrames + " frames");
    }

    /// <summary>Runs frames until the promise settles; its value, or its rejection thrown.</summary>
    protected static T Settle<T>(IPromise<T> promise)
    {
        T value = default;
        Exception error = null;
        bool done = false;
        promise.Then(v => { value = v; done = true; }).Catch(e => { error = e; done = true; });
        RunUntil(() => done, 3000);
        if (error != null) throw error;
        return value;
    }

    public void Dispose() => StandIn.Host.Reset();
}
