// Stand-in for MonoMod.Cil, which is not served here: the members the mod calls, written over Mono.Cecil.
using System;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;

namespace MonoMod.Cil
{
    public enum MoveType
    {
        Before,
        After,
    }

    public class ILLabel
    {
        public Instruction Target;
    }

    public class ILContext
    {
        public delegate void Manipulator(ILContext il);

        public readonly MethodDefinition Method;

        public ILContext(MethodDefinition method)
        {
            Method = method;
        }

        public Collection<Instruction> Instrs => Method.Body.Instructions;

        public void Invoke(Manipulator manipulator) => manipulator(this);

        public ILLabel DefineLabel(Instruction target) => new ILLabel { Target = target };
    }

    public class ILCursor
    {
        private readonly ILContext context;
        public int Index;

        public ILCursor(ILContext context)
        {
            this.context = context;
        }

        public Instruction Next => Index < context.Instrs.Count ? context.Instrs[Index] : null;

        public ILCursor GotoNext(params Func<Instruction, bool>[] predicates) => GotoNext(MoveType.Before, predicates);

        public ILCursor GotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates) => Goto(moveType, predicates, Index, 1);

        public ILCursor GotoPrev(params Func<Instruction, bool>[] predicates) => GotoPrev(MoveType.Before, predicates);

        public ILCursor GotoPrev(MoveType moveType, params Func<Instruction, bool>[] predicates) => Goto(moveType, predicates, Index - 1, -1);

        // Searches from start in the direction of step for the predicates matching in a row.
        private ILCursor Goto(MoveType moveType, Func<Instruction, bool>[] predicates, int start, int step)
        {
            Collection<Instruction> instrs = context.Instrs;
            for (int i = start; i >= 0 && i < instrs.Count; i += step)
            {
                if (predicates.Select((match, j) => i + j < instrs.Count && match(instrs[i + j])).All(matched => matched))
                {
                    Index = moveType == MoveType.After ? i + predicates.Length : i;
                    return this;
                }
            }
            // A search with no match throws InvalidOperationException here; MonoMod's GotoNext and
            // GotoPrev throw KeyNotFoundException.
            throw new InvalidOperationException("No match in " + context.Method.FullName);
        }

        public ILCursor Emit(OpCode opcode, ILLabel label)
        {
            context.Instrs.Insert(Index++, Instruction.Create(opcode, label.Target));
            return this;
        }
    }

    public static class InstructionMatching
    {
        public static bool MatchLdsfld<T>(this Instruction instr, string name)
        {
            return instr.OpCode == OpCodes.Ldsfld && instr.Operand is FieldReference field && field.Name == name && field.DeclaringType.FullName == CecilName(typeof(T));
        }

        public static bool MatchCallOrCallvirt<T>(this Instruction instr, string name)
        {
            return (instr.OpCode == OpCodes.Call || instr.OpCode == OpCodes.Callvirt) && instr.Operand is MethodReference method && method.Name == name && method.DeclaringType.FullName == CecilName(typeof(T));
        }

        public static bool MatchLdarg(this Instruction instr, int index)
        {
            int shortForm = instr.OpCode.Code - Code.Ldarg_0;
            if (shortForm >= 0 && shortForm < 4)
            {
                return shortForm == index;
            }
            return (instr.OpCode == OpCodes.Ldarg || instr.OpCode == OpCodes.Ldarg_S) && ((ParameterDefinition)instr.Operand).Sequence == index;
        }

        public static bool MatchBrfalse(this Instruction instr, out ILLabel label)
        {
            label = instr.OpCode == OpCodes.Brfalse || instr.OpCode == OpCodes.Brfalse_S ? new ILLabel { Target = (Instruction)instr.Operand } : null;
            return label != null;
        }

        // Cecil writes a nested type A+B as A/B.
        private static string CecilName(Type type) => type.FullName.Replace('+', '/');
    }
}
