// Stand-in for the generated On and IL hook classes and the detour library that runs them.
// Each hooked method of the stand-in game runs its hooks as a chain: the last one added runs
// first, each one's orig is the rest of the chain, and the end is the stand-in's plain body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Mono.Cecil;
using MonoMod.Cil;

namespace On
{
    internal static class Hooks
    {
        private static readonly Dictionary<Type, List<Delegate>> lists = new Dictionary<Type, List<Delegate>>();

        // The hooks of one method, found by that method's orig delegate type.
        public static List<Delegate> For<TOrig>()
        {
            if (!lists.TryGetValue(typeof(TOrig), out List<Delegate> list))
            {
                lists[typeof(TOrig)] = list = new List<Delegate>();
            }
            return list;
        }

        public static TOrig Chain<TOrig>(TOrig body) where TOrig : Delegate
        {
            TOrig orig = body;
            ParameterExpression[] args = typeof(TOrig).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            foreach (Delegate hook in For<TOrig>())
            {
                orig = Expression.Lambda<TOrig>(Expression.Invoke(Expression.Constant(hook), new Expression[] { Expression.Constant(orig) }.Concat(args)), args).Compile();
            }
            return orig;
        }
    }

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit { add => Hooks.For<orig_OnModsInit>().Add(value); remove => Hooks.For<orig_OnModsInit>().Remove(value); }
    }

    public static class PathFinder
    {
        public delegate void orig_SetUpWorld(global::PathFinder self);
        public delegate void hook_SetUpWorld(orig_SetUpWorld orig, global::PathFinder self);
        public static event hook_SetUpWorld SetUpWorld { add => Hooks.For<orig_SetUpWorld>().Add(value); remove => Hooks.For<orig_SetUpWorld>().Remove(value); }

        public delegate global::WorldCoordinate orig_FindReachableNeighbourIfPossible(global::PathFinder self, global::WorldCoordinate coord);
        public delegate global::WorldCoordinate hook_FindReachableNeighbourIfPossible(orig_FindReachableNeighbourIfPossible orig, global::PathFinder self, global::WorldCoordinate coord);
        public static event hook_FindReachableNeighbourIfPossible FindReachableNeighbourIfPossible { add => Hooks.For<orig_FindReachableNeighbourIfPossible>().Add(value); remove => Hooks.For<orig_FindReachableNeighbourIfPossible>().Remove(value); }

        public delegate global::PathCost orig_CheckConnectionCost(global::PathFinder self, global::PathFinder.PathingCell start, global::PathFinder.PathingCell goal, global::MovementConnection connection, bool followingPath);
        public delegate global::PathCost hook_CheckConnectionCost(orig_CheckConnectionCost orig, global::PathFinder self, global::PathFinder.PathingCell start, global::PathFinder.PathingCell goal, global::MovementConnection connection, bool followingPath);
        public static event hook_CheckConnectionCost CheckConnectionCost { add => Hooks.For<orig_CheckConnectionCost>().Add(value); remove => Hooks.For<orig_CheckConnectionCost>().Remove(value); }
    }

    public static class AImap
    {
        public delegate bool orig_IsConnectionAllowedForCreature(global::AImap self, global::MovementConnection connection, global::CreatureTemplate crit);
        public delegate bool hook_IsConnectionAllowedForCreature(orig_IsConnectionAllowedForCreature orig, global::AImap self, global::MovementConnection connection, global::CreatureTemplate crit);
        public static event hook_IsConnectionAllowedForCreature IsConnectionAllowedForCreature { add => Hooks.For<orig_IsConnectionAllowedForCreature>().Add(value); remove => Hooks.For<orig_IsConnectionAllowedForCreature>().Remove(value); }
    }
}

namespace On.MoreSlugcats
{
    public static class SlugNPCAI
    {
        public delegate void orig_Move(global::MoreSlugcats.SlugNPCAI self);
        public delegate void hook_Move(orig_Move orig, global::MoreSlugcats.SlugNPCAI self);
        public static event hook_Move Move { add => Hooks.For<orig_Move>().Add(value); remove => Hooks.For<orig_Move>().Remove(value); }

        public delegate global::PathCost orig_TravelPreference(global::MoreSlugcats.SlugNPCAI self, global::MovementConnection coord, global::PathCost cost);
        public delegate global::PathCost hook_TravelPreference(orig_TravelPreference orig, global::MoreSlugcats.SlugNPCAI self, global::MovementConnection coord, global::PathCost cost);
        public static event hook_TravelPreference TravelPreference { add => Hooks.For<orig_TravelPreference>().Add(value); remove => Hooks.For<orig_TravelPreference>().Remove(value); }

        public delegate List<global::MovementConnection> orig_GetUpcoming(global::MoreSlugcats.SlugNPCAI self);
        public delegate List<global::MovementConnection> hook_GetUpcoming(orig_GetUpcoming orig, global::MoreSlugcats.SlugNPCAI self);
        public static event hook_GetUpcoming GetUpcoming { add => Hooks.For<orig_GetUpcoming>().Add(value); remove => Hooks.For<orig_GetUpcoming>().Remove(value); }

        public static class PathingAssist
        {
            public delegate void orig_ctor(global::MoreSlugcats.SlugNPCAI.PathingAssist self, global::AbstractCreature slug);
            public delegate void hook_ctor(orig_ctor orig, global::MoreSlugcats.SlugNPCAI.PathingAssist self, global::AbstractCreature slug);
            public static event hook_ctor ctor { add => Hooks.For<orig_ctor>().Add(value); remove => Hooks.For<orig_ctor>().Remove(value); }

            public delegate void orig_VisualizeConnection(global::MoreSlugcats.SlugNPCAI.PathingAssist self);
            public delegate void hook_VisualizeConnection(orig_VisualizeConnection orig, global::MoreSlugcats.SlugNPCAI.PathingAssist self);
            public static event hook_VisualizeConnection VisualizeConnection { add => Hooks.For<orig_VisualizeConnection>().Add(value); remove => Hooks.For<orig_VisualizeConnection>().Remove(value); }

            public delegate void orig_VisualizeInput(global::MoreSlugcats.SlugNPCAI.PathingAssist self, global::Player.InputPackage input);
            public delegate void hook_VisualizeInput(orig_VisualizeInput orig, global::MoreSlugcats.SlugNPCAI.PathingAssist self, global::Player.InputPackage input);
            public static event hook_VisualizeInput VisualizeInput { add => Hooks.For<orig_VisualizeInput>().Add(value); remove => Hooks.For<orig_VisualizeInput>().Remove(value); }
        }
    }
}

namespace IL
{
    public static class Player
    {
        // The one Player.MovementUpdate that every IL hook is applied to; it is read, not run.
        public static MethodDefinition MovementUpdateDefinition;

        public static MethodDefinition ReadMovementUpdate()
        {
            return AssemblyDefinition.ReadAssembly(typeof(global::Player).Assembly.Location).MainModule.GetType("Player").Methods.First(m => m.Name == "MovementUpdate");
        }

        public static event ILContext.Manipulator MovementUpdate
        {
            add
            {
                MovementUpdateDefinition = MovementUpdateDefinition ?? ReadMovementUpdate();
                new ILContext(MovementUpdateDefinition).Invoke(value);
            }
            // Removing does nothing here, so an applied change stays in MovementUpdateDefinition;
            // with MonoMod, removing an IL hook undoes its change to the method.
            remove
            {
            }
        }
    }
}
