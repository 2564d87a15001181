/*
 * Fills delegate-typed static fields with delegates that call a method named by metadata tokens.
 * BindStaticDelegates resolves a type and a method in the executing assembly's first module. For
 * each non-public static field of that type, it either binds a static method directly to the
 * field's delegate type or, for an instance method, emits a dynamic method that takes the receiver
 * as an extra first argument and forwards to the method. Failures while resolving reach the
 * caller, while a failure for one field is swallowed and leaves that field unchanged.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace App {
    internal sealed class StaticMethodBinder {
        static readonly ModuleHandle moduleHandle;
        static StaticMethodBinder() {
            if (typeof(MulticastDelegate) != null) {
                moduleHandle = Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
            }
        }

        public static void BindStaticDelegates(int typeToken, int methodToken, int typeArgumentToken) {
            Type declaringType;
            MethodInfo delegateMethodInfo;
            MethodBase mbase;
            ModuleHandle mhandle = moduleHandle;
            RuntimeTypeHandle rtHandle;
            RuntimeMethodHandle rmHandle;
            try {
                mhandle = moduleHandle;
                rtHandle = mhandle.ResolveTypeHandle(typeToken);
                declaringType = Type.GetTypeFromHandle(rtHandle);
                // 0x00ffffff means no generic context; any other token supplies the type the
                // method is resolved in.
                if (typeArgumentToken == 0x00ffffff) {
                    mhandle = moduleHandle;
                    rmHandle = mhandle.ResolveMethodHandle(methodToken);
                    mbase = MethodInfo.GetMethodFromHandle(rmHandle);
                }
                else {
                    mhandle = moduleHandle;
                    rmHandle = mhandle.ResolveMethodHandle(methodToken);
                    mbase = MethodBase.GetMethodFromHandle(rmHandle, moduleHandle.ResolveTypeHandle(typeArgumentToken));
                }
                delegateMethodInfo = (MethodInfo)mbase;
            }
            catch (Exception) {
                throw;
            }
            FieldInfo[] delegateInstanceFields = declaringType.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetField);
            foreach (var dlgtFld in delegateInstanceFields) {
                try {
                    Delegate target;
                    if (delegateMethodInfo.IsStatic) {
                        // A static method needs no wrapper, and its delegate is created against
                        // the field's own type.
                        target = Delegate.CreateDelegate(dlgtFld.FieldType, delegateMethodInfo);
                    }
                    else {
                        ParameterInfo[] dlgtParams = delegateMethodInfo.GetParameters();
                        int argLength = dlgtParams.Length + 1;
                        Type[] dynamicMethodArgs = new Type[argLength];
                        // A value-type receiver is passed by reference, which gives the call the
                        // managed pointer an instance method on a value type needs; a
                        // reference-type receiver arrives typed as object.
                        if (delegateMethodInfo.DeclaringType.IsValueType) {
                            dynamicMethodArgs[0] = delegateMethodInfo.DeclaringType.MakeByRefType();
                        }
                        else {
                            dynamicMethodArgs[0] = typeof(object);
                        }
                        for (int i = 1; i < argLength; ++i) {
                            dynamicMethodArgs[i] = dlgtParams[i - 1].ParameterType;
                        }
                        // For an instance method int M(string) on a class, the parameters become
                        // (object, string), the return type is int and argLength is 2, so Ldarg_0
                        // and Ldarg_1 are emitted.
                        var dynamicDelegateMethod = new DynamicMethod(string.Empty, delegateMethodInfo.ReturnType, dynamicMethodArgs, declaringType, true);
                        var ilGen = dynamicDelegateMethod.GetILGenerator();
                        ilGen.Emit(OpCodes.Ldarg_0);
                        if (argLength > 1) {
                            ilGen.Emit(OpCodes.Ldarg_1);
                        }
                        if (argLength > 2) {
                            ilGen.Emit(OpCodes.Ldarg_2);
                        }
                        if (argLength > 3) {
                            ilGen.Emit(OpCodes.Ldarg_3);
                        }
                        if (argLength > 4) {
                            for (int i = 4; i < argLength; ++i) {
                                ilGen.Emit(OpCodes.Ldarg_S, (byte)i);
                            }
                        }
                        // A field marked protected-or-internal selects virtual dispatch through
                        // callvirt; any other field gets a direct call to the resolved method.
                        ilGen.Emit(dlgtFld.IsFamilyOrAssembly ? OpCodes.Callvirt : OpCodes.Call, delegateMethodInfo);
                        ilGen.Emit(OpCodes.Ret);
                        // Unlike the static path, the wrapper's delegate type is the resolved
                        // declaring type, not the field type.
                        target = dynamicDelegateMethod.CreateDelegate(declaringType);
                    }
                    dlgtFld.SetValue(null, target);
                }

                catch (Exception) {
                }
            }
        }
    }
}
