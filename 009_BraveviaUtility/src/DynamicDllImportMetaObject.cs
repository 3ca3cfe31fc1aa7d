/*
 * Binds dynamic method calls on a DynamicDllImport instance. A call such as
 * obj.Name<TReturn>(args) becomes an expression that calls the MethodInfo that DynamicDllImport
 * returns for that name, return type and argument types. The return type is the call's first
 * generic type argument, read from the binder by reflection. The dynamic runtime caches the
 * resulting rule under restrictions on the receiver instance and the argument types.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace  Bravevia.Utility
{
    internal class DynamicDllImportMetaObject : DynamicMetaObject
    {
        public DynamicDllImportMetaObject(Expression expression, object value)
            : base(expression, BindingRestrictions.Empty, value)
        {
        }
        public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
        {
            // This is null when the call has no type arguments, and the null is passed on to
            // GetInvokeMethod.
            Type returnType =  GetMethodReturnType(binder);

            Type[] argTypes = new Type[args.Length];
            Expression[] arguments = new Expression[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                Type type = args[i].LimitType;
                Expression expression = args[i].Expression;
                dynamic obj = expression;
                Type tp = type;
                // By-ref arguments keep their expression unconverted and get a by-ref type so the
                // callee can write back; other arguments are converted to their runtime type.
                if (obj.IsByRef)
                {
                    argTypes[i] = tp.MakeByRefType();
                }
                else {
                    argTypes[i] = tp;
                    expression = Expression.Convert(expression, tp);
                }
                arguments[i] = expression;
            }
            MethodInfo info = (base.Value as DynamicDllImport).GetInvokeMethod(binder.Name, returnType, argTypes);
            // A dynamic invoke rule must produce object, so void calls are followed by a null
            // object and other results are boxed.
            Expression callExpression = info.ReturnType == typeof(void) ? Expression.Block(Expression.Call(info, arguments), Expression.Default(typeof(object))) : Expression.Convert(Expression.Call(info, arguments), typeof(object));
            // The rule is restricted to this receiver instance and to the runtime types of the arguments.
            BindingRestrictions restrictions = BindingRestrictions.GetInstanceRestriction(base.Expression, base.Value);
            foreach (DynamicMetaObject arg in args)
            {
                // A null argument has no type to test, so the rule instead checks that the
                // argument is null again.
                restrictions = restrictions.Merge(arg.Value == null ? BindingRestrictions.GetInstanceRestriction(arg.Expression, null) : BindingRestrictions.GetTypeRestriction(arg.Expression, arg.LimitType));
            }
            return new DynamicMetaObject(callExpression, restrictions);
        }
        private Type GetMethodReturnType(InvokeMemberBinder binder)
        {
            // Reads a private field of the C# runtime binder by name, so this depends on that
            // library's internals; Mono's binder keeps it in an auto-property's backing field.
            var mTypeArgsField = binder.GetType().GetField("m_typeArguments", BindingFlags.Instance | BindingFlags.NonPublic)
                ?? binder.GetType().GetField("<TypeArguments>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
            var mTypeArgs = mTypeArgsField.GetValue(binder) as IList<Type>;
            // For Foo<int>(x) this returns typeof(int); any further type arguments are ignored.
            if (mTypeArgs != null && mTypeArgs.Count > 0)
            {
                return mTypeArgs[0];
            }
            return null;
        }
    }
}
