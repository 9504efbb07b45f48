using System;
using System.Collections;
using System.Linq;
using System.Reflection;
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
        StandIn.Host.Reset();
        foreach (var assembly in new[] { typeof(MyGameController).Assembly, typeof(UnityEngine.Object).Assembly })
            foreach (var type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters && !t.Name.StartsWith("<")))
                ResetStatics(type);
    }

    private static void ResetStatics(Type type)
    {
        foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, null);
            else if (!field.IsLiteral && field.GetValue(null) is IDictionary dictionary) dictionary.Clear();
            else if (!field.IsLiteral && field.GetValue(null) is IList list && !list.IsFixedSize) list.Clear();
        type.TypeInitializer?.Invoke(null, null);
    }

    public void Dispose() => StandIn.Host.Reset();
}
