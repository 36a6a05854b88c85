// Stand-in for MonoMod's generated On.* hooks: `On.X.Y.Method += handler` adds a hook; each hookable
// stand-in method runs its chain, the last hook added outermost, the stand-in's own body innermost
// as `orig`. Only the methods the plug-in hooks are hookable.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace On
{
    public static class HookEndpoints
    {
        class Entry
        {
            public readonly List<Delegate> hooks = new List<Delegate>();
            public Delegate chain;
            public Delegate body;
        }

        static readonly Dictionary<Type, Entry> entries = new Dictionary<Type, Entry>();

        static Entry Get(Type hookType)
        {
            if (!entries.TryGetValue(hookType, out var e)) entries[hookType] = e = new Entry();
            return e;
        }

        public static void Add(Delegate hook)
        {
            var e = Get(hook.GetType());
            e.hooks.Add(hook);
            e.chain = null;
        }

        public static void Remove(Delegate hook)
        {
            var e = Get(hook.GetType());
            e.hooks.Remove(hook);
            e.chain = null;
        }

        /// <summary>The delegate to call for a hookable method: body wrapped by every hook of THook.</summary>
        public static TOrig Chain<THook, TOrig>(TOrig body) where THook : Delegate where TOrig : Delegate
        {
            var e = Get(typeof(THook));
            if (e.hooks.Count == 0) return body;
            if (e.chain == null || !ReferenceEquals(e.body, body))
            {
                Delegate current = (Delegate)(object)body;
                foreach (var hook in e.hooks) current = Wrap<TOrig>(hook, current);
                e.chain = current;
                e.body = body;
            }
            return (TOrig)(object)e.chain;
        }

        static Delegate Wrap<TOrig>(Delegate hook, Delegate inner)
        {
            var parameters = typeof(TOrig).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var call = Expression.Invoke(Expression.Constant(hook), new Expression[] { Expression.Constant(inner, typeof(TOrig)) }.Concat(parameters));
            return (Delegate)(object)Expression.Lambda<TOrig>(call, parameters).Compile();
        }
    }
}
