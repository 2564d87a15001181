/*
 * Fills delegate-typed static fields with delegates that run a constructor on storage the caller
 * already holds, instead of allocating a new object. BindRefConstructorDelegates resolves a type
 * and a constructor from metadata tokens in the executing assembly's first module. For each
 * non-public static field of that type, it emits a void dynamic method that takes a reference to
 * the constructed type followed by the constructor's parameters, and invokes the constructor with
 * call. The resolved type must be a delegate type, because it is also the type of each delegate
 * created.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
namespace App {
    internal sealed class RefConstructorBinder {
        static readonly ModuleHandle moduleHandle;
        static RefConstructorBinder() {
            if (typeof(MulticastDelegate) != null) {
                moduleHandle = Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
            }
        }

        public static void BindRefConstructorDelegates(int typeToken, int methodToken, int typeArgumentToken) {
            Type declaringType;
            ConstructorInfo delegateMethodInfo;
            MethodBase mbase;
            ModuleHandle mhandle = moduleHandle;
            RuntimeTypeHandle rtHandle;
            RuntimeMethodHandle rmHandle;
            try {
                mhandle = moduleHandle;
                rtHandle = mhandle.ResolveTypeHandle(typeToken);
                declaringType = Type.GetTypeFromHandle(rtHandle);
                // 0x00ffffff means no generic context; any other token supplies the type the
                // constructor is resolved in.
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
                delegateMethodInfo = (ConstructorInfo)mbase;
            }
            catch (Exception) {
                throw;
            }
            FieldInfo[] delegateInstanceFields = declaringType.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetField);
            foreach (var dlgtFld in delegateInstanceFields) {
                try {
                    ParameterInfo[] dlgtParams = delegateMethodInfo.GetParameters();
                    // The extra slot holds the reference to the instance being initialized; a
                    // constructor (int, string) yields parameters (T&, int, string) and argLength
                    // 3.
                    int argLength = dlgtParams.Length + 1;
                    Type[] dynamicMethodArgs = new Type[argLength];
                    dynamicMethodArgs[0] = delegateMethodInfo.DeclaringType.MakeByRefType();
                    for (int i = 1; i < argLength; ++i) {
                        dynamicMethodArgs[i] = dlgtParams[i - 1].ParameterType;
                    }
                    // A null return type makes the method void, since calling a constructor leaves
                    // nothing on the stack; the owner and skipVisibility allow non-public
                    // constructors.
                    var dynamicDelegateMethod = new DynamicMethod(string.Empty, null, dynamicMethodArgs, declaringType, true);
                    var ilGen = dynamicDelegateMethod.GetILGenerator();
                    // argLength is at least 1, so the reference in Ldarg_0 is always loaded first,
                    // followed by Ldarg_1 and Ldarg_2 in the example above.
                    if (argLength > 0) {
                        ilGen.Emit(OpCodes.Ldarg_0);
                    }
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
                    // Calling the constructor directly rather than through newobj initializes the
                    // value at the passed reference in place.
                    ilGen.Emit(OpCodes.Call, delegateMethodInfo);
                    ilGen.Emit(OpCodes.Ret);
                    var target = dynamicDelegateMethod.CreateDelegate(declaringType);
                    // A failure for one field is swallowed by the catch below, leaving that field
                    // unchanged.
                    dlgtFld.SetValue(null, target);
                }

                catch (Exception) {
                }
            }
        }
    }
}
