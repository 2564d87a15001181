/*
 * Fills delegate-typed static fields at run time so that invoking them creates objects.
 * BindConstructorDelegates resolves a type and a constructor from metadata tokens in the executing
 * assembly's first module. For each non-public static field of that type, it emits a small dynamic
 * method that forwards its arguments to the constructor with newobj, and it stores a delegate over
 * that method in the field. The resolved type must itself be a delegate type, because it is also
 * the delegate type that is created.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
namespace App {
    internal sealed class ConstructorBinder {
        static readonly ModuleHandle moduleHandle;
        /// <summary>
        /// Caches the module handle once, because every token lookup below resolves against it.
        /// </summary>
        static ConstructorBinder() {
            if (typeof(MulticastDelegate) != null) {
                moduleHandle = Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
            }
        }

        public static void BindConstructorDelegates(int typeToken, int methodToken, int typeArgumentToken) {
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
                // The value 0x00ffffff means no generic context; any other token names the type
                // whose instantiation the constructor is resolved in.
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
                // The cast throws if the token names an ordinary method, and like any resolution
                // failure the exception reaches the caller.
                delegateMethodInfo = (ConstructorInfo)mbase;
            }
            catch (Exception) {
                throw;
            }
            FieldInfo[] delegateInstanceFields = declaringType.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetField);
            foreach (var dlgtFld in delegateInstanceFields) {
                try {
                    ParameterInfo[] dlgtParams = delegateMethodInfo.GetParameters();
                    int argLength = dlgtParams.Length;
                    Type[] dynamicMethodArgs = new Type[argLength];
                    for (int i = 0; i < argLength; ++i) {
                        dynamicMethodArgs[i] = dlgtParams[i].ParameterType;
                    }
                    // Using the declaring type as owner with skipVisibility true lets the emitted
                    // code call non-public constructors.
                    var dynamicDelegateMethod = new DynamicMethod(string.Empty, delegateMethodInfo.DeclaringType, dynamicMethodArgs, declaringType, true);
                    var ilGen = dynamicDelegateMethod.GetILGenerator();
                    // Loads each argument in order; for a constructor taking (int, string)
                    // argLength is 2, so Ldarg_0 and Ldarg_1 are emitted before newobj.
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
                    ilGen.Emit(OpCodes.Newobj, delegateMethodInfo);
                    ilGen.Emit(OpCodes.Ret);
                    var target = dynamicDelegateMethod.CreateDelegate(declaringType);
                    // If the delegate does not fit the field, the exception is swallowed below, so
                    // that field stays unchanged and the loop moves on.
                    dlgtFld.SetValue(null, target);
                }
                catch (Exception) {
                }
            }
        }
    }
}
