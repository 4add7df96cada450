// Part of the stand-in Outlook: what makes its plain classes Outlook objects for the add-in.
//
// The add-in's Outlook interfaces are compiled into PhishAlert.dll as embedded interop types
// ([TypeIdentifier]). The C# compiler does not let another assembly name such types, and Mono has
// no type equivalence that would let a second copy of them stand in (a cast to PhishAlert.dll's
// interface fails). So each stand-in class is written with plain types (object for an Outlook
// object, int for an Outlook enum), names the interface it stands in for with [InteropInterface],
// and New<T> makes, at run time, a subclass of it that also implements PhishAlert.dll's interface:
// each interface member calls the inherited public member of the same name and parameter count.
//
// In Outlook these objects are COM objects, and the add-in releases them with
// Marshal.ReleaseComObject. Mono's refuses every managed object, and Mono cannot make a managed
// object a COM object, so PlayComRelease patches it (Harmony) to play COM's part for these objects.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using HarmonyLib;

namespace OutlookHost
{
    /// <summary>The PhishAlert.dll interop interface a stand-in class implements, by full name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InteropInterfaceAttribute : Attribute
    {
        public InteropInterfaceAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    internal static class InteropBridge
    {
        private static readonly Assembly PhishAlertAssembly = typeof(PhishAlert.AddinModule).Assembly;
        private static readonly ModuleBuilder Module = AppDomain.CurrentDomain
            .DefineDynamicAssembly(new AssemblyName("OutlookHost.InteropBridges"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("OutlookHost.InteropBridges");
        private static readonly Dictionary<Type, Type> Bridges = new Dictionary<Type, Type>();

        /// <summary>The interop type of that full name in PhishAlert.dll.</summary>
        public static Type InteropType(string name)
        {
            return PhishAlertAssembly.GetType(name, true);
        }

        /// <summary>The value of an Outlook enum, typed as PhishAlert.dll's enum, for code that unboxes it.</summary>
        public static object EnumValue(string name, int value)
        {
            return Enum.ToObject(InteropType(name), value);
        }

        /// <summary>A new T (a stand-in class) that also implements its interop interface.</summary>
        public static T New<T>(params object[] args)
        {
            Type bridge;
            lock (Bridges)
            {
                if (!Bridges.TryGetValue(typeof(T), out bridge))
                {
                    bridge = Build(typeof(T));
                    Bridges.Add(typeof(T), bridge);
                }
            }
            return (T)Activator.CreateInstance(bridge, args);
        }

        /// <summary>
        /// From now on Marshal.ReleaseComObject returns 0 for an object made by New, as releasing
        /// the last reference to a COM object does, and leaves the object usable: the add-in
        /// holds no other reference that Outlook would count. Every other object goes to Mono's.
        /// </summary>
        public static void PlayComRelease()
        {
            new Harmony("OutlookHost.InteropBridge").Patch(
                AccessTools.Method(typeof(Marshal), nameof(Marshal.ReleaseComObject)),
                prefix: new HarmonyMethod(typeof(InteropBridge), nameof(ReleaseComObjectPrefix)));
        }

        private static bool ReleaseComObjectPrefix(object o, ref int __result)
        {
            lock (Bridges)
            {
                if (o == null || !Bridges.ContainsValue(o.GetType()))
                {
                    return true;
                }
            }
            __result = 0;
            return false;
        }

        private static Type Build(Type standIn)
        {
            Type contract = InteropType(standIn.GetCustomAttribute<InteropInterfaceAttribute>().Name);
            TypeBuilder type = Module.DefineType(standIn.Name + "Bridge", TypeAttributes.Public | TypeAttributes.Class, standIn, new[] { contract });

            // The same constructors as the stand-in class, each calling its own.
            foreach (ConstructorInfo constructor in standIn.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type[] parameterTypes = constructor.GetParameters().Select(p => p.ParameterType).ToArray();
                ILGenerator il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, parameterTypes).GetILGenerator();
                for (int i = 0; i <= parameterTypes.Length; i++)
                {
                    il.Emit(OpCodes.Ldarg, (short)i);
                }
                il.Emit(OpCodes.Call, constructor);
                il.Emit(OpCodes.Ret);
            }

            // Interfaces from elsewhere (IEnumerable) the stand-in class implements itself.
            foreach (Type each in new[] { contract }.Concat(contract.GetInterfaces()).Where(t => t.Assembly == PhishAlertAssembly))
            {
                foreach (MethodInfo method in each.GetMethods())
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    MethodInfo target = standIn.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                        .FirstOrDefault(m => m.Name == method.Name && m.GetParameters().Length == parameters.Length)
                        ?? throw new MissingMethodException(standIn.Name, method.Name);
                    ParameterInfo[] targetParameters = target.GetParameters();
                    MethodBuilder bridge = type.DefineMethod(each.Name + "." + method.Name,
                        MethodAttributes.Private | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                        method.ReturnType, parameters.Select(p => p.ParameterType).ToArray());
                    ILGenerator il = bridge.GetILGenerator();
                    il.Emit(OpCodes.Ldarg_0);
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        il.Emit(OpCodes.Ldarg, (short)(i + 1));
                        Convert(il, parameters[i].ParameterType, targetParameters[i].ParameterType);
                    }
                    il.Emit(OpCodes.Call, target);
                    Convert(il, target.ReturnType, method.ReturnType);
                    il.Emit(OpCodes.Ret);
                    type.DefineMethodOverride(bridge, method);
                }
            }
            return type.CreateType();
        }

        /// <summary>
        /// Turns the value on the stack from the stand-in's type into the interface's: an object
        /// into an Outlook interface (cast) or enum (unbox), an enum into an object (box).
        /// </summary>
        private static void Convert(ILGenerator il, Type from, Type to)
        {
            if (from == to)
            {
                return;
            }
            if (to == typeof(void))
            {
                il.Emit(OpCodes.Pop);
            }
            else if (from.IsValueType && to.IsValueType)
            {
                // An Outlook enum and the int that plays it are the same on the stack.
            }
            else if (from.IsValueType)
            {
                il.Emit(OpCodes.Box, from);
            }
            else if (to.IsValueType)
            {
                il.Emit(OpCodes.Unbox_Any, to);
            }
            else
            {
                il.Emit(OpCodes.Castclass, to);
            }
        }
    }
}
